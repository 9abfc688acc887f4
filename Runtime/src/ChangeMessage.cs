using System.CodeDom.Compiler;
using System.Diagnostics;
using Google.Protobuf.Reflection;

/// <summary>
/// The change message of the protocol; only its nested change-kind enum is read (ModeSelector).
/// The parts name kinds 1 to 6 by number alone, so only the proto3 zero value has a name.
/// </summary>
public sealed partial class ChangeMessage
{
    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public static partial class ChangeTypes
    {
        public enum ChangeKind
        {
            [OriginalName("CHANGE_KIND_UNSPECIFIED")] Unspecified = 0,
        }
    }
}
