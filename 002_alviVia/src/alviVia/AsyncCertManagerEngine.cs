/*
 * Manages certificates, keys and certificate stores for one owner. Settings live in fields that
 * are set through typed getters and setters or through the name-keyed handler U; async operations
 * then read them to create, issue, import, export, save, delete and list certificates, keys,
 * stores and chains. Most operations pick a store class from storeType and use UsesNativeApi to
 * choose between native calls through Mg and managed, registry or file-based paths. Listing and
 * chain operations first put a new StringWriter in cert_strbuilder; the list and chain Fire
 * methods then forward each item to the owner and append a text line, and that text is returned.
 * ResetAsync and the constructor both go through __SetDefaults.
 */
namespace alviVia {
	
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.IO;
	using System.Runtime.InteropServices;
	using System.Security.Cryptography;
	using System.Threading.Tasks;
	using Microsoft.Win32;
	
	internal sealed partial class AsyncCertManagerEngine : alviVia.JY  {

		/// <summary>
		/// Holds the delegate given to the native store enumeration in ListUserStoresAsync and
		/// ListMachineStoresAsync. Only __InitInternal assigns it, so it stays null for an
		/// unmanaged engine or when H() is false.
		/// </summary>
		private event Mg.JU __systemStoreCallback;

		/// <summary>
		/// The current certificate. Most code changes it through SetCertificate, which keeps
		/// certExtensions in step with it.
		/// </summary>
		private No cert = new No();
		private Joi certExtensions = new Joi();
		/// <summary>
		/// Extensions keyed by OID, used while no certificate is set. When it is non-empty,
		/// CreateCertificateAsync and IssueCertificateAsync pass it in place of the certificate's
		/// own extensions.
		/// </summary>
		private Joi customExtensions = new Joi();
		private int certKeyLen = 2048;
		/// <summary>
		/// Default 3, which __TranslateAction logs as CERT_STORE_ADD_REPLACE_EXISTING; passed
		/// unchanged to the native import calls.
		/// </summary>
		private int importCertAction = 3;
		/// <summary>
		/// 99 is a sentinel: ImportCertificateAsync skips __CheckImportStoreType while this value
		/// is 99.
		/// </summary>
		private int importCertStoreType = 99;
		private int certKeyType = 0;
		private int publicExponent = 0;
		private int storeType = 0;
		private int certValidityTime = 365;
		private int certValidityOffset = 0;
		private string certComment = "";
		private string exportPassword = "";
		private string friendlyName = "";
		private string signatureAlgorithm = "SHA256";
		private string publicKeyAlgorithm = "";
		private string storePassword = "";
		private string cspName = "Microsoft Base Cryptographic Provider v1.0";
		private bool replaceKey = false;
		/// <summary>
		/// Its meaning depends on storeType. CreateCertificateAsync reads it as a file path for
		/// types 2 and 6 (through JqY.Uv) and replaces it with the created data for types 3 and 7.
		/// </summary>
		private byte[] storeContent = JqY.Ux("MY");
		private byte[] exportedCert = bil;
		private bool encodeExportedCert = false;
		/// <summary>
		/// Semicolon-separated list of CA bundle files. GetCertificateChainAsync reads it on Unix
		/// when CF is not available, in list order, and skips files that Jox.j() rejects.
		/// </summary>
		private string caCertFilePaths = "/etc/ssl/ca-bundle.pem;/etc/pki/tls/certs/ca-bundle.crt;/etc/ssl/certs/ca-certificates.crt;/etc/pki/tls/cacert.pem";
		/// <summary>
		/// Null until a listing or chain method assigns a new StringWriter. Each such method
		/// replaces it, so text from an earlier call is never carried over.
		/// </summary>
		private StringWriter cert_strbuilder = null;
		private oL __owner = null;
		private string requestSubjectAltNames = "";
		private int requestUsageFlags = 0;
		private string requestExtKeyUsage = "";
		/// <summary>
		/// While true, UsesNativeApi returns false. CreateCertificateAsync sets it for a while for
		/// some key algorithms and restores it in a finally block.
		/// </summary>
		public bool b = false;
		private string exportFormat = "PFX";
		private string certOutputFormat = "PEM";
		private bool exportPrivateKey = true;
		private bool jwkExportX5C = false;
		/// <summary>
		/// Named key store. The "CSRKey" entry is used first by GenerateCsrAsync, and
		/// CreateKeyAsync adds its new key here after calling nt().
		/// </summary>
		private Nv keyStore = new Nv();
		/// <summary>
		/// Threshold for h: messages with a higher level are dropped. S logs data only when this is
		/// 3 or more.
		/// </summary>
		private int logLevel = 1;
		private bool searchMachineStore = true;
		private string validateTimePoint = "";
		/// <summary>
		/// Created lazily on the first access to the PKCS11DllPath setting. __SetDefaults calls D()
		/// on it if it exists.
		/// </summary>
		private Mh pkcs11 = null;

		/// <summary>
		/// Cache shared by all instances, keyed by bundle path. It is used only inside
		/// lock(storeCache), and an entry is reused only while its Timestamp equals the file's
		/// current Jox.t() value.
		/// </summary>
		private static Hashtable storeCache = new Hashtable();

		private sealed class CachedStore
		{
			public qC Store;
			public long Timestamp;
		}

		internal AsyncCertManagerEngine(object obj, object messages) : this(obj, messages, false) { }
		/// <summary>
		/// The owner is kept only when obj is an oL. Otherwise events are not forwarded and listing
		/// results exist only as the returned text.
		/// </summary>
		internal AsyncCertManagerEngine(object obj, object messages, bool isUnmanaged) : base(messages)
		{
			if (obj is oL) {
				this.__owner = (oL)obj;
			}
			
			b = isUnmanaged;
			
			// The native enumeration callback is created only for a managed engine when H() holds,
			// before the defaults are applied.
			if(!isUnmanaged && H())
				__InitInternal();

			__SetDefaults();
		}

		/// <summary>
		/// True only when H() and bip both hold and b is false. For example, an engine built with
		/// isUnmanaged true always takes the managed paths.
		/// </summary>
		internal bool UsesNativeApi()
		{
			return H() && bip && !b;
		}

		private void __InitInternal()
		{
			__systemStoreCallback = new Mg.JU(__OnSystemStore);
		}

		#region Properties

		internal Joi GetCertExtensions()
		{
			return certExtensions;
		}

		internal No GetCertificate()
		{
			return cert;
		}

		/// <summary>
		/// On null, cert becomes null but certExtensions keeps its earlier list. So after a delete,
		/// GetCertExtensions still returns the old extensions.
		/// </summary>
		internal void SetCertificate(No value)
		{
			cert = value;
			if (value != null)
			{
				certExtensions = value.Ys();
			}
		}

		internal void SetStoreType(int value)
		{
			storeType = value;
		}

		internal int GetStoreType()
		{
			return storeType;
		}

		internal void SetStore(byte[] data)
		{
			SetStore(data, 0, data.Length);
		}

		/// <summary>
		/// Stores the result of JqY.S over the given range; the single-argument overload passes the
		/// whole array.
		/// </summary>
		internal void SetStore(byte[] data, int offset, int length)
		{
			storeContent = JqY.S(data, offset, length);
		}

		internal byte[] GetStore()
		{
			return storeContent;
		}

		internal void SetStorePassword(string value)
		{
			storePassword = value;
		}

		internal string GetStorePassword()
		{
			return storePassword;
		}

		internal int GetValidityTime()
		{
			return certValidityTime;
		}

		internal void SetValidityTime(int value)
		{
			certValidityTime = value;
		}

		internal int GetKeyLength()
		{
			return certKeyLen;
		}

		internal void SetKeyLength(int value)
		{
			certKeyLen = value;
		}

		internal int GetKeyType()
		{
			return certKeyType;
		}

		/// <summary>
		/// Only 1 and 2 are accepted; any other value throws error 202. The field initializer is 0,
		/// but __SetDefaults sets 1 before any caller can read it.
		/// </summary>
		internal void SetKeyType(int value)
		{
			if (value != 2 && value != 1)
			{
				throw new Jqo(202, "KeyType must be either 1 or 2.");
			}
			certKeyType = value;
		}

		internal string GetCsp()
		{
			return cspName;
		}

		internal void SetCsp(string value)
		{
			cspName = value;
		}

		/// <summary>
		/// Null becomes an empty string before it goes to JqY.QN with 8.
		/// </summary>
		internal void SetFriendlyName(string value)
		{
			if (value == null)
			{
				value = "";
			}
			friendlyName = JqY.QN(8, value);
		}

		internal void SetSignatureAlgorithm(string value)
		{
			signatureAlgorithm = value != null ? value : "";
		}

		internal string GetSignatureAlgorithm()
		{
			return signatureAlgorithm;
		}

		internal void SetPublicKeyAlgorithm(string value)
		{
			publicKeyAlgorithm = value != null ? value : "";
		}

		internal string GetPublicKeyAlgorithm()
		{
			return publicKeyAlgorithm;
		}

		internal void SetCaCertFilePaths(string value)
		{
			caCertFilePaths = value;
		}

		internal string GetExportFormat()
		{
			return exportFormat;
		}

		internal void SetExportFormat(string value)
		{
			exportFormat = value;
		}

		internal bool GetExportPrivateKey()
		{
			return exportPrivateKey;
		}

		internal void SetExportPrivateKey(bool value)
		{
			exportPrivateKey = value;
		}

		internal byte[] GetExportedCert()
		{
			return exportedCert;
		}

