/// <summary>
/// Connects to a named pipe for two-way asynchronous I/O, hands the stream to PipeClientBase
/// through _clientPipe and base.Connect, and closes it when disposed.
/// </summary>
[System.Runtime.Versioning.SupportedOSPlatform("windows")]
internal sealed class PipeClient : PipeClientBase
{
    protected System.IO.Pipes.NamedPipeClientStream? pipeClient;
    private bool disposedValue = false;
    private bool _isTheFirstTimeConnectied = true;

    public PipeClient()
    {
    }
    public override void Connect()
    {
        var lockObj = _lock!;
        var lockWasTaken = false;
        try {
            // Connect runs under _lock; lockWasTaken makes the finally block release the monitor
            // only if Enter succeeded.
            System.Threading.Monitor.Enter(lockObj, ref lockWasTaken);
            pipeClient = new System.IO.Pipes.NamedPipeClientStream(ResourceStringLoader.GetString(1742153213), GetPipeName(), System.IO.Pipes.PipeDirection.InOut, System.IO.Pipes.PipeOptions.Asynchronous);
            // The parameterless Connect waits with no timeout until the server side is available,
            // while the lock is still held.
            pipeClient.Connect();
            if (pipeClient.SafePipeHandle.IsInvalid) {
                if (_isTheFirstTimeConnectied) {
                    Serilog.Log.Logger.Error(ResourceStringLoader.GetString(1742146503)); // only log the first time
                    _isTheFirstTimeConnectied = false;
                }

                ForceDisconnect();
                return;
            }

            // Resetting the flag on success lets the next run of failures log once again.
            _isTheFirstTimeConnectied = true;
            _clientPipe = pipeClient;
            base.Connect();
        } finally {
            if (lockWasTaken) {
                System.Threading.Monitor.Exit(lockObj);
            }
        }
    }
    protected override void Dispose(bool disposing)
    {
        if (!disposedValue) {
            disposedValue = true;
            // Base cleanup runs first, and the pipe is closed only on explicit disposal, not from
            // a finalizer.
            base.Dispose(disposing);

            if (disposing) {
                if (pipeClient != null) {
                    pipeClient.Close();
                    pipeClient = null;
                }
            }
        }
    }
}
