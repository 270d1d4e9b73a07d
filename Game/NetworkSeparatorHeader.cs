using System;

    /// <summary>
    /// Four-byte length prefix of one network packet: the length of everything after it, that is
    /// the message header plus the body. Same byte order rule as CastleMessageHeader.
    /// </summary>
    public class NetworkSeparatorHeader
    {
        public const int HeaderSize = 4;

        public int PackageLength;

        public NetworkSeparatorHeader(byte[] byteNetworkSeparatorHeader)
        {
            PackageLength = BitConverter.ToInt32(byteNetworkSeparatorHeader, 0);
        }

        public NetworkSeparatorHeader(int packageLength)
        {
            PackageLength = packageLength;
        }

        public byte[] GetBytes()
        {
            return BitConverter.GetBytes(PackageLength);
        }
    }
