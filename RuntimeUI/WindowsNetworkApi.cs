using System;
using System.IO;

/// <summary>
/// Windows facts the command relay needs: the console of a windowed program and the computer's
/// name.
/// </summary>
internal static class WindowsNetworkApi
{
    private const int ParentProcess = -1;

    /// <summary>
    /// True when the process has no standard output, as a windowed program started from a console
    /// on Windows has; it then attaches to its parent's console, so that what it prints is seen.
    /// </summary>
    public static bool IsInvalidHandle()
    {
        bool invalid = Console.OpenStandardOutput() == Stream.Null;
        if (invalid)
        {
            NativeMethods.AttachConsole(ParentProcess);
        }
        return invalid;
    }

    public static string GetComputerName()
    {
        return Environment.MachineName;
    }
}
