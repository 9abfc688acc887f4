using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Net.WebSockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Xunit;

public class ChannelTests
{
    private static readonly TimeSpan Wait = TimeSpan.FromSeconds(5);

    /// <summary>Two WebSocket channels joined through an HttpListener on 127.0.0.1.</summary>
    private static async Task<(WebSocketConnection Client, WebSocketConnection Server, HttpListener Listener)> WebSocketPair()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        var listener = new HttpListener();
        listener.Prefixes.Add($"http://127.0.0.1:{port}/");
        listener.Start();
        var accepted = listener.GetContextAsync();
        var client = new ClientWebSocket();
        var connected = client.ConnectAsync(new Uri($"ws://127.0.0.1:{port}/"), CancellationToken.None);
        var server = await (await accepted.WaitAsync(Wait)).AcceptWebSocketAsync(null);
        await connected.WaitAsync(Wait);
        var local = new IPEndPoint(IPAddress.Loopback, 0);
        return (new WebSocketConnection(client, local, local), new WebSocketConnection(server.WebSocket, local, local), listener);
    }

    private static async Task<(ChannelSession A, ChannelSession B, HttpListener Listener)> SessionPair()
    {
        var (client, server, listener) = await WebSocketPair();
        var a = new ChannelSession(client);
        var b = new ChannelSession(server);
        Assert.True(a.IsConnected());
        Assert.True(b.IsConnected());
        return (a, b, listener);
    }

    private static Task<Packet> NextPacket(ChannelSession session)
    {
        var received = new TaskCompletionSource<Packet>(TaskCreationOptions.RunContinuationsAsynchronously);
        session.AddReceived((s, e) => received.TrySetResult(e.Packet));
        return received.Task.WaitAsync(Wait);
    }

    private static byte[] Id(byte value) => Enumerable.Repeat(value, 16).ToArray();

    [Fact]
    public async Task WebSocketChannel_SendsReceivesAndCloses()
    {
        var (client, server, listener) = await WebSocketPair();
        using (listener)
        {
            IChannel a = client, b = server;
            var received = new TaskCompletionSource<byte[]>();
            var closed = new TaskCompletionSource();
            b.DataReceived += (s, e) => received.TrySetResult(e.Buffer[e.Offset..(e.Offset + e.Count)]);
            b.Disconnected += (s, e) => closed.TrySetResult();
            Assert.True(b.IsConnected());
            Assert.False(b.IsConnected());

            Assert.True(a.TrySend(new byte[] { 9, 1, 2, 3, 4 }, 1, 3));
            Assert.Equal(new byte[] { 1, 2, 3 }, await received.Task.WaitAsync(Wait));

            a.Disconnect();
            await closed.Task.WaitAsync(Wait);
            Assert.False(a.IsOpen());
            Assert.False(a.TrySend(new byte[] { 4 }));
            Assert.Throws<NotSupportedException>(() => a.SetOptions(ChannelSettings.VerboseLogs));
        }
    }

    [Fact]
    public async Task QueuedTransport_SendsInOrderAndDeliversReceivedBytes()
    {
        var (client, server, listener) = await WebSocketPair();
        using (listener)
        using (var queued = new QueuedTransport(client))
        {
            var atServer = new List<byte>();
            var allThree = new TaskCompletionSource();
            server.MessageReceived += (s, e) =>
            {
                lock (atServer) { atServer.AddRange(e.Data[..e.Count]); if (atServer.Count == 3) allThree.TrySetResult(); }
            };
            server.StartReceiveLoop();
            var atClient = new TaskCompletionSource<byte[]>();
            queued.AddDataReceived((s, e) => atClient.TrySetResult(e.Buffer[..e.Length]));
            Assert.True(queued.IsConnected());

            for (byte i = 1; i <= 3; i++)
                Assert.True(queued.TrySend(new[] { i }));
            await allThree.Task.WaitAsync(Wait);
            Assert.Equal(new byte[] { 1, 2, 3 }, atServer);

            Assert.True(server.SendBytes(new byte[] { 9, 8 }));
            Assert.Equal(new byte[] { 9, 8 }, await atClient.Task.WaitAsync(Wait));
        }
    }

    [Theory]
    [InlineData(-1, 10)]
    [InlineData(-1, 2 * ObjectSerializer.MaxPayloadLength + 5)]
    [InlineData((int)CipherMode2.CBC, 2 * ObjectSerializer.MaxPayloadLength + 5)]
    [InlineData((int)CipherMode2.GCM, 100)]
    public async Task ChannelSession_FramesSplitsAndEncryptsPackets(int mode, int size)
    {
        var (a, b, listener) = await SessionPair();
        using (listener)
        using (a)
        using (b)
        {
            if (mode >= 0)
            {
                ICipher.GenerateKey(out byte[] key, out byte[] iv);
                a.SetCipher((CipherMode2)mode, key, iv);
                b.SetCipher((CipherMode2)mode, key, iv);
            }
            var body = new byte[size];
            Random.Shared.NextBytes(body);
            var next = NextPacket(b);

            Assert.True(a.Send(Id(1), Id(2), (CommandCode)7, body));

            var packet = await next;
            Assert.Equal(body, packet.Body);
            Assert.Equal(Id(1), packet.Header.SourceId);
            Assert.Equal(Id(2), packet.Header.TargetId);
            Assert.Equal((CommandCode)7, packet.Header.Command);
            Assert.Equal((1, 1, size), (packet.Header.Index, packet.Header.Count, packet.Header.Length));
        }
    }

    [Fact]
    public void DeviceId_ComparesIdsByContent()
    {
        var a = new DeviceId { Tag = 1, PrimaryId = Id(1), SecondaryId = Id(2) };
        var b = new DeviceId { Tag = 1, PrimaryId = Id(1), SecondaryId = Id(2) };

        Assert.True(a == b);
        Assert.Equal(a.GetHashCode(), b.GetHashCode());
        Assert.True(a != new DeviceId { Tag = 1, PrimaryId = Id(1), SecondaryId = Id(3) });
        Assert.True(new DeviceId() != new DeviceId { PrimaryId = new byte[0] });
    }

    [Theory]
    [InlineData(7, 52)]
    [InlineData((int)CommandCode.AES, 60)]
    public async Task ChannelSession_SerializesObjectsByCommandRange(int command, int length)
    {
        var (a, b, listener) = await SessionPair();
        using (listener)
        using (a)
        using (b)
        {
            var next = NextPacket(b);
            var device = new DeviceId { Tag = 5, PrimaryId = Id(3), SecondaryId = Id(4), Command = (CommandCode)6, Sequence = 8 };

            Assert.True(a.Send(Id(1), Id(2), (CommandCode)command, device));

            var body = (await next).Body;
            Assert.Equal(length, body.Length);
            Assert.Equal(5, BitConverter.ToInt32(body, 0));
            Assert.Equal(8, BitConverter.ToInt32(body, length - 4));
        }
    }

    [Fact]
    public async Task ChannelSession_DropsConnectionOnWrongMarker()
    {
        var (client, server, listener) = await WebSocketPair();
        using (listener)
        using (var session = new ChannelSession(server))
        {
            var gone = new TaskCompletionSource();
            session.AddDisposed((s, e) => gone.TrySetResult());
            session.IsConnected();
            client.StartReceiveLoop();

            Assert.True(client.SendBytes(new byte[ObjectSerializer.HeaderSize]));

            await gone.Task.WaitAsync(Wait);
            Assert.False(session.IsReady());
        }
    }

    [Fact]
    public async Task AsyncExtensions_SendAsyncCompletesWithMatchingReply()
    {
        var (a, b, listener) = await SessionPair();
        using (listener)
        using (a)
        using (b)
        {
            b.AddReceived((s, e) => b.Send(Id(2), Id(1), e.Packet.Header.Command + 1, e.Packet.Body));

            var reply = await a.SendAsync(Id(1), Id(2), (CommandCode)10, new byte[] { 42 },
                p => p.Header.Command == (CommandCode)11, CancellationToken.None).WaitAsync(Wait);

            Assert.Equal(new byte[] { 42 }, reply.Body);
        }
    }

    [Fact]
    public async Task AwaitableExtensions_FailAtOnceWhenSessionIsClosed()
    {
        var local = new IPEndPoint(IPAddress.Loopback, 0);
        using var session = new ChannelSession(new WebSocketConnection(new ClientWebSocket(), local, local));

        var task = session.SendAndAwaitAsync(Id(1), Id(2), (CommandCode)10, new byte[1], p => true, CancellationToken.None);

        await Assert.ThrowsAsync<SocketClosedException>(() => task);
        Assert.False(session.Send(Id(1), Id(2), (CommandCode)10, new byte[1]));
    }

    [Fact]
    public async Task FramedMessageStream_PrefixesLengthAndReassemblesFrames()
    {
        var (client, server, listener) = await WebSocketPair();
        using (listener)
        using (var framed = new FramedMessageStream(client))
        {
            var atServer = new TaskCompletionSource<byte[]>();
            server.MessageReceived += (s, e) => atServer.TrySetResult(e.Data[..e.Count]);
            server.StartReceiveLoop();
            var frames = new List<byte[]>();
            var both = new TaskCompletionSource();
            framed.AddHandler((s, e) => { frames.Add(e.Data[..e.Length]); if (frames.Count == 2) both.TrySetResult(); });
            framed.IsConnected();

            Assert.True(framed.TrySend(new byte[] { 7, 8, 9 }));
            Assert.Equal(new byte[] { 3, 0, 7, 8, 9 }, await atServer.Task.WaitAsync(Wait));

            Assert.True(server.SendBytes(new byte[] { 2 }));
            Assert.True(server.SendBytes(new byte[] { 0, 5, 6, 1, 0 }));
            Assert.True(server.SendBytes(new byte[] { 4 }));
            await both.Task.WaitAsync(Wait);
            Assert.Equal(new byte[] { 5, 6 }, frames[0]);
            Assert.Equal(new byte[] { 4 }, frames[1]);
        }
    }

    [Fact]
    public async Task AsyncMessageWriter_FramesReadBackByStreamRecordReader()
    {
        var stream = new MemoryStream();
        var writer = new AsyncMessageWriter(stream);
        writer.WriteMessage((CommandCode)3, new byte[] { 1, 2 });
        writer.WriteMessage(CommandCode.AES, new byte[0]);
        await writer.GetPendingWrite().WaitAsync(Wait);

        var records = new StreamRecordReader(new MemoryStream(stream.ToArray())).GetRecords().ToList();

        Assert.Equal(new[] { (CommandCode)3, CommandCode.AES }, records.Select(r => r.Kind));
        Assert.Equal(new byte[] { 1, 2 }, records[0].Payload);
        Assert.Empty(records[1].Payload);
    }

    [Theory]
    [InlineData(new byte[] { 1, 0, 0, 0, 255, 255, 255, 255 }, true)]
    [InlineData(new byte[] { 1, 0, 0, 0, 9, 0, 0, 0, 1, 2 }, false)]
    [InlineData(new byte[] { 1, 0, 0 }, false)]
    public void StreamRecordReader_StopsAtTruncatedAndRejectsNegativeLength(byte[] data, bool throws)
    {
        var reader = new StreamRecordReader(new MemoryStream(data));
        if (throws)
            Assert.Throws<InvalidDataException>(() => reader.GetRecords().ToList());
        else
            Assert.Empty(reader.GetRecords());
    }

    [Fact]
    public async Task SocketConnector_GivesUpAfterTimeout()
    {
        using var listener = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
        listener.Bind(new IPEndPoint(IPAddress.Loopback, 0));
        listener.Listen(1);
        var target = (IPEndPoint)listener.LocalEndPoint;
        var filling = new List<Socket>();
        try
        {
            // Connects until the full accept queue leaves one pending, at most ten times.
            Socket pending = null;
            for (int i = 0; i < 10 && pending == null; i++)
            {
                var s = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                filling.Add(s);
                var connect = s.ConnectAsync(target);
                if (await Task.WhenAny(connect, Task.Delay(300)) != connect)
                    pending = s;
            }
            Assert.NotNull(pending);

            var socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            var watch = System.Diagnostics.Stopwatch.StartNew();
            new SocketConnector(socket, target, 300).Connect();

            Assert.InRange(watch.ElapsedMilliseconds, 250, 3000);
            Assert.False(socket.Connected);
            Assert.Throws<ObjectDisposedException>(() => socket.Available);
        }
        finally
        {
            filling.ForEach(s => s.Dispose());
        }
    }

    [Fact]
    public void SocketConnector_RethrowsRefusedConnect()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        var target = (IPEndPoint)probe.LocalEndpoint;
        probe.Stop();
        using var socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

        Assert.Throws<SocketException>(() => new SocketConnector(socket, target, 3000).Connect());
    }

    private static X509Certificate2 SelfSigned(string name)
    {
        using var key = ECDsa.Create();
        var request = new CertificateRequest($"CN={name}", key, HashAlgorithmName.SHA256);
        var san = new SubjectAlternativeNameBuilder();
        san.AddDnsName(name);
        request.CertificateExtensions.Add(san.Build());
        var certificate = request.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddDays(1));
        return X509CertificateLoader.LoadPkcs12(certificate.Export(X509ContentType.Pfx), null);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public async Task SecureSocketWrapper_TrustsOnlyItsAuthority(bool trusted)
    {
        var authority = SelfSigned("localhost");
        var path = Path.GetTempFileName();
        File.WriteAllBytes(path, authority.Export(X509ContentType.Cert));
        SecureSocketWrapper.ApplyCertificatePath(path);
        File.Delete(path);
        var presented = trusted ? authority : SelfSigned("localhost");

        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        try
        {
            var serving = Task.Run(async () =>
            {
                using var peer = await listener.AcceptTcpClientAsync();
                using var ssl = new SslStream(peer.GetStream());
                await ssl.AuthenticateAsServerAsync(presented);
                var buffer = new byte[3];
                await ssl.ReadExactlyAsync(buffer);
                await ssl.WriteAsync(buffer.Reverse().ToArray());
            });
            var socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            socket.Connect(listener.LocalEndpoint);
            using var wrapper = new SecureSocketWrapper(socket, SecurityProtocol.SSL);
            var handshake = new TaskCompletionSource<IAsyncResult>();
            wrapper.BeginSendString("localhost", r => handshake.SetResult(r), null);
            var done = await handshake.Task.WaitAsync(Wait);

            if (!trusted)
            {
                Assert.ThrowsAny<Exception>(() => wrapper.EndShutdown(done));
                Assert.Equal(SslResultCode.Rejected, wrapper.GetSecurityProtocol());
                return;
            }
            wrapper.EndShutdown(done);
            Assert.Equal(SslResultCode.Valid, wrapper.GetSecurityProtocol());
            wrapper.EndWrite(wrapper.BeginWrite(new byte[] { 1, 2, 3 }, 0, 3, null, null));
            var reply = new byte[3];
            Assert.Equal(3, wrapper.EndRead(wrapper.BeginRead(reply, 0, 3, null, null)));
            Assert.Equal(new byte[] { 3, 2, 1 }, reply);
            await serving.WaitAsync(Wait);
        }
        finally
        {
            listener.Stop();
        }
    }

    [Fact]
    public void LoggingNetworkStream_ReadsZeroAfterPeerReset()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        using var socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
        socket.Connect(listener.LocalEndpoint);
        var peer = listener.AcceptSocket();
        listener.Stop();
        peer.LingerState = new LingerOption(true, 0);
        peer.Close();
        using var stream = new LoggingNetworkStream(socket);

        Assert.Equal(0, stream.Read(new byte[4], 0, 4));
    }

    [Fact]
    public void LineSocket_DiscardPendingDropsUnreadBytes()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        using var socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
        socket.Connect(listener.LocalEndpoint);
        using var peer = listener.AcceptSocket();
        listener.Stop();
        peer.Send(new byte[] { 1, 2, 3 });
        Assert.True(SpinWait.SpinUntil(() => socket.Available == 3, 5000));

        new LineSocket(socket).DiscardPending();

        Assert.Equal(0, socket.Available);
    }
}
