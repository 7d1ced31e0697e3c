// Stand-in for Unity's UNet (UnityEngine.Networking): one process is server and client at once (loopback). Commands
// reach the server copy of an object and RPCs every client copy with the same netId, through UNet's message bytes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine.Networking
{
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class CommandAttribute : Attribute { public int channel; }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ClientRpcAttribute : Attribute { public int channel; }

    public delegate void NetworkMessageDelegate(NetworkMessage netMsg);

    public class MessageBase
    {
        public virtual void Serialize(NetworkWriter writer) { }
        public virtual void Deserialize(NetworkReader reader) { }
    }

    public class NetworkMessage
    {
        public short msgType;
        public NetworkConnection conn;
        public NetworkReader reader;

        public TMsg ReadMessage<TMsg>() where TMsg : MessageBase, new()
        {
            var message = new TMsg();
            message.Deserialize(reader);
            return message;
        }
    }

    /// <summary>One end of a client's link to the server: the server's end delivers to the client, the client's to the server.</summary>
    public class NetworkConnection
    {
        internal Dictionary<short, NetworkMessageDelegate> handlers;
        internal NetworkConnection peer;

        public int connectionId;
        public bool isConnected = true;

        /// <summary>Sends a message; it arrives when the frame ends, as over a network.</summary>
        public bool Send(short msgType, MessageBase msg)
        {
            var writer = new NetworkWriter();
            msg.Serialize(writer);
            var bytes = writer.ToArray();
            NetworkServer.Pending.Add(() =>
            {
                NetworkMessageDelegate handler;
                if (isConnected && handlers.TryGetValue(msgType, out handler))
                    handler(new NetworkMessage { msgType = msgType, conn = peer, reader = new NetworkReader(bytes) });
            });
            // This stub always returns true; UNet returns false when the send fails.
            return true;
        }
    }

    public static class NetworkServer
    {
        internal static readonly Dictionary<short, NetworkMessageDelegate> Handlers = new Dictionary<short, NetworkMessageDelegate>();
        internal static readonly List<Action> Pending = new List<Action>();

        /// <summary>
        /// Always true in this stub, with no server started; in UNet it is true only while a server
        /// runs.
        /// </summary>
        public static bool active = true;
        /// <summary>The server's end of each client's connection.</summary>
        public static readonly List<NetworkConnection> connections = new List<NetworkConnection>();

        static NetworkServer()
        {
            Host.FrameEnded += () =>
            {
                var arrived = Pending.ToList();
                Pending.Clear();
                foreach (var deliver in arrived) deliver();
            };
            Host.Cleared += () => { Handlers.Clear(); Pending.Clear(); connections.Clear(); };
        }

        public static void RegisterHandler(short msgType, NetworkMessageDelegate handler) { Handlers[msgType] = handler; }
        public static void UnregisterHandler(short msgType) { Handlers.Remove(msgType); }
    }

    /// <summary>A client of the server in this process (loopback): made connected.</summary>
    public class NetworkClient
    {
        private readonly Dictionary<short, NetworkMessageDelegate> _handlers = new Dictionary<short, NetworkMessageDelegate>();

        /// <summary>
        /// Always true in this stub; in UNet it is true only while a client is active.
        /// </summary>
        public static bool active = true;

        public NetworkClient()
        {
            var serverEnd = new NetworkConnection { connectionId = NetworkServer.connections.Count, handlers = _handlers };
            connection = new NetworkConnection { connectionId = serverEnd.connectionId, handlers = NetworkServer.Handlers, peer = serverEnd };
            serverEnd.peer = connection;
            NetworkServer.connections.Add(serverEnd);
        }

        /// <summary>The client's end of its connection to the server.</summary>
        public NetworkConnection connection { get; private set; }

        public void RegisterHandler(short msgType, NetworkMessageDelegate handler) { _handlers[msgType] = handler; }
        public void UnregisterHandler(short msgType) { _handlers.Remove(msgType); }
        public bool Send(short msgType, MessageBase msg) { return connection.Send(msgType, msg); }
    }

    public static class ClientScene
    {
        /// <summary>The object with that id here: the server's copy.</summary>
        public static GameObject FindLocalObject(NetworkInstanceId netId)
        {
            var copy = NetworkIdentity.Copies(netId).OrderByDescending(identity => identity.isServer).FirstOrDefault();
            return copy != null ? copy.gameObject : null;
        }
    }

    public static class NetworkCRC
    {
        public static readonly Dictionary<string, int> Behaviours = new Dictionary<string, int>();

        public static void RegisterBehaviour(string name, int channel) { Behaviours[name] = channel; }
    }

    public struct NetworkInstanceId
    {
        public NetworkInstanceId(uint value) { Value = value; }

        public uint Value { get; private set; }

        public static bool operator ==(NetworkInstanceId a, NetworkInstanceId b) { return a.Value == b.Value; }
        public static bool operator !=(NetworkInstanceId a, NetworkInstanceId b) { return a.Value != b.Value; }
        public override bool Equals(object obj) { return obj is NetworkInstanceId other && other.Value == Value; }
        public override int GetHashCode() { return (int)Value; }
        public override string ToString() { return Value.ToString(); }
    }

    /// <summary>A networked object's copy in this process: its id, and whether it is the server's, a client's, or has authority.</summary>
    public class NetworkIdentity : MonoBehaviour
    {
        private static readonly List<NetworkIdentity> spawned = new List<NetworkIdentity>();

        static NetworkIdentity() { Host.Cleared += () => spawned.Clear(); }

        public NetworkInstanceId netId { get; private set; }
        public bool isServer { get; private set; }
        public bool isClient { get; private set; }
        public bool hasAuthority { get; private set; }
        /// <summary>
        /// Nothing in this stub sets it, so it stays false; in UNet it is true on the local
        /// player's object.
        /// </summary>
        public bool isLocalPlayer { get; private set; }

        internal static IEnumerable<NetworkIdentity> Copies(NetworkInstanceId id) { return spawned.Where(i => i != null && i.netId == id).ToList(); }

        /// <summary>The host spawns this copy, as UNet does: OnStartServer, OnStartClient, then OnStartAuthority.</summary>
        public void Spawn(uint id, bool server, bool client, bool authority)
        {
            netId = new NetworkInstanceId(id);
            isServer = server;
            isClient = client;
            hasAuthority = authority;
            spawned.Add(this);
            var behaviours = GetComponents<NetworkBehaviour>();
            if (server) foreach (var b in behaviours) b.OnStartServer();
            if (client) foreach (var b in behaviours) { b.PreStartClient(); b.OnStartClient(); }
            if (authority) foreach (var b in behaviours) b.OnStartAuthority();
        }

        private void OnDestroy()
        {
            foreach (var b in GetComponents<NetworkBehaviour>()) b.OnNetworkDestroy();
            spawned.Remove(this);
        }
    }

    [RequireComponent(typeof(NetworkIdentity))]
    public class NetworkBehaviour : MonoBehaviour
    {
        public delegate void CmdDelegate(NetworkBehaviour obj, NetworkReader reader);

        private static readonly Dictionary<int, KeyValuePair<Type, CmdDelegate>> commands = new Dictionary<int, KeyValuePair<Type, CmdDelegate>>();
        private static readonly Dictionary<int, KeyValuePair<Type, CmdDelegate>> rpcs = new Dictionary<int, KeyValuePair<Type, CmdDelegate>>();

        private NetworkIdentity Identity { get { return GetComponent<NetworkIdentity>(); } }
        public bool hasAuthority { get { return Identity.hasAuthority; } }
        public bool isServer { get { return Identity.isServer; } }
        public bool isClient { get { return Identity.isClient; } }
        public bool isLocalPlayer { get { return Identity.isLocalPlayer; } }
        public NetworkInstanceId netId { get { return Identity.netId; } }

        public virtual void OnStartServer() { }
        public virtual void OnStartClient() { }
        public virtual void OnStartAuthority() { }
        public virtual void PreStartClient() { }
        public virtual void OnNetworkDestroy() { }
        public virtual bool OnSerialize(NetworkWriter writer, bool initialState) { return false; }
        public virtual void OnDeserialize(NetworkReader reader, bool initialState) { }

        protected static void RegisterCommandDelegate(Type invokeClass, int cmdHash, CmdDelegate func)
        {
            if (!commands.ContainsKey(cmdHash)) commands[cmdHash] = new KeyValuePair<Type, CmdDelegate>(invokeClass, func);
        }

        protected static void RegisterRpcDelegate(Type invokeClass, int rpcHash, CmdDelegate func)
        {
            if (!rpcs.ContainsKey(rpcHash)) rpcs[rpcHash] = new KeyValuePair<Type, CmdDelegate>(invokeClass, func);
        }

        /// <summary>A command: its bytes reach the server copy of this object.</summary>
        protected void SendCommandInternal(NetworkWriter writer, int channelId, string cmdName)
        {
            if (!hasAuthority && !isLocalPlayer)
            {
                Debug.LogWarning("Trying to send command for object without authority.");
                return;
            }
            // The command runs at once, inside this call, and channelId is ignored; in UNet it
            // goes through the client's connection and runs on the server later. This also differs
            // from Send in this stub, which waits for the frame's end.
            Deliver(writer.FinishMessage(), commands, i => i.isServer);
        }

        /// <summary>An RPC: its bytes reach every client copy of this object.</summary>
        protected void SendRPCInternal(NetworkWriter writer, int channelId, string rpcName)
        {
            if (!isServer)
            {
                Debug.LogWarning("ClientRpc call on un-spawned object or not on the server: " + rpcName);
                return;
            }
            // Runs at once for every client copy with this netId; UNet sends the RPC over the
            // network to the object's ready observers.
            Deliver(writer.FinishMessage(), rpcs, i => i.isClient);
        }

        private static void Deliver(byte[] message, Dictionary<int, KeyValuePair<Type, CmdDelegate>> handlers, Func<NetworkIdentity, bool> receives)
        {
            var header = new NetworkReader(message);
            header.ReadInt16();
            header.ReadInt16();
            int hash = (int)header.ReadPackedUInt32();
            var id = header.ReadNetworkId();
            KeyValuePair<Type, CmdDelegate> handler;
            if (!handlers.TryGetValue(hash, out handler)) return;
            foreach (var copy in NetworkIdentity.Copies(id).Where(receives))
            {
                var target = copy.GetComponents<NetworkBehaviour>().FirstOrDefault(b => handler.Key.IsInstanceOfType(b));
                if (target == null) continue;
                var reader = new NetworkReader(message);
                reader.Skip(header.Position);
                handler.Value(target, reader);
            }
        }
    }

    public class NetworkWriter
    {
        private readonly MemoryStream _stream = new MemoryStream();
        private readonly BinaryWriter _writer;

        public NetworkWriter() { _writer = new BinaryWriter(_stream); }

        public void Write(short value) { _writer.Write(value); }
        public void Write(int value) { _writer.Write(value); }
        public void Write(bool value) { _writer.Write(value); }
        public void Write(float value) { _writer.Write(value); }
        public void Write(NetworkInstanceId value) { WritePackedUInt32(value.Value); }
        public void WriteBytesAndSize(byte[] buffer, int count) { _writer.Write((ushort)count); _writer.Write(buffer, 0, count); }
        public byte[] ToArray() { _writer.Flush(); return _stream.ToArray(); }

        /// <summary>UNet's packed unsigned int: 1 to 5 bytes.</summary>
        public void WritePackedUInt32(uint value)
        {
            if (value <= 240) { _writer.Write((byte)value); return; }
            if (value <= 2287) { _writer.Write((byte)((value - 240) / 256 + 241)); _writer.Write((byte)((value - 240) % 256)); return; }
            if (value <= 67823) { _writer.Write((byte)249); _writer.Write((byte)((value - 2288) / 256)); _writer.Write((byte)((value - 2288) % 256)); return; }
            if (value <= 16777215) { _writer.Write((byte)250); _writer.Write((byte)(value & 0xFF)); _writer.Write((byte)((value >> 8) & 0xFF)); _writer.Write((byte)((value >> 16) & 0xFF)); return; }
            _writer.Write((byte)251);
            _writer.Write(value);
        }

        /// <summary>Puts the message's size (all but the 4 header bytes) in its first two bytes.</summary>
        public byte[] FinishMessage()
        {
            _writer.Flush();
            var bytes = _stream.ToArray();
            ushort size = (ushort)(bytes.Length - 4);
            bytes[0] = (byte)(size & 0xFF);
            bytes[1] = (byte)(size >> 8);
            return bytes;
        }
    }

    public class NetworkReader
    {
        private readonly BinaryReader _reader;

        public NetworkReader(byte[] buffer) { _reader = new BinaryReader(new MemoryStream(buffer)); }

        internal int Position { get { return (int)_reader.BaseStream.Position; } }
        internal void Skip(int bytes) { _reader.BaseStream.Position += bytes; }

        public short ReadInt16() { return _reader.ReadInt16(); }
        public int ReadInt32() { return _reader.ReadInt32(); }
        public bool ReadBoolean() { return _reader.ReadBoolean(); }
        public float ReadSingle() { return _reader.ReadSingle(); }
        public NetworkInstanceId ReadNetworkId() { return new NetworkInstanceId(ReadPackedUInt32()); }
        public byte[] ReadBytesAndSize() { return _reader.ReadBytes(_reader.ReadUInt16()); }

        public uint ReadPackedUInt32()
        {
            byte a0 = _reader.ReadByte();
            if (a0 < 241) return a0;
            byte a1 = _reader.ReadByte();
            if (a0 <= 248) return 240 + 256u * (uint)(a0 - 241) + a1;
            byte a2 = _reader.ReadByte();
            if (a0 == 249) return 2288 + 256u * a1 + a2;
            byte a3 = _reader.ReadByte();
            if (a0 == 250) return a1 + ((uint)a2 << 8) + ((uint)a3 << 16);
            byte a4 = _reader.ReadByte();
            return a1 + ((uint)a2 << 8) + ((uint)a3 << 16) + ((uint)a4 << 24);
        }
    }
}
