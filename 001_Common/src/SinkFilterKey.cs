/// <summary>
/// Key of five integers and an active flag with value equality: == compares all six fields, Equals
/// defers to ==, and GetHashCode combines the same six, so equal keys hash equally. The fields are
/// public and writable, so changing one while a key sits in a hashed collection makes it
/// unfindable.
/// </summary>
internal sealed class SinkFilterKey
{
    public int Id;
    public int Code;
    public int Category;
    public int Group;
    public int Tag;
    public bool IsActive;

    /// <summary>
    /// All fields start at zero or false, so two default keys are equal.
    /// </summary>
    public SinkFilterKey()
    {
        Id = 0;
        Code = 0;
        Category = 0;
        Group = 0;
        Tag = 0;
        IsActive = false;
    }

    public SinkFilterKey(int id, int code, int category, int group, int tag, bool isActive)
    {
        Id = id;
        Code = code;
        Category = category;
        Group = group;
        Tag = tag;
        IsActive = isActive;
    }

    public static bool operator ==(SinkFilterKey left, SinkFilterKey right)
    {
        // Two null references compare equal; exactly one null compares unequal.
        if (ReferenceEquals(left, right))
            return true;
        if (left is null || right is null)
            return false;

        return left.Id == right.Id
            && left.Code == right.Code
            && left.Category == right.Category
            && left.Group == right.Group
            && left.Tag == right.Tag
            && left.IsActive == right.IsActive;
    }

    public static bool operator !=(SinkFilterKey left, SinkFilterKey right)
    {
        return !(left == right);
    }

    public override bool Equals(object obj)
    {
        // Null or any other type gives false before the cast.
        if (obj == null || !(obj is SinkFilterKey))
            return false;

        return this == (SinkFilterKey)obj;
    }

    public override int GetHashCode()
    {
        // Each field is added and then multiplied, wrapping on overflow in the default unchecked
        // context; the flag is added last without a multiply.
        int hash = -199559490;
        hash = (hash + Id.GetHashCode()) * -1521134295;
        hash = (hash + Code.GetHashCode()) * -1521134295;
        hash = (hash + Category.GetHashCode()) * -1521134295;
        hash = (hash + Group.GetHashCode()) * -1521134295;
        hash = (hash + Tag.GetHashCode()) * -1521134295;
        return hash + IsActive.GetHashCode();
    }
}
