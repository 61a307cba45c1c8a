using System;
using System.Runtime.Serialization;

namespace nsoftware.async.IPWorksEDI {
	/// <summary>
	/// Public exception of the async components: the code and message of the engine error (alviVia.Jqo)
	/// that caused it. Each component's own exception class derives from it.
	/// </summary>
	[Serializable]
	public class IPWorksEDIException : Exception {
		private readonly int code;

		public IPWorksEDIException() : base() {
		}

		public IPWorksEDIException(string msg) : base(msg) {
		}

		public IPWorksEDIException(string msg, Exception e) : base(msg, e) {
		}

		public IPWorksEDIException(Exception e, int code, string msg) : base(msg, e) {
			this.code = code;
		}

		internal IPWorksEDIException(alviVia.Jqo e) : base(e.S(), e) {
			this.code = e.n();
		}

		protected IPWorksEDIException(SerializationInfo info, StreamingContext context) : base(info, context) {
			code = info.GetInt32("Code");
		}

		/// <summary>The error code.</summary>
		public int Code {
			get { return code; }
		}

		[System.Security.SecurityCritical]
		public override void GetObjectData(SerializationInfo info, StreamingContext context) {
			base.GetObjectData(info, context);
			info.AddValue("Code", code);
		}
	}
}
