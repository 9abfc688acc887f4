/*
 * Opens the device path in Endpoint as a Win32 handle, wraps it in an asynchronous FileStream for
 * the FrameChannel base, and closes the handle on disposal. Start must succeed before the base has
 * a Stream to work with. A failed open does not start the base and ends the channel through
 * RaiseFinished instead.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using Microsoft.Win32.SafeHandles;

internal sealed class DeviceStream : FrameChannel
{
    protected SafeFileHandle fileHandle;

    private bool disposed;

    /// <summary>
    /// Cleared after a failed open is logged and set again after a successful one, so repeated
    /// failed starts log one error per run of failures.
    /// </summary>
    private bool logOpenFailure = true;

    [DllImport("kernel32.dll", EntryPoint = "CreateFile", SetLastError = true)]
    private static extern SafeFileHandle CreateFile(string lpFileName, uint dwDesiredAccess, uint dwShareMode, nint lpSecurityAttributes, uint dwCreationDisposition, uint dwFlagsAndAttributes, nint hTemplateFile);

    public DeviceStream()
    {
    }

    public override void Start()
    {
        object syncRoot = base.SyncRoot;
        bool lockTaken = false;
        try
        {
            Monitor.Enter(syncRoot, ref lockTaken);
            // A share mode of zero asks for exclusive access, so the open fails while any other
            // handle to the device is open.
            this.fileHandle = DeviceStream.CreateFile(base.Endpoint, 3221225472u, 0u, IntPtr.Zero, 3u, 1073741824u, IntPtr.Zero);
            if (this.fileHandle.IsInvalid)
            {
                if (this.logOpenFailure)
                {
                    Serilog.Log.Logger.Error(ResourceStrings.GetString(-64306597));
                    this.logOpenFailure = false;
                }

                base.RaiseFinished();
                return;
            }

            this.logOpenFailure = true;
            this.Stream = new FileStream(this.fileHandle, FileAccess.ReadWrite, 65536, isAsync: true);
            base.Start();
        }
        finally
        {
            if (lockTaken)
            {
                Monitor.Exit(syncRoot);
            }
        }
    }

    protected override void ReleaseResources(bool disposing)
    {
        if (this.disposed)
        {
            return;
        }

        // Set before the base call so that any later call returns at once.
        this.disposed = true;
        base.ReleaseResources(disposing);
        if (disposing && this.fileHandle != null)
        {
            this.fileHandle.Close();
            this.fileHandle = null;
        }
    }
}
