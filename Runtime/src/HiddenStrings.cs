using System;

/// <summary>
/// The string tables of the other parts are the one in ResourceStringDecoder under other names.
/// </summary>
internal static class ResourceStringLoader
{
    internal static string GetString(int id) => ResourceStringDecoder.DecodeString(id);
}

internal static class StringTable
{
    internal static string Lookup(int id) => ResourceStringDecoder.DecodeString(id);
}

internal static partial class ResourceStrings
{
    [Flags]
    private enum Flag
    {
        FlagCheck = 1
    }

    private static string LoadString(int id, bool store)
    {
        string value = ResourceStringDecoder.DecodeString(id);
        if (store)
        {
            cache[id] = value;
        }
        return value;
    }
}

/// <summary>
/// The counted range of ints from Start that the decoder's key derivation walks.
/// </summary>
internal abstract class RangeEnumerable<T>
{
    public abstract ValueEnumerator<T> GetEnumerator();
}

internal abstract class ValueEnumerator<T> : IDisposable
{
    public abstract bool MoveNext();

    public abstract T GetCurrent();

    public void Dispose()
    {
    }
}

internal sealed class CountedRange : RangeEnumerable<int>
{
    private readonly int count;

    public CountedRange(int count)
    {
        this.count = count;
    }

    public int Start { get; set; }

    public override ValueEnumerator<int> GetEnumerator() => new Enumerator(Start, count);

    private sealed class Enumerator : ValueEnumerator<int>
    {
        private readonly int end;
        private int current;

        public Enumerator(int start, int count)
        {
            current = start - 1;
            end = start + count;
        }

        public override bool MoveNext() => ++current < end;

        public override int GetCurrent() => current;
    }
}
