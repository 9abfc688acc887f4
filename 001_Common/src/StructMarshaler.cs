/*
 * Converts between blittable-layout structs and raw byte arrays by going through a temporary block
 * of unmanaged memory. The number of bytes copied is always Marshal.SizeOf of the struct, which
 * for a struct of two int fields is 8.
 */
using System;
using System.Runtime.InteropServices;

internal sealed class StructMarshaler
{
	public static T FromBytes<T>(byte[] data) where T : struct
	{
		int size = Marshal.SizeOf(typeof(T));
		IntPtr intPtr = Marshal.AllocHGlobal(size);
		// data must hold at least size bytes (offset plus size bytes for FromBytesAt), otherwise
		// Marshal.Copy throws.
		Marshal.Copy(data, 0, intPtr, size);
		T result = (T)Marshal.PtrToStructure(intPtr, typeof(T));
		Marshal.FreeHGlobal(intPtr);
		return result;
	}

	public static T FromBytesAt<T>(byte[] data, int offset) where T : struct
	{
		int size = Marshal.SizeOf(typeof(T));
		IntPtr intPtr = Marshal.AllocHGlobal(size);
		Marshal.Copy(data, offset, intPtr, size);
		T result = (T)Marshal.PtrToStructure(intPtr, typeof(T));
		Marshal.FreeHGlobal(intPtr);
		return result;
	}

	public static byte[] ToBytes<T>(T value) where T : struct
	{
		int size = Marshal.SizeOf(typeof(T));
		byte[] array = new byte[size];
		IntPtr intPtr = Marshal.AllocHGlobal(size);
		// fDeleteOld is false because the freshly allocated memory holds no earlier structure
		// whose fields would need releasing.
		Marshal.StructureToPtr(value, intPtr, fDeleteOld: false);
		Marshal.Copy(intPtr, array, 0, size);
		Marshal.FreeHGlobal(intPtr);
		return array;
	}
}
