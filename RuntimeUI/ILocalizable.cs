/// <summary>
/// Marks a screen whose texts follow a UI culture that can be changed while it runs
/// (ConnectedUsersForm.ApplyCulture, TrayIconService.SetCulture).
/// </summary>
internal interface ILocalizable
{
}
