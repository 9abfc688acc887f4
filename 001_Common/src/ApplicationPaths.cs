/*
 * Builds, once per process in the static constructor, the folder and file paths the program uses.
 * Two registry values are read first, a trust-store value and a runtime root. If either is null or
 * empty the constructor throws InvalidOperationException, so every access to the class then fails
 * with TypeInitializationException. Application-data, configuration, log and company paths are
 * combined under the runtime root, the temporary path under the system temp folder, and the data
 * folder is the executable's directory.
 */
using BrandingResources;
using System;
using System.IO;
using Microsoft.Win32;
using System.Runtime.Versioning;

/// <summary>
/// Windows-only because the constructor reads Microsoft.Win32.Registry.
/// </summary>
[SupportedOSPlatform("windows")]
internal static class ApplicationPaths
{
    public static readonly string DataFolder;

    public static readonly string TrustStoreValue;

    public static readonly string AppDataPath;

    public static readonly string ConfigPath;

    public static readonly string CompanyConfigPath;

    public static readonly string LogPath;

    public static readonly string CompanyCachePath;

    public static readonly string CompanyDataPath;

    public static readonly string TempDataPath;

    public static readonly string CommonDocumentsPath;

    public static readonly string SettingsName;

    private static readonly string KeyTrustStorePath;

    private static readonly string KeyProductRootPath;

    static ApplicationPaths()
    {
        CommonDocumentsPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments);
        SettingsName = ResourceStringDecoder.DecodeString(923218609);
        // The value names must be assigned before the registry reads and the error messages below
        // use them.
        KeyTrustStorePath = ResourceStringDecoder.DecodeString(923218567);
        KeyProductRootPath = ResourceStringDecoder.DecodeString(923218588);
        DataFolder = SystemHelpers.GetExecutableDirectory();
        // Registry.GetValue yields null when the key or value is absent; a non-string value makes
        // the cast throw InvalidCastException.
        TrustStoreValue = (string)Registry.GetValue(AppResources.TrustStoreRegistryKey, KeyTrustStorePath, null);
        if (string.IsNullOrEmpty(TrustStoreValue))
        {
            throw new InvalidOperationException($"{ResourceStringDecoder.DecodeString(923218797)}{AppResources.TrustStoreRegistryKey}{ResourceStringDecoder.DecodeString(923218767)}{KeyTrustStorePath}{ResourceStringDecoder.DecodeString(923218773)}");
        }
        string runtimeRoot = (string)Registry.GetValue(AppResources.RuntimeRegistryKey, KeyProductRootPath, null);
        if (string.IsNullOrEmpty(runtimeRoot))
        {
            throw new InvalidOperationException($"{ResourceStringDecoder.DecodeString(923218797)}{AppResources.RuntimeRegistryKey}{ResourceStringDecoder.DecodeString(923218767)}{KeyProductRootPath}{ResourceStringDecoder.DecodeString(923218773)}");
        }
        AppDataPath = Path.Combine(runtimeRoot, AppResources.RelativeApplicationDataPath);
        CompanyDataPath = Path.Combine(runtimeRoot, AppResources.CompanyName, AppResources.QPlatformName);
        TempDataPath = Path.Combine(Path.GetTempPath(), AppResources.ProductName, ResourceStringDecoder.DecodeString(923218714));
        // ConfigPath and LogPath nest under AppDataPath, and the company paths under
        // CompanyDataPath, so these lines depend on the assignments above them.
        ConfigPath = Path.Combine(AppDataPath, ResourceStringDecoder.DecodeString(923210866));
        LogPath = Path.Combine(AppDataPath, ResourceStringDecoder.DecodeString(923210821));
        CompanyConfigPath = Path.Combine(CompanyDataPath, ResourceStringDecoder.DecodeString(923208661));
        CompanyCachePath = Path.Combine(CompanyDataPath, ResourceStringDecoder.DecodeString(923208614));
    }
}
