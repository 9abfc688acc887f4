/*
 * Wraps a socket in a NetworkStream whose reads and close do not throw. Failed reads return 0,
 * which callers see as end of stream.
 */
using System;
using System.Net.Sockets;
using Serilog;

[System.Runtime.Versioning.SupportedOSPlatform("linux")]
public sealed class LoggingNetworkStream : NetworkStream
{
    public LoggingNetworkStream(Socket socket) : base(socket)
    {
    }

    public override int Read(byte[] Buffer, int Offset, int Size)
    {
        try
        {
            return base.Read(Buffer, Offset, Size);
        }
        catch (ObjectDisposedException)
        {
            Log.Logger.Warning("Socket object is already disposed of");
            return 0;
        }
        catch (System.IO.IOException ex) when (ex.InnerException is SocketException)
        {
            return 0;
        }
    }

    /// <summary>
    /// Shuts down both directions only while connected, then closes the socket and stream. Any
    /// exception raised here is swallowed.
    /// </summary>
    public override void Close()
    {
        try
        {
            if (Socket.Connected)
                Socket.Shutdown(SocketShutdown.Both);

            Socket.Close();
            base.Close();
        }
        catch
        {
        }
    }
}
