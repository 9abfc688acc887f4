using System.Runtime.InteropServices;

/// <summary>
/// One message on the runtime's pipe: a fixed header with its kind and payload size, then the
/// payload bytes (none when the size is 0).
/// </summary>
internal sealed class OutgoingMessage
{
    public TlpHeader TLPPacket;

    public byte[] Payload;
}

[StructLayout(LayoutKind.Sequential)]
internal struct TlpHeader
{
    public MessageKind2 ID_nSharedIDTLPType;

    public int ID_nSharedIDTLPSize;
}
