// The names the linked files join (as in Runtime/src/GlobalUsings.cs, whose other targets are not in RuntimeUI).
global using AppVersion = VersionNumber;
