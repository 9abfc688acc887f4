using System.Net;

/// <summary>
/// SecureChannelBase under the names that QueuedTransport (001) overrides and calls: each member
/// here hands on to the base member of the same role.
/// </summary>
internal abstract class ChannelDecorator : SecureChannelBase
{
    protected ChannelDecorator(IChannel channel) : base(channel)
    {
    }

    public override event DataReceivedHandler DataReceived
    {
        add => AddDataReceived(value);
        remove => RemoveDataReceived(value);
    }

    protected bool IsDisposed => disposed;

    public bool IsReady() => IsOpen();

    public ChannelSettings GetSettings() => GetOptions();

    public abstract void AddDataReceived(DataEventHandler handler);

    public abstract void RemoveDataReceived(DataEventHandler handler);

    public override void Connect(IPEndPoint endPoint) => StartConnection(endPoint);

    public override void Connect(string host, int port) => StartConnection(host, port);

    public override void Connect(string host, int port, ChannelSettings options) => StartConnection(host, port, options);

    public override void Connect(string host, int port, ChannelSettings options, string certificatePath, int certificateType, string certificatePassword, string targetHost)
        => StartConnection(host, port, options, certificatePath, certificateType, certificatePassword, targetHost);

    public abstract void StartConnection(IPEndPoint endPoint);

    public abstract void StartConnection(string host, int port);

    public abstract void StartConnection(string host, int port, ChannelSettings options);

    public abstract void StartConnection(string host, int port, ChannelSettings options, string certificatePath, int certificateType, string certificatePassword, string targetHost);

    /// <summary>The channel is disconnecting or being disposed; the cipher is still set.</summary>
    protected override void OnReset() => OnDisposing();

    protected virtual void OnDisposing()
    {
    }

    /// <summary>A send of the inner channel has gone out.</summary>
    protected override void OnFaulted() => OnClosed();

    protected virtual void OnClosed()
    {
    }

    protected override void OnData(byte[] buffer, int offset, int count) => OnDataReceived(buffer, offset, count);

    protected virtual void OnDataReceived(byte[] buffer, int offset, int count)
    {
    }
}
