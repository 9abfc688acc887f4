using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;

/// <summary>
/// Packet layout of a ChannelSession: the header in its fixed layout, then the body. An object
/// payload goes out in its marshalled layout.
/// </summary>
internal static class ObjectSerializer
{
    public static readonly int HeaderSize = Marshal.SizeOf<PacketHeader>();

    /// <summary>The longest body of one packet; Send splits a longer one into parts.</summary>
    public const int MaxPayloadLength = 32768;

    /// <summary>The longest plain segment of an encrypted channel: a header and a full body.</summary>
    public static readonly int MarkerLength = HeaderSize + MaxPayloadLength;

    public static byte[] SerializeObject(object value)
    {
        if (value == null)
        {
            return null;
        }
        byte[] bytes = new byte[Marshal.SizeOf(value)];
        IntPtr buffer = Marshal.AllocHGlobal(bytes.Length);
        try
        {
            Marshal.StructureToPtr(value, buffer, false);
            Marshal.Copy(buffer, bytes, 0, bytes.Length);
        }
        finally
        {
            Marshal.FreeHGlobal(buffer);
        }
        return bytes;
    }

    public static byte[] BuildPacket(Packet packet)
    {
        byte[] header = StructMarshaler.ToBytes(packet.Header);
        byte[] bytes = new byte[header.Length + packet.Header.Length];
        Buffer.BlockCopy(header, 0, bytes, 0, header.Length);
        if (packet.Header.Length > 0)
        {
            Buffer.BlockCopy(packet.Body, 0, bytes, header.Length, packet.Header.Length);
        }
        return bytes;
    }

    public static PacketHeader ParseHeader(byte[] header) => StructMarshaler.FromBytes<PacketHeader>(header);
}

/// <summary>
/// Writes a record type (<see cref="RecordAttribute"/>) field by field in its FieldOrderRegistry
/// order: numbers and enums as 4-byte ints, byte arrays as their length and then their bytes.
/// </summary>
internal static class Serializer
{
    /// <summary>
    /// The bytes are the same either way: an encrypted session encrypts every segment it sends
    /// (QueuedTransport.TrySend).
    /// </summary>
    public static byte[] Serialize(object value, bool encrypted)
    {
        using MemoryStream stream = new MemoryStream();
        using BinaryWriter writer = new BinaryWriter(stream);
        foreach (FieldInfo field in FieldOrderRegistry.GetFieldOrder(value.GetType()))
        {
            object item = field.GetValue(value);
            if (item is byte[] bytes)
            {
                writer.Write(bytes.Length);
                writer.Write(bytes);
            }
            else
            {
                writer.Write(Convert.ToInt32(item));
            }
        }
        writer.Flush();
        return stream.ToArray();
    }
}