		/// <summary>
		/// A setting of "OpenSSHPublicKey" (matched with JqY.KQ) is reported as "OpenSSH". Any
		/// other value is returned as stored, so SaveCertificateAsync passes the mapped name on.
		/// </summary>
		internal string GetOutputFormat()
		{
			if (JqY.KQ(certOutputFormat, "OpenSSHPublicKey"))
				return "OpenSSH";
			else
				return certOutputFormat;
		}

		#endregion

		#region Events & Logging

		/// <summary>
		/// Invoked once for each system store that the native enumeration reports. The Unicode
		/// store name pointer is turned into a string and passed to FireStoreList. The return value
		/// is whether biu is null.
		/// </summary>
		private bool __OnSystemStore(IntPtr pvSystemStore, uint dwFlags, IntPtr pStoreInfo, IntPtr pvReserved, IntPtr pvArg)
		{
			FireStoreList(Marshal.PtrToStringUni(pvSystemStore));
			return biu == null;
		}

		internal void FireCertChain(byte[] oCert, string sSubjectDN, string sIssuerDN, string sSerialNumber, int lCertValidationResult, int lEKUValidationResult)
		{
			if (this.__owner != null) {
				this.__owner.FireCertChain(oCert, sSubjectDN, sIssuerDN, sSerialNumber, lCertValidationResult, lEKUValidationResult);
			}
			// Appends subject, issuer, serial and both status codes, tab-separated, with the two
			// statuses in hexadecimal. For example, status 32 is written as 20.
			cert_strbuilder.WriteLine("{0}\t{1}\t{2}\t{3:x}\t{4:x}", sSubjectDN, sIssuerDN, sSerialNumber, lCertValidationResult, lEKUValidationResult);
		}

		internal void FireCertList(byte[] oCert, string sSubjectDN, string sIssuerDN, string sSerialNumber, bool bHasPrivateKey)
		{
			if (this.__owner != null) {
				this.__owner.FireCertList(oCert, sSubjectDN, sIssuerDN, sSerialNumber, bHasPrivateKey);
			}
			// The private-key flag is written with bool.ToString, so it appears as True or False.
			cert_strbuilder.WriteLine("{0}\t{1}\t{2}\t{3}", sSubjectDN, sIssuerDN, sSerialNumber, bHasPrivateKey);
		}

		internal void FireKeyList(string keyContainer, int keyType, string algorithm, int keyLength)
		{
			if (this.__owner != null) {
				this.__owner.FireKeyList(keyContainer, keyType, algorithm, keyLength);
			}
			cert_strbuilder.WriteLine("{0}\t{1}\t{2}\t{3}", keyContainer, keyType, algorithm, keyLength);
		}

		public override void FireError(int ex, string message)
		{
			if (this.__owner != null) {
				this.__owner.FireError(ex, message);
			}
		}

		internal void FireStoreList(string certStore)
		{
			if (this.__owner != null) {
				this.__owner.FireStoreList(certStore);
			}
			cert_strbuilder.WriteLine(certStore);
		}			

		internal void FireLog(int logLevel, string message, string logType)
		{
			if( this.__owner != null )
			{
				this.__owner.FireLog( logLevel, message, logType );
			}
		}	

		/// <summary>
		/// Logs data only at log level 3 or higher. If the bytes, read as a string, name a file
		/// that exists, the file contents are logged in their place, after a JqY.QT(1, …) pass when
		/// JqY.Ue holds.
		/// </summary>
		public void S(byte[] data, string logType)
		{
			if( logLevel < 3 ) return;
			if(File.Exists(JqY.Uv(data)))
				data = Na.ox( JqY.Uv(data) );
			if(JqY.Ue(data))
				data = JqY.QT(1, data );
			h( 3, logType + ": \n" + JqY.Uj(data), "Certificate Store" );
		}

		public void aI(string message)
		{
			h( 1, message, "Info" );
		}

		/// <summary>
		/// Drops messages above logLevel and removes one trailing CRLF before forwarding. For
		/// example, "done\r\n" is passed on as "done".
		/// </summary>
		public void h(int level, string message, string logType)
		{
			if (level > logLevel) {
				return;
			}
			if (message.EndsWith("\r\n", System.StringComparison.Ordinal)) message = message.Substring( 0, message.Length - 2);
			FireLog(level, message, logType);
		}
		
		/// <summary>
		/// Turns the import action codes 1 to 7 into their names for logging only. Any other value
		/// gives a fixed message, not an exception.
		/// </summary>
		private string __TranslateAction(int action)
		{
			switch (action)
			{
				case 1:
					return "CERT_STORE_ADD_NEW";
				case 2:
					return "CERT_STORE_ADD_USE_EXISTING ";
				case 3:
					return "CERT_STORE_ADD_REPLACE_EXISTING";
				case 4:
					return "CERT_STORE_ADD_ALWAYS";
				case 5:
					return "CERT_STORE_ADD_REPLACE_EXISTING_INHERIT_PROPERTIES";
				case 6:
					return "CERT_STORE_ADD_NEWER";
				case 7:
					return "CERT_STORE_ADD_NEWER_INHERIT_PROPERTIES";
				default:
					return "Unknown import certificate action value.";
			
			}
		}

		#endregion
		
		#region Custom extensions
		/// <summary>
		/// Finds the first entry whose OID matches. A null or empty value removes that entry, and
		/// any other value replaces its data. When no entry matches, a new entry is appended with
		/// the given value.
		/// </summary>
		private void __SetExtension(string oid, byte[] newValue)
		{
			for (int i = 0; i < customExtensions.k(); i++ )
			{
				Nq nvp = (Nq)customExtensions.Y(i);
				if ( oid.Equals(nvp.E()) )
				{	
					if (newValue == null || newValue.Length == 0)
						customExtensions.R(i);
					else
						((Nq)customExtensions.E(i)).n(newValue);					
					return;
				}
			}
			customExtensions.Add( new Nq(oid, newValue, false) );
		}

		/// <summary>
		/// Returns the value of the first entry with a matching OID, or null when none matches.
		/// </summary>
		private byte[] __GetExtension(string oid)
		{			
			for (int i = 0; i < customExtensions.k(); i++ )
			{				
				Nq nvp = (Nq)customExtensions.E(i);
				if ( oid.Equals(nvp.E()) )
				{
					return nvp.X();
				}
			}
			return null;
		}

		#endregion

		#region Internal methods

		/// <summary>
		/// Passes a single zero byte as the pattern to Jqz.L and uses the result as the length
		/// handed to JqY.US, starting at offset 0.
		/// </summary>
		private string __ReadNullTerminated(byte[] buffer)
		{
			int length = Jqz.L(buffer, new byte[1]);
			return JqY.US(buffer, 0, length);
		}

		/// <summary>
		/// Raises FireKeyList once for each result while Mg.W keeps returning true. The enumeration
		/// state lives in enumState across calls. The handle from Mg.o is released in finally only
		/// if it was obtained.
		/// </summary>
		internal void EnumerateKeys()
		{
			IntPtr handle = IntPtr.Zero;
			IntPtr enumState = IntPtr.Zero;
			try
			{
				handle = Mg.o();
				string keyName = "";
				string algorithm = "";
				int keyLength = 0;
				int keySpec = 0;
				while( Mg.W( handle, ref enumState, 0u, ref keyName, ref algorithm, ref keyLength, ref keySpec ) )
				{
					FireKeyList( keyName, keySpec, algorithm, keyLength );
				}
			}
			finally
			{
				if( handle != IntPtr.Zero )
					Mg.P( handle );
			}
		}

		/// <summary>
		/// Does nothing unless container.w(keySpec) succeeds and the container has a non-zero
		/// handle. If a parameter query fails, the key is still reported, with an empty algorithm
		/// or a length of 0.
		/// </summary>
		internal void ListKeySpec( ML container, int keySpec, string containerName)
		{
			if( container.w( keySpec ) && container.P() != IntPtr.Zero )
			{
				int keyLength = 0;
				byte[] lpData = new byte[1000];
				int lpcbData = lpData.Length;
				string algorithm = "";
				if( Mg.bwl( container.P(), 7u, lpData, ref lpcbData, 0u ) )
				{
					algorithm = Mg.t( Mg.v(3u, lpData, 0) );
				}
				if( Mg.bwl( container.P(), 9u, lpData, ref lpcbData, 0u ) )
				{
					// The length is read as a 32-bit integer from the start of the buffer that the
					// second query filled.
					keyLength = BitConverter.ToInt32(lpData, 0);
				}
				FireKeyList( containerName, keySpec, algorithm, keyLength);
			}
		}

		/// <summary>
		/// Reports each subkey name under the system certificates key, after passing it through
		/// JqY.UK. A missing key lists nothing and raises no error.
		/// </summary>
		private void __ListRegistryStores(RegistryKey root)
		{
			RegistryKey stores = root.OpenSubKey("Software\\Microsoft\\SystemCertificates");
			if (stores != null)
			{
				string[] names = stores.GetSubKeyNames();
				for (int i = 0; i < names.Length; i++)
				{
					string storeName = JqY.UK(names[i]);
					FireStoreList(storeName);
				}
			}
		}

