public sealed partial class OptionMessage : Google.Protobuf.IMessage<OptionMessage>, Google.Protobuf.IMessage, System.IEquatable<OptionMessage>, Google.Protobuf.IDeepCloneable<OptionMessage>, Google.Protobuf.IBufferMessage
{
    /// <summary>
    /// Unrecognized wire fields, preserved across parsing and writing. The field stays null until
    /// one is seen.
    /// </summary>
    private Google.Protobuf.UnknownFieldSet unknownFields;
    /// <summary>
    /// Holds whichever oneof member is set, typed as object. The meaning of the value is decided by
    /// optionCase.
    /// </summary>
    private object option;
    /// <summary>
    /// Discriminator for option. The getters cast option only when this matches, so the two fields
    /// are always changed together by the setters and ClearOption.
    /// </summary>
    private OptionMessage.OptionCase optionCase;
    [System.Diagnostics.DebuggerNonUserCode, System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public OptionMessage(OptionMessage other)
        : this()
    {
        // Only the active member is deep-copied, through its own Clone. When the case is None
        // nothing is assigned, so the copy's option stays unset.
        switch (other.Case)
        {
            case OptionCase.MdmComponent:
                this.OptionOne = other.OptionOne.Clone();
                break;
            case OptionCase.Party:
                this.OptionTwo = other.OptionTwo.Clone();
                break;
        }
        this.unknownFields = Google.Protobuf.UnknownFieldSet.Clone(other.unknownFields);
    }

    private static readonly Google.Protobuf.MessageParser<OptionMessage> parser = new Google.Protobuf.MessageParser<OptionMessage>(() => {
				return new OptionMessage();
			});

    [System.Diagnostics.DebuggerNonUserCode, System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static Google.Protobuf.MessageParser<OptionMessage> Parser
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
            // Index into the file descriptor's message list. It must match this message's position
            // there.
            return DescriptorHolder.GetFileDescriptor().MessageTypes[37];
        }
    }

