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
		public void t(string value) { name = value ?? ""; }

		/// <summary>The certificates of the service's digital identity.</summary>
		public void i(No certificate) { certificates.Add(certificate); }
	}
}
