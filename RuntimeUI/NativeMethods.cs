using System;
using System.Runtime.InteropServices;

/// <summary>
/// Platform calls of the runtime UI: the tray icon's popup menu, the window messages to the
/// resident runtime and the console of the command relay.
/// </summary>
internal static partial class NativeMethods
{
    internal enum MenuHandle : uint
    {
        String = 0x0000,
        Separator = 0x0800
    }

    /// <summary>
    /// A screen point (POINT).
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct MenuItemInfo
    {
        public int X;
        public int Y;
    }

    [DllImport("user32.dll", SetLastError = true)]
    internal static extern IntPtr CreatePopupMenu();

    [DllImport("user32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
    internal static extern bool AppendMenuW(IntPtr menu, MenuHandle flags, uint id, string text);

    [DllImport("user32.dll", SetLastError = true)]
    internal static extern bool GetCursorPos(out MenuItemInfo point);

    [DllImport("user32.dll")]
    internal static extern bool SetForegroundWindow(IntPtr window);

    [DllImport("user32.dll", SetLastError = true)]
    internal static extern int TrackPopupMenuEx(IntPtr menu, uint flags, int x, int y, IntPtr window, IntPtr parameters);

    [DllImport("user32.dll", SetLastError = true)]
    internal static extern bool DestroyMenu(IntPtr menu);

    [DllImport("kernel32.dll", SetLastError = true)]
    internal static extern bool AttachConsole(int processId);
}