		/// <summary>
		/// The order of checks matters. Types 11 and 12 always get qS, even on the native path.
		/// Otherwise the native path uses Mi for every type. The managed path maps 0 and 1 to MN, 6
		/// and above to qC, and 2 and 3 to qf, and throws 271 for any other type, such as 4, 5 or a
		/// negative value. For example, type 7 gets Mi when native and qC when managed.
		/// </summary>
		private aw __OpenStore()
		{
			// The password is masked in the log, which shows eight asterisks or nothing.
			aI("Opening certificate store: \nStore Type: " + Na.oZ(storeType) + "\nPassword: " + (string.IsNullOrEmpty(storePassword) ? "" : "********"));
			S(storeContent, "Store content");
			aw store = null;
			if (storeType == 11 || storeType == 12)
			{
				store = new qS();
			}
			else if (UsesNativeApi())
			{
				store = new Mi();
			}
			else if (storeType == 0 || storeType == 1)
			{
				store = new MN();
			}
			else if (storeType >= 6)
			{
				store = new qC();
			}
			else if (storeType == 3 || storeType == 2)
			{
				store = new qf();
			}
			else
			{
				throw new Jqo(271, "Store type not supported.");
			}
			// The store is opened with the current type, content and password before it is
			// returned. Callers must close it with br().
			store.y(storeType, storeContent, storePassword);
			aI("Successfully opened certificate store.");
			return store;
		}

		/// <summary>
		/// Fills both statuses only when cert.ok() returns a non-zero context. Otherwise the
		/// callers' values stay unchanged. The chain context is freed in finally.
		/// </summary>
		internal void GetChainStatus(ref int errorStatus, ref int infoStatus)
		{
			IntPtr chainContext = IntPtr.Zero;
			IntPtr certContext = cert.ok();
			if (certContext != IntPtr.Zero)
			{
				try
				{
					chainContext = Mg.q(certContext);
					Mg.JL status = Mg.g(chainContext);
					errorStatus = status.h;
					infoStatus = status.Y;
				}
				finally
				{
					if (chainContext != IntPtr.Zero)
					{
						Mg.V(chainContext);
					}
				}
			}
		}

		internal int EvaluateTrust(byte[][] chain)
		{
			return nsoftware.Sys.Internal.Public.CFLib.ClientTrustEvaluate(chain);
		}

		internal bool IsCFAvailable()
		{
			return nsoftware.Sys.Internal.Public.CFLib.IsCFAvailable();
		}

		/// <summary>
		/// Only stores of type Mi or MN can produce a PFX. Any other store from cert.R() throws
		/// error 288.
		/// </summary>
		private byte[] __ExportPfx(string password)
		{
			aw store = cert.R();
			if (store is Mi)
			{
				return store.cZ(password);
			}
			else if (store is MN)
			{
				return store.cZ(password);
			}
			else
				throw new Jqo(288, "Cannot export certificate to PFX.");
		}

		/// <summary>
		/// Expected values 0 and 1 accept any actual type. Within the group {6, 8, 13}, and within
		/// the group {7, 9, 10}, the types count as the same. The other listed types must match
		/// exactly. Expected values not listed, such as 4 or 20, are accepted. For example,
		/// expected 8 with actual 13 passes, but expected 2 with actual 3 throws 271.
		/// </summary>
		private void __CheckImportStoreType(int expected, int actual)
		{
			if (expected == 0 || expected == 1) return;
			// The error is built up front but thrown only when a check fails; its message names
			// both store types.
			Jqo error = new Jqo(271, "Cannot open certificate store: invalid CertStoreType(expected: " + Na.oZ(expected) + ", actual: " + Na.oZ(actual) + ")");
			switch (expected)
			{
				case 6:
				case 8:
				case 13:
					if (actual != 6 && actual != 8 && actual != 13) throw error;
					break;
				case 7:
				case 9:
				case 10:
					if (actual != 7 && actual != 9 && actual != 10) throw error;
					break;
				case 2:
				case 3:
				case 11:
				case 12:
				case 14:
				case 15:
				case 16:
				case 17:
				case 18:
				case 19:
					if (actual != expected) throw error;
					break;
			}
		}

		/// <summary>
		/// Only store types 0 and 1 can receive imports; any other type throws 282. On the native
		/// path, the certificate's L, Y and z tests are checked in that order to choose an Mi call.
		/// On the managed path, both Y and z go through M(). Either store is closed in finally.
		/// </summary>
		private void __ImportToSystemStore(Nv certificate, string password, string subject)
		{
			if (storeType != 1 && storeType != 0)
			{
				string message = "Cannot import certificates into a " + Na.oZ(storeType) + " store.";
				throw new Jqo(282, message);
			}
			aI("Importing the certificate into Windows " + (storeType == 1 ? "machine" : "user") + " store.");
			aI("Import Certificate Action: " + importCertAction.ToString() + " (" + __TranslateAction(importCertAction) + ")");
			if (UsesNativeApi())
			{
				Mi store = new Mi();
				store.y(storeType, storeContent, storePassword);
				try
				{
					if (certificate.L())
						store.G(certificate.g(), subject, password, importCertAction);
					else if (certificate.Y())
						store.w(certificate.t(), subject, importCertAction);
					else if (certificate.z())
						store.O(certificate.M(), importCertAction);
					else
						throw new Jqo(271, "Cannot import certificate of type (" + Na.oZ(certificate.V()) + ") to the Windows certificate store.");
				}
				finally
				{
					store.br();
				}
			}
			else
			{
				MN store = new MN();
				store.y(storeType, storeContent, storePassword);
				try
				{
					if (certificate.L())
						store.a(certificate.t(), password, subject);
					else if (certificate.Y() || certificate.z())
						store.a(certificate.M(), password, subject);
					else
						throw new Jqo(271, "Cannot import certificate of type (" + Na.oZ(certificate.V()) + ") to the Windows certificate store.");
				}
				finally
				{
					store.br();
				}
			}
		}

		#region Local Configuration
		/// <summary>
		/// Resets only the key type, exponent, certificate, store type, store content, passwords
		/// and friendly name. Settings such as logLevel, customExtensions, the formats and the CSR
		/// options keep their values across ResetAsync.
		/// </summary>
		private void __SetDefaults()
		{
			publicExponent = 65537;
			certKeyType = 1;
			SetCertificate(null);
			storeType = 0;
			storeContent = JqY.Ux("MY");
			storePassword = "";
			exportPassword = "";
			// The friendly name defaults to the current tick count, so two resets at different
			// moments give different names.
			SetFriendlyName(DateTime.Now.Ticks.ToString() ?? "");
			if (pkcs11 != null)
				pkcs11.D();
		}
		
