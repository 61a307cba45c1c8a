/*
 * Holds the server-wide identity, certificate and transfer options for an OFTP listener, and hands
 * them to a BtJ connection object created for each accepted socket in Qp. Certificates sit in
 * numbered slots chosen by certificateType and are checked by C against the trust list that hv
 * fills through BtL.Y. TO is the string-keyed settings entry point: each name maps either to a
 * component-wide value or, when the setting carries a connection id, to a value on that BtJ.
 * Events raised by connections are forwarded to the owning Bih, and become no-ops when the owner
 * was not a Bih.
 */
using System;
using System.Collections;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using alviVia;

namespace alviVia{
	/// <summary>
	///   Accepts connections, sends, and receives files over OFTP.
	/// </summary>
	internal sealed partial class BtN: exB {
		#region Private Members

		/// <summary>
		/// Set only when the constructor's owner is a Bih; every event-firing method checks it for
		/// null, so with any other owner events are dropped.
		/// </summary>
		private Bih component = null;

		/// <summary>
		/// Slot selectors used by X and P. CertSlotAll is not a real slot: P writes a certificate
		/// given under it into slots 1 to 4 and clears slot 10, and X answers it with slot 1.
		/// </summary>
		const int CertSlotAll = 0;
		const int CertSlot1 = 1;
		const int CertSlot2 = 2;
		const int CertSlot3 = 3;
		const int CertSlot4 = 4;
		const int CertSlot10 = 10;
		/// <summary>
		/// Default identity copied into each new connection by Qp; later changes through u, t or i
		/// reach only connections created afterwards, while the ServerSFIDCode, ServerSSIDCode and
		/// ServerPassword settings change a live connection.
		/// </summary>
		private string serverSfid = "";
		private string serverSsid = "";
		private string serverPassword = "";
		/// <summary>
		/// Component-wide temp folder; writing the TempPath setting without a connection id also
		/// pushes it into every open connection via ApplyTempPathToConnections, and w passes it to
		/// BtL.bl.
		/// </summary>
		private string tempPath = "";
		/// <summary>
		/// Source handed to BtL.Y by hv; replaceable through the TrustedCertsData setting before hv
		/// is called.
		/// </summary>
		private string trustedCertsData = "http://www.odette.org/TSL/TSL_OFTP2.XML";
		private bool friendlyLogFormat = true;
		private bool deleteOnError = true;
		/// <summary>
		/// When true, C turns a failed trust check into exception 690; when false it only raises an
		/// error event and returns normally.
		/// </summary>
		private bool failOnUntrustedCert = true;
		private bool signNerpCreator = true;
		private bool fireEndResponseOnSend = true;
		private bool disconnectAfterEndSession = true;
		private bool allowRouting = true;
		private bool simplifyTransferEvent = false;
		private bool sendCdAfterEfpa = false;
		private string virtualFileDateFormat = "MM/dd/yyyy HH:mm:ss";
		/// <summary>
		/// Store type and subject that w passes to BtL.bl with the file path; both change only
		/// through the ExchangeCertStoreType and ExchangeCertSubject settings.
		/// </summary>
		private int exchangeCertStoreType = 8;
		private string exchangeCertSubject = "*";
		private string receivedFileNameFormat = "%VirtualFileName%";
		/// <summary>
		/// Copied into each new connection in Qp; the DefaultReceiptHashAlgorithm setting accepts
		/// only 0, 1 or 2.
		/// </summary>
		private int defaultReceiptHashAlgorithm = 0;
		private int secureAuthentication = 2;
		private int certificateType = 0;
		private int recipientCertificateType = 0;
		/// <summary>
		/// Passed to BtL.Y when hv loads the trust list.
		/// </summary>
		private int followRedirects = 0;
		private etP certificateSlot2 = null;
		private etP certificateSlot10 = null;
		private etP certificateSlot4 = null;
		private etP certificateSlot3 = null;
		private etP certificateSlot1 = null;
		/// <summary>
		/// Filled by hv and read by C; i and j refuse to run while it is empty.
		/// </summary>
		private Bha trustedCerts = new Bha();

		#endregion

		#region Public Methods
		/// <summary>
		/// The owner is kept only if it is a Bih; vm runs last, after the base constructor has
		/// finished.
		/// </summary>
		public BtN(object owner, object context)
		:base(owner, context) {
			if (owner is Bih) {
				component = (Bih)owner;
			}

			vm();
		}

