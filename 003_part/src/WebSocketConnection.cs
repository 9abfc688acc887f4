using System.Net;
using System.Net.WebSockets;
using System.Security.Cryptography.X509Certificates;
using Serilog;
using CipherMode = CipherMode2;

// 003's names for the WebSocket channel; its body is 001/src/WebSocketConnection.cs (PLAN §4).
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
		set => Options = value;
	}

	public void Close()
		=> CloseAsync2();

	public bool TryStartReceive()
		=> StartReceiveLoop();

	public bool TrySend(byte[] data, int offset = 0, int? count = null)
		=> SendBytes(data, offset, count);

	public void SendTo(CipherMode mode, byte[] buffer, byte[] options)
		=> throw new NotSupportedException();
}
