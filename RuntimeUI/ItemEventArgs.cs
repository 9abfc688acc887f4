using System;

/// <summary>
/// Carries the item picked on the tray icon.
/// </summary>
internal sealed class ItemEventArgs : EventArgs
{
    public ItemEventArgs(DataItem item)
    {
        Item = item;
    }

    public DataItem Item { get; }
}
