using System;
using System.Runtime.InteropServices;

// The payloads that HostController sends to the runtime, laid out by StructMarshaler: strings and
// byte arrays are held inline at a fixed size (MessagePacker.SerializePayload).

/// <summary>
/// Code 39: export the connection log of [cnb, cnc] to the file cna.
/// </summary>
[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
internal struct LogRecord
{
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
    public string cna;

    public DateTime cnb;

    public DateTime cnc;
}

/// <summary>
/// Code 24: an error code and its message.
/// </summary>
[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
internal struct ErrorReport
{
    public int brw;

    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
    public string brx;
}

/// <summary>
/// Code 50: a block of 1024 bytes and a flag.
/// </summary>
[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
internal struct TransferPacket
{
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1024)]
    public byte[] bpn;

    public bool bpo;
}

/// <summary>
/// Code 51: a block of 1024 bytes.
/// </summary>
[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
internal struct DataPacket
{
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1024)]
    public byte[] bup;
}

/// <summary>
/// Code 52: the requester's name, email and session code of an assistance request.
/// </summary>
[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
internal struct TraceEntry
{
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
    public string clx;

    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
    public string cly;

    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
    public string clz;
}

/// <summary>
/// Code 61: a flag and the connection it applies to.
/// </summary>
[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
internal struct ToggleState
{
    public bool IsEnabled;

    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
    public string Label;
}
