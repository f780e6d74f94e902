/*
 * Runs one TCP connection with length-prefixed framing over asynchronous socket calls. Connect
 * starts the connect, and its callback begins a receive loop. The loop alternates between reading
 * a 2-byte length head and reading the rest of that frame, then queues each complete frame as a
 * NetMessage for GetMessage to hand out. Outgoing frames go into a send queue that is written one
 * packet at a time, with each send callback starting the next. Both queues are locked because the
 * callbacks run on socket threads, not the caller's.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using GameKit.Base;

namespace GameKit.Net
{
    public class GameSocket
    {
        /// <summary>
        /// Receives connect, drained-send and error events; Connect sets it and Clear resets it to
        /// null.
        /// </summary>
        public SocketControl sControl;
        private Socket mSocket = null;
        /// <summary>
        /// Holds the frame being read: 2 bytes while reading the head, the full frame length while
        /// reading the body.
        /// </summary>
        private byte[] _data_buffer;
        private int _data_offset;
        private int _data_size;
        /// <summary>
        /// True while the 2-byte length head is being read, false while the body is.
        /// </summary>
        private bool _is_read_head;

        /// <summary>
        /// Complete frames waiting for GetMessage, oldest first; receive callbacks fill it, so
        /// every access locks it.
        /// </summary>
        private List<NetMessage> _receive_list;

        /// <summary>
        /// Outgoing frames in send order; only the first one is ever in flight.
        /// </summary>
        private List<PacketOut> _send_list;
        public GameSocket()
        {
            Debugger.Log("GameSocket Construct");
            _send_list = new List<PacketOut>();
            _receive_list = new List<NetMessage>();
        }


        ~GameSocket()
        {
            this.Close(SocketShutdown.Both);
        }
        /// <summary>
        /// The receive queue is left alone, so frames already parsed can still be taken with
        /// GetMessage.
        /// </summary>
        public void Clear()
        {
            sControl = null;
            mSocket = null;


            lock (this._send_list)
            {
                this._send_list.Clear();
            }

            this._is_read_head = false;
            this._data_buffer = null;
            this._data_offset = (this._data_size = 0);
        }
        /// <summary>
        /// Clear runs before Shutdown, so callbacks that come in after this see a null socket and
        /// IsConnected is false. A socket that never connected is closed without a shutdown.
        /// </summary>
        public void Close(SocketShutdown how = SocketShutdown.Receive)
        {
            try
            {
                // The socket is captured before Clear so it can still be shut down and closed
                // after the field is nulled.
                Socket socket = this.mSocket;
                this.Clear();
                if (socket != null)
                {
                    if (socket.Connected)
                        socket.Shutdown(how);
                    socket.Close();
                    Debugger.LogWarning("Socket Closed");
                }

            }
            catch (SocketException ex)
            {
                Debugger.LogWarning("Socket Shutdown\n" + ex.StackTrace);
            }
            catch (Exception ex)
            {
                Debugger.LogWarning(ex.GetType() + "\n" + ex.StackTrace);
            }
        }

        /// <summary>
        /// Returns true even when starting fails. Success arrives later as OnConnect, and failure
        /// arrives as OnError, either from the catch blocks here or from the callback.
        /// </summary>
        public bool Connect(SocketControl control, IPAddress ip, int port, bool nodelay = true)
        {
            this.sControl = control;
            this.mSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            try
            {
                this.mSocket.NoDelay = nodelay;
                // The socket itself is the async state, so OnConnectCallback can ignore a callback
                // from a socket that has since been replaced or cleared.
                this.mSocket.BeginConnect(ip, port, new AsyncCallback(this.OnConnectCallback), this.mSocket);
            }
            catch (FormatException ex)
            {
                this.Error("服务器地址解析错误\n" + ex.StackTrace);
            }
            catch (SocketException ex)
            {
                this.Error("SocketException:服务器连接失败\n" + ex.StackTrace);
            }
            catch (Exception ex)
            {
                this.Error(ex.GetType() + "\n" + ex.StackTrace);
            }
            return true;
        }
        /// <summary>
        /// Asks only for the bytes still missing from the current read, and OnReceiveCallback calls
        /// this again after a partial receive. Example: a 2-byte head with 1 byte received requests
        /// 1 more at offset 1.
        /// </summary>
        private void ContinueRead()
        {
            try
            {
                if (this.IsConnected)
                {
                    this.mSocket.BeginReceive(this._data_buffer, this._data_offset, this._data_size - this._data_offset, SocketFlags.None, new AsyncCallback(this.OnReceiveCallback), null);
                }

            }
            catch (Exception ex)
            {
                this.Error(ex.StackTrace);
            }
        }
        /// <summary>
        /// Starts sending the head of the queue unless it is already in flight, so at most one
        /// BeginSend is pending and frames go out in order.
        /// </summary>
        private void ContinueSend()
        {
            PacketOut packetOut = null;
            lock (this._send_list)
            {
                if (this._send_list.Count == 0)
                {                      
                    return;
                }
                packetOut = this._send_list[0];
                if (packetOut.start)
                {
                    return;
                }
                packetOut.start = true;
            }
            // Uses the socket stored with the packet rather than mSocket, so the packet stays tied
            // to the socket it was queued on.
            Socket socket = packetOut.socket;
            if (socket.Connected)
            {
                socket.BeginSend(packetOut.buff, 0, packetOut.buff.Length, SocketFlags.None, new AsyncCallback(this.OnSendCallback), packetOut);
            }           
        }
        /// <summary>
        /// The receiver must be called before Close, because Close clears sControl.
        /// </summary>
        protected void Error(object msg)
        {
            this.sControl.OnError(msg);
            this.Close(SocketShutdown.Both);
        }

        public int GetSendQueueSize()
        {
            lock (this._send_list)
            {
                return this._send_list.Count;
            }
        }
        public int GetReceiveQueueSize()
        {
            lock (this._receive_list)
            {
                return this._receive_list.Count;
            }
        }

        /// <summary>
        /// Takes the oldest queued frame, or returns null when the queue is empty.
        /// </summary>
        public NetMessage GetMessage()
        {
            NetMessage result = null;
            lock (this._receive_list)
            {
                if (this._receive_list.Count > 0)
                {
                    result = this._receive_list[0];
                    this._receive_list.RemoveAt(0);
                }
            }
            return result;
        }
        /// <summary>
        /// Wraps the whole frame buffer including its 2 head bytes, which are zero because ReadData
        /// starts filling at offset 2.
        /// </summary>
        private void OnPack(byte[] data)
        {
            NetMessage netMessage = new NetMessage(data);
            lock (this._receive_list)
            {
                this._receive_list.Add(netMessage);
            }
        }

        /// <summary>
        /// On success the head read starts before OnConnect is raised, so incoming data is not
        /// missed.
        /// </summary>
        private void OnConnectCallback(IAsyncResult ar)
        {
            if (ar.AsyncState == this.mSocket)
            {
                try
                {
                    this.mSocket.EndConnect(ar);
                    this.ReadHead();
                    this.sControl.OnConnect();
                }
                catch (SocketException err)
                {
                    this.Error("OnConnectCallback: SocketException\n服务器连接失败\n" + err.StackTrace);
                }
                catch (Exception err)
                {
                    this.Error("OnConnectCallback: " + err.GetType() + "\n" + err.StackTrace);
                }
            }
        }
        private void OnReceiveCallback(IAsyncResult ar)
        {
            try
            {
                if (this.IsConnected)
                {
                    // Adds the received count to the offset before checking it; zero bytes read
                    // means the peer closed the connection.
                    int bytesRead = this.mSocket.EndReceive(ar);
                    this._data_offset += bytesRead;
                    if (bytesRead <= 0)
                    {
                        
                        this.Error("Close From Server.");
                    }
                    else
                    {
                        // Frame part still short: keep reading into the same buffer.
                        if (this._data_offset != this._data_size)
                        {
                            this.ContinueRead();
                        }
                        else
                        {
                            if (this._is_read_head)
                            {
                                // With Descending the head arrives high byte first, so the two
                                // bytes are swapped before BitConverter reads them in host order.
                                // Example: 0x00 0x06 becomes 0x06 0x00 and reads as 6 on a
                                // little-endian host.
                                if (NetMessage.Descending)
                                {
                                    List<byte> nbs = new List<byte>(_data_buffer);
                                    nbs.Reverse();
                                    _data_buffer = nbs.ToArray();
                                }

                                // The length counts the whole frame including its 2 head bytes, so
                                // 2 or less leaves no body and is rejected.
                                int packLength = BitConverter.ToInt16(this._data_buffer, 0);
                                if (packLength <= 2)
                                {
                                    this.Error("OnReceiveCallback: invalid packet length " + packLength);
                                    return;
                                }
                                // Example: length 6 gives a 6-byte buffer whose last 4 bytes are
                                // read next.
                                this.ReadData(packLength);
                            }
                            else
                            {

                                // Body complete: queue the frame and go back to reading the next
                                // head.
                                this.OnPack(this._data_buffer);
                                this.ReadHead();
                            }
                        }
                    }
                }

            }
            catch (SocketException ex)
            {
                this.Error("CheckIfThrowDelayedException\n" + ex.StackTrace);
            }
            catch (Exception ex)
            {
                this.Error("OnReceiveCallback: " + ex.GetType() + "\n" + ex.StackTrace);
            }
        }

        private void OnSendCallback(IAsyncResult ar)
        {
            // The packet travels as async state, so the send ends on the socket it started on.
            PacketOut packetOut = ar.AsyncState as PacketOut;
            Socket socket = packetOut.socket;
            try
            {
                if (socket.Connected)
                {
                    socket.EndSend(ar);
                    lock (this._send_list)
                    {
                        // Removes the finished packet and starts the next one; OnSend is raised
                        // only when nothing is left to send.
                        if (this._send_list.Contains(packetOut))
                        {
                            this._send_list.Remove(packetOut);
                        }
                    }
                    this.ContinueSend();
                    if (this.GetSendQueueSize() == 0)
                    {
                        this.sControl.OnSend();
                    }
                    else
                    {
                        Debugger.LogWarning("Socket GetSendQueueSize:"+ this.GetSendQueueSize());
                    }
                }
            }
            catch (Exception ex)
            {
                // A socket already closed has reported its failure once.
                if (!this.IsClosed)
                {
                    this.Error("OnSendCallback: " + ex.GetType() + "\n" + ex.StackTrace);
                }
            }
        }
        private void ReadHead()
        {
            this._is_read_head = true;
            this._data_size = 2;
            this._data_offset = 0;
            this._data_buffer = new byte[this._data_size];
            this.ContinueRead();
        }
        /// <summary>
        /// The buffer holds the full frame length, and filling starts at offset 2, which leaves the
        /// head slot zeroed.
        /// </summary>
        private void ReadData(int pack_len)
        {
            this._is_read_head = false;
            this._data_size = pack_len;
            this._data_offset = 2;
            this._data_buffer = new byte[this._data_size];
            this.ContinueRead();
        }

        /// <summary>
        /// When not connected nothing is queued and the frame is dropped without notice.
        /// </summary>
        private void Send(byte[] buf)
        {
            if (this.IsConnected)
            {
                PacketOut packetOut = new PacketOut
                {
                    
                    start = false,
                    buff = buf,
                    socket = this.mSocket
                };
                int queueSize = 0;
                lock (this._send_list)
                {
                    this._send_list.Add(packetOut);
                    queueSize = this._send_list.Count;
                }
                // Above 1000 queued frames the packet stays queued, but no send is started here;
                // it waits for the running send callbacks to reach it.
                if (queueSize > MAX_SEND_QUEUE)
                {
                    Debugger.LogWarning("Bigger MAX_SEND_QUEUE: " + queueSize);
                    return;
                }
                this.ContinueSend();
            }
        }

        /// <summary>
        /// Frames a message with only a 2-byte length head that counts itself. Example: a 6-byte
        /// message is sent as length 8 followed by the 6 bytes.
        /// </summary>
        public void Send(NetMessage msg)
        {
            byte[] buffer = msg.Serialize();
            msg = null;

            NetMessage msgLen = new NetMessage();
            msgLen.PutShort((short)(2+ buffer.Length));          
            List<byte> combine = new List<byte>();
            combine.AddRange(msgLen.Serialize());
            combine.AddRange(buffer);
            Send(combine.ToArray());

            combine = null;
        }

        /// <summary>
        /// Frames a message as length, command, body. Example: a 10-byte body gives length 14 (2
        /// head + 2 command + 10).
        /// </summary>
        public void Send(short msgType,NetMessage msg)
        {
            byte[] buffer = msg.Serialize();
            msg = null;

            NetMessage msgLen = new NetMessage();
            msgLen.PutShort((short)(4+buffer.Length));          
            msgLen.PutMsgCommand(msgType);
            List<byte> combine = new List<byte>();
            combine.AddRange(msgLen.Serialize());
            combine.AddRange(buffer);
            Send(combine.ToArray());

            combine = null;
        }
        /// <summary>
        /// True only when no socket is set, so a socket that is still connecting is neither closed
        /// nor connected.
        /// </summary>
        public bool IsClosed
        {
            get
            {

                return this.mSocket == null ;
            }
        }
        public bool IsConnected
        {
            get
            {
             
                return this.mSocket != null && this.mSocket.Connected;
            }
        }

        #region PacketOut
        /// <summary>
        /// One queued frame: its bytes, the socket it belongs to, and whether its send has started.
        /// </summary>
        private class PacketOut
        {
            public bool start;
            public byte[] buff;
            public Socket socket;
        }
        
        #endregion
        private const int MAX_SEND_QUEUE = 1000;
  
    }

}
