using System.Collections.ObjectModel;

/// <summary>
/// A fixed list that callers read but cannot change.
/// </summary>
internal sealed class ReadOnlyArray<T> : ReadOnlyCollection<T>
{
    public ReadOnlyArray(T[] items) : base(items)
    {
    }
}
