using System.IO;
using BrandingResources;

/// <summary>
/// Files the runtime keeps for the user. The runtime writes the highest client and server versions
/// it has met to the max-version file in the temporary folder (read by <see cref="SettingsReader"/>).
/// </summary>
internal static class UserPaths
{
    public static string RcTempMaxVersionFile => Path.Combine(Path.GetTempPath(), AppResources.RuntimeAppName + ".maxversion");
}