		public override void vm() {
			a(60);
			OZ(3305);
		}

		/// <summary>
		/// Returns the certificate of the configured certificate type.
		/// </summary>
		public etP n() {
			// Uses the current certificateType, so with type 0 this yields slot 1.
			return X(certificateType);
		}

		/// <summary>
		/// An unknown type number such as 5 returns null rather than throwing, which i then reports
		/// as error 689.
		/// </summary>
		public etP X(int type) {
			switch (type) {
				case CertSlotAll:
					return certificateSlot1;
				case CertSlot1:
					return certificateSlot1;
				case CertSlot2:
					return certificateSlot2;
				case CertSlot3:
					return certificateSlot3;
				case CertSlot4:
					return this.certificateSlot4;
				case CertSlot10:
					return certificateSlot10;
				default:
					return null;
			}
		}

		/// <summary>
		/// Writes into the slot picked by certificateType, not by anything on the certificate, so
		/// call H first to target a slot. With type 0 the same object lands in slots 1 to 4 and
		/// slot 10 is emptied; an unknown type stores nothing.
		/// </summary>
		public void P(etP certificate) {
			switch (certificateType) {
				case CertSlotAll:
					{
						this.certificateSlot4 = certificateSlot3 = certificateSlot2 = certificateSlot1 = certificate;
						certificateSlot10 = null;
						return;
					}
				case CertSlot1:
					certificateSlot1 = certificate;
					return;
				case CertSlot2:
					certificateSlot2 = certificate;
					return;
				case CertSlot3:
					certificateSlot3 = certificate;
					return;
				case CertSlot4:
					this.certificateSlot4 = certificate;
					return;
				case CertSlot10:
					certificateSlot10 = certificate;
					return;
			}
		}

		public bool i() {
			// The trust list must hold at least one entry; otherwise nothing was imported, so
			// this throws 692 instead of reporting the certificate as untrusted.
			if (trustedCerts.Count == 0)
				throw new ewr(692, "No trusted certs are present. Call ImportTrustedCerts before calling this method.");
			// The local certificate comes from the slot selected by certificateType.
			etP localCert = n();
			if (localCert == null)
				throw new ewr(689, "No certificate specified. A valid certificate must be specified before calling this method.");
			// Any exception from C counts as untrusted and yields false. With failOnUntrustedCert
			// off, C does not throw, so the result is true even when the check failed.
			try {
				C(localCert);
				return true;
			} catch (Exception) {
				return false;
			}
		}

		/// <summary>
		/// Same check as i, but for the recipient certificate that w() returns on the BtJ found
		/// under connectionId; the 692 test runs before the connection lookup.
		/// </summary>
		public bool j(string connectionId) {
			if (trustedCerts.Count == 0)
				throw new ewr(692, "No trusted certs are present. Call ImportTrustedCerts before calling this method.");
			etP localCert = ((BtJ)base.j(connectionId)).w();
			if (localCert == null)
				throw new ewr(689, "No recipient certificate specified. A valid certificate must be specified before calling this method.");
			try {
				C(localCert);
				return true;
			} catch (Exception) {
				return false;
			}
		}

		public string E() {
			return serverSfid;
		}

		public void u(string value) {
			serverSfid = value;
		}

		/// <summary>
		/// The server SSID.
		/// </summary>
		public string S() {
			return serverSsid;
		}

		public void t(string value) {
			serverSsid = value;
		}

		public string j() {
			return serverPassword;
		}

		public void i(string value) {
			serverPassword = value;
		}

		/// <summary>
		/// Returns false only when UA() yields 3, the value q(false) passes to Of; any other value
		/// counts as true.
		/// </summary>
		public bool a() {
			return (this.UA() != 3);
		}

		/// <summary>
		/// The trusted certificates.
		/// </summary>
		public Bha F() {
			return trustedCerts;
		}

		/// <summary>
		/// Whether to turn usage of TLS on.
		/// </summary>
		public void q(bool value) {
			// true maps to 1 and false to 3, matching the test in a().
			Of(value ? 1 : 3);
		}

		/// <summary>
		/// The type of the configured certificate.
		/// </summary>
		public int M() {
			return certificateType;
		}

