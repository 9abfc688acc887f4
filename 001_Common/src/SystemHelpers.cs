/*
 * Collects small static helpers shared across the program: operating-system and version checks,
 * assembly version lookup, byte-array comparison and hex conversion, size and GUID formatting, and
 * socket shutdown. The methods are independent of each other except that ToHexString delegates to
 * ToHexStringLength and the two version methods share GetAssemblyVersion. None of them keeps state
 * between calls.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using System.Security.Principal;
using System.Text;
using Microsoft.Win32;
using Microsoft.Win32.SafeHandles;

internal static partial class SystemHelpers
{
	public static bool Is64BitOs()
	{
		if (OperatingSystem.IsLinux())
		{
			return Environment.Is64BitOperatingSystem;
		}
		if (OperatingSystem.IsWindows())
		{
			return HasExport(ResourceStringDecoder.DecodeString(923210543), ResourceStringDecoder.DecodeString(923210556)) && NativeMethods.IsWow64Process(NativeMethods.GetCurrentProcess(), out var isWow64) && isWow64;
		}
		throw new PlatformNotSupportedException();
	}

	public static bool IsWindows8OrLater()
	{
		// Windows 8 reports version 6.2.9200, which is the lower bound used here.
		return Environment.OSVersion.Platform == PlatformID.Win32NT && Environment.OSVersion.Version >= new Version(6, 2, 9200, 0);
	}

	public static bool IsWindowsVistaOrLater()
	{
		if (Environment.OSVersion.Platform == PlatformID.Win32NT)
		{
			return Environment.OSVersion.Version.Major >= 6;
		}
		return false;
	}

	public static bool IsLegacyPlatform()
	{
		return false;
	}

	[SupportedOSPlatform("windows")]
	public static bool HasExport(string moduleName, string procName)
	{
		// GetModuleHandle only finds modules that are already loaded in the process; it does not
		// load the module.
		nint module = NativeMethods.GetModuleHandle(moduleName);
		return module != IntPtr.Zero && NativeMethods.GetProcAddress(module, procName) != IntPtr.Zero;
	}

	public static string GetExecutableDirectory()
	{
		// AppContext.BaseDirectory usually ends with a separator, so GetDirectoryName strips just
		// that and returns the directory itself, for example "/opt/app/" gives "/opt/app".
		return Path.GetDirectoryName(AppContext.BaseDirectory);
	}

	public static Version GetAssemblyVersion()
	{
		return Assembly.GetExecutingAssembly().GetName().Version;
	}

	public static ZENSATIA.Common.ZENSATIAVersion GetProductVersion()
	{
		Version version = GetAssemblyVersion();
		return new ZENSATIA.Common.ZENSATIAVersion(version.Major, version.Minor, version.Build, version.Revision);
	}

	public static long GetVersionNumber()
	{
		Version version = GetAssemblyVersion();
		return new ZENSATIA.Common.ZENSATIAVersion(version.Major, version.Minor, version.Build, version.Revision).ToNumber();
	}

	public static bool ContainsInvalidChars(string value)
	{
		if (value.Contains('<') || value.Contains('>') || value.Contains('"') || value.Contains('\'') || value.Contains('[') || value.Contains(']'))
		{
			return false;
		}
		return true;
	}

	public static int GetTickCount()
	{
		return Environment.TickCount;
	}

	public static int GetTickCountOneDayAgo()
	{
		// 86,400,000 milliseconds is 24 hours; like Environment.TickCount itself, the result is an
		// int and can be negative.
		return Environment.TickCount - 86400000;
	}

	public static string GetUtf8PreambleText()
	{
		// The UTF-8 preamble decodes to a one-character string holding U+FEFF, the byte-order
		// mark.
		byte[] preamble = Encoding.UTF8.GetPreamble();
		return Encoding.UTF8.GetString(preamble, 0, preamble.Length);
	}

	public static bool ArraysEqual(byte[] first, byte[] second)
	{
		// Two null arrays count as equal; exactly one null array counts as unequal.
		if (first == null && second == null)
		{
			return true;
		}
		if (first == null && second != null)
		{
			return false;
		}
		if (first != null && second == null)
		{
			return false;
		}
		if (first.Length != second.Length)
		{
			return false;
		}
		for (int i = 0; i < first.Length; i++)
		{
			if (first[i] != second[i])
			{
				return false;
			}
		}
		return true;
	}

	public static bool ArraysEqualPrefix(byte[] first, byte[] second, int count)
	{
		// Returns false rather than throwing when either array is shorter than count; a count of 0
		// returns true.
		if (first.Length < count || second.Length < count)
		{
			return false;
		}
		for (int i = 0; i < count; i++)
		{
			if (first[i] != second[i])
			{
				return false;
			}
		}
		return true;
	}

	public static bool ArraysEqualRange(byte[] first, byte[] second, int firstOffset, int secondOffset, int count)
	{
		// For example, offsets 2 and 0 with count 3 compare first[2..4] with second[0..2], and
		// need first.Length of at least 5 and second.Length of at least 3.
		if (first.Length < firstOffset + count || second.Length < secondOffset + count)
		{
			return false;
		}
		for (int i = 0; i < count; i++)
		{
			if (first[i + firstOffset] != second[i + secondOffset])
			{
				return false;
			}
		}
		return true;
	}

	public static bool IsAllZero(byte[] data)
	{
		// An empty array counts as all zero.
		for (int i = 0; i < data.Length; i++)
		{
			if (data[i] != 0)
			{
				return false;
			}
		}
		return true;
	}

	public static string FormatGuid(byte[] data)
	{
		if (data == null)
		{
			return ResourceStringDecoder.DecodeString(923210503);
		}
		try
		{
			// The Guid constructor throws unless the array holds exactly 16 bytes, so any other
			// length falls back to the same text as null.
			Guid guid = new Guid(data);
			return $"{ResourceStringDecoder.DecodeString(923210522)}{guid}{ResourceStringDecoder.DecodeString(923210514)}";
		}
		catch
		{
			return ResourceStringDecoder.DecodeString(923210503);
		}
	}

	public static string FormatByteSize(long size)
	{
		// Below 1,048,576 bytes the size is shown in kilobytes rounded up, so 1500 bytes gives 2.
		// Above that, integer division to whole kilobytes is followed by division by 1024.0, so
		// 3,000,000 bytes gives 2929 / 1024.0 ≈ 2.86.
		if (size < 1048576)
		{
			return Math.Ceiling((double)size / 1024.0).ToString(ResourceStringDecoder.DecodeString(923210730)) + ResourceStringDecoder.DecodeString(923210721);
		}
		return (size / 1024L / 1024.0).ToString(ResourceStringDecoder.DecodeString(923210743)) + ResourceStringDecoder.DecodeString(923210702);
	}

	/// <summary>
	/// Takes the socket by reference so the caller's variable is set to null. Shutdown is attempted
	/// only on a connected socket, and any exception from Shutdown or Close is swallowed.
	/// </summary>
	public static void CloseSocket(ref Socket socket)
	{
		try
		{
			if (socket == null)
			{
				return;
			}
			try
			{
				if (socket.Connected)
				{
					socket.Shutdown(SocketShutdown.Both);
				}
			}
			catch
			{
			}
			socket.Close();
		}
		catch
		{
		}
		socket = null;
	}

	public static string ToHexString(byte[] data)
	{
		return ToHexStringLength(data, data.Length);
	}

	/// <summary>
	/// Produces lowercase hex from the first length bytes: a nibble above 9 gets 87 added, so 10
	/// becomes 'a', and 0x3F becomes "3f". A length greater than data.Length throws
	/// IndexOutOfRangeException.
	/// </summary>
	public static string ToHexStringLength(byte[] data, int length)
	{
		char[] array = new char[length * 2];
		int byteIndex = 0;
		int charIndex = 0;
		byte b;
		while (byteIndex < length)
		{
			b = (byte)(data[byteIndex] >> 4);
			array[charIndex] = (char)((b > 9) ? (b + 55 + 32) : (b + 48));
			b = (byte)(data[byteIndex] & 0xF);
			array[++charIndex] = (char)((b > 9) ? (b + 55 + 32) : (b + 48));
			byteIndex++;
			charIndex++;
		}
		return new string(array);
	}

	public static byte[] FromHexString(string hex)
	{
		// An empty string or a string of odd length yields an empty array instead of throwing.
		if (hex.Length == 0 || hex.Length % 2 != 0)
		{
			return new byte[0];
		}
		byte[] array = new byte[hex.Length / 2];
		int byteIndex = 0;
		int charIndex = 0;
		while (byteIndex < array.Length)
		{
			char c = hex[charIndex];
			// Characters above 'Z' are treated as lowercase letters and the rest above '9' as
			// uppercase, so "3F" and "3f" both give 0x3F.
			array[byteIndex] = (byte)((((c > '9') ? ((c > 'Z') ? (c - 97 + 10) : (c - 65 + 10)) : (c - 48)) & 0xF) << 4);
			c = hex[++charIndex];
			array[byteIndex] |= (byte)((c > '9') ? ((c > 'Z') ? (c - 97 + 10) : (c - 65 + 10)) : (c - 48));
			byteIndex++;
			charIndex++;
		}
		return array;
	}

	public static void Swap<T>(ref T first, ref T second)
	{
		T val = first;
		first = second;
		second = val;
	}

	[SupportedOSPlatform("windows")]
	public static bool IsAdministrator()
	{
		using WindowsIdentity ntIdentity = WindowsIdentity.GetCurrent();
		// The using declaration disposes the identity when the method returns.
		return new WindowsPrincipal(ntIdentity).IsInRole(WindowsBuiltInRole.Administrator);
	}

	public static string NormalizeSeparators(string path)
	{
		// Turns forward slashes into the platform separator; on Linux the path is unchanged, and
		// on Windows each '/' becomes '\'.
		return path.Replace('/', Path.DirectorySeparatorChar);
	}
}
