/*
 * Builds Serilog logger configurations that share one process-wide level switch, and parses level
 * names for that switch. Configure splits events by level: Fatal events go to two size-capped
 * rolling files, and all other events go to a third file that can be shared. WriteToSink sends
 * events to a caller-supplied sink under the same switch. FormatEvent renders one event as a
 * single text record.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using Serilog;
using Serilog.Core;
using Serilog.Events;
using Serilog.Exceptions;
using Serilog.Formatting;

public static class LogSetup
{
    /// <summary>
    /// Every configuration built here reads its minimum level from this one switch, so changing it
    /// through GetLevelSwitch changes all of those loggers at runtime. It starts at Information.
    /// </summary>
    private static readonly LoggingLevelSwitch LevelSwitch = new LoggingLevelSwitch(LogEventLevel.Information);

    private static readonly ITextFormatter Formatter = new PlainTextFormatter();

    /// <summary>
    /// Size cap in bytes for the secondary Fatal file and for the non-Fatal file; when a file is
    /// full, a new one is started.
    /// </summary>
    public static readonly int MaxLargeFileBytes = 1000000;

    /// <summary>
    /// Smaller size cap, used only by the primary Fatal file.
    /// </summary>
    public static readonly int MaxSmallFileBytes = 50000;

    /// <summary>
    /// Rolled files kept per path before older ones are deleted.
    /// </summary>
    public static readonly int RetainedFileCount = 3;

    public static readonly string ExcludedLogPattern = ResourceStringDecoder.DecodeString(923209989);

    public static readonly string SecondaryLogPattern = ResourceStringDecoder.DecodeString(923210003);

    public static readonly string PrimaryLogPattern = ResourceStringDecoder.DecodeString(923210231);

    public static LoggingLevelSwitch GetLevelSwitch()
    {
        return LevelSwitch;
    }

    /// <summary>
    /// Matching checks the length first, then the first character, then the whole string. Any input
    /// that matches nothing gives Information, so "trace" becomes "TRACE" (length 5, first char
    /// 'T'), finds no case, and falls through to Information.
    /// </summary>
    public static LogEventLevel ParseLevel(string level)
    {
        // The upper-casing uses the current culture, so matching can depend on the machine's
        // locale.
        string text = level.ToUpper();
        LogEventLevel result = LogEventLevel.Information;
        if (text != null)
        {
            switch (text.Length)
            {
                case 7:
                    switch (text[0])
                    {
                        case 'V':
                            if (text == ResourceStringDecoder.DecodeString(923210346))
                            {
                                result = LogEventLevel.Verbose;
                            }
                            break;
                        case 'W':
                            if (text == ResourceStringDecoder.DecodeString(923210136))
                            {
                                result = LogEventLevel.Warning;
                            }
                            break;
                    }

                    break;
                case 4:
                    switch (text[0])
                    {
                        case 'I':
                            if (text == ResourceStringDecoder.DecodeString(923210151))
                            {
                                result = LogEventLevel.Information;
                            }
                            break;
                        case 'N':
                            if (text == ResourceStringDecoder.DecodeString(923210194))
                            {
                                result = LogEventLevel.Fatal;
                            }
                            break;
                    }

                    break;
                case 5:
                    switch (text[0])
                    {
                        case 'D':
                            if (text == ResourceStringDecoder.DecodeString(923210116))
                            {
                                result = LogEventLevel.Debug;
                            }
                            break;
                        case 'E':
                            if (text == ResourceStringDecoder.DecodeString(923210160))
                            {
                                result = LogEventLevel.Error;
                            }
                            break;
                        case 'F':
                            if (text == ResourceStringDecoder.DecodeString(923210172))
                            {
                                result = LogEventLevel.Fatal;
                            }
                            break;
                    }

                    break;
            }
        }
        return result;
    }

    /// <summary>
    /// Each WriteTo.Logger adds a sub-logger that gets every event passing the level switch and
    /// applies its own filter. The first two take only Fatal events, and the third takes everything
    /// else, so each event goes to either the Fatal pair or the third file, never both.
    /// </summary>
    public static LoggerConfiguration Configure(string logName)
    {
        return new LoggerConfiguration().MinimumLevel.ControlledBy(LevelSwitch).Enrich.WithExceptionDetails()
            .WriteTo.Logger(delegate(LoggerConfiguration config)
            {
                // The logName is placed into the pattern to make the path. This file gets the
                // small 50000-byte cap and is the only sink using it.
                config.Filter.ByIncludingOnly((LogEvent logEvent) => logEvent.Level == LogEventLevel.Fatal).WriteTo.File(Formatter, string.Format(PrimaryLogPattern, logName), LogEventLevel.Verbose, MaxSmallFileBytes, null, buffered: false, shared: false, flushToDiskInterval: null, rollingInterval: RollingInterval.Infinite, rollOnFileSizeLimit: true, retainedFileCountLimit: RetainedFileCount);
            })
            .WriteTo.Logger(delegate(LoggerConfiguration config)
            {
                config.Filter.ByIncludingOnly((LogEvent logEvent) => logEvent.Level == LogEventLevel.Fatal).WriteTo.File(Formatter, string.Format(SecondaryLogPattern, logName), LogEventLevel.Verbose, MaxLargeFileBytes, null, buffered: false, shared: false, flushToDiskInterval: null, rollingInterval: RollingInterval.Infinite, rollOnFileSizeLimit: true, retainedFileCountLimit: RetainedFileCount);
            })
            .WriteTo.Logger(delegate(LoggerConfiguration config)
            {
                // shared: true lets other processes write to the same file. The two Fatal files
                // open theirs for this process alone.
                config.Filter.ByExcluding((LogEvent logEvent) => logEvent.Level == LogEventLevel.Fatal).WriteTo.File(Formatter, string.Format(ExcludedLogPattern, logName), LogEventLevel.Verbose, MaxLargeFileBytes, null, buffered: false, shared: true, flushToDiskInterval: null, rollingInterval: RollingInterval.Infinite, rollOnFileSizeLimit: true, retainedFileCountLimit: RetainedFileCount);
            });
    }

    /// <summary>
    /// This sink is still bound by the shared level switch and gets exception-detail enrichment,
    /// the same as the file loggers.
    /// </summary>
    public static LoggerConfiguration WriteToSink(ILogEventSink sink)
    {
        return new LoggerConfiguration().MinimumLevel.ControlledBy(LevelSwitch).Enrich.WithExceptionDetails()
            .WriteTo.Sink(sink);
    }

    public static string FormatEvent(LogEvent logEvent)
    {
        // The time is converted to UTC and formatted with invariant culture, so the output does
        // not depend on local time zone or locale.
        string text = logEvent.Timestamp.ToUniversalTime().ToString(ResourceStringDecoder.DecodeString(923210364), CultureInfo.InvariantCulture);
        string text2 = logEvent.Level.ToString().ToUpperInvariant();
        string text3 = logEvent.MessageTemplate.Render(logEvent.Properties);
        string text4 = logEvent.Exception?.ToString() ?? string.Empty;
        // The same separator goes between time, level and message. A newline always follows the
        // message, so an event with no exception ends with that newline.
        return $"{text}{ResourceStringDecoder.DecodeString(923210334)}{text2}{ResourceStringDecoder.DecodeString(923210334)}{text3}{Environment.NewLine}{text4}";
    }
}
