namespace alviVia {
	/// <summary>The SCP channel's names to transfer: set beside the getters xl and xN of SyncScpChannel.cs, which has no setters for them.</summary>
	internal sealed partial class SyncScpChannel {
		/// <summary>Sets the remote file (a name, or a pattern when downloading several).</summary>
		public void xl(string value) {
			remoteFile = value ?? "";
		}

		/// <summary>Sets the local file (or folder).</summary>
		public void xN(string value) {
			localFile = value ?? "";
		}
	}
}
