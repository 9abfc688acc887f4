using System;
using System.IO;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;

/// <summary>
/// The stream of a connected socket that SecureSocketWrapper (001) and SecureSocketConnection
/// (004, as <c>SecureChannel</c>) wrap: plain, or SSL on an SslStream that takes the client side.
/// The session getters (<see cref="GetSessionInfo"/>) describe the connection once the handshake
/// is done.
/// </summary>
internal sealed partial class SslTransport : IDisposable
{
    private static X509Certificate2 authority;
    private static string credentialIssuer;
    private static string credentialSubject;

    private readonly Socket socket;
    private readonly Stream stream;
    private readonly SslStream sslStream;
    private SslResultCode resultCode = SslResultCode.Unknown;

    public SslTransport(Socket socket, bool ssl, bool leaveOpen)
    {
        this.socket = socket;
        stream = new NetworkStream(socket, !leaveOpen);
        if (ssl)
        {
            stream = sslStream = new SslStream(stream, false, ValidateServerCertificate);
        }
    }

    public SslTransport GetSessionInfo() => this;

    public string GetProtocolName() => (sslStream?.SslProtocol ?? SslProtocols.None).ToString();

#pragma warning disable SYSLIB0058
    public string GetCipherName() => sslStream.CipherAlgorithm.ToString();

    public string GetHashName() => sslStream.HashAlgorithm.ToString();
#pragma warning restore SYSLIB0058

    public string GetRemoteAddress() => socket.RemoteEndPoint?.ToString();

    public string GetLocalAddress() => socket.LocalEndPoint?.ToString();

    public SslResultCode GetResultCode() => resultCode;

    /// <summary>The certificate this side presented (set by <see cref="SetCredentials"/>).</summary>
    public X509Certificate2 GetCertificate() => sslStream?.LocalCertificate as X509Certificate2;

    /// <summary>
    /// Starts the SSL handshake with the server of that name; a plain transport has none and
    /// completes at once. EndShutdown (or EndFlush) ends it.
    /// </summary>
    public IAsyncResult BeginSendString(string targetHost, AsyncCallback callback, object state)
    {
        Task handshake = sslStream == null ? Task.CompletedTask : sslStream.AuthenticateAsClientAsync(new SslClientAuthenticationOptions
        {
            TargetHost = targetHost,
            ClientCertificates = FindCredentials()
        });
        return TaskToAsyncResult.Begin(handshake, callback, state);
    }

    public IAsyncResult BeginFlush(AsyncCallback callback, object state) => TaskToAsyncResult.Begin(stream.FlushAsync(), callback, state);

    public IAsyncResult BeginRead(byte[] buffer, int offset, int count, AsyncCallback callback, object state)
        => stream.BeginRead(buffer, offset, count, callback, state);

    public IAsyncResult BeginWrite(byte[] buffer, int offset, int count, AsyncCallback callback, object state)
        => stream.BeginWrite(buffer, offset, count, callback, state);

    public void EndFlush(IAsyncResult result) => TaskToAsyncResult.End(result);

    public void EndShutdown(IAsyncResult result) => TaskToAsyncResult.End(result);

    public void EndWrite(IAsyncResult result) => stream.EndWrite(result);

    public int EndRead(IAsyncResult result) => stream.EndRead(result);

    /// <summary>Trusts the certificate in that file as the authority of server certificates.</summary>
    public static void ApplyCertificatePath(string ca) => authority = LoadCertificate(ca);

    public static X509Certificate2 LoadCertificate(string strFileName) => X509CertificateLoader.LoadCertificateFromFile(strFileName);

    /// <summary>Adds the certificate to the user's personal store, where SetCredentials finds it.</summary>
    public static void InstallCertificate(X509Certificate2 cert)
    {
        using X509Store store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
        store.Open(OpenFlags.ReadWrite);
        store.Add(cert);
    }

    /// <summary>Whether the personal store at that location (a StoreLocation name) holds a match.</summary>
    public static bool VerifyCertificate(string findType, string findValue, string storeLocation)
    {
        using X509Store store = new X509Store(StoreName.My, Enum.Parse<StoreLocation>(storeLocation));
        store.Open(OpenFlags.ReadOnly);
        return store.Certificates.Find(Enum.Parse<X509FindType>(findType), findValue, false).Count > 0;
    }

    /// <summary>The handshake presents the user's certificate with that issuer and subject.</summary>
    public static void SetCredentials(string issuerName, string subjectName)
    {
        credentialIssuer = issuerName;
        credentialSubject = subjectName;
    }

    private static X509CertificateCollection FindCredentials()
    {
        if (credentialSubject == null)
        {
            return null;
        }
        using X509Store store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
        store.Open(OpenFlags.ReadOnly);
        return store.Certificates.Find(X509FindType.FindBySubjectName, credentialSubject, false)
            .Find(X509FindType.FindByIssuerName, credentialIssuer, false);
    }

    /// <summary>
    /// Accepts a certificate the system trusts, or one whose chain ends at the authority set by
    /// ApplyCertificatePath; the name must match either way.
    /// </summary>
    private bool ValidateServerCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors errors)
    {
        if (errors == SslPolicyErrors.RemoteCertificateChainErrors && authority != null)
        {
            using X509Chain custom = new X509Chain();
            custom.ChainPolicy.TrustMode = X509ChainTrustMode.CustomRootTrust;
            custom.ChainPolicy.CustomTrustStore.Add(authority);
            custom.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
            if (custom.Build(new X509Certificate2(certificate)))
            {
                errors = SslPolicyErrors.None;
            }
        }
        resultCode = errors == SslPolicyErrors.None ? SslResultCode.Valid : SslResultCode.Rejected;
        return resultCode == SslResultCode.Valid;
    }

    public void Dispose() => stream.Dispose();
}

/// <summary>
/// 004's obfuscated names for the same members (SecureSocketConnection calls them in the order
/// SecureSocketWrapper calls the readable ones).
/// </summary>
internal sealed partial class SslTransport
{
    public SslTransport cvh() => GetSessionInfo();

    public string cyn() => GetProtocolName();

    public string cyp() => GetCipherName();

    public string cyr() => GetHashName();

    public string cyt() => GetRemoteAddress();

    public string cyv() => GetLocalAddress();

    public SslResultCode cyf() => GetResultCode();

    public X509Certificate2 cvk() => GetCertificate();

    public IAsyncResult cvl(string targetHost, AsyncCallback callback, object state) => BeginSendString(targetHost, callback, state);

    public IAsyncResult cvn(AsyncCallback callback, object state) => BeginFlush(callback, state);

    public IAsyncResult cvr(byte[] buffer, int offset, int count, AsyncCallback callback, object state) => BeginRead(buffer, offset, count, callback, state);

    public IAsyncResult cvp(byte[] buffer, int offset, int count, AsyncCallback callback, object state) => BeginWrite(buffer, offset, count, callback, state);

    public void cvm(IAsyncResult result) => EndFlush(result);

    public void cvo(IAsyncResult result) => EndWrite(result);

    public void cvs(IAsyncResult result) => EndShutdown(result);

    public int cvq(IAsyncResult result) => EndRead(result);

    public static void cvc(string ca) => ApplyCertificatePath(ca);

    public static X509Certificate2 cvd(string file) => LoadCertificate(file);

    public static void cve(X509Certificate2 certificate) => InstallCertificate(certificate);

    public static bool cvf(string findType, string findValue, string storeLocation) => VerifyCertificate(findType, findValue, storeLocation);

    public static void cvg(string issuerName, string subjectName) => SetCredentials(issuerName, subjectName);
}
