/*
 * Adds a two-byte length prefix on top of PacketQueueSender when no cipher is set and the stream
 * is not in CS-shell mode. TrySend prefixes outgoing payloads. OnData rebuilds incoming frames
 * across reads in _lenBuffer, decrypts them when a cipher exists, and passes each finished frame
 * to InformQueueForSending. RaiseMessageSent passes a byte array to the handlers registered
 * through AddHandler and RemoveHandler.
 */
using System;
using Serilog;

internal sealed class FramedMessageStream(TransportOptions options, bool isCsShell = false) : PacketQueueSender(options)
{
    private readonly bool _isCsShell = isCsShell;

    /// <summary>
    /// Counts the bytes of the current frame held in _lenBuffer, header included; a value from 0 to
    /// 2 means the length header is still incomplete.
    /// </summary>
    private int _lenOffset;

    private ushort _len;

    private MessageHandler? _received;

    private readonly byte[] _lenBuffer = new byte[65536];

    public void AddHandler(MessageHandler handler)
    {
        var originalValue = _received;

        while (true) {
            var compareValue = originalValue;
            var newValue = (MessageHandler)Delegate.Combine(compareValue, handler);

            // If another thread swapped _received between the read and this exchange, the loop
            // retries with the value it saw, so no registration is lost.
            originalValue = System.Threading.Interlocked.CompareExchange(ref _received, newValue, compareValue);
            if (ReferenceEquals(originalValue, compareValue)) {
                break;
            }
        }
    }

    public void RemoveHandler(MessageHandler handler)
    {
        var originalValue = _received;

        while (true) {
            var compareValue = originalValue;
            var newValue = (MessageHandler?)Delegate.Remove(compareValue, handler);

            originalValue = System.Threading.Interlocked.CompareExchange(ref _received, newValue, compareValue);
            if (ReferenceEquals(originalValue, compareValue)) {
                break;
            }
        }
    }

    public override bool TrySend(byte[] bytes, int offset = 0, int? size = null)
    {
        size ??= bytes.Length;

        if (HasCipher() || _isCsShell) {
            return base.TrySend(bytes, offset, size);
        }

        // Example: a 5-byte payload becomes 7 bytes, and the first two hold 5 in BitConverter's
        // host byte order.
        var buffer = new byte[size.Value + 2];
        Buffer.BlockCopy(BitConverter.GetBytes((ushort)size.Value), 0, buffer, 0, 2);
        Buffer.BlockCopy(bytes, offset, buffer, 2, size.Value);

        return base.TrySend(buffer, 0, buffer.Length);
    }

    protected override void OnData(byte[] bytes, int offset, int bytesRead)
    {
        if (_isCsShell) {
            base.OnData(bytes, offset, bytesRead);
            return;
        }

        int position = 0;
        while (position < bytesRead) {
            if (_lenOffset < 2) {
                var toCopy = Math.Min(2 - _lenOffset, bytesRead - position);
                Buffer.BlockCopy(bytes, offset + position, _lenBuffer, _lenOffset, toCopy);

                _lenOffset += toCopy;
                position += toCopy;

                if (_lenOffset == 2) {
                    _len = BitConverter.ToUInt16(_lenBuffer, 0);
                }
            }

            // While the header is still partial, _len is still 0 from the last reset, so copyCount
            // comes out as 0 and the loop ends with no bytes left.
            if (_lenOffset < _len + 2) {
                var copyCount = Math.Min(_len - (_lenOffset - 2), bytesRead - position);
                if (copyCount > 0) {
                    Buffer.BlockCopy(bytes, offset + position, _lenBuffer, _lenOffset, copyCount);

                    _lenOffset += copyCount;
                    position += copyCount;
                }
            }

            // A zero-length frame completes as soon as its header does and yields an empty array.
            // The state resets even when decryption throws, so the next byte starts a new header.
            if (_lenOffset == _len + 2) {
                try {
                    byte[] doneBytes;
                    if (HasCipher()) {
                        doneBytes = cipher.Decrypt(_lenBuffer, 2, _len);
                    } else {
                        doneBytes = new byte[_len];
                        Buffer.BlockCopy(_lenBuffer, 2, doneBytes, 0, _len);
                    }
                    InformQueueForSending(doneBytes);
                } catch (Exception e) {
                    Log.Logger.Error(e, ResourceStringLoader.GetString(1742159354) + ToString());
                }

                _len = 0;
                _lenOffset = 0;
            }
        }
    }

    protected override void RaiseMessageSent(object value)
    {
        try {
            // Reading the delegate into a local keeps a concurrent RemoveHandler from nulling it
            // between the check and the call. Handler exceptions are logged, not rethrown.
            var handler = _received;
            if (handler != null) {
                var data = (byte[])value;
                handler(this, new ReceivedMessage { Data = data, Offset = 0, Length = data.Length });
            }
        } catch (Exception ex) {
            Log.Logger.Error(ex, ex.Message);
        }
    }
}