		/// <summary>
		/// The date format used for the VirtualFileDate and VirtualFileTime values of outgoing messages.
		/// </summary>
		public string z() {
			return virtualFileDateFormat;
		}

		/// <summary>
		/// Changes only which slot n, P and the trust check in i use; no certificate is moved
		/// between slots.
		/// </summary>
		public void H(int value) {
			certificateType = value;
		}

		/// <summary>
		/// The type of the recipient certificate for encrypting in current session.
		/// </summary>
		public int cn() {
			return recipientCertificateType;
		}

		/// <summary>
		/// Stored for cn and the RecipientCertificateType setting; nothing else here reads it.
		/// </summary>
		public void V(int value) {
			recipientCertificateType = value;
		}

		public bool ci() {
			return signNerpCreator;
		}

		public bool cE() {
			return fireEndResponseOnSend;
		}

		public bool cS() {
			return disconnectAfterEndSession;
		}

		/// <summary>
		/// Whether to allow routing of the message to the destination in the addressed fields.
		/// </summary>
		public bool cj() {
			return allowRouting;
		}

		/// <summary>
		/// Whether to simplify the Transfer events.
		/// </summary>
		public bool ca() {
			return simplifyTransferEvent;
		}

		public bool cF() {
			return sendCdAfterEfpa;
		}

		/// <summary>
		/// Besides storing the default that Qp copies into future connections, this pushes the new
		/// value into every connection currently listed in base.s, casting each entry to BtJ.
		/// </summary>
		public void g(bool value) {
			signNerpCreator = value;
			IEnumerator connections = ewz.j(base.s);
			while (connections.MoveNext()) {
				object key = connections.Current;
				BtJ connection = (BtJ)base.j(key);
				connection.oC(value);
			}
		}

		public bool cM() {
			return this.friendlyLogFormat;
		}

		public bool cz() {
			return deleteOnError;
		}

		/// <summary>
		/// Passes the three values straight to the connection's g; w reaches the connection through
		/// this overload after preparing the path.
		/// </summary>
		public void j(string connectionId, string value1, string value2, string value3) {
			((BtJ)base.j(connectionId)).g(value1, value2, value3);
		}

		/// <summary>
		/// An unknown connection id is ignored; a read of the ChangeDirection setting also lands
		/// here.
		/// </summary>
		public void n(string connectionId) {
			BtJ connection = (BtJ)base.j(connectionId);
			if (connection != null) {
				connection.gJ();
			}
		}

		/// <summary>
		/// The path is first transformed by BtL.bl using the exchange store settings and temp
		/// folder. The flag is set only once that returns, so the finally block passes the
		/// transformed path to Bhq.ph whether or not the send then throws; if BtL.bl itself fails,
		/// ph is not called and the exception propagates.
		/// </summary>
		public void w(string connectionId, string fileId, string path, int format) {
			bool isSucceeded = false;
			try {
				path = BtL.bl(path, exchangeCertStoreType, exchangeCertSubject, tempPath, vdz);
				isSucceeded = true;
				j(connectionId, fileId, path, Bti.i(format));
			} finally {
				if (isSucceeded) {
					new Bhq(path).ph();
				}
			}
		}

		public void M(string connectionId) {
			((BtJ)base.j(connectionId)).pk();
		}

		public void U(string connectionId, string value1, string value2, string value3, string value4, string value5, int number, string value6, string value7, string value8) {
			((BtJ)base.j(connectionId)).B(value1, value2, value3, value4, value5, number, value6, value7, value8);
		}

		/// <summary>
		/// Retrieves the trusted certificates.
		/// </summary>
		public void hv() {
			// Loads trustedCerts from trustedCertsData, using ((ewY)this).H() and followRedirects;
			// i, j and C depend on this having run.
			BtL.Y(trustedCertsData, trustedCerts, ((ewY)this).H(), followRedirects);
		}

		/// <summary>
		/// Validates the certificate against the trusted certificates.
		/// </summary>
		/// <param name="securityCertificate">The certificate to validate.</param>
		public void C(etP securityCertificate) {
			// On failure, ewr.n turns the exception into a message, which is reported as code 690,
			// either thrown or fired as an error event depending on failOnUntrustedCert.
			try {
				BtL.S(securityCertificate, trustedCerts);
			} catch (Exception ex) {
				string message;
				message = ewr.n(ex);
				if (failOnUntrustedCert)
					throw new ewr(690, message);
				FireError(690, message);
			}
		}

