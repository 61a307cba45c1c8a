using System;

namespace alviVia {
	/// <summary>
	/// Exception of the async engine (twin of the sync family's ewr): an error code and a message.
	/// A wrapped exception keeps its code when it is a Jqo; any other exception gets code -1.
	/// </summary>
	internal class Jqo : Exception {
		private readonly int code;

		public Jqo(int code, string message) : base(message) {
			this.code = code;
		}

		public Jqo(string message) : this(-1, message) {
		}

		public Jqo(Exception inner) : base(B(inner), inner) {
			this.code = o(inner);
		}

		public Jqo(Exception inner, string message) : base(message, inner) {
			this.code = o(inner);
		}

		public Jqo(Exception inner, int code, string message) : base(message, inner) {
			this.code = code;
		}

		/// <summary>Error code.</summary>
		/// <summary>The error code (as n()).</summary>
		public int Code {
			get { return n(); }
		}

		public int n() {
			return code;
		}

		/// <summary>Error code.</summary>
		public int bB {
			get { return code; }
		}

		/// <summary>Error message.</summary>
		public string S() {
			return Message;
		}

		/// <summary>Error message.</summary>
		public string Getmessage() {
			return Message;
		}

		/// <summary>Message of any exception.</summary>
		public static string B(Exception ex) {
			return ex == null ? "" : ex.Message;
		}

		/// <summary>Code of any exception: a Jqo's own code, -1 for others.</summary>
		public static int o(Exception ex) {
			Jqo error = ex as Jqo;
			return error != null ? error.code : -1;
		}

		/// <summary>Message of ex; with full set, the messages of its inner exceptions follow, joined by ": ".</summary>
		public static string g(Exception ex, bool full) {
			string text = B(ex);
			if (full) {
				for (Exception inner = ex == null ? null : ex.InnerException; inner != null; inner = inner.InnerException) {
					text += ": " + inner.Message;
				}
			}
			return text;
		}
	}
}
