/*
 * Wraps message data in PGP encryption or signatures and reverses both, using either a provider
 * type loaded by reflection (provider mode 0) or an in-process Jix engine (any other mode), and
 * builds or splits the multipart MIME that carries the result. AsyncGisbPgpEngine holds the
 * message as a header string plus a body byte array; each operation reads that pair, replaces it
 * with the output, and leaves it ready for the next step. Parameters set through L are kept
 * locally and also forwarded to the provider in mode 0. The file also holds a Preamble XML element
 * with two layouts, a name/value pair, a case-insensitive multi-valued header table, and a reader
 * that rewrites every line ending as CR LF.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Threading;

namespace alviVia { 
	/// <summary>
	/// Every public operation reads and replaces the shared headers/data pair, so a decrypt or
	/// verify expects the headers and body produced by a matching encrypt or sign. Events raised by
	/// the engines are handled here first and then passed to the owner, if the owner implements
	/// JiL.
	/// </summary>
	internal sealed class AsyncGisbPgpEngine: JY, JiL {
		/// <summary>
		/// Long-lived engine used by decrypt and verify; encrypt and sign build a fresh Jix for
		/// each call instead.
		/// </summary>
		private Jix pgp;
		private int providerMode = 1;
		private string providerPath = "";
		private string providerTypeName = "IPWorksGISBPGPProvider";
		private bool validateParams = true;
		private System.Type providerType = null;
		private object provider = null;
		private byte[] data = new byte[0];
		private string headers = "";
		private bool omitBoundaryQuotes = false;
		private bool includeContentHeaders = true;
		private bool mimeFlag = false;
		private bool includeHeadersInEncryption = true;
		private bool includeHeadersInSignature = false;
		private bool includeHeadersInVerification = false;
		private byte[] keyringData = null;
		private byte[] secretKeyringData = null;
		private string homeDir = "";
		private string passphrase = "";
		private string userId = "";
		private string recipientUserId = "";
		private string signingAlgorithm = "sha256";
		private string encryptingAlgorithm = "";
		private string compressionMethod = "";
		private string dsaHashSelection = "";
		private bool pgpOption1 = false;
		private bool pgpOption2 = false;
		private JiL listener = null;
		private int pgpSetting = 1;
		public AsyncGisbPgpEngine(object owner, object context) : base(context) {
			this.providerPath = "";
			// The engine is given this object as its owner, so its key and progress events arrive
			// at the JiL methods at the end of the class.
			this.pgp = new Jix(this, context);
			if (owner is JiL) {
				this.listener = (JiL)owner;
			}
		}
		public int a() {
			return this.pgpSetting;
		}
		public void S(int value) {
			this.pgpSetting = value;
			// Pushed to the long-lived engine at once; ConfigurePgp applies it again to every
			// engine it prepares.
			this.pgp.DH(this.pgpSetting);
		}
		public byte[] o() {
			return this.keyringData;
		}
		public void i(byte[] value) {
			this.keyringData = value;
		}
		public byte[] w() {
			return this.secretKeyringData;
		}
		public void j(byte[] value) {
			this.secretKeyringData = value;
		}
		public byte[] n() {
			return this.data;
		}
		public void Y(byte[] value) {
			this.data = value;
		}
		public string S() {
			return this.headers;
		}
		public void B(string value) {
			this.headers = value;
		}
		public void n(bool value) {
			this.omitBoundaryQuotes = value;
		}
		public void H(bool value) {
			this.mimeFlag = value;
		}
		public bool B() {
			return this.includeContentHeaders;
		}
		public void E(bool value) {
			this.includeContentHeaders = value;
		}
		public bool Y() {
			return this.includeHeadersInEncryption;
		}
		public void q(bool value) {
			this.includeHeadersInEncryption = value;
		}
		public int R() {
			return this.providerMode;
		}
		public void w(int value) {
			this.providerMode = value;
		}
		public bool k() {
			return this.validateParams;
		}
		public void g(bool value) {
			this.validateParams = value;
		}
		public bool u() {
			return this.includeHeadersInSignature;
		}
		public void V(bool value) {
			this.includeHeadersInSignature = value;
		}
		public bool E() {
			return this.includeHeadersInVerification;
		}
		public void R(bool value) {
			this.includeHeadersInVerification = value;
		}
		public bool L() {
			return this.pgpOption1;
		}
		public void z(bool value) {
			this.pgpOption1 = value;
		}
		public bool i() {
			return this.pgpOption2;
		}
		public void lS(bool value) {
			this.pgpOption2 = value;
		}
		public void ll(string path) {
			try {
				this.providerPath = path;
				// providerPath is stored before loading, so it holds the new path even when the
				// load fails.
				System.Reflection.Assembly assembly = System.Reflection.Assembly.LoadFrom(path);
				// If the type is not found, providerType becomes null; the next InvokeMember call
				// then throws and is reported through the same catch.
				this.providerType = assembly.GetType(this.providerTypeName);
				this.provider = this.providerType.InvokeMember("",
						System.Reflection.BindingFlags.Instance |
						System.Reflection.BindingFlags.Public |
						System.Reflection.BindingFlags.CreateInstance, null, null, null);
			} catch(System.Exception ex) {
				// Reflection wraps exceptions from the invoked code in TargetInvocationException;
				// unwrapping exposes the real cause in the reported error.
				while (ex is System.Reflection.TargetInvocationException) {
				ex = ex.InnerException;
				}
				throw new Jqo(ex, 665, "Unable to load the PGP Provider");
			}
		}
		public string C() {
			return this.providerPath;
		}
		public void L(string name, string value) {
			if (name == null || name.Trim().Length == 0) {
				throw new Jqo(665, "The PGP parameter name must not be empty.");
			} else {
				// The name is lower-cased and trimmed before the checks, so " UserID " matches
				// "userid".
				name = name.ToLower(System.Globalization.CultureInfo.InvariantCulture).Trim();
				if (this.validateParams) {
					// With validation off, any non-empty name is accepted; names outside the
					// branches below are stored nowhere locally and only reach the provider in
					// mode 0.
					if (!name.Equals("asciiarmor") && !name.Equals("homedir") && !name.Equals("userid") && !name.Equals("recipient-userid") && !name.Equals("passphrase") && !name.Equals("compressionmethod") && !name.Equals("encryptingalgorithm") && !name.Equals("signingalgorithm") && !name.Equals("signature") && !name.Equals("autoselectdsasignaturehashalgorithm") && !name.Equals("ensurevaliddsasignaturehashalgorithm") && !name.Equals("timeout") && !name.Equals("usetempfile") && !name.Equals("gpg-path")) {
						throw new Jqo(665, "The PGP parameter name is invalid (" + name + ").");
					}
				}
				if (JY.f(name, "homedir") == 0) {
					this.homeDir = value;
				}
				else if (JY.f(name, "passphrase") == 0) {
					this.passphrase = value;
				}
				else if (JY.f(name, "userid") == 0) {
					this.userId = value;
				}
				else if (JY.f(name, "recipient-userid") == 0) {
					this.recipientUserId = value;
				}
				else if (JY.f(name, "compressionmethod") == 0) {
					this.compressionMethod = value;
				}
				else if (JY.f(name, "encryptingalgorithm") == 0) {
					this.encryptingAlgorithm = value;
				}
				else if (JY.f(name, "signingalgorithm") == 0) {
					// Goes through li, so an unknown algorithm throws instead of being stored.
					this.li(value);
				}
				else if (JY.f(name, "autoselectdsasignaturehashalgorithm") == 0) {
					this.dsaHashSelection = value;
				}
				else if (JY.f(name, "ensurevaliddsasignaturehashalgorithm") == 0) {
					this.dsaHashSelection = value;
				}
				// The value is stored locally first, then forwarded, so the provider's SetParam is
				// called even for names this class also keeps.
				if (this.providerMode == 0) {
					this.ProviderSetParam(name, value);
				}
			}
		}
		/// <summary>
		/// Accepts five names, in any case. "sha1" and "pgp-sha1" both become "pgp-sha1", while
		/// "md5" stays "md5" and is not folded into "pgp-md5". The stored name goes verbatim into
		/// the micalg header of a multipart/signed message.
		/// </summary>
		public void li(string algorithm) {
			algorithm = algorithm.ToLower(System.Globalization.CultureInfo.InvariantCulture);
			if (algorithm.Equals("pgp-sha1")) {
				this.signingAlgorithm = "pgp-sha1";
			}
			else if (algorithm.Equals("sha1")) {
				this.signingAlgorithm = "pgp-sha1";
			}
			else if (algorithm.Equals("pgp-md5")) {
				this.signingAlgorithm = "pgp-md5";
			}
			else if (algorithm.Equals("md5")) {
				this.signingAlgorithm = "md5";
			}
			else if (algorithm.Equals("sha256")) {
				this.signingAlgorithm = "sha256";
			}
			else {
				throw new Jqo(202, "Signing algorithm " + algorithm + " not recognized.");
			}
		}
		/// <summary>
		/// Drops the "pgp-" prefix of the two prefixed names for the engine's hash setting, so
		/// "pgp-sha1" gives "sha1"; any other name, such as "sha256", is returned unchanged.
		/// </summary>
		private static string ToHashAlgorithm(string algorithm) {
			string lower = algorithm.ToLower(System.Globalization.CultureInfo.InvariantCulture);
			if (lower.Equals("pgp-sha1")) {
				return "sha1";
			}
			else if (lower.Equals("pgp-md5")) {
				return "md5";
			} else {
				return algorithm;
			}
		}
		/// <summary>
		/// Splits this.data into a header block and a body at the first match of JY.g; the headers
		/// go into this.headers and the body replaces this.data.
		/// </summary>
		protected internal void D() {
			Jqz buffer = new Jqz();
			buffer.S(this.data);
			int bodyStart = buffer.z(JY.g);
			// When no separator is found, the body starts at 0 and the headers become empty. When
			// the match is at index 10, the body starts at 14.
			bodyStart = bodyStart == -1 ? 0 : bodyStart + 4;
			// The header text is taken from the bytes before bodyStart - 2.
			this.headers = bodyStart >= 2 ? JqY.Uj(buffer.C(0, bodyStart - 2)) : "";
			this.data = buffer.nP(bodyStart);
		}
		public void j() {
			this.data = new byte[0];
			this.headers = "";
		}
		/// <summary>
		/// Encrypts this.data, signing it too when sign is true. With multipart set, the result
		/// becomes a two-part multipart/encrypted body and this.headers is rewritten to describe
		/// it; otherwise only this.data is replaced.
		/// </summary>
		public void M(bool multipart, bool sign) {
			Jqz buffer = new Jqz();
			// Headers are prepended to the plaintext only for multipart output, so P can later
			// split them back out with D after decrypting.
			if (this.includeHeadersInEncryption & multipart) {
				buffer.R(JqY.UF(this.headers));
				buffer.R(JY.bin);
			}
			buffer.R(this.data);
			byte[] input = buffer.H();
			byte[] encrypted = this.providerMode == 0 ? this.ProviderEncrypt(input, sign) : this.InternalEncrypt(input, sign);
			if (multipart) {
				Cr mime = new Cr(null, this);
				mime.nI(false);
				mime.ng(this.omitBoundaryQuotes);
				mime.nf(this.mimeFlag);
				// The first part holds only the fixed control text; the second holds the encrypted
				// bytes, which P later reads by index 1.
				mime.nV().Add(new ue("Content-Type: application/pgp-encrypted", 0, JqY.Ux("Version: 1\r\n")));
				mime.nV().Add(new ue("Content-Type: application/octet-stream", 0, encrypted));
				mime.nU();
				this.data = mime.nO();
				// omitBoundaryQuotes decides quoting: a boundary of xyz is written as
				// boundary="xyz" or as boundary=xyz.
				this.headers = "Content-Type: multipart/encrypted; protocol=\"application/pgp-encrypted\"; boundary=" + (!this.omitBoundaryQuotes ? "\"" : "") + mime.np() + (!this.omitBoundaryQuotes ? "\"" : "");
			} else {
				this.data = JqY.w(encrypted);
			}
		}
		/// <summary>
		/// Makes a detached signature over the (optionally header-prefixed) data. In multipart mode
		/// the original content and the signature become the two parts of a multipart/signed body;
		/// otherwise this.data is replaced by the signature alone.
		/// </summary>
		public void lU(bool multipart) {
			Jqz buffer = new Jqz();
			// This flag must match includeHeadersInVerification on the verifying side, or the
			// bytes that are checked differ from the bytes that were signed.
			if (this.includeHeadersInSignature & multipart) {
				buffer.R(JqY.UF(this.headers));
				buffer.R(JY.bin);
			}
			buffer.R(this.data);
			byte[] input = buffer.H();
			byte[] signature = this.providerMode == 0 ? this.ProviderSign(input) : this.InternalSign(input);
			if (multipart) {
				Cr mime = new Cr(null, this);
				mime.nI(false);
				mime.ng(this.omitBoundaryQuotes);
				mime.nf(this.mimeFlag);
				if (this.includeContentHeaders) {
					// The original headers stay with the first part, so oa can recover them as
					// this.headers.
					mime.nV().Add(new ue(this.headers, 0, this.data));
				} else {
					// Without content headers, the first part is added with an empty header
					// string.
					ue part = new ue("", -1, this.data);
					part.w("");
					mime.nV().Add(part);
				}
				mime.nV().Add(new ue("Content-Type: application/pgp-signature", 0, signature));
				mime.nU();
				this.data = mime.nO();
				this.headers = "Content-Type: multipart/signed; protocol=\"application/pgp-signature\"; micalg=" + this.signingAlgorithm + "; boundary=" + (!this.omitBoundaryQuotes ? "\"" : "") + mime.np() + (!this.omitBoundaryQuotes ? "\"" : "") + "\r\n";
			} else {
				this.data = JqY.w(signature);
			}
		}
		/// <summary>
		/// Does the same work as lU but awaits the in-process signer and the MIME build; the
		/// provider path is still called synchronously.
		/// </summary>
		public async System.Threading.Tasks.Task lY(bool multipart) {
			Jqz buffer = new Jqz();
			if (this.includeHeadersInSignature & multipart) {
				buffer.R(JqY.UF(this.headers));
				buffer.R(JY.bin);
			}
			buffer.R(this.data);
			byte[] input = buffer.H();
			byte[] signature = this.providerMode == 0 ? this.ProviderSign(input) : await this.InternalSignAsync(input);
			if (multipart) {
				Cr mime = new Cr(null, this);
				mime.nI(false);
				mime.ng(this.omitBoundaryQuotes);
				mime.nf(this.mimeFlag);
				if (this.includeContentHeaders) {
					mime.nV().Add(new ue(this.headers, 0, this.data));
				} else {
					ue part = new ue("", -1, this.data);
					part.w("");
					mime.nV().Add(part);
				}
				mime.nV().Add(new ue("Content-Type: application/pgp-signature", 0, signature));
				await mime.nn();
				this.data = mime.nO();
				this.headers = "Content-Type: multipart/signed; protocol=\"application/pgp-signature\"; micalg=" + this.signingAlgorithm + "; boundary=" + (!this.omitBoundaryQuotes ? "\"" : "") + mime.np() + (!this.omitBoundaryQuotes ? "\"" : "") + "\r\n";
			} else {
				this.data = JqY.w(signature);
			}
		}
		/// <summary>
		/// Decrypts this.data and then splits the plaintext with D, so headers that M placed inside
		/// the encryption come back in this.headers.
		/// </summary>
		public void P() {
			byte[] encrypted = null;
			byte[] decrypted;
			// A header without "boundary" means the data is the bare encrypted payload; otherwise
			// it is parsed as MIME and the second part (index 1) is taken, matching the layout M
			// builds.
			if (this.headers.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf("boundary", StringComparison.Ordinal) == -1) {
				encrypted = this.data;
			} else {
				Cr mime = new Cr(null, this);
				mime.ng(this.omitBoundaryQuotes);
				mime.nf(this.mimeFlag);
				mime.np(this.headers);
				mime.nA(this.data);
				mime.z();
				encrypted = mime.nO(1).E();
			}
			decrypted = this.providerMode == 0 ? this.ProviderDecrypt(encrypted) : this.InternalDecrypt(encrypted);
			this.data = decrypted;
			this.D();
		}
		/// <summary>
		/// Verifies a multipart/signed message. On return, this.data and this.headers hold the
		/// first part's body and headers, even if the signature check fails or throws.
		/// </summary>
		public bool oa() {
			byte[] signature = null;
			byte[] signedData = null;
			try {
				Cr mime = new Cr(null, this);
				mime.ng(this.omitBoundaryQuotes);
				mime.nf(this.mimeFlag);
				if (this.headers.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf("application/pgp-signature", StringComparison.Ordinal) == -1) {
					// Thrown inside the try, so it reaches the caller wrapped with code 665 and
					// the "Unable to verify signature" prefix.
					throw new Jqo(0, "Data is not PGP signed data.");
				}
				mime.np(this.headers);
				mime.nA(this.data);
				mime.z();
				this.data = mime.nO(0).E();
				this.headers = mime.nO(0).a();
				signature = mime.nO(1).E();
				string signatureHeaders = mime.nO(1).B();
				if (signatureHeaders.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf("application/pgp-signature", StringComparison.Ordinal) == -1) {
					throw new Jqo(0, "Unable to find PGP signature.");
				}
				Jqz buffer = new Jqz();
				// Rebuilds the signed bytes the way lU built them: the first part's headers, then
				// JY.bin, then its body.
				if (this.includeHeadersInVerification) {
					buffer.R(JqY.UF(this.headers));
					buffer.R(JY.bin);
				}
				buffer.R(this.data);
				signedData = buffer.H();
			} catch (System.Exception ex) {
				while (ex is System.Reflection.TargetInvocationException) {
				ex = ex.InnerException;
				}
				string message = "Unable to verify signature: " + Jqo.B(ex);
				throw new Jqo(ex, 665, message);
			}
			// The provider returns its own bool; the in-process path returns true or throws.
			return this.providerMode == 0 ? this.ProviderVerify(signature, signedData) : this.InternalVerify(signature, signedData);
		}
		private byte[] ProviderEncrypt(byte[] input, bool sign) {
			string prefix = "Failure to " + (sign ? "sign and encrypt " : "encrypt ") + "message: ";
			this.EnsureProvider(prefix + "No PGP provider has been specified");
			byte[] result = null;
			try {
				result = (byte[])this.providerType.InvokeMember(sign ? "SignAndEncrypt" : "Encrypt",
						System.Reflection.BindingFlags.Instance |
						System.Reflection.BindingFlags.Public |
						System.Reflection.BindingFlags.InvokeMethod, null, this.provider,
						new object[]{input});
				// An empty result is treated as a failure. Because it is thrown inside the try, it
				// reaches the caller wrapped a second time with the same prefix.
				if (result == null || result.Length == 0) {
					throw new Jqo(665, prefix + "data returned from the provider was empty.");
				}
				return result;
			} catch (System.Exception ex) {
				while (ex is System.Reflection.TargetInvocationException) {
				ex = ex.InnerException;
				}
				string message = prefix + Jqo.B(ex);
				throw new Jqo(ex, 665, message);
			}
		}
		private byte[] ProviderSign(byte[] input) {
			this.EnsureProvider("Unable to compute signature: No PGP provider has been specified");
			byte[] result = null;
			try {
				result = (byte[])this.providerType.InvokeMember("Sign",
						System.Reflection.BindingFlags.Instance |
						System.Reflection.BindingFlags.Public |
						System.Reflection.BindingFlags.InvokeMethod, null, this.provider,
						new object[]{input});
				if (result == null || result.Length == 0) {
					throw new Jqo(665, "Failure to sign message: data returned from the provider was empty.");
				}
				return result;
			} catch (System.Exception ex) {
				while (ex is System.Reflection.TargetInvocationException) {
				ex = ex.InnerException;
				}
				string message = "Unable to compute signature: " + Jqo.B(ex);
				throw new Jqo(ex, 665, message);
			}
		}
		private byte[] ProviderDecrypt(byte[] input) {
			this.EnsureProvider("Unable to decrypt: No PGP provider has been specified");
			byte[] result = null;
			try {
				result = (byte[])this.providerType.InvokeMember("Decrypt",
						System.Reflection.BindingFlags.Instance |
						System.Reflection.BindingFlags.Public |
						System.Reflection.BindingFlags.InvokeMethod, null, this.provider,
						new object[]{input});
				// Unlike encrypt and sign, a null or empty result from the provider is passed on
				// unchecked.
				return result;
			} catch (System.Exception ex) {
				while (ex is System.Reflection.TargetInvocationException) {
					ex = ex.InnerException;
				}
				throw new Jqo(ex, 665, "Unable to decrypt: " + Jqo.B(ex));
			}
		}
		private bool ProviderVerify(byte[] signature, byte[] signedData) {
			this.EnsureProvider("Unable to verify signature: No PGP provider has been specified");
			bool valid = false;
			try {
				valid = (bool)this.providerType.InvokeMember("VerifySignature",
						System.Reflection.BindingFlags.Instance |
						System.Reflection.BindingFlags.Public |
						System.Reflection.BindingFlags.InvokeMethod, null, this.provider,
						new object[]{signature, signedData});
				// The bool cast throws if the provider returns null or a non-bool; that exception
				// is reported through the catch.
				return valid;
			} catch (System.Exception ex) {
				while (ex is System.Reflection.TargetInvocationException) {
				ex = ex.InnerException;
				}
				string message = "Unable to verify signature: " + Jqo.B(ex);
				throw new Jqo(ex, 665, message);
			}
		}
		private void ProviderSetParam(string name, string value) {
			this.EnsureProvider("Could not invoke the method SetParam of the PGP provider: No PGP provider has been specified");
			try {
				this.providerType.InvokeMember("SetParam",
						System.Reflection.BindingFlags.Instance |
						System.Reflection.BindingFlags.Public |
						System.Reflection.BindingFlags.InvokeMethod, null, this.provider,
						new object[]{name, value});
			} catch (System.Exception ex) {
				while (ex is System.Reflection.TargetInvocationException) {
				ex = ex.InnerException;
				}
				string message = "Could not invoke the method SetParam of the PGP provider:" + Jqo.B(ex);
				throw new Jqo(ex, 665, message);
			}
		}
		/// <summary>
		/// Checks only in provider mode 0, and only that a type was loaded; in every other mode it
		/// returns at once.
		/// </summary>
		private void EnsureProvider(string message) {
			if (this.providerMode != 0) {
				return;
			}
			if (this.providerType == null) {
				throw new Jqo(665, message);
			}
		}
		/// <summary>
		/// Prepares an engine from the current settings; it runs before every in-process operation,
		/// so changes made through L take effect on the next call.
		/// </summary>
		private void ConfigurePgp(Jix engine) {
			engine.aO();
			Jor.o(engine.U("AutoSelectDSASignatureHashAlgorithm=true"));
			engine.DH(this.pgpSetting);
			Jig signerKey;
			Jig recipientKey;
			// In-memory keyrings take precedence over homeDir whenever keyringData is non-empty.
			if (this.keyringData != null && this.keyringData.Length != 0) {
				signerKey = new Jig(this.keyringData, this.secretKeyringData, "*");
				// The same recipient keyring object is added to two engine collections below, so a
				// key chosen in one is the key seen in both.
				recipientKey = new Jig(this.keyringData, this.secretKeyringData, "*");
			} else {
				signerKey = new Jig(this.homeDir);
				recipientKey = new Jig(this.homeDir);
			}
			signerKey.SetPassphrase(this.passphrase);
			signerKey.SelectKey(this.userId);
			engine.aT().Add(signerKey);
			recipientKey.SelectKey(this.recipientUserId);
			engine.ax().Add(recipientKey);
			engine.aS().Add(recipientKey);
			engine.R(true);
			engine.j(this.pgpOption1);
			engine.F(this.pgpOption2);
			// Empty settings are skipped and the engine keeps its own defaults for them.
			if (!JqY.bL(this.compressionMethod)) {
				engine.D(this.compressionMethod);
			}
			if (!JqY.bL(this.encryptingAlgorithm)) {
				engine.g(this.encryptingAlgorithm);
			}
			if (!JqY.bL(this.signingAlgorithm)) {
				engine.DR(ToHashAlgorithm(this.signingAlgorithm));
			}
			if (!JqY.bL(this.dsaHashSelection)) {
				// Applied last, so a user setting replaces the "true" value set at the top.
				Jor.o(engine.U("AutoSelectDSASignatureHashAlgorithm=" + this.dsaHashSelection));
			}
		}
		private byte[] InternalEncrypt(byte[] input, bool sign) {
			try {
				// A new engine per call, so encrypt state never mixes with the long-lived engine
				// used by decrypt and verify.
				Jix engine = new Jix(this, biz);
				this.ConfigurePgp(engine);
				engine.z(input);
				if (sign) {
					engine.aE();
				} else {
					engine.aq();
				}
				return engine.ap();
			} catch (System.Exception ex) {
				string message = "Failure to " + (sign ? "sign and encrypt" : "encrypt") + " message: " + Jqo.B(ex);
				throw new Jqo(ex, 665, message);
			}
		}
		private byte[] InternalSign(byte[] input) {
			try {
				Jix engine = new Jix(this, biz);
				this.ConfigurePgp(engine);
				engine.z(input);
				engine.H(true);
				engine.al();
				return engine.ap();
			} catch (System.Exception ex) {
				string message = "Unable to compute signature: " + Jqo.B(ex);
				throw new Jqo(ex, 665, message);
			}
		}
		private async System.Threading.Tasks.Task<byte[]> InternalSignAsync(byte[] input) {
			try {
				Jix engine = new Jix(this, biz);
				this.ConfigurePgp(engine);
				engine.z(input);
				engine.H(true);
				await engine.aI();
				return engine.ap();
			} catch (System.Exception ex) {
				string message = "Unable to compute signature: " + Jqo.B(ex);
				throw new Jqo(ex, 665, message);
			}
		}
		private byte[] InternalDecrypt(byte[] input) {
			try {
				// Reuses this.pgp because the key callbacks (bI, cp) pick keys on that engine's
				// keyrings.
				this.ConfigurePgp(this.pgp);
				this.pgp.z(input);
				this.pgp.ad();
				return this.pgp.ap();
			} catch (System.Exception ex) {
				string message = "Unable to decrypt: " + Jqo.B(ex);
				throw new Jqo(ex, 665, message);
			}
		}
		private bool InternalVerify(byte[] signature, byte[] signedData) {
			try {
				this.ConfigurePgp(this.pgp);
				// The detached signature bytes are passed in as a text setting; the signed content
				// is then given as the engine input.
				string setting = "DetachedSignatureData=" + JqY.UQ(JqY.QT(8, signature));
				Jor.o(this.pgp.U(setting));
				this.pgp.H(true);
				this.pgp.z(signedData);
				this.pgp.aB();
				// Reaching this line means aB did not throw; a failed check surfaces as an
				// exception wrapped by the catch.
				return true;
			} catch (System.Exception ex) {
				string message = "Unable to decrypt: " + Jqo.B(ex);
				throw new Jqo(ex, 665, message);
			}
		}
		public void cJ(string first, string second, string[] values) {
			if (this.listener != null) {
				this.listener.cJ(first, second, values);
			}
		}
		public void bI(string keyUserId, string keyId) {
			// When no userId was set, the first signer keyring of this.pgp selects the key named
			// by the event before the owner is told.
			if (JqY.bL(this.userId) && this.pgp.aT().Count > 0) {
				((Jig)this.pgp.aT()[0]).SelectKey(keyUserId);
			}
			if (this.listener != null) {
				this.listener.bI(keyUserId, keyId);
			}
		}
		public void cp(string keyUserId, string keyId, string extra) {
			// Likewise, the first recipient keyring selects the key when no recipient user id was
			// set.
			if (JqY.bL(this.recipientUserId) && this.pgp.aS().Count > 0) {
				((Jig)this.pgp.aS()[0]).SelectKey(keyUserId);
			}
			if (this.listener != null) {
				this.listener.cp(keyUserId, keyId, extra);
			}
		}
		public void by(string message, int level) {
			if (this.listener != null) {
				this.listener.by(message, level);
			}
		}
		public void yO(string message) {
			if (this.listener != null) {
				this.listener.yO(message);
			}
		}
		/// <summary>
		/// The cancel array is passed through as is, so anything the owner writes into it reaches
		/// the engine that raised the event.
		/// </summary>
		public void cG(long count, int value, int kind, bool[] cancel) {
			if (this.listener != null) {
				this.listener.cG(count, value, kind, cancel);
			}
		}
	}
	/// <summary>
	/// Reads and writes a Preamble XML element in one of two layouts, chosen by L(): 1 nests the
	/// authority code and version under standardName and standardVersion, while 0 writes the four
	/// fields flat.
	/// </summary>
	internal sealed class JML: JMS {
		private JoP authorityCode = new JoP();
		private JoP versionId = new JoP();
		private int usageCode = 0;
		private JoP timestamp = new JoP();
		private bool writeXmlHeader = true;
		public JML(object context) : base(context, "Preamble") {
			this.E();
		}
		/// <summary>
		/// Resets all four fields; setter errors are ignored, and base.IO() runs in every case.
		/// </summary>
		protected internal void E() {
			try {
				this.w("");
				this.L("");
				this.n(0);
				this.k("");
			} catch (Jqo) {
			} finally {
				base.IO();
			}
		}
		protected internal override string yl() {
			JoP output = new JoP();
			if (this.writeXmlHeader) {
				output.j("<?xml version=\"1.0\" encoding=\"UTF-8\" ?>\r\n");
				// The DOCTYPE follows the layout; for any other L() value only the XML declaration
				// is written.
				if (this.L() == 1) {
					output.j("<!DOCTYPE Preamble SYSTEM \"Preamble_MS_V02_00.dtd\">\r\n");
				} else if (this.L() == 0) {
					output.j("<!DOCTYPE Preamble SYSTEM \"PreamblePartMessageGuideline.dtd\">\r\n");
				}
			}
			this.P(output, "Preamble", 0, true);
			if (this.L() == 1) {
				this.Y(output, "standardName", "GlobalAdministeringAuthorityCode", this.authorityCode, 1);
				this.Y(output, "standardVersion", "VersionIdentifier", this.versionId, 1);
			} else if (this.L() == 0) {
				this.u(output, "DateTimeStamp", this.timestamp, 1);
				this.u(output, "GlobalAdministeringAuthorityCode", this.authorityCode, 1);
				// Only codes 0 and 1 produce a GlobalUsageCode element; any other value leaves it
				// out.
				switch (this.usageCode) {
					case 0:
						this.t(output, "GlobalUsageCode", "Test", 1);
						break;
					case 1:
						this.t(output, "GlobalUsageCode", "Production", 1);
						break;
				}
				this.u(output, "VersionIdentifier", this.versionId, 1);
			}
			this.i(output, "Preamble", 0);
			return output.F();
		}
		/// <summary>
		/// Fills the fields from the parsed document using the layout's paths; for layout 0 the
		/// usage text must be test or production, otherwise error 3008 is thrown.
		/// </summary>
		protected internal override void yN() {
			if (this.L() == 1) {
				this.S(this.authorityCode, "/Preamble/standardName/GlobalAdministeringAuthorityCode", true);
				this.S(this.versionId, "/Preamble/standardVersion/VersionIdentifier", true);
			} else if (this.L() == 0) {
				this.S(this.versionId, "/Preamble/VersionIdentifier", true);
				this.S(this.timestamp, "/Preamble/DateTimeStamp", true);
				this.S(this.authorityCode, "/Preamble/GlobalAdministeringAuthorityCode", true);
				JoP usage = new JoP();
				this.S(usage, "/Preamble/GlobalUsageCode", true);
				if (usage.wj("test")) {
					this.usageCode = 0;
				} else if (usage.wj("production")) {
					this.usageCode = 1;
				} else {
					throw new Jqo(3008, "Unknown value for GlobalUsageCode.");
				}
			}
		}
		public bool X() {
			return this.writeXmlHeader;
		}
		public string w() {
			return this.authorityCode.F();
		}
		public string V() {
			return this.versionId.F();
		}
		public int o() {
			return this.usageCode;
		}
		public string C() {
			return this.timestamp.F();
		}
		public void j(bool value) {
			this.writeXmlHeader = value;
		}
		public void w(string value) {
			this.k(this.authorityCode, value);
		}
		public void L(string value) {
			this.k(this.versionId, value);
		}
		public void n(int value) {
			this.usageCode = value;
			// Sets the inherited flag a, which the string setters leave to k.
			this.a = true;
		}
		public void k(string value) {
			this.k(this.timestamp, value);
		}
	}
	/// <summary>
	/// Holds a name and value pair; both start as empty strings.
	/// </summary>
	internal sealed class JMi: Jqr {
		private string name = "";
		private string value = "";
		public JMi() {
		}
		public JMi(string name, string value) {
			this.name = name;
			this.value = value;
		}
		public string g() {
			return this.name;
		}
		public string L() {
			return this.value;
		}
		public void n(string name) {
			this.name = name;
		}
		public void i(string value) {
			this.value = value;
		}
	}
	/// <summary>
	/// Stores header values by lower-cased name, keeping every value given for a name; names lists
	/// each name once, in the order it was first added.
	/// </summary>
	internal sealed class JMN {
		private Joi names = new Joi();
		private Hashtable values = new Hashtable();
		public void F() {
			this.values.Clear();
			this.names.n(0);
		}
		public void S(string name, string value) {
			name = name.ToLower(System.Globalization.CultureInfo.InvariantCulture);
			Joi list = this.k(name);
			if (list == null) {
				list = new Joi();
				// A new list is made only for an unseen name, so a name added twice appears once
				// in names but has two values.
				this.values[name] = list;
				this.names.Add(name);
			}
			list.Add(value);
		}
		public Joi n() {
			return this.names;
		}
		public Joi k(string name) {
			name = name.ToLower(System.Globalization.CultureInfo.InvariantCulture);
			return (Joi)this.values[name];
		}
		/// <summary>
		/// Returns the first value stored for a name, or null when the name is unknown.
		/// </summary>
		public string g(string name) {
			Joi list = this.k(name);
			if (list == null || list.Count == 0) {
				return null;
			} else {
				return (string)list[0];
			}
		}
		/// <summary>
		/// Writes one "name: value" line per stored value, with CR LF endings; names come from the
		/// hashtable enumerator, so their order is not the order of names.
		/// </summary>
		public override string ToString() {
			JaP builder = new JaP();
			System.Collections.IEnumerator enumerator = Jq.J(this.values);
			while (enumerator.MoveNext()) {
				string name = (string)enumerator.Current;
				Joi list = this.k(name);
				for (int index = 0; index < list.Count; index++) {
					builder.mQ(name + ": " + (string)list[index] + "\r\n");
				}
			}
			return builder.V();
		}
	}
	/// <summary>
	/// Wraps a byte source so that every line ending (CR, LF or CR LF) is read as CR LF.
	/// </summary>
	internal sealed class JMK: JaJ {
		private JaJ inner = null;
		private int pendingChar = -1;
		private bool skipNextLf = false;
		internal JMK(JaJ source) {
			this.inner = source;
		}
		/// <summary>
		/// A CR or LF from the source is returned as 13 and remembered, and the next call returns
		/// 10. After a CR, a following LF from the source is skipped. So CR LF gives 13,10 rather
		/// than 13,10,13,10, and a lone LF also gives 13,10.
		/// </summary>
		public override int Ql() {
			if (this.pendingChar != -1) {
				if (this.pendingChar == 13) {
					this.skipNextLf = true;
				}
				this.pendingChar = -1;
				return 10;
			} else {
				int current = this.inner.Ql();
				if (this.skipNextLf) {
					this.skipNextLf = false;
					if (current == 10) {
						// The LF that pairs with the CR already handled is dropped, and the next
						// byte is read in its place.
						return this.Ql();
					}
				}
				if (current == 13 || current == 10) {
					this.pendingChar = current;
					return 13;
				} else {
					return current;
				}
			}
		}
		/// <summary>
		/// Copies up to count bytes, stopping early at end of input or at the end of the array, and
		/// returns how many were copied (0 at end of input).
		/// </summary>
		public override int T(byte[] buffer, int offset, int count) {
			int position = offset;
			for (int read = 0; read < count && position < buffer.Length; read++, position++) {
				int value = this.Ql();
				if (value == -1) {
					break;
				}
				buffer[position] = (byte)value;
			}
			return position - offset;
		}
		/// <summary>
		/// Runs the same loop as T, with no awaits.
		/// </summary>
		public override async System.Threading.Tasks.Task<int> l(byte[] buffer, int offset, int count, System.Threading.CancellationToken cancellationToken) {
			int position = offset;
			for (int read = 0; read < count && position < buffer.Length; read++, position++) {
				int value = this.Ql();
				if (value == -1) {
					break;
				}
				buffer[position] = (byte)value;
			}
			return position - offset;
		}
	}
}
