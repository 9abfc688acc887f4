public sealed class AuditRecord : Google.Protobuf.IMessage<AuditRecord>, Google.Protobuf.IBufferMessage {
    private static readonly Google.Protobuf.MessageParser<AuditRecord> _parser = new Google.Protobuf.MessageParser<AuditRecord>(() => new AuditRecord());
    private Google.Protobuf.UnknownFieldSet _unknownFields;
    private string _title = string.Empty;
    private Google.Protobuf.WellKnownTypes.Timestamp _createdAt;
    private Google.Protobuf.WellKnownTypes.Timestamp _updatedAt;
    private Google.Protobuf.WellKnownTypes.Timestamp _deletedAt;

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static Google.Protobuf.MessageParser<AuditRecord> Parser {
        get { return _parser; }
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static Google.Protobuf.Reflection.MessageDescriptor TypeDescriptor {
        get { return DescriptorHolder.GetFileDescriptor().MessageTypes[42]; }
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    Google.Protobuf.Reflection.MessageDescriptor Google.Protobuf.IMessage.Descriptor {
        get { return TypeDescriptor; }
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public AuditRecord() {
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public AuditRecord(AuditRecord other) : this() {
        this._title = other._title;
        this._createdAt = other._createdAt != null ? other._createdAt.Clone() : null;
        this._updatedAt = other._updatedAt != null ? other._updatedAt.Clone() : null;
        this._deletedAt = other._deletedAt != null ? other._deletedAt.Clone() : null;
        this._unknownFields = Google.Protobuf.UnknownFieldSet.Clone(other._unknownFields);
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public AuditRecord Clone() {
        return new AuditRecord(this);
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string Title {
        get { return this._title; }
        set { this._title = Google.Protobuf.ProtoPreconditions.CheckNotNull(value, StringTable.Lookup(998813324)); }
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public Google.Protobuf.WellKnownTypes.Timestamp CreatedAt {
        get { return this._createdAt; }
        set { this._createdAt = value; }
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public Google.Protobuf.WellKnownTypes.Timestamp UpdatedAt {
        get { return this._updatedAt; }
        set { this._updatedAt = value; }
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public Google.Protobuf.WellKnownTypes.Timestamp DeletedAt {
        get { return this._deletedAt; }
        set { this._deletedAt = value; }
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
        return this.Equals(other as AuditRecord);
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(AuditRecord other) {
        if (other == null) {
            return false;
        }
        if (ReferenceEquals(other, this)) {
            return true;
        }
        if (this.Title != other.Title) {
            return false;
        }
        if (!object.Equals(this.CreatedAt, other.CreatedAt)) {
            return false;
        }
        if (!object.Equals(this.UpdatedAt, other.UpdatedAt)) {
            return false;
        }
        if (!object.Equals(this.DeletedAt, other.DeletedAt)) {
            return false;
        }
        return object.Equals(this._unknownFields, other._unknownFields);
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
        int hash = 1;
        if (this.Title.Length != 0) {
            hash ^= this.Title.GetHashCode();
        }
        if (this._createdAt != null) {
            hash ^= this.CreatedAt.GetHashCode();
        }
        if (this._updatedAt != null) {
            hash ^= this.UpdatedAt.GetHashCode();
        }
        if (this._deletedAt != null) {
            hash ^= this.DeletedAt.GetHashCode();
        }
        if (this._unknownFields != null) {
            hash ^= this._unknownFields.GetHashCode();
        }
        return hash;
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
        return Google.Protobuf.JsonFormatter.ToDiagnosticString(this);
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(Google.Protobuf.CodedOutputStream output) {
        output.WriteRawMessage(this);
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void Google.Protobuf.IBufferMessage.InternalWriteTo(ref Google.Protobuf.WriteContext output) {
        if (this.Title.Length != 0) {
            output.WriteRawTag(10);
            output.WriteString(this.Title);
        }
        if (this._createdAt != null) {
            output.WriteRawTag(18);
            output.WriteMessage(this.CreatedAt);
        }
        if (this._updatedAt != null) {
            output.WriteRawTag(26);
            output.WriteMessage(this.UpdatedAt);
        }
        if (this._deletedAt != null) {
            output.WriteRawTag(34);
            output.WriteMessage(this.DeletedAt);
        }
        if (this._unknownFields != null) {
            this._unknownFields.WriteTo(ref output);
        }
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
        int size = 0;
        if (this.Title.Length != 0) {
            size += 1 + Google.Protobuf.CodedOutputStream.ComputeStringSize(this.Title);
        }
        if (this._createdAt != null) {
            size += 1 + Google.Protobuf.CodedOutputStream.ComputeMessageSize(this.CreatedAt);
        }
        if (this._updatedAt != null) {
            size += 1 + Google.Protobuf.CodedOutputStream.ComputeMessageSize(this.UpdatedAt);
        }
        if (this._deletedAt != null) {
            size += 1 + Google.Protobuf.CodedOutputStream.ComputeMessageSize(this.DeletedAt);
        }
        if (this._unknownFields != null) {
            size += this._unknownFields.CalculateSize();
        }
        return size;
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(AuditRecord other) {
        if (other == null) {
            return;
        }
        if (other.Title.Length != 0) {
            this.Title = other.Title;
        }
        if (other._createdAt != null) {
            if (this._createdAt == null) {
                this.CreatedAt = new Google.Protobuf.WellKnownTypes.Timestamp();
            }
            this.CreatedAt.MergeFrom(other.CreatedAt);
        }
        if (other._updatedAt != null) {
            if (this._updatedAt == null) {
                this.UpdatedAt = new Google.Protobuf.WellKnownTypes.Timestamp();
            }
            this.UpdatedAt.MergeFrom(other.UpdatedAt);
        }
        if (other._deletedAt != null) {
            if (this._deletedAt == null) {
                this.DeletedAt = new Google.Protobuf.WellKnownTypes.Timestamp();
            }
            this.DeletedAt.MergeFrom(other.DeletedAt);
        }
        this._unknownFields = Google.Protobuf.UnknownFieldSet.MergeFrom(this._unknownFields, other._unknownFields);
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(Google.Protobuf.CodedInputStream input) {
        input.ReadRawMessage(this);
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void Google.Protobuf.IBufferMessage.InternalMergeFrom(ref Google.Protobuf.ParseContext input) {
        uint tag;
        while ((tag = input.ReadTag()) != 0) {
            if ((tag & 7) == 4) {
                return;
            }
            switch (tag) {
                default:
                    this._unknownFields = Google.Protobuf.UnknownFieldSet.MergeFieldFrom(this._unknownFields, ref input);
                    break;
                case 10:
                    this.Title = input.ReadString();
                    break;
                case 18:
                    if (this._createdAt == null) {
                        this.CreatedAt = new Google.Protobuf.WellKnownTypes.Timestamp();
                    }
                    input.ReadMessage(this.CreatedAt);
                    break;
                case 26:
                    if (this._updatedAt == null) {
                        this.UpdatedAt = new Google.Protobuf.WellKnownTypes.Timestamp();
                    }
                    input.ReadMessage(this.UpdatedAt);
                    break;
                case 34:
                    if (this._deletedAt == null) {
                        this.DeletedAt = new Google.Protobuf.WellKnownTypes.Timestamp();
                    }
                    input.ReadMessage(this.DeletedAt);
                    break;
            }
        }
    }
}
