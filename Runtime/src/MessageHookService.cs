using System;
using System.Runtime.InteropServices;
using BrandingResources;

/// <summary>
/// Posts commands to the resident runtime's window (003 HookListenerBase/ShellHookWatcher): a
/// window message registered under the runtime's IPC name, sent to all top-level windows, with the
/// command in WParam and the window that awaits the reply in LParam. The runtime answers that
/// window with the same message, the reply command in WParam and its value in LParam.
/// </summary>
internal sealed class MessageHookService
{
    private static readonly IntPtr BroadcastWindow = (IntPtr)0xffff;

    private static readonly MessageHookService instance = new MessageHookService();

    private uint messageId;

    public static MessageHookService GetInstance()
    {
        return instance;
    }

    public bool ForwardSystemMessage(HostCommand command, nint replyWindow = 0)
    {
        if (messageId == 0)
        {
            messageId = NativeMethods.RegisterWindowMessageW(AppResources.RuntimeCoreIPCName);
        }
        return NativeMethods.PostMessageA(BroadcastWindow, messageId, (IntPtr)(int)command, replyWindow);
    }

    /// <summary>
    /// True for a window message of the runtime; nothing is one before a command was sent.
    /// </summary>
    public bool IsRuntimeMessage(int message)
    {
        return messageId != 0 && message == (int)messageId;
    }
}

internal static partial class NativeMethods
{
    [DllImport("user32.dll", SetLastError = true)]
    internal static extern bool PostMessageA(IntPtr window, uint message, IntPtr wParam, IntPtr lParam);

    [DllImport("user32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
    internal static extern uint RegisterWindowMessageW(string name);
}
