using System;

using nsoftware.async.IPWorksEDI;

namespace nsoftware.async.IPWorksEDI{
	/// <summary>
	/// Values are set internally before the event is raised; unset fields leave ErrorCode at 0 and
	/// Description null.
	/// </summary>
	public class RnifreceiverErrorEventArgs : EventArgs {
		internal String Charset = null;
		/// <summary>The error code sent by the server.</summary>
		public int ErrorCode {
			get {return _ErrorCode;}
		}
		internal int _ErrorCode = 0;
		/// <summary>The textual description sent by the server for the error code.</summary>
		public String Description {
			get {return _Description;}
		}
		internal String _Description = null;
	}
}
