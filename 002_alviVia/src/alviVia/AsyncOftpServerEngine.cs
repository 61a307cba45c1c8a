/*
 * A file-transfer server engine built on Sr that holds server-wide identity, certificate and
 * behavior settings and hands them to each session. When a socket is accepted, cy creates an
 * AsyncOftpSession and copies the current server values into it. Later calls address a session by
 * connection id through gk. The string settings dispatcher U(Jqu) reads and writes both
 * engine-wide and per-session values, and passes unknown names to the base class. Certificate
 * checks compare against trustedCerts, so ImportTrustedCerts must run before VerifyCertificate or
 * VerifyRecipientCertificate. Event callbacks are relayed to the JgL owner and are dropped when
 * there is no owner.
 */
namespace alviVia
{
	using System;
	using System.Collections;
	using System.Threading.Tasks;

	internal sealed partial class AsyncOftpServerEngine : Sr
	{

        /// <summary>
        /// Set only when the constructor's control argument is a JgL; while it stays null, every
        /// Fire and event override below does nothing.
        /// </summary>
        private JgL owner = null;

		/// <summary>
		/// Server identity values are copied into each new session by cy, so setting them later
		/// through SetServerSFID, SetServerSSID or SetServerPassword changes only sessions created
		/// afterwards.
		/// </summary>
		private string serverSFID = "";
		private string serverSSID = "";
		private string serverPassword = "";
		private string tempPath = "";
		/// <summary>
		/// Source passed to JMd.a by ImportTrustedCerts; the TrustedCertsData setting can replace
		/// it.
		/// </summary>
		private string trustedCertsData = "http://www.odette.org/TSL/TSL_OFTP2.XML";
		private bool friendlyLogFormat = true;
		private bool deleteOnError = true;
		private bool failOnUntrustedCert = true;
		/// <summary>
		/// Unlike the identity values, a change to this flag through SetSignNERPCreator is also
		/// pushed to every existing session.
		/// </summary>
		private bool signNERPCreator = true;
		private bool fireEndResponseOnSend = true;
		private bool disconnectAfterEndSession = true;
		private bool allowRouting = true;
		private bool simplifyTransferEvent = false;
		private bool sendCDAfterEFPA = false;
		private string virtualFileDateFormat = "MM/dd/yyyy HH:mm:ss";
		/// <summary>
		/// exchangeCertStoreType and exchangeCertSubject are the defaults ExchangeCertificate
		/// passes to JMd.a when it builds the certificate file to send.
		/// </summary>
		private int exchangeCertStoreType = 8;
		private string exchangeCertSubject = "*";
		private string receivedFileNameFormat = "%VirtualFileName%";
		private int defaultReceiptHashAlgorithm = 0;
		private int secureAuthentication = 2;
		private int certificateType = 0;
		private int recipientCertificateType = 0;
		private int followRedirects = 0;
		/// <summary>
		/// One slot per certificate type; certificateType picks which slot GetCurrentCertificate
		/// reads and SetCertificate writes.
		/// </summary>
		private No type2Certificate = null;
		private No type10Certificate = null;
		private No type4Certificate = null;
		private No type3Certificate = null;
		private No type1Certificate = null;
		/// <summary>
		/// Filled by ImportTrustedCerts; both Verify methods refuse to run while it has no entries.
		/// </summary>
		private Joi trustedCerts = new Joi();

        // control class constructors and initialization
        public AsyncOftpServerEngine(object oIPWorksEDIControl, object param) :
            base(oIPWorksEDIControl, param)
        {
            if (oIPWorksEDIControl is JgL)
            {
                owner = (JgL)oIPWorksEDIControl;
            }

            // Runs after owner is assigned, so events raised during initialization can already
            // reach the owner.
            bf();
        }

		public override async Task U()
		{
			// Performs the same two calls as bf, with nothing awaited.
			a(60);
			bI(3305);
		}

		public override void bf()
		{
			a(60);
			bI(3305);
		}

