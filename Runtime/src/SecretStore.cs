/// <summary>
/// The device's offline password, kept in the settings as a PBKDF2 hash with its salt, never as
/// text. An empty password clears it: both values are stored empty.
/// </summary>
internal sealed class SecretStore
{
    private const string SaltKey = "OfflinePasswordSalt";

    private const string HashKey = "OfflinePasswordHash";

    private readonly PasswordHasher hasher = new PasswordHasher();

    public void SetPassword(string password)
    {
        SettingsStore settings = SettingsStore.GetInstance();
        byte[] salt = password.Length == 0 ? System.Array.Empty<byte>() : hasher.CreateSalt();
        settings.SetBytes(SaltKey, salt);
        settings.SetBytes(HashKey, password.Length == 0 ? salt : hasher.HashPassword(password, salt));
        settings.Save();
    }
}
