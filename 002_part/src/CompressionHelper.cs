/*
 * Compresses and decompresses byte data in the zlib format through ZLibStream, with matching
 * synchronous and asynchronous versions. Compression writes the input into a ZLibStream over a
 * MemoryStream and returns the collected bytes. Decompression copies the whole inflated stream
 * into a new array. Empty input gives an empty array in both directions, so an empty payload
 * survives a round trip.
 */
using System;
using System.IO.Compression;
using System.Threading.Tasks;

/// <summary>
/// Provides zlib compression and decompression utilities.
/// </summary>
internal static class CompressionHelper
{
    /// <summary>
    /// Compresses data using zlib.
    /// </summary>
    public static byte[] Compress(System.ReadOnlySpan<byte> input, System.IO.Compression.CompressionLevel level)
    {
        // Empty input returns no bytes rather than a header-only zlib stream, which Decompress
        // maps back to empty.
        if (input.IsEmpty)
        {
            return System.Array.Empty<byte>();
        }

        using var outputStream = new System.IO.MemoryStream();
        // The inner block must end before ToArray, because disposing the zlib stream writes the
        // final deflate block and checksum trailer.
        using (var zlibStream = new System.IO.Compression.ZLibStream(outputStream, level))
        {
            zlibStream.Write(input);
        }

        // ToArray still works after disposal, which also closed the MemoryStream.
        return outputStream.ToArray();
    }

    /// <summary>
    /// Decompresses zlib data.
    /// </summary>
    public static byte[] Decompress(byte[] dataBytes, int dataCount)
    {
        // Null or zero-length input yields an empty result; malformed data instead throws from the
        // zlib stream.
        if (dataBytes == null || dataBytes.Length == 0)
        {
            return System.Array.Empty<byte>();
        }

        var inputStream = new System.IO.MemoryStream(dataBytes);
        try
        {
            using var zlibStream = new System.IO.Compression.ZLibStream(
                inputStream, 
                System.IO.Compression.CompressionMode.Decompress);
            
            using var outputStream = new System.IO.MemoryStream();
            // CopyTo reads to the end of the compressed stream, so the output size need not be
            // known beforehand.
            zlibStream.CopyTo(outputStream);
            return outputStream.ToArray();
        }
        finally
        {
            inputStream.Dispose();
        }
    }

    /// <summary>
    /// Compresses data using zlib asynchronously.
    /// </summary>
    public static async Task<byte[]> CompressAsync(
        System.ReadOnlyMemory<byte> input, 
        System.IO.Compression.CompressionLevel level)
    {
        if (input.IsEmpty)
        {
            return System.Array.Empty<byte>();
        }

        using var outputStream = new System.IO.MemoryStream();
        // As in Compress, the stream is closed before ToArray so that the trailer is included.
        using (var zlibStream = new System.IO.Compression.ZLibStream(outputStream, level))
        {
            await zlibStream.WriteAsync(input);
        }

        return outputStream.ToArray();
    }

    /// <summary>
    /// Decompresses zlib data asynchronously.
    /// </summary>
    public static async Task<byte[]> DecompressAsync(byte[] dataBytes, int dataCount)
    {
        if (dataBytes == null || dataBytes.Length == 0)
        {
            return System.Array.Empty<byte>();
        }

        var inputStream = new System.IO.MemoryStream(dataBytes);
        try
        {
            using var zlibStream = new System.IO.Compression.ZLibStream(
                inputStream,
                System.IO.Compression.CompressionMode.Decompress);
            
            using var outputStream = new System.IO.MemoryStream();
            // Inflates the whole array, as in Decompress.
            await zlibStream.CopyToAsync(outputStream);
            return outputStream.ToArray();
        }
        finally
        {
            inputStream.Dispose();
        }
    }
}
