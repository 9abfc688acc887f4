/*
 * Wraps an existing WebSocket as an IChannel so callers can exchange binary messages through the
 * same interface as other transports. The constructor takes the socket and its endpoints.
 * StartReceiveLoop then runs a background loop that joins message fragments and raises
 * MessageReceived once per complete message. SendBytes blocks until a binary send finishes, then
 * raises MessageSent. Send or receive failures go through InternalDisconnect, which either hands
 * shutdown to ErrorOccurred subscribers or closes the socket itself and raises Closed. Clone moves
 * the socket to a new instance, and Dispose cancels pending I/O before closing.
 */
using Serilog;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.WebSockets;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;

/// <summary>
/// WebSocket传输层实现类
/// </summary>
internal sealed partial class WebSocketConnection : IChannel, IDisposable
{
    #region 私有成员
    /// <summary>
    /// Send guard, set to 1 with Interlocked.Exchange: only one send runs at a time, and a
    /// concurrent caller gets false instead of waiting.
    /// </summary>
    private volatile int _sendLock;
    /// <summary>
    /// Set to 1 while a receive loop runs, so a second StartReceiveLoop call cannot start another
    /// loop on the same socket; ReceiveTask's finally block resets it.
    /// </summary>
    private volatile int _receiveLock;

    // 传输对象
    private WebSocket _webSocket;

    // 用于事件回调的对象
    private EventHandler _shutdownedEventHandler;
    private EventHandler _clearedSendEventHandler;
    private DataEventHandler _receivedEventHandler;
    /// <summary>
    /// When this handler is non-null, InternalDisconnect invokes it instead of closing the socket.
    /// </summary>
    private EventHandler _connectionShutdownRequestedHandler;

    // 用于接收数据的取消Token
    private readonly CancellationTokenSource _cts = new CancellationTokenSource();

    // 传输层属性
    private string _label;                              // 传输层标签
    private IPEndPoint _localEndPoint;                  // 本地IP地址信息
    private IPEndPoint _remoteEndPoint;                 // 远程IP地址信息
    /// <summary>
    /// Starts with ContinuousReceive, and the Options setter keeps that flag set; the VerboseLogs
    /// bit decides whether close failures are logged.
    /// </summary>
    private ChannelSettings _overHttpType = ChannelSettings.ContinuousReceive; // 通道设置

    // 其他
    private bool _alreadyDisposed = false;              // 避免重复析构
    #endregion

    /// <summary>
    /// WebSocket传输层构造器
    /// </summary>
    /// <param name="webSocket">WebSocket对象</param>
    /// <param name="localEndPoint">本地IP地址信息</param>
    /// <param name="remoteEndPoint">远程IP地址信息</param>
    internal WebSocketConnection(WebSocket webSocket, IPEndPoint localEndPoint, IPEndPoint remoteEndPoint)
    {
        this._webSocket = webSocket;
        SetLocalEndPoint(localEndPoint);
        SetRemoteEndPoint(remoteEndPoint);
    }

    #region 接口的事件
    /// <summary>
    /// 连接建立事件（WebSocket传输层不触发）
    /// </summary>
    public event EventHandler Connected
    {
        // Handlers are accepted and dropped, because the socket given to the constructor is
        // already connected.
        add { }
        remove { }
    }

    /// <summary>
    /// 连接断开事件
    /// </summary>
    public event EventHandler Closed
    {
        add => _shutdownedEventHandler += value;
        remove => _shutdownedEventHandler -= value;
    }

    /// <summary>
    /// 进度事件（WebSocket传输层不触发）
    /// </summary>
    public event ErrorEventHandler ProgressChanged
    {
        add { }
        remove { }
    }

    /// <summary>
    /// 清空发送缓冲区事件
    /// </summary>
    public event EventHandler MessageSent
    {
        add => _clearedSendEventHandler += value;
        remove => _clearedSendEventHandler -= value;
    }

    /// <summary>
    /// 接收数据事件
    /// </summary>
    public event DataEventHandler MessageReceived
    {
        add => _receivedEventHandler += value;
        remove => _receivedEventHandler -= value;
    }

