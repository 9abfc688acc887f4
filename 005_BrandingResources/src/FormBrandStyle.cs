/*
 * Exposes one shared button color as a static field.
 */
namespace BrandingResources;

using System.Drawing;

public class FormBrandStyle
{
    /// <summary>
    /// Three-argument FromArgb gives an opaque color, alpha 255.
    /// </summary>
    public static Color BUTTON_COLOR = Color.FromArgb(15, 111, 202);
}
