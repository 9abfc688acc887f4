using System;

/// <summary>
/// The API of the resident runtime (003 <c>ComApi</c> and <c>ny</c>, 004 <c>RuntimeService</c>):
/// clients call it, and the runtime's messages come back through <see cref="TVMessage"/>.
/// </summary>
public abstract class RuntimeService : IDisposable
{
    public AppEventCallback TVMessage;

    public event AppEventCallback cff
    {
        add { TVMessage += value; }
        remove { TVMessage -= value; }
    }

    public abstract void Start();

    public abstract void LogMessage(string message, DateTime start, DateTime end, bool enabled);

    public abstract void ReportError(string message);

    public abstract void NotifyReady();

    public abstract void SendTransfer(byte[] value, bool flag);

    public abstract void NotifyFinished();

    public abstract void SendStatus(bool flag, string first, string second, string third);

    public abstract void SetConnected(bool connected);

    public abstract void NotifyIdle();

    public abstract void SendInitialState();

    public abstract void SendData(byte[] bytes);

    public abstract void SendFlag(bool enabled, string label = "");

    public abstract void Dispose();

    public void __n93770b82a741c2f707ee500e() => Start();

    public void __n59b2df36233783a5175fc9ba() => SendInitialState();

    public void __nc9d9f8811dd63989abb31a1b() => NotifyReady();

    public void __ndc54ebce2db33c7d61b1019c() => NotifyFinished();

    public void __nbc2fdca1fd56f5c7e74872ee(bool flag, string name, string email, string code) => SendStatus(flag, name, email, code);

    public void __nec0d4d9ecfa508a0a870b558(bool connected) => SetConnected(connected);

    public void __n2cd43990c48bf8101542b061(string file, DateTime from, DateTime until, bool enabled) => LogMessage(file, from, until, enabled);

    public void __nedc9668c411eddb2213a7ef1(string connection) => SendFlag(false, connection);
}

public delegate void AppEventCallback(AppEventKind kind, object payload);

/// <summary>
/// The kinds of message the runtime sends (003 <c>ComApiMessageType</c>).
/// </summary>
public enum AppEventKind
{
    Error,
    ServerConnection,
    AnonymousChanged,
    SupervisorsList,
    SupervisorListVisibility,
    RuntimeAccessAuthorizationRequest,
    DeviceCanRequestAssistanceNotify,
    RequestAssistanceIntialValue,
    DeviceRequireInfoForAssistanceRequestNotify,
    DeviceOpenRequestAssistanceNoInteractiveReply,
    DeviceCloseRequestAssistanceNoInteractiveReply,
    ConnectionLogsNoInteractiveExportCompleted,
    DeviceCloseRequestAssistanceReply
}

/// <summary>
/// A user connected to this device (003 <c>Supervisor</c>): connection id, name, detail, status.
/// </summary>
public class UserEntry
{
    public string bel;
    public string bem;
    public string ben;
    public UserStatus beo;
}

public enum UserStatus
{
    None,
    ClientCommandConnection
}

/// <summary>
/// The window-message commands of the runtime (003 <c>Command</c>); the values are written to
/// the parameter file.
/// </summary>
public enum HostCommand
{
    OnTop,
    Connect,
    Disconnect,
    Quit,
    IsRuntimeConnected,
    IsRuntimeConnectedReply,
    IsControlCenterConnected,
    IsControlCenterConnectedReply,
    ShowKeyboard,
    HideKeyboard,
    ShowChat,
    HideChat,
    ExportConnectionLog,
    ExportConnectionLogReply,
    GetAnonymousID,
    GetAnonymousIDReply,
    GetAnonymousPassword,
    GetAnonymousPasswordReply,
    CanRequestAssistance,
    CanRequestAssistanceReply,
    RequestAssistance,
    RequestAssistanceReply,
    CloseAssistance,
    CloseAssistanceReply,
    RequestAssistanceStatusRequest,
    RequestAssistanceStatusReply,
    InstallUSB,
    UninstallUSB
}