		/// <summary>
		/// Only turning listening on is guarded: the SSID must be non-blank after trimming, else
		/// 672 is thrown before the base call; turning it off always passes through.
		/// </summary>
		public override void OQ(bool listening) {
			if (listening && S().Trim().Length == 0) {
				throw new ewr(672, "ServerSSID must be set before Listening is set to true.");
			}

			base.OQ(listening);
		}

		/// <summary>
		/// Dispatches one named setting. Or() marks a read: a branch then returns the current
		/// value, otherwise it stores the new one and the method ends with an empty string. OG()
		/// names a connection; most connection settings read back an empty string when no
		/// connection matches. Names handled here only for writes or only for reads skip their
		/// branch when used the other way and continue down the chain.
		/// </summary>
		protected internal override string TO(ewq setting) {
			if (setting.S("TempPath")) {
				// When ewa.lP accepts the connection id, the component-wide folder is read or
				// written and copied to all open connections; otherwise the named connection's own
				// folder is used.
				if (ewa.lP(setting.OG())) {
					if (setting.Or()) {
						return tempPath;
					}
					tempPath = setting.OJ();
					this.ApplyTempPathToConnections();
				} else {
					BtJ connection = (BtJ)base.j(setting.OG());
					if (setting.Or()) {
						return connection.go();
					}
					connection.oG(setting.OJ());
				}
			} else if (setting.S("TrustedCertsData")) {
				if (setting.Or()) {
					return trustedCertsData;
				}
				trustedCertsData = setting.OJ();
			} else if (setting.S("FriendlyLogFormat")) {
				if (setting.Or()) {
					return this.friendlyLogFormat ? "True" : "False";
				}
				this.friendlyLogFormat = setting.Op();
			} else if (setting.S("DeleteOnError")) {
				if (setting.Or()) {
					return deleteOnError ? "True" : "False";
				}
				deleteOnError = setting.Op();
			} else if (setting.S("FollowRedirects")) {
				if (setting.Or()) {
					return followRedirects.ToString();
				}
				followRedirects = setting.Oh();
			} else if (setting.S("CertificateType")) {
				// An empty id addresses the component certificate type; a non-empty id that
				// matches no connection makes both read and write return an empty string.
				if (setting.OG().Length > 0) {
					BtJ connection = (BtJ)base.j(setting.OG());
					if (connection != null) {
						if (setting.Or()) return connection.o().ToString();
						connection.o(setting.Oh());
					}
				} else {
					if (setting.Or()) {
						return this.M().ToString();
					}
					H(setting.Oh());
				}
			} else if (setting.S("CertificateStore") && !setting.Or()) {
				BtJ connection = (BtJ)base.j(setting.OG());
				if (connection != null) {
					connection.n(setting.Of());
				}
			} else if (setting.S("CertificateStoreType") && !setting.Or()) {
				BtJ connection = (BtJ)base.j(setting.OG());
				if (connection != null) {
					connection.S(setting.Oh());
				}
			} else if (setting.S("CertificatePassword") && !setting.Or()) {
				BtJ connection = (BtJ)base.j(setting.OG());
				if (connection != null) {
					connection.B(setting.Of());
				}
			} else if (setting.S("CertificateSubject") && !setting.Or()) {
				BtJ connection = (BtJ)base.j(setting.OG());
				if (connection != null) {
					connection.Y(setting.Of());
				}
			} else if (setting.S("RecipientCertificateType")) {
				if (setting.Or()) {
					return cn().ToString();
				}
				V(setting.Oh());
			} else if (setting.S("FailOnUntrustedCert")) {
				if (setting.Or()) {
					return failOnUntrustedCert ? "True" : "False";
				}
				failOnUntrustedCert = setting.Op();
			} else if (setting.S("AllowRouting")) {
				if (setting.Or()) {
					return allowRouting ? "True" : "False";
				}
				allowRouting = setting.Op();
			} else if (setting.S("SimplifyTransferEvent")) {
				if (setting.Or()) {
					return simplifyTransferEvent ? "True" : "False";
				}
				simplifyTransferEvent = setting.Op();
			} else if (setting.S("VirtualFileDateFormat")) {
				if (setting.Or()) {
					return virtualFileDateFormat;
				}
				virtualFileDateFormat = setting.Of();
			} else if (setting.S("ReceivedFileDescription") && setting.Or()) {
				BtJ connection = (BtJ)base.j(setting.OG());
				return connection == null ? "" : connection.R().V();
			} else if (setting.S("ReceivedFileEncryptionAlg") && setting.Or()) {
				BtJ connection = (BtJ)base.j(setting.OG());
				// Returns "0", not an empty string, when no connection matches.
				return connection != null ? connection.R().n().ToString() : "0";
			} else if (setting.S("SignNERPCreator")) {
				// Writing goes through g, so open connections are updated too, unlike
				// FireEndResponseOnSend and DisconnectAfterEndSession, which change only the
				// stored flag.
				if (setting.Or()) return ci() ? "True" : "False";
				g(setting.Op());
			} else if (setting.S("FireEndResponseOnSend")) {
				if (setting.Or()) return fireEndResponseOnSend ? "True" : "False";
				fireEndResponseOnSend = setting.Op();
			} else if (setting.S("DisconnectAfterEndSession")) {
				if (setting.Or()) return disconnectAfterEndSession ? "True" : "False";
				disconnectAfterEndSession = setting.Op();
			} else if (setting.S("ExchangeBufferSize")) {
				BtJ connection = (BtJ)base.j(setting.OG());
				if (connection != null) {
					if (setting.Or()) return connection.q().P().ToString();
					connection.q().w(setting.Oh());
				}
			} else if (setting.S("CreditCount")) {
				BtJ connection = (BtJ)base.j(setting.OG());
				if (connection != null) {
					if (setting.Or()) return connection.ga().ToString();
					connection.ou(setting.Oh());
				}
			} else if (setting.S("ConnectionType")) {
				BtJ connection = (BtJ)base.j(setting.OG());
				if (connection != null) {
					if (setting.Or()) return connection.q().F().ToString();
					connection.q().M(setting.Oh());
				}
			} else if (setting.S("ReceivedConnectionType")) {
				BtJ connection = (BtJ)base.j(setting.OG());
				if (connection != null) {
					if (setting.Or()) return connection.C().F().ToString();
					connection.C().M(setting.Oh());
				}
			} else if (setting.S("FileDescription")) {
				BtJ connection = (BtJ)base.j(setting.OG());
				if (connection != null) {
					if (setting.Or()) return connection.F();
					connection.D(setting.Of());
				}
			} else if (setting.S("ServerSFIDCode")) {
				BtJ connection = (BtJ)base.j(setting.OG());
				if (connection != null) {
					if (setting.Or()) return connection.gm();
					connection.oT(setting.Of());
				}
			} else if (setting.S("ServerSSIDCode")) {
				BtJ connection = (BtJ)base.j(setting.OG());
				if (connection != null) {
					if (setting.Or()) return connection.ge();
					connection.oB(setting.Of());
				}
			} else if (setting.S("ServerPassword")) {
				BtJ connection = (BtJ)base.j(setting.OG());
				if (connection != null) {
					if (setting.Or()) return connection.gC();
					connection.oS(setting.Of());
				}
			} else if (setting.S("SendingFileDateTime")) {
				BtJ connection = (BtJ)base.j(setting.OG());
				if (connection != null) {
					// The date value is forwarded to the connection's own TO as a plain name for a
					// read or a "name=value" string for a write.
					if (setting.Or()) return connection.TO("SendingFileDateTime");
					connection.TO("SendingFileDateTime=" + setting.Of());
				}
			} else if (setting.S("ReceivedFileDateTime") && setting.Or()) {
				BtJ connection = (BtJ)base.j(setting.OG());
				if (connection != null) {
					return connection.TO("ReceivedFileDateTime");
				}
			} else if (setting.S("CheckCertTrusted") && !setting.Or()) {
				try {
					etP certificate = new etP(8, setting.Of(), "", "*");
					C(certificate);
				} catch (Exception ex) {
					return ewr.n(ex);
				}
				return "";
			} else if (setting.S("CDAfterSendEndResponse")) {
				BtJ connection = (BtJ)base.j(setting.OG());
				if (connection != null) {
					if (setting.Or()) return connection.gb().ToString();
					connection.ow(setting.Op());
				}
			} else if (setting.S("ChangeDirection") && setting.Or()) {
				n(setting.OG());
			} else if (setting.S("AllowRetry")) {
				BtJ connection = (BtJ)base.j(setting.OG());
				if (connection != null) {
					if (setting.Or()) return connection.gd().ToString();
					connection.ox(setting.Op());
				}
			} else if (setting.S("Retry")) {
				BtJ connection = (BtJ)base.j(setting.OG());
				if (connection != null) {
					if (setting.Or()) return connection.gR().ToString();
					connection.ov(setting.Op());
				}
			} else if (setting.S("ExchangeCertStoreType")) {
				if (setting.Or()) return exchangeCertStoreType.ToString();
				exchangeCertStoreType = setting.Oh();
			} else if (setting.S("ExchangeCertSubject")) {
				if (setting.Or()) return exchangeCertSubject;
				exchangeCertSubject = setting.Of();
			} else if (setting.S("ReceivedFileNameFormat")) {
				// Mirrors TempPath: the component default is copied into new connections by Qp,
				// while a connection's own value reads back as an empty string when gw() returns
				// null.
				if (ewa.lP(setting.OG())) {
					if (setting.Or()) return receivedFileNameFormat;
					receivedFileNameFormat = setting.Of();
				} else {
					BtJ connection = (BtJ)base.j(setting.OG());
					if (connection != null) {
						if (setting.Or()) return connection.gw() ?? "";
						connection.oD(setting.Of());
					}
				}
			} else if (setting.S("ReceivedFileName") && setting.Or()) {
				BtJ connection = (BtJ)base.j(setting.OG());
				return connection == null ? "" : connection.gh();
			} else if (setting.S("SendCDAfterEFPA")) {
				// bool.ToString gives "True" or "False", matching the other boolean branches.
				if (setting.Or()) return sendCdAfterEfpa.ToString();
				sendCdAfterEfpa = setting.Op();
			} else if (setting.S("OutgoingERPReasonCode")) {
				// A read returns an empty string for an unknown connection; a write to an unknown
				// connection is dropped.
				BtJ connection = (BtJ)base.j(setting.OG());
				if (setting.Or()) {
					return connection != null ? connection.gL().ToString() : "";
				}
				if (connection != null) connection.oj(setting.Oh());
			} else if (setting.S("OutgoingERPReasonText")) {
				BtJ connection = (BtJ)base.j(setting.OG());
				if (setting.Or()) {
					return connection == null ? "" : connection.gZ();
				}
				if (connection != null) connection.oP(setting.Of());
			} else if (setting.S("SecureAuthentication")) {
				if (setting.Or()) return secureAuthentication.ToString();
				secureAuthentication = setting.Oh();
			} else if (setting.S("DefaultReceiptHashAlgorithm")) {
				if (setting.Or()) return defaultReceiptHashAlgorithm.ToString();
				// Range 0 to 2; for example 3 throws 682 and the stored default stays unchanged.
				int algorithm = setting.Oh();
				if (algorithm < 0 || algorithm > 2) throw new ewr(682, "Invalid receipt hash algorithm value. Valid values are 0 (SHA1), 1 (SHA256) and 2 (SHA512).");
				defaultReceiptHashAlgorithm = algorithm;
			} else if (setting.S("FileHashAlgorithm")) {
				BtJ connection = (BtJ)base.j(setting.OG());
				if (setting.Or()) {
					return connection != null ? connection.u().ToString() : "";
				}
				// The range check runs before the connection is tested, so an out-of-range write
				// throws 682 even for an unknown connection id.
				int algorithm = setting.Oh();
				if (algorithm < 0 || algorithm > 2) throw new ewr(682, "Invalid file hash algorithm value. Valid values are 0 (SHA1), 1 (SHA256) and 2 (SHA512).");
				if (connection != null) connection.L(algorithm);
			} else {
				// Any name not matched above goes to the base class, whose result is returned
				// directly.
				return base.TO(setting);
			}
			return "";
		}

