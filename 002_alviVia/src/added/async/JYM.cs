namespace alviVia {
	/// <summary>
	/// The listener (the data, progress and connection callbacks of JfN) that the tar component Jur takes from its creator.
	/// </summary>
	internal interface JYM : JfN {
	}
}
