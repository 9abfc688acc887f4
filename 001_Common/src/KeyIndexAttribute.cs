/*
 * Attribute that attaches one integer index to a field, at most once per field, and returns it
 * through GetIndex.
 */
using System;

[AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
internal sealed class KeyIndexAttribute : Attribute
{
    private int index;

    public KeyIndexAttribute(int index)
    {
        SetIndex(index);
    }

    public int GetIndex()
    {
        return index;
    }

    private void SetIndex(int value)
    {
        index = value;
    }
}
