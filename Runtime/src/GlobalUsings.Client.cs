// The runtime client's names for classes that stand in other parts under other names (PLAN §5).
global using PipeClientBase = StreamTransport;
global using FrameChannel = StreamTransport;
global using SystemUtilities = SystemHelpers;
