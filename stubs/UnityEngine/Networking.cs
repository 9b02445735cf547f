// Stand-in for the Unity engine (UnityEngine.Networking): NetworkBehaviour's sync-var bits and a
// real binary NetworkWriter and NetworkReader. There is no network transport.
using System;
using System.IO;

namespace UnityEngine.Networking
{
    [AttributeUsage(AttributeTargets.Field)] public sealed class SyncVarAttribute : Attribute { }

    public class NetworkBehaviour : MonoBehaviour
    {
        public uint syncVarDirtyBits { get; private set; }
        protected void SetSyncVar<T>(T value, ref T fieldValue, uint dirtyBit)
        {
            if (!Equals(value, fieldValue)) syncVarDirtyBits |= dirtyBit;
            fieldValue = value;
        }
        public void ClearAllDirtyBits() { syncVarDirtyBits = 0; }
        public virtual bool OnSerialize(NetworkWriter writer, bool initialState) { return false; }
        public virtual void OnDeserialize(NetworkReader reader, bool initialState) { }
    }

    public class NetworkWriter
    {
        readonly MemoryStream m_stream = new MemoryStream();
        readonly BinaryWriter m_writer;
        public NetworkWriter() { m_writer = new BinaryWriter(m_stream); }
        public void Write(float value) { m_writer.Write(value); }
        /// <summary>Seven bits a byte, low bits first; the high bit says another byte follows.</summary>
        public void WritePackedUInt32(uint value)
        {
            // Unity's writer packs by value range instead (values up to 240 fit one byte), so
            // these bytes match only this stub's reader.
            do { byte b = (byte)(value & 0x7F); value >>= 7; m_writer.Write(value != 0 ? (byte)(b | 0x80) : b); } while (value != 0);
        }
        public byte[] ToArray() { m_writer.Flush(); return m_stream.ToArray(); }
    }

    public class NetworkReader
    {
        readonly BinaryReader m_reader;
        public NetworkReader(byte[] buffer) { m_reader = new BinaryReader(new MemoryStream(buffer)); }
        public float ReadSingle() { return m_reader.ReadSingle(); }
        public uint ReadPackedUInt32()
        {
            uint value = 0; int shift = 0; byte b;
            do { b = m_reader.ReadByte(); value |= (uint)(b & 0x7F) << shift; shift += 7; } while ((b & 0x80) != 0);
            return value;
        }
    }
}
