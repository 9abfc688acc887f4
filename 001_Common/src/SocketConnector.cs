/*
 * Connects a socket with a time limit. BeginConnect's callback sets a ManualResetEvent, and
 * Connect waits up to _timeout milliseconds for it; the event is never reset, so each instance
 * serves one attempt.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

internal sealed class SocketConnector
{
    private readonly System.Net.Sockets.Socket _socket;
    private readonly IPEndPoint _endPoint;
    private readonly int _timeout;
    private readonly ManualResetEvent _timeoutObject = new ManualResetEvent(false);

    public SocketConnector(System.Net.Sockets.Socket socket, IPEndPoint ipe, int timeout)
    {
        _socket = socket;
        _endPoint = ipe;
        _timeout = timeout;
    }

    public void Connect()
    {
        IAsyncResult result = _socket.BeginConnect(_endPoint, ar => _timeoutObject.Set(), null);
        if (_timeoutObject.WaitOne(_timeout, false))
        {
            // EndConnect rethrows any error from the attempt. On timeout the socket is closed
            // instead and nothing is thrown here.
            _socket.EndConnect(result);
        }
        else
        {
            _socket.Close();
        }
    }
}
