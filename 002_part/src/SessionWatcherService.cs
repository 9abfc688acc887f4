/*
 * Hosted service that watches Windows session changes through an EtwTraceConsumer on a
 * long-running background task and passes them to subscribers as SessionChangeEventArgs.
 * StartAsync creates the cancellation source and launches RunMonitor, which starts the consumer
 * and blocks in Process until that token is cancelled. The consumer calls OnSessionChange, which
 * drops session -1, maps the code and raises statusChanged. Subscribers are added and removed
 * without locks through compare-exchange loops. StopAsync only signals cancellation, and Dispose
 * also disposes the source and the consumer.
 */
using BrandingResources;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using System;
using System.IO.Pipes;
using System.Linq;
using System.Net.Sockets;
using System.Runtime.Versioning;
using System.Security.AccessControl;
using System.Security.Principal;
using System.ServiceProcess;
using System.Threading;
using System.Threading.Tasks;

[SupportedOSPlatform("windows")]
public sealed class SessionWatcherService : IHostedService, IStatusNotifier, IDisposable
{
    private ILogger<SessionWatcherService> logger;
    /// <summary>
    /// Points at the consumer owned by the using in RunMonitor and stays set after that using
    /// disposes it.
    /// </summary>
    private EtwTraceConsumer sessionMonitor;
    private Task monitorTask;
    private CancellationTokenSource cancellation;
    private bool disposed = false;
    /// <summary>
    /// Backing delegate list, changed only through the compare-exchange loops below.
    /// </summary>
    private EventHandler<SessionChangeEventArgs> statusChanged;

    public SessionWatcherService(ILogger<SessionWatcherService> logger)
    {
        this.logger = logger;
    }

    public void SubscribeStatusChanged(EventHandler<SessionChangeEventArgs> handler)
    {
        // Reads the list, builds a combined copy and swaps it in only if no other thread changed
        // the field in the meantime. Otherwise it retries with the value that thread stored, so
        // concurrent subscribers are not lost. Adding the same handler twice registers it twice.
        EventHandler<SessionChangeEventArgs> current = statusChanged;
        EventHandler<SessionChangeEventArgs> original;
        do
        {
            original = current;
            EventHandler<SessionChangeEventArgs> combined = (EventHandler<SessionChangeEventArgs>)Delegate.Combine(original, handler);
            current = Interlocked.CompareExchange(ref statusChanged, combined, original);
        }
        while (current != original);
    }

    public void UnsubscribeStatusChanged(EventHandler<SessionChangeEventArgs> handler)
    {
        EventHandler<SessionChangeEventArgs> current = statusChanged;
        EventHandler<SessionChangeEventArgs> original;
        do
        {
            original = current;
            // Delegate.Remove drops the last matching occurrence. A handler that is not present
            // leaves the list unchanged, and removing the only handler leaves null.
            EventHandler<SessionChangeEventArgs> remaining = (EventHandler<SessionChangeEventArgs>)Delegate.Remove(original, handler);
            current = Interlocked.CompareExchange(ref statusChanged, remaining, original);
        }
        while (current != original);
    }

    public Task StartAsync(CancellationToken cancellationToken)
    {
        logger.LogInformation(StringTable.Lookup(998832892));

        // The token is handed both to StartNew and to Process. If it is cancelled before the task
        // starts, RunMonitor never runs.
        cancellation = new CancellationTokenSource();

        // Start monitoring on a background thread
        monitorTask = Task.Factory.StartNew(RunMonitor, cancellation.Token, TaskCreationOptions.LongRunning, TaskScheduler.Default);

        return Task.CompletedTask;
    }

    private void RunMonitor()
    {
        try
        {
            // Create monitor
            using EtwTraceConsumer consumer = new EtwTraceConsumer(OnSessionChange);
            // Stored in the field so that Dispose can reach the consumer from another thread.
            sessionMonitor = consumer;

            // If Start fails, the task ends after logging without processing any events.
            if (!sessionMonitor.Start())
            {
                logger.LogError(StringTable.Lookup(998832854));
                return;
            }

            // Run until cancelled
            sessionMonitor.Process(cancellation.Token);
        }
        catch (Exception ex)
        {
            // Exceptions are logged here, so the background task completes instead of faulting.
            logger.LogError(ex, StringTable.Lookup(998832411));
        }
    }

    private void OnSessionChange(int sessionId, SessionChangeCode code)
    {
        // Callbacks for session -1 are dropped without logging or raising the event.
        if (sessionId == -1)
        {
            return;
        }

        var reason = ToSessionChangeReason(code);

        logger.LogInformation(StringTable.Lookup(998832508), reason, sessionId);

        // Raise event for handlers
        statusChanged?.Invoke(this, new SessionChangeEventArgs(reason, sessionId));
    }

    private SessionChangeReason ToSessionChangeReason(SessionChangeCode code)
    {
        // Unlisted codes are cast through their integer value instead of throwing. For example, a
        // code whose value is 42 becomes (SessionChangeReason)42.
        return code switch
        {
            SessionChangeCode.ConsoleConnect => SessionChangeReason.ConsoleConnect,
            SessionChangeCode.ConsoleDisconnect => SessionChangeReason.ConsoleDisconnect,
            SessionChangeCode.RemoteConnect => SessionChangeReason.RemoteConnect,
            SessionChangeCode.RemoteDisconnect => SessionChangeReason.RemoteDisconnect,
            SessionChangeCode.SessionLogon => SessionChangeReason.SessionLogon,
            SessionChangeCode.SessionLogoff => SessionChangeReason.SessionLogoff,
            SessionChangeCode.SessionLock => SessionChangeReason.SessionLock,
            SessionChangeCode.SessionUnlock => SessionChangeReason.SessionUnlock,
            SessionChangeCode.SessionRemoteControl => SessionChangeReason.SessionRemoteControl,
            _ => (SessionChangeReason)((int)code),
        };
    }

    public Task StopAsync(CancellationToken cancellationToken)
    {
        logger.LogInformation(StringTable.Lookup(998832563));

        // Only signals cancellation and does not wait for the monitor task. The null check covers
        // a stop before any start.
        cancellation?.Cancel();

        return Task.CompletedTask;
    }

    public void Dispose()
    {
        // The flag makes repeat calls skip the cleanup.
        if (!disposed)
        {
            cancellation?.Cancel();
            cancellation?.Dispose();
            sessionMonitor?.Dispose();
            disposed = true;
        }
        GC.SuppressFinalize(this);
    }
}
