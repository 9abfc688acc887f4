/*
 * Reads a stream as a series of records, each made of a 4-byte kind, a 4-byte length and that many
 * payload bytes. Both integers are decoded with BitConverter in the machine's byte order.
 * GetRecords yields records lazily and stops without error at end of stream or when a record is
 * cut short. A negative length throws InvalidDataException during enumeration, and disposing the
 * reader also disposes the stream.
 */
using System;
using System.Collections.Generic;
using System.IO;

internal sealed class StreamRecordReader: IDisposable
{
    private readonly Stream _stream;
    public StreamRecordReader(Stream s) { _stream = s ?? throw new ArgumentNullException(nameof(s)); }

    public IEnumerable<(CommandCode Kind, byte[] Payload)> GetRecords()
    {
        var hdr = new byte[4];
        while (true)
        {
            if (!ReadExactN(hdr)) yield break;
            int kind = BitConverter.ToInt32(hdr, 0);
            var lenBuf = new byte[4];
            if (!ReadExactN(lenBuf)) yield break;
            int len = BitConverter.ToInt32(lenBuf, 0);
            var payload = ReadPayload(len);
            if (payload == null) yield break;
            yield return ((CommandCode)kind, payload);
        }
    }

    private byte[] ReadPayload(int len)
    {
        if (len < 0)
            throw new InvalidDataException("Record length is negative.");
        const int chunkSize = 81920;
        // Lengths up to 81920 get one array of exact size. Larger lengths fill a MemoryStream
        // chunk by chunk, so memory grows with the bytes actually received rather than with the
        // declared length.
        if (len <= chunkSize)
        {
            var small = new byte[len];
            return ReadExactN(small) ? small : null;
        }
        using var ms = new MemoryStream();
        var chunk = new byte[chunkSize];
        int remaining = len;
        while (remaining > 0)
        {
            int r = _stream.Read(chunk, 0, Math.Min(chunk.Length, remaining));
            if (r == 0) return null;
            ms.Write(chunk, 0, r);
            remaining -= r;
        }
        return ms.ToArray();
    }

    private bool ReadExactN(byte[] buffer)
    {
        int read = 0;
        while (read < buffer.Length)
        {
            int r = _stream.Read(buffer, read, buffer.Length - read);
            if (r == 0) return false;
            read += r;
        }
        return true;
    }

    public void Dispose() => _stream.Dispose();
}
