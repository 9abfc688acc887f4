// The runtime client's names for classes that stand in other parts under other names.
global using PipeClientBase = StreamTransport;
global using FrameChannel = StreamTransport;
global using SystemUtilities = SystemHelpers;
