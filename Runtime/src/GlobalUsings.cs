// One class under several names in the parts: each other name points at the fullest.
global using AppVersion = VersionNumber;
global using LoggerSetup = LogSetup;
global using LoggingConfig = LogSetup;
global using PlainTextFormatter = LogEventTextFormatter;
global using ComApi = RuntimeService;
global using ny = RuntimeService;
global using ComApiMessageType = AppEventKind;
global using Supervisor = UserEntry;
global using Command = HostCommand;
global using MessageKind = CommandCode;
global using MessageKind2 = CommandCode;
global using PayloadKind = CommandCode;
