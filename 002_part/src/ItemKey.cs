/// <summary>
/// Equality and hashing use only Id, so keys with the same Id but a different Name or IsActive
/// compare equal.
/// </summary>
public struct ItemKey
{
    public int Id;
    public string Name;
    public string Description;
    public bool IsActive;

    public override bool Equals(object obj)
    {
        if (obj is ItemKey other)
        {
            return Id == other.Id;
        }

        return false;
    }

    public override int GetHashCode()
    {
        return Id.GetHashCode();
    }
}
