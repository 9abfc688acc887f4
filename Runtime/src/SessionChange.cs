using System;
using System.ServiceProcess;

/// <summary>
/// The session changes a trace reports, numbered as the WTS session-change codes (and as
/// SessionChangeReason), so codes without a name here pass through by number.
/// </summary>
public enum SessionChangeCode
{
    ConsoleConnect = 1,
    ConsoleDisconnect = 2,
    RemoteConnect = 3,
    RemoteDisconnect = 4,
    SessionLogon = 5,
    SessionLogoff = 6,
    SessionLock = 7,
    SessionUnlock = 8,
    SessionRemoteControl = 9
}

/// <summary>
/// One session change: what happened, to which session.
/// </summary>
public class SessionChangeEventArgs : EventArgs
{
    public SessionChangeEventArgs(SessionChangeReason reason, int sessionId)
    {
        Reason = reason;
        SessionId = sessionId;
    }

    public SessionChangeReason Reason { get; }

    public int SessionId { get; }
}

/// <summary>
/// Raises the session changes to its subscribers (SessionWatcherService).
/// </summary>
public interface IStatusNotifier
{
    void SubscribeStatusChanged(EventHandler<SessionChangeEventArgs> handler);

    void UnsubscribeStatusChanged(EventHandler<SessionChangeEventArgs> handler);
}
