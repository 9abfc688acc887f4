/*
 * Wraps an AES-256-GCM encryptor from a native library behind calls that take managed byte arrays.
 * A caller creates a handle, sets the key and IV on it, runs EncryptBuffers or DecryptBuffers,
 * then passes the handle to CloseEncryptor. Each call copies the needed array slices into newly
 * allocated unmanaged memory. It then calls the native function with offset 0, because the managed
 * offset was already applied during the copy. Results are copied back only when the native call
 * returns true, and every block allocated in the call is freed afterwards.
 */
using System;
using System.Runtime.InteropServices;

internal struct NativeAesGcm
{
    public static IntPtr CreateEncryptor()
    {
        return NativeMethods.CreateAes256GcmEncryptor();
    }

    public static void CloseEncryptor(IntPtr handle)
    {
        NativeMethods.CloseAes256GcmEncryptor(handle);
    }

    /// <summary>
    /// The key slice sits in unmanaged memory only for the native call and is freed right after it,
    /// and SetIv follows the same pattern.
    /// </summary>
    public static void SetKey(IntPtr handle, byte[] key, int offset, int size)
    {
        var buffer = CopyMemory(key, offset, size);
        NativeMethods.SetAes256GcmKey(handle, buffer, 0, size);
        FreeMemory(buffer);
    }

    public static void SetIv(IntPtr handle, byte[] iv, int offset, int size)
    {
        var buffer = CopyMemory(iv, offset, size);
        NativeMethods.SetAes256GcmIV(handle, buffer, 0, size);
        FreeMemory(buffer);
    }

    /// <summary>
    /// cipherBytes must already hold dataSize bytes from cipherOffset, and tagBytes must hold
    /// tagSize bytes from tagOffset, because both slices are copied in before the call. For
    /// example, 100 plaintext bytes with a 16-byte tag allocate blocks of 100, 100 and 16 bytes.
    /// When the call returns false, both ref arrays keep their earlier contents.
    /// </summary>
    public static bool EncryptBuffers(IntPtr handle, byte[] plainBytes, int plainOffset, int dataSize, ref byte[] cipherBytes,
        int cipherOffset, out int cipherSize, ref byte[] tagBytes, int tagOffset, int tagSize)
    {
        var plainBuffer = CopyMemory(plainBytes, plainOffset, dataSize);
        var cipherBuffer = CopyMemory(cipherBytes, cipherOffset, dataSize);
        var tagBuffer = CopyMemory(tagBytes, tagOffset, tagSize);
        var result = NativeMethods.Aes256GcmEncrypt(handle, plainBuffer, 0, dataSize, cipherBuffer, 0, out cipherSize, tagBuffer, 0,
            tagSize);
        if (result)
        {
            // The number of bytes written back from cipherOffset is the cipherSize reported by the
            // native call.
            GetMemoryArray(cipherBuffer, ref cipherBytes, cipherOffset, cipherSize);
            GetMemoryArray(tagBuffer, ref tagBytes, tagOffset, tagSize);
        }

        FreeMemory(plainBuffer);
        FreeMemory(cipherBuffer);
        FreeMemory(tagBuffer);
        return result;
    }

    /// <summary>
    /// plainBytes needs room for cipherSize bytes from plainOffset, because the plaintext block is
    /// sized from the ciphertext length. The tag is never copied back, so it is not a ref
    /// parameter.
    /// </summary>
    public static bool DecryptBuffers(IntPtr handle, byte[] cipherBytes, int cipherOffset, int cipherSize,
        ref byte[] plainBytes, int plainOffset, out int plainSize, byte[] tagBytes, int tagOffset, int tagSize)
    {
        var cipherBuffer = CopyMemory(cipherBytes, cipherOffset, cipherSize);
        var plainBuffer = CopyMemory(plainBytes, plainOffset, cipherSize);
        var tagBuffer = CopyMemory(tagBytes, tagOffset, tagSize);
        var result = NativeMethods.Aes256GcmDecrypt(handle, cipherBuffer, 0, cipherSize, plainBuffer, 0, out plainSize, tagBuffer, 0,
            tagSize);
        if (result)
        {
            // Only the plainSize bytes reported by the native call are copied out, and nothing is
            // copied when the call returns false.
            GetMemoryArray(plainBuffer, ref plainBytes, plainOffset, plainSize);
        }

        FreeMemory(cipherBuffer);
        FreeMemory(plainBuffer);
        FreeMemory(tagBuffer);
        return result;
    }

    private static void GetMemoryArray(IntPtr source, ref byte[] destination, int destOffset, int count)
    {
        Marshal.Copy(source, destination, destOffset, count);
    }

    /// <summary>
    /// Allocates exactly count bytes with AllocHGlobal and fills them from array starting at
    /// offset. Marshal.Copy throws if the slice runs past the end of the array, and each result has
    /// to be released with FreeMemory.
    /// </summary>
    private static IntPtr CopyMemory(byte[] array, int offset, int count)
    {
        var buffer = Marshal.AllocHGlobal(count);
        Marshal.Copy(array, offset, buffer, count);
        return buffer;
    }

    private static void FreeMemory(IntPtr buffer)
    {
        Marshal.FreeHGlobal(buffer);
    }

    private struct NativeMethods
    {
        /// <summary>
        /// Every import uses stdcall, and the bool results are marshalled as a single byte, so the
        /// native functions must return a one-byte value.
        /// </summary>
        [DllImport("Runtime0.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern IntPtr CreateAes256GcmEncryptor();

        [DllImport("Runtime0.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void CloseAes256GcmEncryptor(IntPtr handle);

        [DllImport("Runtime0.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void SetAes256GcmKey(IntPtr handle, IntPtr key, int keyOffset, int keySize);

        [DllImport("Runtime0.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void SetAes256GcmIV(IntPtr handle, IntPtr iv, int ivOffset, int ivSize);

        [DllImport("Runtime0.dll", CallingConvention = CallingConvention.StdCall)]
        [return: MarshalAsAttribute(UnmanagedType.I1)]
        public static extern bool Aes256GcmEncrypt(IntPtr handle, IntPtr plainBuffer, int plainOffset,
            int dataSize, IntPtr cipherBuffer, int cipherOffset, out int cipherSize, IntPtr tag, int tagOffset,
            int tagSize);

        [DllImport("Runtime0.dll", CallingConvention = CallingConvention.StdCall)]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool Aes256GcmEncrypt2(IntPtr handle, IntPtr plainBuffer, int plainOffset,
            int dataSize, IntPtr cipherBuffer, int cipherOffset, out int cipherSize);

        [DllImport("Runtime0.dll", CallingConvention = CallingConvention.StdCall)]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool Aes256GcmDecrypt(IntPtr handle, IntPtr cipherBuffer, int cipherOffset,
            int cipherSize,
            IntPtr plainBuffer, int plainOffset, out int plainSize, IntPtr tag, int tagOffset, int tagSize);

        [DllImport("Runtime0.dll", CallingConvention = CallingConvention.StdCall)]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool Aes256GcmDecrypt2(IntPtr handle, IntPtr cipherBuffer, int cipherOffset, int cipherSize,
            IntPtr plainBuffer, int plainOffset, out int plainSize);
    }
}
