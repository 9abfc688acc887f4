/*
 * Maps integer ids to strings through a thread-safe cache and sends misses to LoadString. A nested
 * reader supplies little-endian integers and raw bytes from a stream, and Decompress expands a
 * byte stream made of literals and back-references.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;

internal static partial class ResourceStrings
{
	private sealed class ResourceReader
	{
		private Stream stream;

		private byte[] buffer;

		public ResourceReader(Stream stream)
		{
			this.stream = stream;
			buffer = new byte[4];
		}

		public Stream GetStream()
		{
			return stream;
		}

		public short ReadInt16()
		{
			FillBuffer(2);
			// Little-endian: the bytes 0x34 then 0x12 give 0x1234.
			return (short)(buffer[0] | (buffer[1] << 8));
		}

		public int ReadInt32()
		{
			FillBuffer(4);
			return buffer[0] | (buffer[1] << 8) | (buffer[2] << 16) | (buffer[3] << 24);
		}

		private static void ThrowEndOfStream()
		{
			throw new EndOfStreamException();
		}

		/// <summary>
		/// Stream.Read may return fewer bytes than requested, so it loops until count bytes arrive.
		/// A zero return means end of stream, which throws rather than leaving a partial value.
		/// </summary>
		private void FillBuffer(int count)
		{
			int offset = 0;
			int num = 0;
			if (count == 1)
			{
				num = stream.ReadByte();
				if (num == -1)
				{
					ThrowEndOfStream();
				}
				buffer[0] = (byte)num;
				return;
			}
			do
			{
				num = stream.Read(buffer, offset, count - offset);
				if (num == 0)
				{
					ThrowEndOfStream();
				}
				offset += num;
			}
			while (offset < count);
		}

		/// <summary>
		/// The field is nulled before closing, so a second call finds nothing to close.
		/// </summary>
		public void Release()
		{
			Stream current = stream;
			stream = null;
			if (current != null)
			{
				current.Close();
			}
			buffer = null;
		}

		/// <summary>
		/// Unlike FillBuffer, this stops quietly at end of stream and returns a trimmed array;
		/// asking for 10 bytes with 6 left returns 6.
		/// </summary>
		public byte[] ReadBytes(int count)
		{
			if (count < 0)
			{
				throw new ArgumentOutOfRangeException();
			}
			byte[] array = new byte[count];
			int num = 0;
			do
			{
				int num2 = stream.Read(array, num, count);
				if (num2 == 0)
				{
					break;
				}
				num += num2;
				count -= num2;
			}
			while (count > 0);
			if (num != array.Length)
			{
				byte[] array2 = new byte[num];
				Array.Copy(array, 0, array2, 0, num);
				array = array2;
			}
			return array;
		}
	}

	private static byte[] keyData;

	private static Flag flags;

	private static int seed;

	private static int state;

	private static ResourceReader reader;

	private static short keyLength;

	private static int keyMask;

	private static byte[] publicKeyToken;

	private static ConcurrentDictionary<int, string> cache;

	[MethodImpl(MethodImplOptions.NoInlining)]
	static ResourceStrings()
	{
		cache = new ConcurrentDictionary<int, string>();
		seed += 954897500;
		flags |= Flag.FlagCheck;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static string GetString(int id)
	{
		// Only misses reach LoadString, and concurrent misses for the same id each call it.
		if (!cache.TryGetValue(id, out var value))
		{
			return LoadString(id, true);
		}
		return value;
	}

	private static AssemblyName GetAssemblyName(Assembly assembly)
	{
		AssemblyName name;
		try
		{
			name = assembly.GetName();
		}
		catch
		{
			name = new AssemblyName(assembly.FullName);
		}
		return name;
	}

	private static byte[] GetPublicKeyToken(AssemblyName name)
	{
		byte[] token = name.GetPublicKeyToken();
		if (token != null && token.Length == 0)
		{
			token = null;
		}
		return token;
	}

	/// <summary>
	/// Each flag byte governs the next eight items, low bit first. A clear bit copies one literal
	/// byte. A set bit reads two bytes: the top six bits plus 3 give the length, and the low ten
	/// bits give the distance back. For example, 0x08 0x05 copies 5 bytes from 5 back. Copying byte
	/// by byte lets overlapping references repeat output, and a distance reaching before the start
	/// stops decoding early.
	/// </summary>
	private static void Decompress(byte[] source, int offset, byte[] target)
	{
		int written = 0;
		int flagBits = 0;
		int mask = 128;
		int length = target.Length;
		while (written < length)
		{
			// Because mask starts at 128, the first shift reaches 256, so a flag byte is read
			// before the first item.
			if ((mask <<= 1) == 256)
			{
				mask = 1;
				flagBits = source[offset++];
			}
			if ((flagBits & mask) != 0)
			{
				int count = (source[offset] >> 2) + 3;
				int distance = ((source[offset] << 8) | source[offset + 1]) & 1023;
				offset += 2;
				int from = written - distance;
				if (from < 0)
				{
					return;
				}
				while (--count >= 0 && written < length)
				{
					target[written++] = target[from++];
				}
			}
			else
			{
				target[written++] = source[offset++];
			}
		}
	}
}
