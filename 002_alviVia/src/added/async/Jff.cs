namespace alviVia {
	/// <summary>
	/// The listener (the data, progress and connection callbacks of JfN) that the gzip component JuY takes
	/// from its creator (Jur hands in JfJ, which passes the progress on to it).
	/// </summary>
	internal interface Jff : JfN {
	}
}
