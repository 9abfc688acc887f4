/// <summary>
/// An entry of the catalog, converted to its source-kind message by ConversionExtensions2:
/// an ItemSource has no kind, a ModeAdapter carries one.
/// </summary>
public abstract class CatalogEntry
{
}

public class ItemSource : CatalogEntry
{
}

public class ModeAdapter : CatalogEntry
{
    private readonly SourceKind mode;

    public ModeAdapter(SourceKind mode)
    {
        this.mode = mode;
    }

    public SourceKind GetMode()
    {
        return mode;
    }
}

/// <summary>
/// Where a catalog entry's source lies.
/// </summary>
public enum SourceKind
{
    Local,
    Network,
    Removable,
    Cloud,
    Virtual
}
