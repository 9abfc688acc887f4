/*
 * Sets the log level from stored settings, creates the Serilog logger, runs the command line
 * against the platform client and returns its exit code.
 */
using System;
using System.IO;
using Serilog;

internal sealed class Program
{
    /// <summary>
    /// On Linux the log goes to a fixed directory; elsewhere the folder comes from the settings
    /// store.
    /// </summary>
    private static readonly string s_logFilePath = Path.Combine(OperatingSystem.IsLinux() ? LinuxPaths.LogDirectory : SettingsStore.GetInstance().GetLogFolder(), ResourceStringLoader.GetString(1742148867));

    private static int Main(string[] args)
    {
        try {
            var configuration = SettingsStore.GetInstance().GetString(ResourceStringLoader.GetString(1742153669), ResourceStringLoader.GetString(1742153650));
            // The level switch is set before the logger is built, so the first entries already use
            // that level.
            LogSetup.GetLevelSwitch().MinimumLevel = LogSetup.ParseLevel(configuration);

            var loggerConfiguration = LogSetup.Configure(s_logFilePath);
            Log.Logger = loggerConfiguration.CreateLogger();

            Log.Logger.Information(ResourceStringLoader.GetString(1742148846) + AppVersionInfo.versionText + ResourceStringLoader.GetString(1742148819) + string.Join(ResourceStringLoader.GetString(1742154207), args));

            int r;
            using (var client = PlatformFactory.CreatePlatform()) {
                r = new CommandRunner(client).Run(args);
            }

            Log.Logger.Information($"{ResourceStringLoader.GetString(1742148799)}{r}");

            return r;
        } catch (Exception ex) {
            Log.Logger.Error(ex, ResourceStringLoader.GetString(1742148753));
        }

        // After any exception is logged, Main returns 0.
        return 0;
    }
}
