/*
 * Carries an error code and its description to an error handler. Both values are filled internally
 * and are read-only to handlers.
 */
using System;
using alviVia;

namespace nsoftware.IPWorksEDI {
	public class CertmgrErrorEventArgs : EventArgs {
		internal string Charset = null;
			
		public int ErrorCode {
			get { return _ErrorCode; }
		}
		internal int _ErrorCode = 0;
			
		public string Description {
			get { return _Description; }
		}
		internal string _Description = null;
	}
}
