// The 002 service part's names for classes that stand elsewhere.
global using NativeMethods2 = NativeMethods;
global using LoggingProviderBase = ILogSink;
