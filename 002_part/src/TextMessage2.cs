/*
 * Protobuf message with one string field (number 1, exposed as Value) plus any unknown fields.
 * Value is never null: it starts empty and the setter rejects null. The empty string is the
 * default, so it is left out of the wire output, the size, the hash and merges. Parsing runs
 * MergeFrom(CodedInputStream) to ReadRawMessage to InternalMergeFrom, and writing runs WriteTo to
 * WriteRawMessage to InternalWriteTo. CalculateSize must count exactly the bytes that
 * InternalWriteTo emits. Its descriptor is entry 17 of the file's message types.
 */
using Google.Protobuf;
using Google.Protobuf.Collections;
using Google.Protobuf.Reflection;
using Grpc.Core;
using System;
using System.Linq;

public sealed class TextMessage2 : IMessage<TextMessage2>, IMessage, IEquatable<TextMessage2>, IDeepCloneable<TextMessage2>, IBufferMessage
{
    private UnknownFieldSet unknownFields;
    /// <summary>
    /// The invariant is that this is never null. Starting from the empty string means a new
    /// instance writes no bytes for the field.
    /// </summary>
    private string value = string.Empty;

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public TextMessage2()
    {
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public TextMessage2(TextMessage2 other) : this()
    {
        // Strings are immutable, so copying the reference is enough for a deep clone. The unknown
        // fields are cloned separately.
        value = other.value;
        unknownFields = UnknownFieldSet.Clone(other.unknownFields);
    }
    /// <summary>
    /// Shared by all callers. Its factory returns a fresh instance for each parse.
    /// </summary>
    private static readonly MessageParser<TextMessage2> parser = new MessageParser<TextMessage2>(() => new TextMessage2());

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static MessageParser<TextMessage2> Parser
    {
        get { return parser; }
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static MessageDescriptor StaticDescriptor
    {
        // Index 17 is this message's position in the file descriptor's MessageTypes list and must
        // match the declaration order in the schema.
        get { return DescriptorHolder.GetFileDescriptor().MessageTypes[17]; }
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
    public TextMessage2 Clone()
    {
        return new TextMessage2(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string Value
    {
        get { return value; }
        set
        {
            // CheckNotNull throws on null, which keeps the non-null invariant that the writers and
            // hash code rely on. The looked-up string is the name passed to that check.
            this.value = ProtoPreconditions.CheckNotNull(value, StringTable.Lookup(998813324));
        }
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other)
    {
        return Equals(other as TextMessage2);
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(TextMessage2 other)
    {
        if (ReferenceEquals(other, null))
        {
            return false;
        }
        if (ReferenceEquals(other, this))
        {
            return true;
        }
        // String != compares content ordinally, not by reference.
        if (Value != other.Value) return false;
        return Equals(unknownFields, other.unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode()
    {
        int hash = 1;
        // An empty Value is skipped, so a default instance without unknown fields hashes to 1.
        if (Value.Length != 0) hash ^= Value.GetHashCode();
        if (unknownFields != null) hash ^= unknownFields.GetHashCode();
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
        output.WriteRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void IBufferMessage.InternalWriteTo(ref WriteContext output)
    {
        if (Value.Length != 0)
        {
            // Tag 10 is (field 1 << 3) | wire type 2 (length-delimited): 8 + 2 = 10.
            output.WriteRawTag(10);
            // WriteString writes a varint byte length and then the UTF-8 bytes.
            output.WriteString(Value);
        }
        if (unknownFields != null)
        {
            unknownFields.WriteTo(ref output);
        }
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize()
    {
        int size = 0;
        if (Value.Length != 0)
        {
            // One byte for tag 10 plus the length prefix and the UTF-8 bytes. For "abc" this is 1
            // + (1 + 3) = 5 bytes.
            size += 1 + CodedOutputStream.ComputeStringSize(Value);
        }
        if (unknownFields != null)
        {
            size += unknownFields.CalculateSize();
        }
        return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(TextMessage2 other)
    {
        if (other == null)
        {
            return;
        }
        // Only a non-empty value from the other message replaces this one, so merging a default
        // instance keeps the current Value.
        if (other.Value.Length != 0)
        {
            Value = other.Value;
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
        while ((tag = input.ReadTag()) != 0)
        {
            // Wire type 4 is end-group and ends this message when it is embedded as a group.
            if ((tag & 7) == 4)
            {
                return;
            }
            switch (tag)
            {
                default:
                    // Tags other than 10 are kept as unknown fields, so they are written out
                    // again.
                    unknownFields = UnknownFieldSet.MergeFieldFrom(unknownFields, ref input);
                    break;
                // If field 1 appears more than once, each read overwrites the last, so the final
                // occurrence wins.
                case 10:
                    {
                        Value = input.ReadString();
                        break;
                    }
            }
        }
    }
}