		/// <summary>
		/// Dispatches on the setting name; mx() tells a read from a write. Writes return "", and
		/// names that match nothing go to base.U. Branches that are limited to reads with
		/// "&amp;&amp; mx()" let a write fall through to the later branches, so writing
		/// CertIsGenerated, for example, ends up in base.U.
		/// </summary>
		protected internal override async Task<string> U(Jqu propName)
		{
			if(propName.mQ("CertValidityTime"))
			{
				if(propName.mx())
					return GetValidityTime().ToString() ?? "";
				else
				{
					SetValidityTime(propName.mZ());
					return "";
				}
			}			
			else if (propName.mQ("CertValidityOffset"))
			{
				if(propName.mx())
					return this.certValidityOffset.ToString() ?? "";
				else
				{
					this.certValidityOffset = propName.mZ();
					return "";
				}
			}
			else if (propName.mQ("CertKeyLength"))
			{
				if (propName.mx())
					return GetKeyLength().ToString() ?? "";
				else
				{
					SetKeyLength(propName.mZ());
					return "";
				}
			}
			else if (propName.mQ("CSP"))
			{
				if (propName.mx())
					return GetCsp();
				else
				{
					SetCsp(propName.mJ());
					return "";
				}
			}
			else if (propName.mQ("CertKeyType"))
			{
				if (propName.mx())
					return GetKeyType().ToString() ?? "";
				else
				{
					SetKeyType(propName.mZ());
					return "";
				}
			}
			else if (propName.mQ("CertFriendlyName"))
			{
				// This setting can only be read here; a write is accepted and ignored.
				if (propName.mx() && cert != null)
					return cert.YR();
				else
					return "";
			}
			else if (propName.mQ("CertificateOutputFormat"))
			{
				if (propName.mx())
					return certOutputFormat;
				else
				{
					certOutputFormat = propName.mp();
					return "";
				}
			}
			else if (propName.mQ("ExportFormat"))
			{
				if (propName.mx())
					return exportFormat;
				else
				{
					exportFormat = propName.mp();
					// Changing the export format also turns exportPrivateKey back on, so the order
					// of calls matters. SetExportPrivateKey(false) must come after this setting.
					exportPrivateKey = true;
					return "";
				}
			}
			else if (propName.mQ("CertComment"))
			{
				if (propName.mx())
					return certComment;
				else
				{
					certComment = propName.mJ();
					return "";
				}
			}	
			else if (propName.mQ("ImportCertAction"))
			{
				if (propName.mx())
					return importCertAction.ToString() ?? "";
				else
				{
					importCertAction = propName.mZ();
					return "";
				}
			}
			else if (propName.mQ("CertSignatureAlgorithm"))
			{
				if (propName.mx())
					return GetSignatureAlgorithm();
				else
				{
					SetSignatureAlgorithm(propName.mJ());
					return "";
				}
			}
			else if (propName.mQ("CertPublicKeyAlgorithm"))
			{
				if (propName.mx())
					return GetPublicKeyAlgorithm();
				else
				{
					SetPublicKeyAlgorithm(propName.mJ());
					return "";
				}
			}
			else if (propName.mQ("ReplaceKey"))
			{
				if (propName.mx())
					return replaceKey.ToString() ?? "";
				else
				{
					replaceKey = propName.mh();
					return "";
				}
			}
			else if (propName.mQ("KeyFormat"))
			{
				if (propName.mx())
					return Na.dhv.ToString() ?? "";
				else
				{
					Na.dhv = propName.mZ();
					return "";
				}
			}
			else if (propName.mQ("RequestSubjectAltNames"))
			{
				if (propName.mx())
					return requestSubjectAltNames;
				else
				{
					requestSubjectAltNames = propName.mp();
					return "";
				}
			}
			else if (propName.mQ("RequestUsageFlags"))
			{
				if (propName.mx())
					return requestUsageFlags.ToString() ?? "";
				else
				{
					requestUsageFlags = propName.mZ();
					return "";
				}
			}
			else if (propName.mQ("RequestExtendedKeyUsage"))
			{
				if (propName.mx())
					return requestExtKeyUsage;
				else
				{
					requestExtKeyUsage = propName.mp();
					return "";
				}
			}
			else if (propName.mQ("CertUsageFlags"))
			{
				if (propName.mx())
				{
					byte[] usage = cert != null ? cert.S("2.5.29.15") : __GetExtension("2.5.29.15");
					int usageFlags = Na.oo(usage);
					return usageFlags.ToString() ?? "";
				}
				else
				{
					if (cert != null)
					{
						// The certificate's modifiable flag is saved, forced on for the write, and
						// restored in finally even if the write throws.
						bool modifiable = cert.j();
						try
						{
							cert.j(true);
							cert.wL(propName.mZ());
						}
						finally
						{
							cert.j(modifiable);
						}
					}
					else
					{
						byte[] usage = null;
						// A value of 0 leaves usage null, so __SetExtension removes any custom key
						// usage entry instead of storing empty bits.
						if (propName.mZ() != 0)
						{
							NN bits = new NN();
							bits.s = JqY.QO(propName.mZ(), 2);
							usage = bits.L();
							bits = null;
						}
						__SetExtension("2.5.29.15", usage);
						usage = null;
					}
					return "";
				}
			}
			else if (propName.mQ("CertUsage"))
			{
				if (propName.mx())
				{
					byte[] usage = cert != null ? cert.S("2.5.29.15") : __GetExtension("2.5.29.15");
					return Na.oc(Na.oo(usage));
				}
				else
				{
					if (cert != null)
					{
						bool modifiable = cert.j();
						try
						{
							cert.j(true);
							cert.ww(propName.mJ());
						}
						finally
						{
							cert.j(modifiable);
						}
					}
					else
					{
						byte[] usage = null;
						// Na.oU turns the text into flags, and a result of 0 removes the custom
						// entry in the same way as CertUsageFlags.
						if (Na.oU(propName.mJ()) != 0)
						{
							NN bits = new NN();
							bits.s = JqY.QO(Na.oU(propName.mJ()), 2);
							usage = bits.L();
							bits = null;
						}
						__SetExtension("2.5.29.15", usage);
						usage = null;
					}
					return "";
				}
			}
			else if (propName.mQ("SubjectAltNames") || propName.mQ("CertSubjectAltNames"))
			{
				if (propName.mx())
				{
					byte[] altNames = cert != null ? cert.S("2.5.29.17") : __GetExtension("2.5.29.17");
					return altNames == null ? "" : Na.YQ(altNames);
				}
				else
				{
					if (cert != null)
					{
						bool modifiable = cert.j();
						try
						{
							cert.j(true);
							cert.q(propName.mJ());
						}
						finally
						{
							cert.j(modifiable);
						}
					}
					else
					{
						// An empty value, as judged by JqY.bL, gives null, which removes the
						// custom entry.
						byte[] altNames = JqY.bL(propName.mJ()) ? null : Na.Yw(propName.mJ()).L();
						__SetExtension("2.5.29.17", altNames);
						altNames = null;
					}
					return "";
				}
			}
			else if (propName.mQ("CertExtendedKeyUsage"))
			{
				if (propName.mx())
				{
					byte[] extKeyUsage = cert != null ? cert.S("2.5.29.37") : __GetExtension("2.5.29.37");
					return Na.oh(extKeyUsage);
				}
				else
				{
					if (cert != null)
					{
						bool modifiable = cert.j();
						try
						{
							cert.j(true);
							cert.F(propName.mJ());
						}
						finally
						{
							cert.j(modifiable);
						}
					}
					else
					{
						byte[] extKeyUsage = JqY.bL(propName.mJ()) ? null : Na.oY(propName.mJ());
						__SetExtension("2.5.29.37", extKeyUsage);
						extKeyUsage = null;
					}
					return "";
				}
			}
			else if (propName.mQ("BasicConstraints"))
			{
				if (propName.mx())
				{
					byte[] constraints = cert != null ? cert.S("2.5.29.19") : __GetExtension("2.5.29.19");
					if (constraints != null)
						return JqY.Uh(constraints) ?? "";
					return "";
				}
				else
				{
					if (cert != null)
					{
						bool modifiable = cert.j();
						try
						{
							cert.j(true);
							cert.p("2.5.29.19", JqY.UM(propName.mp()));
						}
						finally
						{
							cert.j(modifiable);
						}
					}
					else
					{
						byte[] constraints = JqY.UM(propName.mp());
						__SetExtension("2.5.29.19", constraints);
						constraints = null;
					}
					return "";
				}
			}
			else if (propName.mQ("CertIsGenerated") && propName.mx())
			{
				// Reports False when no certificate is set.
				return (cert != null && cert.oA()).ToString() ?? "";
			}
			else if (propName.mQ("ExportedCert"))
			{
				// Returns the last exported or saved data for both a read and a write. When JqY.Ue
				// holds, the data goes through JqY.QT(8, …) first.
				return JqY.Uj(JqY.Ue(exportedCert) ? (JqY.QT(8, exportedCert)) : exportedCert);
			}
			else if (propName.mQ("SavedCert") && propName.mx())
			{
				return JqY.Uj(JqY.Ue(exportedCert) ? (JqY.QT(8, exportedCert)) : exportedCert);
			}
			else if (propName.mQ("JWKAlgorithm"))
			{
				if (propName.mx())
				{
					// The JWK settings live in the certificate's attribute table under prefixed
					// keys. A read without a certificate gives "", and a write without one throws
					// 202.
					if (cert == null)
						return "";
					else
						return (string)Jq.O(cert.L(), "JWK_2_alg");
				}
				else
				{
					if (cert == null)
						throw new Jqo(202, "Cert must be set before attempting to set this configuration setting.");
					Jq.l(cert.L(), "JWK_2_alg", propName.mp() );
				}
			}
			else if (propName.mQ("JWKKeyId"))
			{
				if (propName.mx())
				{
					if (cert == null)
						return "";
					else
						return (string)Jq.O(cert.L(), "JWK_2_kid");
				}
				else
				{
					if (cert == null)
						throw new Jqo(202, "Cert must be set before attempting to set this configuration setting.");
					Jq.l(cert.L(), "JWK_2_kid", propName.mp() );
				}
			}
			else if (propName.mQ("JWKKeyOps"))
			{
				if (propName.mx())
				{
					if (cert == null)
						return "";
					else
						return (string)Jq.O(cert.L(), "JWK_1_key_ops");
				}
				else
				{
					if (cert == null)
						throw new Jqo(202, "Cert must be set before attempting to set this configuration setting.");
					Jq.l(cert.L(), "JWK_1_key_ops", propName.mp() );
				}
			}
			else if (propName.mQ("JWKUse"))
			{
				if (propName.mx())
				{
					if (cert == null)
						return "";
					else
						return (string)Jq.O(cert.L(), "JWK_2_use");
				}
				else
				{
					if (cert == null)
						throw new Jqo(202, "Cert must be set before attempting to set this configuration setting.");
					Jq.l(cert.L(), "JWK_2_use", propName.mp() );
				}
			}
			else if (propName.mQ("JWKExportX5C"))
			{
				if (propName.mx())
					return jwkExportX5C.ToString() ?? "";
				else
				{
					jwkExportX5C = propName.mh();
				}
			}
			else if (propName.mQ("CACertFilePaths"))
			{
				if (propName.mx())
					return caCertFilePaths;
				else
				{
					caCertFilePaths = propName.mp();
				}
			}
			else if (propName.mQ("ImportCertFormat") && propName.mx())
			{
				return "";
			}
			else if (propName.mQ("CSRKey"))
			{
				if (propName.mx())
				{
					KC csrKey = keyStore.j("CSRKey");
					return csrKey == null ? "" : Na.oR(csrKey);
				}
				else
				{
					// The key is parsed first, and any parse error becomes 202. A key without a
					// private part is rejected. Only after both checks is the old CSRKey entry
					// removed and the new key added under the same name.
					KC csrKey = new KC();
					try
					{
						Na.gW(csrKey, propName.mp() );
					}
					catch (Exception ex)
					{
						throw new Jqo(202, "Invalid key: " + Jqo.B(ex));
					}
					if(!csrKey.E()) throw new Jqo(202, "Invalid key. Private key is required.");

					keyStore.L("CSRKey");
					csrKey.S("CSRKey");
					keyStore.R(csrKey);
					csrKey = null;
				}
			}
			else if (propName.mQ("CreatedKey") && propName.mx())
			{
				// Returns "" until the key store reports a created key. Otherwise it returns two
				// renderings of that key joined by CRLF.
				if(!keyStore.ng())
					return "";
				return Na.ge( keyStore.nx(), "" ) + "\r\n" + Na.oL( keyStore.nx() );					
			}
			else if(propName.mQ("LogLevel"))
			{
				if(propName.mx())
					return logLevel.ToString() ?? "";
				else 
					logLevel = propName.mZ();
			}
			else if (propName.mQ("EncodeExportedCert"))
			{
				if (propName.mx())
					return encodeExportedCert.ToString() ?? "";
				else
				{
					encodeExportedCert = propName.mh();
				}
			}
			else if (propName.mQ("ImportCertStoreType"))
			{
				if (propName.mx())
					return importCertStoreType.ToString() ?? "";
				else
				{
					importCertStoreType = propName.mZ();
				}
			}
			else if (propName.mQ("CertCustomExtensionCount"))
			{
				if (propName.mx())
					return customExtensions.k().ToString() ?? "";
				else
				{
					// Setting the count discards all existing custom extensions and adds that many
					// blank entries, to be filled by index. For example, a count of 2 gives
					// entries 0 and 1 with no OID or value.
					customExtensions.Clear();
					for (int i = 0; i < propName.mZ(); i++)
						customExtensions.Add(new Nq());
				}
			}
			else if (propName.mQ("CertCustomExtensionCritical"))
			{
				// Only the upper bound of the index is checked before the entry is fetched.
				if (propName.mG() >= customExtensions.k())
					throw new Jqo(202, "Index out of Extensions boundary");
				Nq nvp = (Nq)customExtensions.E(propName.mG());
				if (propName.mx())
					return nvp.w().ToString() ?? "";
				else
				{
					nvp.S(propName.mh());
				}
			}
			else if (propName.mQ("CertCustomExtensionOID"))
			{
				if (propName.mG() >= customExtensions.k())
					throw new Jqo(202, "Index out of Extensions boundary");
				Nq nvp = (Nq)customExtensions.E(propName.mG());
				if (propName.mx())
					return nvp.E();
				else
				{
					nvp.g(propName.mp());
				}
			}
			else if (propName.mQ("CertCustomExtensionValue"))
			{
				if (propName.mG() >= customExtensions.k())
					throw new Jqo(202, "Index out of Extensions boundary");
				Nq nvp = (Nq)customExtensions.E(propName.mG());
				if (propName.mx())
					return JqY.Uh(nvp.X());
				else
				{
					nvp.n(JqY.UM(propName.mp()));
				}
			}
			else if (propName.mQ("X509Algorithm") && propName.mx())
			{
				if (cert != null)
					return cert.oI();
			}
			else if (propName.mQ("X509SignatureAlgorithm") && propName.mx())
			{
				if (cert != null)
					return cert.ob();
			}
			else if (propName.mQ("SearchMachineStore"))
			{
				if (propName.mx())
					return searchMachineStore.ToString() ?? "";
				else
				{
					searchMachineStore = propName.mh();
				}
			}
			else if (H() && propName.mQ("PKCS11DllPath"))
			{
				// The PKCS#11 helper is created on the first read or write of this setting.
				if(pkcs11 == null)
					pkcs11 = new Mh(null, biz);
				if (propName.mx())
					return pkcs11.t();
				else
				{
					pkcs11.o( propName.mp() );
				}
			}
			else if (H() && propName.mQ("PKCS11CheckSlotEvent"))
			{
				if (pkcs11 == null)
					return "";
				return pkcs11.w().ToString() ?? "";
			}
			else if (H() && propName.mQ("PKCS11ListSlots"))
			{
				if (pkcs11 == null)
					return "";
				// S() is called before F(), so the slot list reflects that call.
				pkcs11.S();
				
				string allSlots = "";
				List<MC> slotList = pkcs11.F();
				for (int i = 0; i < slotList.Count; i++)
				{
					MC slot = slotList[i];
					// Each slot becomes one CRLF-terminated line of seven semicolon-separated
					// fields.
					allSlots += slot.I.ToString() + ";" + slot.v + ";" + slot.J + ";" + slot.P.ToString() + ";" +
						slot.y + ";" + slot.f + ";" + slot.g + "\r\n";
				}
				return allSlots;
			}
			else if (H() && propName.mQ("PKCS11ParseStore"))
			{
				string storeValue = propName.mp();
				// The value is split on ';'. The first field goes through JqY.UM and the second is
				// used as the password for a type-20 No, whose attributes supply the DLL path and
				// slot ID returned as "path;id".
				string[] fields = JqY.Qp(storeValue, ";" );		
				No store = new No( 20, JqY.UM(fields[0]), fields[1], "*");
				string dllPath = (string)Jq.O( store.L(), "PKCS11_DLL_PATH" );
				int slotID = (int)Jq.O( store.L(), "PKCS11_SLOT_ID" );
				return dllPath + ";" + slotID.ToString();	
			}
			else if (propName.mQ("HasOCSP") && propName.mx())
			{
				// Reports True when no certificate is set. Otherwise it reports whether the
				// authority information access extension (OID 1.3.6.1.5.5.7.1.1) is present and
				// non-empty.
				bool hasOCSP = cert == null;
				if (cert != null)
				{
					byte[] authorityInfo = cert.S("1.3.6.1.5.5.7.1.1");
					hasOCSP = authorityInfo != null && authorityInfo.Length != 0;
				}
				return hasOCSP.ToString() ?? "";
			}
			else if (propName.mQ("HasCRL") && propName.mx())
			{
				bool hasCRL = cert == null;
				if (cert != null)
				{
					byte[] distributionPoints = cert.S("2.5.29.31");
					hasCRL = distributionPoints != null && distributionPoints.Length != 0;
				}
				return hasCRL.ToString() ?? "";
			}
			else if (propName.mQ("CheckOCSP"))
			{
				Joi chain = new Joi();
				try
				{
					// Errors while collecting the chain are swallowed, so the check still runs
					// with whatever chain was gathered, or an empty one.
					No[] chainCerts = cert.n();
					for (int i = 0; chainCerts != null && i < chainCerts.Length; i++)
						chain.Add(chainCerts[i]);
				}
				catch (Exception)
				{
				}
				Na.b(cert, cert, chain, "", true, validateTimePoint);
			}
			else if (propName.mQ("CheckCRL"))
			{
				Joi chain = new Joi();
				try
				{
					No[] chainCerts = cert.n();
					for (int i = 0; chainCerts != null && i < chainCerts.Length; i++)
						chain.Add(chainCerts[i]);
				}
				catch (Exception)
				{
				}
				Na.M(cert, 0, cert, chain, "", true, validateTimePoint);
			}
			else if (propName.mQ("CertValidateTimePoint"))
			{
				if (propName.mx())
					return validateTimePoint;
				else
				{
					validateTimePoint = propName.mp();
				}
			}
			else
			{
				// Names not handled here are passed to the base class.
				return await base.U(propName);
			}
			// Branches that handle a write or read without returning end here with an empty
			// string.
			return "";
		}
		
