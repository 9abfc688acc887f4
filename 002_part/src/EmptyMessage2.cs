/*
 * Protobuf message with no declared fields. Anything read from the wire is kept as unknown fields,
 * so copying, equality, hashing, sizing and writing all reduce to work on one UnknownFieldSet.
 * Parsing runs MergeFrom(CodedInputStream) to ReadRawMessage to InternalMergeFrom, and writing
 * runs WriteTo to WriteRawMessage to InternalWriteTo. Its descriptor is entry 8 of the file
 * descriptor's message types.
 */
using Google.Protobuf;
using Google.Protobuf.Collections;
using Google.Protobuf.Reflection;
using Grpc.Core;
using System;

public sealed partial class EmptyMessage2 : IMessage<EmptyMessage2>, IMessage, IEquatable<EmptyMessage2>, IDeepCloneable<EmptyMessage2>, IBufferMessage
{
    /// <summary>
    /// Stays null until unknown data is parsed or merged in. Each member treats null as empty:
    /// nothing is written, the size is 0 and the hash is unchanged.
    /// </summary>
    private UnknownFieldSet unknownFields;

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public EmptyMessage2(EmptyMessage2 other) : this()
    {
        // Gives the copy its own unknown-field set, so later merges into either instance do not
        // show up in the other.
        unknownFields = UnknownFieldSet.Clone(other.unknownFields);
    }
    /// <summary>
    /// Shared by all callers. Its factory creates a fresh instance for each parse, so parsed
    /// messages never share state.
    /// </summary>
    private static readonly MessageParser<EmptyMessage2> parser = new MessageParser<EmptyMessage2>(() => new EmptyMessage2());

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static MessageParser<EmptyMessage2> Parser
    {
        get { return parser; }
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static MessageDescriptor StaticDescriptor
    {
        // Index 8 is this message's position in the file descriptor's MessageTypes list and must
        // match the declaration order in the schema.
        get { return DescriptorHolder.GetFileDescriptor().MessageTypes[8]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    MessageDescriptor IMessage.Descriptor
    {
        get { return StaticDescriptor; }
    }

    /// <summary>
    /// Creates a deep clone of this object.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public EmptyMessage2 Clone()
    {
        return new EmptyMessage2(this);
    }
    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other)
    {
        return Equals(other as EmptyMessage2);
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(EmptyMessage2 other)
    {
        if (ReferenceEquals(other, null))
        {
            return false;
        }
        if (ReferenceEquals(other, this))
        {
            return true;
        }
        // Two instances with no unknown data both hold null here and compare equal.
        return Equals(unknownFields, other.unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode()
    {
        // Starting at 1 means an instance without unknown fields always hashes to 1.
        int hash = 1;
        if (unknownFields != null)
        {
            hash ^= unknownFields.GetHashCode();
        }
        return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString()
    {
        return JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(CodedOutputStream output)
    {
        // WriteRawMessage calls back into InternalWriteTo through IBufferMessage.
        output.WriteRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void IBufferMessage.InternalWriteTo(ref WriteContext output)
    {
        if (unknownFields != null)
        {
            unknownFields.WriteTo(ref output);
        }
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize()
    {
        // An instance with no unknown fields serializes to 0 bytes.
        int size = 0;
        if (unknownFields != null)
        {
            size += unknownFields.CalculateSize();
        }
        return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(EmptyMessage2 other)
    {
        // Merging null is a no-op rather than an error.
        if (other == null)
        {
            return;
        }
        unknownFields = UnknownFieldSet.MergeFrom(unknownFields, other.unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(CodedInputStream input)
    {
        input.ReadRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void IBufferMessage.InternalMergeFrom(ref ParseContext input)
    {
        uint tag;
        // ReadTag returns 0 at the end of the input, which ends the loop.
        while ((tag = input.ReadTag()) != 0)
        {
            // Wire type 4 is end-group, which ends this message when it was embedded as a group.
            // For example, tag 12 gives 12 & 7 = 4, the end of group field 1.
            if ((tag & 7) == 4)
            {
                return;
            }
            // Every field is unknown to this type, so each one is stored and written out again
            // unchanged.
            unknownFields = UnknownFieldSet.MergeFieldFrom(unknownFields, ref input);
        }
    }
}
