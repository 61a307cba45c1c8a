namespace alviVia {
	/// <summary>
	/// Signature state of one pass over OpenPGP packets: the hash algorithm ids started so far (S),
	/// the running hashes in the same order (U, of xe), and the number of one-pass signature packets
	/// still waiting for their signature packet (v).
	/// </summary>
	internal sealed class Jit {
		public JoP S = new JoP();
		public Joi U = new Joi();
		public int v;
	}
}
