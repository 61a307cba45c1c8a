namespace alviVia {
	/// <summary>
	/// The listener (the data, progress and connection callbacks of JfN) that the bzip2 component Juh takes
	/// from its creator (Jur hands in JfP, which passes the progress on to it).
	/// </summary>
	internal interface JfK : JfN {
	}
}
