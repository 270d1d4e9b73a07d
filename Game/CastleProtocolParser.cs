/*
 * Frames outgoing strings as UTF-8 packets carrying two length prefixes, and splits incoming
 * packets back into message bodies. CreatePckStream writes a network header, then a body header
 * holding the body length, then the body. ParsePckStreamToMessageStream skips the first four bytes
 * and reads length-prefixed bodies until the data runs out.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

    class CastleProtocolParser
    {
        // < 4字节：网络包长度><4字节：消息体长度><Body:消息体>

        /// <summary>
        /// 创建网络数据包流，用于发送
        /// </summary>
        public static Byte[] CreatePckStream(string message)
        {
            Debug.Log("Sending:" + message);

            // Lengths count UTF-8 bytes, not characters: "hi" gives 2, while a string of two
            // Chinese characters gives 6.
            int messageLen = Encoding.UTF8.GetBytes(message).Length;
            // The network header counts everything after itself, the body header plus the body, so
            // "hi" yields 2 + 4 = 6.
            NetworkSeparatorHeader networkHeader = new NetworkSeparatorHeader(messageLen + CastleMessageHeader.HeaderSize);
            CastleMessageHeader packageHeader = new CastleMessageHeader(messageLen);

            Byte[] fullData = new Byte[NetworkSeparatorHeader.HeaderSize + CastleMessageHeader.HeaderSize + messageLen];

            Array.Copy(networkHeader.GetBytes(), 0, fullData, 0, NetworkSeparatorHeader.HeaderSize);
            Array.Copy(packageHeader.GetBytes(), 0, fullData, NetworkSeparatorHeader.HeaderSize, CastleMessageHeader.HeaderSize);
            Array.Copy(Encoding.UTF8.GetBytes(message), 0, fullData, NetworkSeparatorHeader.HeaderSize + CastleMessageHeader.HeaderSize, messageLen);

            return fullData;
        }

        /// <summary>
        /// 解析网络数据包
        /// </summary>
        public static List<byte[]> ParsePckStreamToMessageStream(byte[] pack)
        {
            List<byte[]> messages = new List<byte[]>();

            if (pack == null || pack.Length < CastleMessageHeader.HeaderSize)
                return messages;

            byte[] headerBytes = new byte[CastleMessageHeader.HeaderSize];
            Array.Copy(pack, 0, headerBytes, 0, CastleMessageHeader.HeaderSize);

            int pos = headerBytes.Length;		// network header already fetched
            while (pack.Length - pos > 0)
            {
                // A trailing fragment shorter than a body header is ignored.
                if (pack.Length - pos < CastleMessageHeader.HeaderSize)
                    break;

                byte[] bodyHeaderBytes = new byte[CastleMessageHeader.HeaderSize];
                Array.Copy(pack, pos, bodyHeaderBytes, 0, bodyHeaderBytes.Length);
                pos += bodyHeaderBytes.Length;

                CastleMessageHeader bodyHeader = new CastleMessageHeader(bodyHeaderBytes);

                // A negative length, or one longer than the bytes left, ends parsing without error
                // and drops the rest; bodies already read are still returned.
                if (bodyHeader.MessageLength < 0 || bodyHeader.MessageLength > pack.Length - pos)
                    break;

                byte[] messageBytes = new byte[bodyHeader.MessageLength];
                Array.Copy(pack, pos, messageBytes, 0, messageBytes.Length);
                pos += messageBytes.Length;
                messages.Add(messageBytes);
            }

            return messages;
        }
    }
