public sealed partial class LimitMessage : Google.Protobuf.IMessage<LimitMessage>, Google.Protobuf.IMessage, System.IEquatable<LimitMessage>, Google.Protobuf.IDeepCloneable<LimitMessage>, Google.Protobuf.IBufferMessage
{
    /// <summary>
    /// Fields read from the wire that this type has no case for. They are kept so they can be
    /// written back out unchanged, and the field stays null until the first one is seen.
    /// </summary>
    private Google.Protobuf.UnknownFieldSet unknownFields;
    /// <summary>
    /// Backing store for Value. Zero is the proto3 default and counts as "not set" when writing,
    /// sizing and merging.
    /// </summary>
    private int value;

    [System.Diagnostics.DebuggerNonUserCode, System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public LimitMessage(LimitMessage other)
        : this()
    {
        // Copy constructor behind Clone. The int is copied by value and the unknown-field set is
        // cloned, so the new instance holds no mutable state in common with the source.
        this.value = other.value;
        this.unknownFields = Google.Protobuf.UnknownFieldSet.Clone(other.unknownFields);
    }

    /// <summary>
    /// Shared parser whose factory yields empty instances; parsing then fills each one through
    /// InternalMergeFrom.
    /// </summary>
    private static readonly Google.Protobuf.MessageParser<LimitMessage> parser = new Google.Protobuf.MessageParser<LimitMessage>(() => new LimitMessage());

    [System.Diagnostics.DebuggerNonUserCode, System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static Google.Protobuf.MessageParser<LimitMessage> Parser
    {
        get
        {
            return parser;
        }
    }

    [System.Diagnostics.DebuggerNonUserCode, System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static Google.Protobuf.Reflection.MessageDescriptor StaticDescriptor
    {
        get
        {
            // The index must match this message's position in the file descriptor's message list,
            // or a different type's descriptor is returned.
            return DescriptorHolder.GetFileDescriptor().MessageTypes[5];
        }
    }

    [System.Diagnostics.DebuggerNonUserCode, System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    Google.Protobuf.Reflection.MessageDescriptor Google.Protobuf.IMessage.Descriptor
    {
        get
        {
            return LimitMessage.StaticDescriptor;
        }
    }

    [System.Diagnostics.DebuggerNonUserCode, System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public LimitMessage Clone()
    {
        return new LimitMessage(this);
    }

    [System.Diagnostics.DebuggerNonUserCode, System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int Value
    {
        get
        {
            return this.value;
        }
        set
        {
            this.value = value;
        }
    }
    [System.Diagnostics.DebuggerNonUserCode, System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other)
    {
        return this.Equals(other as LimitMessage);
    }

    [System.Diagnostics.DebuggerNonUserCode, System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(LimitMessage other)
    {
        if (other == null)
        {
            return false;
        }
        if (object.ReferenceEquals(other, this))
        {
            return true;
        }
        if (this.Value != other.Value)
        {
            return false;
        }
        // Value is already known to match, so the result rests on the unknown fields. Two
        // instances with the same Value but different extra wire data compare unequal.
        return object.Equals(this.unknownFields, other.unknownFields);
    }

    [System.Diagnostics.DebuggerNonUserCode, System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode()
    {
        int hash = 1;
        // A zero Value leaves the hash at 1, the same as an instance whose Value was never set.
        if (this.Value != 0) hash ^= this.Value.GetHashCode();
        if (this.unknownFields != null)
        {
            hash ^= this.unknownFields.GetHashCode();
        }
        return hash;
    }

    [System.Diagnostics.DebuggerNonUserCode, System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString()
    {
        return Google.Protobuf.JsonFormatter.ToDiagnosticString(this);
    }

    [System.Diagnostics.DebuggerNonUserCode, System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(Google.Protobuf.CodedOutputStream output)
    {
        // Delegates to the buffer-based writer, which ends up in InternalWriteTo below.
        output.WriteRawMessage(this);
    }

    [System.Diagnostics.DebuggerNonUserCode, System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void Google.Protobuf.IBufferMessage.InternalWriteTo(ref Google.Protobuf.WriteContext output)
    {
        // A zero Value writes nothing, so a default instance serializes to zero bytes unless it
        // carries unknown fields.
        if (this.Value != 0)
        {
            // Tag 8 is field number 1 shifted left by three, combined with wire type 0 (varint).
            output.WriteRawTag(8);
            output.WriteInt32(this.Value);
        }
        if (this.unknownFields != null)
        {
            this.unknownFields.WriteTo(ref output);
        }
    }

    [System.Diagnostics.DebuggerNonUserCode, System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize()
    {
        int size = 0;
        if (this.Value != 0)
        {
            // One tag byte plus the varint length. For example, Value 300 takes 2 varint bytes, so
            // 3 in total, and any negative value takes 10 varint bytes. This must stay in step
            // with InternalWriteTo, or length prefixes a parent computes from it will be wrong.
            size += 1 + Google.Protobuf.CodedOutputStream.ComputeInt32Size(this.Value);
        }
        if (this.unknownFields != null)
        {
            size += this.unknownFields.CalculateSize();
        }
        return size;
    }

    [System.Diagnostics.DebuggerNonUserCode, System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(LimitMessage other)
    {
        if (other == null)
        {
            return;
        }
        // A zero in other never overwrites a non-zero Value here, because zero means unset.
        if (other.Value != 0)
        {
            this.Value = other.Value;
        }
        this.unknownFields = Google.Protobuf.UnknownFieldSet.MergeFrom(this.unknownFields, other.unknownFields);
    }

    [System.Diagnostics.DebuggerNonUserCode, System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(Google.Protobuf.CodedInputStream input)
    {
        input.ReadRawMessage(this);
    }

    [System.Diagnostics.DebuggerNonUserCode, System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void Google.Protobuf.IBufferMessage.InternalMergeFrom(ref Google.Protobuf.ParseContext input)
    {
        uint tag;
        // ReadTag returns 0 at the end of input, which ends the loop.
        while ((tag = input.ReadTag()) != 0)
        {
            // Wire type 4 is end-group. Breaking here hands control back to the caller that is
            // reading the enclosing group.
            if ((tag & 7) == 4)
            {
                break;
            }
            switch (tag)
            {
                default:
                    // Unrecognized tags are stored rather than dropped, so they survive a
                    // parse-then-write round trip.
                    this.unknownFields = Google.Protobuf.UnknownFieldSet.MergeFieldFrom(this.unknownFields, ref input);
                    break;
                case 8:
                    {
                        // If field 1 occurs more than once, the last value read wins.
                        this.Value = input.ReadInt32();
                        break;
                    }
            }
        }
    }
}
