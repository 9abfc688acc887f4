/*
 * Serialises framed messages onto a stream from any thread without blocking the caller. Each
 * WriteMessage call chains one more continuation onto a single task, so frames reach the stream in
 * the order the calls took the lock and never interleave. Dispose stops new writes, waits a
 * bounded time for the chain to drain and then disposes the stream. Failures inside the background
 * writes are appended to a log file instead of being thrown.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading.Tasks;

internal sealed class AsyncMessageWriter : IDisposable
{
	private readonly Stream stream;

	private bool disposed;

	private readonly object syncRoot = new object();

	private Task pendingWrite = Task.CompletedTask;

	public AsyncMessageWriter(Stream stream)
	{
		this.stream = stream ?? throw new ArgumentNullException(ResourceStringDecoder.DecodeString(923210283));
	}

	/// <summary>
	/// After Dispose this returns null, because Dispose clears the field.
	/// </summary>
	public Task GetPendingWrite()
	{
		return pendingWrite;
	}

	public void WriteMessage(MessageKind kind, byte[] payload)
	{
		lock (syncRoot)
		{
			if (disposed)
			{
				throw new ObjectDisposedException(ResourceStringDecoder.DecodeString(923210272));
			}
			// ContinueWith runs whether or not the previous write faulted; since WriteMessageCore
			// catches its own exceptions, one failed frame does not stop later ones.
			pendingWrite = pendingWrite.ContinueWith(delegate
			{
				WriteMessageCore(kind, payload);
			});
		}
	}

	public void Dispose()
	{
		Task task;
		lock (syncRoot)
		{
			if (disposed)
			{
				return;
			}
			disposed = true;
			task = pendingWrite;
			pendingWrite = null;
		}
		// The wait happens outside the lock so that a running write is not held up. The stream is
		// disposed once the wait returns, whether or not the chain finished within the limit.
		WaitForPendingWrite(task);
		stream.Dispose();
	}

	/// <summary>
	/// Frame layout: a 4-byte kind, then a 4-byte payload length, then the payload, all in
	/// BitConverter's machine byte order. For example, a 3-byte payload produces an 11-byte frame.
	/// A null payload throws here and is logged by the catch.
	/// </summary>
	private void WriteMessageCore(MessageKind kind, byte[] payload)
	{
		try
		{
			byte[] kindBytes = BitConverter.GetBytes((int)kind);
			WriteBytes(kindBytes);
			byte[] lengthBytes = BitConverter.GetBytes(payload.Length);
			WriteBytes(lengthBytes);
			WriteBytes(payload);
			stream.Flush();
		}
		catch (Exception ex)
		{
			File.AppendAllText(ResourceStringDecoder.DecodeString(923210249), ResourceStringDecoder.DecodeString(923210472) + ex.ToString());
		}
	}

	private void WriteBytes(byte[] data)
	{
		stream.Write(data, 0, data.Length);
	}

	private void WaitForPendingWrite(Task task)
	{
		try
		{
			// The wait is limited to 10 seconds, so Dispose cannot hang indefinitely on a stalled
			// stream.
			if (!task.Wait(TimeSpan.FromSeconds(10.0)))
			{
				File.AppendAllText(ResourceStringDecoder.DecodeString(923210249), ResourceStringDecoder.DecodeString(923210415));
			}
		}
		catch (Exception ex)
		{
			File.AppendAllText(ResourceStringDecoder.DecodeString(923210249), ResourceStringDecoder.DecodeString(923210384) + ex?.ToString());
		}
	}
}
