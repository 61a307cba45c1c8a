/*
 * Passes one listed certificate to an event handler: its raw bytes, the subject, issuer and serial
 * number, and whether it has a private key. CertEncoded converts CertEncodedB through BSx.V with
 * Charset on every read, and handlers cannot change any value.
 */
using System;
using alviVia;

namespace nsoftware.IPWorksEDI {
	public class CertmgrCertListEventArgs : EventArgs {
		internal string Charset = null;
			
		public byte[] CertEncodedB {
			get { return _CertEncodedB; }
		}
		internal byte[] _CertEncodedB = null;
		public string CertEncoded {
			get { return alviVia.BSx.V(CertEncodedB, Charset); }
		}
			
		public string CertSubject {
			get { return _CertSubject; }
		}
		internal string _CertSubject = null;
			
		public string CertIssuer {
			get { return _CertIssuer; }
		}
		internal string _CertIssuer = null;
			
		public string CertSerialNumber {
			get { return _CertSerialNumber; }
		}
		internal string _CertSerialNumber = null;
			
		public bool HasPrivateKey {
			get { return _HasPrivateKey; }
		}
		internal bool _HasPrivateKey = false;
	}
}
