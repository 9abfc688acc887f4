/// <summary>
/// The text that the command line prints for the result of setting the offline password.
/// </summary>
internal static class EnumDisplayExtensions
{
    internal static string ToDisplayText(this DisplayKind kind) => kind.ToString();
}
