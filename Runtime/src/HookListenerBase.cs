using System.Collections.Generic;

/// <summary>
/// The runtime's answer to a command: the reply command and its value.
/// </summary>
internal delegate void ReplyHandler(object sender, Command command, nint value);

/// <summary>
/// The window-message link of the Windows client to the runtime (004 <c>MessageHookService</c>
/// is the same relay for the runtime UI): commands go out, replies come back to the handlers.
/// </summary>
internal abstract class HookListenerBase
{
    private ReplyHandler replyHandlers;

    public void AddReplyHandler(ReplyHandler handler) => replyHandlers += handler;

    public bool SendCommand(Command command) => SendCommand(command, null);

    /// <summary>
    /// Sends the command with its arguments (none when null); false when it could not be sent.
    /// </summary>
    public abstract bool SendCommand(Command command, List<string> arguments);

    protected void RaiseReply(Command command, nint value) => replyHandlers?.Invoke(this, command, value);
}
