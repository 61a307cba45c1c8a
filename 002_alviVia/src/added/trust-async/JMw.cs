namespace alviVia
{
	/// <summary>
	/// A trust service provider of an ETSI trusted list (TrustList reads the list's
	/// TrustServiceProvider entries into these): its name, trade name, electronic address and the
	/// services (JMM) it lists.
	/// </summary>
	internal sealed class JMw
	{
		private string name = "";
		private string tradeName = "";
		private string address = "";
		private readonly Joi services = new Joi();

		/// <summary>TSPName.</summary>
		public void D(string value) { name = value ?? ""; }

		/// <summary>TSPTradeName.</summary>
		public void w(string value) { tradeName = value ?? ""; }

		/// <summary>The electronic address (URI) of the TSPAddress.</summary>
		public void F(string value) { address = value ?? ""; }

		/// <summary>The services (JMM) of the provider.</summary>
		public void C(JMM service) { services.Add(service); }
	}
}
