/*
 * Performs elliptic-curve key operations for one component instance: signing and verifying,
 * shared-secret derivation and stream encryption and decryption through a `dr` cipher. Each
 * operation first loads a key into the shared `engine` from `key`, `signerKey`, `recipientKey` or
 * a certificate. Signing and verifying hash the input in 256 KiB chunks and work on `hashValue`,
 * except for pure EdDSA, which passes the whole input to the engine. Input and output are set up
 * by `OpenStreams` and torn down by `CloseStreams` around every pass. Byte counts go through `wG`
 * and `P` to the `events` owner as progress. `z()` resets the per-operation state between uses.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Threading.Tasks;

namespace alviVia
{
	internal sealed class ez : JY
	{
		/// <summary>
		/// Holds the currently loaded key. Replacing it (in `GT` or on a `UseFIPSCompliantAPI`
		/// change) drops that key, so it must be loaded again before the next operation.
		/// </summary>
		private xe engine;
		private int hashAlgorithm;
		private int secretDerivation;
		private bool encodeData;
		private int encryptionAlgorithm;
		private int eciesMacAlgorithm;
		private int eciesHashAlgorithm;
		private int encryptionKeySize;
		private int hmacKeySize;
		private bool overwrite;
		private bool closeOutputStreamAfterProcessing;
		/// <summary>
		/// Input length measured in `OpenStreams`, or -1 when it cannot be read. It is the
		/// denominator for the progress percentage in `wG`.
		/// </summary>
		private long totalBytes;
		private long processedBytes;
		private bool closeInputStreamAfterProcessing;
		private int ecdsaSignatureFormat;
		private bool useOldKeyDerivation;
		private bool useAesGcm;
		private bool aesGcmUseAllZeroIV;
		private bool useCng;
		private bool usePreHash;
		private bool strictKeyValidation;
		/// <summary>
		/// `key` is used for signing, shared-secret derivation and decryption, `signerKey` for
		/// verification, and `recipientKey` as the peer key for secret derivation and encryption.
		/// </summary>
		private Jxq key = new Jxq();
		private Jxq signerKey = new Jxq();
		private Jxq recipientKey = new Jxq();
		private JoP hashSignature = new JoP();
		private JoP hashValue = new JoP();
		private JoP sharedSecret = new JoP();
		private JoP eciesEncryptionAlgorithm = new JoP();
		private JoP kdf = new JoP();
		private JoP outputData = new JoP();
		private JoP outputFile = new JoP();
		/// <summary>
		/// Receives progress and error callbacks. It stays null unless the constructor's owner is a
		/// `JLz`, and then every callback is skipped.
		/// </summary>
		private JLz events = null;
		/// <summary>
		/// Caller-supplied or opened by `OpenStreams`. `closeInput` decides whether `CloseStreams`
		/// closes and clears it.
		/// </summary>
		private JaJ inputStream = null;
		private JaJ outputStream = null;
		private bool closeOutput = false;
		private JoP inputFile = new JoP();
		private JoP inputData = new JoP();
		private No keyCertificate = null;
		private No signerCertificate = null;
		private bool closeInput = false;
		private JoP prependSecret = new JoP();
		private JoP appendSecret = new JoP();
		private JoP hmacKey = new JoP();
		private JoP tlsLabel = new JoP();
		private JoP tlsSeed = new JoP();
		private JoP cngKeyBuffer = new JoP();
		private JoP concatAlgorithmId = new JoP();
		private JoP concatPartyUInfo = new JoP();
		private JoP concatPartyVInfo = new JoP();
		private JoP concatSuppPubInfo = new JoP();
		private JoP concatSuppPrivInfo = new JoP();
		private JoP concatHashAlgorithm = new JoP();
		private JoP kdfOptionalInfo = new JoP();
		private JoP hmacOptionalInfo = new JoP();
		private JoP edDsaContext = new JoP();

		/// <summary>
		/// Async signing. For pure EdDSA the whole input is signed directly; otherwise `hashValue`
		/// is computed, or reused when no input is set, and then signed.
		/// </summary>
		public async Task Y()
		{
			LoadKey();
			if (IsPureEdDsa())
			{
				await SignDataAsync();
			}
			else
			{
				await PrepareHashAsync();
				SignHash();
			}
		}

		/// <summary>
		/// Synchronous counterpart of `Y` with the same branching between data signing and hash
		/// signing.
		/// </summary>
		public void H()
		{
			LoadKey();
			if (IsPureEdDsa())
			{
				SignData();
			}
			else
			{
				PrepareHash();
				SignHash();
			}
		}

		/// <summary>
		/// Clears the secret and KDF-parameter buffers, sets defaults, then calls `GT(false)`
		/// before `z()`. `GT` may replace `engine`, and `z()` then resets whichever engine is in
		/// place.
		/// </summary>
		public ez(object owner, object settings) : base(settings)
		{
			if (owner is JLz)
			{
				events = (JLz)owner;
			}
			appendSecret.H();
			prependSecret.H();
			hmacKey.H();
			tlsSeed.H();
			tlsLabel.H();
			concatAlgorithmId.H();
			concatPartyUInfo.H();
			concatPartyVInfo.H();
			concatSuppPubInfo.H();
			concatSuppPrivInfo.H();
			concatHashAlgorithm.H();
			edDsaContext.H();
			ecdsaSignatureFormat = 0;
			encryptionKeySize = 256;
			hmacKeySize = 0;
			closeInputStreamAfterProcessing = true;
			closeOutputStreamAfterProcessing = true;
			useOldKeyDerivation = false;
			useAesGcm = false;
			aesGcmUseAllZeroIV = false;
			engine = new xe();
			GT(false);
			usePreHash = false;
			strictKeyValidation = false;
			z();
		}

		public byte[] M()
		{
			return hashSignature.t();
		}

		public void M(byte[] value)
		{
			hashSignature.E(value);
		}

		public byte[] D()
		{
			return sharedSecret.t();
		}

		public void w(int value)
		{
			hashAlgorithm = value;
		}

		/// <summary>
		/// Setting new input clears `hashValue`, so the next `PrepareHash` hashes this data instead
		/// of reusing an older hash.
		/// </summary>
		public void B(byte[] value)
		{
			hashValue.H();
			inputData.E(value);
		}

		/// <summary>
		/// Returns the loaded key's algorithm number. `IsEdDsa`, `GetCurveName`, `B()` and
		/// `GetHashAlgorithmName` all branch on this value.
		/// </summary>
		public int F()
		{
			return engine.vn().I;
		}

		public void D(int value)
		{
			secretDerivation = value;
		}

		public void k(string value)
		{
			concatHashAlgorithm.M(value);
		}

		public void i(string value)
		{
			SetBytes(value, hmacKey);
		}

		/// <summary>
		/// Returns the HMAC key in the text form produced by `JLr.E`, which is the form that `i`
		/// accepts back.
		/// </summary>
		public string t()
		{
			JoP encoded = new JoP();
			JLr.E(hmacKey.t(), hmacKey.L(), encoded);
			return encoded.F();
		}

		/// <summary>
		/// Imports a key string into the engine. The string is reparsed through `JLr.i` only when
		/// its first two characters both pass `JLr.B`; the result becomes the key data and the
		/// engine is reset first. Otherwise `keyData` stays as constructed.
		/// </summary>
		public void n(string value)
		{
			JoP buffer = new JoP();
			dv keyData = new dv();
			buffer.M(value);
			if (buffer.L() >= 2 && JLr.B(buffer.wM(0)) && JLr.B(buffer.wM(1)))
			{
				buffer.H();
				JLr.i(value, buffer);
				keyData.w(buffer.t());
				engine.D();
			}

			try
			{
				keyData.L(strictKeyValidation);
				engine.p(keyData, useCng ? 1 : 0);
				// The private `key` is replaced only when the imported data carries a non-empty
				// `U` part. Signer and recipient keys are replaced on every import.
				if (keyData.U != null && keyData.U.Length != 0)
				{
					this.key.n(keyData, true);
				}

				signerKey.n(keyData, false);
				this.recipientKey.n(keyData, false);
			}
			catch (CryptographicException ex)
			{
				throw new Jqo(ex);
			}
		}

		/// <summary>
		/// Exports the engine's current key, with or without private parts, for signing or
		/// key-agreement use, and returns the `JLr.E` text form of it. `cngKeyBuffer` is
		/// overwritten on each call.
		/// </summary>
		public string E(bool includePrivate, bool forKeyAgreement)
		{
			cngKeyBuffer.E(engine.vn().r(includePrivate, forKeyAgreement));
			JLr.E(cngKeyBuffer.t(), cngKeyBuffer.L(), cngKeyBuffer);
			return cngKeyBuffer.F();
		}

		public void R(string value)
		{
			SetBytes(value, tlsSeed);
		}

		public int B()
		{
			int size = dv.US(F());
			// Algorithm 2 is reported as 521 bits, an exception to the byte-size rule. Otherwise
			// the size from `dv.US` is multiplied by 8, so a reported 32 gives 256.
			return F() == 2 ? 521 : size * 8;
		}

		public void V(byte[] value)
		{
			concatAlgorithmId.E(value);
		}

		public void u(string value)
		{
			SetBytes(value, concatAlgorithmId);
		}

		public void z(byte[] value)
		{
			concatPartyUInfo.E(value);
		}

		public void GM(string value)
		{
			SetBytes(value, concatPartyUInfo);
		}

		public void GG(byte[] value)
		{
			concatPartyVInfo.E(value);
		}

		public void Gw(string value)
		{
			SetBytes(value, concatPartyVInfo);
		}

		public void GB(byte[] value)
		{
			concatSuppPubInfo.E(value);
		}

		public void GD(string value)
		{
			SetBytes(value, concatSuppPubInfo);
		}

		public void Gk(byte[] value)
		{
			concatSuppPrivInfo.E(value);
		}

		public void Gy(string value)
		{
			SetBytes(value, concatSuppPrivInfo);
		}

		public void Gi(string value)
		{
			SetBytes(value, kdfOptionalInfo);
		}

		public void GO(string value)
		{
			SetBytes(value, hmacOptionalInfo);
		}

		/// <summary>
		/// `Hj` runs first, so when `biq` is set the call throws and the existing context stays
		/// unchanged.
		/// </summary>
		public void Ge(string value)
		{
			Hj();
			edDsaContext.H();
			SetBytes(value, edDsaContext);
		}

		public void GJ(bool value)
		{
			usePreHash = value;
		}

		public bool X()
		{
			return usePreHash;
		}

		public Jxq L()
		{
			return this.key;
		}

		public void GQ(Jxq value)
		{
			this.key = value;
		}

		public void Gn(Jxq value)
		{
			this.recipientKey = value;
		}

		/// <summary>
		/// Does nothing when `base.M()` already equals `!value`. Otherwise it passes `!value` to
		/// `S`, and unless `biq` is then set, it records `useCng` and replaces the engine, which
		/// discards any loaded key.
		/// </summary>
		public void GT(bool value)
		{
			if (base.M() == !value)
			{
				return;
			}

			S(!value);
			if (biq)
			{
				return;
			}

			useCng = value;
			engine = new xe();
		}

		public void Gf(bool value)
		{
			strictKeyValidation = value;
		}

		public bool n()
		{
			return strictKeyValidation;
		}

		public void Gh(No value)
		{
			keyCertificate = value;
		}

		public void Gs(No value)
		{
			signerCertificate = value;
		}

		/// <summary>
		/// Named configuration dispatcher. When `item.mx()` is true, a branch returns the current
		/// value as text. Otherwise it stores the item's value and the method ends by returning an
		/// empty string. Names not matched here go to the base class.
		/// </summary>
		protected internal override async Task<string> U(Jqu item)
		{
			if (item.mQ("CloseInputStreamAfterProcessing"))
			{
				if (item.mx())
				{
					string text = closeInputStreamAfterProcessing.ToString() ?? "";
					return text;
				}

				closeInputStreamAfterProcessing = item.mh();
			}
			else if (item.mQ("CloseOutputStreamAfterProcessing"))
			{
				if (item.mx())
				{
					string text = closeOutputStreamAfterProcessing.ToString() ?? "";
					return text;
				}

				closeOutputStreamAfterProcessing = item.mh();
			}
			else if (item.mx() && item.mQ("Curve"))
			{
				string text = GetCurveName() ?? "";
				return text;
			}
			else if (item.mx() && item.mQ("KeySize"))
			{
				string text = B().ToString() ?? "";
				return text;
			}
			else if (item.mQ("PrependSecret"))
			{
				if (item.mx())
				{
					string text = prependSecret.F() ?? "";
					return text;
				}

				prependSecret.M(item.mp());
			}
			else if (item.mQ("AppendSecret"))
			{
				if (item.mx())
				{
					string text = appendSecret.F() ?? "";
					return text;
				}

				appendSecret.M(item.mp());
			}
			else if (item.mQ("TLSLabel"))
			{
				if (item.mx())
				{
					string text = tlsLabel.F() ?? "";
					return text;
				}

				tlsLabel.M(item.mp());
			}
			else if (item.mQ("HMACKey"))
			{
				if (item.mx())
				{
					string text = t() ?? "";
					return text;
				}

				i(item.mJ());
			}
			else if (item.mQ("TLSSeed") && !item.mx())
			{
				R(item.mJ());
			}
			else if (item.mQ("CNGECDSAKey"))
			{
				if (item.mx())
				{
					string text = E(false, false) ?? "";
					return text;
				}

				n(item.mJ());
			}
			else if (item.mQ("CNGECDHKey"))
			{
				if (item.mx())
				{
					string text = E(false, true) ?? "";
					return text;
				}

				n(item.mJ());
			}
			else if (item.mQ("UseFIPSCompliantAPI"))
			{
				if (item.mx())
				{
					string text = await BaseConfig(item);
					return text;
				}

				// The engine is rebuilt only when the requested flag differs from `biq`, which
				// means any loaded key must be loaded again.
				if (biq != item.mh())
				{
					await BaseConfig(item);
					engine = new xe();
				}
			}
			else if (item.mQ("ConcatAlgorithmId") && !item.mx())
			{
				u(item.mJ());
			}
			else if (item.mQ("ConcatPartyUInfo") && !item.mx())
			{
				GM(item.mJ());
			}
			else if (item.mQ("ConcatPartyVInfo") && !item.mx())
			{
				Gw(item.mJ());
			}
			else if (item.mQ("ConcatSuppPubInfo") && !item.mx())
			{
				GD(item.mJ());
			}
			else if (item.mQ("ConcatSuppPrivInfo") && !item.mx())
			{
				Gy(item.mJ());
			}
			else if (item.mQ("ConcatHashAlgorithm"))
			{
				if (item.mx())
				{
					string text = concatHashAlgorithm.F();
					return text;
				}

				concatHashAlgorithm.M(item.mJ());
			}
			else if (item.mQ("UseInternalSecurityAPI"))
			{
				if (item.mx())
				{
					string text = bja.ToString() ?? "";
					return text;
				}

				// The setting is stored inverted through `GT`, so setting it true passes false to
				// `GT`.
				GT(!item.mh());
			}
			else if (item.mQ("ECDSASignatureFormat"))
			{
				if (item.mx())
				{
					string text = ecdsaSignatureFormat.ToString() ?? "";
					return text;
				}

				ecdsaSignatureFormat = item.mZ();
			}
			else if (!item.mx() && item.mQ("KDFOptionalInfo"))
			{
				Gi(item.mJ());
			}
			else if (!item.mx() && item.mQ("HMACOptionalInfo"))
			{
				GO(item.mJ());
			}
			else if (item.mQ("StrictKeyValidation"))
			{
				if (item.mx())
				{
					string text = n().ToString() ?? "";
					return text;
				}

				Gf(item.mh());
			}
			else if (item.mQ("EncryptionKeySize"))
			{
				if (item.mx())
				{
					string text = encryptionKeySize.ToString() ?? "";
					return text;
				}

				encryptionKeySize = item.mZ();
			}
			else if (item.mQ("HMACKeySize"))
			{
				if (item.mx())
				{
					string text = hmacKeySize.ToString() ?? "";
					return text;
				}

				hmacKeySize = item.mZ();
			}
			else if (!item.mx() && item.mQ("EdDSAContext"))
			{
				Ge(item.mJ());
			}
			else if (item.mQ("useECIESOldKeyDerivation"))
			{
				if (item.mx())
				{
					string text = useOldKeyDerivation.ToString() ?? "";
					return text;
				}

				useOldKeyDerivation = item.mh();
			}
			else if (item.mQ("UseAESGCM"))
			{
				if (item.mx())
				{
					string text = useAesGcm.ToString() ?? "";
					return text;
				}

				useAesGcm = item.mh();
			}
			else if (item.mQ("AESGCMUseAllZeroIV"))
			{
				if (item.mx())
				{
					string text = aesGcmUseAllZeroIV.ToString() ?? "";
					return text;
				}

				aesGcmUseAllZeroIV = item.mh();
			}
			else
			{
				return await BaseConfig(item);
			}

			return "";
		}

		public async Task Gp(string value)
		{
			int algorithm = ParseKeyAlgorithm(value);
			await GR(algorithm);
		}

		/// <summary>
		/// Generates a fresh key for the given algorithm number, loads it into a reset engine and
		/// stores it with private parts in `key`.
		/// </summary>
		public async Task GR(int value)
		{
			engine.D();
			try
			{
				dv keyData = xe.x(value, useCng ? 1 : 0);
				engine.p(keyData, useCng ? 1 : 0);
				key.n(keyData, true);
			}
			catch (CryptographicException ex)
			{
				throw new Jqo(ex);
			}
		}

		public async Task u()
		{
			z();
		}

		/// <summary>
		/// Verifies with `signerKey` or `signerCertificate`. Pure EdDSA verifies the whole input;
		/// other algorithms verify `hashSignature` against `hashValue`.
		/// </summary>
		public async Task<bool> j()
		{
			LoadVerificationKey(false);
			if (IsPureEdDsa())
			{
				return await VerifyDataAsync();
			}

			await PrepareHashAsync();
			return VerifyHash();
		}

		public async Task a()
		{
			Hj();
			CheckNotCng();
			await EncryptAsync();
		}

		public async Task g()
		{
			Hj();
			CheckNotCng();
			await DecryptAsync();
		}

		/// <summary>
		/// Derives a shared secret from `key` and `recipientKey`. Mode 13 uses the concat hash name
		/// and concat party and supplementary fields. Mode 12 passes `tlsLabel` and `tlsSeed` where
		/// other modes pass `prependSecret` and `appendSecret`. `hmacKey` is passed in every non-13
		/// mode.
		/// </summary>
		public async Task R()
		{
			dv keyData = new dv();
			LoadKey();
			if (recipientKey.R())
			{
				throw new Jqo(102, "No recipientKey specified.");
			}

			recipientKey.i(ref keyData, false);
			byte[] secret = null;
			try
			{
				if (secretDerivation == 13)
				{
					secret = engine.l(keyData, concatHashAlgorithm.F(), concatAlgorithmId.t(), concatPartyUInfo.t(), concatPartyVInfo.t(), concatSuppPubInfo.t(), concatSuppPrivInfo.t());
				}
				else
				{
					secret = engine.Y(keyData, secretDerivation, (secretDerivation == 12) ? tlsLabel.t() : prependSecret.t(), (secretDerivation == 12) ? tlsSeed.t() : appendSecret.t(), hmacKey.t());
				}
			}
			catch (CryptographicException ex)
			{
				throw new Jqo(ex);
			}

			sharedSecret.E(secret);
			// When `encodeData` is set, `sharedSecret` holds the `JLr.E` encoded form rather than
			// raw bytes.
			if (encodeData)
			{
				JLr.E(sharedSecret.t(), sharedSecret.L(), sharedSecret);
			}
		}

		/// <summary>
		/// Synchronous copy of `R` with identical key checks, mode selection and encoding.
		/// </summary>
		public void E()
		{
			dv keyData = new dv();
			LoadKey();
			if (recipientKey.R())
			{
				throw new Jqo(102, "No recipientKey specified.");
			}

			recipientKey.i(ref keyData, false);
			byte[] secret = null;
			try
			{
				if (secretDerivation == 13)
				{
					secret = engine.l(keyData, concatHashAlgorithm.F(), concatAlgorithmId.t(), concatPartyUInfo.t(), concatPartyVInfo.t(), concatSuppPubInfo.t(), concatSuppPrivInfo.t());
				}
				else
				{
					secret = engine.Y(keyData, secretDerivation, (secretDerivation == 12) ? tlsLabel.t() : prependSecret.t(), (secretDerivation == 12) ? tlsSeed.t() : appendSecret.t(), hmacKey.t());
				}
			}
			catch (CryptographicException ex)
			{
				throw new Jqo(ex);
			}

			sharedSecret.E(secret);
			if (encodeData)
			{
				JLr.E(sharedSecret.t(), sharedSecret.L(), sharedSecret);
			}
		}

		/// <summary>
		/// Setting a stream clears `hashValue`, so the next signing or verifying pass hashes this
		/// stream.
		/// </summary>
		public async Task Gl(JaJ value)
		{
			hashValue.H();
			inputStream = value;
		}

		public async Task GV(JaJ value)
		{
			outputStream = value;
		}

		/// <summary>
		/// Any failure while converting the certificate, of whatever kind, is reported as error
		/// 121.
		/// </summary>
		public static dv Gu(No certificate)
		{
			try
			{
				dv result = (dv)Na.j(certificate);
				return result;
			}
			catch (Exception)
			{
				throw new Jqo(121, "The specified certificate is not suitable for this operation.");
			}
		}

		/// <summary>
		/// Resets per-operation state: the engine, all three keys, the buffers, pre-hash and
		/// streams. Defaults after the reset include `hashAlgorithm` 2, which
		/// `GetHashAlgorithmName` maps to SHA256, KDF "KDF2" and `secretDerivation` 1.
		/// </summary>
		protected internal void z()
		{
			engine.D();
			key.g();
			signerKey.g();
			recipientKey.g();
			hashValue.H();
			hashSignature.H();
			sharedSecret.H();
			inputData.H();
			inputFile.H();
			outputFile.H();
			eciesEncryptionAlgorithm.H();
			GJ(false);
			CloseStreams();
			encryptionAlgorithm = 0;
			eciesMacAlgorithm = 2;
			kdf.M("KDF2");
			eciesHashAlgorithm = 2;
			secretDerivation = 1;
			hashAlgorithm = 2;
			totalBytes = 0L;
			processedBytes = 0L;
			encodeData = false;
			overwrite = false;
		}

		/// <summary>
		/// Loads the signing or decrypting key into the engine. The certificate is used only when
		/// one is set and `key.R()` is true; otherwise `key` supplies the data with private parts.
		/// Validation honors `strictKeyValidation`.
		/// </summary>
		private void LoadKey()
		{
			bool hasCertificate = keyCertificate != null;
			if (!hasCertificate && key.q())
			{
				throw new Jqo(102, "No Key specified.");
			}

			dv keyData = new dv();
			if (hasCertificate && key.R())
			{
				keyData = Gu(keyCertificate);
			}
			else
			{
				key.i(ref keyData, true);
			}

			try
			{
				keyData.L(strictKeyValidation);
				engine.p(keyData, useCng ? 1 : 0);
			}
			catch (CryptographicException ex)
			{
				throw new Jqo(ex);
			}
		}

		/// <summary>
		/// With `useRecipient` the recipient key is required and loaded. Otherwise
		/// `signerCertificate` is used when present and `signerKey.R()` is true, and `signerKey` is
		/// used in all other cases.
		/// </summary>
		private void LoadVerificationKey(bool useRecipient)
		{
			bool hasCertificate = signerCertificate != null;
			if (useRecipient && this.recipientKey.R())
			{
				throw new Jqo(102, "No RecipientKey specified.");
			}

			if (!useRecipient && !hasCertificate && signerKey.R())
			{
				throw new Jqo(102, "No SignerKey specified.");
			}

			dv keyData = new dv();
			if (useRecipient)
			{
				this.recipientKey.i(ref keyData, false);
			}
			else if (hasCertificate && signerKey.R())
			{
				keyData = Gu(signerCertificate);
			}
			else
			{
				signerKey.i(ref keyData, false);
			}

			try
			{
				keyData.L(strictKeyValidation);
				engine.p(keyData, useCng ? 1 : 0);
			}
			catch (CryptographicException ex)
			{
				throw new Jqo(ex);
			}
		}

		private void PrepareHash()
		{
			// Any input file, input data or stream forces a fresh hash. Only when none is set is
			// an existing `hashValue` reused, and if that is empty the call throws error 113.
			if (!(inputFile.L() <= 0 && inputData.L() <= 0) || inputStream != null)
			{
				ComputeHash(hashValue);
				if (encodeData)
				{
					// Stores the hash in encoded form, which is why `SignHash` and `VerifyHash`
					// decode `hashValue` through `JLr.i` when `encodeData` is set.
					JLr.E(hashValue.t(), hashValue.L(), hashValue);
				}
			}
			else if (!(hashValue.L() > 0))
			{
				throw new Jqo(113, "Input data or HashValue must be specified.");
			}
		}

		private async Task PrepareHashAsync()
		{
			if (!(inputFile.L() <= 0 && inputData.L() <= 0) || inputStream != null)
			{
				await ComputeHashAsync(hashValue);
				if (encodeData)
				{
					JLr.E(hashValue.t(), hashValue.L(), hashValue);
				}
			}
			else if (!(hashValue.L() > 0))
			{
				throw new Jqo(113, "Input data or HashValue must be specified.");
			}
		}

		/// <summary>
		/// Resets the byte counters. Input precedence is caller stream, then input file, then
		/// in-memory input data. Output precedence is caller stream, then output file, then an
		/// in-memory `Jae`.
		/// </summary>
		private void OpenStreams()
		{
			totalBytes = (processedBytes = 0L);
			// The overwrite check applies only when output goes to a named file rather than a
			// caller stream.
			if (outputStream == null && outputFile.L() > 0 && !overwrite && JLr.i(outputFile.F()))
			{
				throw new Jqo(111, "OutputFile already exists and Overwrite is False.");
			}

			// Streams opened here are always closed afterwards. Caller streams are closed only
			// according to the `close...AfterProcessing` settings.
			closeInput = closeOutput = false;
			bool fromFile = false;
			if (inputStream == null)
			{
				closeInput = true;
				if (inputFile.L() > 0)
				{
					fromFile = true;
					try
					{
						inputStream = new Jaw(inputFile.F());
					}
					catch (FileNotFoundException ex)
					{
						throw new Jqo(305, "An I/O exception has occurred: " + Jqo.B(ex));
					}
				}
				else
				{
					inputStream = new JaB(inputData.t());
				}
			}
			else
			{
				closeInput = closeInputStreamAfterProcessing;
			}

			try
			{
				if (fromFile)
				{
					totalBytes = JLr.V(inputFile.F());
				}
				else
				{
					totalBytes = inputStream.Qe();
				}
			}
			catch (Exception)
			{
				// An unknown length makes `wG` report -1 as the percentage instead of computing
				// one.
				totalBytes = -1L;
			}

			if (outputStream == null)
			{
				closeOutput = true;
				if (outputFile.L() > 0)
				{
					try
					{
						outputStream = new Jad(outputFile.F());
					}
					catch (FileNotFoundException ex2)
					{
						throw new Jqo(306, "An I/O exception has occurred: " + Jqo.B(ex2));
					}
				}
				else
				{
					outputStream = new Jae();
				}
			}
			else
			{
				closeOutput = closeOutputStreamAfterProcessing;
			}
		}

		/// <summary>
		/// Nulls each stream it closes so the next `OpenStreams` opens new ones. A caller stream
		/// that is not closed stays set for reuse.
		/// </summary>
		private void CloseStreams()
		{
			try
			{
				if (closeInput && inputStream != null)
				{
					inputStream.QN();
					inputStream = null;
				}

				if (closeOutput && outputStream != null)
				{
					// Output collected in memory is copied to `outputData` before the stream is
					// closed.
					if (outputStream is Jae)
					{
						outputData.E(((Jae)outputStream).i());
					}

					outputStream.QN();
					outputStream = null;
				}
			}
			catch (IOException)
			{
				throw new Jqo(304, "Error writing data.");
			}
		}

		/// <summary>
		/// Hashes the opened input with the algorithm chosen by `GetHashAlgorithmName`, reading
		/// 262144-byte chunks. I/O failures become error 104 and cryptographic failures error 106.
		/// Streams are closed on every exit.
		/// </summary>
		private void ComputeHash(JoP result)
		{
			string algorithm = GetHashAlgorithmName(hashAlgorithm);
			byte[] buffer = new byte[262144];
			int count = 0;
			xe hasher = new xe();
			OpenStreams();
			try
			{
				hasher.P(algorithm);
				do
				{
					count = inputStream.Wd(buffer);
					if (count > 0)
					{
						hasher.x(buffer, 0, count, false);
					}

					// Also called with the final zero count, which `wG` ignores.
					wG(count);
				}
				while (count > 0);
				// An empty final call completes the hash before `hasher.P()` reads the digest.
				hasher.x(bil, 0, 0, true);
				result.E(hasher.P());
			}
			catch (IOException ex)
			{
				throw new Jqo(104, "An I/O exception has occurred: " + Jqo.B(ex));
			}
			catch (CryptographicException ex2)
			{
				throw new Jqo(106, Jqo.B(ex2));
			}
			finally
			{
				CloseStreams();
			}
		}

		private async Task ComputeHashAsync(JoP result)
		{
			string algorithm = GetHashAlgorithmName(hashAlgorithm);
			byte[] buffer = new byte[262144];
			int count = 0;
			xe hasher = new xe();
			OpenStreams();
			try
			{
				hasher.P(algorithm);
				do
				{
					count = await inputStream.WG(buffer);
					if (count > 0)
					{
						hasher.x(buffer, 0, count, false);
					}

					wG(count);
				}
				while (count > 0);
				hasher.x(bil, 0, 0, true);
				result.E(hasher.P());
			}
			catch (IOException ex)
			{
				throw new Jqo(104, "An I/O exception has occurred: " + Jqo.B(ex));
			}
			catch (CryptographicException ex2)
			{
				throw new Jqo(106, Jqo.B(ex2));
			}
			finally
			{
				CloseStreams();
			}
		}

		/// <summary>
		/// Signs the bytes of `hashValue` with the loaded key. EdDSA keys (algorithms 3 and 4) use
		/// `usePreHash` and `edDsaContext`; other keys use `ecdsaSignatureFormat`.
		/// </summary>
		private void SignHash()
		{
			JoP hash = new JoP();
			hashSignature.H();
			if (encodeData)
			{
				JLr.i(hashValue.F(), hash);
			}
			else
			{
				hash.V(hashValue.t(), hashValue.L());
			}

			try
			{
				if (IsEdDsa())
				{
					Hj();
					CheckNotCng();
					hashSignature.E(engine.w(hash.t(), usePreHash, edDsaContext.t()));
				}
				else
				{
					hashSignature.E(engine.R(hash.t(), ecdsaSignatureFormat));
				}
			}
			catch (CryptographicException ex)
			{
				throw new Jqo(ex);
			}

			if (encodeData)
			{
				JLr.E(hashSignature.t(), hashSignature.L(), hashSignature);
			}
		}

		/// <summary>
		/// Requires a non-empty `hashSignature`. When `encodeData` is set, both the hash and the
		/// signature are decoded from text before verification.
		/// </summary>
		private bool VerifyHash()
		{
			JoP hash = new JoP();
			JoP signature = new JoP();
			if (!(hashSignature.L() > 0))
			{
				throw new Jqo(124, "HashSignature must be specified.");
			}

			if (encodeData)
			{
				JLr.i(hashValue.F(), hash);
				JLr.i(hashSignature.F(), signature);
			}
			else
			{
				hash.V(hashValue.t(), hashValue.L());
				signature.V(hashSignature.t(), hashSignature.L());
			}

			try
			{
				if (IsEdDsa())
				{
					Hj();
					CheckNotCng();
					return engine.n(hash.t(), signature.t(), usePreHash, edDsaContext.t());
				}

				return engine.V(hash.t(), signature.t());
			}
			catch (CryptographicException ex)
			{
				throw new Jqo(ex);
			}
		}

		/// <summary>
		/// Pure EdDSA path: reads the entire input into memory and signs it with pre-hash off.
		/// Memory use therefore grows with the input size.
		/// </summary>
		private void SignData()
		{
			Hj();
			CheckNotCng();
			hashSignature.H();
			JoP data = new JoP();
			OpenStreams();
			JLr.E(inputStream, data);
			try
			{
				hashSignature.E(engine.w(data.t(), false, edDsaContext.t()));
				if (encodeData)
				{
					JLr.E(hashSignature.t(), hashSignature.L(), hashSignature);
				}
			}
			catch (CryptographicException ex)
			{
				throw new Jqo(ex);
			}
			finally
			{
				CloseStreams();
			}
		}

		private async Task SignDataAsync()
		{
			Hj();
			CheckNotCng();
			hashSignature.H();
			JoP data = new JoP();
			OpenStreams();
			await JLr.S(inputStream, data);
			try
			{
				hashSignature.E(engine.w(data.t(), false, edDsaContext.t()));
				if (encodeData)
				{
					JLr.E(hashSignature.t(), hashSignature.L(), hashSignature);
				}
			}
			catch (CryptographicException ex)
			{
				throw new Jqo(ex);
			}
			finally
			{
				CloseStreams();
			}
		}

		/// <summary>
		/// Decodes `hashSignature` when `encodeData` is set, reads all input into memory and
		/// verifies it with pre-hash off and the current `edDsaContext`.
		/// </summary>
		private async Task<bool> VerifyDataAsync()
		{
			Hj();
			CheckNotCng();
			JoP data = new JoP();
			JoP signature = new JoP();
			LoadVerificationKey(false);
			if (!(hashSignature.L() > 0))
			{
				throw new Jqo(124, "HashSignature must be specified.");
			}

			if (encodeData)
			{
				JLr.i(hashSignature.F(), signature);
			}
			else
			{
				signature.V(hashSignature.t(), hashSignature.L());
			}

			try
			{
				OpenStreams();
				await JLr.S(inputStream, data);
				return engine.n(data.t(), signature.t(), false, edDsaContext.t());
			}
			catch (CryptographicException ex)
			{
				throw new Jqo(ex);
			}
			finally
			{
				CloseStreams();
			}
		}

		/// <summary>
		/// Maps `kdf` to the number passed to the cipher: "KDF2" gives 1 and "KDF1" gives 0. Any
		/// other value throws error 101.
		/// </summary>
		private int GetKdf()
		{
			if (kdf.wj("KDF2"))
			{
				return 1;
			}

			if (kdf.wj("KDF1"))
			{
				return 0;
			}

			throw new Jqo(101, "Unsupported KDF.");
		}

		/// <summary>
		/// Configures `cipher` and streams the input through it to the output. Encoded output is
		/// written only when encrypting; when decrypting with `encodeData` set, the input is
		/// decoded before the cipher sees it.
		/// </summary>
		private async Task ProcessEciesAsync(bool encrypt, dr cipher)
		{
			JoP decoded = new JoP();
			JoP buffer = new JoP();
			try
			{
				int mode = encryptionAlgorithm;
				// `useAesGcm` turns the default algorithm 0 into mode 3; other algorithms are left
				// unchanged.
				if (useAesGcm && encryptionAlgorithm == 0)
				{
					mode = 3;
				}

				OpenStreams();
				int kdfId = GetKdf();
				cipher.a(eciesEncryptionAlgorithm.t(), encryptionKeySize, hmacKeySize, mode, eciesHashAlgorithm, eciesMacAlgorithm, hmacOptionalInfo.t(), kdfId, kdfOptionalInfo.t(), false, encrypt, useOldKeyDerivation, aesGcmUseAllZeroIV);
				byte[] result;
				// Mode 2 is processed in one shot: the whole input is buffered, passed to
				// `cipher.M` or `cipher.z`, and written once.
				if (mode == 2)
				{
					await JLr.S(inputStream, buffer);
					if (encrypt)
					{
						result = cipher.M(buffer.t());
						await WriteOutputAsync(result, encodeData, outputStream);
					}
					else
					{
						// In one-shot decryption the buffered text is decoded as a whole through
						// `JLr.i`.
						if (encodeData)
						{
							decoded.wb(buffer);
							buffer.H();
							JLr.i(decoded.F(), buffer);
						}

						result = cipher.z(buffer.t());
						await WriteOutputAsync(result, false, outputStream);
					}

					return;
				}

				buffer.wv(262144);
				byte[] chunk = buffer.t();
				int count;
				do
				{
					count = await inputStream.WG(chunk);
					if (count > 0)
					{
						if (encrypt)
						{
							result = cipher.S(chunk, 0, count);
							await WriteOutputAsync(result, encodeData, outputStream);
						}
						else
						{
							byte[] data;
							// In chunked decryption each chunk is decoded on its own through
							// `JLr.F`, and `count` is updated to the decoded length.
							if (encodeData)
							{
								decoded.H();
								JLr.F(chunk, 0, count, decoded);
								data = decoded.t();
								count = decoded.L();
							}
							else
							{
								data = chunk;
							}

							result = cipher.g(data, 0, count);
							await WriteOutputAsync(result, false, outputStream);
						}
					}
				}
				while (count > 0);

				if (encrypt)
				{
					result = cipher.B();
				}
				else
				{
					result = cipher.D();
				}

				// The final block from `cipher.B` or `cipher.D` is encoded only when encrypting
				// with `encodeData` set.
				await WriteOutputAsync(result, encrypt && encodeData, outputStream);
			}
			catch (IOException ex)
			{
				throw new Jqo(104, "An I/O exception has occurred: " + Jqo.B(ex));
			}
			catch (CryptographicException ex2)
			{
				throw new Jqo(ex2);
			}
			finally
			{
				CloseStreams();
			}
		}

		private async Task WriteOutputAsync(byte[] data, bool encode, JaJ stream)
		{
			if (encode)
			{
				JoP encoded = new JoP();
				JLr.E(data, data.Length, encoded);
				await stream.Al(encoded.t(), 0, encoded.L());
			}
			else
			{
				await stream.Al(data, 0, data.Length);
			}
		}

		/// <summary>
		/// Encryption needs only `recipientKey` and never reads `key` or a certificate. It throws
		/// error 102 when no recipient key is set.
		/// </summary>
		private async Task EncryptAsync()
		{
			Hj();
			CheckNotCng();
			dr cipher = new dr();
			if (recipientKey.R())
			{
				throw new Jqo(102, "No recipientKey specified.");
			}

			dv keyData = new dv();
			recipientKey.i(ref keyData, false);
			try
			{
				cipher.S(keyData);
			}
			catch (CryptographicException ex)
			{
				throw new Jqo(ex);
			}

			await ProcessEciesAsync(true, cipher);
		}

		/// <summary>
		/// Decryption selects the private key the same way as `LoadKey`, but passes it to the
		/// cipher instead of the engine.
		/// </summary>
		private async Task DecryptAsync()
		{
			Hj();
			CheckNotCng();
			dr cipher = new dr();
			bool hasCertificate = keyCertificate != null;
			if (!hasCertificate && key.q())
			{
				throw new Jqo(102, "No Key specified.");
			}

			dv keyData = new dv();
			if (hasCertificate && key.R())
			{
				keyData = Gu(keyCertificate);
			}
			else
			{
				key.i(ref keyData, true);
			}

			try
			{
				cipher.S(keyData);
			}
			catch (CryptographicException ex)
			{
				throw new Jqo(ex);
			}

			await ProcessEciesAsync(false, cipher);
		}

		private string GetHashAlgorithmName(int algorithm)
		{
			int keyAlgorithm = F();
			// For EdDSA with pre-hash on, the digest is fixed by the key algorithm: SHA512 for
			// algorithm 3 and SHAKE256 for algorithm 4. `hashAlgorithm` is ignored in that case.
			if (keyAlgorithm == 3 && X())
			{
				return "SHA512";
			}

			if (keyAlgorithm == 4 && X())
			{
				return "SHAKE256";
			}

			switch (algorithm)
			{
				case 0:
					return "SHA1";
				case 1:
					return "SHA224";
				case 2:
					return "SHA256";
				case 3:
					return "SHA384";
				case 4:
					return "SHA512";
				case 5:
					return "MD2";
				case 6:
					return "MD4";
				case 7:
					return "MD5";
				case 8:
					return "MD5SHA1";
				case 9:
					return "RIPEMD160";
				default:
					// An unknown number yields an empty name, which is handed to `hasher.P`
					// unchanged.
					return "";
			}
		}

		private int ParseKeyAlgorithm(string name)
		{
			int algorithm = dv.UO(name);
			if (algorithm == -1)
			{
				throw new Jqo(101, "Invalid key algorithm.");
			}

			return algorithm;
		}

		/// <summary>
		/// Algorithms 3 and 5 report curve25519, and 4 and 6 report curve448. All other algorithms
		/// take their name from `dv.Ub`.
		/// </summary>
		private string GetCurveName()
		{
			int algorithm = F();
			switch (algorithm)
			{
				case 3:
				case 5:
					return "curve25519";
				case 4:
				case 6:
					return "curve448";
			}

			return dv.Ub(algorithm);
		}

		/// <summary>
		/// Stores the string as is unless its first two characters both pass `JLr.B`; in that case
		/// it is replaced by the result of `JLr.i`.
		/// </summary>
		private void SetBytes(string value, JoP target)
		{
			target.M(value);
			if (target.L() >= 2 && JLr.B(target.wM(0)) && JLr.B(target.wM(1)))
			{
				target.H();
				JLr.i(value, target);
			}
		}

		private bool IsEdDsa()
		{
			int algorithm = F();
			if (algorithm != 3)
			{
				return algorithm == 4;
			}

			return true;
		}

		/// <summary>
		/// True only for algorithm 3 or 4 with pre-hash off, which is the case where whole data is
		/// signed instead of a hash.
		/// </summary>
		private bool IsPureEdDsa()
		{
			if (IsEdDsa())
			{
				return !X();
			}

			return false;
		}

		/// <summary>
		/// Throws when `biq` is set. It guards EdDSA, ECIES and EdDSA-context calls.
		/// </summary>
		internal void Hj()
		{
			if (biq)
			{
				throw new Jqo("FIPS does not support this algorithm.");
			}
		}

		private void CheckNotCng()
		{
			if (useCng)
			{
				throw new Jqo(702, "Function not available in CNG.");
			}
		}

		/// <summary>
		/// Adds `count` to the running total and reports a percentage capped at 100. For example,
		/// 262144 bytes out of 1048576 gives 25. With an unknown total the percentage is -1. Zero
		/// or negative counts report nothing.
		/// </summary>
		public void wG(long count)
		{
			if (!(count > 0))
			{
				return;
			}

			processedBytes += count;
			int percent = -1;
			if (totalBytes > 0)
			{
				percent = (int)(processedBytes * 100 / totalBytes);
				if (percent > 100)
				{
					percent = 100;
				}
			}

			P(processedBytes, percent);
		}

		public override void FireError(int code, string description)
		{
			if (events != null)
			{
				events.v(code, description);
			}
		}

		/// <summary>
		/// Forwards progress to the owner when one was given to the constructor.
		/// </summary>
		public void P(long bytesProcessed, int percentProcessed)
		{
			if (events != null)
			{
				events.c(bytesProcessed, percentProcessed);
			}
		}

		private Task<string> BaseConfig(Jqu item)
		{
			return base.U(item);
		}
	}
}
