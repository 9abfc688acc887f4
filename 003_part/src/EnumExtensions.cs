/*
 * Maps each handled CertificateInfo value to a display string loaded from resources; any other
 * value throws NotImplementedException.
 */
using System;

internal static class EnumExtensions
{
    internal static string ToDisplayName(this CertificateInfo name) => name switch
    {
        CertificateInfo.UseOnlyOverlappedIO => ResourceStringLoader.GetString(1742149266),
        CertificateInfo.NoDelay => ResourceStringLoader.GetString(1742149571),
        _ => throw new NotImplementedException(),
    };
}