    /// <summary>
    /// 传输出错事件
    /// 有订阅者时由订阅者负责断开连接
    /// </summary>
    public event EventHandler ErrorOccurred
    {
        // Subscribing here means this instance no longer closes the socket on its own after a send
        // or receive error.
        add => _connectionShutdownRequestedHandler += value;
        remove => _connectionShutdownRequestedHandler -= value;
    }
    #endregion

    #region Properties
    /// <summary>
    /// 获取或设置传输标签
    /// </summary>
    public string RequestPath
    {
        get => this._label;
        set => this._label = value;
    }

    /// <summary>
    /// 获取或设置通道设置
    /// 必须始终包含 ContinuousReceive
    /// </summary>
    public ChannelSettings Options
    {
        get => _overHttpType;
        set
        {
            // Masking keeps only the ContinuousReceive bit, so a value made of VerboseLogs alone
            // gives zero and throws, while VerboseLogs combined with ContinuousReceive passes.
            if ((value & ChannelSettings.ContinuousReceive) != ChannelSettings.ContinuousReceive)
            {
                throw new NotSupportedException("WebSocketTransport must always include ContinuousReceive in RtspOverHttpEnum flags.");
            }

            _overHttpType = value;
        }
    }

    /// <summary>
    /// 获取本地IP地址
    /// </summary>
    public IPEndPoint LocalEndPoint
    {
        get => _localEndPoint;
    }

    /// <summary>
    /// 获取远程IP地址
    /// </summary>
    public IPEndPoint RemoteEndPoint
    {
        get => _remoteEndPoint;
    }
    #endregion

    #region 配置相关
    /// <summary>
    /// 连接是否已建立
    /// </summary>
    /// <returns>是否建立</returns>
    public bool IsOpen()
    {
        // After a close or Clone sets _webSocket to null, the null-conditional yields null, which
        // is not equal to Open, so sends and receive-loop starts are refused.
        return _webSocket?.State == WebSocketState.Open;
    }

    /// <summary>
    /// 获取默认子协议
    /// </summary>
    /// <returns>总是返回空字符串</returns>
    public string DefaultSubProtocol()
    {
        return string.Empty;
    }

    /// <summary>
    /// 获取客户端证书
    /// WebSocket传输层总是返回空
    /// </summary>
    /// <returns>证书</returns>
    public X509Certificate2 GetClientCertificate()
    {
        return null;
    }

    /// <summary>
    /// 获取关闭状态
    /// WebSocket传输层总是返回空
    /// </summary>
    /// <returns>状态码</returns>
    public SslResultCode? GetCloseStatus()
    {
        return default;
    }

    /// <summary>
    /// 获取传输类型
    /// </summary>
    /// <returns>传输类型</returns>
    public SecurityProtocol GetTransportType()
    {
        return SecurityProtocol.WebSocket;
    }
    #endregion

    #region IP地址端口相关
    /// <summary>
    /// 保存本地IP地址
    /// </summary>
    /// <param name="localEndPoint">本地IP地址信息</param>
    private void SetLocalEndPoint(IPEndPoint localEndPoint)
    {
        _localEndPoint = localEndPoint;
    }

    /// <summary>
    /// 保存远程IP地址
    /// </summary>
    /// <param name="remoteEndPoint">远程IP地址信息</param>
    private void SetRemoteEndPoint(IPEndPoint remoteEndPoint)
    {
        _remoteEndPoint = remoteEndPoint;
    }
    #endregion

    #region 开始连接相关
    /// <summary>
    /// 开始IPv4 TCP连接服务器
    /// </summary>
    /// <param name="ipEnd">IP地址信息</param>
    public void Connect(IPEndPoint ipEnd)
    {
        // Every Connect overload throws, since this transport only wraps a socket passed to its
        // constructor.
        throw new NotSupportedException();
    }

    /// <summary>
    /// 开始IPv4/IPv6 TCP连接服务器
    /// </summary>
    /// <param name="hostNameOrAddress">IP地址/域名</param>
    /// <param name="port">端口号</param>
    public void Connect(string hostNameOrAddress, int port)
    {
        throw new NotSupportedException();
    }

    /// <summary>
    /// 开始IPv4/IPv6 TCP连接服务器
    /// </summary>
    /// <param name="hostNameOrAddress">IP地址/域名</param>
    /// <param name="port">端口号</param>
    /// <param name="options">连接选项</param>
    public void Connect(string hostNameOrAddress, int port, ConnectionOptions options)
    {
        throw new NotSupportedException();
    }

