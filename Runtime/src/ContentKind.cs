/// <summary>
/// The result codes that ErrorCodeRules sorts (1 to 7, 100, 101, 1001 to 1020, 1100, 1500, 1501,
/// 1601 to 1605). The parts use them by number alone, so no value has a name.
/// </summary>
internal enum ContentKind
{
}
