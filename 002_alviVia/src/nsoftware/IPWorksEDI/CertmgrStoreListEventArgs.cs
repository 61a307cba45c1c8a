/*
 * Gives a handler the name of one certificate store. The value is read-only outside the assembly.
 */
using System;
using alviVia;

namespace nsoftware.IPWorksEDI {
	public class CertmgrStoreListEventArgs : EventArgs {
		internal string Charset = null;
			
		public string CertStore {
			get { return _CertStore; }
		}
		internal string _CertStore = null;
	}
}
