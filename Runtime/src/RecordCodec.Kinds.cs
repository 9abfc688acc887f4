/// <summary>
/// The kind field of the 40-byte records of <see cref="RecordCodec"/>, and the empty record
/// that <see cref="RecordCodec.DeserializeRecord(byte[], int)"/> fills.
/// </summary>
internal static partial class RecordCodec
{
    internal enum RecordKind
    {
    }

    internal sealed partial class SerialRecord
    {
        internal SerialRecord()
        {
        }
    }
}
