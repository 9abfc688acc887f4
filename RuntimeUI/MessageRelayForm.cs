using System;
using System.Windows.Forms;

/// <summary>
/// The invisible window of RuntimeCommandHost: once the message loop runs it hands the command
/// line to ProcessCommands, passes the runtime's replies to HandleReply, and ends the loop when a
/// countdown runs out before the reply.
/// </summary>
internal sealed class MessageRelayForm : Form
{
    private readonly RuntimeCommandHost host;
    private readonly string[] arguments;
    private readonly RuntimeCommandHost.ServiceCallback processCommands = RuntimeCommandHost.ProcessCommands;
    private readonly Timer countdown = new Timer();

    public MessageRelayForm(RuntimeCommandHost host, string[] args)
    {
        this.host = host;
        arguments = args;
        ShowInTaskbar = false;
        FormBorderStyle = FormBorderStyle.None;
        countdown.Tick += (sender, e) =>
        {
            countdown.Stop();
            RuntimeCommandHost.ExitApplication();
        };
    }

    protected override void OnShown(EventArgs e)
    {
        base.OnShown(e);
        processCommands(host, arguments);
    }

    /// <summary>
    /// Each call starts the countdown anew.
    /// </summary>
    public void StartCountdown(int seconds)
    {
        countdown.Stop();
        countdown.Interval = seconds * 1000;
        countdown.Start();
    }

    public nint GetHandle()
    {
        return Handle;
    }

    protected override void WndProc(ref Message m)
    {
        if (MessageHookService.GetInstance().IsRuntimeMessage(m.Msg))
        {
            host.HandleReply((HostCommand)(int)m.WParam, m.LParam);
        }
        base.WndProc(ref m);
    }
}
