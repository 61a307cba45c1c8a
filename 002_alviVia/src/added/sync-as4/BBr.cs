namespace alviVia {
	/// <summary>
	/// Listener of the sync XML processors (XmlStreamProcessor): each processor of a pipe (BBv)
	/// hands its output on under its index (IK) and reports the end of its document (xb).
	/// </summary>
	internal interface BBr {
		void IK(int index, string data);
		void xb(int index);
	}
}