        // API specific properties & methods
        public No GetCurrentCertificate()
        {
          // Returns null when certificateType is not one of 0, 1, 2, 3, 4 or 10.
          return GetCertificate(certificateType);
        }

		// returns the certificate stored for the given certificate type
		public No GetCertificate(int type)
		{
			// Types 0 and 1 share the type1 slot. For example, after SetCertificate with
			// certificateType 0, GetCertificate(0) and GetCertificate(1) both return that item.
			switch (type)
			{
				case 0: return type1Certificate;
				case 1: return type1Certificate;
				case 2: return type2Certificate;
				case 3: return type3Certificate;
				case 4: return type4Certificate;
				case 10: return type10Certificate;
				default: return null;
			}
		}

		// stores the certificate for the current certificate type
		public void SetCertificate(No newItem)
		{
			switch (certificateType)
			{
				// Type 0 fills slots 1 to 4 with the same item and clears slot 10. Any other
				// unlisted type falls through the switch and stores nothing.
				case 0: 
					type1Certificate = type2Certificate = type3Certificate = type4Certificate = newItem; 
					type10Certificate = null;
					break;
				case 1: type1Certificate = newItem; 
					break;
				case 2: type2Certificate = newItem; 
					break;
				case 3: type3Certificate = newItem; 
					break;
				case 4: type4Certificate = newItem; 
					break;
				case 10: type10Certificate = newItem; 
					break;
			}
		}

