/*
 * Wraps a connected socket for line-based ASCII exchange: outgoing text gets a separator string
 * from ResourceStrings appended, while incoming bytes build up in pendingText until ReadLine can
 * split a line off it. ReadLine runs one asynchronous receive at a time and waits on receiveDone,
 * which the OnReceive callback sets, and the receivePending and failed flags carry state between
 * the callback and the reader.
 */
using System;
using System.Net.Sockets;
using System.Text;
using System.Threading;

internal sealed class LineSocket
{
    private readonly Socket socket;

    /// <summary>
    /// True while a BeginReceive is outstanding; OnReceive ignores any completion that arrives
    /// while it is false.
    /// </summary>
    private bool receivePending;

    private readonly byte[] buffer;

    private readonly ManualResetEvent receiveDone = new ManualResetEvent(false);

    /// <summary>
    /// Set on a zero-byte read or a receive exception and never cleared, so later receives in
    /// ReadLine throw.
    /// </summary>
    private bool failed;

    private string pendingText = string.Empty;

    public LineSocket(Socket socket)
    {
        this.socket = socket;
        this.socket.ReceiveTimeout = 1000;
        this.buffer = new byte[10000];
    }

    public void SendFormatted(string format, params object[] args)
    {
        string text = string.Format(format, args);
        byte[] data = Encoding.ASCII.GetBytes(text + ResourceStrings.GetString(-64293807));
        this.socket.Send(data);
    }

    public void SendBlankLine()
    {
        this.SendFormatted(string.Empty, Array.Empty<object>());
    }

    /// <summary>
    /// Drains already-available bytes one at a time and drops buffered text, so the next ReadLine
    /// starts fresh.
    /// </summary>
    public void DiscardPending()
    {
        byte[] single = new byte[1];
        while (this.socket.Available != 0)
        {
            this.socket.Receive(single);
        }
        this.pendingText = string.Empty;
    }

    private void OnReceive(IAsyncResult result)
    {
        if (!this.receivePending)
        {
            return;
        }
        try
        {
            int count = this.socket.EndReceive(result);
            this.receivePending = false;
            if (count != 0)
            {
                this.pendingText += Encoding.ASCII.GetString(this.buffer, 0, count);
                return;
            }
            this.failed = true;
        }
        catch
        {
            this.failed = true;
        }
        finally
        {
            this.receiveDone.Set();
        }
    }

    private string TakeLine()
    {
        int index = this.pendingText.IndexOf(ResourceStrings.GetString(-64293807));
        if (index == -1)
        {
            return null;
        }
        string line = this.pendingText.Substring(0, index);
        // Skips two characters from the separator's start.
        this.pendingText = this.pendingText.Substring(index + 2);
        return line;
    }

    public string ReadLine()
    {
        int start = Environment.TickCount;
        while (true)
        {
            string line = this.TakeLine();
            if (line != null)
            {
                return line;
            }
            if (!this.socket.Connected)
            {
                throw new SocketException();
            }
            // Overall deadline of 10000 ms; once it passes, null is returned.
            if (Environment.TickCount - start > 10000)
            {
                break;
            }
            IAsyncResult result = this.socket.BeginReceive(this.buffer, 0, this.buffer.Length, SocketFlags.None, OnReceive, null);
            this.receivePending = true;
            bool signaled = this.receiveDone.WaitOne(2500, exitContext: false);
            if (this.failed)
            {
                throw new SocketException();
            }
            this.receiveDone.Reset();
            if (signaled)
            {
                continue;
            }
            // Clearing the flag first makes OnReceive return early for this completion, so
            // EndReceive here blocks until the receive finishes and its data is discarded.
            if (this.receivePending)
            {
                this.receivePending = false;
                this.socket.EndReceive(result);
            }
            break;
        }
        return null;
    }
}
