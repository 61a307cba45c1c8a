/*
 * Carries one log entry to a handler: its integer level, its message text and its log type string.
 * All values are read-only outside the assembly.
 */
using System;
using alviVia;

namespace nsoftware.IPWorksEDI {
	public class CertmgrLogEventArgs : EventArgs {
		internal string Charset = null;
			
		public int LogLevel {
			get { return _LogLevel; }
		}
		internal int _LogLevel = 0;
			
		public string Message {
			get { return _Message; }
		}
		internal string _Message = null;
			
		public string LogType {
			get { return _LogType; }
		}
		internal string _LogType = null;
	}
}
