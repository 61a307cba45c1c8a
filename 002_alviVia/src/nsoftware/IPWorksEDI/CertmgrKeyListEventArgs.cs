/*
 * Describes one listed key to a handler: its container name, algorithm identifier, and integer
 * type and length. The internal backing fields keep every value read-only outside the assembly.
 */
using System;
using alviVia;

namespace nsoftware.IPWorksEDI {
	public class CertmgrKeyListEventArgs : EventArgs {
		internal string Charset = null;
			
		public string KeyContainer {
			get { return _KeyContainer; }
		}
		internal string _KeyContainer = null;
			
		public int KeyType {
			get { return _KeyType; }
		}
		internal int _KeyType = 0;
			
		public string AlgId {
			get { return _AlgId; }
		}
		internal string _AlgId = null;
			
		public int KeyLen {
			get { return _KeyLen; }
		}
		internal int _KeyLen = 0;
	}
}
