/*
 * Exception type for certificate-manager failures, derived from IPWorksEDIException. It offers the
 * standard message and inner-exception constructors and the protected serialization constructor
 * that a [Serializable] exception needs for deserialization. It also has an internal constructor
 * that wraps an alviVia.ewr, and its GetObjectData only demands the formatter permission before
 * deferring to the base.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace nsoftware.IPWorksEDI {
	[Serializable]
	public class IPWorksEDICertmgrException : IPWorksEDIException {
		public IPWorksEDICertmgrException() : base() {}

		public IPWorksEDICertmgrException(string msg) : base(msg) {}
		
		public IPWorksEDICertmgrException(string msg, Exception e) : base(msg, e) {}

		protected IPWorksEDICertmgrException(SerializationInfo info, StreamingContext context) : base(info, context) {}

		[System.Security.SecurityCritical]
		[SecurityPermission(SecurityAction.Demand, Flags = SecurityPermissionFlag.SerializationFormatter)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context) { base.GetObjectData(info, context); }

		internal IPWorksEDICertmgrException(alviVia.ewr e) : base(e) {}
	}
}
