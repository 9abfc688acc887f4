/// <summary>
/// The inputs of <see cref="LocaleCodeMapper.MapLocaleCode(int, int, System.Version)"/>: a
/// locale by its Windows locale id (LCID) and the kind of platform.
/// </summary>
internal sealed partial class LocaleCodeMapper
{
    public enum LocaleId
    {
        ChineseTraditional = 1028,
        Hebrew = 1037,
        Icelandic = 1039,
        Japanese = 1041,
        Dutch = 1043,
        NorwegianBokmal = 1044,
        Polish = 1045,
        PortugueseBrazil = 1046,
        Romansh = 1047,
        Russian = 1049,
        Croatian = 1050,
        Slovak = 1051,
        Albanian = 1052,
        Thai = 1054,
        Urdu = 1056,
        Belarusian = 1059,
        Lithuanian = 1063,
        Basque = 1069,
        UpperSorbian = 1070,
        Xhosa = 1076,
        Sami = 1083,
        Kazakh = 1087,
        Swahili = 1089,
        Turkmen = 1090,
        Uzbek = 1091,
        BengaliIndia = 1093,
        Punjabi = 1094,
        Gujarati = 1095,
        Odia = 1096,
        Tamil = 1097,
        Bengali = 2117
    }

    public enum PlatformKind
    {
        Linux,
        Windows,
        WindowsServer,
        WindowsEmbedded
    }
}