		/// <summary>
		/// The value changes only through the SecureAuthentication setting.
		/// </summary>
		public int hc() {
			return secureAuthentication;
		}

		/// <summary>
		/// Called for each accepted socket; the new BtJ gets copies of the server identity, temp
		/// folder, NERP signing flag, file-name format and receipt hash default. Later
		/// component-level changes reach it only where a setter pushes them, as TempPath and
		/// SignNERPCreator do.
		/// </summary>
		protected internal override exd Qp(Socket socket, string connectionId) {
			BtJ connection = new BtJ(this, socket, vdz, connectionId);
			connection.oT(serverSfid);
			connection.oB(serverSsid);
			connection.oS(serverPassword);
			connection.oG(tempPath);
			connection.oC(signNerpCreator);
			connection.oD(receivedFileNameFormat);
			connection.E(defaultReceiptHashAlgorithm);
			return connection;
		}

		/// <summary>
		/// Runs after the component-wide TempPath changes. The walk holds a lock on vdz and looks
		/// each key in gp() up again; an exception ends the walk and is discarded, so connections
		/// after the failing one keep their old folder.
		/// </summary>
		private void ApplyTempPathToConnections() {
			lock (vdz) {
				IEnumerator keys = ewz.j(gp());
				try {
					while (keys.MoveNext()) {
						string key = (string)keys.Current;
						BtJ connection = (BtJ)ewz.g(gp(), key);
						connection.oG(tempPath);
					}
				} catch (Exception) {
				}
			}
		}

