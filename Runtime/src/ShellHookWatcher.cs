using System.Collections.Generic;
using System.IO;
using System.Runtime.Versioning;
using System.Threading;

/// <summary>
/// Sends commands to the runtime through <see cref="MessageHookService"/> and raises the replies that the runtime posts back to a
/// message-only window of its own, which runs its message loop on a background thread. Arguments
/// go first to the parameter file that the runtime reads: the command's number, then one argument
/// a line, as 004 <c>RuntimeCommandHost</c> writes it.
/// </summary>
[SupportedOSPlatform("windows")]
internal sealed class ShellHookWatcher : HookListenerBase
{
    // Kept in a field so that the collector does not free it while the window lives.
    private readonly NativeMethods.WindowProc windowProc;

    private nint replyWindow;

    public ShellHookWatcher()
    {
        windowProc = OnWindowMessage;
        using var created = new ManualResetEventSlim();
        var thread = new Thread(() =>
        {
            replyWindow = CreateReplyWindow();
            created.Set();
            while (NativeMethods.GetMessage(out var windowMessage, 0, 0, 0) > 0)
            {
                NativeMethods.DispatchMessage(ref windowMessage);
            }
        }) { IsBackground = true };
        thread.Start();
        created.Wait();
    }

    public override bool SendCommand(Command command, List<string> arguments)
    {
        if (arguments != null && !WriteParameterFile(command, arguments))
        {
            return false;
        }
        return MessageHookService.GetInstance().ForwardSystemMessage(command, replyWindow);
    }

    private nint CreateReplyWindow()
    {
        var windowClass = new NativeMethods.WindowClass
        {
            cbSize = (uint)System.Runtime.InteropServices.Marshal.SizeOf<NativeMethods.WindowClass>(),
            lpfnWndProc = System.Runtime.InteropServices.Marshal.GetFunctionPointerForDelegate(windowProc),
            hInstance = NativeMethods.GetModuleHandle(null),
            lpszClassName = nameof(ShellHookWatcher)
        };
        NativeMethods.RegisterClassEx(ref windowClass);
        return NativeMethods.CreateWindowEx(0, nameof(ShellHookWatcher), string.Empty, 0, 0, 0, 0, 0, NativeMethods.HWND_MESSAGE, 0, windowClass.hInstance, 0);
    }

    private nint OnWindowMessage(nint window, uint windowMessage, nint wParam, nint lParam)
    {
        if (!MessageHookService.GetInstance().IsRuntimeMessage((int)windowMessage))
        {
            return NativeMethods.DefWindowProc(window, windowMessage, wParam, lParam);
        }
        RaiseReply((Command)(int)wParam, lParam);
        return 0;
    }

    private static bool WriteParameterFile(Command command, List<string> arguments)
    {
        try
        {
            var lines = new List<string> { ((uint)command).ToString() };
            lines.AddRange(arguments);
            File.WriteAllLines(Path.Combine(AppPaths.AppDataPath, "ExecCommand.param"), lines);
            return true;
        }
        catch
        {
            return false;
        }
    }
}
