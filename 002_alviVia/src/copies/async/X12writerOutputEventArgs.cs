// Copied from src/nsoftware/IPWorksEDI/X12writer.cs: the async public namespace uses X12writerOutputEventArgs but lacked it.
using System;
using System.ComponentModel;
using System.Security;
using System.Runtime.Serialization;
using alviVia;
namespace nsoftware.@async.IPWorksEDI {

	/// Provides data for the X12writer.Output event.
	public class X12writerOutputEventArgs : EventArgs {
		/// The written data.
		public byte[] OutputDataB {
			get { return _OutputDataB; }
		}

		/// The written data.
		public string OutputData {
			// Decoded on each access from the raw bytes with the charset captured when the event
			// was raised.
			get { return alviVia.Joz.Y(OutputDataB, Charset); }
		}

		/// The character set that the written data is encoded in.
		internal string Charset = null;
		internal byte[] _OutputDataB = null;

		public X12writerOutputEventArgs() {
		}
	}
}
