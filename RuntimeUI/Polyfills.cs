/*
 * Gives a .NET Framework build the members its shared code calls in the newer .NET form. These are
 * a SupportedOSPlatform attribute, OperatingSystem.IsWindows and IsLinux as static extension
 * members, IntPtr-to-int comparisons, and helpers for string, Control and nint.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

// What the linked files use and .NET Framework 4.8 lacks.

namespace System.Runtime.Versioning
{
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true, Inherited = false)]
    internal sealed class SupportedOSPlatformAttribute : Attribute
    {
        public SupportedOSPlatformAttribute(string platformName)
        {
            PlatformName = platformName;
        }

        public string PlatformName { get; }
    }
}

internal static class Polyfills
{
    /// <summary>
    /// An extension block, so callers write OperatingSystem.IsWindows() as on newer .NET.
    /// </summary>
    extension(OperatingSystem)
    {
        public static bool IsWindows() => RuntimeInformation.IsOSPlatform(OSPlatform.Windows);

        public static bool IsLinux() => RuntimeInformation.IsOSPlatform(OSPlatform.Linux);
    }

    extension(IntPtr)
    {
        // Lets code compare an IntPtr with an int such as 0 or -1; the int is converted to IntPtr
        // first.
        public static bool operator ==(IntPtr left, int right) => left == (IntPtr)right;

        public static bool operator !=(IntPtr left, int right) => left != (IntPtr)right;
    }

    public static string[] Split(this string text, char separator, StringSplitOptions options) => text.Split(new[] { separator }, options);

    public static bool Contains(this string text, char value) => text.IndexOf(value) >= 0;

    /// <summary>
    /// Casts the object that Control.Invoke returns; an exception thrown in method reaches the
    /// caller through Invoke.
    /// </summary>
    public static T Invoke<T>(this Control control, Func<T> method) => (T)control.Invoke(method);

    public static int ToInt32(this nint value) => ((IntPtr)value).ToInt32();
}
