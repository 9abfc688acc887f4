/*
 * Lets Serilog sinks write each event as the text LoggingConfig.FormatEvent builds for it.
 */
using System.IO;
using Serilog.Events;
using Serilog.Formatting;

public sealed class LogEventTextFormatter : ITextFormatter
{
    public void Format(LogEvent logEvent, TextWriter output)
    {
        output.Write(LoggingConfig.FormatEvent(logEvent));
    }
}
