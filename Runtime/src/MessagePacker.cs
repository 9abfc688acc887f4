using System;
using System.Runtime.InteropServices;

/// <summary>
/// Turns pipe messages into bytes and back. The header and the payload structs are laid out by
/// <see cref="StructMarshaler"/> in machine byte order.
/// </summary>
internal static class MessagePacker
{
    public static readonly int SharedIDMsgSize = Marshal.SizeOf<TlpHeader>();

    public static TlpHeader Deserialize(byte[] header) => StructMarshaler.FromBytes<TlpHeader>(header);

    public static byte[] Serialize(OutgoingMessage message)
    {
        byte[] payload = message.Payload ?? Array.Empty<byte>();
        byte[] data = new byte[SharedIDMsgSize + payload.Length];
        StructMarshaler.ToBytes(message.TLPPacket).CopyTo(data, 0);
        payload.CopyTo(data, SharedIDMsgSize);
        return data;
    }

    /// <summary>
    /// A payload is one of the pipe's structs, laid out as <see cref="StructMarshaler.ToBytes"/>
    /// does for its type.
    /// </summary>
    public static byte[] SerializePayload(object payload)
    {
        return (byte[])typeof(StructMarshaler).GetMethod(nameof(StructMarshaler.ToBytes))
            .MakeGenericMethod(payload.GetType()).Invoke(null, new[] { payload });
    }
}
