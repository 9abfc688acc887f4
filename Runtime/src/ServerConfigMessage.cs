using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using Google.Protobuf;
using Google.Protobuf.Reflection;

/// <summary>
/// Protobuf message with no declared fields: an entry of EntryList. Fields read
/// from the wire are kept as unknown fields.
/// </summary>
public sealed class ServerConfigMessage : IMessage<ServerConfigMessage>, IMessage, IEquatable<ServerConfigMessage>, IDeepCloneable<ServerConfigMessage>, IBufferMessage
{
    private static readonly MessageParser<ServerConfigMessage> _parser = new MessageParser<ServerConfigMessage>(() => new ServerConfigMessage());
    private UnknownFieldSet _unknownFields;

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public ServerConfigMessage()
    {
    }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public ServerConfigMessage(ServerConfigMessage other) : this()
    {
        _unknownFields = UnknownFieldSet.Clone(other._unknownFields);
    }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public static MessageParser<ServerConfigMessage> Parser { get { return _parser; } }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public static MessageDescriptor Descriptor { get { return DescriptorHolder.GetFileDescriptor().MessageTypes[0]; } }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    MessageDescriptor IMessage.Descriptor { get { return Descriptor; } }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public ServerConfigMessage Clone()
    {
        return new ServerConfigMessage(this);
    }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public override bool Equals(object other)
    {
        return Equals(other as ServerConfigMessage);
    }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public bool Equals(ServerConfigMessage other)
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
    public void MergeFrom(ServerConfigMessage other)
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
