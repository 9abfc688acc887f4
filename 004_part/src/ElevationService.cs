using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using BrandingResources;
using Serilog;

internal sealed class ElevationService
{
    static readonly object elevationLock = new object();

    static ElevationService instance;

    private readonly string fileAppName = Properties.Resources.FileAppName;

    public ElevationService() { }

    public static ElevationService GetInstance()
    {
        // Singleton with locking as we could create multiple instances running at the same time
        if (instance == null)
        {
            lock (elevationLock)
            {
                // The second check under the lock stops two threads that both saw null from
                // creating separate instances.
                if (instance == null)
                {
                    instance = new ElevationService();
                }
            }
        }
        return instance;
    }

    /// <summary>
    /// Install the service as admin
    /// </summary>
    /// <returns>Success, a FailureResult with the process exit code, or CancelledResult if the user declined elevation</returns>
    public ElevationResult RunElevated()
    {
        int exitCode = 0;
        Log.Logger.Information("Connector.InstallAdmin");

        // The service is installed only when the registry flag is absent. When the flag is present
        // the step is skipped and still reported as success.
        if (!UsbNativeApi.HasRegistryFlag())
        {
            try
            {
                // A timeout of -1 makes WaitForExit wait indefinitely, so the installer is never
                // cut off part way through.
                exitCode = LaunchService("install-service", $@"""{AppResources.CompanyName} {AppResources.ProductName}""", -1);
                if (exitCode != 0)
                {
                    Log.Logger.Error("Elevation.InstallAdmin aborted");
                    return new FailureResult(exitCode);
                }
            }
            catch (System.ComponentModel.Win32Exception e) when (e.NativeErrorCode == 1223)
            {
                // Win32 error 1223 is raised when the user declines the elevation prompt, so it is
                // reported as a cancellation rather than a failure.
                return new CancelledResult();
            }
            catch (Exception)
            {
                // Any other exception, including FileNotFoundException from LaunchService, yields
                // a FailureResult with no exit code.
                return new FailureResult(null);
            }
            Log.Logger.Information("Elevation.InstallAdmin - should already be elevated");
        }
        else
        {
            Log.Logger.Information("Elevation.InstallAdmin - skipped");
        }
        Log.Logger.Information("Elevation.InstallAdmin - install");
        return new SuccessResult();
    }

    /// <summary>
    /// Uninstall the service as admin
    /// </summary>
    /// <returns>Success, a FailureResult with the process exit code, or CancelledResult if the user declined elevation</returns>
    public ElevationResult RunNonElevated()
    {
        int exitCode = 0;
        Log.Logger.Information("Elevation.UninstallAdmin");

        // This is the reverse of RunElevated: the service is uninstalled only when the registry
        // flag is present, and a missing flag counts as success.
        if (UsbNativeApi.HasRegistryFlag())
        {
            try
            {
                exitCode = LaunchService("uninstall-service", $@"""{AppResources.CompanyName} {AppResources.ProductName}""", -1);
                if (exitCode != 0)
                {
                    Log.Logger.Error("Elevation.UninstallAdmin aborted.");
                    return new FailureResult(exitCode);
                }
            }
            catch (System.ComponentModel.Win32Exception e) when (e.NativeErrorCode == 1223)
            {
                return new CancelledResult();
            }
            catch (Exception)
            {
                return new FailureResult(null);
            }
            Log.Logger.Information("Elevation.UninstallAdmin - should already be elevated");
        }
        else
        {
            Log.Logger.Information("Elevation.UninstallAdmin - skipped");
        }
        Log.Logger.Information("Elevation.UninstallAdmin - uninstall");
        return new SuccessResult();
    }

    /// <summary>
    /// Register a URI scheme under elevated
    /// </summary>
    /// <param name="scheme">URI scheme</param>
    /// <param name="command">Command that handles the scheme</param>
    /// <returns>True if successful</returns>
    public bool RegisterUriScheme(string scheme, string command)
    {
        // All the values are wrapped in one pair of quotes, so the helper receives them as a
        // single argument.
        if (LaunchService("register-uri-scheme", $@"""{scheme} {command}""") != 0)
        {
            Log.Logger.Error($"Elevation.RegisterUriScheme: scheme {scheme}, command {command} - failed");
            return false;
        }
        Log.Logger.Information($"Elevation.Register: {scheme}, command {command}");
        return true;
    }

