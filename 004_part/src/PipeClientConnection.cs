/*
 * Connects a named-pipe client under SyncRoot. On success it hands the pipe to the base channel as
 * its Stream and starts it; if the handle is invalid it raises Finished instead.
 */
using System.IO.Pipes;
using System.Runtime.Versioning;
using System.Threading;
using Serilog;

[SupportedOSPlatform("windows")]
internal sealed partial class PipeClientConnection : FrameChannel
{
	protected NamedPipeClientStream pipeStream;

	private bool disposed;

	/// <summary>
	/// Cleared after a failure is logged, so repeated failed starts log only once. The next
	/// successful connection sets it again.
	/// </summary>
	private bool logConnectFailure = true;

	public PipeClientConnection()
	{
	}

	public override void Start()
	{
		object obj = SyncRoot;
		bool flag = false;
		try
		{
			System.Threading.Monitor.Enter(obj, ref flag);
			pipeStream = new NamedPipeClientStream(ResourceStrings.GetString(-64297785), GetEndpoint(), PipeDirection.InOut, PipeOptions.Asynchronous);
			pipeStream.Connect();
			if (pipeStream.SafePipeHandle.IsInvalid)
			{
				if (logConnectFailure)
				{
					Log.Logger.Error(ResourceStrings.GetString(-64306597));
					logConnectFailure = false;
				}
				RaiseFinished();
			}
			else
			{
				logConnectFailure = true;
				Stream = pipeStream;
				base.Start();
			}
		}
		finally
		{
			if (flag)
			{
				System.Threading.Monitor.Exit(obj);
			}
		}
	}

	/// <summary>
	/// The disposed flag turns repeat calls into no-ops. The pipe is closed only on the disposing
	/// path, and only after the base has released its resources.
	/// </summary>
	protected override void ReleaseResources(bool disposing)
	{
		if (!disposed)
		{
			disposed = true;
			base.ReleaseResources(disposing);
			if (disposing && pipeStream != null)
			{
				pipeStream.Close();
				pipeStream = null;
			}
		}
	}
}
