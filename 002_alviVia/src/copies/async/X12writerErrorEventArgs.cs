// Copied from src/nsoftware/IPWorksEDI/X12writer.cs: the async public namespace uses X12writerErrorEventArgs but lacked it.
using System;
using System.ComponentModel;
using System.Security;
using System.Runtime.Serialization;
using alviVia;
namespace nsoftware.@async.IPWorksEDI {
    
	/// Provides data for the X12writer.Error event.
	public class X12writerErrorEventArgs : EventArgs {
		/// The error code.
		public int ErrorCode {
			get { return _ErrorCode; }
		}

		/// The error description.
		public string Description {
			get { return _Description; }
		}

		/// The character set that Error Description is encoded in.
		internal string Charset = null;
		internal int _ErrorCode = 0;
		internal string _Description = null;

		public X12writerErrorEventArgs() {
		}
	}
}
