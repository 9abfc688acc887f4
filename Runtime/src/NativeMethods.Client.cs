using System.Runtime.InteropServices;

/// <summary>
/// Platform calls of the runtime client: the effective user id on Linux, and the window messages
/// that carry commands to the runtime on Windows (<see cref="ShellHookWatcher"/>).
/// </summary>
internal static partial class NativeMethods
{
    [DllImport("libc", EntryPoint = "geteuid")]
    internal static extern uint GetUid();

    internal delegate nint WindowProc(nint window, uint message, nint wParam, nint lParam);

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    internal struct WindowClass
    {
        public uint cbSize;
        public uint style;
        public nint lpfnWndProc;
        public int cbClsExtra;
        public int cbWndExtra;
        public nint hInstance;
        public nint hIcon;
        public nint hCursor;
        public nint hbrBackground;
        public string lpszMenuName;
        public string lpszClassName;
        public nint hIconSm;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct WindowMessage
    {
        public nint hwnd;
        public uint message;
        public nint wParam;
        public nint lParam;
        public uint time;
        public int x;
        public int y;
        public uint lPrivate;
    }

    internal static readonly nint HWND_MESSAGE = -3;

    [DllImport("user32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
    internal static extern ushort RegisterClassEx(ref WindowClass windowClass);

    [DllImport("user32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
    internal static extern nint CreateWindowEx(uint exStyle, string className, string windowName, uint style, int x, int y, int width, int height, nint parent, nint menu, nint instance, nint param);

    [DllImport("user32.dll", CharSet = CharSet.Unicode)]
    internal static extern nint DefWindowProc(nint window, uint message, nint wParam, nint lParam);

    [DllImport("user32.dll", CharSet = CharSet.Unicode)]
    internal static extern int GetMessage(out WindowMessage message, nint window, uint filterMin, uint filterMax);

    [DllImport("user32.dll", CharSet = CharSet.Unicode)]
    internal static extern nint DispatchMessage(ref WindowMessage message);
}

/// <summary>
/// The Windows error code that <see cref="HostController.ReportError"/> reports: that of the last
/// failed platform call.
/// </summary>
internal static class NativeHandles
{
    internal static uint ash() => (uint)Marshal.GetLastPInvokeError();
}
