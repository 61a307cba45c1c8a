// Copied from src/nsoftware/IPWorksEDI/X12writer.cs: the async public namespace uses X12writerWarningEventArgs but lacked it.
using System;
using System.ComponentModel;
using System.Security;
using System.Runtime.Serialization;
using alviVia;
namespace nsoftware.@async.IPWorksEDI {

	/// Provides data for the X12writer.Warning event.
	public class X12writerWarningEventArgs : EventArgs {
		/// List of available warning codes.
		public int WarnCode {
			get { return _WarnCode; }
		}

		/// Message.
		public string Message {
			get { return _Message; }
		}

		/// Number.
		public int SegmentNumber {
			get { return _SegmentNumber; }
		}

		/// Tag.
		public string SegmentTag {
			get { return _SegmentTag; }
		}

		/// Segment error code.
		public string SegmentErrorCode {
			get { return _SegmentErrorCode; }
		}

		/// Element error code.
		public string ElementErrorCode {
			get { return _ElementErrorCode; }
		}

		/// Element position.
		public int ElementPosition {
			get { return _ElementPosition; }
		}

		internal string Charset = null;
		internal int _WarnCode = 0;
		internal string _Message = null;
		internal int _SegmentNumber = 0;
		internal string _SegmentTag = null;
		internal string _SegmentErrorCode = null;
		internal string _ElementErrorCode = null;
		internal int _ElementPosition = 0;

		public X12writerWarningEventArgs() {
		}
	}
}
