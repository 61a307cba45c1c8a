namespace alviVia
{
    /// <summary>
    /// Clock conversions of the sync engine: milliseconds since 1970-01-01 (the OpenPGP and TAR
    /// times as the engine keeps them) to and from .NET ticks.
    /// </summary>
    internal static class Bhf
    {
        private const long EpochTicks = 621355968000000000L; // 1970-01-01T00:00:00

        /// <summary>.NET ticks of a time in milliseconds since 1970.</summary>
        public static long i(long milliseconds)
        {
            return EpochTicks + milliseconds * 10000L;
        }

        /// <summary>Milliseconds since 1970 of a time in .NET ticks.</summary>
        public static long n(long ticks)
        {
            return (ticks - EpochTicks) / 10000L;
        }
    }
}
