using System.Drawing;

/// <summary>
/// The fonts of the screens. No font file ships with the program, so the regular face is the
/// system's sans-serif family.
/// </summary>
internal static class EmbeddedFonts
{
    public static Font CreateRegularFont(float size)
    {
        return new Font(FontFamily.GenericSansSerif, size, FontStyle.Regular);
    }
}