    [System.Diagnostics.DebuggerNonUserCode, System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    Google.Protobuf.Reflection.MessageDescriptor Google.Protobuf.IMessage.Descriptor
    {
        get
        {
            return OptionMessage.StaticDescriptor;
        }
    }

    [System.Diagnostics.DebuggerNonUserCode, System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public OptionMessage Clone()
    {
        return new OptionMessage(this);
    }

    [System.Diagnostics.DebuggerNonUserCode, System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ModeMessage2 OptionOne
    {
        get
        {
            // Returns null rather than throwing when the other member or nothing is set, so
            // callers can test for null.
            return this.optionCase == OptionCase.MdmComponent ? ((ModeMessage2)this.option) : null;
        }
        set
        {
            // Assigning replaces whatever member was held before; for example, setting OptionOne
            // while OptionTwo was active drops OptionTwo. Assigning null resets the case to None.
            this.option = value;
            this.optionCase = null == value ? OptionCase.None : OptionCase.MdmComponent;
        }
    }

    [System.Diagnostics.DebuggerNonUserCode, System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public LabeledMessage OptionTwo
    {
        get
        {
            return this.optionCase == OptionCase.Party ? ((LabeledMessage)this.option) : null;
        }
        set
        {
            // Like OptionOne's setter, this discards an active OptionOne, and assigning null
            // clears the oneof even if OptionOne was the active member.
            this.option = value;
            this.optionCase = null == value ? OptionCase.None : OptionCase.Party;
        }
    }

    [System.Diagnostics.DebuggerNonUserCode, System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public OptionMessage.OptionCase Case
    {
        get
        {
            return this.optionCase;
        }
    }
    [System.Diagnostics.DebuggerNonUserCode, System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void ClearOption()
    {
        // Both fields are reset together, so both getters return null and Case reports None
        // afterwards.
        this.optionCase = OptionCase.None;
        this.option = null;
    }

    [System.Diagnostics.DebuggerNonUserCode, System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other)
    {
        return this.Equals(other as OptionMessage);
    }

    [System.Diagnostics.DebuggerNonUserCode, System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(OptionMessage other)
    {
        if (other == null)
        {
            return false;
        }
        if (object.ReferenceEquals(other, this))
        {
            return true;
        }
        // Each getter returns null unless its member is active, so these two checks compare the
        // active payloads. A mismatch in which member is set shows up as one side being null.
        if (!object.Equals(this.OptionOne, other.OptionOne))
        {
            return false;
        }
        if (!object.Equals(this.OptionTwo, other.OptionTwo))
        {
            return false;
        }
        if (this.Case != other.Case)
        {
            return false;
        }
        return object.Equals(this.unknownFields, other.unknownFields);
    }

    [System.Diagnostics.DebuggerNonUserCode, System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode()
    {
        int hash = 1;
        if (this.optionCase == OptionCase.MdmComponent)
        {
            hash ^= this.OptionOne.GetHashCode();
        }
        if (this.optionCase == OptionCase.Party)
        {
            hash ^= this.OptionTwo.GetHashCode();
        }
        // The case number is mixed in too, so the hash depends on which member is active, in line
        // with Equals comparing Case.
        hash ^= (int)this.optionCase;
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
        output.WriteRawMessage(this);
    }

    [System.Diagnostics.DebuggerNonUserCode, System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void Google.Protobuf.IBufferMessage.InternalWriteTo(ref Google.Protobuf.WriteContext output)
    {
        // Only the active member is written. Tag 10 is field 1 and tag 18 is field 2, both with
        // wire type 2 (length-delimited). WriteMessage adds the length prefix before the nested
        // body.
        if (this.optionCase == OptionCase.MdmComponent)
        {
            output.WriteRawTag(10);
            output.WriteMessage(this.OptionOne);
        }
        if (this.optionCase == OptionCase.Party)
        {
            output.WriteRawTag(18);
            output.WriteMessage(this.OptionTwo);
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
        if (this.optionCase == OptionCase.MdmComponent)
        {
            // Tag byte plus ComputeMessageSize, which covers both the nested length prefix and the
            // body. This must mirror InternalWriteTo exactly.
            size += 1 + Google.Protobuf.CodedOutputStream.ComputeMessageSize(this.OptionOne);
        }
        if (this.optionCase == OptionCase.Party)
        {
            size += 1 + Google.Protobuf.CodedOutputStream.ComputeMessageSize(this.OptionTwo);
        }
        if (this.unknownFields != null)
        {
            size += this.unknownFields.CalculateSize();
        }
        return size;
    }

    [System.Diagnostics.DebuggerNonUserCode, System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(OptionMessage other)
    {
        if (other == null)
        {
            return;
        }
        // Merging follows other's case: a member held by other is merged into this instance's
        // matching member. When other is in case None, this instance's option is left untouched.
        switch (other.Case)
        {
            case OptionCase.MdmComponent:
                // The getter also returns null when this instance holds OptionTwo, so a new
                // instance is assigned, replacing OptionTwo rather than merging across types.
                if (this.OptionOne == null)
                {
                    this.OptionOne = new ModeMessage2();
                }
                this.OptionOne.MergeFrom(other.OptionOne);
                break;
            case OptionCase.Party:
                if (this.OptionTwo == null)
                {
                    this.OptionTwo = new LabeledMessage();
                }
                this.OptionTwo.MergeFrom(other.OptionTwo);
                break;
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
        while ((tag = input.ReadTag()) != 0)
        {
            // Wire type 4 ends a group. Stopping here returns control to the caller reading the
            // enclosing group.
            if ((tag & 7) == 4)
            {
                break;
            }
            switch (tag)
            {
                default:
                    // Tags other than 10 and 18 are kept in the unknown-field set instead of being
                    // discarded.
                    this.unknownFields = Google.Protobuf.UnknownFieldSet.MergeFieldFrom(this.unknownFields, ref input);
                    break;
                case 10:
                    {
                        // A fresh message is built and, if field 1 was already active, seeded with
                        // its contents. This way, repeated occurrences on the wire merge into one
                        // value, as protobuf requires. The setter then switches the case, even if
                        // OptionTwo was set before.
                        ModeMessage2 message = new ModeMessage2();
                        if (this.optionCase == OptionCase.MdmComponent)
                        {
                            message.MergeFrom(this.OptionOne);
                        }
                        input.ReadMessage(message);
                        this.OptionOne = message;
                        break;
                    }
                case 18:
                    {
                        // Field 2 works the same way: an existing OptionTwo is merged in first,
                        // then the data read from the wire, and any active OptionOne is replaced.
                        LabeledMessage message = new LabeledMessage();
                        if (this.optionCase == OptionCase.Party)
                        {
                            message.MergeFrom(this.OptionTwo);
                        }
                        input.ReadMessage(message);
                        this.OptionTwo = message;
                        break;
                    }
            }
        }
    }
}
