/*
 * Connects the host to a PipeClientBase and translates each overridden call into a CommandCode
 * sent through __ne2a2ab2d832a49422a6433ac, usually with a small struct payload. Start subscribes
 * to the pipe's message, notify and open events and calls __n3b4038f28ce9862e1dee37e0. It then
 * starts a background watchdog that calls it again every second while czt() returns false. Every
 * open resends the initial state, so a reconnected peer gets the same commands as the first one.
 * Notifications run the registered shutdown callbacks. Dispose stops the watchdog, detaches the
 * handlers and disposes the pipe.
 */
using Serilog;
using System;
using System.Runtime.Versioning;
using System.Threading;

sealed partial class HostController : ny, IDisposable
{
    public delegate void ShutdownCallback();
    /// <summary>
    /// A multicast delegate that AddShutdownCallback and RemoveShutdownCallback change without
    /// locking. It is null when nothing is registered.
    /// </summary>
    ShutdownCallback shutdownCallback = null;

    /// <summary>
    /// Makes command 23 go out only on the first open, even though the pipe may reopen many times.
    /// </summary>
    bool openReported = false;
    bool disposed = false;
    Thread watchdogThread = null;
    /// <summary>
    /// Owned by this controller and disposed in DisposeCore.
    /// </summary>
    readonly PipeClientBase pipe = null;
    bool logEnabled;
    bool statusFlag;
    /// <summary>
    /// Set on each open and cleared after the first notification, so the notification log line
    /// appears once per open.
    /// </summary>
    bool pendingNotifyLog;

    public HostController(PipeClientBase client)
    {
        pipe = client;
        logEnabled = true;
        statusFlag = true;
        pendingNotifyLog = true;
    }

    public void AddShutdownCallback(ShutdownCallback callback)
    {
        ShutdownCallback current = shutdownCallback;
        ShutdownCallback previous;
        // Compare-and-swap loop. If another thread changed the field after it was read,
        // CompareExchange returns that newer value, and the loop combines again on top of it. For
        // example, if A and B both read null, only one swap succeeds and the other retries with
        // the winner's delegate.
        do
        {
            previous = current;
            ShutdownCallback combined = Delegate.Combine(previous, callback) as ShutdownCallback;
            current = Interlocked.CompareExchange(ref shutdownCallback, combined, previous);
        } while (object.ReferenceEquals(current, previous) == false);
    }

    public void RemoveShutdownCallback(ShutdownCallback callback)
    {
        ShutdownCallback current = shutdownCallback;
        ShutdownCallback previous;
        do
        {
            previous = current;
            // Delegate.Remove drops the last occurrence of callback. If callback is not
            // registered, the value is unchanged; removing the only entry leaves null.
            ShutdownCallback reduced = Delegate.Remove(previous, callback) as ShutdownCallback;
            current = Interlocked.CompareExchange(ref shutdownCallback, reduced, previous);
        } while (object.ReferenceEquals(current, previous) == false);
    }

    public override void Start()
    {
        // New delegates are created here and again in DisposeCore. Delegate equality compares
        // target and method, so the later removal still matches.
        pipe.czn(new PipeClientBase.MessageHandler(HandleHostCallback));
        pipe.czr(new PipeClientBase.VoidHandler(HandleNotified));
        pipe.czp(new PipeClientBase.VoidHandler(HandleOpened));
        pipe.czw(ResourceStringLoader.GetString(1742148683) + BrandingResources.AppResources.RuntimeAppName);
        pipe.__n3b4038f28ce9862e1dee37e0();
        // Polls once per second until disposed becomes true. After disposal it exits within about
        // one sleep, which keeps well under the 5-second Join in DisposeCore.
        watchdogThread = new Thread(() =>
        {
            while (disposed == false)
            {
                if (pipe.czt() == false)
                    pipe.__n3b4038f28ce9862e1dee37e0();
                Thread.Sleep(1000);
            }
        });
        watchdogThread.IsBackground = true;
        watchdogThread.Start();
    }

    void HandleOpened()
    {
        pendingNotifyLog = true;
        Log.Logger.Information(ResourceStringLoader.GetString(1742148667));
        // Runs on every open, not just the first, so a reconnect sends the five initial commands
        // again.
        SendInitialState();
        if (!openReported)
        {
            openReported = true;
            pipe.__ne2a2ab2d832a49422a6433ac((CommandCode)23, null);
        }
    }

