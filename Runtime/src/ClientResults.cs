// The results of the client's calls. CommandRunner returns their numbers as the process exit
// code, so Success is 0. The Linux client reports a received answer as Ok, the Windows client as
// Success: both are the one value that prints the answer.

public enum ExitCode
{
    Success,
    Ok = Success,
    Timeout,
    CommunicationError
}

public enum ControlCenterStatus
{
    Success,
    Ok = Success,
    Timeout,
    CommunicationError
}

public enum AnonymousIdResult
{
    Success,
    LocalClientIsNotReady,
    Timeout,
    NotStarted,
    Rejected,
    Failed,
    CommunicationError
}

public enum ExportResult
{
    Success,
    Failed,
    Timeout,
    CommunicationError
}

public enum AssistanceEligibility
{
    Success,
    LocalClientIsNotReady,
    Timeout,
    Failed,
    CommunicationError
}

public enum AssistanceStatus
{
    Success,
    LocalClientIsNotReady,
    Timeout,
    Failed,
    CommunicationError
}

public enum RequestResult
{
    Success,
    LocalClientIsNotReady,
    Timeout,
    RequestAssistanceNotInteractive,
    Failed,
    Rejected,
    CommunicationError
}

public enum CloseResult
{
    Success,
    LocalClientIsNotReady,
    Timeout,
    RequestAssistanceNotInteractive,
    Failed,
    Rejected,
    CommunicationError
}

/// <summary>
/// The result of setting the offline password.
/// </summary>
public enum DisplayKind
{
    Success,
    ClientNotReady,
    WeakPassword,
    NotAdministrator
}

/// <summary>
/// The result of clearing the offline password.
/// </summary>
public enum CertificateInfo
{
    Success,
    ClientNotReady,
    NotAdministrator,
    UseOnlyOverlappedIO = Success,
    NoDelay = ClientNotReady
}
