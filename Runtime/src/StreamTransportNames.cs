using System.IO;

/// <summary>
/// The names under which 003 (<c>PipeClientBase</c>, obfuscated members in declaration order)
/// and 004 (<c>FrameChannel</c>) use the stream transport; each hands on to its 001 member.
/// </summary>
internal abstract partial class StreamTransport
{
    /// <summary>
    /// Opens the link: the subclasses set <see cref="stream"/> first, then call this.
    /// </summary>
    public virtual void Connect() => StartConnection();

    public virtual void Start() => StartConnection();

    public void czn(MessageHandler handler) => AddMessageReceived(handler);

    public void czo(MessageHandler handler) => RemoveMessageReceived(handler);

    public void czp(VoidHandler handler) => AddOpened(handler);

    public void czq(VoidHandler handler) => RemoveOpened(handler);

    public void czr(VoidHandler handler) => AddClosed(handler);

    public void czs(VoidHandler handler) => RemoveClosed(handler);

    public bool czt() => IsRunning();

    public void czw(string address) => SetAddress(address);

    public void __n3b4038f28ce9862e1dee37e0() => Connect();

    public void __ne2a2ab2d832a49422a6433ac(MessageKind2 kind, object payload) => SendMessage(kind, payload);

    protected object _lock => syncRoot;

    protected object SyncRoot => syncRoot;

    protected Stream _clientPipe { get => stream; set => stream = value; }

    protected Stream Stream { get => stream; set => stream = value; }

    protected string Endpoint => address;

    protected string GetPipeName() => address;

    protected string GetEndpoint() => address;

    protected void ForceDisconnect() => RaiseClosed();

    protected void RaiseFinished() => RaiseClosed();

    /// <summary>
    /// <see cref="Dispose()"/> runs Dispose(bool), ReleaseResources and Dispose2 in turn, so an
    /// override of any of them takes part.
    /// </summary>
    protected virtual void Dispose(bool disposing) => ReleaseResources(disposing);

    protected virtual void ReleaseResources(bool disposing) => Dispose2(disposing);
}
