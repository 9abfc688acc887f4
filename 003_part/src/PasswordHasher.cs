/// <summary>
/// Hashes passwords with PBKDF2-HMAC-SHA512 at 210,000 iterations into 64 bytes, and CreateSalt
/// makes a random 16-byte salt that must be stored and passed back to HashPassword to get the same
/// hash again.
/// </summary>
internal sealed class PasswordHasher
{
    internal static readonly int HashLength = 64;
    internal static readonly int SaltLength = 16;
    private static readonly int Pbkdf2Iterations = 210000;
    private static readonly System.Security.Cryptography.HashAlgorithmName HashAlgorithmName = System.Security.Cryptography.HashAlgorithmName.SHA512;

    internal byte[] CreateSalt()
    {
        return CryptoHelpers.GenerateRandomBytes(SaltLength);
    }

    internal byte[] HashPassword(string password, byte[] passwordSalt)
    {
        return CryptoHelpers.DeriveKeyPbkdf2(password, passwordSalt, Pbkdf2Iterations, HashAlgorithmName, HashLength);
    }
}
