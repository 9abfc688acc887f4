/*
 * Thin wrappers over System.Security.Cryptography that fill a new buffer with random bytes, derive
 * a key with PBKDF2, and hash raw bytes or UTF-16 text with SHA-1.
 */
using System.Security.Cryptography;

internal static class CryptoHelpers
{
    internal static byte[] GenerateRandomBytes(int saltBytes)
    {
        byte[] result;
        // The caller's saltBytes sets the length, so zero gives an empty array and a negative
        // value makes the allocation throw.
        byte[] salt = new byte[saltBytes];
        using (System.Security.Cryptography.RandomNumberGenerator rng = System.Security.Cryptography.RandomNumberGenerator.Create())
        {
            rng.GetBytes(salt);
            result = salt;
        }
        return result;
    }

    internal static byte[] DeriveKeyPbkdf2(string password, byte[] salt, int iterations, System.Security.Cryptography.HashAlgorithmName hashAlgorithmName, int hashSize)
    {
        return Rfc2898DeriveBytes.Pbkdf2(password: password, salt: salt, iterations: iterations, hashAlgorithm: hashAlgorithmName, outputLength: hashSize);
    }

    internal static byte[] ComputeSha1(byte[] dataBytes)
    {
        return SHA1.HashData(dataBytes);
    }

    internal static byte[] ComputeSha1OfText(string password)
    {
        // Null text is hashed as the empty string, and Encoding.Unicode encodes each character as
        // two little-endian bytes, so the hash differs from a UTF-8 hash of the same text.
        password ??= string.Empty;
        byte[] hashBytes = ComputeSha1(dataBytes: System.Text.Encoding.Unicode.GetBytes(password));
        return hashBytes;
    }
}
