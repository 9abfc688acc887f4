using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Google.Protobuf;
using Google.Protobuf.WellKnownTypes;
using Serilog.Core;
using Serilog.Events;
using Xunit;
using Mode = ModeMessage2.EnvelopeOptions.Mode;
using ModeKind = ModeMessage6.Modes.ModeKind;

// The 002 service part: its protobuf messages, conversions, rules and helpers.
public class ServiceTests
{
    [Fact]
    public void MessagesRoundTripCloneCompareAndDescribeThemselves()
    {
        var list = new EntryList { Count = 2 };
        list.Entries.Add(new ServerConfigMessage());
        var audit = new AuditRecord { CreatedAt = Timestamp.FromDateTime(new DateTime(2024, 1, 2, 0, 0, 0, DateTimeKind.Utc)) };
        var option = new OptionMessage { OptionOne = new ModeMessage2 { CurrentMode = Mode.Pvm } };
        IMessage[] messages =
        {
            new LimitMessage { Value = -300 }, list, audit, option, new NamedRecord { Number = 7 }, new TextEntry { Flag = true },
            new ModeMessage6 { Mode = ModeKind.Cloud }, new EmptyMessage2(), new EmptyMessage3(), new TextMessage2(),
        };
        foreach (IMessage message in messages)
        {
            IMessage parsed = message.Descriptor.Parser.ParseFrom(message.ToByteArray());
            Assert.Equal(message, parsed);
            Assert.Equal(message.GetHashCode(), parsed.GetHashCode());
            Assert.Equal(message.GetType().Name, message.Descriptor.Name);
        }

        Assert.Equal("{ \"value\": -300 }", messages[0].ToString());
        Assert.Equal("{ \"entries\": [ { } ], \"count\": 2 }", list.ToString());
        Assert.Equal("{ \"createdAt\": \"2024-01-02T00:00:00Z\" }", audit.ToString());
        Assert.Equal("{ \"optionOne\": { \"currentMode\": \"MODE_PVM\" } }", option.ToString());

        // Clones are deep and equal; a changed field makes them differ.
        OptionMessage optionCopy = option.Clone();
        optionCopy.OptionOne.CurrentMode = Mode.Eup;
        Assert.Equal(Mode.Pvm, option.OptionOne.CurrentMode);
        Assert.NotEqual(option, optionCopy);
        EntryList listCopy = list.Clone();
        Assert.Equal(list, listCopy);
        listCopy.Entries.Add(new ServerConfigMessage());
        Assert.NotEqual(list, listCopy);
        AuditRecord auditCopy = audit.Clone();
        auditCopy.CreatedAt.Seconds++;
        Assert.NotEqual(audit, auditCopy);

        // Merging keeps set values and adds the other's; fields this side does not know survive.
        var limit = new LimitMessage { Value = 5 };
        limit.MergeFrom(new LimitMessage());
        Assert.Equal(5, limit.Value);
        byte[] unknown = { 0x08, 0x05, 0x10, 0x01 };
        Assert.Equal(unknown, LimitMessage.Parser.ParseFrom(unknown).ToByteArray());
        Assert.Equal(unknown, EmptyMessage2.Parser.ParseFrom(unknown).Clone().ToByteArray());
    }

    [Fact]
    public void OptionMessageHoldsOneAlternative()
    {
        var message = new OptionMessage { OptionOne = new ModeMessage2 { CurrentMode = Mode.Net } };
        Assert.Equal(OptionMessage.OptionCase.MdmComponent, message.Case);
        message.OptionTwo = new LabeledMessage();
        Assert.Equal(OptionMessage.OptionCase.Party, message.Case);
        Assert.Null(message.OptionOne);
        message.OptionOne = null;
        Assert.Equal(OptionMessage.OptionCase.None, message.Case);
        Assert.Empty(message.ToByteArray());

        // On the wire the last alternative wins; a repeated one is merged.
        byte[] both = new OptionMessage { OptionTwo = new LabeledMessage() }.ToByteArray()
            .Concat(new OptionMessage { OptionOne = new ModeMessage2 { CurrentMode = Mode.Service } }.ToByteArray()).ToArray();
        OptionMessage parsed = OptionMessage.Parser.ParseFrom(both);
        Assert.Equal(OptionMessage.OptionCase.MdmComponent, parsed.Case);
        Assert.Equal(Mode.Service, parsed.OptionOne.CurrentMode);

        var merged = new OptionMessage { OptionTwo = new LabeledMessage() };
        merged.MergeFrom(new OptionMessage());
        Assert.Equal(OptionMessage.OptionCase.Party, merged.Case);
        merged.MergeFrom(parsed);
        Assert.Equal(parsed, merged);
        merged.ClearOption();
        Assert.Equal(new OptionMessage(), merged);
    }

