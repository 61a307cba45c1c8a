namespace alviVia {
	/// <summary>
	/// The session channel under the names the SCP channel SyncScpChannel uses (twin of the async JCh): the
	/// session channel SshSessionChannel, with its asynchronous flag (P), operation id (j), step (c),
	/// error (A) and transfer direction (xjo: 1 down, 2 up) as these names, its open, reset, copy,
	/// poll and data handlers as GG, xs, TU, rx and rK, and its release as w. x guards the channel's
	/// buffers.
	/// </summary>
	internal class evu : SshSessionChannel {
		protected internal object x = new object();

		public evu(string name) : base(name) {
		}

		protected internal bool P {
			get { return isAsync; }
			set { isAsync = value; }
		}

		protected internal string j {
			get { return requestId; }
			set { requestId = value; }
		}

		protected internal int c {
			get { return state; }
			set { state = value; }
		}

		protected internal ewr A {
			get { return error; }
			set { error = value; }
		}

		protected internal int xjo {
			get { return pending; }
			set { pending = value; }
		}

		public virtual void GG(SyncSshSession session) {
			base.Open(session);
		}

		public override void Open(SyncSshSession session) {
			GG(session);
		}

		public virtual void xs() {
		}

		public override void ResetSettings() {
			xs();
		}

		public virtual void TU(evu source) {
		}

		public override void CopySettings(SshSessionChannel other) {
			TU((evu)other);
		}

		public virtual void rx() {
		}

		public override void Poll() {
			rx();
		}

		public virtual void rK(ete data) {
		}

		public override void OnData(ete data) {
			rK(data);
		}

		/// <summary>Detaches the channel from its session (Release).</summary>
		public void w() {
			Release();
		}
	}
}