    /// <summary>
    /// 开始SSL连接服务器
    /// </summary>
    /// <param name="hostNameOrAddress">IP地址/域名</param>
    /// <param name="port">端口号</param>
    /// <param name="options">连接选项</param>
    /// <param name="sslDomainName">用于校验SSL证书的域名</param>
    /// <param name="sslMode">SSL参数</param>
    /// <param name="userName">SSL用户名</param>
    /// <param name="password">SSL密码</param>
    public void Connect(string hostNameOrAddress, int port, ConnectionOptions options, string sslDomainName, int sslMode, string userName, string password)
    {
        throw new NotSupportedException();
    }
    #endregion

    #region 传输相关方法
    /// <summary>
    /// 断开传输连接
    /// </summary>
    public async void CloseAsync2()
    {
        // Continues only in states where a close handshake can still be attempted; a null,
        // Connecting, Closed or Aborted socket skips the whole block, so Closed is not raised.
        if (_webSocket != null && (_webSocket.State == WebSocketState.Open || _webSocket.State == WebSocketState.CloseSent || _webSocket.State == WebSocketState.CloseReceived))
        {
            // A five-second token bounds the handshake; if it expires, CloseAsync throws and the
            // catch below handles it.
            CancellationTokenSource cts = new CancellationTokenSource(TimeSpan.FromSeconds(5));
            try 
            {
                await _webSocket?.CloseAsync(WebSocketCloseStatus.NormalClosure, "Transport disconnect!", cts.Token); 
            }
            catch (Exception ex) 
            {
                // Close failures are logged only when VerboseLogs is set in Options.
                if ((_overHttpType & ChannelSettings.VerboseLogs) == ChannelSettings.VerboseLogs)
                {
                    Log.Error(ex, ToString());
                }
            }
            finally
            {
                // Runs whether or not the handshake succeeded, so the socket is always released
                // and nulled before Closed is raised; later calls then fail the null check and do
                // nothing.
                _webSocket?.Dispose();
                _webSocket = null;

                _shutdownedEventHandler?.Invoke(this, EventArgs.Empty);
            }
        }
    }

    /// <summary>
    /// 开始接收数据
    /// </summary>
    /// <returns>开始接收是否成功</returns>
    public bool StartReceiveLoop()
    {
        // Exchange returns the previous value, so 1 means a loop already runs. When the socket is
        // not open, the guard is never touched.
        if (!IsOpen() || (1 == Interlocked.Exchange(ref _receiveLock, 1)))
        {
            return false;
        }

        // The loop runs on the thread pool, so this method returns true right away instead of
        // waiting for data.
        Task.Run(this.ReceiveTask);

        return true;
    }

    /// <summary>
    /// 同步发送数据
    /// </summary>
    /// <param name="data">要发送的数据</param>
    /// <param name="offset">发送起始偏移量：默认值0</param>
    /// <param name="count">要发送的长度：默认值null表示发送整个数据</param>
    /// <returns>数据是否发送成功</returns>
    public bool SendBytes(byte[] data, int offset = 0, int? count = null)
    {
        // Same guard pattern as receiving: an overlapping send returns false rather than queueing.
        if (!IsOpen() || (1 == Interlocked.Exchange(ref _sendLock, 1)))
        {
            return false;
        }

        try
        {
            // A null count means data.Length. The slice is sent as one binary message with
            // end-of-message set, and GetResult blocks the caller until the send completes.
            int count1 = count ?? data.Length;
            _webSocket.SendAsync(data.AsMemory(offset, count1), WebSocketMessageType.Binary, true, _cts.Token).AsTask().GetAwaiter().GetResult();

            // The guard is released before MessageSent is raised, so a handler may call SendBytes
            // again without being refused.
            Interlocked.Exchange(ref _sendLock, 0);
            _clearedSendEventHandler?.Invoke(this, EventArgs.Empty);

        }
        catch (OperationCanceledException)
        {
            // Cancellation comes from _cts, which Dispose cancels; it counts as a failed send
            // without starting a disconnect.
            Interlocked.Exchange(ref _sendLock, 0); return false;
        }
        catch (Exception ex)
        {
            // Any other send error logs the message and disconnects before the guard is released.
            Log.Error(ex.Message); InternalDisconnect(); Interlocked.Exchange(ref _sendLock, 0); return false;
        }

        return true;
    }

