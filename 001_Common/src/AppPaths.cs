/*
 * Works out, once per process, the Linux directories the application reads and writes, and exposes
 * them as read-only static fields. The static constructor picks one of two layouts depending on
 * whether a particular directory exists. Each layout is built by combining decoded base paths with
 * the company, platform, product and relative application-data names from the branding resources.
 * Both layouts also fill SearchDirectories with five candidate paths. Callers only read the
 * fields; the runtime runs the static constructor before the first access to any of them.
 */
using System.Collections.Generic;
using System.IO;
using System.Runtime.Versioning;
using BrandingResources;

[SupportedOSPlatform("linux")]
internal static class LinuxPaths
{
	public static readonly string LocalDataDirectory;

	public static readonly string ConfigDirectory;

	public static readonly string CacheDirectory;

	public static readonly string PlatformDirectory;

	public static readonly string LogDirectory;

	public static readonly string StateDirectory;

	public static readonly string ProductDirectory;

	public static readonly string RootPath;

	public static readonly string OptionalSubdirectory;

	public static readonly string ExecutableDirectory;

	public static readonly IReadOnlyCollection<string> SearchDirectories;

	/// <summary>
	/// The first layout returns early, so the assignments of the second layout never overwrite its
	/// values. LogDirectory and StateDirectory are assigned only in the second layout and remain
	/// null in the first.
	/// </summary>
	static LinuxPaths()
	{
		ExecutableDirectory = SystemHelpers.GetExecutableDirectory();
		if (Directory.Exists(ResourceStringDecoder.DecodeString(923208373)))
		{
			string basePath = ResourceStringDecoder.DecodeString(923208323);
			string companyPath = Path.Combine(basePath, AppResources.CompanyName);
			// NormalizeSeparators turns every '/' in the resource path into the platform
			// separator, which on Linux leaves it unchanged.
			LocalDataDirectory = Path.Combine(ResourceStringDecoder.DecodeString(923208556), SystemHelpers.NormalizeSeparators(AppResources.RelativeApplicationDataPath));
			ConfigDirectory = Path.Combine(basePath, SystemHelpers.NormalizeSeparators(AppResources.RelativeApplicationDataPath));
			CacheDirectory = Path.Combine(ResourceStringDecoder.DecodeString(923208567), SystemHelpers.NormalizeSeparators(AppResources.RelativeApplicationDataPath));
			PlatformDirectory = Path.Combine(companyPath, AppResources.QPlatformName);
			RootPath = ResourceStringDecoder.DecodeString(923208373);
			OptionalSubdirectory = ResourceStringDecoder.DecodeString(923208513);
			ProductDirectory = ResourceStringDecoder.DecodeString(923208528);
			string companySubdirectory = Path.Combine(companyPath, ResourceStringDecoder.DecodeString(923208501));
			string applicationDataPath = Path.Combine(basePath, AppResources.RelativeApplicationDataPath);
			string baseSubdirectory = Path.Combine(basePath, ResourceStringDecoder.DecodeString(923208449));
			string platformSubdirectory = Path.Combine(PlatformDirectory, ResourceStringDecoder.DecodeString(923208468));
			// The array order is kept as given, so anything searching these entries sees them in
			// this sequence.
			SearchDirectories = new ReadOnlyArray<string>(new string[5] { companySubdirectory, applicationDataPath, ResourceStringDecoder.DecodeString(923208567), baseSubdirectory, platformSubdirectory });
			return;
		}
		string homePath = ResourceStringDecoder.DecodeString(923208675);
		string companyDirectory = Path.Combine(homePath, AppResources.CompanyName);
		string dataPath = Path.Combine(homePath, SystemHelpers.NormalizeSeparators(AppResources.RelativeApplicationDataPath));
		// These three use plain string concatenation rather than Path.Combine, so no separator is
		// inserted between dataPath and the decoded suffix.
		LocalDataDirectory = dataPath + ResourceStringDecoder.DecodeString(923208695);
		ConfigDirectory = dataPath + ResourceStringDecoder.DecodeString(923208652);
		CacheDirectory = dataPath + ResourceStringDecoder.DecodeString(923208640);
		PlatformDirectory = Path.Combine(companyDirectory, AppResources.QPlatformName);
		LogDirectory = Path.Combine(PlatformDirectory, ResourceStringDecoder.DecodeString(923208661));
		StateDirectory = Path.Combine(PlatformDirectory, ResourceStringDecoder.DecodeString(923208614));
		string platformItem = Path.Combine(PlatformDirectory, ResourceStringDecoder.DecodeString(923208468));
		RootPath = ResourceStringDecoder.DecodeString(923208631);
		// The second layout has no optional subdirectory, so the field holds an empty string
		// rather than null.
		OptionalSubdirectory = string.Empty;
		ProductDirectory = Path.Combine(ResourceStringDecoder.DecodeString(923208591), AppResources.ProductName, ResourceStringDecoder.DecodeString(923208580));
		SearchDirectories = new ReadOnlyArray<string>(new string[5] { LocalDataDirectory, ConfigDirectory, LogDirectory, StateDirectory, platformItem });
	}
}
