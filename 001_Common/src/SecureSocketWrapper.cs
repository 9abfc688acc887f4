/*
 * Wraps a socket in an SslTransport built from it, forwards asynchronous send, flush, read and
 * shutdown completion calls to that transport, and reports its session details such as protocol,
 * cipher, hash and endpoints. The certificate setup members are static and pass straight to
 * SslTransport's static methods, so they need no instance and touch no instance's transport. Once
 * disposal runs, the IO methods become no-ops: reads and writes return null, EndRead returns -1,
 * and the rest return quietly instead of throwing. The raw socket is kept in its own field, so
 * GetSocket still returns it after the transport is gone.
 */
using System;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;

/// <summary>
/// 传输层类
/// </summary>
internal sealed class SecureSocketWrapper : IDisposable
{
    /// <summary>
    /// The socket passed to the constructor, kept apart from the transport; this wrapper never
    /// closes it itself, and it stays available through GetSocket after disposal.
    /// </summary>
    private readonly Socket _listeningSock;
    /// <summary>
    /// Becomes null during disposal, which is why the session info methods check it before use.
    /// </summary>
    private SslTransport _impl;
    /// <summary>
    /// Once true, every IO method below returns early without reaching the transport.
    /// </summary>
    private bool _disposed;

    /// <summary>
    /// 传输层构造器
    /// </summary>
    /// <param name="sock">socket句柄</param>
    /// <param name="ssl">传输类型</param>
    /// <param name="disableDetailCerDefine">是否禁用SSL详细证书定义</param>
    public SecureSocketWrapper(Socket sock, SecurityProtocol ssl, bool disableDetailCerDefine = false)
    {
        this._listeningSock = sock;

        // Only SecurityProtocol.SSL sets the transport's SSL flag to true; every other value
        // passes false.
        _impl = new SslTransport(sock, ssl == SecurityProtocol.SSL, disableDetailCerDefine);
    }

    /// <summary>
    /// 获取连接信息
    /// </summary>
    /// <returns></returns>
    public string GetConnectionInfo()
    {
        // After disposal the transport is null, so the text is empty rather than an exception.
        if (_impl == null) { return string.Empty; }
        // The text is built from decoded resource fragments placed around values taken from the
        // transport's session info.
        string result = ResourceStringDecoder.DecodeString(923207627) + _impl.GetSessionInfo().GetProtocolName();

        // Cipher and hash names are added only when the protocol name differs from one decoded
        // value; the remote and local addresses are always added.
        if (_impl.GetSessionInfo().GetProtocolName() != ResourceStringDecoder.DecodeString(923207636))
        {
            result = result + ResourceStringDecoder.DecodeString(923207590) + _impl.GetSessionInfo().GetCipherName() + ResourceStringDecoder.DecodeString(923207567) + _impl.GetSessionInfo().GetHashName();
        }

        result = result + ResourceStringDecoder.DecodeString(923207574) + _impl.GetSessionInfo().GetRemoteAddress() + ResourceStringDecoder.DecodeString(923205731) + _impl.GetSessionInfo().GetLocalAddress();

        return result;
    }

    /// <summary>
    /// 获取SSL/TLS证书验证的结果
    /// </summary>
    /// <returns></returns>
    public SslResultCode GetSecurityProtocol()
    {
        // Unknown is the answer when the transport has already been released.
        if (_impl == null)
        {
            return SslResultCode.Unknown;
        }

        return _impl.GetSessionInfo().GetResultCode();
    }

    /// <summary>
    /// 获取socket句柄
    /// </summary>
    /// <returns>socket句柄</returns>
    public Socket GetSocket()
    {
        return _listeningSock;
    }

    #region IO完成器操作
    /// <summary>
    /// 开始发送字符串（仅用于传输层继承使用）
    /// </summary>
    /// <param name="text">要发送的字符串</param>
    /// <param name="callback">异步回调</param>
    /// <param name="context">异步回调挂载的数据</param>
    internal void BeginSendString(string text, AsyncCallback callback, object context)
    {
        // On a disposed wrapper the send is dropped silently, so the callback is never invoked.
        if (_disposed)
        {
            return;
        }

        _impl.BeginSendString(text, callback, context);
    }

    /// <summary>
    /// 开始刷新发送缓冲区（仅用于传输层继承使用）
    /// </summary>
    /// <param name="callback">异步回调</param>
    /// <param name="context">异步回调挂载的数据</param>
    internal void BeginFlush(AsyncCallback callback, object context)
    {
        if (_disposed)
        {
            return;
        }

        _impl.BeginFlush(callback, context);
    }

    /// <summary>
    /// 开始接收数据（仅用于传输层继承使用）
    /// </summary>
    /// <param name="buffer">数据缓冲区</param>
    /// <param name="offset">数据存放起始偏移量</param>
    /// <param name="count">存储数据长度</param>
    /// <param name="callback">异步回调</param>
    /// <param name="context">异步回调挂载的数据</param>
    /// <returns>异步IO句柄</returns>
    internal IAsyncResult BeginRead(byte[] buffer, int offset, int count, AsyncCallback callback, object context)
    {
        // A null return means disposed; callers must check it before using the handle.
        if (_disposed)
        {
            return null;
        }

        return _impl.BeginRead(buffer, offset, count, callback, context);
    }

