/*
 * Wraps the native AES-256-GCM functions in Runtime0.dll behind static methods that take managed
 * byte arrays instead of raw memory. Each call copies the requested slice of every array into a
 * fresh unmanaged buffer, passes that buffer with offset 0 to the native function, and after
 * success copies output bytes back into the caller's array. The buffers are then freed. Callers
 * hold an opaque handle shared by every method: create it, set the key and IV, encrypt or decrypt,
 * then destroy it.
 */
using System;
using System.Runtime.InteropServices;

/// <summary>メモリを直接操作したくないのでAES-256(GCM)をメソッド化して簡潔化したもの</summary>
struct AesGcm2
{
    // ハンドルを作る
    public static IntPtr CreateEncryptor()
    {
        // The returned handle is what every other method takes as ptr; release it with
        // DestroyEncryptor.
        return NativeMethods.CreateAes256GcmEncryptor();
    }
    // ハンドルを閉じる
    public static void DestroyEncryptor(IntPtr ptr)
    {
        NativeMethods.CloseAes256GcmEncryptor(ptr);
    }
    // 鍵をセットする
    public static void SetKey(IntPtr ptr, byte[] key, int index, int size)
    {
        // Only the slice is copied, so the native side sees offset 0; for example, index 16 and
        // size 32 copy key[16..47] into a 32-byte buffer.
        var pkey = AllocUnmanaged(key, index, size);
        NativeMethods.SetAes256GcmKey(ptr, pkey, 0, size);
        // The unmanaged copy lives only for the duration of the native call.
        FreeUnmanaged(pkey);
    }
    // IV値をセットする
    public static void SetIv(IntPtr ptr, byte[] key, int index, int size)
    {
        // Same copy, call and free sequence as SetKey, applied to the IV bytes.
        var pkey = AllocUnmanaged(key, index, size);
        NativeMethods.SetAes256GcmIV(ptr, pkey, 0, size);
        FreeUnmanaged(pkey);
    }
    // 暗号化する
    public static bool EncryptWithTag(IntPtr ptr, byte[] plain, int plainsym, int plainsize, ref byte[] cipher, int cipnersym, out int ciphersize, ref byte[] aad, int aadsym, int aadsize)
    {
        var plaink = AllocUnmanaged(plain, plainsym, plainsize);
        // The output buffer is sized by plainsize and pre-filled from cipher, so cipher must hold
        // at least plainsize bytes from cipnersym or Marshal.Copy throws.
        var ciphk = AllocUnmanaged(cipher, cipnersym, plainsize);
        var addk = AllocUnmanaged(aad, aadsym, aadsize);

        // ciphersize is written by the native call and decides how many bytes are copied back.
        var result = NativeMethods.Aes256GcmEncrypt(ptr, plaink, 0, plainsize, ciphk, 0, out ciphersize, addk, 0, aadsize);
        if (result)
        {
            CopyBack(ciphk, ref cipher, cipnersym, ciphersize);
            // The AAD buffer is copied back too, so any bytes the native code wrote there reach
            // the caller's aad array.
            CopyBack(addk, ref aad, aadsym, aadsize);
        }
        // Freed on both success and failure; on failure the caller's cipher and aad arrays are
        // left untouched.
        FreeUnmanaged(plaink);
        FreeUnmanaged(ciphk);
        FreeUnmanaged(addk);
        return result;
    }
    /// <summary>
    /// The plain array is passed to the native cipher-input parameter and the cipher array receives
    /// the output, with ciphersize set to the native output length; AAD is passed in but never
    /// copied back.
    /// </summary>
    public static bool DecryptWithTag(IntPtr ptr, byte[] plain, int plainsym, int plainsize, ref byte[] cipher, int cipnersym, out int ciphersize, byte[] aad, int aadsym, int aadsize)
    {
        var plaink = AllocUnmanaged(plain, plainsym, plainsize);
        var ciphk = AllocUnmanaged(cipher, cipnersym, plainsize);
        var addk = AllocUnmanaged(aad, aadsym, aadsize);

        var result = NativeMethods.Aes256GcmDecrypt(ptr, plaink, 0, plainsize, ciphk, 0, out ciphersize, addk, 0, aadsize);
        if (result)
            CopyBack(ciphk, ref cipher, cipnersym, ciphersize);
        FreeUnmanaged(plaink);
        FreeUnmanaged(ciphk);
        FreeUnmanaged(addk);
        return result;
    }
    // ホストに渡した配列を戻す
    private static void CopyBack(IntPtr key, ref byte[] data, int index, int size)
    {
        // Copies size bytes from the unmanaged buffer into data starting at index.
        Marshal.Copy(key, data, index, size);
    }
    // 配列をunsafe領域に確保する
    private static IntPtr AllocUnmanaged(byte[] data, int index, int size)
    {
        // The buffer is exactly size bytes, and only data[index..index+size) is copied in.
        var previous = Marshal.AllocHGlobal(size);
        Marshal.Copy(data, index, previous, size);
        return previous;
    }
    // unsafeを解放する
    private static void FreeUnmanaged(nint ptr)
    {
        Marshal.FreeHGlobal(ptr);
    }

