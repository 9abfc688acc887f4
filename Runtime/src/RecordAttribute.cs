using System;

/// <summary>
/// Marks a record type whose public fields carry a <see cref="KeyIndexAttribute"/> each; the
/// FieldOrderRegistry keeps their order (004 <c>SerializableTypeAttribute</c>).
/// </summary>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, Inherited = false)]
internal sealed class RecordAttribute : Attribute
{
}
