/*
 * Converts a Payload into a ModeMessage2 whose CurrentMode mirrors the level reported by a
 * LevelAdapter. A Message payload yields Unspecified, and any other payload type or an unmapped
 * level throws.
 */
using System;

public static class ConversionExtensions3
{
    public static ModeMessage2 ToEnvelope(this Payload method)
    {
        object value = method;
        // Checked before the adapter test, so a payload that is both a Message and a LevelAdapter
        // gets Unspecified.
        if (value is Message)
            return new ModeMessage2 { CurrentMode = ModeMessage2.EnvelopeOptions.Mode.Unspecified };
        if (value is not LevelAdapter adapter)
            throw new ArgumentException(StringTable.Lookup(998806521), StringTable.Lookup(998806487));
        // Each OperationKind maps to the mode of the same name.
        switch (adapter.GetLevel())
        {
            case OperationKind.Nbc:
                return new ModeMessage2 { CurrentMode = ModeMessage2.EnvelopeOptions.Mode.Nbc };
            case OperationKind.Net:
                return new ModeMessage2 { CurrentMode = ModeMessage2.EnvelopeOptions.Mode.Net };
            case OperationKind.Pngp4:
                return new ModeMessage2 { CurrentMode = ModeMessage2.EnvelopeOptions.Mode.Pngp4 };
            case OperationKind.Pvm:
                return new ModeMessage2 { CurrentMode = ModeMessage2.EnvelopeOptions.Mode.Pvm };
            case OperationKind.Service:
                return new ModeMessage2 { CurrentMode = ModeMessage2.EnvelopeOptions.Mode.Service };
            case OperationKind.Eup:
                return new ModeMessage2 { CurrentMode = ModeMessage2.EnvelopeOptions.Mode.Eup };
            case OperationKind.EupRoutine:
                return new ModeMessage2 { CurrentMode = ModeMessage2.EnvelopeOptions.Mode.EupRoutine };
        }

        // Reached only for a level value that has no case above.
        throw new ArgumentOutOfRangeException(StringTable.Lookup(998806434), StringTable.Lookup(998806418));
    }
}
