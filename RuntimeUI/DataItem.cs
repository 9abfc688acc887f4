/// <summary>
/// The item picked on the tray icon; the values are the ids of its menu commands.
/// </summary>
internal enum DataItem
{
    None = 0,
    Open = 1,
    Exit = 3,
    Chat = 4
}