    [Theory]
    [InlineData(SourceKind.Local, ModeKind.Local)]
    [InlineData(SourceKind.Network, ModeKind.Network)]
    [InlineData(SourceKind.Removable, ModeKind.Removable)]
    [InlineData(SourceKind.Cloud, ModeKind.Cloud)]
    [InlineData(SourceKind.Virtual, ModeKind.Virtual)]
    public void CatalogEntryGivesItsModeKind(SourceKind kind, ModeKind expected)
    {
        Assert.Equal(expected, new ModeAdapter(kind).ToModeMessage().Mode);
        Assert.Equal(ModeKind.Unspecified, new ItemSource().ToModeMessage().Mode);
    }

    [Theory]
    [InlineData(OperationKind.Nbc, Mode.Nbc)]
    [InlineData(OperationKind.Net, Mode.Net)]
    [InlineData(OperationKind.Pngp4, Mode.Pngp4)]
    [InlineData(OperationKind.Pvm, Mode.Pvm)]
    [InlineData(OperationKind.Service, Mode.Service)]
    [InlineData(OperationKind.Eup, Mode.Eup)]
    [InlineData(OperationKind.EupRoutine, Mode.EupRoutine)]
    public void PayloadGivesItsEnvelopeMode(OperationKind kind, Mode expected)
    {
        Assert.Equal(expected, new LevelAdapter(kind).ToEnvelope().CurrentMode);
        Assert.Equal(Mode.Unspecified, new Message().ToEnvelope().CurrentMode);
    }

    [Theory]
    [InlineData(1, 0)]
    [InlineData(2, 1)]
    [InlineData(3, 2)]
    [InlineData(4, 3)]
    [InlineData(5, 4)]
    [InlineData(6, 5)]
    public void ModeSelectorMapsChangeKindToOpcode(int kind, int opcode)
    {
        Assert.Equal((Opcode)opcode, new ModeSelector((ChangeMessage.ChangeTypes.ChangeKind)kind).GetMode());
    }

    [Theory]
    [InlineData(1, true, false, false, false)]
    [InlineData(2, true, true, false, false)]
    [InlineData(7, true, true, false, false)]
    [InlineData(100, true, false, false, false)]
    [InlineData(1500, true, true, false, false)]
    [InlineData(1501, true, false, false, false)]
    [InlineData(1001, false, false, true, false)]
    [InlineData(1017, false, false, true, false)]
    [InlineData(1100, false, false, true, false)]
    [InlineData(1601, false, false, true, false)]
    [InlineData(1004, false, false, false, true)]
    [InlineData(1006, false, false, false, true)]
    [InlineData(1011, false, false, false, true)]
    [InlineData(1605, false, false, false, true)]
    [InlineData(0, false, false, false, false)]
    [InlineData(1021, false, false, false, false)]
    public void ErrorCodesAreClassified(int code, bool transient, bool fatal, bool recoverable, bool permanent)
    {
        Assert.Equal(transient, ErrorCodeRules.IsTransient(code));
        Assert.Equal(fatal, ErrorCodeRules.IsFatal(code));
        Assert.Equal(recoverable, ErrorCodeRules.IsRecoverable(code));
        Assert.Equal(permanent, ErrorCodeRules.IsPermanent(code));
    }

    [Theory]
    [InlineData(1004, 2)]
    [InlineData(1008, 15)]
    [InlineData(1012, 1)]
    [InlineData(1020, 50)]
    [InlineData(1009, -1)]
    [InlineData(1016, -1)]
    public void ErrorCodesHaveTheirWeight(int code, int weight)
    {
        Assert.Equal(weight, ErrorCodeRules.GetWeight((ContentKind)code));
    }

    [Theory]
    [InlineData(null, null, null, false)]
    [InlineData(1004, -1.0, 30, false)] // not an extended code
    [InlineData(1001, null, null, true)] // extended and not in the allowed list
    [InlineData(1013, null, 30, false)] // allowed codes need a start
    [InlineData(1013, 1.0, null, true)] // a future start passes
    [InlineData(1013, -10.0, 30, true)]
    [InlineData(1013, -10.0, 10, false)]
    [InlineData(1020, -10.0, 0, false)]
    [InlineData(1017, -10.0, 30, false)] // allowed but outside the special group
    public void CanUseHoldsToItsWindow(int? code, double? startDays, int? days, bool expected)
    {
        DateTimeOffset? since = startDays.HasValue ? DateTimeOffset.Now.AddDays(startDays.Value) : null;
        Assert.Equal(expected, ErrorCodeRules.CanUse(code, since, days));
    }

