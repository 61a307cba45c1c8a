namespace alviVia {
	internal partial class Sz {
		/// <summary>The state of the connection's TLS that engines keep (3 once negotiated by the engine, bh).</summary>
		protected internal int cex;

		/// <summary>The engine has negotiated the connection's TLS itself.</summary>
		internal virtual void bh() {
		}

		/// <summary>The last reply of the server (LastReply).</summary>
		public string S() {
			return epb;
		}

		/// <summary>The local file of a transfer (LocalFile).</summary>
		public new string g() {
			return i;
		}
	}
}