		#endregion
		#endregion
		
		#region FrameworkMethods
		
		internal async Task SetCertificateAsync(string propValue)
		{
			SetCertificate(new No(propValue));
		}

		/// <summary>
		/// Serializes the current certificate in the output format and keeps the result in
		/// exportedCert. P7B uses the certificate's own encoding, and every other format goes
		/// through Na.t. An empty file name stops after the data is kept. Error 292 from
		/// serialization is reported as 202, naming the configured format.
		/// </summary>
		internal async Task SaveCertificateAsync(string fileName)
		{
			if (cert == null)
				throw new Jqo(272, "A certificate must be specified prior to this operation.");
			string format = GetOutputFormat();
			Hashtable options = new Hashtable();
			// JWK output needs the certificate's attribute table, and a non-empty comment is
			// passed as an option for any format.
			if (JqY.KQ("JWK", format)) Jq.l(options, "CertAttrs", cert.L());
			if (certComment.Length > 0) Jq.l(options, "Comment", certComment);
			try
			{
				if (JqY.KQ("P7B", format))
					exportedCert = cert.YY();
				else
					exportedCert = Na.t(cert.g(), format, false, "", options);
			}
			catch (Jqo ex)
			{
				if (ex.n() == 292)
					throw new Jqo(202, string.Format("CertificateOutputFormat \"{0}\" not supported.", certOutputFormat));
				throw;
			}
			if (JqY.bL(fileName))
				return;
			Jad file = null;
			try
			{
				try
				{
					file = new Jad(fileName);
					await file.Al(exportedCert, 0, exportedCert.Length);
				}
				catch (Jqo)
				{
					// A null file means the constructor failed, so the error is 303. Otherwise the
					// write failed and the error is 305.
					if (file == null)
						throw new Jqo(303, "Cannot open certificate file.");
					throw new Jqo(305, "Cannot read from certificate file.");
				}
			}
			finally
			{
				if (file != null)
					file.QN();
			}
		}

