/*
 * Resolves, once per process, the Windows file system locations the application uses. The static
 * constructor reads two registry values, a trust store path and a data root, and builds the data,
 * profile, settings and backup paths from the data root plus branding names and resource strings,
 * with a temporary folder under the system temp path. Every field is read-only and is set before
 * any member of the class can be used.
 */
using System;
using System.IO;
using System.Runtime.Versioning;
using Microsoft.Win32;

[SupportedOSPlatform("windows")]
internal static partial class AppPaths
{
  public static readonly string MachineId;
  public static readonly string TrustStorePath;
  public static readonly string AppDataPath;
  public static readonly string SettingsFilePath;
  public static readonly string ProfileFilePath;
  public static readonly string BackupFilePath;
  public static readonly string ProfileBackupPath;
  public static readonly string CompanyDataPath;
  public static readonly string TempDataPath;
  public static readonly string CommonDocumentsPath;
  public static readonly string SharedFolderName;
  private static readonly string trustStoreValueName;
  private static readonly string dataRootValueName;

  /// <summary>
  /// Runs once, on first use of the class; if it throws, the runtime wraps the error in a
  /// TypeInitializationException and the class stays unusable for the rest of the process.
  /// </summary>
  static AppPaths()
  {
    AppPaths.CommonDocumentsPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments);
    AppPaths.SharedFolderName = ResourceStrings.GetString(-64304509);
    AppPaths.trustStoreValueName = ResourceStrings.GetString(-64304503);
    AppPaths.dataRootValueName = ResourceStrings.GetString(-64304490);
    AppPaths.MachineId = SystemHelpers.GetBaseDirectory();
    AppPaths.TrustStorePath = (string) Registry.GetValue(BrandingResources.AppResources.TrustStoreRegistryKey, AppPaths.trustStoreValueName, (object) null);
    // A missing or empty trust store value stops initialization; the message names both the
    // registry key and the value so the entry can be found.
    if (string.IsNullOrEmpty(AppPaths.TrustStorePath))
      throw new InvalidOperationException(ResourceStrings.GetString(-64304473) + BrandingResources.AppResources.TrustStoreRegistryKey + ResourceStrings.GetString(-64304575) + AppPaths.trustStoreValueName + ResourceStrings.GetString(-64304545));
    string path2 = (string) Registry.GetValue(BrandingResources.AppResources.RuntimeRegistryKey, AppPaths.dataRootValueName, (object) null);
    if (string.IsNullOrEmpty(path2))
      throw new InvalidOperationException(ResourceStrings.GetString(-64304473) + BrandingResources.AppResources.RuntimeRegistryKey + ResourceStrings.GetString(-64304575) + AppPaths.dataRootValueName + ResourceStrings.GetString(-64304545));
    // Settings and backup files sit directly in the application data folder, while the profile
    // files sit in the company data folder; both folders come from the same data root.
    AppPaths.AppDataPath = Path.Combine(path2, BrandingResources.AppResources.RelativeApplicationDataPath);
    AppPaths.CompanyDataPath = Path.Combine(path2, BrandingResources.AppResources.CompanyName, BrandingResources.AppResources.QPlatformName);
    AppPaths.TempDataPath = Path.Combine(Path.GetTempPath(), BrandingResources.AppResources.ProductName, ResourceStrings.GetString(-64304620));
    AppPaths.SettingsFilePath = Path.Combine(AppPaths.AppDataPath, ResourceStrings.GetString(-64298934));
    AppPaths.BackupFilePath = Path.Combine(AppPaths.AppDataPath, ResourceStrings.GetString(-64298923));
    AppPaths.ProfileFilePath = Path.Combine(AppPaths.CompanyDataPath, ResourceStrings.GetString(-64304594));
    AppPaths.ProfileBackupPath = Path.Combine(AppPaths.CompanyDataPath, ResourceStrings.GetString(-64304577));
    // Called last, after every path above has been assigned.
    AppPaths.LoadServiceFolders();
  }
}
