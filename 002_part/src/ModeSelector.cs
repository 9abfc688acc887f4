/*
 * Holds a single Opcode. It is set at construction either directly or by mapping a change kind,
 * and can be read or replaced later through GetMode and SetMode.
 */
using System;

public sealed class ModeSelector : Source
{
    private Opcode mode;

    public ModeSelector(Opcode mode = (Opcode)0)
    {
        SetMode(mode);
    }

    /// <summary>
    /// Maps change kinds 1–6 to opcodes 0–5, each one lower; for example kind 4 gives opcode 3. Any
    /// other kind throws ArgumentOutOfRangeException before a mode is set.
    /// </summary>
    public ModeSelector(ChangeMessage.ChangeTypes.ChangeKind kind)
    {
        Opcode selected;
        switch (kind)
        {
            case (ChangeMessage.ChangeTypes.ChangeKind)1:
                selected = (Opcode)0;
                break;
            case (ChangeMessage.ChangeTypes.ChangeKind)2:
                selected = (Opcode)1;
                break;
            case (ChangeMessage.ChangeTypes.ChangeKind)3:
                selected = (Opcode)2;
                break;
            case (ChangeMessage.ChangeTypes.ChangeKind)4:
                selected = (Opcode)3;
                break;
            case (ChangeMessage.ChangeTypes.ChangeKind)5:
                selected = (Opcode)4;
                break;
            case (ChangeMessage.ChangeTypes.ChangeKind)6:
                selected = (Opcode)5;
                break;
            default:
                throw new ArgumentOutOfRangeException(StringTable.Lookup(998806476), StringTable.Lookup(998806339));
        }
        SetMode(selected);
    }

    public Opcode GetMode()
    {
        return mode;
    }

    public void SetMode(Opcode value)
    {
        mode = value;
    }
}