		/// <summary>
		/// b is saved and forced true for Ed25519, Ed448 and any algorithm starting with ECDSA_,
		/// compared in upper case. For example, "ecdsa_p256" becomes "ECDSA_P256" and turns b on.
		/// The finally block restores it on every path.
		/// </summary>
		internal async Task CreateCertificateAsync(string subject, int serialNumber)
		{
			bool useInternal = b;
			string keyAlgorithm = publicKeyAlgorithm.ToUpper();
			if (keyAlgorithm.Equals("ED25519") || keyAlgorithm.Equals("ED448") || keyAlgorithm.StartsWith("ECDSA_", StringComparison.Ordinal))
				b = true;
			try
			{
				aI("Creating certificate:\n\tSubject: " + subject + "\n\tSerial Number: " + serialNumber.ToString() + "\n\tValidity Offset: " + certValidityOffset.ToString() + "\n\tValidity Time: " + certValidityTime.ToString() + "\n\tIssuer: null\n\tCSP: " + cspName + "\n\tKey Length: " + certKeyLen.ToString() + "\n\tSignature Algorithm: " + signatureAlgorithm + "\n\tPublic Key Algorithm: " + publicKeyAlgorithm);
				// Only store types 0, 1, 2, 3, 6 and 7 are supported; any other type throws 702.
				if (storeType == 0 || storeType == 1 || storeType == 2 || storeType == 3 || storeType == 6 || storeType == 7)
				{
					aI("Creating PFX certificate and setting it to the Certificate property.");
					// The certificate is self-issued, since the issuer argument is null. The
					// current certificate, when set, only supplies cert.F(). The custom extensions
					// take priority over the certificate's extensions whenever the custom list is
					// non-empty.
					byte[] pfx = Na.b(subject, serialNumber, storePassword, certValidityOffset, certValidityTime, null, cert == null ? null : cert.F(), customExtensions.k() > 0 ? customExtensions : GetCertExtensions(), certKeyLen, signatureAlgorithm, publicKeyAlgorithm);
					if (storeType == 1 || storeType == 0)
					{
						aI("Adding newly created certificate into Windows " + (storeType == 1 ? "machine" : "user") + " store.");
						Nv created = new Nv();
						created.t(pfx, storePassword);
						__ImportToSystemStore(created, storePassword, subject);
					}
					else if (storeType == 2)
					{
						// Type 2 writes the PFX to the path held in storeContent, while type 3
						// replaces storeContent with JqY.w(pfx).
						Jad file = new Jad(JqY.Uv(storeContent));
						file.Wr(pfx);
						file.QN();
					}
					else if (storeType == 3)
					{
						storeContent = JqY.w(pfx);
					}
					else
					{
						No created = new No(3, pfx, "", "*");
						Nv parsed = created.g();
						byte[] certPem = Na.t(parsed, "X509", false, "", new Hashtable());
						// The private key is written as PKCS1 when the key's P() or j() holds,
						// otherwise as PKCS8. The certificate and key texts are joined into one
						// string.
						byte[] keyPem = Na.t(parsed, (parsed.nx().P() || parsed.nx().j()) ? "PKCS1" : "PKCS8", true, "", new Hashtable());
						string pem = JqY.Uj(certPem) + JqY.Uj(keyPem);
						// Type 6 writes the combined text to the file named in storeContent, while
						// type 7 keeps it in memory as the new storeContent.
						if (storeType == 6)
						{
							Jad file = new Jad(JqY.Uv(storeContent));
							file.Wr(JqY.UF(pem));
							file.QN();
						}
						else
						{
							storeContent = JqY.UF(pem);
						}
					}
				}
				else
				{
					throw new Jqo(702, "Functionality not available");
				}
				aI("Successfully created certificate, setting it to the Certificate property.");
				S(storeContent, "Created certificate content");
				// The new certificate records which API path was used. For example, an ECDSA key
				// gives "UseInternalSecurityAPI=True", because b was forced on above.
				string config = "UseInternalSecurityAPI=" + b.ToString();
				SetCertificate(new No(storeType, storeContent, storePassword, subject, config));
			}
			finally
			{
				b = useInternal;
			}
		}

		/// <summary>
		/// Needs a current certificate, which acts as the issuer: its subject is logged and it is
		/// passed to Na.b along with its F() value. Only system stores 0 and 1 are supported. The
		/// issued certificate then replaces the current one.
		/// </summary>
		internal async Task IssueCertificateAsync(string subject, int serialNumber)
		{
			aI("Issuing a certificate:\n\tSubject: " + subject + "\n\tSerial Number: " + serialNumber.ToString() + "\n\tValidity Offset: " + certValidityOffset.ToString() + "\n\tValidity Time: " + certValidityTime.ToString() + "\n\tIssuer Subject: " + cert.YE() + "\n\tCSP: " + cspName + "\n\tKey Length: " + certKeyLen.ToString() + "\n\tSignature Algorithm: " + signatureAlgorithm);
			if (storeType == 0 || storeType == 1)
			{
				aI("Issuing certificate and setting it to the Certificate property.");
				byte[] pfx = Na.b(subject, serialNumber, storePassword, certValidityOffset, certValidityTime, cert, cert.F(), customExtensions.k() > 0 ? customExtensions : GetCertExtensions(), certKeyLen, signatureAlgorithm, publicKeyAlgorithm);
				aI("Adding newly issued certificate into Windows " + (storeType == 1 ? "machine" : "user") + " store.");
				Nv issued = new Nv();
				issued.t(pfx, storePassword);
				__ImportToSystemStore(issued, storePassword, subject);
			}
			else
			{
				throw new Jqo(702, "Functionality not available");
			}
			aI("Issued the certificate successfully, setting it to the Certificate property.");
			SetCertificate(new No(storeType, storeContent, storePassword, subject));
		}

		/// <summary>
		/// Calls t() on the current certificate and then clears it. A missing certificate throws
		/// 272.
		/// </summary>
		internal async Task DeleteCertificateAsync()
		{
			if (cert == null)
				throw new Jqo(272, "A certificate must be specified prior to this operation.");
			cert.t();
			SetCertificate(null);
		}

		/// <summary>
		/// The password is masked in the log. The parse summary from nb() is logged in finally, so
		/// it appears even when parsing or the subject lookup fails.
		/// </summary>
		internal async Task ImportCertificateAsync(string data, string password, string subject)
		{
			aI("Parsing the input certificate. (data: " + data + ", password: " + (string.IsNullOrEmpty(password) ? "" : "********") + ", subject: " + subject + ")");
			S(JqY.Up(data), "Input certificate");
			Nv imported = new Nv();
			try
			{
				imported.t(JqY.Up(data), password);
				imported.o(subject);
			}
			finally
			{
				aI(imported.nb());
			}
			// The store type check runs only when ImportCertStoreType was set to something other
			// than 99.
			if (importCertStoreType != 99)
				__CheckImportStoreType(importCertStoreType, imported.V());
			__ImportToSystemStore(imported, password, subject);
		}

		/// <summary>
		/// Takes the PFX path only when the certificate has its L() property, the private key is
		/// included, and the format is PFX or PKCS12. Every other case serializes through Na.t with
		/// options.
		/// </summary>
		internal async Task ExportCertificateAsync(string fileName, string password)
		{
			if (cert == null)
				throw new Jqo(272, "A certificate must be specified prior to this operation.");
			string format = exportFormat;
			bool includeKey = exportPrivateKey;
			Nv current = cert.g();
			aI("Exporting certificate: \n\tExport Format: " + format + "\n\tExport Private Key: " + includeKey.ToString() + "\n\tPFXFile: " + fileName + "\n\tPassword: " + (string.IsNullOrEmpty(password) ? "" : "********") + "\n\tCurrent Certificate Type: " + Na.oZ(current.V()));
			if (current.L() & includeKey && (JqY.KQ("PFX", format) || JqY.KQ("PKCS12", format)))
			{
				exportedCert = __ExportPfx(password);
			}
			else
			{
				Hashtable options = new Hashtable();
				if (JqY.KQ("JWK", format))
				{
					// Builds x5c as a JSON-style array of quoted encoded certificates in chain
					// order, such as ["A", "B"], and stores it on the certificate under JWK_6_x5c.
					if (jwkExportX5C)
					{
						No[] chain = cert.n();
						if (chain != null && chain.Length != 0)
						{
							string x5c = "[";
							for (int i = 0; i < chain.Length; i++)
							{
								if (i > 0) x5c += ", ";
								string encoded = JqY.Uj(JqY.Qy(chain[i].YU(), false));
								x5c = x5c + "\"" + encoded + "\"";
							}
							x5c += "]";
							Jq.l(cert.L(), "JWK_6_x5c", x5c);
						}
					}
					string attributes = "";
					IEnumerator keys = Jq.J(cert.L());
					while (keys.MoveNext())
					{
						// Key names have a fixed six-character prefix. For example, "JWK_2_alg" is
						// logged as "alg", and "JWK_1_key_ops" as "key_ops".
						string name = ((string)keys.Current).Substring(6);
						attributes = attributes + "\n\t" + name + ": " + Jq.O(cert.L(), keys.Current)?.ToString();
					}
					if (attributes.Length > 0) aI(attributes);
					Jq.l(options, "CertAttrs", cert.L());
				}
				if (certComment.Length > 0)
				{
					aI("\n\tComment: " + certComment);
					Jq.l(options, "Comment", certComment);
				}
				if (JqY.KQ("PFX", format) || JqY.KQ("PKCS12", format))
				{
					// A PFX that reaches this path, for example without the private key, gets the
					// certificate subject as the FakeCertSubject option.
					Jq.l(options, "FakeCertSubject", cert.YE());
				}
				exportedCert = Na.t(current, format, includeKey, password, options);
			}
			aI("Successfully exported certificate.");
			S(exportedCert, "Exported certificate content");
			// Only P7B, PFX and PKCS12 output is re-encoded. P7B is wrapped with the PKCS7 label,
			// and PFX or PKCS12 goes through JqY.F. Other formats are left as they are.
			if (encodeExportedCert)
			{
				if (JqY.KQ(format, "P7B") || JqY.KQ(format, "PKCS12") || JqY.KQ(format, "PFX"))
					aI("Encoding the exported certificate data in Base64 format.");
				if (JqY.KQ(format, "P7B"))
					exportedCert = JqY.QU(exportedCert, "PKCS7");
				else if (JqY.KQ(format, "PFX") || JqY.KQ(format, "PKCS12"))
					exportedCert = JqY.F(exportedCert);
			}
			try
			{
				if (!JqY.bL(fileName))
				{
					aI("Writing exported certificate data to file: " + fileName + ".");
					// FileMode.Create overwrites an existing file. Any failure here, including
					// during the write, is reported as 288.
					using (FileStream stream = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.None))
					{
						await stream.WriteAsync(exportedCert, 0, exportedCert.Length);
					}
				}
			}
			catch (Exception ex)
			{
				throw new Jqo(288, "Cannot export certificate: " + Jqo.B(ex));
			}
		}