		#endregion

		#region Event Firing Methods

		/// <summary>
		/// This and the Fire methods below pass their arguments unchanged to the matching event on
		/// the owning Bih, and do nothing when there is no Bih owner.
		/// </summary>
		public void B(string connectionId, string value1, string value2, int number, int[] intArgs1, bool[] flags,
		int[] intArgs2, string[] texts) {
			if (component != null) {
				component.FireAcceptConnection(connectionId, value1, value2, number, intArgs1, flags, intArgs2, texts);
			}
		}

		public void O(string connectionId, string value1, string value2, string value3, string value4, bool[] flags1, string[] texts1,
		bool[] flags2, int[] numbers, string[] texts2) {
			if (component != null) {
				component.FireAcceptFile(connectionId, value1, value2, value3, value4, flags1, texts1, flags2, numbers, texts2);
			}
		}

		protected internal override void Wc(string address, int port, bool[] accept) {
			if (component != null) {
				component.FireConnectionRequest(address, port, accept);
			}
		}

		protected internal override void Wb(string connectionId, int statusCode, string description) {
			if (component != null) {
				component.FireConnected(connectionId, statusCode, description);
			}
		}

		protected internal override void WA(string connectionId, int statusCode, string description) {
			if (component != null) {
				component.FireDisconnected(connectionId, statusCode, description);
			}
		}