    /// <summary>
    /// Register a file type under elevated
    /// </summary>
    /// <param name="extension">File extension</param>
    /// <param name="progId">Program id</param>
    /// <param name="description">File type description</param>
    /// <param name="command">Command that opens the file type</param>
    /// <returns>True if successful</returns>
    public bool RegisterFileType(string extension, string progId, string description, string command)
    {
        // Extension, progId, description and command are joined by spaces inside one quoted
        // argument. A value that contains a space cannot be told apart from the next one.
        if (LaunchService("register-file-type", $@"""{extension} {progId} {description} {command}""") != 0)
        {
            Log.Logger.Error($"Elevation.RegisterFileType - failed: {extension}");
            return false;
        }
        Log.Logger.Information($"Elevation.Register: {extension} file type");
        return true;
    }

    /// <summary>
    /// Unregister a URI scheme under elevated
    /// </summary>
    /// <param name="scheme">URI scheme</param>
    /// <returns>True if successful</returns>
    public bool UnregisterUriScheme(string scheme)
    {
        if (LaunchService("unregister-uri-scheme", $@"""{scheme}""") != 0)
        {
            Log.Logger.Error($"Elevation.UnregisterUriScheme - failed: {scheme}");
            return false;
        }
        Log.Logger.Information($"Elevation.UnregisterUriScheme: {scheme}");
        return true;
    }

    // Launch the service executable with the specified arguments, waiting a finite time
    int LaunchService(string serviceArgs, string description)
    {
        // 30000 ms, so registration steps wait at most 30 seconds for the helper.
        return LaunchService(serviceArgs, description, 30000);
    }

    // Launch the service executable with the specified arguments
    int LaunchService(string serviceArgs, string description, int timeout)
    {
        // The helper is expected in a folder named by the machine id, under the file name taken
        // from the resources.
        string servicePath = Path.Combine(SettingsStore.GetInstance().GetMachineId(), fileAppName);
        // Check that file exists
        if (!File.Exists(servicePath))
        {
            string message = $"Elevation.LaunchService: {fileAppName} not found";
            Log.Logger.Information(message);
            // The exception reaches the caller. The install and uninstall methods turn it into a
            // FailureResult; the register methods do not catch it.
            throw new FileNotFoundException(message);
        }
        int exitCode;
        try
        {
            Process process = new Process();
            process.StartInfo.FileName = servicePath;
            // The "runas" verb requests the elevation prompt. The shell honours verbs only when
            // UseShellExecute is true.
            process.StartInfo.Verb = "runas";
            process.StartInfo.CreateNoWindow = true;
            // description is inserted into the Service registry description
            process.StartInfo.Arguments = $"{serviceArgs} {description}";
            process.StartInfo.UseShellExecute = true; //By default, the UseShellExecute property is set to true, which causes the process to be launched using the shell. As required by the Process object, Verb and CreateNoWindow must be set when UseShellExecute is true.
            process.Start();
            process.WaitForExit(timeout);
            Log.Logger.Information($"{fileAppName}, ExitCode {process.ExitCode.ToString()}");
            exitCode = (int)process.ExitCode;
        }
        catch
        {
            Log.Logger.Error($"Elevation.LaunchService: {fileAppName} failed to launch");
            // The exception is rethrown unchanged so callers can still detect the cancellation
            // code 1223.
            throw;
        }
        return exitCode;
    }

    public abstract record ElevationResult;

    public sealed record SuccessResult : ElevationResult;

    /// <summary>
    /// ErrorCode is null when the helper produced no exit code, for example when it could not be
    /// launched.
    /// </summary>
    public sealed record FailureResult(int? ErrorCode) : ElevationResult;

    public sealed record CancelledResult : ElevationResult;
}
