using System;
using System.Runtime.Versioning;
using System.Threading;

/// <summary>
/// Stand-in for the consumer of the Windows event trace (ETW) that reports session changes to
/// SessionWatcherService. ETW is a Windows host that these machines lack and its trace
/// session is not in the parts, so it is not rebuilt: Start reports that no trace could be
/// opened (the service logs that and keeps running), and no session change is ever reported.
/// </summary>
[SupportedOSPlatform("windows")]
public sealed class EtwTraceConsumer : IDisposable
{
    private readonly Action<int, SessionChangeCode> onSessionChange;

    public EtwTraceConsumer(Action<int, SessionChangeCode> onSessionChange)
    {
        this.onSessionChange = onSessionChange;
    }

    public bool Start()
    {
        return false;
    }

    /// <summary>
    /// Delivers the trace's events to the callback until the token is cancelled.
    /// </summary>
    public void Process(CancellationToken token)
    {
        token.WaitHandle.WaitOne();
    }

    public void Dispose()
    {
    }
}