		internal async Task CreateKeyAsync(string keyName)
		{
			// An existing key name is refused unless ReplaceKey is set. This check runs only when
			// H() holds, and it sits outside the try, so its 221 error is not re-wrapped.
			if (H() && Mg.j(keyName) && !replaceKey)
				throw new Jqo(221, "Could not generate key: A key with that name already exists.");
			keyStore.nt();
			try
			{
				string algorithm = JqY.bL(publicKeyAlgorithm) ? "RSA" : publicKeyAlgorithm;
				// A CSP name containing "DSS" forces DSA. Otherwise the public key algorithm is
				// used, defaulting to RSA when empty.
				KC key = Na.ph(cspName.Contains("DSS") ? "DSA" : algorithm, certKeyLen);
				if (H() && !key.t())
				{
					string keyPem = Na.ge(key, "");
					// Flags combine 128 for replace and 32 for the machine store. For example,
					// replaceKey with storeType 1 gives 160, and neither gives 0.
					uint keyFlags = (uint)((replaceKey ? 128 : 0) | (storeType == 1 ? 32 : 0));
					Mg.n(keyName, Na.pX(keyPem, "PRIVATE KEY"), keyFlags, certKeyType);
				}
				key.S(keyName);
				keyStore.R(key);
			}
			catch (Exception ex)
			{
				throw new Jqo(202, "Key creation failed: " + Jqo.B(ex));
			}
		}
		
		internal async Task DeleteKeyAsync(string keyName)
		{
			if (!H())
				throw new Jqo(702, "Functionality not available on " + Jqf.H() + ".");
			string provider = cspName;
			// ML.D takes the provider name by reference and returns the provider type used for
			// both branches below.
			uint providerType = ML.D(ref provider);
			if (UsesNativeApi())
			{
				IntPtr hProv = IntPtr.Zero;
				try
				{
					// If the native delete fails, Mg.M is tried next. Only an exception from that
					// fallback leads to the 221 error, while a normal return ends the method.
					if (!Mg.bwk(ref hProv, keyName, provider, providerType, 16u)) // CRYPT_DELETEKEYSET
					{
						try
						{
							Mg.M(keyName, (uint)(storeType == 1 ? 32 : 0));
							return;
						}
						catch (Exception)
						{
						}
						throw new Jqo(221, "Could not delete keyset.");
					}
				}
				finally
				{
					if (hProv != IntPtr.Zero)
						Mg.I(hProv, 0u);
				}
			}
			else
			{
				// Turning off PersistKeyInCsp before Clear() makes .NET remove the named key
				// container instead of keeping it.
				RSACryptoServiceProvider key = new RSACryptoServiceProvider(new CspParameters((int)providerType, provider, keyName));
				key.PersistKeyInCsp = false;
				key.Clear();
			}
		}
		
		/// <summary>
		/// Gathers the certificate's extensions, then the requested SAN, key usage and extended key
		/// usage, into one sequence. That sequence is added as a single extension request attribute
		/// only when at least one item exists. Any error is re-thrown as 285.
		/// </summary>
		internal async Task<string> GenerateCsrAsync(string subject, string keyName)
		{
			try
			{
				Joi csrAttributes = new Joi();			
				Nh blobAttributes = null;
				for (int i = 0; i < certExtensions.k(); i++)
				{				
					Nq nvp = (Nq)certExtensions[i];
					
					Nh extension = new Nh();
					extension.iM();
					extension.vl( nvp.E() );
					extension.P( nvp.X() );
					
					if (blobAttributes == null)
					{
						blobAttributes = new Nh();
						blobAttributes.iM();
					}
					blobAttributes.vS( extension );
				}
				if (!JqY.bL(requestSubjectAltNames))
				{
					zd sanNames = Na.Yw( requestSubjectAltNames );
					Nh sanAttribute = new Nh();
					sanAttribute.iM();
					sanAttribute.vl( "2.5.29.17" );
					sanAttribute.P( sanNames.L() );
					if (blobAttributes == null)
					{
						blobAttributes = new Nh();
						blobAttributes.iM();
					}
					blobAttributes.vS( sanAttribute );
					sanNames = null;
					sanAttribute = null;
				}
				// Key usage is added only for positive flag values, so 0 and negative values add
				// nothing.
				if (requestUsageFlags > 0)
				{
					NN key = new NN();
					key.s = JqY.QO( requestUsageFlags, 2 ); 
					Nh keyUsage = new Nh();
					keyUsage.iM();
					keyUsage.vl( "2.5.29.15" );
					keyUsage.P( key.L() );
					if (blobAttributes == null)
					{
						blobAttributes = new Nh();
						blobAttributes.iM();
					}
					blobAttributes.vS( keyUsage );	
					key = null;
					keyUsage = null;
				}
				if (!JqY.bL( requestExtKeyUsage ))
				{
					Nh extKeyUsage = new Nh();
					extKeyUsage.iM();
					extKeyUsage.vl( "2.5.29.37" );
					extKeyUsage.P( Na.oY( requestExtKeyUsage ) );
					if (blobAttributes == null)
					{
						blobAttributes = new Nh();
						blobAttributes.iM();
					}
					blobAttributes.vS( extKeyUsage );	
					extKeyUsage = null;
				}
				if (blobAttributes != null)
				{				
					vJ attribute = new vJ();				
					Ne attribBlob = new Ne();
					attribBlob.F( blobAttributes.ie() );				
					attribute.d.t = "1.2.840.113549.1.9.14"; // extension request
					attribute.e.j( attribBlob );
					csrAttributes.Add( attribute );
					attribute = null;
					attribBlob = null;
				}
				
				// The CSR is signed with the CSRKey setting, an existing key container, or a new key.
				KC signingKey = keyStore.j("CSRKey");
				if( signingKey != null )
					aI("Using private key specified by the CSRKey setting.");
				
				if (signingKey == null)
				{				
					if(H() && Mg.j(keyName))
					{
						signingKey = new KC();
						byte[] bPublicKey = Mg.F(keyName);
						Na.D( signingKey, bPublicKey, false, false, "");
						bPublicKey = null;
					}
					else
					{
						// Without a CSRKey or an existing container, a new key is made under the
						// same DSA and RSA rules as CreateKeyAsync.
						string algorithm = JqY.bL(publicKeyAlgorithm) ? "RSA" : publicKeyAlgorithm;
						signingKey = Na.ph(cspName.Contains("DSS") ? "DSA" : algorithm, certKeyLen);
					}
				}

				JPe certRequest = Na.H( signingKey, subject, signatureAlgorithm, csrAttributes );
				return JqY.Uj( JqY.QU( certRequest.L(), "CERTIFICATE REQUEST") );
			}
			catch (Exception ex)
			{
				throw new Jqo(ex, 285, ex.Message);
			}
		}
		
		/// <summary>
		/// Tries the current certificate's store first. A non-empty result is returned, while an
		/// empty result or an exception is logged and falls back to Na.v with the same validity and
		/// algorithm settings. A failure of the fallback is re-thrown as 202.
		/// </summary>
		internal async Task<string> SignCsrAsync( byte[] inputCSR, int serialNumber)
		{
			string signedCert = "";
			aw store = cert.R();
			try
			{
				signedCert = store.Q(inputCSR, serialNumber, certValidityOffset, certValidityTime, signatureAlgorithm);
				if (!JqY.bL(signedCert))
					return signedCert;
			}
			catch (Exception ex)
			{
				aI( "CSR signing via Windows API failed: " + Jqo.B(ex) );
			}

			try			
			{
				signedCert = Na.v( inputCSR, serialNumber, certValidityOffset, certValidityTime, cert, signatureAlgorithm );
			}
			catch( Exception ex)
			{
				throw new Jqo(202, "CSR signing failed: " + Jqo.B(ex) );
			}
			return signedCert;
		}

		internal async Task<string> ReadCertificateAsync(string data)
		{
			string[] subject = new string[1];
			// Assigns cert directly instead of calling SetCertificate, so certExtensions is not
			// refreshed from the new certificate.
			cert = Na.gL(data, subject);
			return subject[0];
		}
		
		internal async Task ImportSignedCsrAsync(byte[] csrData, string keyName)
		{
			if (!H())
				throw new Jqo(702, "Functionality not available on " + Jqf.H() + ".");
			// The target store is opened before the input is decoded; data whose start matches the
			// PKCS7 header through Jqz.g is first unpacked with a type-12 qS.
			aw store = __OpenStore();
			if (Jqz.g(csrData, JqY.UF("-----BEGIN PKCS7-----")))
			{
				aI("Decoding signed CSR from PKCS#7 format.");
				qS pkcs7 = new qS();
				pkcs7.y(12, csrData, "");
				csrData = pkcs7.C();
			}
			try
			{
				aI("Importing signed CSR into current certificate store.");
				store.I(csrData, keyName, cspName, certKeyType);
			}
			finally
			{
				// The store is closed even when the import throws.
				store.br();
			}
			aI("Successfully imported signed CSR into current certificate store.");
		}

