namespace alviVia {
	/// <summary>
	/// Hands the security engine's callbacks (JSf) on to a component engine that has no such
	/// interface of its own (the OFTP engines): errors go to the engine's FireError; the
	/// certificate callbacks reach it only when it implements JSf itself.
	/// </summary>
	internal sealed class JMB : JSf {
		private readonly JY owner;

		public JMB(JY owner) {
			this.owner = owner;
		}

		public void FireError(int errorCode, string description) {
			owner.FireError(errorCode, description);
		}

		public void cb(string name, string value, string path, string text) {
			JSf events = owner as JSf;
			if (events != null) {
				events.cb(name, value, path, text);
			}
		}

		public void cA(string name, string value, string path, byte[] data) {
			JSf events = owner as JSf;
			if (events != null) {
				events.cA(name, value, path, data);
			}
		}
	}
}
