using System;
using System.Security.Cryptography;

internal sealed class AesGcmCipher : ICipher, IDisposable
{
    private const int KeySize = 32;
    private const int NonceSize = 12;
    private const int TagSize = 16;

    // Dedicated AES-GCM instances for encrypt and decrypt directions, each
    // guarded by its own lock, so encryption and decryption can run concurrently.
    private readonly AesGcm _aesEncrypt;
    private readonly AesGcm _aesDecrypt;
    private bool _disposed;
    private readonly object _encryptLock = new();
    private readonly object _decryptLock = new();

    public AesGcmCipher(byte[] secret)
    {
        if (secret == null || secret.Length != KeySize)
            throw new ArgumentException("Secret must be 32 bytes for AES 256-bit.", nameof(secret));

        // Each instance gets its own defensive clone — no shared reference.
        _aesEncrypt = new AesGcm((byte[])secret.Clone(), TagSize);
        _aesDecrypt = new AesGcm((byte[])secret.Clone(), TagSize);
    }

    public byte[] Encrypt(byte[] plainBytes, int offset, int length)
    {
        if (_disposed)
            throw new ObjectDisposedException(nameof(AesGcmCipher));
        lock (_encryptLock)
        {
            byte[] nonce = new byte[NonceSize];
            RandomNumberGenerator.Fill(nonce);
            byte[] cipherBytes = new byte[NonceSize + length + TagSize];
            nonce.AsSpan().CopyTo(cipherBytes.AsSpan(0, NonceSize));
            _aesEncrypt.Encrypt(nonce, plainBytes.AsSpan(offset, length),
                cipherBytes.AsSpan(NonceSize, length),
                cipherBytes.AsSpan(NonceSize + length, TagSize));
            return cipherBytes;
        }
    }

    public byte[] Decrypt(byte[] cipherBytes, int offset, int length)
    {
        if (_disposed)
            throw new ObjectDisposedException(nameof(AesGcmCipher));
        if (length < NonceSize + TagSize ) // nonce + tag
            throw new ArgumentException($"Cipher data too short. Expected ≥ {NonceSize + TagSize} bytes.", nameof(length));
        lock (_decryptLock) // Separate lock — decrypt and encrypt proceed in parallel
        {
            int n = length - NonceSize - TagSize;
            byte[] plain = new byte[n];
            _aesDecrypt.Decrypt(cipherBytes.AsSpan(offset, NonceSize),
                cipherBytes.AsSpan(offset + NonceSize, n),
                cipherBytes.AsSpan(offset + NonceSize + n, TagSize), plain);
            return plain;
        }
    }

    public void Dispose()
    {
        ReleaseResources(true);
        GC.SuppressFinalize(this);
    }

    protected void ReleaseResources(bool disposing)
    {
        if (!_disposed)
        {
            _disposed = true;
            if (disposing)
            {
                lock (_encryptLock)
                    _aesEncrypt.Dispose();
                lock (_decryptLock)
                    _aesDecrypt.Dispose();
            }
        }
    }
}
