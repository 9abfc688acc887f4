/*
 * Compresses and decompresses byte data in zlib format, with sync and async variants. Empty input
 * gives an empty array in both directions, so an empty payload round-trips without any zlib
 * header.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Buffers;
using System.Threading.Tasks;

internal static class ZLibCompression
{
    public static byte[] Compress(ReadOnlySpan<byte> input, CompressionLevel level)
    {
        if (input.IsEmpty) return Array.Empty<byte>();
        using var ms = new MemoryStream();
        // The ZLibStream has to be disposed before ms.ToArray is called, because disposing it
        // writes the final block and the checksum.
        using (var z = new ZLibStream(ms, level))
            z.Write(input);
        return ms.ToArray();
    }

    public static byte[] Decompress(byte[] input, int expectedLength)
    {
        // Null or empty input returns an empty array instead of throwing. Any other input is
        // decompressed to the end of its stream.
        if (input == null || input.Length == 0) return Array.Empty<byte>();
        using var ms = new MemoryStream(input);
        using var z = new ZLibStream(ms, CompressionMode.Decompress);
        using var output = new MemoryStream();
        z.CopyTo(output);
        return output.ToArray();
    }

    public static async Task<byte[]> CompressAsync(ReadOnlyMemory<byte> input, CompressionLevel level)
    {
        if (input.IsEmpty) return Array.Empty<byte>();
        using var ms = new MemoryStream();
        // Follows the same order as Compress: the stream is disposed after the awaited write and
        // before ms is read.
        using (var z = new ZLibStream(ms, level))
            await z.WriteAsync(input);
        return ms.ToArray();
    }

    public static async Task<byte[]> DecompressAsync(byte[] input, int expectedLength)
    {
        if (input == null || input.Length == 0) return Array.Empty<byte>();
        using var ms = new MemoryStream(input);
        using var z = new ZLibStream(ms, CompressionMode.Decompress);
        using var output = new MemoryStream();
        await z.CopyToAsync(output);
        return output.ToArray();
    }
}
