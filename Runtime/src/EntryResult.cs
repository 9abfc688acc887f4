/// <summary>
/// The result of an entry lookup (SourceHolder carries its LicenseInfo).
/// </summary>
public abstract class EntryResult
{
}

/// <summary>
/// The licence of an entry. The parts hold it (SourceHolder) and read no member of it; its checks
/// are ErrorCodeRules' expiry and validity rules, which stand as written.
/// </summary>
public sealed class LicenseInfo
{
}
