using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using Google.Protobuf;
using Google.Protobuf.Reflection;

/// <summary>
/// Protobuf message with no declared fields: the second alternative of OptionMessage. Fields read
/// from the wire are kept as unknown fields.
/// </summary>
public sealed class LabeledMessage : IMessage<LabeledMessage>, IMessage, IEquatable<LabeledMessage>, IDeepCloneable<LabeledMessage>, IBufferMessage
{
    private static readonly MessageParser<LabeledMessage> _parser = new MessageParser<LabeledMessage>(() => new LabeledMessage());
    private UnknownFieldSet _unknownFields;

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public LabeledMessage()
    {
    }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public LabeledMessage(LabeledMessage other) : this()
    {
        _unknownFields = UnknownFieldSet.Clone(other._unknownFields);
    }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public static MessageParser<LabeledMessage> Parser { get { return _parser; } }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public static MessageDescriptor Descriptor { get { return DescriptorHolder.GetFileDescriptor().MessageTypes[2]; } }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    MessageDescriptor IMessage.Descriptor { get { return Descriptor; } }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public LabeledMessage Clone()
    {
        return new LabeledMessage(this);
    }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public override bool Equals(object other)
    {
        return Equals(other as LabeledMessage);
    }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public bool Equals(LabeledMessage other)
    {
        if (other == null)
            return false;
        if (object.ReferenceEquals(other, this))
            return true;
        return object.Equals(_unknownFields, other._unknownFields);
    }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public override int GetHashCode()
    {
        int hash = 1;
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
        if (_unknownFields != null)
            _unknownFields.WriteTo(ref output);
    }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public int CalculateSize()
    {
        int size = 0;
        if (_unknownFields != null)
            size += _unknownFields.CalculateSize();
        return size;
    }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public void MergeFrom(LabeledMessage other)
    {
        if (other == null)
            return;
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
            _unknownFields = UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
        }
    }
}
