/*
 * Holds a three-part version number built from separate parts, from one packed integer or from a
 * ZENSATIAVersion, prints it as dotted text and compares versions by value. Equality and the hash
 * code both use all three parts, so versions that are equal also hash alike.
 */
using System;

namespace ZENSATIA.Common
{
    public class ClientVersion : IEquatable<ClientVersion>
    {
        public int Major { get; set; }
        public int Minor { get; set; }
        public int Build { get; set; }

        public ClientVersion(int major, int minor, int build)
        {
            this.Major = major;
            this.Minor = minor;
            this.Build = build;
        }

        /// <summary>
        /// Unpacks an integer laid out as major*1000000 + minor*10000 + build; for example, 1020345
        /// gives build 345, minor 2 and major 1, so version 1.2.345.
        /// </summary>
        public ClientVersion(int version)
        {
            // Build keeps only the low four decimal digits, so any larger build number would spill
            // into Minor.
            this.Build = version % (100 * 100);
            this.Major = version / (100 * 100) / 100;
            this.Minor = version / (100 * 100) % 100;
        }

        public ClientVersion(ZENSATIAVersion version)
        {
            this.Major = version.Major;
            this.Minor = version.Minor;
            this.Build = version.Build;
        }

        public override string ToString()
        {
            return Major + "." + Minor + "." + Build;
        }

        public override bool Equals(object obj)
        {
            // Any object that is not a ClientVersion becomes null through the cast, so the typed
            // Equals returns false for it.
            return Equals(obj as ClientVersion);
        }

        public override int GetHashCode()
        {
            // Mixes Major, Minor and Build in turn, so it matches the three-field test in Equals.
            var hashCode = -876560933;
            hashCode = (hashCode + Major.GetHashCode()) * -1521134295;
            hashCode = (hashCode + Minor.GetHashCode()) * -1521134295;
            hashCode = hashCode + Build.GetHashCode();
            return hashCode;
        }

        public bool Equals(ClientVersion other)
        {
            if (other == null)
            {
                return false;
            }
            if (this.Major == other.Major)
            {
                if (this.Minor == other.Minor)
                {
                    return other.Build == this.Build;
                }
            }
            return false;
        }
    }
}
