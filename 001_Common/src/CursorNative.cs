/*
 * Reads the mouse cursor through user32. GetCursorPosition fills the caller's Point with the
 * screen position, and GetCursorType fetches the current cursor handle and maps it to an int
 * through the table from GetCursorTable.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;

[SupportedOSPlatform("windows")]
internal sealed class CursorNative : CursorProviderBase
{
    [DllImport("user32.dll")]
    protected static extern bool GetCursorPos(ref Point point);

    [DllImport("user32.dll")]
    static extern bool GetCursorInfo(out NativeCursorInfo cursorInfo);

    public override bool GetCursorPosition(ref Point lpPoint) => CursorNative.GetCursorPos(ref lpPoint);

    public override int GetCursorType()
    {
        NativeCursorInfo structure = default (NativeCursorInfo);
        // GetCursorInfo expects CbSize to hold the struct size before the call. The
        // NativeCursorInfo fields follow the Win32 CURSORINFO layout in order.
        structure.CbSize = Marshal.SizeOf(typeof (NativeCursorInfo));
        GetCursorInfo(out structure);
        return GetCursorTable().GetCursorType(structure.Cursor);
    }

    private struct NativePoint
    {
        public int X;
        public int Y;
    }

    private struct NativeCursorInfo
    {
        public int CbSize;
        public int Flags;
        public nint Cursor;
        public NativePoint ScreenPos;
    }
}