		internal async Task<string> ListKeysAsync()
		{
			if (UsesNativeApi())
			{
				// The first enumeration call uses flag 1 and later calls use 0. The buffer length
				// is reset to one below capacity before each call, because the previous call
				// changed it.
				uint dwProvFlags = 4026531840u;
				uint dwEnumFlags = 1u;
				byte[] array = new byte[1000];
				int arrayLength = array.Length - 1;
				cert_strbuilder = new StringWriter();
				ML provider = new ML();
				provider.n(cspName, null, dwProvFlags);
				string containerName = "";
				while (Mg.bwm(provider.E(), 2u, array, ref arrayLength, dwEnumFlags))
				{
					V();
					dwEnumFlags = 0u;
					containerName = __ReadNullTerminated(array);
					arrayLength = array.Length - 1;
					ML container = new ML();
					try
					{
						container.n(cspName, containerName, 0u);
						// Each container is checked for key specs 1 and 2. A container that fails
						// to open is still reported, with key type 0, no algorithm and length 0.
						ListKeySpec(container, 1, containerName);
						ListKeySpec(container, 2, containerName);
					}
					catch
					{
						FireKeyList(containerName, 0, "", 0);
					}
				}
				// After the container walk, EnumerateKeys appends its own results to the same
				// text.
				EnumerateKeys();
				return cert_strbuilder.ToString();
			}
			throw new Jqo(702, "Functionality not available on " + Jqf.H() + ".");
		}

		internal async Task ResetAsync()
		{
			__SetDefaults();
		}

		internal async Task<string> ListUserStoresAsync()
		{
			if (!H())
				throw new Jqo(702, "Functionality not available on " + Jqf.H() + ".");
			cert_strbuilder = new StringWriter();
			if (UsesNativeApi())
			{
				if (!Mg.O(65536, IntPtr.Zero, IntPtr.Zero, __systemStoreCallback))
				{
					V();
					string message = string.Format("Error enumerating certificate stores: {0}", Mg.B());
					throw new Jqo(279, message);
				}
			}
			else
			{
				// Without the native API, the store names come from the current user's registry
				// hive instead.
				__ListRegistryStores(Registry.CurrentUser);
			}
			return cert_strbuilder.ToString();
		}

		internal async Task<string> ListMachineStoresAsync()
		{
			if (!H())
				throw new Jqo(702, "Functionality not available on " + Jqf.H() + ".");
			cert_strbuilder = new StringWriter();
			if (UsesNativeApi())
			{
				if (!Mg.O(131072, IntPtr.Zero, IntPtr.Zero, __systemStoreCallback))
				{
					V();
					string message = string.Format("Error enumerating certificate stores: {0}", Mg.B());
					throw new Jqo(279, message);
				}
			}
			else
			{
				__ListRegistryStores(Registry.LocalMachine);
			}
			return cert_strbuilder.ToString();
		}

		internal async Task<string> ListCertificatesAsync()
		{
			cert_strbuilder = new StringWriter();
			// Types 20 and 23 are read from a PKCS#11 token named by storeContent and need H().
			// The token is released in finally. All other types go through __OpenStore, and
			// store.ch(this) reports each certificate back through FireCertList.
			if (storeType == 20 || storeType == 23)
			{
				if (H())
				{
					Mh token = new Mh(null, new object());
					try
					{
						token.d(JqY.Uv(storeContent), storePassword);
						Joi certs = token.H();
						for (int i = 0; i < certs.k(); i++)
						{
							No item = (No)certs.E(i);
							FireCertList(item.k(), item.YE(), item.YQ(), item.oc(), item.Yb());
						}
					}
					finally
					{
						token.D();
					}
					return cert_strbuilder.ToString();
				}
				throw new Jqo(702, "PKCS11 is not supported in no-Windows platform.");
			}
			aw store = __OpenStore();
			try
			{
				store.ch(this);
			}
			finally
			{
				store.br();
			}
			return cert_strbuilder.ToString();
		}

		/// <summary>
		/// Fires one chain event per certificate, all with the same final status pair. The native
		/// path takes both codes from GetChainStatus. Otherwise infoStatus stays 0 and errorStatus
		/// starts at 32, to be cleared when a trust anchor is found.
		/// </summary>
		internal async Task<string> GetCertificateChainAsync()
		{
			if (cert == null)
				throw new Jqo(272, "A certificate must be specified prior to this operation.");
			cert_strbuilder = new StringWriter();
			int errorStatus = 0;
			int infoStatus = 0;
			No[] chain = cert.n();
			if (UsesNativeApi())
			{
				GetChainStatus(ref errorStatus, ref infoStatus);
			}
			else
			{
				errorStatus = 32;
				if (!H())
				{
					if (IsCFAvailable())
					{
						byte[][] encoded = new byte[chain.Length][];
						for (int i = 0; i < chain.Length; i++)
						{
							encoded[i] = chain[i].YU();
						}
						int result = EvaluateTrust(encoded);
						// CF results 1 and 4 both count as success and give 0. Any other result is
						// used as the error status as is.
						errorStatus = (result == 1 || result == 4) ? 0 : result;
					}
					else if (Environment.OSVersion.Platform == PlatformID.Unix)
					{
						if (caCertFilePaths != null)
						{
							string[] paths = caCertFilePaths.Split(new char[] { ';' });
							for (int i = 0; i < paths.Length; i++)
							{
								string path = paths[i];
								Jox file = new Jox(path);
								if (!file.j())
									continue;
								qC bundle = null;
								// A cached bundle is reused only if the file's timestamp is
								// unchanged. Otherwise the file is loaded again as a type-6 store
								// and replaces the cache entry.
								lock (storeCache)
								{
									if (storeCache.ContainsKey(path))
									{
										CachedStore cached = (CachedStore)storeCache[path];
										if (cached.Timestamp == file.t())
										{
											bundle = cached.Store;
										}
									}
									if (bundle == null)
									{
										bundle = new qC();
										bundle.y(6, JqY.Up(path), null);
										CachedStore entry = new CachedStore();
										entry.Store = bundle;
										entry.Timestamp = file.t();
										if (storeCache.ContainsKey(path))
											storeCache[path] = entry;
										else
											storeCache.Add(path, entry);
									}
								}
								// Walks from the last chain entry back to the first. An entry
								// matches when the bundle holds it by subject with identical
								// encoding, or holds its issuer and Na.gp accepts the pair. The
								// first match sets the status to 0 and stops both loops.
								for (int j = chain.Length - 1; j >= 0; j--)
								{
									No item = chain[j];
									ot match = null;
									try
									{
										match = bundle.I(item.YE(), bil);
									}
									catch
									{
									}
									if (match != null && !string.IsNullOrEmpty(match.B()) && Jqz.u(item.YU(), match.j()))
									{
										errorStatus = 0;
										break;
									}
									ot issuer = null;
									try
									{
										issuer = bundle.I(item.YQ(), bil);
									}
									catch
									{
									}
									if (issuer != null && !string.IsNullOrEmpty(issuer.B()) && Na.gp(item.YU(), issuer.j()))
									{
										errorStatus = 0;
										break;
									}
								}
								if (errorStatus == 0)
									break;
							}
						}
					}
				}
				else
				{
					No root = chain[chain.Length - 1];
					MN store = new MN();
					// Searches Root only when D() holds, and Root then CA otherwise.
					string[] storeNames = D() ? new string[] { "Root" } : new string[] { "Root", "CA" };
					for (int i = 0; i < chain.Length; i++)
					{
						// Each certificate whose z check against validateTimePoint is non-zero
						// sets bit 1. For example, 32 becomes 33, and a root found later leaves 33
						// & -33 = 1.
						if (chain[i].z(validateTimePoint) != 0)
						{
							errorStatus |= 1;
						}
					}
					// Locations 0 and 1 are both searched. When searchMachineStore is off, new
					// int[1] leaves only location 0.
					int[] locations = new int[] { 0, 1 };
					if (!searchMachineStore)
					{
						locations = new int[1];
					}
					foreach (int location in locations)
					{
						bool found = false;
						for (int i = 0; i < storeNames.Length; i++)
						{
							// The same MN object is reopened for each location and store name and
							// closed in finally each time. Lookup errors are swallowed so the
							// search goes on.
							store.y(location, JqY.Up(storeNames[i]), string.Empty);
							try
							{
								try
								{
									ot match = store.I(root.YE(), bil);
									if (match != null && !string.IsNullOrEmpty(match.B()) && Jqz.u(root.YU(), match.j()))
									{
										errorStatus &= -33;
										found = true;
										break;
									}
									ot issuer = store.I(root.YQ(), bil);
									if (issuer != null && !string.IsNullOrEmpty(issuer.B()) && Na.gp(root.YU(), issuer.j()))
									{
										errorStatus &= -33;
										found = true;
										break;
									}
								}
								catch
								{
								}
							}
							finally
							{
								store.br();
							}
						}
						if (found)
							break;
					}
				}
			}
			foreach (No item in chain)
			{
				FireCertChain(item.Yh(), item.YE(), item.YQ(), item.oc(), errorStatus, infoStatus);
			}
			return cert_strbuilder.ToString();
		}
		
		#endregion
	}
}
