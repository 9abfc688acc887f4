/*
 * Orders reflected fields by the index in their FieldIndexAttribute, so a sort gives the declared
 * sequence rather than reflection order.
 */
using System.Collections.Generic;
using System.Reflection;

internal sealed class FieldOrderComparer : IComparer<FieldInfo>
{
    public int Compare(FieldInfo x, FieldInfo y)
    {
        // Every compared field must carry the attribute, or indexing [0] throws.
        int posX = (x.GetCustomAttributes(typeof(FieldIndexAttribute), true)[0] as FieldIndexAttribute).GetIndex();
        int posY = (y.GetCustomAttributes(typeof(FieldIndexAttribute), true)[0] as FieldIndexAttribute).GetIndex();
        return posX.CompareTo(posY);
    }
}
