/*
 * Holds a three-part version of major, minor and build numbers, and converts it to and from one
 * integer packed as major*1000000 + minor*10000 + build. Equality and hashing compare all three
 * parts, so two instances with the same numbers are equal.
 */
using System;

/// <summary>
/// メジャー・マイナー・ビルドからなるバージョン番号
/// </summary>
internal sealed class VersionNumber : IEquatable<VersionNumber>
{
    private int major;
    private int minor;
    private int build;

    public VersionNumber(int major, int minor, int build)
    {
        SetMajor(major);
        SetMinor(minor);
        SetBuild(build);
    }

    /// <summary>
    /// Unpacks, for example, 1020345 as build 345; then 1020345/10000 = 102, which gives major 1
    /// and minor 2. Values round-trip only while minor &lt; 100 and build &lt; 10000.
    /// </summary>
    public VersionNumber(int encodedValue)
    {
        SetBuild(encodedValue % 10000);
        SetMajor(encodedValue / 10000 / 100);
        SetMinor(encodedValue / 10000 % 100);
    }

    public VersionNumber(ZENSATIA.Common.ZENSATIAVersion version)
    {
        SetMajor(version.Major);
        SetMinor(version.Minor);
        SetBuild(version.Build);
    }

    public int GetMajor()
    {
        return this.major;
    }

    public void SetMajor(int value)
    {
        this.major = value;
    }

    public int GetMinor()
    {
        return this.minor;
    }

    public void SetMinor(int value)
    {
        this.minor = value;
    }

    public int GetBuild()
    {
        return this.build;
    }

    public void SetBuild(int value)
    {
        this.build = value;
    }

    public int ToEncodedValue()
    {
        // Packs the parts back, so 1, 2, 345 gives 1020345.
        return GetMajor() * 1000000 + GetMinor() * 10000 + GetBuild();
    }

    public override string ToString()
    {
        // The parts are joined with a separator string looked up from ResourceStrings.
        return string.Concat(new string[]
        {
            GetMajor().ToString(),
            ResourceStrings.GetString(-64297785),
            GetMinor().ToString(),
            ResourceStrings.GetString(-64297785),
            GetBuild().ToString()
        });
    }

    public override bool Equals(object obj)
    {
        if (obj == null)
            return false;
        // Checks the exact runtime type, so the cast below cannot fail.
        if (GetType() != obj.GetType())
            return false;
        return Equals((VersionNumber)obj);
    }

    public override int GetHashCode()
    {
        // Mixes the parts by add-then-multiply, so swapped parts such as 1.2.3 and 2.1.3 usually
        // hash differently.
        int hash = -876560933;
        hash = (hash + GetMajor()) * -1521134295;
        hash = (hash + GetMinor()) * -1521134295;
        return hash + GetBuild();
    }

    public bool Equals(VersionNumber other)
    {
        if (other == null)
            return false;
        return other.GetMajor() == GetMajor() && other.GetMinor() == GetMinor() && other.GetBuild() == GetBuild();
    }
}
