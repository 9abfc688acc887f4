/*
 * Builds the Windows-only application's folder paths from registry values and fixed resources.
 * Static readonly fields are set when the type initializes. LoadServiceFolders reads two registry
 * values and derives the remaining folders from them, throwing InvalidOperationException if either
 * value is null or empty.
 */
using System;
using System.IO;
using System.Runtime.Versioning;
using Microsoft.Win32;

[SupportedOSPlatform("windows")]
internal static partial class AppPaths
{
    public static readonly string CommonDocumentsFolder = Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments);
    public static readonly string CommonDataValueName = StringTable.Lookup(998813679);
    private static readonly string TrustStoreRegistryValueName = StringTable.Lookup(998813669);
    private static readonly string RuntimeRegistryValueName = StringTable.Lookup(998813650);
    public static readonly string BaseDirectory = SystemHelpers.GetBaseDirectory();
    /// <summary>
    /// These mutable fields hold null until assigned, for example by LoadServiceFolders, so read
    /// them only after it has run.
    /// </summary>
    public static string TrustStoreValue;
    public static string ApplicationDataDirectory;
    public static string UserDataFolder;
    public static string CompanyConfigFolder;
    public static string LogFolder;
    public static string CompanyCacheFolder;
    public static string CompanyInstallFolder;
    public static string TempProductFolder;

    /// <summary>
    /// Reads the trust store value first, so a missing one fails before the runtime path is read;
    /// when either check throws, none of the folder fields are set.
    /// </summary>
    static void LoadServiceFolders()
    {
        TrustStoreValue = (string?)Registry.GetValue(BrandingResources.AppResources.TrustStoreRegistryKey, TrustStoreRegistryValueName, null);
        // Null covers both an absent key and an absent value, because GetValue then returns the
        // null default passed in.
        if (string.IsNullOrEmpty(TrustStoreValue))
            throw new InvalidOperationException($"{StringTable.Lookup(998813635)}{BrandingResources.AppResources.TrustStoreRegistryKey}{StringTable.Lookup(998813229)}{TrustStoreRegistryValueName}{StringTable.Lookup(998813195)}");

        var defaultRuntimeFile = (string?)Registry.GetValue(BrandingResources.AppResources.RuntimeRegistryKey, RuntimeRegistryValueName, null);
        if (string.IsNullOrEmpty(defaultRuntimeFile))
            throw new InvalidOperationException($"{StringTable.Lookup(998813635)}{BrandingResources.AppResources.RuntimeRegistryKey}{StringTable.Lookup(998813229)}{RuntimeRegistryValueName}{StringTable.Lookup(998813195)}");

        ApplicationDataDirectory = Path.Combine(defaultRuntimeFile, BrandingResources.AppResources.RelativeApplicationDataPath);
        CompanyInstallFolder = Path.Combine(defaultRuntimeFile, BrandingResources.AppResources.CompanyName, BrandingResources.AppResources.QPlatformName);
        // Built from the temp path rather than the registry value.
        TempProductFolder = Path.Combine(Path.GetTempPath(), BrandingResources.AppResources.ProductName, StringTable.Lookup(998813264));
        // Relies on ApplicationDataDirectory being set above; if these lines run first,
        // Path.Combine receives null and throws.
        UserDataFolder = Path.Combine(ApplicationDataDirectory, StringTable.Lookup(998813370));
        LogFolder = Path.Combine(ApplicationDataDirectory, StringTable.Lookup(998813365));
        CompanyConfigFolder = Path.Combine(CompanyInstallFolder, StringTable.Lookup(998813346));
        CompanyCacheFolder = Path.Combine(CompanyInstallFolder, StringTable.Lookup(998813331));
    }
}
