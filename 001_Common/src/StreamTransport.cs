/*
 * Abstract base for exchanging framed messages over the protected stream field. StartConnection
 * marks the transport running, starts a background reader thread and raises opened. The reader
 * repeatedly reads a header of MessagePacker.SharedIDMsgSize bytes, deserializes it, reads
 * ID_nSharedIDTLPSize payload bytes and raises messageReceived. It stops on end of stream, a read
 * error, a negative size or a cleared running flag, then raises closed. SendMessage serializes and
 * writes while running, and Dispose2 stops the reader by clearing the flag and closing the stream.
 */
using System;
using System.IO;
using System.Threading;
using Serilog;

internal abstract partial class StreamTransport : IDisposable
{
    public delegate void VoidHandler();
    public delegate void MessageHandler(OutgoingMessage message);

    private MessageHandler messageReceived;

    private VoidHandler opened;

    private VoidHandler closed;

    private bool bIsRunning;

    private bool bIsDisposed;

    protected object syncRoot = new object();

    protected string address;

    private Thread thdReadHandler;

    protected Stream stream;

    protected StreamTransport()
    {
    }

    /// <summary>
    /// Each Add/Remove pair uses the same compare-and-swap loop, retrying until the delegate field
    /// was unchanged between read and store.
    /// </summary>
    public void AddMessageReceived(MessageHandler handler)
    {
        MessageHandler current = messageReceived;
        MessageHandler expected;
        do
        {
            expected = current;
            MessageHandler updated = (MessageHandler)Delegate.Combine(expected, handler);
            current = Interlocked.CompareExchange(ref messageReceived, updated, expected);
        }
        while (!ReferenceEquals(current, expected));
    }

    public void RemoveMessageReceived(MessageHandler handler)
    {
        MessageHandler current = messageReceived;
        MessageHandler expected;
        do
        {
            expected = current;
            MessageHandler updated = (MessageHandler)Delegate.Remove(expected, handler);
            current = Interlocked.CompareExchange(ref messageReceived, updated, expected);
        }
        while (!ReferenceEquals(current, expected));
    }

    public void AddOpened(VoidHandler handler)
    {
        VoidHandler current = opened;
        VoidHandler expected;
        do
        {
            expected = current;
            VoidHandler updated = (VoidHandler)Delegate.Combine(expected, handler);
            current = Interlocked.CompareExchange(ref opened, updated, expected);
        }
        while (!ReferenceEquals(current, expected));
    }

    public void RemoveOpened(VoidHandler handler)
    {
        VoidHandler current = opened;
        VoidHandler expected;
        do
        {
            expected = current;
            VoidHandler updated = (VoidHandler)Delegate.Remove(expected, handler);
            current = Interlocked.CompareExchange(ref opened, updated, expected);
        }
        while (!ReferenceEquals(current, expected));
    }

    public void AddClosed(VoidHandler handler)
    {
        VoidHandler current = closed;
        VoidHandler expected;
        do
        {
            expected = current;
            VoidHandler updated = (VoidHandler)Delegate.Combine(expected, handler);
            current = Interlocked.CompareExchange(ref closed, updated, expected);
        }
        while (!ReferenceEquals(current, expected));
    }

    public void RemoveClosed(VoidHandler handler)
    {
        VoidHandler current = closed;
        VoidHandler expected;
        do
        {
            expected = current;
            VoidHandler updated = (VoidHandler)Delegate.Remove(expected, handler);
            current = Interlocked.CompareExchange(ref closed, updated, expected);
        }
        while (!ReferenceEquals(current, expected));
    }

    public bool IsRunning()
    {
        return bIsRunning;
    }

    /// <summary>
    /// Clearing the flag makes SendMessage a no-op and ends the reader loop once its current read
    /// returns.
    /// </summary>
    public void SetRunning(bool bRunning)
    {
        bIsRunning = bRunning;
    }

    public string GetAddress()
    {
        return address;
    }

    public void SetAddress(string sNewAddress)
    {
        address = sNewAddress;
    }

