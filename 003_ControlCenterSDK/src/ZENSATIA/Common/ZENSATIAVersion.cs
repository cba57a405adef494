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

        public ZENSATIAVersion(int version)
        {
            Major = version / 1000000;
            Minor = version / 10000 % 100;
            Build = version % 10000;
        }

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
