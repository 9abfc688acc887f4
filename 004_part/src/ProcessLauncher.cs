/*
 * Starts and kills an external program whose path is read from SettingsStore. Both public methods
 * swallow every exception, so callers get no signal of failure.
 */
using System.Diagnostics;
using System.IO;

internal sealed class ProcessLauncher
{
    private static string defaultTargetPath;

    public static string ResolveTargetPath()
    {
        // The second resource string is the same value that LaunchTarget compares against to
        // detect that no path has been stored.
        return SettingsStore.GetInstance().GetString(ResourceStrings.GetString(-64303910), ResourceStrings.GetString(-64303928));
    }

    public static void LaunchTarget()
    {
        string targetPath = null;
        try
        {
            targetPath = ResolveTargetPath();
            // When the stored value equals that string, defaultTargetPath is launched instead.
            // KillTargetProcesses does not make this substitution.
            if (targetPath == ResourceStrings.GetString(-64303928))
            {
                targetPath = defaultTargetPath;
            }
            StartProcess(targetPath);
        }
        catch
        {
        }
    }

    /// <summary>
    /// Kills each running process named after the resolved path's file name without extension; for
    /// example, C:\apps\tool.exe matches processes named tool. The first exception ends the loop,
    /// leaving any later processes running.
    /// </summary>
    public static void KillTargetProcesses()
    {
        Process[] processes = null;
        int index = 0;
        try
        {
            processes = Process.GetProcessesByName(Path.GetFileNameWithoutExtension(ResolveTargetPath()));
            index = 0;
            while (index < processes.Length)
            {
                processes[index].Kill();
                index = index + 1;
            }
        }
        catch
        {
        }
    }

    private static void StartProcess(string path)
    {
        Process process = new Process();
        ProcessStartInfo startInfo = process.StartInfo;
        string fileName = path;
        startInfo.FileName = fileName;
        // With shell execution, the path is handed to the shell rather than run directly as an
        // executable.
        process.StartInfo.UseShellExecute = true;
        process.StartInfo.CreateNoWindow = true;
        process.Start();
    }
}
