using System;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// Key material for <see cref="KeyBytes"/>: a 32-byte key as the SHA-256 of the text's UTF-8
/// bytes, and random bytes from the system's generator.
/// </summary>
internal static class NativeCrypto
{
    public static void DeriveKey(string text, ref byte[] key)
    {
        SHA256.HashData(Encoding.UTF8.GetBytes(text)).CopyTo(key, 0);
    }

    public static void FillRandomBytes(ref byte[] buffer, int offset, int count)
    {
        RandomNumberGenerator.Fill(buffer.AsSpan(offset, count));
    }
}
