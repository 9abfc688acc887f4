/*
 * Independent static helpers for platform and OS checks, assembly version info, byte-array
 * comparison, hex conversion, size and GUID formatting, socket closing and path separators. The
 * Windows checks call Win32 functions through NativeMethods2, and StringTable lookups supply
 * module names and display text.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Reflection;
using System.Security.Principal;

using ZENSATIA.Common;

static class PlatformUtils
{
    public static bool IsOs64Bit()
    {
        // Stays false when the export check fails, because && short-circuits and IsWow64Process is
        // never called.
        var isWow64 = false;

        // Environment check
        if (OperatingSystem.IsLinux())
            return Environment.Is64BitOperatingSystem;
        else if (OperatingSystem.IsWindows())
        {
            // True only if the export exists, the call succeeds and the process runs under WOW64.
            var available = ModuleExportExists(StringTable.Lookup(998804429), StringTable.Lookup(998804018)) && NativeMethods2.IsWow64Process(NativeMethods2.GetCurrentProcess(), out isWow64);
            // Non-short-circuit &, but both operands are already computed here.
            return available & isWow64;
        }
        else
            throw new PlatformNotSupportedException();
    }

    public static bool IsWindows8OrGreater()
    {
        // Version comparison is component-wise, so 6.3 or 10.0 passes and 6.1 fails.
        Version supportWindowsVersion = new(6, 2, 9200, 0);
        return Environment.OSVersion.Platform == PlatformID.Win32NT && Environment.OSVersion.Version >= supportWindowsVersion;
    }
    public static bool IsWindowsVistaOrGreater()
    {
        // Any major version of 6 or higher passes.
        return Environment.OSVersion.Platform == PlatformID.Win32NT && Environment.OSVersion.Version.Major >= 6;
    }
    public static bool IsLegacyPlatform()
    {
        return false;
    }

    [System.Runtime.Versioning.SupportedOSPlatform("windows")]
    public static bool ModuleExportExists(string library, string funcName)
    {
        var lib = NativeMethods2.LoadLibrary(library);
        // False if either the load or the export lookup fails.
        return lib != IntPtr.Zero &&
            NativeMethods2.GetProcAddress(lib, funcName) != IntPtr.Zero;
    }

    public static string GetBaseDirectory()
    {
        // AppContext.BaseDirectory ends with a separator, so GetDirectoryName just drops it, for
        // example turning "C:\app\" into "C:\app".
        return Path.GetDirectoryName(AppContext.BaseDirectory)!;
    }

    public static Version GetAssemblyVersion()
    {
        return Assembly.GetExecutingAssembly().GetName().Version!;
    }
    public static ZENSATIAVersion GetZensatiaVersion()
    {
        var asm = GetAssemblyVersion();
        // The four assembly version parts are passed through unchanged.
        return new ZENSATIAVersion(asm.Major, asm.Minor, asm.Build, asm.Revision);
    }
    public static long GetZensatiaVersionNumber()
    {
        var asm = GetAssemblyVersion();
        return new ZENSATIAVersion(asm.Major, asm.Minor, asm.Build, asm.Revision).ToNumber();
    }

    /// <summary>
    /// Returns false if any of the six characters appears; an empty string returns true and a null
    /// string throws.
    /// </summary>
    public static bool IsSafeName(string str)
    {
        // 予約文字
        if (str.Contains('<') || str.Contains('>') || // <, >
            str.Contains('\"') || str.Contains('\'') || // ", '
            str.Contains('[') || str.Contains(']')) // [, ]
            return false;

        return true;
    }

    public static int GetTickCount() => Environment.TickCount;
    /// <summary>
    /// 86,400,000 ms is 24 hours; in an unchecked context the int subtraction wraps the same way
    /// TickCount does.
    /// </summary>
    public static int GetTickCountOneDayAgo() => Environment.TickCount - 86400000;

    public static string GetUtf8Preamble()
    {
        var preamble = System.Text.Encoding.UTF8.GetPreamble();
        // Decodes the UTF-8 byte order mark, which gives the one-character string U+FEFF.
        return System.Text.Encoding.UTF8.GetString(preamble, 0, preamble.Length);
    }

    public static bool ArraysEqual(byte[] first, byte[] second)
    {
        // 等価チェック
        if (first == null && second == null)
            return true;
        else if ((first != null && second == null) || (first == null && second != null))
            return false;

        if (first!.Length != second!.Length)
            return false;

        for (int i = 0; i < first.Length; i++)
        {
            if (first[i] != second[i])
                return false;
        }
        return true;
    }
    public static bool PrefixEqual(byte[] first, byte[] second, int size)
    {
        // A size larger than either array gives false; a size of 0 gives true.
        if (first.Length < size || second.Length < size)
            return false;

        for (int i = 0; i < size; i++)
        {
            if ((first[i]) != second[i])
                return false;
        }
        return true;
    }
    public static bool RangeEqual(byte[] first, byte[] second, int firstpos, int secondpos, int size)
    {
        // Both ranges must fit, for example firstpos 4 with size 8 needs first.Length of at least
        // 12.
        if (first.Length < firstpos + size || second.Length < secondpos + size)
            return false;

        for (int i = 0; i < size; i++)
        {
            if (first[i + firstpos] != second[i + secondpos])
                return false;
        }
        return true;
    }

    public static bool IsAllZero(byte[] buffer)
    {
        // An empty array returns true.
        for (int i = 0; i < buffer.Length; i++)
        {
            if (buffer[i] != 0)
                return false;
        }
        return true;
    }

    public static string FormatGuid(byte[] raw)
    {
        if (raw == null)
            return StringTable.Lookup(998804005);

        try
        {
            // The Guid constructor requires exactly 16 bytes; other lengths throw, and the catch
            // then returns the same text as for null.
            Guid guid = new(raw);
            return $"{StringTable.Lookup(998803984)}{guid}{StringTable.Lookup(998803976)}";
        }
        catch
        {
            return StringTable.Lookup(998804005);
        }
    }

    public static string FormatByteSize(long avaliableMemory)
    {
        // Below 1 MiB the value is rounded up to whole KiB, so 1500 bytes gives 1500/1024.0 =
        // 1.46, which becomes 2.
        if (avaliableMemory < (1024 * 1024))
        {
            var s = Math.Ceiling(avaliableMemory / 1024.0);
            return s.ToString(StringTable.Lookup(998803968)) + StringTable.Lookup(998804095);
        }
        else
        {
            // The first division is integer and truncates, so 1,049,000 bytes gives 1024 / 1024.0
            // = 1.0.
            var s = avaliableMemory / 1024 / 1024.0;
            return s.ToString(StringTable.Lookup(998804085)) + StringTable.Lookup(998804076);
        }
    }

    public static void CloseSocket(ref Socket? fp)
    {
        try
        {
            if (fp != null)
            {
                // Shutdown errors are swallowed so that Close still runs.
                try
                {
                    if (fp.Connected)
                        fp.Shutdown(SocketShutdown.Both);
                }
                catch
                {
                }
                fp.Close();
            }
        }
        catch
        {
        }
        // The caller's reference is cleared even if Shutdown or Close threw.
        fp = null!;
    }

    public static string ToHexString(byte[] data)
    {
        return ToHexString(data, data.Length);
    }
    public static string ToHexString(byte[] data, int size)
    {
        // Two characters per byte; a size beyond data.Length throws IndexOutOfRangeException.
        char[] charArray = new char[size * 2];
        byte value;
        for (int i = 0, di = 0; i < size; i++, di += 2)
        {
            value = (byte)(data[i] >> 4);
            // Nibbles 10–15 add 0x57 and give lowercase 'a'–'f', while digits add 0x30, so 0x3C
            // becomes "3c".
            charArray[di] = (char)(((value > 9) ? (value + 0x37 + 0x20) : (value + 0x30)));
            value = (byte)(data[i] & 0x0f);
            charArray[di + 1] = (char)(((value > 9) ? (value + 0x37 + 0x20) : (value + 0x30)));
        }
        return new string(charArray);
    }
    public static byte[] FromHexString(string hexString)
    {
        // Empty or odd-length input returns an empty array.
        if (hexString.Length == 0 || hexString.Length % 2 != 0)
            return new byte[0];

        var raw = new byte[hexString.Length / 2];
        char num;
        // j advances twice per byte, once in the loop header and once by ++j in the body.
        for (int i = 0, j = 0; i < raw.Length; i++, j++)
        {
            num = hexString[j];
            // Characters above 'Z' are read as lowercase and others above '9' as uppercase, so
            // "aF" gives 0xAF.
            raw[i] = (byte)(((num > '9') ? (num > 'Z' ? (num - 'a' + 10) : (num - 'A' + 10)) : (num - '0')) << 4);
            num = hexString[++j];
            raw[i] |= (byte)((num > '9') ? (num > 'Z' ? ((num - 'a') + 10) : (num - 'A' + 10)) : (num - '0'));
        }
        return raw;
    }

    public static void Swap<T>(ref T first, ref T second)
    {
        T tmp = first;
        first = second;
        second = tmp;
    }

    [System.Runtime.Versioning.SupportedOSPlatform("windows")]
    public static bool IsAdministrator()
    {
        // The identity is disposed when the method returns.
        using var idy = WindowsIdentity.GetCurrent();
        var principal = new WindowsPrincipal(idy);
        return principal.IsInRole(WindowsBuiltInRole.Administrator);
    }

    public static string NormalizePath(string path)
    {
        // Only '/' is replaced: it becomes '\' on Windows and stays unchanged where the separator
        // is already '/'.
        return path.Replace('/', Path.DirectorySeparatorChar);
    }
}
