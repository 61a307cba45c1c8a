// Copied (issue 6) from src/nsoftware/IPWorksEDI/IPWorksEDI.cs: the async public namespace uses IPWorksEDICargoreaderException but lacked it.
using System;
using System.Threading;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters;
using System.IO;
using System.Security.Permissions;
using EdiSystem;
namespace nsoftware.@async.IPWorksEDI {

	/// <summary>Thrown when IPWorks EDI encounters an error.</summary>
	[System.Serializable()]
	public class IPWorksEDICargoreaderException : IPWorksEDIException {
		
		public IPWorksEDICargoreaderException() {}

		public IPWorksEDICargoreaderException(string msg): base (msg) {}

		public IPWorksEDICargoreaderException(string msg, Exception e): base (msg, e) {}

		protected IPWorksEDICargoreaderException(SerializationInfo info, StreamingContext context): base (info, context) {}

		[System.Security.SecurityCritical]
		override public void GetObjectData(SerializationInfo info, StreamingContext context) {
			base.GetObjectData(info, context);
		}

		/// <summary>
		/// Wraps an internal engine exception and keeps its code and message for callers of
		/// Cargoreader.
		/// </summary>
		internal IPWorksEDICargoreaderException(JavaException e) : base(e) {}
	}
}
