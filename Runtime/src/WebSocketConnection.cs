/*
 * Implements IChannel explicitly, so these members are reached only through an IChannel reference,
 * never on a WebSocketConnection variable. Each one forwards to a member of the class with no
 * logic of its own. The event accessors add and remove handlers on class events whose names differ
 * from the interface's.
 */
using System;
using System.Net;
using System.Security.Cryptography.X509Certificates;

/// <summary>
/// The WebSocket connection as an <see cref="IChannel"/>: each member hands on to the one of the
/// same role in 001/src/WebSocketConnection.cs.
/// </summary>
internal sealed partial class WebSocketConnection
{
    /// <summary>
    /// Handlers subscribed as IChannel.Disconnected go onto the class's Closed event, while
    /// IChannel.Closed below goes onto ErrorOccurred; keep the two apart when changing either.
    /// </summary>
    event EventHandler IChannel.Disconnected
    {
        add => Closed += value;
        remove => Closed -= value;
    }

    event ConnectionErrorHandler IChannel.Received
    {
        add => ProgressChanged += value;
        remove => ProgressChanged -= value;
    }

    event EventHandler IChannel.Faulted
    {
        add => MessageSent += value;
        remove => MessageSent -= value;
    }

    event EventHandler IChannel.Closed
    {
        add => ErrorOccurred += value;
        remove => ErrorOccurred -= value;
    }

    event DataReceivedHandler IChannel.DataReceived
    {
        add => MessageReceived += value;
        remove => MessageReceived -= value;
    }

    string IChannel.GetAddress() => RequestPath;

    /// <summary>
    /// Send assigns its argument to RequestPath, the same property GetAddress returns.
    /// </summary>
    void IChannel.Send(string address) => RequestPath = address;

    string IChannel.GetServerName() => DefaultSubProtocol();

    X509Certificate2 IChannel.GetCertificate() => GetClientCertificate();

    SslResultCode? IChannel.GetCloseReason() => GetCloseStatus();

    IPEndPoint IChannel.GetLocalEndPoint() => LocalEndPoint;

    IPEndPoint IChannel.GetRemoteEndPoint() => RemoteEndPoint;

    SecurityProtocol IChannel.GetConnectionKind() => GetTransportType();

    ChannelSettings IChannel.GetOptions() => Options;

    void IChannel.SetOptions(ChannelSettings options) => Options = options;

    void IChannel.Disconnect() => CloseAsync2();

    void IChannel.SetCipher(CipherMode2 mode, byte[] key, byte[] iv) => HandleUnsupportedFrame(mode, key, iv);

    IChannel IChannel.GetUnderlying() => Clone();

    /// <summary>
    /// Returns whatever StartReceiveLoop returns, so each IsConnected query calls that method.
    /// </summary>
    bool IChannel.IsConnected() => StartReceiveLoop();
}
