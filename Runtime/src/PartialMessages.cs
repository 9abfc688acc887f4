using System.CodeDom.Compiler;
using System.Diagnostics;

// The halves of the partial messages that the parts call and do not hold: their parameterless
// constructors, and the case enum of OptionMessage's oneof (its tags: 10 is field 1, 18 field 2).

public sealed partial class EmptyMessage2
{
    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public EmptyMessage2()
    {
    }
}

public sealed partial class LimitMessage
{
    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public LimitMessage()
    {
    }
}

public sealed partial class OptionMessage
{
    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public OptionMessage()
    {
    }

    public enum OptionCase
    {
        None = 0,
        MdmComponent = 1,
        Party = 2,
    }
}
