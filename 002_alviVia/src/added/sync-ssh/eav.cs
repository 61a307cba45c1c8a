namespace alviVia {
	/// <summary>
	/// The SFTP channel of the sync SSH session (twin of the async JSr). The first commit only asks
	/// whether a session channel is one (SshSessionChannel.Open, which leaves opening it to the
	/// channel itself), so it holds no members of its own.
	/// </summary>
	internal class eav : SshSessionChannel {
		public eav(string name) : base(name) {
		}
	}
}
