using System;

/// <summary>
/// The message session under the names the send-and-await helpers use: 001 AsyncExtensions
/// (<c>TcpServerConnection</c>) and 003 AwaitableExtensions (<c>MessageClient</c>, whose member
/// names are obfuscated). Each hands on to the session's own member.
/// </summary>
internal sealed partial class ChannelSession
{
    public bool TrySend(byte[] sourceId, byte[] targetId, CommandCode command, object payload, ReceiveOptions options)
        => Send(sourceId, targetId, command, payload, options);

    public void AddMessageReceived(DataReceivedHandler handler) => AddReceived(handler);

    public void RemoveMessageReceived(DataReceivedHandler handler) => RemoveReceived(handler);

    /// <summary>The handler runs when the connection closes or the session is disposed.</summary>
    public void AddDisposed(EventHandler handler) => Disconnected += handler;

    public void RemoveDisposed(EventHandler handler) => Disconnected -= handler;

    public bool __nc230fcf598669118f9b2da6d(byte[] sourceId, byte[] targetId, CommandCode command, object payload, ReceiveOptions options)
        => Send(sourceId, targetId, command, payload, options);

    public void __naedc950d61c1773018d56cc3(DataReceivedHandler handler) => AddReceived(handler);

    public void __n765c94e88766bdc3831ca50b(DataReceivedHandler handler) => RemoveReceived(handler);

    public void __n94238cb6c0ee346cf6f65fc6(EventHandler handler) => AddDisposed(handler);

    public void __n11da9e53febc8b96fbef7778(EventHandler handler) => RemoveDisposed(handler);

    public bool __n140f1b8c15eeb76b9640c0b3() => IsReady();
}