    /// <summary>
    /// P/Invoke declarations using StdCall; the bool results are marshalled as one byte (I1) rather
    /// than a four-byte Win32 BOOL. Aes256GcmEncrypt2 and Aes256GcmDecrypt2 take no AAD arguments.
    /// </summary>
    struct NativeMethods
    {
        [DllImport("Runtime0.dll", EntryPoint = "CreateAes256GcmEncryptor", CallingConvention = CallingConvention.StdCall)]
        public static extern IntPtr CreateAes256GcmEncryptor();
        [DllImport("Runtime0.dll", EntryPoint = "CloseAes256GcmEncryptor", CallingConvention = CallingConvention.StdCall)]
        public static extern void CloseAes256GcmEncryptor(IntPtr handle);
        [DllImport("Runtime0.dll", EntryPoint = "SetAes256GcmKey", CallingConvention = CallingConvention.StdCall)]
        public static extern void SetAes256GcmKey(IntPtr handle, IntPtr key, int keyIndex, int keySize);
        [DllImport("Runtime0.dll", EntryPoint = "SetAes256GcmIV", CallingConvention = CallingConvention.StdCall)]
        public static extern void SetAes256GcmIV(IntPtr handle, IntPtr iv, int ivIndex, int ivSize);
        [DllImport("Runtime0.dll", EntryPoint = "Aes256GcmEncrypt", CallingConvention = CallingConvention.StdCall)][return: MarshalAs(UnmanagedType.I1)]
        public static extern bool Aes256GcmEncrypt(IntPtr handle, IntPtr plain, int plainIndex, int plainSize, IntPtr cipher, int cipherIndex, out int cipherSize, IntPtr aad, int aadIndex, int aadSize);
        [DllImport("Runtime0.dll", EntryPoint = "Aes256GcmEncrypt2", CallingConvention = CallingConvention.StdCall)] [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool Aes256GcmEncrypt2(IntPtr handle, IntPtr plain, int plainIndex, int plainSize, IntPtr cipher, int cipherIndex, out int cipherSize);
        [DllImport("Runtime0.dll", EntryPoint = "Aes256GcmDecrypt", CallingConvention = CallingConvention.StdCall)][return: MarshalAs(UnmanagedType.I1)]
        public static extern bool Aes256GcmDecrypt(IntPtr handle, IntPtr cipher, int cipherIndex, int cipherSize, IntPtr plain, int plainIndex, out int plainSize, IntPtr aad, int aadIndex, int aadSize);
        [DllImport("Runtime0.dll", EntryPoint = "Aes256GcmDecrypt2", CallingConvention = CallingConvention.StdCall)] [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool Aes256GcmDecrypt2(IntPtr handle, IntPtr cipher, int cipherIndex, int cipherSize, IntPtr plain, int plainIndex, out int plainSize);
    }
}
