namespace alviVia {
	/// <summary>How JP.h puts the Diffie-Hellman secret into the hash input: bgz, as the unsigned big-endian bytes after the length already written.</summary>
	internal static class N {
		public const int bgz = 1;
	}
}
