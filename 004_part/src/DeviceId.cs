/*
 * A serializable value key for a device entry, with seven fields tagged KeyIndex 0 to 6. Equals
 * and GetHashCode both walk the two byte arrays element by element, so two instances with
 * separately allocated but identical arrays are equal and hash alike.
 */
using System.Linq;

[SerializableType]
internal struct DeviceId : global::System.IEquatable<DeviceId>
{
    [KeyIndex(0)]
    public int Tag;

    [KeyIndex(1)]
    [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 16)]
    public byte[] PrimaryId;

    [KeyIndex(2)]
    [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 16)]
    public byte[] SecondaryId;

    [KeyIndex(3)]
    public int Port;

    [KeyIndex(4)]
    public int Hub;

    [KeyIndex(5)]
    public CommandCode Command;

    [KeyIndex(6)]
    public int Sequence;

    #region Equality methods
    public override readonly bool Equals(object? obj) =>
        (obj is DeviceId other) && Equals(other);

    /// <summary>
    /// An array pair matches when both are the same reference, including both null, or both are
    /// non-null with equal bytes. One null and one empty array do not match.
    /// </summary>
    public readonly bool Equals(DeviceId other) =>
        Tag == other.Tag &&
        (
            PrimaryId == other.PrimaryId ||
            (
                PrimaryId is not null &&
                other.PrimaryId is not null &&
                PrimaryId.SequenceEqual(other.PrimaryId)
            )
        ) &&
        (
            SecondaryId == other.SecondaryId ||
            (
                SecondaryId is not null &&
                other.SecondaryId is not null &&
                SecondaryId.SequenceEqual(other.SecondaryId)
            )
        ) &&
        Port == other.Port &&
        Hub == other.Hub &&
        Command == other.Command &&
        Sequence == other.Sequence;

    public override readonly int GetHashCode()
    {
        var hash = new global::System.HashCode();

        hash.Add(Tag);

        // A null array adds nothing, so null and an empty array hash the same even though Equals
        // separates them. Only equal values are required to share a hash, so this is allowed.
        if (PrimaryId is not null)
        {
            foreach (var b in PrimaryId)
            {
                hash.Add(b);
            }
        }

        if (SecondaryId is not null)
        {
            foreach (var b in SecondaryId)
            {
                hash.Add(b);
            }
        }

        hash.Add(Port);
        hash.Add(Hub);
        hash.Add(Command);
        hash.Add(Sequence);
        return hash.ToHashCode();
    }

    public static bool operator ==(DeviceId left, DeviceId right) => left.Equals(right);
    public static bool operator !=(DeviceId left, DeviceId right) => !(left == right);
    #endregion
}
