using System;

/// <summary>
/// Data came in (001 <c>DataEventHandler</c>, 003 <c>MessageHandler</c>): bytes from a channel, or
/// a whole packet from a ChannelSession.
/// </summary>
internal delegate void DataReceivedHandler(object sender, DataReceivedEventArgs e);

/// <summary>A channel reports a change of state (001 <c>ErrorEventHandler</c>).</summary>
internal delegate void ConnectionErrorHandler(object sender, StateChangedEventArgs e);

internal sealed class StateChangedEventArgs : EventArgs
{
}

/// <summary>
/// What came in: bytes (<see cref="Buffer"/> from <see cref="Offset"/>, <see cref="Count"/> of
/// them), or a <see cref="Packet"/>. The other names are those the parts use for the same values.
/// </summary>
internal sealed class DataReceivedEventArgs : EventArgs
{
    public byte[] Buffer { get; set; }

    public int Offset { get; set; }

    public int Count { get; set; }

    public Packet Packet { get; set; }

    public byte[] Data { get => Buffer; set => Buffer = value; }

    public int Length { get => Count; set => Count = value; }

    public Packet Message => Packet;

    public Packet cof => Packet;
}
