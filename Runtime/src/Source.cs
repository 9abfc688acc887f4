/// <summary>
/// A source of an operation code: ModeSelector holds one.
/// </summary>
public abstract class Source
{
}

/// <summary>
/// The operation code a Source selects, 0 to 5 (ModeSelector maps change kinds 1 to 6 onto it).
/// The parts use it by number alone, so no value has a name.
/// </summary>
public enum Opcode
{
}
