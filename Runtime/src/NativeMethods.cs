using System;
using System.Runtime.InteropServices;

/// <summary>
/// Platform calls of the shared helpers; each part adds the calls its files make.
/// </summary>
internal static partial class NativeMethods
{
    [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
    internal static extern nint GetModuleHandle(string moduleName);

    [DllImport("kernel32.dll", CharSet = CharSet.Ansi, SetLastError = true)]
    internal static extern nint GetProcAddress(nint module, string procName);

    [DllImport("kernel32.dll", SetLastError = true)]
    internal static extern bool IsWow64Process(nint process, out bool isWow64);

    [DllImport("kernel32.dll")]
    internal static extern nint GetCurrentProcess();
}
