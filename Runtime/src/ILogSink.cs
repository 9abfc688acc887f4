using Microsoft.Extensions.Logging;
using Serilog;
using Serilog.Core;

/// <summary>
/// A registry of log event sinks that the global Serilog logger writes to (001 <c>ILogSink</c>,
/// 002 <c>LoggingProviderBase</c>); LogSinkRegistry is the one.
/// </summary>
public interface ILogSink
{
    void ApplyTo(LoggerConfiguration config);

    ILoggerFactory CreateLoggerFactory();

    void AddSink(ILogEventSink sink);

    void RemoveSink(ILogEventSink sink);
}
