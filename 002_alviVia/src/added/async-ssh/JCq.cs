namespace alviVia {
	/// <summary>A running asynchronous operation of JCK: its id and the channel that runs it (S).</summary>
	internal sealed class JCq {
		public readonly string Id;
		public readonly JCh S;

		public JCq(string id, JCh owner) {
			Id = id;
			S = owner;
		}
	}
}