    [Theory]
    [InlineData(4, -1.0, null, true)]
    [InlineData(5, 1.0, -200.0, false)] // an explicit expiry wins over the issue date
    [InlineData(4, null, -91.0, true)] // 90 days after issue
    [InlineData(5, null, -89.0, false)]
    [InlineData(4, null, null, false)]
    [InlineData(1, -1.0, null, false)] // only 4 and 5 expire
    public void EntriesExpire(int code, double? expiresDays, double? issuedDays, bool expired)
    {
        DateTimeOffset? expires = expiresDays.HasValue ? DateTimeOffset.Now.AddDays(expiresDays.Value) : null;
        DateTimeOffset? issued = issuedDays.HasValue ? DateTimeOffset.Now.AddDays(issuedDays.Value) : null;
        Assert.Equal(expired, ErrorCodeRules.IsExpired((ContentKind)code, expires, issued));
        Assert.Equal(!expired && code <= 7, ErrorCodeRules.IsValidEntry(9, 3, 9, 3, code, expires, issued));
    }

    [Theory]
    [InlineData(9, null, 1, true)]
    [InlineData(9, 0, 7, true)]
    [InlineData(8, 3, 1, false)] // another id
    [InlineData(null, 3, 1, false)]
    [InlineData(9, 4, 1, false)] // another owner
    [InlineData(9, 3, 100, false)] // not 1 to 7
    [InlineData(9, 3, null, false)]
    public void EntriesAreValidForTheirIdAndOwner(int? id, int? owner, int? code, bool valid)
    {
        Assert.Equal(valid, ErrorCodeRules.IsValidEntry(9, 3, id, owner, code, null, null));
    }

    [Theory]
    [InlineData("", "31D6CFE0D16AE931B73C59D7E0C089C0")]
    [InlineData("a", "BDE52CB31DE33E46245E05FBDBD6FB24")]
    [InlineData("abc", "A448017AAF21D8525FC10AE87AA6729D")]
    [InlineData("message digest", "D9130A8164549FE818874806E1C7014B")]
    [InlineData("abcdefghijklmnopqrstuvwxyz", "D79E1C308AA5BBCDEEA8ED63DF412DA9")]
    [InlineData("ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789", "043F8582F241DB351CE627E153E7F0E4")]
    [InlineData("12345678901234567890123456789012345678901234567890123456789012345678901234567890", "E33B4DDC9C38F2199C3E7B164FCC0536")]
    public void Md4GivesTheRfc1320Digests(string text, string digest)
    {
        var hasher = new Md5Hasher();
        Assert.Equal(digest, hasher.ComputeStringHashHex(text));
        Assert.Equal(digest, hasher.ComputeHashHex(Encoding.ASCII.GetBytes(text)));
        if (text.Length == 1)
        {
            Assert.Equal(digest, hasher.ComputeByteHashHex((byte)text[0]));
        }
    }

    [Fact]
    public async Task ZlibRoundTrips()
    {
        byte[] data = Encoding.UTF8.GetBytes(string.Concat(Enumerable.Repeat("remote assistance ", 200)));
        byte[] packed = CompressionHelper.Compress(data, System.IO.Compression.CompressionLevel.Optimal);
        Assert.Equal(0x78, packed[0]);
        Assert.True(packed.Length < data.Length / 10);
        Assert.Equal(data, CompressionHelper.Decompress(packed, packed.Length));
        byte[] packedAsync = await CompressionHelper.CompressAsync(data, System.IO.Compression.CompressionLevel.Fastest);
        Assert.Equal(data, await CompressionHelper.DecompressAsync(packedAsync, packedAsync.Length));
        Assert.Empty(CompressionHelper.Decompress(CompressionHelper.Compress(ReadOnlySpan<byte>.Empty, default), 0));
        Assert.Throws<InvalidDataException>(() => CompressionHelper.Decompress(new byte[] { 1, 2, 3 }, 3));
    }

    [Fact]
    public void PathMoverReportsEachOutcome()
    {
        string root = Directory.CreateTempSubdirectory("pathmover").FullName;
        try
        {
            var account = new Account(root);
            var mover = new PathMover(account);
            string file = Path.Combine(root, "a.txt");
            File.WriteAllText(file, "x");
            Directory.CreateDirectory(Path.Combine(root, "dir"));

            Assert.IsType<SuccessResult>(mover.Move(file, Path.Combine(root, "b.txt"), false));
            Assert.True(File.Exists(Path.Combine(root, "b.txt")) && !File.Exists(file));
            Assert.IsType<SuccessResult>(mover.Move(Path.Combine(root, "dir"), Path.Combine(root, "dir2"), true));
            Assert.True(Directory.Exists(Path.Combine(root, "dir2")));

            Assert.Equal(FailureCode.NotFound, Code(mover.Move(file, Path.Combine(root, "c.txt"), false)));
            Assert.Equal(FailureCode.NotFound, Code(mover.Move(Path.Combine(root, "dir"), Path.Combine(root, "d"), true)));
            Assert.Equal(FailureCode.InvalidPath, Code(mover.Move(Path.Combine(root, "b.txt"), "/elsewhere/b.txt", false)));
            account.InUse = Path.Combine(root, "b.txt");
            Assert.Equal(FailureCode.InUse, Code(mover.Move(account.InUse, Path.Combine(root, "c.txt"), false)));
            account.InUse = null;
            File.WriteAllText(Path.Combine(root, "c.txt"), "y");
            Assert.Equal(FailureCode.Unknown, Code(mover.Move(Path.Combine(root, "b.txt"), Path.Combine(root, "c.txt"), false)));
            account.Failure = new UnauthorizedAccessException();
            Assert.Equal(FailureCode.AccessDenied, Code(mover.Move(file, file, false)));
            account.Failure = new IOException("denied", 13);
            Assert.Equal(FailureCode.AccessDenied, Code(mover.Move(file, file, false)));
            account.Failure = new IOException("other", 5);
            Assert.Equal(FailureCode.Unknown, Code(mover.Move(file, file, false)));
        }
        finally
        {
            Directory.Delete(root, true);
        }
    }

