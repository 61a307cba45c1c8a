using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters;
using System.Security.Permissions;
using EdiSystem;
namespace nsoftware.IPWorksEDI {/// <summary>Thrown when IPWorks EDI encounters an error.</summary>
	[System.Serializable()]
	public class IPWorksEDICargotranslatorException : IPWorksEDIException {
		
		public IPWorksEDICargotranslatorException() {}

		public IPWorksEDICargotranslatorException(string msg): base (msg) {}

		public IPWorksEDICargotranslatorException(string msg, Exception e): base (msg, e) {}

		protected IPWorksEDICargotranslatorException(SerializationInfo info, StreamingContext context): base (info, context) {}

		[System.Security.SecurityCritical]
		override public void GetObjectData(SerializationInfo info, StreamingContext context) {
			base.GetObjectData(info, context);
		}

		/// <summary>
		/// Wraps an internal engine exception and keeps its code and message for callers of
		/// Cargotranslator.
		/// </summary>
		internal IPWorksEDICargotranslatorException(JavaException e) : base(e) {}
	}

	/// <summary>
	/// The details of an error in Cargotranslator.
	/// </summary>
	public class CargotranslatorErrorEventArgs : EventArgs {
		/// <summary>Code that indicates the type of error that occurred.</summary>
		public int ErrorCode {
			get { return this._ErrorCode; }
		}
		/// <summary>Description of the error.</summary>
		public string Description {
			get { return this._Description; }
		}

		/// <summary>
		/// Charset is internal and is filled in from the engine when the event is raised.
		/// </summary>
		internal string Charset = null;
		internal int _ErrorCode = 0;
		internal string _Description = null;

		public CargotranslatorErrorEventArgs() {}
	}

	/// <summary>
	/// Fires whenever a new Cargo-Imp message is encountered and no schema is found for it.
	/// </summary>
	public class CargotranslatorResolveSchemaEventArgs : EventArgs {
		/// <summary>The message identifier.</summary>
		public string MessageIdentifier {
			get { return this._MessageIdentifier; }
		}
		/// <summary>The message version.</summary>
		public string Version {
			get { return this._Version; }
		}

		/// <summary>
		/// Charset is internal and is filled in from the engine when the event is raised. Both the
		/// identifier and the version can be null if they are never assigned.
		/// </summary>
		internal string Charset = null;
		internal string _MessageIdentifier = null;
		internal string _Version = null;

		public CargotranslatorResolveSchemaEventArgs() {}
	}

}