    protected virtual void ReadHandler()
    {
        // Both 64 KiB buffers are reused for every message, one for the header and one for payload
        // chunks.
        byte[] buffer = new byte[65536];
        byte[] payloadChunk = new byte[65536];
        bool bEndOfStream = false;
        while (IsRunning())
        {
            int iTotalReceived = 0;
            try
            {
                do
                {
                    // Read may return fewer bytes than asked, so the header is collected in a
                    // loop; for a 16-byte header, a first read of 10 leads to a request for 6 at
                    // offset 10.
                    int iCount = Math.Min(MessagePacker.SharedIDMsgSize - iTotalReceived, 65536);
                    int iResult = stream.Read(buffer, iTotalReceived, iCount);
                    // A zero-byte read means end of stream.
                    if (iResult == 0)
                    {
                        bEndOfStream = true;
                        break;
                    }
                    iTotalReceived += iResult;
                }
                while (iTotalReceived < MessagePacker.SharedIDMsgSize);
            }
            catch (Exception ex)
            {
                // A read failure, such as on a stream closed by Dispose2, ends the loop; closed is
                // still raised below.
                Log.Logger.Error(ex, ResourceStringDecoder.DecodeString(923207832));
                break;
            }
            if (bEndOfStream)
            {
                break;
            }

            OutgoingMessage receivedMessage = new OutgoingMessage();
            // Only the first SharedIDMsgSize bytes of the buffer were filled for this message.
            receivedMessage.TLPPacket = MessagePacker.Deserialize(buffer);
            int iPayloadSize = receivedMessage.TLPPacket.ID_nSharedIDTLPSize;
            if (iPayloadSize < 0)
            {
                break;
            }
            // A size of zero yields a message with no payload assigned.
            if (iPayloadSize != 0)
            {
                using MemoryStream payloadStream = new MemoryStream();
                int iPayloadReceived = 0;
                do
                {
                    // The payload arrives in chunks of at most 64 KiB; with full reads, 150000
                    // bytes arrive as 65536, 65536 and 18928.
                    int realSize = Math.Min(iPayloadSize - iPayloadReceived, 65536);
                    int iResult = stream.Read(payloadChunk, 0, realSize);
                    if (iResult == 0)
                    {
                        bEndOfStream = true;
                        break;
                    }
                    payloadStream.Write(payloadChunk, 0, iResult);
                    iPayloadReceived += iResult;
                }
                while (iPayloadReceived < iPayloadSize);
                // A payload cut short by end of stream is discarded rather than delivered.
                if (bEndOfStream)
                {
                    break;
                }
                receivedMessage.Payload = payloadStream.ToArray();
            }
            RaiseMessageReceived(receivedMessage);
        }
        // Reached on every exit from the loop, so closed handlers run on the reader thread.
        SetRunning(false);
        RaiseClosed();
        Log.Logger.Information(ResourceStringDecoder.DecodeString(923208053));
    }

    /// <summary>
    /// Does nothing when not running; write or flush exceptions propagate to the caller.
    /// </summary>
    public virtual void SendMessage(OutgoingMessage message)
    {
        if (!IsRunning())
        {
            return;
        }

        byte[] data = MessagePacker.Serialize(message);

        stream.Write(data, 0, data.Length);
        stream.Flush();
    }

    public void SendMessage(MessageKind2 TLPType, object Payload)
    {
        if (!IsRunning())
        {
            return;
        }

        OutgoingMessage message = new OutgoingMessage();
        message.TLPPacket.ID_nSharedIDTLPType = TLPType;
        // A null payload leaves the size as OutgoingMessage initialised it.
        if (Payload != null)
        {
            message.Payload = MessagePacker.SerializePayload(Payload);
            message.TLPPacket.ID_nSharedIDTLPSize = message.Payload.Length;
        }
        SendMessage(message);
    }

    public virtual void StartConnection()
    {
        SetRunning(true);
        thdReadHandler = new Thread(ReadHandler)
        {
            IsBackground = true
        };
        thdReadHandler.Start();
        // The 100 ms pause gives the reader thread time to start before opened handlers run, but
        // it does not guarantee it.
        Thread.Sleep(100);
        RaiseOpened();
    }

    protected void RaiseMessageReceived(OutgoingMessage message)
    {
        // Message handlers run on the reader thread.
        if (messageReceived != null)
        {
            messageReceived(message);
        }
    }

    protected void RaiseClosed()
    {
        if (closed != null)
        {
            closed();
        }
    }

    protected void RaiseOpened()
    {
        if (opened != null)
        {
            opened();
        }
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    protected virtual void Dispose2(bool disposing)
    {
        // Repeated calls return here, so cleanup runs once.
        if (bIsDisposed)
        {
            return;
        }

        bIsDisposed = true;

        if (disposing)
        {
            SetRunning(false);

            if (stream != null)
            {
                // Closing the stream first unblocks a pending Read, letting the reader thread end
                // within the 5 s join.
                stream.Close();
            }

            if (thdReadHandler != null)
            {
                thdReadHandler.Join(5000);
                thdReadHandler = null;
            }

            stream = null;
        }
    }
}
