// Stand-in for the engine's networking (UnityEngine.Networking): the stand-in is always the host, so server
// checks hold; writers and readers do a real byte round trip.
using System;
using System.IO;

namespace UnityEngine.Networking
{
    [AttributeUsage(AttributeTargets.Method)] public partial class ServerAttribute : Attribute { }

    public static partial class NetworkServer
    {
        public static bool active => true;
        public static void Destroy(GameObject obj) => Object.Destroy(obj);
    }

    public partial class NetworkWriter
    {
        private readonly MemoryStream stream = new MemoryStream();
        public void Write(byte v) => stream.WriteByte(v);
        public byte[] ToArray() => stream.ToArray();
    }

    public partial class NetworkReader
    {
        private readonly MemoryStream stream;
        public NetworkReader(byte[] buffer) { stream = new MemoryStream(buffer); }
        public NetworkReader(NetworkWriter writer) : this(writer.ToArray()) { }
        public byte ReadByte() => (byte)stream.ReadByte();
    }
}
