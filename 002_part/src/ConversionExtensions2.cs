/*
 * Converts a catalog entry into a ModeMessage6. ItemSource entries map to Unspecified. ModeAdapter
 * entries map their SourceKind one-to-one onto ModeKind, and any other entry type throws
 * ArgumentException.
 */
using System;

public static class ConversionExtensions2
{
    public static ModeMessage6 ToModeMessage(this CatalogEntry entry)
    {
        // This test runs before the adapter cast, so ItemSource entries return without calling
        // GetMode.
        if (entry is ItemSource)
        {
            return new ModeMessage6 { Mode = ModeMessage6.Modes.ModeKind.Unspecified };
        }

        if (!(entry is ModeAdapter adapter))
        {
            throw new ArgumentException(StringTable.Lookup(998806195), StringTable.Lookup(998806165));
        }

        var message = new ModeMessage6();
        ModeMessage6.Modes.ModeKind mode;
        switch (adapter.GetMode())
        {
            case SourceKind.Local:
                mode = ModeMessage6.Modes.ModeKind.Local;
                break;
            case SourceKind.Network:
                mode = ModeMessage6.Modes.ModeKind.Network;
                break;
            case SourceKind.Removable:
                mode = ModeMessage6.Modes.ModeKind.Removable;
                break;
            case SourceKind.Cloud:
                mode = ModeMessage6.Modes.ModeKind.Cloud;
                break;
            case SourceKind.Virtual:
                mode = ModeMessage6.Modes.ModeKind.Virtual;
                break;
            default:
                // Any SourceKind without a ModeKind counterpart throws instead of falling back to
                // Unspecified.
                throw new ArgumentOutOfRangeException(StringTable.Lookup(998806434), StringTable.Lookup(998806418));
        }

        message.Mode = mode;
        return message;
    }
}
