namespace alviVia {
	/// <summary>
	/// Request-completion hook for the hosting model; the base version only flushes the request
	/// body stream.
	/// </summary>
	internal class BhB
	{
		/// <summary>
		/// Represents the current HTTP request.
		/// </summary>
		private BhM request = null;

		/// <summary>
		/// Protected constructor.
		/// </summary>
		protected BhB()
		{
		}

		/// <summary>
		/// Constructs a new instance.
		/// <param name="request">The request wrapper that represents the current HTTP request.</param>
		/// </summary>
		public BhB(BhM request)
		{
			this.request = request;
		}

		/// <summary>
		/// Signals that processing of the request has been completed.
		/// </summary>
		public virtual void pQ()
		{
			request.n();
		}
	}
}
