/*
 * Wraps another TransportOptions and layers optional encryption state on it while exposing the
 * same transport surface. The constructor subscribes to the inner transport's events and re-raises
 * them with this object as sender, most after running a protected hook that subclasses override.
 * Query and configuration calls are passed straight to the inner transport. SetCipher installs a
 * cipher that subclasses detect through HasCipher, and both Disconnect and Dispose clear it again
 * through ResetCipher. Connecting, sending bytes and raising DataReceived are left to subclasses.
 */
using System;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using CipherMode = CipherMode2;

internal abstract class SecureChannelBase : TransportOptions, IDisposable
{
    /// <summary>
    /// Set once in the constructor; its events stay subscribed until DisposeCore removes the
    /// handlers.
    /// </summary>
    protected readonly TransportOptions inner;
    /// <summary>
    /// Null until SetCipher runs and set back to null by ResetCipher; HasCipher reports which state
    /// it is in.
    /// </summary>
    protected ICipher? cipher;

    /// <summary>
    /// Makes the unsubscribe and cleanup work in DisposeCore happen at most once.
    /// </summary>
    protected bool disposed;

    public event EventHandler? Connected;
    public event EventHandler? Disconnected;
    public event ConnectionErrorHandler? Received;
    public event EventHandler? Faulted;
    public event EventHandler? Closed;

    /// <summary>
    /// Incoming data is not re-raised here: the inner DataReceived event only reaches the OnData
    /// hook, so each subclass declares this event and decides what to raise from OnData.
    /// </summary>
    public abstract event DataReceivedHandler? DataReceived;

    public abstract void Connect(IPEndPoint asiakasOsoite);

    public abstract void Connect(string palvelinOsoite, int palvelinPortti);
    public abstract void Connect(string palvelinOsoite, int palvelinPortti, ConnectOptions jaettuTiedostoCallback);
    public abstract void Connect(string palvelinOsoite, int palvelinPortti,
        ConnectOptions jaettuTiedostoCallback, string kayttajatunnus,
        int kayttajanId, string laite, string pin);

    public abstract bool TrySend(byte[] kyselynTunniste, int kyselyVersio = 0, int? kyselynSekvenssinumero = null);

    public abstract bool IsConnected();

    /// <summary>
    /// Subscribing here means the inner transport's events reach this wrapper from construction on,
    /// before any Connect call.
    /// </summary>
    protected SecureChannelBase(TransportOptions transport)
    {
        inner = transport;
        inner.Connected += OnInnerConnected;
        inner.Disconnected += OnInnerDisconnected;
        inner.Received += OnInnerReceived;
        inner.Faulted += OnInnerFaulted;
        inner.DataReceived += OnInnerDataReceived;
        inner.Closed += OnInnerClosed;
    }

    protected bool HasCipher()
    {
        return cipher != null;
    }

    public string GetAddress()
    {
        return inner.GetAddress();
    }

    public void Send(string value)
    {
        inner.Send(value);
    }

    public bool IsOpen()
    {
        return inner.IsOpen();
    }

    public string GetServerName()
    {
        return inner.GetServerName();
    }

    public X509Certificate2? GetCertificate()
    {
        return inner.GetCertificate();
    }

    public CloseReason? GetCloseReason()
    {
        return inner.GetCloseReason();
    }

    public IPEndPoint? GetLocalEndPoint()
    {
        return inner.GetLocalEndPoint();
    }

    public IPEndPoint? GetRemoteEndPoint()
    {
        return inner.GetRemoteEndPoint();
    }

    public ConnectionKind GetConnectionKind()
    {
        return inner.GetConnectionKind();
    }

    public SocketOptions GetOptions()
    {
        return inner.GetOptions();
    }

    public void SetOptions(SocketOptions options)
    {
        inner.SetOptions(options);
    }

    /// <summary>
    /// The cipher is cleared, and OnReset runs, before the inner transport is disconnected.
    /// </summary>
    public void Disconnect()
    {
        ResetCipher();
        inner.Disconnect();
    }

