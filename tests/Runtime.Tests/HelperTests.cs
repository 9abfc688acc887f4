using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using Serilog;
using Xunit;

public class HelperTests
{
    [Theory]
    [InlineData(1037, 1, "10.0.19045", 3)]
    [InlineData(1046, 0, "1.0", 25)]
    [InlineData(2117, 3, "10.0", 11)]
    [InlineData(1033, 0, "6.1", 0)]
    [InlineData(1033, 1, "5.1", 13)]
    [InlineData(1033, 2, "6.3", 18)]
    [InlineData(1033, 1, "10.0.19043", 24)]
    [InlineData(1033, 3, "10.0.19044", 6)]
    [InlineData(1033, 7, "10.0.19044", -1)]
    public void LocaleCodeFollowsLocaleThenPlatformAndVersion(int locale, int platform, string version, int code)
    {
        Assert.Equal(code, LocaleCodeMapper.MapLocaleCode(locale, platform, Version.Parse(version)));
    }

    [Fact]
    public void RecordsEncodeToFortyBytesAndBack()
    {
        var record = new RecordCodec.SerialRecord
        {
            Sequence = 0x01020304,
            Kind = (RecordCodec.RecordKind)7,
            FirstKey = Enumerable.Range(1, 16).Select(i => (byte)i).ToArray(),
            SecondKey = Enumerable.Range(101, 16).Select(i => (byte)i).ToArray()
        };
        byte[] bytes = RecordCodec.SerializeRecord(record);
        Assert.Equal(40, bytes.Length);
        Assert.Equal(new byte[] { 4, 3, 2, 1, 7, 0, 0, 0, 1 }, bytes.Take(9));

        byte[] framed = new byte[45];
        record.WriteTo(framed, 5);
        Assert.Equal(bytes, framed.Skip(5));
        foreach (var read in new[] { RecordCodec.DeserializeRecord(framed, 5), new RecordCodec.SerialRecord(framed, 5) })
        {
            Assert.Equal((record.Sequence, record.Kind), (read.Sequence, read.Kind));
            Assert.Equal(record.FirstKey, read.FirstKey);
            Assert.Equal(record.SecondKey, read.SecondKey);
        }

        record.SecondKey = null;
        Assert.Equal(new byte[16], RecordCodec.SerializeRecord(record).Skip(24));
        Assert.ThrowsAny<ArgumentException>(() => RecordCodec.DeserializeRecord(bytes, 1));
    }

    [DllImport("libc", EntryPoint = "mq_unlink")]
    static extern int MqUnlink(string name);

    [Fact]
    public async Task MessageQueueCarriesMessagesAndTimesOutWhenFull()
    {
        string name = $"/rcq-test-{Environment.ProcessId}-{Guid.NewGuid():N}";
        try
        {
            var reader = new InotifyWatcher(name, 64, 1);
            var writer = new InotifyWatcher(name, 64, 1);
            Assert.True(reader.IsFallback());
            Assert.False(writer.IsFallback());

            Assert.True(writer.WriteWithTimeout(new byte[] { 9, 8, 7 }, 5));
            Assert.False(writer.WriteWithTimeout(new byte[] { 1 }, 1));

            var received = new TaskCompletionSource<(byte[], uint)>();
            reader.StartReading((buffer, length, priority) => received.TrySetResult((buffer.Take(length).ToArray(), priority)));
            var (message, priority) = await received.Task.WaitAsync(TimeSpan.FromSeconds(5));
            Assert.Equal(new byte[] { 9, 8, 7 }, message);
            Assert.Equal(5U, priority);
        }
        finally
        {
            MqUnlink(name);
        }
    }

    [Fact]
    public void ClosingASocketShutsItAndClearsTheReference()
    {
        using var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
        socket.Connect((IPEndPoint)listener.LocalEndpoint);
        using var peer = listener.AcceptSocket();
        peer.ReceiveTimeout = 5000;

        IpAddressHelpers.CloseSocket(ref socket);
        Assert.Null(socket);
        Assert.Equal(0, peer.Receive(new byte[1]));
        IpAddressHelpers.CloseSocket(ref socket);
    }

    [Fact]
    public void ActionSinkHandsOnRenderedMessages()
    {
        var lines = new List<string>();
        using (var logger = new LoggerConfiguration().WriteTo.Sink(new ActionLogSink(lines.Add)).CreateLogger())
        {
            logger.Information("user {Name} joined {Count} times", "ann", 2);
        }
        Assert.Equal(new[] { "user \"ann\" joined 2 times" }, lines);
    }

    [Fact]
    public void FilterKeysCompareByEveryField()
    {
        var key = new SinkFilterKey(1, 2, 3, 4, 5, true);
        Assert.True(key == new SinkFilterKey(1, 2, 3, 4, 5, true));
        Assert.Equal(key.GetHashCode(), new SinkFilterKey(1, 2, 3, 4, 5, true).GetHashCode());
        Assert.True(key != new SinkFilterKey(1, 2, 3, 4, 5, false));
        Assert.NotEqual(key, new SinkFilterKey(1, 2, 3, 5, 4, true));
        Assert.False(key == null);
        Assert.True((SinkFilterKey)null == null);
    }

    [Fact]
    public void LoopbackInterfaceReportsItsAddressAndNetmask()
    {
        Assert.Equal(BitConverter.ToUInt32(IPAddress.Loopback.GetAddressBytes()), LinuxNetwork.GetIpAddress("lo"));
        Assert.Equal(BitConverter.ToUInt32(new byte[] { 255, 0, 0, 0 }), LinuxNetwork.GetNetmask("lo"));
        Assert.True(LinuxNetwork.StartProcess("/bin/true"));
        Assert.False(LinuxNetwork.StartProcess("/nonexistent/helper"));
    }
}