    /// <summary>
    /// 开始发送数据（仅用于传输层继承使用）
    /// </summary>
    /// <param name="buffer">数据缓冲区</param>
    /// <param name="offset">数据起始偏移量</param>
    /// <param name="count">要发送的长度</param>
    /// <param name="callback">异步回调</param>
    /// <param name="context">异步回调挂载的数据</param>
    /// <returns>异步IO句柄</returns>
    internal IAsyncResult BeginWrite(byte[] buffer, int offset, int count, AsyncCallback callback, object context)
    {
        if (_disposed)
        {
            return null;
        }

        return _impl.BeginWrite(buffer, offset, count, callback, context);
    }

    /// <summary>
    /// 结束异步IO刷新
    /// </summary>
    /// <param name="result">IAsyncResult类型对象</param>
    internal void EndFlush(IAsyncResult result)
    {
        if (_disposed)
        {
            return;
        }

        _impl.EndFlush(result);
    }

    /// <summary>
    /// 结束异步IO发送数据
    /// </summary>
    /// <param name="result">IAsyncResult类型对象</param>
    internal void EndWrite(IAsyncResult result)
    {
        if (_disposed)
        {
            return;
        }

        _impl.EndWrite(result);
    }

    /// <summary>
    /// 结束异步IO关闭
    /// </summary>
    /// <param name="result">IAsyncResult类型对象</param>
    internal void EndShutdown(IAsyncResult result)
    {
        if (_disposed)
        {
            return;
        }

        _impl.EndShutdown(result);
    }

    /// <summary>
    /// 结束异步IO接收数据
    /// </summary>
    /// <param name="result">IAsyncResult类型对象</param>
    /// <returns>接收的长度，已释放时返回-1</returns>
    internal int EndRead(IAsyncResult result)
    {
        // The -1 lets callers tell a disposed wrapper apart from a count returned by the
        // transport.
        if (_disposed)
        {
            return -1;
        }

        return _impl.EndRead(result);
    }
    #endregion

    #region 配置证书相关
    /// <summary>
    /// 设置CA证书路径
    /// </summary>
    /// <param name="ca">CA证书文件路径</param>
    public static void ApplyCertificatePath(string ca)
    {
        // Static: it applies to SslTransport as a whole, not to this instance's transport.
        SslTransport.ApplyCertificatePath(ca);
    }

    /// <summary>
    /// 从文件加载证书
    /// </summary>
    /// <param name="strFileName">证书文件路径</param>
    /// <returns>加载的证书</returns>
    public static X509Certificate2 LoadCertificate(string strFileName)
    {
        return SslTransport.LoadCertificate(strFileName);
    }

    /// <summary>
    /// 安装证书
    /// </summary>
    /// <param name="cert"></param>
    public static void InstallCertificate(X509Certificate2 cert)
    {
        SslTransport.InstallCertificate(cert);
    }

    /// <summary>
    /// 校验证书
    /// </summary>
    /// <param name="findType">查找类型</param>
    /// <param name="findValue">查找内容</param>
    /// <param name="storeLocation">证书存储位置</param>
    /// <returns>是否成功</returns>
    public static bool VerifyCertificate(string findType, string findValue, string storeLocation)
    {
        return SslTransport.VerifyCertificate(findType, findValue, storeLocation);
    }

    /// <summary>
    /// 设置证书凭据
    /// </summary>
    /// <param name="issuerName">第一个参数</param>
    /// <param name="subjectName">第二个参数</param>
    public static void SetCredentials(string issuerName, string subjectName)
    {
        SslTransport.SetCredentials(issuerName, subjectName);
    }
    #endregion

    /// <summary>
    /// 获取证书
    /// </summary>
    /// <returns>证书</returns>
    public X509Certificate2 GetCertificate()
    {
        // Reads through the transport, so it needs an undisposed wrapper.
        return _impl.GetCertificate();
    }

    #region 析构相关
    /// <summary>
    /// 立即断开连接并清除所有资源
    /// 也可以使用using()方法自动释放
    /// </summary>
    public void Dispose()
    {
        // Passing true releases the transport as well as marking the wrapper disposed.
        ReleaseResources(true);
    }

    /// <summary>
    /// 立即断开连接并清除所有资源
    /// </summary>
    protected void ReleaseResources(bool disposing)
    {
        // Later calls find the flag set and do nothing, so disposing twice is harmless.
        if (!this._disposed)
        {
            if (disposing)
            {
                try
                {
                    // Exceptions from the transport's own disposal are swallowed, so disposal
                    // always finishes and the flag always gets set.
                    _impl?.Dispose();
                }
                catch (Exception)
                {
                }

                _impl = null;
            }
        }
        // Set even when disposing is false, so the IO methods stop working although the transport
        // is not released in that case.
        this._disposed = true;
    }
    #endregion
}
