using System.Runtime.InteropServices;

/// <summary>
/// A message of a ChannelSession (001 <c>Envelope</c>, 003 <c>ProtectedPayload</c>): a header and
/// a body of <c>Header.Length</c> bytes.
/// </summary>
internal sealed class Packet
{
    public PacketHeader Header = new PacketHeader { Marker = PacketHeader.ExpectedMarker };

    public byte[] Body;

    public Packet()
    {
    }

    public Packet(Packet packet)
    {
        Header = packet.Header;
        Body = packet.Body;
    }

    public Packet(byte[] sourceId, byte[] targetId, CommandCode command, byte[] body)
    {
        Header.SourceId = sourceId;
        Header.TargetId = targetId;
        Header.Command = command;
        Header.Length = body?.Length ?? 0;
        Body = body;
    }
}

/// <summary>
/// The packet header as it goes on the wire: a fixed layout of <see cref="ObjectSerializer.HeaderSize"/>
/// bytes. A message split in parts carries its part number (<see cref="Index"/>, from 1) and the
/// number of parts (<see cref="Count"/>).
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
internal struct PacketHeader
{
    /// <summary>The value every header carries; ChannelSession drops a connection that sends another.</summary>
    public const int ExpectedMarker = 636490665;

    public int Marker;

    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
    public byte[] SourceId;

    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
    public byte[] TargetId;

    public CommandCode Command;

    public int Index;

    public int Count;

    public int Length;
}

/// <summary>How ChannelSession.Send serializes an object payload (001 <c>SendOptions</c>, 003 <c>DeliveryMode</c>).</summary>
internal enum ReceiveOptions
{
    None,
    Encrypted
}
