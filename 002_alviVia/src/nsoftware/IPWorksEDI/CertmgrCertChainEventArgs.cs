/*
 * Passes a single chain certificate to an event handler: its raw encoded bytes, the subject,
 * issuer and serial number text, and two integer trust values. CertEncoded converts the bytes to
 * text through BSx.V using Charset each time it is read. All backing fields are internal, so
 * handlers can only read them.
 */
using System;
using alviVia;

namespace nsoftware.IPWorksEDI {
	public class CertmgrCertChainEventArgs : EventArgs {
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
			
		public int TrustStatus {
			get { return _TrustStatus; }
		}
		internal int _TrustStatus = 0;
			
		public int TrustInfo {
			get { return _TrustInfo; }
		}
		internal int _TrustInfo = 0;
	}
}
