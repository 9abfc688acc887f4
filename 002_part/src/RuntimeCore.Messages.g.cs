public sealed class TextEntry : Google.Protobuf.IMessage<TextEntry>, Google.Protobuf.IMessage, System.IEquatable<TextEntry>, Google.Protobuf.IDeepCloneable<TextEntry>, Google.Protobuf.IBufferMessage
{
    private Google.Protobuf.UnknownFieldSet _unknownFields;
    private bool flag_;
    private string first_ = string.Empty;
    private string second_ = string.Empty;

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public TextEntry()
    {
    }
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public TextEntry(TextEntry other) : this()
    {
        first_ = other.first_;
        second_ = other.second_;
        flag_ = other.flag_;
        _unknownFields = Google.Protobuf.UnknownFieldSet.Clone(other._unknownFields);
    }
    private static readonly Google.Protobuf.MessageParser<TextEntry> _parser = new Google.Protobuf.MessageParser<TextEntry>(static () => new TextEntry());
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static Google.Protobuf.MessageParser<TextEntry> Parser { get { return _parser; } }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static Google.Protobuf.Reflection.MessageDescriptor MessageDescriptor
    {
        get { return DescriptorHolder.GetFileDescriptor().MessageTypes[28]; }
    }
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    Google.Protobuf.Reflection.MessageDescriptor Google.Protobuf.IMessage.Descriptor
    {
        get { return MessageDescriptor; }
    }
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public TextEntry Clone()
    {
        return new TextEntry(this);
    }
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string First
    {
        get { return first_; }
        set
        {
            first_ = Google.Protobuf.ProtoPreconditions.CheckNotNull(value, StringTable.Lookup(998813324));
        }
    }
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string Second
    {
        get { return second_; }
        set
        {
            second_ = Google.Protobuf.ProtoPreconditions.CheckNotNull(value, StringTable.Lookup(998813324));
        }
    }
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Flag
    {
        get { return flag_; }
        set
        {
            flag_ = value;
        }
    }
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object? other)
    {
        return Equals(other as TextEntry);
    }
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(TextEntry? other)
    {
        if (ReferenceEquals(other, null))
        {
            return false;
        }
        if (ReferenceEquals(other, this))
        {
            return true;
        }
        if (First != other.First) return false;
        if (Second != other.Second) return false;
        if (Flag != other.Flag) return false;
        return object.Equals(_unknownFields, other._unknownFields);
    }
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode()
    {
        int hash = 1;
        if (First.Length != 0) hash ^= First.GetHashCode();
        if (Second.Length != 0) hash ^= Second.GetHashCode();
        if (Flag != false) hash ^= Flag.GetHashCode();
        if (_unknownFields != null)
        {
            hash ^= _unknownFields.GetHashCode();
        }
        return hash;
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString()
    {
        return Google.Protobuf.JsonFormatter.ToDiagnosticString(this);
    }
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(Google.Protobuf.CodedOutputStream output)
    {
        output.WriteRawMessage(this);
    }
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void Google.Protobuf.IBufferMessage.InternalWriteTo(ref Google.Protobuf.WriteContext output)
    {
      if (First.Length != 0) {
        output.WriteRawTag(10);
        output.WriteString(First);
      }
      if (Second.Length != 0) {
        output.WriteRawTag(18);
        output.WriteString(Second);
      }
      if (Flag != false) {
        output.WriteRawTag(24);
        output.WriteBool(Flag);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize()
    {
        int size = 0;
        if (First.Length != 0) {
          size += 1 + Google.Protobuf.CodedOutputStream.ComputeStringSize(First);
        }
        if (Second.Length != 0) {
          size += 1 + Google.Protobuf.CodedOutputStream.ComputeStringSize(Second);
        }
        if (Flag != false) {
          size += 1 + 1;
        }
        if (_unknownFields != null) {
          size += _unknownFields.CalculateSize();
        }
        return size;
    }
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(TextEntry other)
    {
        if (other == null)
        {
            return;
        }
        if (other.First.Length != 0) {
          First = other.First;
        }
        if (other.Second.Length != 0) {
          Second = other.Second;
        }
        if (other.Flag != false) {
          Flag = other.Flag;
        }
        _unknownFields = Google.Protobuf.UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(Google.Protobuf.CodedInputStream input)
    {
        input.ReadRawMessage(this);
    }
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void Google.Protobuf.IBufferMessage.InternalMergeFrom(ref Google.Protobuf.ParseContext input)
    {
        uint tag;
        while ((tag = input.ReadTag()) != 0)
        {
            if ((tag & 7) == 4)
            {
              // Abort on any end group tag.
              return;
            }
            switch(tag) {
                default:
                _unknownFields = Google.Protobuf.UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                break;
                case 10: {
                    First = input.ReadString();
                    break;
                }
                case 18: {
                    Second = input.ReadString();
                    break;
                }
                case 24: {
                    Flag = input.ReadBool();
                    break;
                }
            }
        }
    }
}
public sealed class EntryList : Google.Protobuf.IMessage<EntryList>, Google.Protobuf.IMessage, System.IEquatable<EntryList>, Google.Protobuf.IDeepCloneable<EntryList>, Google.Protobuf.IBufferMessage
{
    private Google.Protobuf.UnknownFieldSet _unknownFields;
    private readonly Google.Protobuf.Collections.RepeatedField<ServerConfigMessage> entries_ = new Google.Protobuf.Collections.RepeatedField<ServerConfigMessage>();
    private int count_;

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public EntryList()
    {
    }
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public EntryList(EntryList other) : this()
    {
        entries_ = other.entries_.Clone();
        count_ = other.count_;
        _unknownFields = Google.Protobuf.UnknownFieldSet.Clone(other._unknownFields);
    }
    private static readonly Google.Protobuf.MessageParser<EntryList> _parser = new Google.Protobuf.MessageParser<EntryList>(static () => new EntryList());
    private static readonly Google.Protobuf.FieldCodec<ServerConfigMessage> _repeated_entries_codec
        = Google.Protobuf.FieldCodec.ForMessage(10, ServerConfigMessage.Parser);
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static Google.Protobuf.MessageParser<EntryList> Parser { get { return _parser; } }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static Google.Protobuf.Reflection.MessageDescriptor MessageDescriptor
    {
        get { return DescriptorHolder.GetFileDescriptor().MessageTypes[13]; }
    }
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    Google.Protobuf.Reflection.MessageDescriptor Google.Protobuf.IMessage.Descriptor
    {
        get { return MessageDescriptor; }
    }
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public EntryList Clone()
    {
        return new EntryList(this);
    }
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public Google.Protobuf.Collections.RepeatedField<ServerConfigMessage> Entries
    {
        get { return entries_; }
    }
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int Count
    {
        get { return count_; }
        set
        {
            count_ = value;
        }
    }
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object? other)
    {
        return Equals(other as EntryList);
    }
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(EntryList? other)
    {
        if (ReferenceEquals(other, null))
        {
            return false;
        }
        if (ReferenceEquals(other, this))
        {
            return true;
        }
        if(!entries_.Equals(other.entries_)) return false;
        if (Count != other.Count) return false;
        return object.Equals(_unknownFields, other._unknownFields);
    }
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode()
    {
        int hash = 1;
        hash ^= entries_.GetHashCode();
        if (Count != 0) hash ^= Count.GetHashCode();
        if (_unknownFields != null)
        {
            hash ^= _unknownFields.GetHashCode();
        }
        return hash;
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString()
    {
        return Google.Protobuf.JsonFormatter.ToDiagnosticString(this);
    }
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(Google.Protobuf.CodedOutputStream output)
    {
        output.WriteRawMessage(this);
    }
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void Google.Protobuf.IBufferMessage.InternalWriteTo(ref Google.Protobuf.WriteContext output)
    {
      entries_.WriteTo(ref output, _repeated_entries_codec);
      if (Count != 0) {
        output.WriteRawTag(16);
        output.WriteInt32(Count);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize()
    {
        int size = 0;
        size += entries_.CalculateSize(_repeated_entries_codec);
        if (Count != 0) {
          size += 1 + Google.Protobuf.CodedOutputStream.ComputeInt32Size(Count);
        }
        if (_unknownFields != null) {
          size += _unknownFields.CalculateSize();
        }
        return size;
    }
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(EntryList other)
    {
        if (other == null)
        {
            return;
        }
        entries_.Add(other.entries_);
        if (other.Count != 0) {
          Count = other.Count;
        }
        _unknownFields = Google.Protobuf.UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(Google.Protobuf.CodedInputStream input)
    {
        input.ReadRawMessage(this);
    }
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void Google.Protobuf.IBufferMessage.InternalMergeFrom(ref Google.Protobuf.ParseContext input)
    {
        uint tag;
        while ((tag = input.ReadTag()) != 0)
        {
            if ((tag & 7) == 4)
            {
              // Abort on any end group tag.
              return;
            }
            switch(tag) {
                default:
                _unknownFields = Google.Protobuf.UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                break;
                case 10: {
                    entries_.AddEntriesFrom(ref input, _repeated_entries_codec);
                    break;
                }
                case 16: {
                    Count = input.ReadInt32();
                    break;
                }
            }
        }
    }
}

public sealed class NamedRecord : Google.Protobuf.IMessage<NamedRecord>, Google.Protobuf.IMessage, System.IEquatable<NamedRecord>, Google.Protobuf.IDeepCloneable<NamedRecord>, Google.Protobuf.IBufferMessage
{
    private Google.Protobuf.UnknownFieldSet _unknownFields;
    private int number_;
    private string name_ = string.Empty;
    private string label_ = string.Empty;

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public NamedRecord()
    {
    }
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public NamedRecord(NamedRecord other) : this()
    {
        name_ = other.name_;
        label_ = other.label_;
        number_ = other.number_;
        _unknownFields = Google.Protobuf.UnknownFieldSet.Clone(other._unknownFields);
    }
    private static readonly Google.Protobuf.MessageParser<NamedRecord> _parser = new Google.Protobuf.MessageParser<NamedRecord>(static () => new NamedRecord());
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static Google.Protobuf.MessageParser<NamedRecord> Parser { get { return _parser; } }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static Google.Protobuf.Reflection.MessageDescriptor MessageDescriptor
    {
        get { return DescriptorHolder.GetFileDescriptor().MessageTypes[45]; }
    }
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    Google.Protobuf.Reflection.MessageDescriptor Google.Protobuf.IMessage.Descriptor
    {
        get { return MessageDescriptor; }
    }
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public NamedRecord Clone()
    {
        return new NamedRecord(this);
    }
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string Name
    {
        get { return name_; }
        set
        {
            name_ = Google.Protobuf.ProtoPreconditions.CheckNotNull(value, StringTable.Lookup(998813324));
        }
    }
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string Label
    {
        get { return label_; }
        set
        {
            label_ = Google.Protobuf.ProtoPreconditions.CheckNotNull(value, StringTable.Lookup(998813324));
        }
    }
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int Number
    {
        get { return number_; }
        set
        {
            number_ = value;
        }
    }
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object? other)
    {
        return Equals(other as NamedRecord);
    }
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(NamedRecord? other)
    {
        if (ReferenceEquals(other, null))
        {
            return false;
        }
        if (ReferenceEquals(other, this))
        {
            return true;
        }
        if (Name != other.Name) return false;
        if (Label != other.Label) return false;
        if (Number != other.Number) return false;
        return object.Equals(_unknownFields, other._unknownFields);
    }
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode()
    {
        int hash = 1;
        if (Name.Length != 0) hash ^= Name.GetHashCode();
        if (Label.Length != 0) hash ^= Label.GetHashCode();
        if (Number != 0) hash ^= Number.GetHashCode();
        if (_unknownFields != null)
        {
            hash ^= _unknownFields.GetHashCode();
        }
        return hash;
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString()
    {
        return Google.Protobuf.JsonFormatter.ToDiagnosticString(this);
    }
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(Google.Protobuf.CodedOutputStream output)
    {
        output.WriteRawMessage(this);
    }
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void Google.Protobuf.IBufferMessage.InternalWriteTo(ref Google.Protobuf.WriteContext output)
    {
      if (Name.Length != 0) {
        output.WriteRawTag(10);
        output.WriteString(Name);
      }
      if (Label.Length != 0) {
        output.WriteRawTag(18);
        output.WriteString(Label);
      }
      if (Number != 0) {
        output.WriteRawTag(24);
        output.WriteInt32(Number);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize()
    {
        int size = 0;
        if (Name.Length != 0) {
          size += 1 + Google.Protobuf.CodedOutputStream.ComputeStringSize(Name);
        }
        if (Label.Length != 0) {
          size += 1 + Google.Protobuf.CodedOutputStream.ComputeStringSize(Label);
        }
        if (Number != 0) {
          size += 1 + Google.Protobuf.CodedOutputStream.ComputeInt32Size(Number);
        }
        if (_unknownFields != null) {
          size += _unknownFields.CalculateSize();
        }
        return size;
    }
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(NamedRecord other)
    {
        if (other == null)
        {
            return;
        }
        if (other.Name.Length != 0) {
          Name = other.Name;
        }
        if (other.Label.Length != 0) {
          Label = other.Label;
        }
        if (other.Number != 0) {
          Number = other.Number;
        }
        _unknownFields = Google.Protobuf.UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(Google.Protobuf.CodedInputStream input)
    {
        input.ReadRawMessage(this);
    }
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void Google.Protobuf.IBufferMessage.InternalMergeFrom(ref Google.Protobuf.ParseContext input)
    {
        uint tag;
        while ((tag = input.ReadTag()) != 0)
        {
            if ((tag & 7) == 4)
            {
              // Abort on any end group tag.
              return;
            }
            switch(tag) {
                default:
                _unknownFields = Google.Protobuf.UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                break;
                case 10: {
                    Name = input.ReadString();
                    break;
                }
                case 18: {
                    Label = input.ReadString();
                    break;
                }
                case 24: {
                    Number = input.ReadInt32();
                    break;
                }
            }
        }
    }
}
