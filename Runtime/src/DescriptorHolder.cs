using System;
using System.Linq;
using System.Reflection;
using Google.Protobuf;
using Google.Protobuf.Reflection;
using Label = Google.Protobuf.Reflection.FieldDescriptorProto.Types.Label;
using FieldType = Google.Protobuf.Reflection.FieldDescriptorProto.Types.Type;

/// <summary>
/// The file descriptor of the runtime-core messages, in the place of protoc's reflection class.
/// Its schema is not in the parts, so it is built here from the messages' own fields, each
/// message at the index its Descriptor reads; the other indices hold empty placeholder messages.
/// </summary>
internal static class DescriptorHolder
{
    private const int MessageCount = 46;

    private static readonly FileDescriptor descriptor = Build();

    internal static FileDescriptor GetFileDescriptor() => descriptor;

    private static FileDescriptor Build()
    {
        var file = new FileDescriptorProto { Name = "RuntimeCore.Messages.proto", Syntax = "proto3" };
        file.Dependency.Add("google/protobuf/timestamp.proto");
        var types = new GeneratedClrTypeInfo[MessageCount];
        for (int i = 0; i < MessageCount; i++)
        {
            file.MessageType.Add(new DescriptorProto { Name = "Reserved" + i });
        }

        void Add(int index, Type clrType, MessageParser parser, Type nestedEnum, params FieldDescriptorProto[] fields)
        {
            var message = new DescriptorProto { Name = clrType.Name };
            message.Field.Add(fields);
            Type[] enums = null;
            if (nestedEnum != null)
            {
                message.EnumType.Add(EnumProto(nestedEnum));
                enums = new[] { nestedEnum };
            }
            string[] oneofs = null;
            if (fields.Any(f => f.HasOneofIndex))
            {
                message.OneofDecl.Add(new OneofDescriptorProto { Name = "option" });
                // OptionMessage calls its case property Case (OptionCase is the enum), so the
                // oneof gets no CLR accessor; both alternatives are messages, read by property.
                oneofs = new string[] { null };
            }
            file.MessageType[index] = message;
            types[index] = new GeneratedClrTypeInfo(clrType, parser,
                fields.Select(f => string.Concat(f.Name.Split('_').Select(p => char.ToUpperInvariant(p[0]) + p.Substring(1)))).ToArray(),
                oneofs, enums, null, null);
        }

        Add(0, typeof(ServerConfigMessage), ServerConfigMessage.Parser, null);
        Add(1, typeof(ModeMessage2), ModeMessage2.Parser, typeof(ModeMessage2.EnvelopeOptions.Mode),
            Field("current_mode", 1, FieldType.Enum, ".ModeMessage2.Mode"));
        Add(2, typeof(LabeledMessage), LabeledMessage.Parser, null);
        Add(3, typeof(ModeMessage6), ModeMessage6.Parser, typeof(ModeMessage6.Modes.ModeKind),
            Field("mode", 1, FieldType.Enum, ".ModeMessage6.ModeKind"));
        Add(5, typeof(LimitMessage), LimitMessage.Parser, null, Field("value", 1, FieldType.Int32));
        Add(8, typeof(EmptyMessage2), EmptyMessage2.Parser, null);
        Add(13, typeof(EntryList), EntryList.Parser, null,
            Field("entries", 1, FieldType.Message, ".ServerConfigMessage", Label.Repeated), Field("count", 2, FieldType.Int32));
        Add(14, typeof(EmptyMessage3), EmptyMessage3.Parser, null);
        Add(17, typeof(TextMessage2), TextMessage2.Parser, null, Field("value", 1, FieldType.String));
        Add(28, typeof(TextEntry), TextEntry.Parser, null,
            Field("first", 1, FieldType.String), Field("second", 2, FieldType.String), Field("flag", 3, FieldType.Bool));
        FieldDescriptorProto optionOne = Field("option_one", 1, FieldType.Message, ".ModeMessage2");
        FieldDescriptorProto optionTwo = Field("option_two", 2, FieldType.Message, ".LabeledMessage");
        optionOne.OneofIndex = optionTwo.OneofIndex = 0;
        Add(37, typeof(OptionMessage), OptionMessage.Parser, null, optionOne, optionTwo);
        Add(42, typeof(AuditRecord), AuditRecord.Parser, null, Field("title", 1, FieldType.String),
            Field("created_at", 2, FieldType.Message, ".google.protobuf.Timestamp"),
            Field("updated_at", 3, FieldType.Message, ".google.protobuf.Timestamp"),
            Field("deleted_at", 4, FieldType.Message, ".google.protobuf.Timestamp"));
        Add(45, typeof(NamedRecord), NamedRecord.Parser, null,
            Field("name", 1, FieldType.String), Field("label", 2, FieldType.String), Field("number", 3, FieldType.Int32));

        return FileDescriptor.FromGeneratedCode(file.ToByteArray(), new[] { Google.Protobuf.WellKnownTypes.TimestampReflection.Descriptor },
            new GeneratedClrTypeInfo(null, null, types));
    }

    private static FieldDescriptorProto Field(string name, int number, FieldType type, string typeName = null, Label label = Label.Optional)
    {
        var field = new FieldDescriptorProto { Name = name, Number = number, Type = type, Label = label };
        if (typeName != null)
        {
            field.TypeName = typeName;
        }
        return field;
    }

    private static EnumDescriptorProto EnumProto(Type type)
    {
        // The values as the enum declares them, under their proto names.
        var result = new EnumDescriptorProto { Name = type.Name };
        foreach (FieldInfo value in type.GetFields(BindingFlags.Public | BindingFlags.Static))
        {
            result.Value.Add(new EnumValueDescriptorProto { Name = value.GetCustomAttribute<OriginalNameAttribute>().Name, Number = (int)value.GetValue(null) });
        }
        return result;
    }
}
