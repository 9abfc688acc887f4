/*
 * Opens a named-pipe client and hands it to the StreamTransport base as its stream. Connect runs
 * under syncRoot, builds the pipe from a decoded server name and GetAddress, and blocks until a
 * server accepts. Dispose2 disposes the base before closing the pipe and runs only once.
 */
using Serilog;
using System.IO.Pipes;
using System.Runtime.Versioning;

[SupportedOSPlatform("windows")]
internal sealed partial class PipeClientConnection : StreamTransport
{
    protected NamedPipeClientStream pipeClient;
    private bool _disposed;
    private bool _errorLog = true;

    public override void Connect()
    {
        lock (syncRoot)
        {
            this.pipeClient = new NamedPipeClientStream(ResourceStringDecoder.DecodeString(923210859), this.GetAddress(), PipeDirection.InOut, PipeOptions.Asynchronous);
            this.pipeClient.Connect();

            // _errorLog keeps a run of failed attempts down to one error entry, and a later
            // success sets it back to true so the next failure is logged again.
            if (pipeClient.SafePipeHandle.IsInvalid)
            {
                if (_errorLog)
                {
                    Log.Logger.Error(ResourceStringDecoder.DecodeString(923207996));
                    _errorLog = false;
                }

                this.RaiseClosed();
                return;
            }

            _errorLog = true;
            stream = this.pipeClient;
            base.Connect();
        }
    }

    protected override void Dispose2(bool disposing)
    {
        if (!_disposed)
        {
            _disposed = true;
            base.Dispose2(disposing);

            if (disposing)
            {
                if (pipeClient != null)
                {
                    pipeClient.Close();
                    pipeClient = null;
                }
            }
        }
    }
}
