using System;

// ReSharper disable InconsistentNaming
/// <summary>
/// 指定类字段排序的先后顺序
/// </summary>
[AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
internal sealed class FieldIdAttribute : Attribute
{
    private int id;

    /// <summary>
    /// 指定类字段排序的先后顺序
    /// </summary>
    /// <param name="id"></param>
    public FieldIdAttribute(int id)
    {
        SetId(id);
    }

    /// <summary>
    /// 读取排序先后顺序
    /// </summary>
    /// <returns></returns>
    public int GetId()
    {
        var value = id;
        return value;
    }

    private void SetId(int value)
    {
        id = value;
    }
}
