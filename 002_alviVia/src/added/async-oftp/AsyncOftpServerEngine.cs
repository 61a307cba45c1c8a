/*
 * Gives the server engine's public surface under short names: each accessor, action and event
 * wrapper forwards its arguments unchanged to a descriptively named member and returns that
 * member's value or task as it is. The component reads and writes settings and starts actions
 * (send a file, change direction, log off, exchange a certificate) through the first group.
 * Sessions read the server's settings and certificates through the second group and raise their
 * events through the third. Every event wrapper puts the connection id first, so the component can
 * tell the sessions apart. No fields are declared here; the only logic is the owner check on the
 * three TLS events.
 */
using System.Threading.Tasks;

namespace alviVia {
	/// <summary>
	/// The async OFTP server engine (AsyncOftpServerEngine.cs) under the names its callers use: the public Oftpserver
	/// component, and the sessions (AsyncOftpSession) that report their events to the component through it
	/// (each event carries the session's connection id, the TLS events too).
	/// </summary>
	internal sealed partial class AsyncOftpServerEngine {
		// ---- the component's properties and methods ----

		public new string a() { return GetServerPassword(); }
		/// <summary>
		/// Reads and writes of one setting share no name (a/a, X/S, B/j, Y/i, w/F), so a change to
		/// one member of a pair needs the matching change to the other.
		/// </summary>
		public void a(string value) { SetServerPassword(value); }
		public string X() { return GetServerSFID(); }
		public void S(string value) { SetServerSFID(value); }
		public string B() { return GetServerSSID(); }
		public void j(string value) { SetServerSSID(value); }
		public No Y() { return GetCurrentCertificate(); }
		public void i(No value) { SetCertificate(value); }
		public Joi u() { return GetTrustedCerts(); }
		/// <summary>
		/// The new modifier hides a base member with the same signature, so a call made through the
		/// base type reaches the base version, not IsActive.
		/// </summary>
		public new bool w() { return IsActive(); }
		public void F(bool value) { SetActive(value); }
		/// <summary>
		/// The action methods return the forwarded task without awaiting it, so the caller's await
		/// completes exactly when the underlying operation does.
		/// </summary>
		public Task ci(string connectionId) { return ChangeDirection(connectionId); }
		public Task RY() { return ImportTrustedCerts(); }
		public Task cE(string connectionId) { return Logoff(connectionId); }
		/// <summary>
		/// The answer comes back as the task's bool result; callers must await it before reading
		/// it.
		/// </summary>
		public Task<bool> R() { return VerifyCertificate(); }
		public new Task<bool> E(string connectionId) { return VerifyRecipientCertificate(connectionId); }

		/// <summary>
		/// Arguments are passed on in the same order as declared, so reordering either parameter
		/// list means changing both.
		/// </summary>
		public Task Y(string connectionId, string clientSFIDCode, string certificateStore, int exchangeType) {
			return ExchangeCertificate(connectionId, clientSFIDCode, certificateStore, exchangeType);
		}

		public Task j(string connectionId, string clientSFIDCode, string fileName, string virtualFileName) {
			return SendFile(connectionId, clientSFIDCode, fileName, virtualFileName);
		}

		/// <summary>
		/// Ten arguments pass straight through in the same order; the reason code and text come
		/// after the four addressing strings and the creator.
		/// </summary>
		public Task d(string connectionId, string virtualFileName, string virtualFileDate, string destination, string originator, string creator, int reasonCode, string reasonText, string fileHash, string signature) {
			return SendEndResponse(connectionId, virtualFileName, virtualFileDate, destination, originator, creator, reasonCode, reasonText, fileHash, signature);
		}

		// ---- what the sessions read ----

		/// <summary>The server certificate of a kind (0/1 authentication, 2 decryption, 3 signing, 4 receipt signing, 10 second decryption).</summary>
		public No n(int kind) { return GetCertificate(kind); }
		/// <summary>
		/// Returns a plain Task, so a session learns the outcome only from how that task completes.
		/// </summary>
		public Task cS(No certificate) { return CheckCertificateTrusted(certificate); }
		public new string H() { return GetVirtualFileDateFormat(); }
		public bool C() { return GetFriendlyLogFormat(); }
		public bool z() { return GetDeleteOnError(); }
		public bool E() { return GetSendCDAfterEFPA(); }
		/// <summary>
		/// The value is passed on as the int the getter returns, with no range check here.
		/// </summary>
		public int RR() { return GetSecureAuthentication(); }

