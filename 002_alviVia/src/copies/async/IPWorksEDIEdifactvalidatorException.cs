// Copied from src/nsoftware/IPWorksEDI/Edifactvalidator.cs: the async public namespace uses IPWorksEDIEdifactvalidatorException but lacked it.
namespace nsoftware.@async.IPWorksEDI {
  using System;
  using System.Threading;
  using System.ComponentModel;
  using System.ComponentModel.Design ;
  using System.IO;
  using alviVia;

	
	///<summary>
	/// The exception that is thrown when an IPWorks EDI Edifactvalidator error occurs.
	///</summary>
	public class IPWorksEDIEdifactvalidatorException : System.Exception {
		
		public IPWorksEDIEdifactvalidatorException() : base() {}
		
		/// <summary>
		/// Keeps the Jqo code so callers can switch on Code. The other constructors leave Code at
		/// 0.
		/// </summary>
		internal IPWorksEDIEdifactvalidatorException(Jqo exc) : base(exc.Message) {
			code = exc.n();
		}

		public IPWorksEDIEdifactvalidatorException(string message) : base(message) {}

		public IPWorksEDIEdifactvalidatorException(string message, System.Exception inner) : base(message, inner) {}
		
		
		
		private int code = 0;
		
		///<summary>
		/// The IPWorks EDI Edifactvalidator error code.
		///</summary>
		public int Code {
			get { return code; }
			set { code = value; }
		}
		
	}
}
