using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using Google.Protobuf;
using Google.Protobuf.Reflection;

/// <summary>
/// Protobuf message with one enum field, current_mode = 1: the envelope of a payload
/// (ConversionExtensions3) and the first alternative of OptionMessage.
/// </summary>
public sealed class ModeMessage2 : IMessage<ModeMessage2>, IMessage, IEquatable<ModeMessage2>, IDeepCloneable<ModeMessage2>, IBufferMessage
{
    private static readonly MessageParser<ModeMessage2> _parser = new MessageParser<ModeMessage2>(() => new ModeMessage2());
    private UnknownFieldSet _unknownFields;
    private ModeMessage2.EnvelopeOptions.Mode _currentMode = ModeMessage2.EnvelopeOptions.Mode.Unspecified;

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public ModeMessage2()
    {
    }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public ModeMessage2(ModeMessage2 other) : this()
    {
        _currentMode = other._currentMode;
        _unknownFields = UnknownFieldSet.Clone(other._unknownFields);
    }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public static MessageParser<ModeMessage2> Parser { get { return _parser; } }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public static MessageDescriptor Descriptor { get { return DescriptorHolder.GetFileDescriptor().MessageTypes[1]; } }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    MessageDescriptor IMessage.Descriptor { get { return Descriptor; } }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public ModeMessage2 Clone()
    {
        return new ModeMessage2(this);
    }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public ModeMessage2.EnvelopeOptions.Mode CurrentMode
    {
        get { return _currentMode; }
        set { _currentMode = value; }
    }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public override bool Equals(object other)
    {
        return Equals(other as ModeMessage2);
    }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public bool Equals(ModeMessage2 other)
    {
        if (other == null)
            return false;
        if (object.ReferenceEquals(other, this))
            return true;
        if (CurrentMode != other.CurrentMode)
            return false;
        return object.Equals(_unknownFields, other._unknownFields);
    }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public override int GetHashCode()
    {
        int hash = 1;
        if (CurrentMode != ModeMessage2.EnvelopeOptions.Mode.Unspecified)
            hash ^= CurrentMode.GetHashCode();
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
        if (CurrentMode != ModeMessage2.EnvelopeOptions.Mode.Unspecified)
        {
            output.WriteRawTag(8);
            output.WriteEnum((int)CurrentMode);
        }
        if (_unknownFields != null)
            _unknownFields.WriteTo(ref output);
    }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public int CalculateSize()
    {
        int size = 0;
        if (CurrentMode != ModeMessage2.EnvelopeOptions.Mode.Unspecified)
            size += 1 + CodedOutputStream.ComputeEnumSize((int)CurrentMode);
        if (_unknownFields != null)
            size += _unknownFields.CalculateSize();
        return size;
    }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public void MergeFrom(ModeMessage2 other)
    {
        if (other == null)
            return;
        if (other.CurrentMode != ModeMessage2.EnvelopeOptions.Mode.Unspecified)
            CurrentMode = other.CurrentMode;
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
                    CurrentMode = (ModeMessage2.EnvelopeOptions.Mode)input.ReadEnum();
                    break;
            }
        }
    }

    /// <summary>
    /// The nested types of ModeMessage2.
    /// </summary>
    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public static partial class EnvelopeOptions
    {
        public enum Mode
        {
            [OriginalName("MODE_UNSPECIFIED")] Unspecified = 0,
            [OriginalName("MODE_NBC")] Nbc = 1,
            [OriginalName("MODE_NET")] Net = 2,
            [OriginalName("MODE_PNGP4")] Pngp4 = 3,
            [OriginalName("MODE_PVM")] Pvm = 4,
            [OriginalName("MODE_SERVICE")] Service = 5,
            [OriginalName("MODE_EUP")] Eup = 6,
            [OriginalName("MODE_EUP_ROUTINE")] EupRoutine = 7,
        }
    }
}