		/// <summary>Whether the SSID password is masked ('*') in the protocol trail and the log.</summary>
		public bool Fr() { return true; }

		/// <summary>Whether a session closes the stream it sent a file from.</summary>
		public bool bJ() { return true; }

		// ---- the sessions' events, handed to the component with the connection id ----

		public void j(string connectionId, string clientSSIDCode, string clientPassword, int clientVersion, int[] serverVersion, bool[] accept, int[] errorCode, string[] errorDescription) {
			// The arrays are handed on as they are, and arrays are reference objects, so any value
			// the component stores in their elements is seen by the session that raised the event.
			FireAcceptConnection(connectionId, clientSSIDCode, clientPassword, clientVersion, serverVersion, accept, errorCode, errorDescription);
		}

		public void L(string connectionId, string virtualFileName, string virtualFileDate, string destination, string originator, bool[] accept, string[] fileName, bool[] overwrite, int[] errorCode, string[] errorDescription) {
			// The accept, fileName, overwrite and error arrays follow the same rule: the session
			// reads back whatever the component writes into them.
			FireAcceptFile(connectionId, virtualFileName, virtualFileDate, destination, originator, accept, fileName, overwrite, errorCode, errorDescription);
		}

		public void X(string connectionId, int direction, byte[] data, int commandId, string commandDescription) {
			// The raw bytes go on with the direction and command id; nothing here copies or
			// decodes them.
			FirePITrail(connectionId, direction, data, commandId, commandDescription);
		}

		public void w(string connectionId, int logLevel, string message, string logType) {
			FireLog(connectionId, logLevel, message, logType);
		}

		public void t(string connectionId, int direction, string[] localFile, string virtualFileName, string virtualFileDate, string destination, string originator) {
			FireStartTransfer(connectionId, direction, localFile, virtualFileName, virtualFileDate, destination, originator);
		}

		public void k(string connectionId, int direction, string localFile, string virtualFileName, string virtualFileDate, string destination, string originator, long bytesTransferred, byte[] text) {
			// bytesTransferred is a long, so counts past the int range reach the component intact.
			FireTransfer(connectionId, direction, localFile, virtualFileName, virtualFileDate, destination, originator, bytesTransferred, text);
		}

		public void A(string connectionId, int direction, string localFile, string virtualFileName, string virtualFileDate, string destination, string originator, int reasonCode, string reasonText, long fileSize, string fileHash, bool[] sendEndResponse) {
			// sendEndResponse is passed as an array, so the component's answer in it is visible to
			// the session afterwards.
			FireEndTransfer(connectionId, direction, localFile, virtualFileName, virtualFileDate, destination, originator, reasonCode, reasonText, fileSize, fileHash, sendEndResponse);
		}

		public void b(string connectionId, string virtualFileName, string virtualFileDate, string destination, string originator, string creator, int reasonCode, string reasonText, string[] fileHash, string signature, int direction) {
			FireEndResponse(connectionId, virtualFileName, virtualFileDate, destination, originator, creator, reasonCode, reasonText, fileHash, signature, direction);
		}

		public void P(string connectionId, string certificateFileName, int exchangeType) {
			FireCertificateReceived(connectionId, certificateFileName, exchangeType);
		}

		public void FireSSLStatus(string connectionId, string message) {
			// With no owner the TLS events are dropped silently; the other events here make no
			// such check.
			if (owner != null) owner.FireSSLStatus(connectionId, message);
		}

		public void FireSSLClientAuthentication(string connectionId, byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
			if (owner != null) owner.FireSSLClientAuthentication(connectionId, certEncoded, certSubject, certIssuer, status, accept);
		}

		public void FireSSLConnectionRequest(string connectionId, string supportedCipherSuites, string supportedSignatureAlgs, int[] certStoreType, string[] certStore, string[] certPassword, string[] certSubject) {
			if (owner != null) owner.FireSSLConnectionRequest(connectionId, supportedCipherSuites, supportedSignatureAlgs, certStoreType, certStore, certPassword, certSubject);
		}
	}
}
