namespace alviVia {
	internal partial class AsyncTcpConnection {
		/// <summary>Whether a stream the caller gave for a transfer is closed when the transfer ends.</summary>
		protected internal bool cdk = true;
	}
}
