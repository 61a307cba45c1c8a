// Copied from src/nsoftware/IPWorksEDI/X12writer.cs: the async public namespace uses IPWorksEDIX12writerException but lacked it.
using System;
using System.ComponentModel;
using System.Security;
using System.Runtime.Serialization;
using alviVia;
namespace nsoftware.@async.IPWorksEDI {

	/// <summary>
	/// Serializable so it can cross application domain boundaries; the serialization constructor
	/// and GetObjectData only forward to the base class.
	/// </summary>
	[Serializable]
	public class IPWorksEDIX12writerException : IPWorksEDIException {
		public IPWorksEDIX12writerException() {}
		public IPWorksEDIX12writerException(string msg) : base(msg) {}
		public IPWorksEDIX12writerException(string msg, Exception e) : base(msg, e) {}
		protected IPWorksEDIX12writerException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) {}
		[System.Security.SecurityCritical]
		public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) {
			base.GetObjectData(info, context);
		}
		/// <summary>
		/// Wraps an inner Jqo as the public exception type.
		/// </summary>
		internal IPWorksEDIX12writerException(Jqo e) : base(e) {}
	}
}
