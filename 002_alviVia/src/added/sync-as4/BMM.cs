namespace alviVia {
	/// <summary>Events of the sync elliptic-curve component (BBx): errors and progress.</summary>
	internal interface BMM {
		void M(int code, string description);
		void G(long bytes, int percent);
	}
}
