using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

/// <summary>
/// Connects a socket but gives up after a fixed wait, since a blocking connect has no timeout of
/// its own.
/// </summary>
internal sealed class SocketConnector
{
    private readonly Socket socket;
    private readonly IPEndPoint endpoint;
    private readonly int timeout;
    private readonly ManualResetEvent connectedEvent = new ManualResetEvent(false);

    public SocketConnector(Socket socket, IPEndPoint endpoint, int timeout)
    {
        this.socket = socket;
        this.endpoint = endpoint;
        this.timeout = timeout;
    }

    public void Connect()
    {
        IAsyncResult result = socket.BeginConnect(endpoint, new AsyncCallback(OnConnected), null);
        // Timeout is in milliseconds. On expiry the socket is closed and no exception reaches the
        // caller, so callers must check the socket state.
        if (connectedEvent.WaitOne(timeout, false))
        {
            // EndConnect rethrows any connect error raised by the callback's completion.
            socket.EndConnect(result);
        }
        else
        {
            socket.Close();
        }
    }

    private void OnConnected(IAsyncResult result)
    {
        connectedEvent.Set();
    }
}
