/*
 * Stand-in for Microsoft.Xna.Framework.Net (Xbox LIVE network sessions), which MonoGame does not
 * have. Packets are plain binary writers and readers over a packet's bytes. No other console can
 * be reached, so the session hands what is sent back to this console.
 */
using System.Collections.Generic;
using System.IO;

namespace Microsoft.Xna.Framework.Net
{
    public sealed class PacketWriter : BinaryWriter
    {
        public PacketWriter() : base(new MemoryStream()) { }

        internal byte[] TakeBytes()
        {
            MemoryStream stream = (MemoryStream)BaseStream;
            byte[] bytes = stream.ToArray();
            stream.SetLength(0);
            return bytes;
        }
    }

    public sealed class PacketReader : BinaryReader
    {
        public PacketReader() : base(new MemoryStream()) { }

        internal void Fill(byte[] bytes)
        {
            MemoryStream stream = (MemoryStream)BaseStream;
            stream.SetLength(0);
            stream.Write(bytes, 0, bytes.Length);
            stream.Position = 0;
        }
    }

    public sealed class NetworkSessionProperties
    {
    }

    /// <summary>
    /// A session with this console alone: each packet sent is queued to be received here.
    /// </summary>
    public sealed class NetworkSession
    {
        private readonly Queue<byte[]> packets = new Queue<byte[]>();

        public bool IsDataAvailable => packets.Count > 0;

        public void SendData(PacketWriter writer)
        {
            packets.Enqueue(writer.TakeBytes());
        }

        public int ReceiveData(PacketReader reader)
        {
            byte[] bytes = packets.Dequeue();
            reader.Fill(bytes);
            return bytes.Length;
        }
    }
}
