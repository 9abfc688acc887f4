/*
 * Maps a locale and an operating-system platform plus version to an integer code. A fixed list of
 * locales gets its own code regardless of platform. Any other locale falls back to a code chosen
 * by platform, and for Windows-family platforms by version. Unknown platforms get -1.
 */
using System;

internal sealed partial class LocaleCodeMapper
{
	public static int MapLocaleCode(int localeId, int platform, Version version)
	{
		// Accepts raw integers and casts them to the enums; values outside the enums simply fall
		// through to the platform checks.
		return MapLocaleCode((LocaleId)localeId, (PlatformKind)platform, version);
	}

	public static int MapLocaleCode(LocaleId localeId, PlatformKind platform, Version version)
	{
		switch (localeId)
		{
		case LocaleId.ChineseTraditional:
			return 1;
		case LocaleId.Hebrew:
			return 3;
		case LocaleId.PortugueseBrazil:
		case LocaleId.Romansh:
			return 25;
		case LocaleId.Icelandic:
		case LocaleId.NorwegianBokmal:
			return 5;
		case LocaleId.Japanese:
		case LocaleId.Polish:
			return 4;
		case LocaleId.Dutch:
			return 7;
		case LocaleId.Croatian:
			return 9;
		case LocaleId.Russian:
			return 10;
		case LocaleId.Slovak:
			return 14;
		case LocaleId.Albanian:
			return 15;
		case LocaleId.Thai:
			return 16;
		case LocaleId.Urdu:
			return 19;
		case LocaleId.Belarusian:
		case LocaleId.Xhosa:
			return 29;
		case LocaleId.Lithuanian:
			return 20;
		case LocaleId.Uzbek:
			return 21;
		case LocaleId.Basque:
			return 22;
		case LocaleId.UpperSorbian:
			return 23;
		case LocaleId.Kazakh:
			return 26;
		case LocaleId.Turkmen:
			return 27;
		case LocaleId.Swahili:
			return 28;
		case LocaleId.BengaliIndia:
			return 30;
		case LocaleId.Punjabi:
			return 31;
		case LocaleId.Gujarati:
			return 32;
		case LocaleId.Odia:
			return 33;
		case LocaleId.Tamil:
			return 34;
		case LocaleId.Bengali:
			return 11;
		case LocaleId.Sami:
			return 12;
		}
		// Only the Windows branch reads version, so a null version is harmless on Linux but throws
		// on Windows.
		if (platform == PlatformKind.Linux)
		{
			return 0;
		}
		if (platform == PlatformKind.WindowsServer || platform == PlatformKind.Windows || platform == PlatformKind.WindowsEmbedded)
		{
			// Traced examples: version 5.1 gives 13, 6.1 gives 18, 10.0.19041 gives 24, and
			// 10.0.19044 or any later version gives 6.
			if (version.Major < 6)
			{
				return 13;
			}
			if (version.Major < 10)
			{
				return 18;
			}
			if (version.Major == 10 && version.Minor == 0 && version.Build < 19044)
			{
				return 24;
			}
			return 6;
		}
		return -1;
	}
}
