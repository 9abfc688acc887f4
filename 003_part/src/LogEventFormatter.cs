using System.IO;
using Serilog.Events;
using Serilog.Formatting;

/// <summary>
/// Serilog formatter that writes the single string produced by LogSetup.FormatEvent for each
/// event.
/// </summary>
public sealed class LogEventFormatter : ITextFormatter
{
    public void Format(LogEvent logEvent, TextWriter output)
    {
        output.Write(LogSetup.FormatEvent(logEvent));
    }
}
