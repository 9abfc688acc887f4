/*
 * Holds a four-part version (Major.Minor.Revision.Build) and packs it into one long with 10000 per
 * part, so versions compare by that number. Parse and the constructors build instances from text,
 * ints, uints, a packed long or an AppVersion. ToNumber and the long constructor convert between
 * the two forms; the operators compare through ToNumber, while Equals compares the parts.
 */
using System;

namespace ZENSATIA.Common
{
    internal class ZENSATIAVersion : IEquatable<ZENSATIAVersion>
    {
        /// <summary>
        /// Base of the packing. Each part must lie in 0..9999, or it spills into the next part and
        /// a round trip through ToNumber no longer returns the same parts.
        /// </summary>
        private const long MULTIPLIER = 10000L;

        /// <summary>
        /// The uints are cast to int, so values above int.MaxValue turn negative.
        /// </summary>
        public ZENSATIAVersion(uint major, uint minor, uint revision, uint build) : this((int)major, (int)minor, (int)revision, (int)build) { }

        public ZENSATIAVersion(int major, int minor, int revision, int build)
        {
            Major = major;
            Minor = minor;
            Revision = revision;
            Build = build;
        }

        public ZENSATIAVersion(long version)
        {
            // Peels parts off from the low end. For example, 3000100000006 gives Build 6, Revision
            // 0, Minor 1, Major 3.
            Build = (int)(version % MULTIPLIER);
            Revision = (int)(version / MULTIPLIER % MULTIPLIER);
            Minor = (int)(version / MULTIPLIER / MULTIPLIER % MULTIPLIER);
            Major = (int)(version / MULTIPLIER / MULTIPLIER / MULTIPLIER % MULTIPLIER);
        }

        public ZENSATIAVersion(AppVersion clientVersion)
        {
            Major = clientVersion.GetMajor();
            Minor = clientVersion.GetMinor();
            // Revision is not set here and stays 0.
            Build = clientVersion.GetBuild();
        }

        public int Major { get; set; }

        public int Minor { get; set; }

        public int Revision { get; set; }

        public int Build { get; set; }

        public static ZENSATIAVersion Parse(string version)
        {
            // Parts beyond four are ignored and missing ones become 0, so "5.1" gives 5.1.0.0. An
            // empty or non-numeric part makes int.Parse throw.
            string[] parts = version.Split('.', StringSplitOptions.None);
            switch (parts.Length)
            {
                case 0:
                    return new ZENSATIAVersion(0, 0, 0, 0);
                case 1:
                    return new ZENSATIAVersion(int.Parse(parts[0]), 0, 0, 0);
                case 2:
                    return new ZENSATIAVersion(int.Parse(parts[0]), int.Parse(parts[1]), 0, 0);
                case 3:
                    return new ZENSATIAVersion(int.Parse(parts[0]), int.Parse(parts[1]), int.Parse(parts[2]), 0);
                default:
                    return new ZENSATIAVersion(int.Parse(parts[0]), int.Parse(parts[1]), int.Parse(parts[2]), int.Parse(parts[3]));
            }
        }

        public long ToNumber()
        {
            return ((Major * MULTIPLIER + Minor) * MULTIPLIER + Revision) * MULTIPLIER + Build;
        }

        public override bool Equals(object obj)
        {
            // Only an object of exactly the same runtime type can compare equal.
            if (obj == null || GetType() != obj.GetType())
                return false;
            return Equals((ZENSATIAVersion)obj);
        }

        public override int GetHashCode()
        {
            int hash = (268354707 + Major) * -1521134295;
            hash = (hash + Minor) * -1521134295;
            return (hash + Revision) * -1521134295 + Build;
        }

        public bool Equals(ZENSATIAVersion other)
        {
            return other.Major == Major
                && other.Minor == Minor
                && other.Revision == Revision
                && other.Build == Build;
        }

        public static bool operator ==(ZENSATIAVersion v1, ZENSATIAVersion v2)
        {
            if (v1 is null && v2 is null)
                return true;
            if (v1 is null || v2 is null)
                return false;
            // Compares the packed numbers, so this agrees with Equals only while every part stays
            // within 0..9999.
            return v1.ToNumber() == v2.ToNumber();
        }

        public static bool operator !=(ZENSATIAVersion v1, ZENSATIAVersion v2)
        {
            return !(v1 == v2);
        }

        public static bool operator <(ZENSATIAVersion v1, ZENSATIAVersion v2)
        {
            // Both operands must be non-null, because the ordering operators call ToNumber on each
            // without a null check.
            return v1.ToNumber() < v2.ToNumber();
        }

        public static bool operator >(ZENSATIAVersion v1, ZENSATIAVersion v2)
        {
            return v1.ToNumber() > v2.ToNumber();
        }

        public static bool operator <=(ZENSATIAVersion v1, ZENSATIAVersion v2)
        {
            return v1.ToNumber() <= v2.ToNumber();
        }

        public static bool operator >=(ZENSATIAVersion v1, ZENSATIAVersion v2)
        {
            return v1.ToNumber() >= v2.ToNumber();
        }

        public override string ToString()
        {
            return string.Concat(
                Major.ToString(),
                ResourceStringDecoder.DecodeString(923210859),
                Minor.ToString(),
                ResourceStringDecoder.DecodeString(923210859),
                Revision.ToString(),
                ResourceStringDecoder.DecodeString(923210859),
                Build.ToString());
        }
    }
}