		protected internal override void WW(string connectionId, int errorCode, string description) {
			if (component != null) {
				component.FireError(connectionId, errorCode, description);
			}
		}

		public void A(string connectionId, int direction, string value1, string value2, string value3, string value4, string value5,
		int code, string text, long size, string value6, bool[] flags) {
			if (component != null) {
				component.FireEndTransfer(connectionId, direction, value1, value2, value3, value4, value5, code, text, size, value6, flags);
			}
		}

		public void B(string connectionId, int direction, byte[] data, int number, string description) {
			if (component != null) {
				component.FirePITrail(connectionId, direction, data, number, description);
			}
		}

		public void L(string connectionId, int logLevel, string message, string logType) {
			if (component != null) {
				component.FireLog(connectionId, logLevel, message, logType);
			}
		}

		public override void Ox(string connectionId) {
			if (component != null) {
				component.FireReadyToSend(connectionId);
			}
		}

		public void U(string connectionId, int direction, string[] texts, string value1, string value2, string value3, string value4) {
			if (component != null) {
				component.FireStartTransfer(connectionId, direction, texts, value1, value2, value3, value4);
			}
		}

		public void j(string connectionId, int direction, string value1, string value2, string value3, string value4, string value5,
		long bytesTransferred, byte[] data) {
			if (component != null) {
				component.FireTransfer(connectionId, direction, value1, value2, value3, value4, value5, bytesTransferred, data);
			}
		}

		public void M(string connectionId, string value, int type) {
			if (component != null) {
				component.FireCertificateReceived(connectionId, value, type);
			}
		}

		public void O(string connectionId, string value1, string value2, string value3, string value4, string value5, int
		code, string text, string[] texts, string value6, int number) {
			// The end-response event fires only while vdv is null, in addition to needing a Bih
			// owner.
			if ((vdv == null) && (component != null)) {
				component.FireEndResponse(connectionId, value1, value2, value3, value4, value5, code, text, texts, value6, number);
			}
		}
		#endregion
	}
}
