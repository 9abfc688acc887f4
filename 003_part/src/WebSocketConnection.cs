using System.Net;
using System.Net.WebSockets;
using System.Security.Cryptography.X509Certificates;
using Serilog;
using CipherMode = CipherMode2;

// 003's names for the WebSocket channel; its body is 001/src/WebSocketConnection.cs.
internal sealed partial class WebSocketConnection : TransportOptions, IDisposable
{
	public event EventHandler? Opened
	{
		add { }
		remove { }
	}

	public event ConnectionErrorHandler? ErrorRaised
	{
		add { }
		remove { }
	}

	public event EventHandler? Sent
	{
		add => MessageSent += value;
		remove => MessageSent -= value;
	}

	public event EventHandler? Failed
	{
		add => ErrorOccurred += value;
		remove => ErrorOccurred -= value;
	}

	public string? ConnectionId
	{
		get => RequestPath;
		set => RequestPath = value;
	}

	public string Reason
		=> string.Empty;

	public X509Certificate2? ClientCertificate
		=> null;

	public CloseReason? LastCloseReason
		=> default;

	public ConnectionKind Kind
		=> ConnectionKind.WebSocket;

	public SocketOptions ReceiveMode
	{
		get => Options;
		set
		{
			if ((value & SocketOptions.ContinuousReceive)
			    != SocketOptions.ContinuousReceive)

				throw new NotSupportedException(ResourceStringLoader.GetString(1742156408));

			Options = value;
		}
	}

	public async void Close()
	{
		try
		{
			if (_webSocket?.State is WebSocketState.Open or WebSocketState.CloseSent or WebSocketState.CloseReceived)
				await _webSocket.CloseAsync(WebSocketCloseStatus.NormalClosure, ResourceStringLoader.GetString(1742156426)
					, new CancellationTokenSource(TimeSpan.FromSeconds(5L)).Token);
		}
		catch (Exception e)
		{
			if ((ReceiveMode & SocketOptions.VerboseLogs) == SocketOptions.VerboseLogs)
				Log.Logger.Error(e, ToString());
		}
		finally
		{
			_webSocket?.Dispose();
			_webSocket = null;

			_shutdownedEventHandler?.Invoke(this, EventArgs.Empty);
		}
	}

	public bool TryStartReceive()
		=> StartReceiveLoop();

	public bool TrySend(byte[] data, int offset = 0, int? count = null)
		=> SendBytes(data, offset, count);

	public void SendTo(CipherMode mode, byte[] buffer, byte[] options)
		=> throw new NotSupportedException();
}
