using System;

/// <summary>
/// The client of the resident runtime (001 <c>DrawEngineHost</c>): <see cref="CommandRunner"/>
/// maps each command to one of these calls, and <c>Bootstrapper</c> starts, stops and disposes it.
/// <see cref="AssistanceClient"/> talks to the runtime over its pipe on Linux,
/// <see cref="RemoteAssistanceClient"/> over window messages on Windows.
/// </summary>
internal abstract class ClientBase : IDisposable
{
    public abstract void Connect();

    public abstract void Disconnect();

    public abstract void Start();

    public abstract void Stop();

    public abstract void Restart();

    public abstract void Reload();

    public abstract void Refresh();

    public abstract void ShowStatus();

    public abstract ExitCode GetExitCode(out int value);

    public abstract ControlCenterStatus GetControlCenterStatus(out int value);

    public abstract AnonymousIdResult GetAnonymousId(out string value);

    public abstract ExportResult Export(string[] arguments);

    public abstract AssistanceEligibility GetAssistanceEligibility(out int value);

    public abstract AssistanceStatus GetAssistanceStatus(out int value);

    public abstract CloseResult Check();

    public abstract RequestResult SendRequest(string[] arguments);

    public abstract DisplayKind GetDisplayKind(string password);

    public abstract CertificateInfo GetCertificateInfo();

    public abstract void Dispose();
}
