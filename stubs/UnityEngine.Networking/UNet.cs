// Stand-in for the Unity engine's UNet high-level networking (NetworkServer, NetworkClient,
// NetworkMessage, MessageBase, NetworkReader/Writer, the connection settings and
// NetworkDiscovery). Messages travel over TCP as frames of [short type][int length][payload];
// discovery broadcasts over UDP. What the socket threads receive is handed to the registered
// handlers on the main thread, once a frame.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace UnityEngine.Networking
{
    public delegate void NetworkMessageDelegate(NetworkMessage netMsg);

    public class MsgType
    {
        public const short Connect = 32;
        public const short Disconnect = 33;
    }

    public enum QosType { Reliable, Unreliable, ReliableFragmented, UnreliableFragmented }

    // Channels only matter to the engine's UDP transport; TCP delivers everything in order.
    public class ConnectionConfig
    {
        public readonly List<QosType> Channels = new List<QosType>();
        public byte AddChannel(QosType value) { Channels.Add(value); return (byte)(Channels.Count - 1); }
    }

    public class HostTopology
    {
        public ConnectionConfig DefaultConfig { get; }
        public int MaxDefaultConnections { get; }
        public HostTopology(ConnectionConfig defaultConfig, int maxDefaultConnections)
        {
            DefaultConfig = defaultConfig;
            MaxDefaultConnections = maxDefaultConnections;
        }
    }

    public class NetworkWriter
    {
        internal readonly MemoryStream stream = new MemoryStream();
        readonly BinaryWriter writer;
        public NetworkWriter() { writer = new BinaryWriter(stream, Encoding.UTF8); }
        public void Write(string value) { writer.Write(value ?? ""); }
    }

    public class NetworkReader
    {
        readonly BinaryReader reader;
        public NetworkReader(byte[] buffer) { reader = new BinaryReader(new MemoryStream(buffer), Encoding.UTF8); }
        public string ReadString() { return reader.ReadString(); }
    }

    public abstract class MessageBase
    {
        public virtual void Serialize(NetworkWriter writer) { }
        public virtual void Deserialize(NetworkReader reader) { }
    }

    public class NetworkMessage
    {
        public short msgType;
        public NetworkConnection conn;
        public NetworkReader reader;
        public T ReadMessage<T>() where T : MessageBase, new()
        {
            T message = new T();
            message.Deserialize(reader);
            return message;
        }
    }

    // One TCP connection; once its owner holds it, Start queues Connect and its thread reads
    // frames into the owner's queue, so nothing that a handler sends back is lost.
    public class NetworkConnection
    {
        readonly TcpClient tcp;
        readonly NetworkStream stream;

        internal NetworkConnection(TcpClient tcp)
        {
            this.tcp = tcp;
            stream = tcp.GetStream();
        }

        internal NetworkConnection Start(ConcurrentQueue<NetworkMessage> inbox)
        {
            inbox.Enqueue(new NetworkMessage { msgType = MsgType.Connect, conn = this, reader = new NetworkReader(new byte[0]) });
            new Thread(() =>
            {
                try
                {
                    BinaryReader reader = new BinaryReader(stream);
                    while (true)
                    {
                        short type = reader.ReadInt16();
                        byte[] payload = reader.ReadBytes(reader.ReadInt32());
                        inbox.Enqueue(new NetworkMessage { msgType = type, conn = this, reader = new NetworkReader(payload) });
                    }
                }
                catch (Exception) { }
                inbox.Enqueue(new NetworkMessage { msgType = MsgType.Disconnect, conn = this, reader = new NetworkReader(new byte[0]) });
            }) { IsBackground = true }.Start();
            return this;
        }

        public bool Send(short msgType, MessageBase msg)
        {
            NetworkWriter writer = new NetworkWriter();
            msg.Serialize(writer);
            byte[] payload = writer.stream.ToArray();
            try
            {
                lock (stream)
                {
                    BinaryWriter w = new BinaryWriter(stream);
                    w.Write(msgType);
                    w.Write(payload.Length);
                    w.Write(payload);
                    w.Flush();
                }
                return true;
            }
            catch (Exception) { return false; }
        }

        public void Disconnect() { tcp.Close(); }
    }

    // The handlers of one side and the queue its connections fill.
    class Handlers
    {
        internal readonly Dictionary<short, NetworkMessageDelegate> handlers = new Dictionary<short, NetworkMessageDelegate>();
        internal readonly ConcurrentQueue<NetworkMessage> inbox = new ConcurrentQueue<NetworkMessage>();

        internal Handlers() { Runtime.Pump += Dispatch; }

        void Dispatch()
        {
            NetworkMessage message;
            while (inbox.TryDequeue(out message))
            {
                NetworkMessageDelegate handler;
                // As in the engine, a handler's exception is logged and the next message goes on.
                try { if (handlers.TryGetValue(message.msgType, out handler)) handler(message); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }
    }

    public static class NetworkServer
    {
        static readonly Handlers side = new Handlers();
        static readonly List<NetworkConnection> connections = new List<NetworkConnection>();
        static TcpListener listener;
        static int maxConnections = int.MaxValue;

        public static bool Configure(HostTopology topology)
        {
            if (topology == null || topology.MaxDefaultConnections <= 0) return false;
            maxConnections = topology.MaxDefaultConnections;
            return true;
        }

        public static bool Listen(int serverPort)
        {
            try
            {
                listener = new TcpListener(IPAddress.Any, serverPort);
                listener.Start();
            }
            catch (SocketException) { listener = null; return false; }
            TcpListener own = listener;
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        TcpClient tcp = own.AcceptTcpClient();
                        lock (connections)
                        {
                            if (connections.Count >= maxConnections) { tcp.Close(); continue; }
                            connections.Add(new NetworkConnection(tcp).Start(side.inbox));
                        }
                    }
                }
                catch (Exception) { }
            }) { IsBackground = true }.Start();
            return true;
        }

        public static void RegisterHandler(short msgType, NetworkMessageDelegate handler) { side.handlers[msgType] = handler; }
        public static void UnregisterHandler(short msgType) { side.handlers.Remove(msgType); }

        /// <summary>
        /// Each connection's Send result is ignored and nothing is returned, whereas the engine's
        /// NetworkServer.SendToAll returns a bool.
        /// </summary>
        public static void SendToAll(short msgType, MessageBase msg)
        {
            lock (connections) foreach (NetworkConnection c in connections) c.Send(msgType, msg);
        }

        public static void DisconnectAll()
        {
            lock (connections)
            {
                foreach (NetworkConnection c in connections) c.Disconnect();
                connections.Clear();
            }
        }

        public static void Shutdown()
        {
            DisconnectAll();
            listener?.Stop();
            listener = null;
        }
    }

    public class NetworkClient
    {
        readonly Handlers side = new Handlers();
        NetworkConnection connection;
        TcpClient tcp;

        /// <summary>
        /// Only the arguments are checked: the config is not kept and its channels play no part,
        /// since every message goes over the one TCP stream.
        /// </summary>
        public bool Configure(ConnectionConfig config, int maxConnections) { return config != null && maxConnections > 0; }
        public void RegisterHandler(short msgType, NetworkMessageDelegate handler) { side.handlers[msgType] = handler; }
        public void UnregisterHandler(short msgType) { side.handlers.Remove(msgType); }

        public void Connect(string serverIp, int serverPort)
        {
            tcp = new TcpClient();
            tcp.ConnectAsync(serverIp, serverPort).ContinueWith(t =>
            {
                if (t.IsFaulted) side.inbox.Enqueue(new NetworkMessage { msgType = MsgType.Disconnect, reader = new NetworkReader(new byte[0]) });
                else (connection = new NetworkConnection(tcp)).Start(side.inbox);
            });
        }

        public bool Send(short msgType, MessageBase msg) { return connection != null && connection.Send(msgType, msg); }
        public void Disconnect() { tcp?.Close(); }
    }

    // Local-network discovery: the server broadcasts broadcastData once a second of game time on
    // broadcastPort; a client listens there and reports each broadcast it hears. A running
    // discovery refuses another start.
    public class NetworkDiscovery : MonoBehaviour
    {
        public int broadcastPort = 47777;
        public string broadcastData = "HELLO";
        /// <summary>
        /// showGUI has no effect, as this class has no OnGUI, while the engine's NetworkDiscovery
        /// draws its own start buttons when the flag is set.
        /// </summary>
        public bool showGUI = true;
        public bool isServer { get; private set; }
        public bool isClient { get; private set; }
        public bool running { get { return socket != null; } }

        UdpClient socket;
        float nextBroadcast;
        readonly ConcurrentQueue<KeyValuePair<string, string>> heard = new ConcurrentQueue<KeyValuePair<string, string>>();

        /// <summary>
        /// Always answers true and sets nothing up, and the start methods here work without it,
        /// whereas the engine's discovery must be initialized before it can start.
        /// </summary>
        public bool Initialize() { return true; }

        public bool StartAsServer()
        {
            if (running) return false;
            socket = new UdpClient { EnableBroadcast = true };
            isServer = true;
            nextBroadcast = 0;
            return true;
        }

        public bool StartAsClient()
        {
            if (running) return false;
            try
            {
                socket = new UdpClient();
                socket.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                socket.Client.Bind(new IPEndPoint(IPAddress.Any, broadcastPort));
            }
            catch (SocketException) { socket = null; return false; }
            isClient = true;
            UdpClient own = socket;
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        IPEndPoint from = new IPEndPoint(IPAddress.Any, 0);
                        byte[] data = own.Receive(ref from);
                        // The sender is reported as a plain IPv4 string, whereas the engine's
                        // discovery passes the address in IPv6-mapped form with a "::ffff:"
                        // prefix.
                        heard.Enqueue(new KeyValuePair<string, string>(from.Address.ToString(), Encoding.UTF8.GetString(data)));
                    }
                }
                catch (Exception) { }
            }) { IsBackground = true }.Start();
            return true;
        }

        public void StopBroadcast()
        {
            socket?.Close();
            socket = null;
            isServer = isClient = false;
        }

        // A destroyed discovery closes its socket, so its port is free for the next one.
        void OnDestroy() { StopBroadcast(); }

        void Update()
        {
            // Broadcasts follow game time, the clock by which listeners let an entry expire.
            if (isServer && Time.time >= nextBroadcast)
            {
                nextBroadcast = Time.time + 1;
                byte[] data = Encoding.UTF8.GetBytes(broadcastData);
                try { socket.Send(data, data.Length, new IPEndPoint(IPAddress.Broadcast, broadcastPort)); } catch (SocketException) { }
            }
            KeyValuePair<string, string> entry;
            while (heard.TryDequeue(out entry)) OnReceivedBroadcast(entry.Key, entry.Value);
        }

        public virtual void OnReceivedBroadcast(string fromAddress, string data) { }
    }
}
