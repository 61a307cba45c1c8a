namespace alviVia {
	/// <summary>
	/// A source and sink of bytes in batches, read through BBe (rf fills the buffer with the next
	/// batch, none at the end) and written through BBM (rJ takes a batch; an empty one ends).
	/// </summary>
	internal interface BPh {
		void rf(edM buffer);
		void rJ(edM buffer);
	}
}
