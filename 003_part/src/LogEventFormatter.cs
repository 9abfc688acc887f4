using System.IO;
using Serilog.Events;
using Serilog.Formatting;

/// <summary>
/// Serilog formatter that writes the single string produced by LogEventFormatter2.brf for each
/// event.
/// </summary>
public sealed class LogEventFormatter : ITextFormatter
{
    public void Format(LogEvent logEvent, TextWriter output)
    {
        output.Write(LogEventFormatter2.brf(logEvent));
    }
}
