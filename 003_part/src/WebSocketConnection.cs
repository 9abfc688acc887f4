using System.Net;
using System.Net.WebSockets;
using System.Security.Cryptography.X509Certificates;
using Serilog;

internal sealed class WebSocketConnection : TransportOptions, IDisposable
{
	private readonly CancellationTokenSource _cts = new();
	private int _isTransmitting;
	private int _isReceiving;
	private WebSocket? _webSocket;
	private SocketOptions _receiveMode = SocketOptions.ContinuousReceive;
	private bool _isDisposed;

	internal WebSocketConnection(WebSocket socket, IPEndPoint local, IPEndPoint remote)
	{
		_webSocket = socket;
		LocalEndPoint = local;
		RemoteEndPoint = remote;
	}

	public event EventHandler? Opened
	{
		add { }
		remove { }
	}

	public event EventHandler? Closed;

	public event ConnectionErrorHandler? ErrorRaised
	{
		add { }
		remove { }
	}

	public event EventHandler? Sent;

	public event DataReceivedHandler? MessageReceived;

	public event EventHandler? Failed;

	public string? ConnectionId { get; set; }

	public bool IsOpen =>
		_webSocket is
		{
			State: WebSocketState.Open
		};

	public string Reason
		=> string.Empty;

	public X509Certificate2? ClientCertificate
		=> null;

	public CloseReason? LastCloseReason
		=> default;

	public IPEndPoint LocalEndPoint { get; private init; }

	public IPEndPoint RemoteEndPoint { get; private init; }

	public ConnectionKind Kind
		=> ConnectionKind.WebSocket;

	public SocketOptions ReceiveMode
	{
		get => _receiveMode;
		set
		{
			if ((value & SocketOptions.ContinuousReceive)
			    != SocketOptions.ContinuousReceive)

				throw new NotSupportedException(ResourceStringLoader.GetString(1742156408));

			_receiveMode = value;
		}
	}

	public void Connect(IPEndPoint ep)
		=> throw new NotSupportedException();

	public void Connect(string addr, int port)
		=> throw new NotSupportedException();

	public void Connect(string addr, int port, ConnectOptions options)
		=> throw new NotSupportedException();

	public void Connect(string addr, int port, ConnectOptions options, string ver, int nAge, string certCN, string socks5Url)
		=> throw new NotSupportedException();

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

			Closed?.Invoke(this, EventArgs.Empty);
		}
	}

	public bool TryStartReceive()
	{
		if (!IsOpen || 1 == Interlocked.Exchange(ref _isReceiving, 1))
			return false;

		Task.Run(StartReceiveAsync);
		return true;
	}

	public bool TrySend(byte[] data, int offset = 0, int? count = null)
	{
		if (!IsOpen || 1 == Interlocked.Exchange(ref _isTransmitting, 1))
			return false;

		try
		{
			count ??= data.Length;

			_webSocket!
				.SendAsync(data.AsMemory(0, count.Value), WebSocketMessageType.Binary, true, _cts.Token)
				.AsTask().GetAwaiter().GetResult();
			Interlocked.Exchange(ref _isTransmitting, 0);

			Sent?.Invoke(this, EventArgs.Empty);
		}
		catch (OperationCanceledException)
		{
			Interlocked.Exchange(ref _isTransmitting, 0);
			return false;
		}
		catch (Exception ex)
		{
			Log.Logger.Error(ex.Message);
			HandleClose();

			Interlocked.Exchange(ref _isTransmitting, 0);
			return false;
		}

		return true;
	}

	public void SendTo(CipherMode mode, byte[] buffer, byte[] options)
		=> throw new NotSupportedException();

	public TransportOptions Clone()
	{
		var ws = new WebSocketConnection(_webSocket!, LocalEndPoint, RemoteEndPoint);
		ws.ConnectionId = ConnectionId;

		ws.ReceiveMode = ReceiveMode;
		_webSocket = null;

		return ws;
	}

	private void HandleClose()
	{
		if (Failed != null)
			Failed.Invoke(this, EventArgs.Empty);
		else Close();
	}

	public void Dispose()
	{
		Dispose(true);
		GC.SuppressFinalize(this);
	}

	private void Dispose(bool disposing)
	{
		if (!_isDisposed)
			if (disposing)
			{
				_cts.Cancel();
				Close();
			}

		_isDisposed = true;
	}

	private async Task StartReceiveAsync()
	{
		try
		{
			var buf = new byte[4096];
			var ms = new List<byte>();

			while (true)
			{
				var result = await _webSocket!.ReceiveAsync(new ArraySegment<byte>(buf), _cts.Token);
				if (result.MessageType == WebSocketMessageType.Close)
				{
					HandleClose();
					break;
				}

				if (result.Count > 0)
					ms.AddRange(buf.AsSpan(0, result.Count));

				if (!result.EndOfMessage) continue;
				MessageReceived?.Invoke(this, new DataReceivedArgs
				{
					Msg = ms.ToArray(),
					Status = 0,
					Size = ms.Count
				});

				ms.Clear();
			}
		}
		catch (OperationCanceledException)
		{
		}
		catch (Exception e)
		{
			Log.Logger.Error(e.Message);
			HandleClose();
		}
		finally
		{
			Interlocked.Exchange(ref _isReceiving, 0);
		}
	}
}