		public async Task<bool> VerifyCertificate()
		{
			// Throws 692 when the trusted list is empty.
			if (trustedCerts.Count == 0)
			{
				throw new Jqo(692, "No trusted certs are present. Call ImportTrustedCerts before calling this method.");
			}
			// The lookup depends on certificateType, so that type must be set before the
			// certificate is stored and checked.
			No certificate = GetCurrentCertificate();
			if (certificate == null)
			{
				throw new Jqo(689, "No certificate specified. A valid certificate must be specified before calling this method.");
			}
			// A throw from CheckCertificateTrusted becomes false. When failOnUntrustedCert is
			// false, an untrusted certificate raises an error event instead of throwing, and this
			// method then returns true.
			try
			{
				await CheckCertificateTrusted(certificate);
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

		public async Task<bool> VerifyRecipientCertificate(string connectionId)
		{
			if (trustedCerts.Count == 0)
			{
				throw new Jqo(692, "No trusted certs are present. Call ImportTrustedCerts before calling this method.");
			}
			// The certificate comes from the session found by connection id rather than from the
			// engine's slots. Otherwise it follows the same checks and the same true or false
			// mapping as VerifyCertificate.
			No certificate = ((AsyncOftpSession)gk(connectionId)).nn();
			if (certificate == null)
			{
				throw new Jqo(689, "No recipient certificate specified. A valid certificate must be specified before calling this method.");
			}
			try
			{
				await CheckCertificateTrusted(certificate);
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

		public string GetServerSFID()
		{
			return serverSFID;
		}

		public void SetServerSFID(string value)
		{
			serverSFID = value;
		}

		public string GetServerSSID()
		{
			return serverSSID;
		}

		public void SetServerSSID(string value)
		{
			serverSSID = value;
		}

		public string GetServerPassword()
		{
			return serverPassword;
		}

		public void SetServerPassword(string value)
		{
			serverPassword = value;
		}

		public bool IsActive()
		{
			// Reports true for any value from bp other than 3. SetActive writes only 1 or 3, so a
			// value set there reads back unchanged.
			return bp() != 3;
		}

		public Joi GetTrustedCerts()
		{
			return trustedCerts;
		}

		public void SetActive(bool value)
		{
			bc(value ? 1 : 3);
		}

		public int GetCertificateType()
		{
			return certificateType;
		}

		public string GetVirtualFileDateFormat()
		{
			return virtualFileDateFormat;
		}

		public void SetCertificateType(int value)
		{
			certificateType = value;
		}

		public int GetRecipientCertificateType()
		{
			return recipientCertificateType;
		}

		public void SetRecipientCertificateType(int value)
		{
			recipientCertificateType = value;
		}

		public bool GetSignNERPCreator()
		{
			return signNERPCreator;
		}

		public bool GetFireEndResponseOnSend()
		{
			return fireEndResponseOnSend;
		}

		public bool GetDisconnectAfterEndSession()
		{
			return disconnectAfterEndSession;
		}

		public bool GetAllowRouting()
		{
			return allowRouting;
		}

		public bool GetSimplifyTransferEvent()
		{
			return simplifyTransferEvent;
		}

		public bool GetSendCDAfterEFPA()
		{
			return sendCDAfterEFPA;
		}

		public void SetSignNERPCreator(bool value)
		{
			signNERPCreator = value;
			// Walks the keys of emz and looks up each session through gk, so sessions that already
			// exist pick up the new flag along with sessions created later.
			IEnumerator connections = Jq.J(emz);
			while (connections.MoveNext())
			{
				AsyncOftpSession connection = (AsyncOftpSession)gk(connections.Current);
				connection.lo(value);
			}
		}

		public bool GetFriendlyLogFormat()
		{
			return friendlyLogFormat;
		}

		public bool GetDeleteOnError()
		{
			return deleteOnError;
		}

		public async Task SendFile(string connectionId, string virtualFileName, string localFile, string virtualFileDescription)
		{
			await ((AsyncOftpSession)gk(connectionId)).C(virtualFileName, localFile, virtualFileDescription);
		}

		public async Task ChangeDirection(string connectionId)
		{
			AsyncOftpSession connection = (AsyncOftpSession)gk(connectionId);
			if (connection != null)
			{
				await connection.nM();
			}
		}

		public async Task ExchangeCertificate(string connectionId, string virtualFileName, string certStore, int exchangeType)
		{
			// The flag makes the finally block hand certStore to Jox only after JMd.a has
			// returned. If JMd.a throws, certStore still holds the caller's argument and it is
			// left alone.
			bool created = false;
			try
			{
				certStore = await JMd.a(certStore, exchangeCertStoreType, exchangeCertSubject, tempPath, biz);
				created = true;
				// The virtual file description sent with the certificate is derived from
				// exchangeType by JMg.B.
				await SendFile(connectionId, virtualFileName, certStore, JMg.B(exchangeType));
			}
			finally
			{
				if (created)
				{
					new Jox(certStore).M();
				}
			}
		}

		public async Task Logoff(string connectionId)
		{
			await ((AsyncOftpSession)gk(connectionId)).UA();
		}

		public async Task SendEndResponse(string connectionId, string virtualFileName, string virtualFileDate, string destination, string originator, string creator, int code, string text, string hash, string signature)
		{
			await ((AsyncOftpSession)gk(connectionId)).I(virtualFileName, virtualFileDate, destination, originator, creator, code, text, hash, signature);
		}

		public async Task ImportTrustedCerts()
		{
			await JMd.a(trustedCertsData, trustedCerts, this.j(), followRedirects);
		}

		public async Task CheckCertificateTrusted(No certificate)
		{
			try
			{
				await JMd.t(certificate, trustedCerts);
			}
			catch (Exception ex)
			{
				string message = Jqo.B(ex);
				if (failOnUntrustedCert) throw new Jqo(690, message);
				FireError(690, message);
			}
		}

		public override async Task Qd(bool value)
		{
			// Only switching on is checked. A server SSID that is empty or only whitespace, such
			// as "  ", is rejected with 672, while passing false never checks it.
			if (value && GetServerSSID().Trim().Length == 0)
			{
				throw new Jqo(672, "ServerSSID must be set before Listening is set to true.");
			}
			await base.Qd(value);
		}

		/// <summary>
		/// Each branch matches one setting name through mQ, and the first match wins. When mx() is
		/// true, the branch returns the stored value as a string. Otherwise it writes the new value
		/// and returns "". Several branches handle only one of the two paths. The other path falls
		/// through the remaining checks and, if none match, ends in base.U. For example, a
		/// CertificateStore read falls through and reaches base.U.
		/// </summary>
		protected internal override async Task<string> U(Jqu setting)
		{
			// With an id that JqY.bL accepts, TempPath is engine-wide and UpdateTempPaths copies
			// it into every session. Otherwise only the named session changes. An id with no
			// session is ignored, and "" is returned.
			if (setting.mQ("TempPath"))
			{
				if (JqY.bL(setting.mr()))
				{
					if (setting.mx()) return tempPath;
					tempPath = setting.mp();
					UpdateTempPaths();
				}
				else
				{
					AsyncOftpSession connection = (AsyncOftpSession)gk(setting.mr());
					if (connection != null)
					{
						if (setting.mx()) return connection.nI();
						connection.Bg(setting.mp());
					}
				}
				return "";
			}
			if (setting.mQ("TrustedCertsData"))
			{
				if (setting.mx()) return trustedCertsData;
				trustedCertsData = setting.mp();
				return "";
			}
			if (setting.mQ("FriendlyLogFormat"))
			{
				if (setting.mx()) return friendlyLogFormat ? "True" : "False";
				friendlyLogFormat = setting.mh();
				return "";
			}
			if (setting.mQ("DeleteOnError"))
			{
				if (setting.mx()) return deleteOnError ? "True" : "False";
				deleteOnError = setting.mh();
				return "";
			}
			if (setting.mQ("FollowRedirects"))
			{
				if (setting.mx()) return followRedirects.ToString();
				followRedirects = setting.mZ();
				return "";
			}
			if (setting.mQ("CertificateType"))
			{
				// This branch tests the id by length rather than with JqY.bL. A non-empty id whose
				// session is missing makes both read and write return "".
				if (setting.mr().Length > 0)
				{
					AsyncOftpSession connection = (AsyncOftpSession)gk(setting.mr());
					if (connection != null)
					{
						if (setting.mx()) return connection.V().ToString();
						connection.V(setting.mZ());
					}
				}
				else
				{
					if (setting.mx()) return GetCertificateType().ToString();
					SetCertificateType(setting.mZ());
				}
				return "";
			}
			// The four certificate settings for a session are write-only here. Each forwards the
			// value to the named session and is skipped when no session matches.
			if (setting.mQ("CertificateStore") && !setting.mx())
			{
				AsyncOftpSession connection = (AsyncOftpSession)gk(setting.mr());
				if (connection != null) connection.F(setting.mJ());
				return "";
			}
			if (setting.mQ("CertificateStoreType") && !setting.mx())
			{
				AsyncOftpSession connection = (AsyncOftpSession)gk(setting.mr());
				if (connection != null) connection.P(setting.mZ());
				return "";
			}
			if (setting.mQ("CertificatePassword") && !setting.mx())
			{
				AsyncOftpSession connection = (AsyncOftpSession)gk(setting.mr());
				if (connection != null) connection.t(setting.mJ());
				return "";
			}
			if (setting.mQ("CertificateSubject") && !setting.mx())
			{
				AsyncOftpSession connection = (AsyncOftpSession)gk(setting.mr());
				if (connection != null) connection.q(setting.mJ());
				return "";
			}
			if (setting.mQ("RecipientCertificateType"))
			{
				if (setting.mx()) return GetRecipientCertificateType().ToString();
				SetRecipientCertificateType(setting.mZ());
				return "";
			}
			if (setting.mQ("FailOnUntrustedCert"))
			{
				if (setting.mx()) return failOnUntrustedCert ? "True" : "False";
				failOnUntrustedCert = setting.mh();
				return "";
			}
			if (setting.mQ("AllowRouting"))
			{
				if (setting.mx()) return allowRouting ? "True" : "False";
				allowRouting = setting.mh();
				return "";
			}
			if (setting.mQ("SimplifyTransferEvent"))
			{
				if (setting.mx()) return simplifyTransferEvent ? "True" : "False";
				simplifyTransferEvent = setting.mh();
				return "";
			}
			if (setting.mQ("VirtualFileDateFormat"))
			{
				if (setting.mx()) return virtualFileDateFormat;
				virtualFileDateFormat = setting.mJ();
				return "";
			}
			// Read-only values. The encryption algorithm reads "0" when no session matches, while
			// the description reads "".
			if (setting.mQ("ReceivedFileDescription") && setting.mx())
			{
				AsyncOftpSession connection = (AsyncOftpSession)gk(setting.mr());
				return connection == null ? "" : connection.g().t();
			}
			if (setting.mQ("ReceivedFileEncryptionAlg") && setting.mx())
			{
				AsyncOftpSession connection = (AsyncOftpSession)gk(setting.mr());
				return connection != null ? connection.g().Jf().ToString() : "0";
			}
			if (setting.mQ("SignNERPCreator"))
			{
				if (setting.mx()) return GetSignNERPCreator() ? "True" : "False";
				SetSignNERPCreator(setting.mh());
				return "";
			}
			if (setting.mQ("FireEndResponseOnSend"))
			{
				if (setting.mx()) return fireEndResponseOnSend ? "True" : "False";
				fireEndResponseOnSend = setting.mh();
				return "";
			}
			if (setting.mQ("DisconnectAfterEndSession"))
			{
				if (setting.mx()) return disconnectAfterEndSession ? "True" : "False";
				disconnectAfterEndSession = setting.mh();
				return "";
			}
			if (setting.mQ("ExchangeBufferSize"))
			{
				AsyncOftpSession connection = (AsyncOftpSession)gk(setting.mr());
				if (connection != null)
				{
					if (setting.mx()) return connection.M().E().ToString();
					connection.M().C(setting.mZ());
				}
				return "";
			}
			if (setting.mQ("CreditCount"))
			{
				AsyncOftpSession connection = (AsyncOftpSession)gk(setting.mr());
				if (connection != null)
				{
					if (setting.mx()) return connection.nL().ToString();
					connection.Bx(setting.mZ());
				}
				return "";
			}
			if (setting.mQ("ConnectionType"))
			{
				AsyncOftpSession connection = (AsyncOftpSession)gk(setting.mr());
				if (connection != null)
				{
					if (setting.mx()) return connection.M().j().ToString();
					connection.M().q(setting.mZ());
				}
				return "";
			}
			if (setting.mQ("ReceivedConnectionType"))
			{
				AsyncOftpSession connection = (AsyncOftpSession)gk(setting.mr());
				if (connection != null)
				{
					if (setting.mx()) return connection.t().j().ToString();
					connection.t().q(setting.mZ());
				}
				return "";
			}
			if (setting.mQ("FileDescription"))
			{
				AsyncOftpSession connection = (AsyncOftpSession)gk(setting.mr());
				if (connection != null)
				{
					if (setting.mx()) return connection.ne();
					connection.BN(setting.mJ());
				}
				return "";
			}
			if (setting.mQ("ServerSFIDCode"))
			{
				AsyncOftpSession connection = (AsyncOftpSession)gk(setting.mr());
				if (connection != null)
				{
					if (setting.mx()) return connection.nt();
					connection.BW(setting.mJ());
				}
				return "";
			}
			if (setting.mQ("ServerSSIDCode"))
			{
				AsyncOftpSession connection = (AsyncOftpSession)gk(setting.mr());
				if (connection != null)
				{
					if (setting.mx()) return connection.nV();
					connection.Br(setting.mJ());
				}
				return "";
			}
			if (setting.mQ("ServerPassword"))
			{
				AsyncOftpSession connection = (AsyncOftpSession)gk(setting.mr());
				if (connection != null)
				{
					if (setting.mx()) return connection.nx();
					connection.Be(setting.mJ());
				}
				return "";
			}
			// The value is forwarded to the session's own settings method as a
			// "SendingFileDateTime=value" string, and a read asks the session for it by name.
			if (setting.mQ("SendingFileDateTime"))
			{
				AsyncOftpSession connection = (AsyncOftpSession)gk(setting.mr());
				if (connection != null)
				{
					if (setting.mx()) return await connection.U("SendingFileDateTime");
					await connection.U("SendingFileDateTime=" + setting.mJ());
				}
				return "";
			}
			if (setting.mQ("ReceivedFileDateTime") && setting.mx())
			{
				AsyncOftpSession connection = (AsyncOftpSession)gk(setting.mr());
				if (connection != null)
				{
					return await connection.U("ReceivedFileDateTime");
				}
				return "";
			}
			// Builds a certificate from the supplied value and reports the failure text, or ""
			// when the check passes. When failOnUntrustedCert is false, an untrusted value also
			// yields "", because CheckCertificateTrusted does not throw then.
			if (setting.mQ("CheckCertTrusted") && !setting.mx())
			{
				try
				{
					No certificate = new No(8, setting.mJ(), "", "*");
					await CheckCertificateTrusted(certificate);
				}
				catch (Exception ex)
				{
					return Jqo.B(ex);
				}
				return "";
			}
			if (setting.mQ("CDAfterSendEndResponse"))
			{
				AsyncOftpSession connection = (AsyncOftpSession)gk(setting.mr());
				if (connection != null)
				{
					if (setting.mx()) return connection.ng().ToString();
					connection.BK(setting.mh());
				}
				return "";
			}
			// The read path of this name is used as a command: it changes direction on the named
			// session and returns "".
			if (setting.mQ("ChangeDirection") && setting.mx())
			{
				await ChangeDirection(setting.mr());
				return "";
			}
			if (setting.mQ("AllowRetry"))
			{
				AsyncOftpSession connection = (AsyncOftpSession)gk(setting.mr());
				if (connection != null)
				{
					if (setting.mx()) return connection.nf().ToString();
					connection.Bt(setting.mh());
				}
				return "";
			}
			if (setting.mQ("Retry"))
			{
				AsyncOftpSession connection = (AsyncOftpSession)gk(setting.mr());
				if (connection != null)
				{
					if (setting.mx()) return connection.nO().ToString();
					connection.BI(setting.mh());
				}
				return "";
			}
			if (setting.mQ("ExchangeCertStoreType"))
			{
				if (setting.mx()) return exchangeCertStoreType.ToString();
				exchangeCertStoreType = setting.mZ();
				return "";
			}
			if (setting.mQ("ExchangeCertSubject"))
			{
				if (setting.mx()) return exchangeCertSubject;
				exchangeCertSubject = setting.mJ();
				return "";
			}
			// Like TempPath, the id decides between the engine default copied into new sessions by
			// cy and a single existing session. A session value of null reads as "".
			if (setting.mQ("ReceivedFileNameFormat"))
			{
				if (JqY.bL(setting.mr()))
				{
					if (setting.mx()) return receivedFileNameFormat;
					receivedFileNameFormat = setting.mJ();
				}
				else
				{
					AsyncOftpSession connection = (AsyncOftpSession)gk(setting.mr());
					if (connection != null)
					{
						if (setting.mx()) return connection.Ue() ?? "";
						connection.lV(setting.mJ());
					}
				}
				return "";
			}
			if (setting.mQ("ReceivedFileName") && setting.mx())
			{
				AsyncOftpSession connection = (AsyncOftpSession)gk(setting.mr());
				return connection == null ? "" : connection.nz();
			}
			if (setting.mQ("SendCDAfterEFPA"))
			{
				// bool.ToString gives "True" or "False", the same text the other boolean branches
				// return.
				if (setting.mx()) return sendCDAfterEFPA.ToString();
				sendCDAfterEFPA = setting.mh();
				return "";
			}
			if (setting.mQ("OutgoingERPReasonCode"))
			{
				AsyncOftpSession connection = (AsyncOftpSession)gk(setting.mr());
				// A read with no matching session returns "" here, whereas
				// ReceivedFileEncryptionAlg returns "0".
				if (setting.mx()) return connection != null ? connection.Un().ToString() : "";
				if (connection != null) connection.lj(setting.mZ());
				return "";
			}
			if (setting.mQ("OutgoingERPReasonText"))
			{
				AsyncOftpSession connection = (AsyncOftpSession)gk(setting.mr());
				if (setting.mx()) return connection == null ? "" : connection.UU();
				if (connection != null) connection.lN(setting.mJ());
				return "";
			}
			if (setting.mQ("SecureAuthentication"))
			{
				if (setting.mx()) return secureAuthentication.ToString();
				secureAuthentication = setting.mZ();
				return "";
			}
			if (setting.mQ("DefaultReceiptHashAlgorithm"))
			{
				if (setting.mx()) return defaultReceiptHashAlgorithm.ToString();
				int algorithm = setting.mZ();
				// Only 0, 1 and 2 are accepted. For example, 3 throws 682 and the previous default
				// stays in place.
				if (algorithm < 0 || algorithm > 2) throw new Jqo(682, "Invalid receipt hash algorithm value. Valid values are 0 (SHA1), 1 (SHA256) and 2 (SHA512).");
				defaultReceiptHashAlgorithm = algorithm;
				return "";
			}
			if (setting.mQ("FileHashAlgorithm"))
			{
				AsyncOftpSession connection = (AsyncOftpSession)gk(setting.mr());
				if (setting.mx()) return connection != null ? connection.Y().ToString() : "";
				// The range check runs before the session lookup is tested, so an out-of-range
				// value throws even when the id has no session.
				int algorithm = setting.mZ();
				if (algorithm < 0 || algorithm > 2) throw new Jqo(682, "Invalid file hash algorithm value. Valid values are 0 (SHA1), 1 (SHA256) and 2 (SHA512).");
				if (connection != null) connection.Bo(algorithm);
				return "";
			}
			return await base.U(setting);
		}

		public int GetSecureAuthentication()
		{
			return secureAuthentication;
		}

		protected internal override AsyncTcpConnection cy(System.Net.Sockets.Socket socket, string connectionId)
		{
			// Each new session receives copies of the current server defaults before it is
			// returned, so later changes reach it only through the paths that push values to
			// existing sessions.
			AsyncOftpSession connection = new AsyncOftpSession(this, socket, biz, connectionId);
			connection.BW(serverSFID);
			connection.Br(serverSSID);
			connection.Be(serverPassword);
			connection.Bg(tempPath);
			connection.lo(signNERPCreator);
			connection.lV(receivedFileNameFormat);
			connection.Bl(defaultReceiptHashAlgorithm);
			return connection;
		}

		private void UpdateTempPaths()
		{
			// Enumerates the keys of vv() and looks up each session by its id. Any exception ends
			// the loop and is swallowed, so sessions not yet reached keep their old path and the
			// caller sees no error.
			IEnumerator connectionIds = Jq.J(vv());
			try
			{
				while (connectionIds.MoveNext())
				{
					string connectionId = (string)connectionIds.Current;
					AsyncOftpSession connection = (AsyncOftpSession)Jq.f<object, object>(vv(), connectionId);
					connection.Bg(tempPath);
				}
			}
			catch (Exception)
			{
			}
		}

		// ----- begin events -----
		public void FireAcceptConnection(string remoteHost, string serverSSID, string CASid, int dataSecLevel, int[] signatureHashAlgorithms, bool[] allowRouting, int[] numberOfRetries, string[] userData)
		{
			if (owner != null)
			{
				// Arrays are passed through as the same objects, so any values the owner's handler
				// writes into them are visible to the session that raised the event. The same
				// holds for the other array parameters below.
				owner.FireAcceptConnection(remoteHost, serverSSID, CASid, dataSecLevel, signatureHashAlgorithms, allowRouting, numberOfRetries, userData);
			}
		}

		public void FireAcceptFile(string senderSFID, string senderSSID, string receiverSFID, string receiverSSID, string originalFileName, bool[] readyToReceive, string[] sendingFileDescription, bool[] editEvents, int[] erpAlgorithm, string[] virtualFileName)
		{
			if (owner != null)
			{
				owner.FireAcceptFile(senderSFID, senderSSID, receiverSFID, receiverSSID, originalFileName, readyToReceive, sendingFileDescription, editEvents, erpAlgorithm, virtualFileName);
			}
		}

		protected internal override void h(string RemoteHost, int RemotePort, bool[] Accept)
		{
			if (owner != null)
			{
				owner.FireConnectionRequest(RemoteHost, RemotePort, Accept);
			}
		}

		protected internal override async Task Z(string ConnectionId, int StatusCode, string Description)
		{
			if (owner != null)
			{
				owner.FireConnected(ConnectionId, StatusCode, Description);
			}
		}

		protected internal override async Task cs(string ConnectionId, int StatusCode, string Description)
		{
			if (owner != null)
			{
				owner.FireDisconnected(ConnectionId, StatusCode, Description);
			}
		}

		protected internal override void cc(string ConnectionId, int ErrorCode, string Description)
		{
			if (owner != null)
			{
				owner.FireError(ConnectionId, ErrorCode, Description);
			}
		}

		public void FireEndTransfer(string ConnectionId, int direction, string senderSFID, string senderSSID, string receiverSFID, string receiverSSID, string virtualFileName, int statusCode, string originalFileName, long fileSize, string messageId, bool[] Cancel)
		{
			if (owner != null)
			{
				owner.FireEndTransfer(ConnectionId, direction, senderSFID, senderSSID, receiverSFID, receiverSSID, virtualFileName, statusCode, originalFileName, fileSize, messageId, Cancel);
			}
		}

		public void FirePITrail(string ConnectionId, int type, byte[] value, int level, string description)
		{
			if (owner != null)
			{
				owner.FirePITrail(ConnectionId, type, value, level, description);
			}
		}

		public void FireLog(string ConnectionId, int LogLevel, string Message, string LogType)
		{
			if (owner != null)
			{
				owner.FireLog(ConnectionId, LogLevel, Message, LogType);
			}
		}

		public override void KK(string ConnectionID)
		{
			if (owner != null)
			{
				owner.FireReadyToSend(ConnectionID);
			}
		}

		public void FireStartTransfer(string ConnectionId, int Direction, string[] ERPStatus, string senderSFID, string senderSSID, string receiverSFID, string receiverSSID)
		{
			if (owner != null)
			{
				owner.FireStartTransfer(ConnectionId, Direction, ERPStatus, senderSFID, senderSSID, receiverSFID, receiverSSID);
			}
		}

		public void FireTransfer(string ConnectionId, int Direction, string senderSFID, string senderSSID, string receiverSFID, string receiverSSID, string fileName, long bytesTransferred, byte[] Text)
		{
			if (owner != null)
			{
				owner.FireTransfer(ConnectionId, Direction, senderSFID, senderSSID, receiverSFID, receiverSSID, fileName, bytesTransferred, Text);
			}
		}

		public void FireCertificateReceived(string ConnectionId, string certEncoded, int certEncodedLen)
		{
			if (owner != null)
			{
				owner.FireCertificateReceived(ConnectionId, certEncoded, certEncodedLen);
			}
		}

		public void FireEndResponse(string ConnectionId, string RemoteSSID, string CASid, string recipientSFID, string recipientSSID, string virtualFileName, int direction, string originalFileName, string[] erpstatus, string virtualFileDescription, int retries)
		{
			// The end response is relayed only while biu is null; otherwise it is not forwarded to
			// the owner.
			if (biu == null)
			{
				if (owner != null)
				{
					owner.FireEndResponse(ConnectionId, RemoteSSID, CASid, recipientSFID, recipientSSID, virtualFileName, direction, originalFileName, erpstatus, virtualFileDescription, retries);
				}
			}
		}
        // ----- end events -----
    }
}
