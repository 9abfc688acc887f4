/// <summary>
/// Holds one LicenseInfo reference that can be read and replaced after construction, with no null
/// check.
/// </summary>
public sealed class SourceHolder : EntryResult
{
    private LicenseInfo _source;

    public SourceHolder(LicenseInfo source)
    {
        _source = source;
    }

    public LicenseInfo GetSource()
    {
        return _source;
    }

    public void SetSource(LicenseInfo source)
    {
        _source = source;
    }
}
