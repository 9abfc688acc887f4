using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using Google.Protobuf;
using Google.Protobuf.Reflection;

/// <summary>
/// Protobuf message with one enum field, mode = 1: the kind of a catalog entry's source
/// (ConversionExtensions2).
/// </summary>
public sealed class ModeMessage6 : IMessage<ModeMessage6>, IMessage, IEquatable<ModeMessage6>, IDeepCloneable<ModeMessage6>, IBufferMessage
{
    private static readonly MessageParser<ModeMessage6> _parser = new MessageParser<ModeMessage6>(() => new ModeMessage6());
    private UnknownFieldSet _unknownFields;
    private ModeMessage6.Modes.ModeKind _mode = ModeMessage6.Modes.ModeKind.Unspecified;

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public ModeMessage6()
    {
    }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public ModeMessage6(ModeMessage6 other) : this()
    {
        _mode = other._mode;
        _unknownFields = UnknownFieldSet.Clone(other._unknownFields);
    }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public static MessageParser<ModeMessage6> Parser { get { return _parser; } }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public static MessageDescriptor Descriptor { get { return DescriptorHolder.GetFileDescriptor().MessageTypes[3]; } }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    MessageDescriptor IMessage.Descriptor { get { return Descriptor; } }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public ModeMessage6 Clone()
    {
        return new ModeMessage6(this);
    }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public ModeMessage6.Modes.ModeKind Mode
    {
        get { return _mode; }
        set { _mode = value; }
    }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public override bool Equals(object other)
    {
        return Equals(other as ModeMessage6);
    }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public bool Equals(ModeMessage6 other)
    {
        if (other == null)
            return false;
        if (object.ReferenceEquals(other, this))
            return true;
        if (Mode != other.Mode)
            return false;
        return object.Equals(_unknownFields, other._unknownFields);
    }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public override int GetHashCode()
    {
        int hash = 1;
        if (Mode != ModeMessage6.Modes.ModeKind.Unspecified)
            hash ^= Mode.GetHashCode();
        if (_unknownFields != null)
            hash ^= _unknownFields.GetHashCode();
        return hash;
    }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public override string ToString()
    {
        return JsonFormatter.ToDiagnosticString(this);
    }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public void WriteTo(CodedOutputStream output)
    {
        output.WriteRawMessage(this);
    }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    void IBufferMessage.InternalWriteTo(ref WriteContext output)
    {
        if (Mode != ModeMessage6.Modes.ModeKind.Unspecified)
        {
            output.WriteRawTag(8);
            output.WriteEnum((int)Mode);
        }
        if (_unknownFields != null)
            _unknownFields.WriteTo(ref output);
    }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public int CalculateSize()
    {
        int size = 0;
        if (Mode != ModeMessage6.Modes.ModeKind.Unspecified)
            size += 1 + CodedOutputStream.ComputeEnumSize((int)Mode);
        if (_unknownFields != null)
            size += _unknownFields.CalculateSize();
        return size;
    }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public void MergeFrom(ModeMessage6 other)
    {
        if (other == null)
            return;
        if (other.Mode != ModeMessage6.Modes.ModeKind.Unspecified)
            Mode = other.Mode;
        _unknownFields = UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public void MergeFrom(CodedInputStream input)
    {
        input.ReadRawMessage(this);
    }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    void IBufferMessage.InternalMergeFrom(ref ParseContext input)
    {
        uint tag;
        while ((tag = input.ReadTag()) != 0)
        {
            if ((tag & 7) == 4)
                return;
            switch (tag)
            {
                default:
                    _unknownFields = UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                    break;
                case 8:
                    Mode = (ModeMessage6.Modes.ModeKind)input.ReadEnum();
                    break;
            }
        }
    }

    /// <summary>
    /// The nested types of ModeMessage6.
    /// </summary>
    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public static partial class Modes
    {
        public enum ModeKind
        {
            [OriginalName("MODE_KIND_UNSPECIFIED")] Unspecified = 0,
            [OriginalName("MODE_KIND_LOCAL")] Local = 1,
            [OriginalName("MODE_KIND_NETWORK")] Network = 2,
            [OriginalName("MODE_KIND_REMOVABLE")] Removable = 3,
            [OriginalName("MODE_KIND_CLOUD")] Cloud = 4,
            [OriginalName("MODE_KIND_VIRTUAL")] Virtual = 5,
        }
    }
}
