using System.Runtime.InteropServices;

/// <summary>
/// The libc calls of 003 <c>InotifyWatcher</c>: a POSIX message queue.
/// </summary>
internal static partial class NativeMethods
{
    [DllImport("libc", EntryPoint = "mq_open", CharSet = CharSet.Ansi)]
    internal static extern int MqOpen64(string name, int flags, int mode, ref WideRect attributes);

    [DllImport("libc", EntryPoint = "mq_open", CharSet = CharSet.Ansi)]
    internal static extern int MqOpen32(string name, int flags, int mode, ref IntRect attributes);

    [DllImport("libc", EntryPoint = "mq_timedsend")]
    internal static extern int MqTimedSend64(int queue, byte[] data, nint length, uint priority, ref Timestamp64 timeout);

    [DllImport("libc", EntryPoint = "mq_timedsend")]
    internal static extern int MqTimedSend(int queue, byte[] data, nint length, uint priority, ref Timestamp32 timeout);

    [DllImport("libc", EntryPoint = "mq_receive")]
    internal static extern int MqReceive(int queue, byte[] buffer, nint length, out uint priority);

    /// <summary>
    /// struct mq_attr of a 64-bit process: flags, most messages, message size, current messages,
    /// then four reserved longs.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 64)]
    internal struct WideRect
    {
        public long Left;
        public long Top;
        public long Right;
        public long Bottom;
    }

    /// <summary>
    /// struct mq_attr of a 32-bit process.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 32)]
    internal struct IntRect
    {
        public int Left;
        public int Top;
        public int Right;
        public int Bottom;
    }

    /// <summary>
    /// struct timespec of a 64-bit process: an absolute time on the realtime clock.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct Timestamp64
    {
        public ulong Seconds;
        public long Nanoseconds;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct Timestamp32
    {
        public uint Seconds;
        public int Nanoseconds;
    }
}

/// <summary>
/// The interface ioctl of 003 <c>LinuxNetwork</c>, which imports it under this name.
/// </summary>
internal static class dje_zUSDEL6J25XYMMT5B5ZF3DJGS96WQ_ejd
{
    [DllImport("libc", EntryPoint = "ioctl")]
    internal static extern int Ioctl(int descriptor, nuint command, ref InterfaceRequest request);

    /// <summary>
    /// struct ifreq: the interface name, then the address union read as a sockaddr_in.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Size = 40)]
    internal struct InterfaceRequest
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
        public string Name;
        public InterfaceAddress Address;
    }

    /// <summary>
    /// struct sockaddr_in: family, port, the IPv4 address in network byte order, eight zero bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct InterfaceAddress
    {
        public ushort Family;
        public ushort Port;
        public uint dje_z9AGQF2ZMEB5JXXZ_ejd;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public byte[] dje_zMCWWU9BBT27TSP2_ejd;
    }
}
