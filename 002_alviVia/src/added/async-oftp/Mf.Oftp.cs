namespace alviVia {
	internal partial class Mf {
		/// <summary>Whether a stream the caller gave for a transfer is closed when the transfer ends.</summary>
		protected internal bool cdk = true;
	}
}
