/*
 * Growable byte buffer for one network message: shorts are appended at the end and read from the
 * front, and each read removes its bytes. The static Descending flag reverses BitConverter's
 * host-order bytes in both directions, and GameSocket applies it to its length head as well.
 */
using UnityEngine;

using System.Collections.Generic;

using System;
using GameKit.Base;

namespace GameKit.Net
{
    public class NetMessage
    {
        public static bool Descending = true;
        public NetMessage()
        {
            _buff_list = new List<byte>();
        }

        /// <summary>
        /// Starts the buffer with the command short.
        /// </summary>
        public NetMessage(short msg_tpye)
        {
            _buff_list = new List<byte>();
            PutMsgCommand(msg_tpye);
        }

        /// <summary>
        /// Going over the 1024-byte limit only logs a warning; the bytes are kept in full.
        /// </summary>
        public NetMessage(byte[] buff)
        {
            if (buff.Length > MAX_MSG_LENGTH)
            {
                Debugger.LogWarningFormat("消息体超过{0}Byte({1}Byte)，考虑优化", MAX_MSG_LENGTH, buff.Length);
            }
         
            _buff_list = new List<byte>(buff);
        }

        ~NetMessage()
        {
            _buff_list.Clear();
            _buff_list = null;
        }
        /// <summary>
        /// Joins the byte values in decimal with no separator, so bytes 1 and 23 give "123".
        /// </summary>
        public override string ToString()
        {
            byte[] buff = _buff_list.ToArray();

            string result = "";
            for (int i = 0; i < buff.Length; i++)
            {
                result += buff[i]; 
            }

            return result;
        }
        public byte[] Serialize()
        {
            if (_buff_list.Count > MAX_MSG_LENGTH)
            {
                Debugger.LogWarningFormat("消息体超过{0}Byte({1}Byte)，考虑优化", MAX_MSG_LENGTH, _buff_list.Count);
            }
      
            return _buff_list.ToArray();
        }


        public void PutMsgCommand(short msg_tpye)
        {
            PutShort(msg_tpye);
        }
        public void PutShort(short s)
        {
            byte[] bys = BitConverter.GetBytes(s);
            _buff_list.AddRange(bys);
            if (Descending)
            {
                int length = sizeof(short);
                //因为是由高位起，所以反转一下
                _buff_list.Reverse(_buff_list.Count - length, length);
            }

        }

        /// <summary>
        /// Drops the first two bytes, which in a received frame are the zeroed length slot, then
        /// reads and consumes the command.
        /// </summary>
        public short GetMsgCommand()
        {
            _buff_list.RemoveAt(0);
            _buff_list.RemoveAt(0);
            return GetShort();
        }

        /// <summary>
        /// Throws if fewer than two bytes remain, because GetRange needs two.
        /// </summary>
        public short GetShort()
        {
            int length = sizeof(short);
            List<byte> bufs = _buff_list.GetRange(0, length);
            if (Descending)
            {
                 bufs.Reverse();
            }
            byte[] bytes = bufs.ToArray();
            _buff_list.RemoveRange(0, length);

            return BitConverter.ToInt16(bytes, 0);
        }

        private List<byte> _buff_list;
        private const int MAX_MSG_LENGTH = 1024;
    }

}
