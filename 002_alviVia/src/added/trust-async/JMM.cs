namespace alviVia
{
	/// <summary>
	/// A service of a trust service provider (JMw) in an ETSI trusted list: its name and the
	/// certificates (No) of its ServiceDigitalIdentity.
	/// </summary>
	internal sealed class JMM
	{
		private string name = "";
		private readonly Joi certificates = new Joi();

		/// <summary>ServiceName.</summary>
		public string w() { return name; }
		public void t(string value) { name = value ?? ""; }

		/// <summary>The certificates of the service's digital identity.</summary>
		public Joi D() { return certificates; }
		public void i(No certificate) { certificates.Add(certificate); }
	}
}
