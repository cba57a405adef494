namespace ZENSATIA.Common
{
    /// <summary>
    /// A firmware or client version packed in one number as major*1000000 + minor*10000 + build,
    /// the packing ClientVersion(int) reads (11091300 is 11.9.1300).
    /// </summary>
    public sealed class ZENSATIAVersion
    {
        public int Major { get; }
        public int Minor { get; }
        public int Build { get; }
        public int Revision { get; }

        public ZENSATIAVersion(int version)
        {
            Major = version / 1000000;
            Minor = version / 10000 % 100;
            Build = version % 10000;
        }

        /// <summary>The four numbers; the web API's update record (ComponentUpdate) gives them by name in JSON.</summary>
        [Newtonsoft.Json.JsonConstructor]
        internal ZENSATIAVersion(int major, int minor, int build, int revision)
        {
            Major = major;
            Minor = minor;
            Build = build;
            Revision = revision;
        }

        /// <summary>
        /// A version written as two to four dot-separated numbers, as the router configurator's limits
        /// ("1.0.2.0460") and a router's description give it; a missing part counts as 0.
        /// </summary>
        public static ZENSATIAVersion Parse(string text)
        {
            System.Version version = System.Version.Parse(text);
            return new ZENSATIAVersion(version.Major, version.Minor, System.Math.Max(version.Build, 0), System.Math.Max(version.Revision, 0));
        }

        private static int Compare(ZENSATIAVersion left, ZENSATIAVersion right)
        {
            int result = left.Major.CompareTo(right.Major);
            if (result == 0) result = left.Minor.CompareTo(right.Minor);
            if (result == 0) result = left.Build.CompareTo(right.Build);
            if (result == 0) result = left.Revision.CompareTo(right.Revision);
            return result;
        }

        public static bool operator <(ZENSATIAVersion left, ZENSATIAVersion right) => Compare(left, right) < 0;
        public static bool operator >(ZENSATIAVersion left, ZENSATIAVersion right) => Compare(left, right) > 0;
        public static bool operator <=(ZENSATIAVersion left, ZENSATIAVersion right) => Compare(left, right) <= 0;
        public static bool operator >=(ZENSATIAVersion left, ZENSATIAVersion right) => Compare(left, right) >= 0;

        /// <summary>The packed number again, so a version read from 0 gives 0.</summary>
        public long ToNumber()
        {
            return (long)Major * 1000000 + Minor * 10000 + Build;
        }

        public override string ToString()
        {
            return Major + "." + Minor + "." + Build;
        }
    }
}
