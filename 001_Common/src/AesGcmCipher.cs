using System;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using System.Security.Cryptography;

// It uses Galois/Counter Mode
internal sealed class AesGcmCipher : ICipher
{
    private readonly AesGcm _encryptGcm;
    private readonly AesGcm _decryptGcm;
    private readonly object _encryptLock = new();
    private readonly object _decryptLock = new();
    private bool _disposed;

    public AesGcmCipher(byte[] key)
    {
        if (key == null || key.Length != 32)
            throw new ArgumentException("AES-256 requires a 32-byte key.", nameof(key));

        _encryptGcm = new AesGcm((byte[])key.Clone(), 16);
        _decryptGcm = new AesGcm((byte[])key.Clone(), 16);
    }

    public byte[] Encrypt(byte[] data, int offset, int count)
    {
        if (_disposed)
            throw new ObjectDisposedException(nameof(AesGcmCipher));

        lock (_encryptLock)
        {
            // 1. Generate a 12-byte random IV for this specific packet
            byte[] iv = new byte[12];
            RandomNumberGenerator.Fill(iv);

            // 2. Create our return buffer: [12 bytes IV] + [Encrypted Data] + [16 bytes Tag]
            byte[] output = new byte[12 + count + 16];

            // Copy IV to the start of the output buffer
            iv.AsSpan().CopyTo(output.AsSpan(0, 12));

            // 3. Encrypt the data into the output buffer
            _encryptGcm.Encrypt(
                iv,
                data.AsSpan(offset, count),          // Plaintext source
                output.AsSpan(12, count),            // Ciphertext destination
                output.AsSpan(12 + count, 16),       // Tag destination
                associatedData: default              // Optional AAD
            );

            return output;
        }
    }

    public byte[] Decrypt(byte[] data, int offset, int count)
    {
        if (_disposed)
            throw new ObjectDisposedException(nameof(AesGcmCipher));

        // GCM requires at least an IV (12 bytes) + a Tag (16 bytes)
        if (count < 28)
            throw new ArgumentException($"Payload too short to contain valid GCM headers. Expected at least {28} bytes.", nameof(count));

        lock (_decryptLock)
        {
            // 1. Calculate the encrypted data length
            int ciphertextLength = count - 12 - 16;

            // Allocate the output array for the decrypted payload
            byte[] plaintext = new byte[ciphertextLength];

            // 2. Decrypt the payload directly into the output array
            // This will automatically throw a CryptographicException if the Tag doesn't match
            _decryptGcm.Decrypt(
                data.AsSpan(offset, 12),                         // IV (Nonce)
                data.AsSpan(offset + 12, ciphertextLength),      // Ciphertext Payload
                data.AsSpan(offset + 12 + ciphertextLength, 16), // Tag
                plaintext.AsSpan(),                              // Plaintext Destination
                null                                             // Optional Associated Data
            );

            // Return the fully decrypted array
            return plaintext;
        }
    }

    public void Dispose()
    {
        Dispose5(true);
        GC.SuppressFinalize(this);
    }

    protected void Dispose5(bool disposing)
    {
        if (!_disposed)
        {
            _disposed = true;

            if (disposing)
            {
                lock (_encryptLock)
                    _encryptGcm?.Dispose();

                lock (_decryptLock)
                    _decryptGcm?.Dispose();
            }
        }
    }
}
