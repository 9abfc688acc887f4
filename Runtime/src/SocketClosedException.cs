using System;

/// <summary>The session closed while a reply was awaited (003 <c>ChannelException</c>).</summary>
internal sealed class SocketClosedException : Exception
{
}
