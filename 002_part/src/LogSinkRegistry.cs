using System.Collections.Generic;
using Serilog;

public sealed class LogSinkRegistry : LoggingProviderBase {
    private readonly List<Serilog.Core.ILogEventSink> _sinks = new();
    private readonly object _syncRoot = new();
    public LogSinkRegistry() {
    }
    public void ConfigureLogger(Serilog.LoggerConfiguration configuration) {
        lock (this._syncRoot) {
            foreach (Serilog.Core.ILogEventSink sink in this._sinks) {
                configuration = configuration.WriteTo.Sink(sink);
            }
            Serilog.Log.Logger = configuration.CreateLogger();
        }
    }
    public Microsoft.Extensions.Logging.ILoggerFactory CreateLoggerFactory() {
        // Uses the logger present now, so later rebuilds never reach this factory; disposing the
        // factory leaves the global logger open.
        return new Microsoft.Extensions.Logging.LoggerFactory().AddSerilog(Serilog.Log.Logger, dispose: false);
    }
    public void AddSink(Serilog.Core.ILogEventSink sink) {
        lock (this._syncRoot) {
            this._sinks.Add(sink);
            this.RebuildLogger();
        }
    }
    public void RemoveSink(Serilog.Core.ILogEventSink sink) {
        lock (this._syncRoot) {
            // Rebuilds only if the sink was registered.
            if (this._sinks.Remove(sink)) {
                this.RebuildLogger();
            }
        }
    }
    private void RebuildLogger() {
        // Wraps the current global logger without disposing it, so its sinks keep receiving
        // events, then adds every registered sink under the shared level switch.
        Serilog.LoggerConfiguration configuration = new Serilog.LoggerConfiguration()
            .MinimumLevel.ControlledBy(LoggerSetup.GetLevelSwitch())
            .WriteTo.Logger(Serilog.Log.Logger, false);
        foreach (Serilog.Core.ILogEventSink sink in this._sinks) {
            configuration = configuration.WriteTo.Sink(sink);
        }
        Serilog.Log.Logger = configuration.CreateLogger();
    }
}
