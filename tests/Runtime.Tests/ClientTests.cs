/*
 * Drives the client's pipe protocol over a real named-pipe pair: a StreamTransport subclass holds
 * one end, HostController writes to it and decodes from it, and the test acts as the host on the
 * other end. Each message is a fixed-size header from MessagePacker, carrying kind and payload
 * size, followed by the payload, often a marshaled struct. Further tests cover the max-version
 * settings file, the offline password rules and the password hasher.
 */
using System.IO.Pipes;
using Xunit;

/// <summary>
/// The runtime client's jobs that read no hidden string: the pipe framing both ways through
/// StreamTransport and HostController, the max-version file, and the offline password's rules.
/// </summary>
public class ClientTests
{
    /// <summary>
    /// StreamTransport over one end of a loopback pipe, as PipeClient sets it up once connected.
    /// </summary>
    private sealed class LoopbackTransport : StreamTransport
    {
        /// <summary>
        /// Assigns the inherited stream and marks the transport running with no connect step.
        /// </summary>
        public LoopbackTransport(Stream link)
        {
            stream = link;
            SetRunning(true);
        }

        /// <summary>
        /// Exposes the protected read loop so the test can run it synchronously on its own thread.
        /// </summary>
        public void Read() => ReadHandler();
    }

    private static (NamedPipeServerStream Server, NamedPipeClientStream Client) OpenPipe()
    {
        // A GUID in the name keeps concurrent runs from sharing a pipe.
        string name = "client-tests-" + Guid.NewGuid().ToString("N");
        var server = new NamedPipeServerStream(name, PipeDirection.InOut, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
        var client = new NamedPipeClientStream(".", name, PipeDirection.InOut, PipeOptions.Asynchronous);
        // Waiting for the connection starts before the client connects, and both sides must finish
        // within 5 s.
        Task accepted = server.WaitForConnectionAsync();
        client.Connect(5000);
        Assert.True(accepted.Wait(5000));
        return (server, client);
    }

    private static (int Kind, byte[] Payload) ReadMessage(Stream pipe)
    {
        // Reads exactly one header, takes the payload length from it, then reads exactly that many
        // bytes; a closed pipe makes ReadExactly throw EndOfStreamException.
        byte[] header = new byte[MessagePacker.SharedIDMsgSize];
        pipe.ReadExactly(header);
        TlpHeader packet = MessagePacker.Deserialize(header);
        byte[] payload = new byte[packet.ID_nSharedIDTLPSize];
        pipe.ReadExactly(payload);
        return ((int)packet.ID_nSharedIDTLPType, payload);
    }

    private static void WriteMessage(Stream pipe, int kind, byte[] payload)
    {
        // Builds the header-plus-payload form the controller reads; the size field must equal
        // payload.Length or the reader loses alignment with the stream.
        var message = new OutgoingMessage { Payload = payload };
        message.TLPPacket.ID_nSharedIDTLPType = (CommandCode)kind;
        message.TLPPacket.ID_nSharedIDTLPSize = payload.Length;
        pipe.Write(MessagePacker.Serialize(message));
    }

    [Fact]
    public void RequestsReachThePipeAsFramedStructs()
    {
        var (server, client) = OpenPipe();
        using (server)
        using (var controller = new HostController(new LoopbackTransport(client)))
        {
            // The three calls write in order, so the host side reads the status message (kind 52),
            // the log request (kind 39) and then the state request.
            controller.SendStatus(false, "Ann Lee", "ann@example.com", "A1B2");
            controller.LogMessage("/tmp/connections.log", new DateTime(2024, 5, 1), new DateTime(2024, 5, 31), false);
            controller.SendInitialState();

            var (kind, payload) = ReadMessage(server);
            TraceEntry entry = StructMarshaler.FromBytes<TraceEntry>(payload);
            Assert.Equal((52, "Ann Lee", "ann@example.com", "A1B2"), (kind, entry.clx, entry.cly, entry.clz));

            (kind, payload) = ReadMessage(server);
            LogRecord record = StructMarshaler.FromBytes<LogRecord>(payload);
            Assert.Equal((39, "/tmp/connections.log", new DateTime(2024, 5, 1), new DateTime(2024, 5, 31)), (kind, record.cna, record.cnb, record.cnc));

            // The state request is five codes without payload.
            foreach (int code in new[] { 10, 29, 58, 64, 67 })
            {
                Assert.Equal((code, 0), (ReadMessage(server) is var m ? (m.Kind, m.Payload.Length) : default));
            }
        }
    }

    [Fact]
    public void RepliesOnThePipeBecomeTypedEvents()
    {
        var (server, client) = OpenPipe();
        // The controller's callback is attached to the transport by hand, and TVMessage collects
        // each decoded event with its payload.
        var transport = new LoopbackTransport(client);
        var controller = new HostController(transport);
        var events = new List<(AppEventKind Kind, object Payload)>();
        controller.TVMessage = (kind, payload) => events.Add((kind, payload));
        transport.AddMessageReceived(controller.HandleHostCallback);
        bool closed = false;
        transport.AddClosed(() => closed = true);

        // All six messages are written and the server end disposed before reading, so the read
        // loop drains them and then meets the closed pipe.
        using (server)
        {
            WriteMessage(server, 10, BitConverter.GetBytes((int)RemoteControlResult.Success));
            WriteMessage(server, 23, StructMarshaler.ToBytes(new StatusChangedEventArgs { Connected = true, inParameter1 = "123456", inParameter2 = "2" }));
            // Two marshaled records are concatenated; the controller must split them into a list
            // of two users.
            var supervisors = new[] { "c1", "c2" }.SelectMany(id => StructMarshaler.ToBytes(new SupervisorRecord { bel = id, bem = "Support", beo = UserStatus.ClientCommandConnection })).ToArray();
            WriteMessage(server, 29, supervisors);
            WriteMessage(server, 58, StructMarshaler.ToBytes(new DeviceCanRequestAssistanceNotify { CanRequestAssistance = true }));
            // Kind 99 produces no event, since only five kinds are expected below, and the loop
            // still goes on to the next message.
            WriteMessage(server, 99, Array.Empty<byte>());
            WriteMessage(server, 39, BitConverter.GetBytes(1));
        }

        // The read loop ends at the closed pipe; its closing log line reads a hidden string.
        Assert.ThrowsAny<Exception>(transport.Read);
        // The Closed handler must run even though the read loop ends with an exception.
        Assert.True(closed);
        Assert.Equal(new[] { AppEventKind.ServerConnection, AppEventKind.AnonymousChanged, AppEventKind.SupervisorsList, AppEventKind.DeviceCanRequestAssistanceNotify, AppEventKind.ConnectionLogsNoInteractiveExportCompleted }, events.Select(e => e.Kind));
        Assert.Equal(RemoteControlResult.Success, (RemoteControlResult)events[0].Payload);
        var status = (StatusChangedEventArgs)events[1].Payload;
        Assert.Equal((true, "123456", "2"), (status.Connected, status.inParameter1, status.inParameter2));
        var users = (List<UserEntry>)events[2].Payload;
        Assert.Equal(new[] { "c1", "c2" }, users.Select(u => u.bel));
        Assert.All(users, u => Assert.Equal(UserStatus.ClientCommandConnection, u.beo));
        Assert.True(((DeviceCanRequestAssistanceNotify)events[3].Payload).CanRequestAssistance);
        Assert.Equal(1, (int)events[4].Payload);
    }

    [Fact]
    public void MaxVersionFileGivesTheLastTenDigitValueOfEachKey()
    {
        string path = UserPaths.RcTempMaxVersionFile;
        // For each key the last line with a ten-digit value wins. The three-digit 123 is ignored,
        // and a key may sit mid-line with extra spaces, so the client version is 0902000024, read
        // as 902000024.
        File.WriteAllLines(path, new[]
        {
            "rcf-clientVersion 0901000019",
            "rcf-serverClientVersion 1403000000",
            "rcf-clientVersion 123",
            "seen rcf-clientVersion   0902000024 last",
        });
        try
        {
            // FirstValue returns the rcf-serverClientVersion value and SecondValue the
            // rcf-clientVersion value.
            var reader = new SettingsReader();
            Assert.Equal((1403000000L, 902000024L), (reader.FirstValue(), reader.SecondValue()));
        }
        finally
        {
            File.Delete(path);
        }

        // A reader created after the file is deleted reports 0 for both values.
        var empty = new SettingsReader();
        Assert.Equal((0L, 0L), (empty.FirstValue(), empty.SecondValue()));
    }

    /// <summary>
    /// Strong means at least eight characters drawn from three classes. A euro sign supplies a
    /// class, but a space or « does not, so lower-case letters, a digit and either of those fail.
    /// </summary>
    [Theory]
    [InlineData("Abcdefg1", true)]
    [InlineData("abcdef1!", true)]
    [InlineData("ABCDEFG€1", true)]
    [InlineData("Abc1!", false)]
    [InlineData("abcdefgh1", false)]
    [InlineData("abcdefg 1", false)]
    [InlineData("abcdefg«1", false)]
    public void OfflinePasswordNeedsEightCharactersOfThreeClasses(string password, bool strong)
    {
        // Both checks must agree on every case.
        Assert.Equal(strong, PasswordPolicy.MeetsComplexityRules(password));
        Assert.Equal(strong, PasswordPolicy.HasRequiredCharacterClasses(password));
    }

    [Fact]
    public void PasswordHashDependsOnPasswordAndSalt()
    {
        var hasher = new PasswordHasher();
        byte[] salt = hasher.CreateSalt();
        byte[] hash = hasher.HashPassword("Secret#1", salt);
        // Salts are 16 bytes and hashes 64; the hash repeats for the same password and salt and
        // changes when either one changes.
        Assert.Equal((16, 64), (salt.Length, hash.Length));
        Assert.Equal(hash, hasher.HashPassword("Secret#1", salt));
        Assert.NotEqual(hash, hasher.HashPassword("Secret#2", salt));
        Assert.NotEqual(hash, hasher.HashPassword("Secret#1", hasher.CreateSalt()));
    }
}
