using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using Google.Protobuf;
using Google.Protobuf.Reflection;

public sealed class EmptyMessage3 : IMessage<EmptyMessage3>, IMessage, IEquatable<EmptyMessage3>, IDeepCloneable<EmptyMessage3>, IBufferMessage
{
    private static readonly MessageParser<EmptyMessage3> _parser = new MessageParser<EmptyMessage3>(() => new EmptyMessage3());
    private UnknownFieldSet _unknownFields;

    public EmptyMessage3()
    {
    }

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public EmptyMessage3(EmptyMessage3 other) : this()
    {
        _unknownFields = UnknownFieldSet.Clone(other._unknownFields);
    }

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public static MessageParser<EmptyMessage3> Parser { get { return _parser; } }

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public static MessageDescriptor Descriptor { get { return DescriptorHolder.GetFileDescriptor().MessageTypes[14]; } }

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    MessageDescriptor IMessage.Descriptor
    {
        get { return Descriptor; }
    }

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public EmptyMessage3 Clone()
    {
        EmptyMessage3 clone = new EmptyMessage3(this);
        return clone;
    }

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public override bool Equals(object other)
    {
        return Equals(other as EmptyMessage3);
    }

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public bool Equals(EmptyMessage3 other)
    {
        if (other == null)
            return false;

        if (object.ReferenceEquals(other, this))
            return true;

        return object.Equals(_unknownFields, other._unknownFields);
    }

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public override int GetHashCode()
    {
        int hash = 1;
        if (_unknownFields != null)
            hash ^= _unknownFields.GetHashCode();

        return hash;
    }

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public override string ToString()
    {
        return JsonFormatter.ToDiagnosticString(this);
    }

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public void WriteTo(CodedOutputStream output)
    {
        output.WriteRawMessage(this);
    }

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    void IBufferMessage.InternalWriteTo(ref WriteContext output)
    {
        if (_unknownFields != null)
            _unknownFields.WriteTo(ref output);
    }

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public int CalculateSize()
    {
        int size = 0;
        if (_unknownFields != null)
            size += _unknownFields.CalculateSize();

        return size;
    }

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public void MergeFrom(EmptyMessage3 other)
    {
        if (other == null)
            return;

        _unknownFields = UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public void MergeFrom(CodedInputStream input)
    {
        input.ReadRawMessage(this);
    }

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    void IBufferMessage.InternalMergeFrom(ref ParseContext input)
    {
        uint segment;
        while ((segment = input.ReadTag()) != 0)
        {
            if ((segment & 7U) == 4U)
                break;

            _unknownFields = UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
        }
    }
}
