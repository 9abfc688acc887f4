/*
 * Captures the executing assembly's version once, at type initialization, and exposes it as a
 * number and as text.
 */
using System;
using System.Reflection;
using ZENSATIA.Common;

internal static class AppVersionInfo
{
	/// <summary>
	/// This must stay above the two fields below, because static initializers run in declaration
	/// order.
	/// </summary>
	private static readonly ZENSATIAVersion version = CreateVersion();

	public static readonly long versionNumber = version.ToNumber();

	public static readonly string versionText = version.ToString();

	private static ZENSATIAVersion CreateVersion()
	{
		Version assemblyVersion = Assembly.GetExecutingAssembly().GetName().Version;
		return new ZENSATIAVersion(assemblyVersion.Major, assemblyVersion.Minor, assemblyVersion.Build, assemblyVersion.Revision);
	}
}