    void HandleNotified()
    {
        if (pendingNotifyLog)
        {
            Log.Logger.Information(ResourceStringLoader.GetString(1742148619));
            pendingNotifyLog = false;
        }
        // Invokes every registered callback in the order it was added.
        if (shutdownCallback != null)
            shutdownCallback();
    }

    public override void LogMessage(string message, DateTime start, DateTime end, bool enabled)
    {
        logEnabled = enabled;
        LogRecord record = new LogRecord()
        {
            cna = message,
            cnb = start,
            cnc = end
        };
        // Sends command 39 with the message and time range. The enabled value is stored locally
        // and not sent.
        pipe.__ne2a2ab2d832a49422a6433ac((CommandCode)39, record);
    }

    [SupportedOSPlatform("windows")]
    public override void ReportError(string message)
    {
        ErrorReport report;
        report = default(ErrorReport);
        // The uint from NativeHandles.ash() is reinterpreted as int, so values above int.MaxValue
        // turn negative. For example, 0x80004005 becomes -2147467259.
        uint code = NativeHandles.ash();
        report.brw = (int)code;
        report.brx = message;
        pipe.__ne2a2ab2d832a49422a6433ac((CommandCode)24, report);
    }

    public override void NotifyReady()
    {
        pipe.__ne2a2ab2d832a49422a6433ac((CommandCode)1, null);
    }

    public override void SendTransfer(byte[] value, bool flag)
    {
        TransferPacket packet;
        packet = default(TransferPacket);
        packet.bpn = value;
        packet.bpo = flag;
        pipe.__ne2a2ab2d832a49422a6433ac((CommandCode)50, packet);
    }

    public override void NotifyFinished()
    {
        pipe.__ne2a2ab2d832a49422a6433ac((CommandCode)2, null);
    }

    public override void SendStatus(bool flag, string first, string second, string third)
    {
        statusFlag = flag;
        TraceEntry entry;
        entry = default(TraceEntry);
        entry.clx = first;
        entry.cly = second;
        entry.clz = third;
        pipe.__ne2a2ab2d832a49422a6433ac((CommandCode)52, entry);
    }

    public override void SetConnected(bool connected)
    {
        statusFlag = connected;
        pipe.__ne2a2ab2d832a49422a6433ac((CommandCode)56, null);
    }

    public override void NotifyIdle()
    {
        pipe.__ne2a2ab2d832a49422a6433ac((CommandCode)12, null);
    }

    /// <summary>
    /// Five payload-less commands in a fixed order. HandleOpened also calls this after every open.
    /// </summary>
    public override void SendInitialState()
    {
        pipe.__ne2a2ab2d832a49422a6433ac((CommandCode)10, null);
        pipe.__ne2a2ab2d832a49422a6433ac((CommandCode)29, null);
        pipe.__ne2a2ab2d832a49422a6433ac((CommandCode)58, null);
        pipe.__ne2a2ab2d832a49422a6433ac((CommandCode)64, null);
        pipe.__ne2a2ab2d832a49422a6433ac((CommandCode)67, null);
    }

    public override void SendData(byte[] bytes)
    {
        DataPacket payload;
        payload = default(DataPacket);
        payload.bup = bytes;
        pipe.__ne2a2ab2d832a49422a6433ac((CommandCode)51, payload);
    }

    /// <summary>
    /// label defaults to an empty string, so a flag without a label still sends a non-null Label.
    /// </summary>
    public override void SendFlag(bool enabled, string label = "")
    {
        ToggleState state;
        state = default(ToggleState);
        state.IsEnabled = enabled;
        state.Label = label;
        pipe.__ne2a2ab2d832a49422a6433ac((CommandCode)61, state);
    }

    public override void Dispose()
    {
        // SuppressFinalize follows the standard dispose pattern; DisposeCore does the actual work.
        DisposeCore(true);
        GC.SuppressFinalize(this);
    }

    void DisposeCore(bool disposing)
    {
        if (disposed == false)
        {
            // Setting the flag first makes a second Dispose a no-op. It also ends the watchdog
            // loop, which reads the same flag.
            disposed = true;
            if (disposing)
            {
                if (watchdogThread != null)
                {
                    // Waits up to 5 seconds for the watchdog. The reference is cleared whether or
                    // not the thread has ended.
                    watchdogThread.Join(5000);
                    watchdogThread = null;
                }
                pipe.czo(new PipeClientBase.MessageHandler(HandleHostCallback));
                pipe.czs(new PipeClientBase.VoidHandler(HandleNotified));
                pipe.czq(new PipeClientBase.VoidHandler(HandleOpened));
                pipe.Dispose();
            }
        }
    }
}
