/*
 * Builds, once per process, a table from each type in the executing assembly marked with
 * RecordAttribute to its public fields sorted by FieldOrderComparer. The static constructor
 * validates every such type. A type whose fields lack KeyIndexAttribute or have out-of-range
 * indices makes the first use of the registry fail. GetFieldOrder then answers lookups from the
 * table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

internal static partial class FieldOrderRegistry
{
    private static readonly Dictionary<Type, FieldInfo[]>
        packageTypeToPackageFieldInfo;

    static FieldOrderRegistry()
    {
        packageTypeToPackageFieldInfo =
            new Dictionary<Type, FieldInfo[]>();

        foreach (var type in
                 GetPackageTypeFromAssembly(Assembly.GetExecutingAssembly()))
        {
            packageTypeToPackageFieldInfo[type] =
                LoadSortedPackageFields(type);
        }
    }

    private static Type[] GetPackageTypeFromAssembly(Assembly assembly)
    {
        // Only types carrying exactly one RecordAttribute, counting inherited ones, are
        // registered.
        return assembly
            .GetTypes()
            .Where(type => type.GetCustomAttributes(
                typeof(RecordAttribute), true).Length == 1)
            .ToArray();
    }

    private static bool CheckIfFieldsAreSerializable(Type type)
    {
        // The && keeps CheckSequence from running on unmarked fields, where its [0] lookup would
        // throw.
        return CheckAllFieldsMarked(type)
               && CheckSequence(type);
    }

    private static bool CheckAllFieldsMarked(Type type)
    {
        var fields = type.GetFields();

        return fields.All(field =>
                   field.GetCustomAttributes(
                       typeof(KeyIndexAttribute),
                       true).Length == 1);
    }

    private static bool CheckSequence(Type type)
    {
        var sequenceNumbers = new List<int>();

        foreach (var field in type.GetFields())
        {
            var keyIndex = field
                .GetCustomAttributes(typeof(KeyIndexAttribute), true)[0]
                as KeyIndexAttribute;

            sequenceNumbers.Add(keyIndex.GetIndex());
        }

        sequenceNumbers.Sort();

        // Accepts types with no fields. Otherwise the sorted indices must start at 0 and end at
        // count minus 1, so 2, 0, 1 sorts to 0, 1, 2 and passes, while 1, 2 fails.
        return
            (sequenceNumbers.Count == 0)
            || (sequenceNumbers[0] == 0 &&
                sequenceNumbers[^1] ==
                sequenceNumbers.Count - 1);
    }

    private static FieldInfo[] LoadSortedPackageFields(Type type)
    {
        if (!CheckIfFieldsAreSerializable(type))
        {
            throw new Exception(
                $"{type.Name} contains non-Serializable fields");
        }

        var fields = type.GetFields();

        Array.Sort(fields,
            new FieldOrderComparer());

        return fields;
    }

    public static FieldInfo[] GetFieldOrder<T>() =>
        GetFieldOrder(typeof(T));

    public static FieldInfo[] GetFieldOrder(Type type)
    {
        if (!packageTypeToPackageFieldInfo.TryGetValue(
                type, out var fieldInfo))
        {
            // Types not registered at startup, including those without RecordAttribute, throw here
            // instead of returning null.
            throw new Exception();
        }

        return fieldInfo;
    }
}
