// Stands in for the game's server: the TCP side. Accepts game clients on 127.0.0.1 and reads their
// packets, framed as the game frames them (CastleProtocolParser): [4: length of the rest][4: body
// length][UTF-8 body], lengths little-endian; the body is Lua-table text. Each message goes to World.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace GameServer
{
    /// <summary>
    /// Start opens the TCP listener and the Web side, then a background thread wraps each accepted
    /// client in a Connection running its own background thread. Connection.Run reads a separator
    /// header, then the whole packet, splits it into messages, and hands each parsed table to
    /// World.Handle. When reading stops, it closes the client and calls World.Leave. Send builds
    /// the same framing and writes under a lock on the connection. Dispose stops the listener and
    /// the Web side and closes every connection.
    /// </summary>
    public class Server : IDisposable
    {
        private readonly TcpListener mListener;
        private readonly Web mWeb;
        private readonly World mWorld;
        private readonly List<Connection> mConnections = new List<Connection>();

        /// <param name="version">The client version served (World.GameVersion, the game's own, by default).</param>
        public Server(int port, int httpPort, string version = World.GameVersion)
        {
            mListener = new TcpListener(IPAddress.Loopback, port);
            mWeb = new Web(httpPort, version);
            mWorld = new World(version, Web.Address(httpPort) + Web.ClientPage);
        }

        public void Start()
        {
            mListener.Start();
            mWeb.Start();
            Thread thread = new Thread(Accept);
            thread.IsBackground = true;
            thread.Start();
        }

        private void Accept()
        {
            try
            {
                while (true)
                {
                    Connection connection = new Connection(mListener.AcceptTcpClient(), mWorld);
                    lock (mConnections)
                        mConnections.Add(connection);
                    Thread thread = new Thread(connection.Run);
                    thread.IsBackground = true;
                    thread.Start();
                }
            }
            catch (Exception)
            {
                // The listener was stopped.
            }
        }

        public void Dispose()
        {
            mListener.Stop();
            mWeb.Dispose();
            lock (mConnections)
            {
                foreach (Connection connection in mConnections)
                    connection.Close();
            }
        }
    }

    public class Connection
    {
        private readonly TcpClient mClient;
        private readonly NetworkStream mStream;
        private readonly World mWorld;

        /// <summary>The account logged in on this connection, 0 before a login.</summary>
        public int AccountId;

        public Connection(TcpClient client, World world)
        {
            mClient = client;
            mStream = client.GetStream();
            mWorld = world;
        }

        public void Run()
        {
            try
            {
                byte[] header = new byte[NetworkSeparatorHeader.HeaderSize];
                while (Read(header))
                {
                    byte[] pack = new byte[new NetworkSeparatorHeader(header).PackageLength];
                    if (!Read(pack))
                        break;
                    // One packet may hold several [length][body] messages.
                    int pos = 0;
                    while (pos + CastleMessageHeader.HeaderSize <= pack.Length)
                    {
                        int length = BitConverter.ToInt32(pack, pos);
                        pos += CastleMessageHeader.HeaderSize;
                        XTable message = XDataExchange.Lua.GetTable(Encoding.UTF8.GetString(pack, pos, length));
                        pos += length;
                        if (message != null)
                            mWorld.Handle(this, message);
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("connection closed: " + e.Message);
            }
            Close();
            mWorld.Leave(this);
        }

        public void Send(XTable message)
        {
            byte[] body = Encoding.UTF8.GetBytes(XDataExchange.Lua.GetString(message));
            byte[] pack = new byte[NetworkSeparatorHeader.HeaderSize + CastleMessageHeader.HeaderSize + body.Length];
            new NetworkSeparatorHeader(CastleMessageHeader.HeaderSize + body.Length).GetBytes().CopyTo(pack, 0);
            new CastleMessageHeader(body.Length).GetBytes().CopyTo(pack, NetworkSeparatorHeader.HeaderSize);
            body.CopyTo(pack, NetworkSeparatorHeader.HeaderSize + CastleMessageHeader.HeaderSize);
            lock (this)
            {
                try
                {
                    mStream.Write(pack, 0, pack.Length);
                }
                catch (Exception)
                {
                    // A closed connection: its reading thread ends it.
                }
            }
        }

        public void Close()
        {
            mClient.Close();
        }

        private bool Read(byte[] buffer)
        {
            int offset = 0;
            while (offset < buffer.Length)
            {
                int read = mStream.Read(buffer, offset, buffer.Length - offset);
                if (read <= 0)
                    return false;
                offset += read;
            }
            return true;
        }
    }
}
