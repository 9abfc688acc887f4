using System.Runtime.InteropServices;

// The payloads that the runtime sends back, laid out as the requests are (PipeRequests.cs);
// HostController hands them to TVMessage boxed as these types.

public enum RemoteControlResult
{
    Success
}

public enum RequestAssistanceNoInteractiveResult
{
    Success
}

public enum CloseAssistanceNoInteractiveResult
{
    Success
}

/// <summary>
/// The device's anonymous id and its number of connections, as integer text while connected.
/// </summary>
[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
public struct StatusChangedEventArgs
{
    public bool Connected;

    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
    public string inParameter1;

    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
    public string inParameter2;
}

public struct DeviceCanRequestAssistanceNotify
{
    public bool CanRequestAssistance;
}

public struct RequestAssistanceIntialValue
{
    public bool RequireInteractiveAllowAssistance;
}

public struct DeviceRequireInfoForAssistanceRequestNotify
{
    public bool RequireInfo;
}

public struct DeviceOpenRequestAssistanceNoInteractiveReply
{
    public RequestAssistanceNoInteractiveResult Result;
}

public struct ConnectionHolder
{
    public CloseAssistanceNoInteractiveResult Result;
}

/// <summary>
/// One entry of the supervisors list on the pipe; the list is a run of these.
/// </summary>
[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
internal struct SupervisorRecord
{
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
    public string bel;

    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
    public string bem;

    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
    public string ben;

    public UserStatus beo;
}
