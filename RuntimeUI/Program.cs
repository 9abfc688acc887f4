using System;

/// <summary>
/// Start of the runtime UI: relays the command-line options to the resident runtime and exits
/// with the value of its reply.
/// </summary>
internal static class Program
{
    [STAThread]
    private static int Main(string[] args)
    {
        RuntimeCommandHost host = RuntimeCommandHost.GetInstance();
        host.RunHostForm(args);
        return host.GetConnectionState();
    }
}