    /// <summary>
    /// CBC uses both the key and the initialization vector, while GCM uses only the key. Any other
    /// mode throws ArgumentException with the mode in its message. Because the field is assigned
    /// only after the switch, an earlier cipher stays in place when that happens.
    /// </summary>
    public void SetCipher(CipherMode turvetoimintatyyppi, byte[] turvetoimintaAvain,
        byte[] alustusVektori)
    {
        ICipher var;
        switch (turvetoimintatyyppi)
        {
            case CipherMode.CBC:
                var = new CbcCipher(turvetoimintaAvain, alustusVektori);
                break;
            case CipherMode.GCM:
                var = new GcmCipher(turvetoimintaAvain);
                break;
            default:
                throw new ArgumentException($"{ResourceStringLoader.GetString(1742154786)}{turvetoimintatyyppi}");
        }

        cipher = var;
    }

    public TransportOptions GetUnderlying()
    {
        return inner.GetUnderlying();
    }

    public override string ToString()
    {
        return $"{ResourceStringLoader.GetString(1742154758)}{GetType().Name}{ResourceStringLoader.GetString(1742155774)}{inner}";
    }

    /// <summary>
    /// The hook runs before outside handlers, so a subclass can prepare its state before listeners
    /// see the connection.
    /// </summary>
    private void OnInnerConnected(object? sender, EventArgs e)
    {
        OnConnected();
        Connected?.Invoke(this, e);
    }

    private void OnInnerDisconnected(object? sender, EventArgs e)
    {
        Disconnected?.Invoke(this, e);
    }

    private void OnInnerReceived(object? sender, StateChangedEventArgs e)
    {
        OnReceived();
        Received?.Invoke(this, e);
    }

    private void OnInnerFaulted(object? sender, EventArgs e)
    {
        OnFaulted();
        Faulted?.Invoke(this, e);
    }

    private void OnInnerDataReceived(object? sender, DataReceivedArgs e)
    {
        OnData(e.Buffer, e.Offset, e.Count);
    }

    /// <summary>
    /// When something listens to Closed, the close is only reported. With no listener the wrapper
    /// disconnects itself, which also clears the cipher.
    /// </summary>
    private void OnInnerClosed(object? sender, EventArgs e)
    {
        if (Closed != null)
        {
            Closed(this, EventArgs.Empty);
        }
        else
        {
            Disconnect();
        }
    }

    public void Dispose()
    {
        DisposeCore(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Removing the handlers stops the inner transport from calling back into a disposed wrapper.
    /// The cipher is then cleared and Disconnected is raised one last time.
    /// </summary>
    protected virtual void DisposeCore(bool vapauta)
    {
        if (!disposed)
        {
            if (vapauta)
            {
                inner.Connected -= OnInnerConnected;
                inner.Disconnected -= OnInnerDisconnected;
                inner.Received -= OnInnerReceived;
                inner.Faulted -= OnInnerFaulted;
                inner.DataReceived -= OnInnerDataReceived;
                inner.Closed -= OnInnerClosed;
                ResetCipher();
                Disconnected?.Invoke(this, EventArgs.Empty);
            }

            disposed = true;
        }

        // This sits outside the disposed check, so the inner transport is disposed on every call,
        // including repeat calls.
        inner.Dispose();
    }

    private void ResetCipher()
    {
        OnReset();
        cipher = null;
    }

    /// <summary>
    /// The On* hooks do nothing by default; subclasses override them to react to connect, reset,
    /// receive, fault and incoming data.
    /// </summary>
    protected virtual void OnConnected()
    {
    }

    protected virtual void OnReset()
    {
    }

    protected virtual void OnReceived()
    {
    }

    protected virtual void OnFaulted()
    {
    }

    protected virtual void OnData(byte[] buffer, int offset, int count)
    {
    }
}
