/*
 * Implements ae with empty handlers, discarding SSL status messages and server certificate
 * details.
 */
using System.Security.Cryptography;
using nsoftware.IPWorksEDI;

namespace alviVia {
	internal sealed class NullSslEventSink : ae {
		public void FireSSLStatus(string message) {
		}
		/// <summary>
		/// Never writes to accept, so its contents stay as passed in.
		/// </summary>
		public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
		}
	}
}
