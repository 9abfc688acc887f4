/*
 * Holds stateless helpers for detecting a 64-bit OS, checking the exports of loaded modules and
 * reading the executing assembly's version. It also compares and hex-formats byte arrays and
 * formats sizes and paths. Each method depends only on its arguments and on the process or
 * environment.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.Versioning;
using System.Security.Principal;
using System.Text;

internal static partial class SystemHelpers
{
    public static bool Is64BitOperatingSystem()
    {
        bool result;
        if (OperatingSystem.IsLinux())
        {
            return Environment.Is64BitOperatingSystem;
        }

        // On Windows the result is true only when the named procedure is exported by a loaded
        // module, IsWow64Process succeeds, and that call reports true. The short-circuit order
        // skips the call when the export is missing.
        if (OperatingSystem.IsWindows())
        {
            return IsProcedureAvailable(ResourceStrings.GetString(-64295057), ResourceStrings.GetString(-64295044)) && NativeMethods.IsWow64Process(NativeMethods.GetCurrentProcess(), out result) && result;
        }

        throw new PlatformNotSupportedException();
    }

    public static bool IsAlwaysFalse()
    {
        return false;
    }

    [SupportedOSPlatform("windows")]
    public static bool IsProcedureAvailable(string protectedDll, string api)
    {
        // GetModuleHandle finds only modules already loaded in this process and loads nothing, so
        // a library that is not loaded yields false.
        nint moduleHandle = NativeMethods.GetModuleHandle(protectedDll);
        if (moduleHandle != IntPtr.Zero)
        {
            return !(NativeMethods.GetProcAddress(moduleHandle, api) == IntPtr.Zero);
        }

        return false;
    }

    public static string GetBaseDirectory()
    {
        // When the base directory ends in a separator, GetDirectoryName removes only that
        // separator and returns the directory itself.
        return Path.GetDirectoryName(AppContext.BaseDirectory);
    }

    public static Version GetExecutingVersion()
    {
        return Assembly.GetExecutingAssembly().GetName().Version;
    }

    public static ZENSATIA.Common.ZENSATIAVersion GetZensatiaVersion()
    {
        Version version = GetExecutingVersion();
        return new ZENSATIA.Common.ZENSATIAVersion(version.Major, version.Minor, version.Build, version.Revision);
    }

    public static long GetZensatiaVersionNumber()
    {
        Version version = GetExecutingVersion();
        return new ZENSATIA.Common.ZENSATIAVersion(version.Major, version.Minor, version.Build, version.Revision).ToNumber();
    }

    public static bool IsSafeLiteral(string input)
    {
        // Returns true only when none of the six characters < > " ' [ ] appears; an empty string
        // passes.
        if (!input.Contains('<') && !input.Contains('>') && !input.Contains('"') && !input.Contains('\'') && !input.Contains('[') && !input.Contains(']'))
        {
            return true;
        }

        return false;
    }

    public static int GetTickCountMinusDay()
    {
        return Environment.TickCount - 86400000;
    }

    public static string GetUtf8Preamble()
    {
        byte[] preamble = Encoding.UTF8.GetPreamble();
        return Encoding.UTF8.GetString(preamble, 0, preamble.Length);
    }

    public static bool BytesEqual(byte[] a, byte[] b)
    {
        // Two nulls count as equal and one null against an array does not; otherwise the lengths
        // and then each byte must match.
        if (a == null && b == null)
        {
            return true;
        }

        if ((a != null && b == null) || (a == null && b != null))
        {
            return false;
        }

        if (a.Length != b.Length)
        {
            return false;
        }

        for (int i = 0; i < a.Length; i++)
        {
            if (a[i] != b[i])
            {
                return false;
            }
        }

        return true;
    }

    public static bool BytesEqualPrefix(byte[] a, byte[] b, int length)
    {
        // Fails if either array is shorter than length; a length of zero compares nothing and
        // returns true.
        if (a.Length < length || b.Length < length)
        {
            return false;
        }

        for (int i = 0; i < length; i++)
        {
            if (a[i] != b[i])
            {
                return false;
            }
        }

        return true;
    }

    public static bool BytesEqualRange(byte[] a, byte[] b, int a_offset, int b_offset, int length)
    {
        // Both ranges must fit inside their arrays; for example, an offset of 4 with a length of 6
        // needs at least 10 bytes.
        if (a.Length < a_offset + length || b.Length < b_offset + length)
        {
            return false;
        }

        for (int i = 0; i < length; i++)
        {
            if (a[i + a_offset] != b[i + b_offset])
            {
                return false;
            }
        }

        return true;
    }

    public static string FormatSize(long size)
    {
        // Below 1 MiB the size is rounded up to whole kibibytes, so 1500 bytes gives 2. Above
        // that, integer division to kibibytes happens first, so 1572864 gives 1.5 before
        // formatting.
        if (size < 1048576)
        {
            return Math.Ceiling((double)size / 1024.0).ToString(ResourceStrings.GetString(-64295118)) + ResourceStrings.GetString(-64295111);
        }

        return ((double)(size / 1024) / 1024.0).ToString(ResourceStrings.GetString(-64296761)) + ResourceStrings.GetString(-64296754);
    }

    public static string ToHexString(byte[] source, int length)
    {
        char[] chars = new char[length * 2];
        int charIndex = 0;
        int byteIndex = 0;
        while (byteIndex < length)
        {
            byte nibble = (byte)(source[byteIndex] >> 4);
            // Nibbles above 9 map to nibble + 87, which gives lowercase 'a' through 'f', so byte
            // 0x3C becomes "3c".
            chars[charIndex] = (char)((nibble > 9) ? ((uint)(nibble + 32 + 55)) : ((uint)(nibble + 48)));
            nibble = (byte)(source[byteIndex] & 0xFu);
            charIndex++;
            chars[charIndex] = (char)((nibble > 9) ? ((uint)(nibble + 32 + 55)) : ((uint)(nibble + 48)));
            byteIndex++;
            charIndex++;
        }

        return new string(chars);
    }

    public static string ToNativePath(string path)
    {
        // On platforms whose separator is already '/', the path comes back unchanged.
        return path.Replace('/', Path.DirectorySeparatorChar);
    }
}