    /// <summary>
    /// 发送带有前缀的数据
    /// WebSocket传输层不支持
    /// </summary>
    /// <param name="mode">模式</param>
    /// <param name="prefixData">要发送的前缀数据</param>
    /// <param name="data">实际的数据</param>
    public void HandleUnsupportedFrame(CipherMode2 mode, byte[] prefixData, byte[] data)
    {
        throw new NotSupportedException();
    }
    #endregion

    #region 内部方法
    /// <summary>
    /// 拷贝传输层
    /// 拷贝后原对象不再持有WebSocket
    /// </summary>
    /// <returns>克隆的WebSocket传输层</returns>
    public IChannel Clone()
    {
        // The new instance uses the same socket object and copies the label and options; the
        // Options setter checks ContinuousReceive again.
        WebSocketConnection trans = new WebSocketConnection(_webSocket, LocalEndPoint, RemoteEndPoint);
        trans.RequestPath = RequestPath;
        trans.Options = Options;

        // With the socket detached, this instance's IsOpen returns false, so its close, send and
        // receive-start calls do nothing to the socket now owned by the clone.
        this._webSocket = null;

        return trans;
    }

    /// <summary>
    /// 出错时断开连接
    /// 有出错事件订阅者时交由订阅者处理
    /// </summary>
    private void InternalDisconnect()
    {
        // Subscribers take over the shutdown, and the socket stays open until they act.
        if (_connectionShutdownRequestedHandler != null)
        {
            _connectionShutdownRequestedHandler.Invoke(this, EventArgs.Empty);
            return;
        }

        CloseAsync2();
    }

    /// <summary>
    /// Reads into a 4096-byte buffer and appends each chunk to a list until EndOfMessage. For
    /// example, a 10,000-byte message arriving as 4096, 4096 and 1808 bytes takes three reads and
    /// raises one event with Count 10000.
    /// </summary>
    private async Task ReceiveTask()
    {
        try
        {
            var buffer = new byte[4096];
            var data = new List<byte>();

            while (true)
            {
                var result = await _webSocket.ReceiveAsync(new ArraySegment<byte>(buffer), _cts.Token);
                // A close frame from the peer triggers the disconnect path and ends the loop.
                if (result.MessageType == WebSocketMessageType.Close)
                {
                    InternalDisconnect();
                    break;
                }

                // Text and binary frames are both collected as raw bytes; only Close is treated
                // specially.
                if (result.Count > 0)
                {
                    data.AddRange(buffer.AsSpan(0, result.Count));
                }

                if (!result.EndOfMessage)
                {
                    continue; // accumulate fragments into one message
                }

                // ToArray copies the bytes, so the handler's array stays intact after the list is
                // cleared for the next message.
                _receivedEventHandler?.Invoke(this, new DataEventArgs { Data = data.ToArray(), Offset = 0, Count = data.Count });
                data.Clear();
            }
        }
        catch (OperationCanceledException) { }
        catch (Exception ex)
        {
            // Any other receive failure is logged and goes through the same disconnect path as a
            // peer close.
            Log.Error(ex.Message);
            InternalDisconnect();
        }
        finally
        {
            // Releasing the guard lets StartReceiveLoop start a new loop later.
            Interlocked.Exchange(ref _receiveLock, 0);
        }
    }
    #endregion

    #region 析构相关
    /// <summary>
    /// 立即断开连接并清除所有资源
    /// 也可以使用using()方法自动释放
    /// </summary>
    public void Dispose()
    {
        // Because CloseAsync2 is async void, this returns before the close handshake finishes.
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// 立即断开连接并清除所有资源
    /// </summary>
    private void Dispose(bool disposing)
    {
        if (!this._alreadyDisposed)
        {
            if (disposing)
            {
                // Cancelling first makes a pending ReceiveAsync or SendAsync end with
                // OperationCanceledException, which exits quietly instead of starting a second
                // disconnect.
                _cts.Cancel();
                CloseAsync2();
            }
        }
        // Set after the check, so a second Dispose call does nothing.
        this._alreadyDisposed = true;
    }
    #endregion
}
