/*
 * Encrypts and decrypts byte ranges with AES-256 in CBC mode and PKCS7 padding, using one key and
 * IV fixed at construction. The constructor builds one encryptor and one decryptor that every call
 * reuses. Each transform has its own lock, and disposal takes both locks before releasing them.
 */
using System;
using System.IO;
using System.Security.Cryptography;

internal sealed class AesCbcCipher : ICipher
{
    private readonly Aes AESCBCEngine;
    private readonly ICryptoTransform aescbc_encryptor;
    private readonly ICryptoTransform aescbc_decryptor;
    private readonly object aescbc_encrypt_lock = new();
    private readonly object aescbc_decrypt_lock = new();
    private bool disposed = false;

    public AesCbcCipher(byte[] Key, byte[] IV)
    {
        if (Key == null || Key.Length != 32)
            throw new ArgumentException("AES-256 requires a 32-byte key.", nameof(Key));
        if (IV == null || IV.Length != 16)
            throw new ArgumentException("AES-CBC requires a 16-byte IV.", nameof(IV));

        AESCBCEngine = Aes.Create();

        AESCBCEngine.BlockSize = 128;
        AESCBCEngine.KeySize = 256;
        AESCBCEngine.Mode = CipherMode.CBC;
        AESCBCEngine.Padding = PaddingMode.PKCS7;

        AESCBCEngine.Key = (byte[])Key.Clone();
        AESCBCEngine.IV = (byte[])IV.Clone();

        // Both transforms are created once and shared by all calls, so the locks below keep calls
        // on each transform one at a time.
        aescbc_encryptor = AESCBCEngine.CreateEncryptor(AESCBCEngine.Key, AESCBCEngine.IV);
        aescbc_decryptor = AESCBCEngine.CreateDecryptor(AESCBCEngine.Key, AESCBCEngine.IV);
    }

    public byte[] Encrypt(byte[] data, int offset, int count)
    {
        if (disposed)
            throw new ObjectDisposedException(nameof(AesCbcCipher));

        lock (aescbc_encrypt_lock)
        {
            // PKCS7 always adds 1 to 16 bytes, so this gives the exact ciphertext size for the
            // stream's capacity. For example, count 20 gives 12 padding bytes and 32 in all, and
            // count 32 gives a full extra block and 48.
            int paddingLength = 16 - (count % 16);
            using var msEncrypt = new MemoryStream(count + paddingLength);

            using (var csEncrypt =
                   new CryptoStream(msEncrypt, aescbc_encryptor, CryptoStreamMode.Write))
            {
                csEncrypt.Write(data, offset, count);
                // FlushFinalBlock writes the padded last block; without it the output would lack
                // its final block.
                csEncrypt.FlushFinalBlock();
            }

            return msEncrypt.ToArray();
        }
    }

    public byte[] Decrypt(byte[] data, int offset, int count)
    {
        if (disposed)
            throw new ObjectDisposedException(nameof(AesCbcCipher));

        lock (aescbc_decrypt_lock)
        {
            // Plaintext is never longer than the ciphertext, so count is an upper bound for the
            // capacity. Bad padding makes FlushFinalBlock throw CryptographicException.
            using var msDecrypt = new MemoryStream(count);

            using (var csDecrypt =
                   new CryptoStream(msDecrypt, aescbc_decryptor, CryptoStreamMode.Write))
            {
                csDecrypt.Write(data, offset, count);
                csDecrypt.FlushFinalBlock();
            }

            return msDecrypt.ToArray();
        }
    }

    public void Dispose()
    {
        Dispose4(true);
        GC.SuppressFinalize(this);
    }

    protected void Dispose4(bool disposing)
    {
        if (!disposed)
        {
            disposed = true;

            if (disposing)
            {
                // Taking both locks waits for any running Encrypt or Decrypt to finish before the
                // transforms are released.
                lock (aescbc_encrypt_lock)
                lock (aescbc_decrypt_lock)
                {
                    aescbc_encryptor?.Dispose();
                    aescbc_decryptor?.Dispose();
                    AESCBCEngine?.Dispose();
                }
            }
        }
    }
}
