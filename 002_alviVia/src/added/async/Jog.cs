namespace alviVia
{
	/// <summary>
	/// Time conversions of the engine between .NET ticks and milliseconds since 1970-01-01
	/// (the engine's timestamp unit, as Jod.S() gives it).
	/// </summary>
	internal static class Jog
	{
		private const long EpochTicks = 621355968000000000L;

		/// <summary>Milliseconds since 1970 of a tick count.</summary>
		public static long n(long ticks)
		{
			return (ticks - EpochTicks) / 10000L;
		}

		/// <summary>The tick count of milliseconds since 1970.</summary>
		public static long i(long milliseconds)
		{
			return milliseconds * 10000L + EpochTicks;
		}
	}
}
