/*
 * Builds the global Serilog logger from a caller's configuration by adding each sink in the
 * registry's primary destination list while holding its lock.
 */
using System.Collections.Generic;
using Serilog;

public sealed partial class LogSinkRegistry : LoggingProviderBase {
    public LogSinkRegistry() {
    }
    public void ConfigureLogger(Serilog.LoggerConfiguration configuration) {
        lock (this._destinationLock) {
            foreach (Serilog.Core.ILogEventSink sink in this._primaryDestinations) {
                configuration = configuration.WriteTo.Sink(sink);
            }
            // Replaces the static Serilog.Log.Logger, so later static Log calls write to these
            // sinks.
            Serilog.Log.Logger = configuration.CreateLogger();
        }
    }
}
