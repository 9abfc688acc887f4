/// <summary>
/// The kind of a message on the runtime's pipe and channels (001 <c>MessageKind</c> and
/// <c>MessageKind2</c>, 003 <c>PayloadKind</c>). The pipe sends the numbers as they are; codes from
/// <see cref="AES"/> on carry serialized objects that may be encrypted.
/// </summary>
public enum CommandCode
{
    AES = 1000
}
