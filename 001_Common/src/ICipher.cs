/*
 * Defines the encrypt and decrypt contract over a byte range, plus a helper that fills a random
 * 32-byte key and 16-byte IV.
 */
using System;
using System.Security.Cryptography;

internal interface ICipher : IDisposable
{
    byte[] Encrypt(byte[] data, int offset, int count);
    byte[] Decrypt(byte[] data, int offset, int count);

    public static void GenerateKey(out byte[] key, out byte[] IV)
    {
        key = new byte[32];
        IV = new byte[16];
            
        RandomNumberGenerator.Fill(key);
        RandomNumberGenerator.Fill(IV);
    }
}
