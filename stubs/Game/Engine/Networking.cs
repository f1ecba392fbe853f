// Stand-in for the engine's networking (UnityEngine.Networking): the stand-in is always the host, so server,
// client and authority checks hold; writers and readers do a real binary round trip.
using System;
using System.IO;
using System.Text;

namespace UnityEngine.Networking
{
    [AttributeUsage(AttributeTargets.Method)] public partial class ServerAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Method)] public partial class ClientAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Method)] public partial class CommandAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Field)]
    public partial class SyncVarAttribute : Attribute
    {
        public string hook;
    }

    public static partial class NetworkServer
    {
        public static bool active => true;
        public static void Spawn(GameObject obj) { }
        public static void Destroy(GameObject obj) => Object.Destroy(obj);
    }

    public static partial class NetworkClient
    {
        public static bool active => true;
    }

    public partial struct NetworkInstanceId
    {
        public NetworkInstanceId(uint value) { Value = value; }
        public uint Value { get; }
        public bool IsEmpty() => Value == 0;
    }

    public partial class NetworkIdentity : MonoBehaviour
    {
        private static uint lastId;
        private NetworkInstanceId id;
        public bool hasAuthority => true;
        public bool isServer => true;
        public bool isClient => true;
        /// <summary>Unique per object, given on first use.</summary>
        public NetworkInstanceId netId => id.IsEmpty() ? id = new NetworkInstanceId(++lastId) : id;
    }

    public partial class NetworkBehaviour : MonoBehaviour
    {
        public bool hasAuthority => true;
        public bool isServer => true;
        public bool isClient => true;
        /// <summary>False unless the game marks the object as the local player's.</summary>
        public bool isLocalPlayer { get; set; }
    }

    public partial class NetworkWriter
    {
        private readonly MemoryStream stream = new MemoryStream();
        private readonly BinaryWriter w;
        public NetworkWriter() { w = new BinaryWriter(stream, Encoding.UTF8); }

        public void Write(byte v) => w.Write(v);
        public void Write(int v) => w.Write(v);
        public void Write(float v) => w.Write(v);
        public void Write(bool v) => w.Write(v);
        public void Write(string v) => w.Write(v ?? "");
        public void Write(Vector3 v)
        {
            w.Write(v.x);
            w.Write(v.y);
            w.Write(v.z);
        }
        public byte[] ToArray() => stream.ToArray();
        public byte[] AsArray() => stream.ToArray();
    }

    public partial class NetworkReader
    {
        private readonly BinaryReader r;
        public NetworkReader(byte[] buffer) { r = new BinaryReader(new MemoryStream(buffer), Encoding.UTF8); }
        public NetworkReader(NetworkWriter writer) : this(writer.ToArray()) { }

        public byte ReadByte() => r.ReadByte();
        public int ReadInt32() => r.ReadInt32();
        public float ReadSingle() => r.ReadSingle();
        public bool ReadBoolean() => r.ReadBoolean();
        public string ReadString() => r.ReadString();
        public Vector3 ReadVector3() => new Vector3(r.ReadSingle(), r.ReadSingle(), r.ReadSingle());
    }
}
