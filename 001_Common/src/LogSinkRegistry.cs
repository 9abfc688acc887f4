using Microsoft.Extensions.Logging;
using Serilog;
using Serilog.Configuration;
using Serilog.Core;
using System.Collections.Generic;

/// <summary>
/// Keeps the registered log event sinks and rebuilds the global Serilog logger so that each of them receives the log events
/// </summary>
public sealed partial class LogSinkRegistry : ILogSink
{
    /// <summary>
    /// Registration order is kept, and sinks are attached to each rebuilt logger in that order.
    /// </summary>
    private readonly List<ILogEventSink> _primaryDestinations = new List<ILogEventSink>();
    /// <summary>
    /// Guards the sink list and every replacement of the global logger, so that two rebuilds cannot
    /// interleave and drop a sink.
    /// </summary>
    private readonly object _destinationLock = new object();

    /// <summary>
    /// Adds every registered sink to the given configuration and makes the result the global
    /// logger, all under the lock so no sink added meanwhile is missed.
    /// </summary>
    public void ApplyTo(LoggerConfiguration config)
    {
        lock (_destinationLock)
        {
            // Add all registered sinks to the configuration
            foreach (var destination in _primaryDestinations)
            {
                config = config.WriteTo.Sink(destination);
            }

            Log.Logger = config.CreateLogger();
        }
    }

    /// <summary>
    /// Creates an ILoggerFactory configured with Serilog
    /// </summary>
    public Microsoft.Extensions.Logging.ILoggerFactory CreateLoggerFactory()
    {
        // The factory forwards to the logger current at this call. A later rebuild replaces
        // Log.Logger, and factories made earlier keep the old one.
        var loggerFactory = new LoggerFactory();
        // dispose: false keeps the factory from disposing the shared global logger when the
        // factory itself is disposed.
        loggerFactory.AddSerilog(Log.Logger, dispose: false);
        return loggerFactory;
    }

    /// <summary>
    /// Registers a log event sink that will receive all log events
    /// </summary>
    /// <param name="sink">The sink to register</param>
    public void AddSink(ILogEventSink sink)
    {
        lock (_destinationLock)
        {
            _primaryDestinations.Add(sink);
            // Rebuilt inside the lock so the new logger always reflects the list as it stands
            // after this add.
            RebuildLogger();
        }
    }

    /// <summary>
    /// Unregisters a log event sink
    /// </summary>
    /// <param name="sink">The sink to unregister</param>
    public void RemoveSink(ILogEventSink sink)
    {
        lock (_destinationLock)
        {
            // Rebuilds only when the sink was present, so removing an unknown sink leaves the
            // logger untouched.
            if (_primaryDestinations.Remove(sink))
            {
                RebuildLogger();
            }
        }
    }

    /// <summary>
    /// Rebuilds the Serilog logger with all registered destinations
    /// [Protected] Must be called within _destinationLock
    /// </summary>
    private void RebuildLogger()
    {
        // The previous logger is wrapped as a child and not disposed. Each rebuild nests one more
        // level, and the old logger keeps feeding its own sinks.
        var config = new LoggerConfiguration()
            .MinimumLevel.ControlledBy(LogSetup.GetLevelSwitch())
            .WriteTo.Logger(Log.Logger, attemptDispose: false); // Keep existing logger

        foreach (var destination in _primaryDestinations)
        {
            config = config.WriteTo.Sink(destination);
        }

        Log.Logger = config.CreateLogger();
    }
}
