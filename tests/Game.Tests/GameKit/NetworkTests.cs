// GameKit's network client against a TCP server on 127.0.0.1 that the test opens.
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using GameKit.Net;
using UnityEngine;
using Xunit;

namespace Game.Tests.GameKitTests
{
    public class NetworkTests
    {
        [Fact]
        public void FramesGoOutRepliesArriveOnUpdateAndAClosingServerDisconnects()
        {
            Kit.Fresh();
            // Port 0 lets the system choose a free port, read back from LocalEndpoint for Connect.
            var server = new TcpListener(IPAddress.Loopback, 0);
            server.Start();
            try
            {
                var net = NetworkManager.Instance;
                var received = new List<short>();
                var waits = new List<bool>();
                NetMessage reply = null;
                net.receivedAnalyseDelegate = (cmd, msg) => { received.Add(cmd); reply = msg; };
                net.synchronousDelegate = wait => waits.Add(wait);
                net.Connect("127.0.0.1", ((IPEndPoint)server.LocalEndpoint).Port);
                using (var client = server.AcceptTcpClient())
                {
                    var stream = client.GetStream();
                    // The client reaches STANDBY on its own after connecting, so the test polls
                    // before sending.
                    Kit.WaitFor(() => net.SocketState == NetworkState.STANDBY);

                    var body = NetworkManager.GenMsg();
                    body.PutShort(42);
                    Assert.True(net.Send(7, body));
                    Assert.True(net.needSyn);
                    // A frame is a big-endian short total length including the 4-byte header (6),
                    // the command 7, then the body short 42; after this send the state moves to
                    // SYNCHRONOUS.
                    var frame = new byte[6];
                    stream.ReadExactly(frame, 0, 6);
                    Assert.Equal(new byte[] { 0, 6, 0, 7, 0, 42 }, frame);
                    Kit.WaitFor(() => net.SocketState == NetworkState.SYNCHRONOUS);

                    stream.Write(new byte[] { 0, 6, 0, 7, 1, 2 });
                    // The reply frame is queued by the socket, but the delegate runs only on the
                    // next EngineLoop step, which also clears needSyn and returns to STANDBY.
                    Kit.WaitFor(() => net.socket.GetReceiveQueueSize() == 1);
                    Assert.Empty(received);
                    EngineLoop.Step();
                    Assert.Equal(new short[] { 7 }, received);
                    Assert.Equal(0x0102, reply.GetShort());
                    Assert.False(net.needSyn);
                    Assert.Equal(NetworkState.STANDBY, net.SocketState);

                    // An async send goes back to STANDBY once it has gone out.
                    Assert.True(net.Send(NetworkManager.GenMsgWithType(8)));
                    // frame still holds the old 0, 42 in its last two bytes, so only the first
                    // four, length 4 and command 8 with no body, are compared.
                    stream.ReadExactly(frame, 0, 4);
                    Assert.Equal(new byte[] { 0, 4, 0, 8 }, frame[..4]);
                    Kit.WaitFor(() => net.SocketState == NetworkState.STANDBY);
                }
                // Leaving the using block closes the server side, which the client sees as
                // DISCONNECT; the next step closes the socket and reports false to
                // synchronousDelegate once.
                Kit.WaitFor(() => net.SocketState == NetworkState.DISCONNECT);
                waits.Clear();
                EngineLoop.Step();
                Assert.True(net.socket.IsClosed);
                Assert.Equal(new[] { false }, waits);
            }
            finally
            {
                server.Stop();
            }
        }
    }
}
