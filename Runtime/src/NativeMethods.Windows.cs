using System.Runtime.InteropServices;

/// <summary>
/// The user32 call behind the cursor table of <see cref="CursorProviderBase"/>.
/// </summary>
internal static partial class NativeMethods
{
    [DllImport("user32.dll")]
    internal static extern nint LoadCursor(nint instance, nint cursorName);
}