    [Fact]
    public void LogFileWriterAppendsToItsFile()
    {
        string path = Path.GetTempFileName();
        try
        {
            using (var writer = new LogFileWriter())
            {
                writer.Open(path);
                writer.Write(new byte[] { 1, 2 });
                Assert.True(writer.IsCurrentPath(path));
                writer.Close2();
                Assert.False(writer.IsOpen);
                Assert.False(writer.IsCurrentPath(path));
                writer.Open(path);
                writer.Write(new byte[] { 3 });
            }
            Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(path));
        }
        finally
        {
            File.Delete(path);
        }
    }

    [Fact]
    public void LogSinkRegistryMakesTheGlobalLogger()
    {
        Serilog.ILogger previous = Serilog.Log.Logger;
        var sink = new Collector();
        try
        {
            var registry = new LogSinkRegistry();
            registry.ConfigureLogger(new Serilog.LoggerConfiguration().WriteTo.Sink(sink));
            using (var factory = registry.CreateLoggerFactory())
            {
                Microsoft.Extensions.Logging.LoggerExtensions.LogWarning(factory.CreateLogger("service"), "session {Id}", 4);
            }
            Assert.Contains(sink.Events, e => e.Level == LogEventLevel.Warning && e.RenderMessage() == "session 4");
        }
        finally
        {
            Serilog.Log.Logger = previous;
        }
    }

    [Fact]
    public void PlatformUtilsHexAndCompares()
    {
        byte[] data = { 0x00, 0xAB, 0x7F, 0xFF };
        Assert.Equal("00ab7fff", PlatformUtils.ToHexString(data));
        Assert.Equal(data, PlatformUtils.FromHexString("00AB7fFF"));
        Assert.Empty(PlatformUtils.FromHexString("abc"));
        Assert.True(PlatformUtils.ArraysEqual(null, null));
        Assert.False(PlatformUtils.ArraysEqual(data, null));
        Assert.True(PlatformUtils.PrefixEqual(data, new byte[] { 0x00, 0xAB }, 2));
        Assert.False(PlatformUtils.PrefixEqual(data, new byte[] { 0x00 }, 2));
        Assert.True(PlatformUtils.RangeEqual(data, new byte[] { 9, 0x7F, 0xFF }, 2, 1, 2));
        Assert.False(PlatformUtils.RangeEqual(data, data, 3, 3, 2));
        Assert.False(PlatformUtils.IsSafeName("a<b"));
        Assert.True(PlatformUtils.IsSafeName("ab"));
        Assert.Equal(Environment.Is64BitOperatingSystem, PlatformUtils.IsOs64Bit());
    }

    [Fact]
    public void ItemKeysAreEqualByIdAlone()
    {
        Assert.Equal(new ItemKey { Id = 1, Name = "a" }, new ItemKey { Id = 1, Name = "b", IsActive = true });
        Assert.NotEqual(new ItemKey { Id = 1, Name = "a" }, new ItemKey { Id = 2, Name = "a" });
    }

    private static FailureCode? Code(BlobHandle result) => (result as LogLevelOption)?.GetCode();

    private sealed class Account : IAccountService, IPlatformServices
    {
        private readonly string root;

        public Account(string root) => this.root = root;

        public string InUse { get; set; }

        public Exception Failure { get; set; }

        public IPlatformServices GetPlatform() => Failure == null ? this : throw Failure;

        public bool IsManagedPath(string path) => path.StartsWith(root, StringComparison.Ordinal);

        public bool IsAvailable(string path) => path == InUse;
    }

    private sealed class Collector : ILogEventSink
    {
        public List<LogEvent> Events { get; } = new List<LogEvent>();

        public void Emit(LogEvent logEvent)
        {
            lock (Events)
            {
                Events.Add(logEvent);
            }
        }
    }
}
