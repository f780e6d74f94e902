/*
 * Singleton component that owns one GameSocket and a connection state. Connect creates the socket,
 * and its callbacks move SocketState from CONNECT to STANDBY and SENDING. When the send queue
 * drains the state becomes SYNCHRONOUS or STANDBY, and an error sets DISCONNECT. Update drains
 * received frames, strips each command, ends a synchronous wait when the awaited command arrives
 * and passes every message to receivedAnalyseDelegate.
 */
using System;
using System.Net;
using System.Net.Sockets;
using GameKit.Base;
using UnityEngine;

namespace GameKit.Net
{
    public enum NetworkState
    {
        CLOSE,
        CONNECT,
        STANDBY,
        SENDING,
        SYNCHRONOUS,
        DISCONNECT
    };
    public sealed class NetworkManager : Singleton<NetworkManager>, SocketControl
    {
        public static NetMessage GenMsg()
        {
            return new NetMessage();
        }
        public static NetMessage GenMsgWithType(short msgCmd)
        {
            return new NetMessage(msgCmd);
        }


        public string IP
        { get; set; }

        public int Port
        { get; set; }


        public GameSocket socket;

        public NetworkState SocketState;

        public bool UseDns = false;
        public bool Paused = false;

        private bool m_bNeedSyn;
        /// <summary>
        /// Every assignment, even of the same value, calls synchronousDelegate.
        /// </summary>
        public bool needSyn
        {
            get { return m_bNeedSyn; }
            set {
                m_bNeedSyn = value;


                synchronousDelegate(m_bNeedSyn);

            }
        }
        /// <summary>
        /// Command whose arrival ends the synchronous wait; only synchronous sends set it.
        /// </summary>
        private short synMsg;

        public Action<short, NetMessage> receivedAnalyseDelegate = (a, d) => { };

        public Action<bool> synchronousDelegate = (a) => { };


        void Awake()
        {
            SocketState = NetworkState.CLOSE;
        }

        void Update()
        {
            if (socket != null && !Paused)
            {
                // The count is taken once, so frames that arrive during the loop wait for the next
                // Update; while Paused, frames keep piling up in the socket queue.
                int count = socket.GetReceiveQueueSize();

                for (int i = 0; i < count; i++)
                {
                    NetMessage msg = socket.GetMessage();
                    if (msg != null)
                    {
                        // Consumes the head slot and command, so the delegate gets the message
                        // positioned at its payload.
                        short msgCmd = msg.GetMsgCommand();
                        if(SocketState == NetworkState.SYNCHRONOUS && synMsg == msgCmd)
                        {
                            needSyn = false;
                            SocketState = NetworkState.STANDBY;
                        }

                        receivedAnalyseDelegate(msgCmd, msg);
                    }
                   
                    msg = null;
                }

                // After an error has closed the socket this runs on every Update, calling
                // synchronousDelegate(false) each time.
                if (socket.IsClosed && SocketState == NetworkState.DISCONNECT)
                {
                    needSyn = false;
                }
            }
        }

        /// <summary>
        /// Like Connect, but reuses the stored IP and Port without a DNS lookup.
        /// </summary>
        bool Reconnect()
        {
            if (socket != null)
            {
                socket.Close(SocketShutdown.Both);
            }

            socket = null;

            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                //no net
                return false;
            }

            socket = new GameSocket();

   
            SocketState = NetworkState.CONNECT;
            return socket.Connect(this, IPAddress.Parse(IP), Port);
        }

        /// <summary>
        /// Returns false only when the device reports no network, which leaves the old socket
        /// closed and the state unchanged. True means only that connecting has started. With UseDns
        /// the first resolved address is used.
        /// </summary>
        public bool Connect(string ip, int port)
        {
            if (socket != null)
            {
                socket.Close(SocketShutdown.Both);
            }

            if (UseDns)
            {
                IP = Dns.GetHostAddresses(ip)[0].ToString();
            }
            else
            {
                IP = ip;       
            }

            Port = port;
    

            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                //no net
                return false;
            }

            socket = new GameSocket();

  


            SocketState = NetworkState.CONNECT;
            return socket.Connect(this, IPAddress.Parse(IP), Port);
        }
        public void Close()
        {
            if (socket != null)
            {
                socket.Close(SocketShutdown.Both);
            }

            SocketState = NetworkState.CLOSE;
        }


        /// <summary>
        /// Send ignores the state and uses the socket as it is. A null socket throws here. An
        /// asynchronous send keeps a wait for an earlier synchronous reply.
        /// </summary>
        public bool Send(short msgCmd, NetMessage msg, bool synchronous = true)
        {
            // A synchronous send sets the wait, and an asynchronous one keeps any existing wait
            // and its synMsg. Example: a synchronous send of command 5 followed by an asynchronous
            // send of 7 still waits for 5.
            needSyn = synchronous || needSyn;
            if (synchronous)
            {
                synMsg = msgCmd;
            }
          
            if (SocketState == NetworkState.STANDBY)
            {
                SocketState = NetworkState.SENDING;
            }
            socket.Send(msgCmd, msg);
            // GameSocket.Send drops the frame when not connected, so this only reflects a
            // DISCONNECT that OnError has set.
            if (SocketState == NetworkState.DISCONNECT)
            {
                Debugger.LogWarning("Socket已断开链接");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Writes only the length head, so any command must already be in the message, as
        /// GenMsgWithType puts it; the synchronous wait is left alone.
        /// </summary>
        public bool Send(NetMessage msg)
        {
            if(SocketState == NetworkState.STANDBY)
            {
                SocketState = NetworkState.SENDING;
            }
            socket.Send(msg);
            if (SocketState == NetworkState.DISCONNECT)
            {
                Debugger.LogWarning("Socket已断开链接");
                return false;
            }
                return true;
        }

        public void OnError(object msg)
        {
            Debugger.LogError(msg);
            SocketState = NetworkState.DISCONNECT;
        }

        public void OnConnect()
        {
            Debugger.Log("OnConnect");

            SocketState = NetworkState.STANDBY;
        }

        /// <summary>
        /// Raised when the send queue drains: the state enters or stays SYNCHRONOUS while a reply
        /// is awaited and otherwise returns to STANDBY.
        /// </summary>
        public void OnSend()
        {
            if (needSyn || SocketState == NetworkState.SYNCHRONOUS)
            {
                SocketState = NetworkState.SYNCHRONOUS;
            }
            else
            {
                SocketState = NetworkState.STANDBY;
            }
        }

		public override void Release ()
		{
			base.Release ();
			Close ();
		}
    }
}
