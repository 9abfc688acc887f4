/*
 * Encrypts and decrypts byte arrays with Windows DPAPI through ProtectedData, using the given
 * scope and entropy. Null or empty input is rejected with argument exceptions before DPAPI is
 * called.
 */
using System;
using System.Runtime.Versioning;
using System.Security.Cryptography;

[SupportedOSPlatform("windows")]
static class DpapiProtector
{
    public static byte[] Protect(byte[] data, DataProtectionScope scope, byte[] entropy)
    {
        if (data == null)
            throw new ArgumentNullException(ResourceStringLoader.GetString(1742145894));

        if (data.Length == 0)
            throw new ArgumentException(ResourceStringLoader.GetString(1742145875), ResourceStringLoader.GetString(1742145840));

        // output refers to the same array as data; no copy is made.
        var output = data;
        return ProtectedData.Protect(output, entropy, scope);
    }

    public static byte[] Unprotect(byte[] data, DataProtectionScope scope, byte[] entropy)
    {
        ArgumentNullException.ThrowIfNull(data, ResourceStringLoader.GetString(1742145837));

        if (data.Length == 0)
            throw new ArgumentException(ResourceStringLoader.GetString(1742145875), ResourceStringLoader.GetString(1742145816));

        // Decryption only succeeds with the same entropy and a matching scope used when
        // protecting. Otherwise ProtectedData throws CryptographicException.
        return ProtectedData.Unprotect(data, entropy, scope);
    }
}
