/*
 * Runs the program's startup. It reads a log level from the settings store, builds the global
 * Serilog logger over a log folder, and logs the assembly version between two banner lines. On
 * Linux it stops unless an environment variable is set. It then creates a platform host and calls
 * Start, Stop and Dispose in that order. Any exception along the way is logged as fatal instead of
 * escaping Main.
 */
using Serilog;
using System;
using System.IO;
using System.Reflection;
using System.Runtime.Versioning;

internal sealed class Bootstrapper
{
    private static ClientBase s_host;

    /// <summary>
    /// Computed once, when the class is first used: on Linux the folder sits under
    /// LinuxPaths.CacheDirectory, and on other systems under the settings store's log folder.
    /// </summary>
    private static readonly string LogFolder = Path.Combine(
        OperatingSystem.IsLinux() ? LinuxPaths.CacheDirectory : SettingsStore.GetInstance().GetLogFolder(),
        ResourceStringDecoder.DecodeString(923219239));

    [SupportedOSPlatform("linux")]
    private static bool HasRequiredEnvironment()
    {
        // A null, empty or whitespace-only value counts as missing, so the method returns false
        // and Main exits before creating the host.
        if (string.IsNullOrWhiteSpace(Environment.GetEnvironmentVariable(ResourceStringDecoder.DecodeString(923219207))))
        {
            Log.Logger.Error(ResourceStringDecoder.DecodeString(923219225));
            return false;
        }

        Log.Logger.Information(ResourceStringDecoder.DecodeString(923219400) + Environment.GetEnvironmentVariable(ResourceStringDecoder.DecodeString(923219207)));
        return true;
    }

    private static void Main(string[] args)
    {
        try
        {
            string level = SettingsStore.GetInstance().GetString(ResourceStringDecoder.DecodeString(923211347), ResourceStringDecoder.DecodeString(923211300));
            // The shared level switch is set before the logger is created by LogSetup.Configure.
            LogSetup.GetLevelSwitch().MinimumLevel = LogSetup.ParseLevel(level);
            Log.Logger = LogSetup.Configure(LogFolder).CreateLogger();

            Version version = Assembly.GetExecutingAssembly().GetName().Version;
            Log.Logger.Information(ResourceStringDecoder.DecodeString(923219411));
            Log.Logger.Information(
                $"{ResourceStringDecoder.DecodeString(923219330)}{version.Major}{ResourceStringDecoder.DecodeString(923210859)}{version.Minor}{ResourceStringDecoder.DecodeString(923210859)}{version.Build}{ResourceStringDecoder.DecodeString(923210859)}{version.Revision}{ResourceStringDecoder.DecodeString(923219564)}");
            Log.Logger.Information(ResourceStringDecoder.DecodeString(923219411));

            // The IsLinux test runs first, so non-Linux systems skip the check; it also satisfies
            // the platform attribute on HasRequiredEnvironment.
            if (OperatingSystem.IsLinux() && !HasRequiredEnvironment())
            {
                return;
            }

            s_host = PlatformFactory.CreatePlatform();
            s_host.Start();
            // Stop runs as soon as Start returns. If Start or Stop throws, Dispose is skipped and
            // the catch below only logs the exception.
            s_host.Stop();
            s_host.Dispose();
        }
        catch (Exception ex)
        {
            // The exception is swallowed here, so Main returns normally after a fatal failure.
            Log.Logger.Fatal(ex, ResourceStringDecoder.DecodeString(923219581));
        }
    }
}
