/*
 * Picks the client for the running operating system, Linux or Windows, with its dependencies wired
 * in, and throws PlatformNotSupportedException on any other platform.
 */
using System;

internal static class PlatformFactory
{
    public static ClientBase CreatePlatform()
    {
        if (OperatingSystem.IsLinux())
        {
            return new AssistanceClient(new HostController(new PipeClient()));
        }
        else if (OperatingSystem.IsWindows())
        {
            return new RemoteAssistanceClient(new ShellHookWatcher());
        }
        throw new PlatformNotSupportedException();
    }
}
