/*
 * Holds one message body's length and converts it to and from a four-byte prefix in the running
 * machine's byte order.
 */
using System;
using System.Text;

    public class CastleMessageHeader
    {
        public const int HeaderSize = 4;

        public int MessageLength;

        public CastleMessageHeader()
        {
        }

        public CastleMessageHeader(byte[] byteCastleMessageHeader)
        {
            MessageLength = BitConverter.ToInt32(byteCastleMessageHeader, 0);
        }

        public CastleMessageHeader(int messageLength)
        {
            MessageLength = messageLength;
        }

        public byte[] GetBytes()
        {
            byte[] CastleMessageHeaderBytes = new byte[HeaderSize];
            byte[] lengthBytes = BitConverter.GetBytes(MessageLength);
            // On a little-endian machine a length of 5 becomes 05 00 00 00, filling all four
            // header bytes.
            Array.Copy(lengthBytes, 0, CastleMessageHeaderBytes, 0, lengthBytes.Length);
            return CastleMessageHeaderBytes;
        }
    }
