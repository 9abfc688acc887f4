/*
 * Fixed RGB colors, fully opaque because three-argument Color.FromArgb sets alpha to 255, shared
 * as static read-only fields.
 */
using System.Drawing;

public static class Palette
{
	public static readonly Color LightGrayBackground = Color.FromArgb(241, 244, 246);
	public static readonly Color BorderGray = Color.FromArgb(231, 234, 236);
	public static readonly Color PaleBlue = Color.FromArgb(245, 250, 255);
	public static readonly Color DarkText = Color.FromArgb(36, 42, 45);
	public static readonly Color SlateBlue = Color.FromArgb(64, 84, 98);
}
