/// <summary>
/// A payload, wrapped in its envelope message by ConversionExtensions3: a Message has no level,
/// a LevelAdapter carries one.
/// </summary>
public abstract class Payload
{
}

public class Message : Payload
{
}

public class LevelAdapter : Payload
{
    private readonly OperationKind level;

    public LevelAdapter(OperationKind level)
    {
        this.level = level;
    }

    public OperationKind GetLevel()
    {
        return level;
    }
}

/// <summary>
/// The kind of operation a payload belongs to.
/// </summary>
public enum OperationKind
{
    Nbc,
    Net,
    Pngp4,
    Pvm,
    Service,
    Eup,
    EupRoutine
}
