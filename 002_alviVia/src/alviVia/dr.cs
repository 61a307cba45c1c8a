/*
 * Implements ECDSA signing and verification over caller-supplied curve values, Ed25519 and Ed448
 * signing in plain, context and prehash forms, shared-secret derivation with TLS, concatenation
 * and other KDFs, and ECIES encryption, all on the key held in key. The public entry points j, J,
 * a and f send keys for which key.nA() holds to r and V, and all other keys to SignHash and
 * VerifyHash. ECIES is stateful: a must be called first to pick the algorithms and, when
 * encrypting, to derive keys from a fresh ephemeral pair. M and z then handle a whole message, or
 * S then B encrypt it in pieces and g then D decrypt it, with partial blocks carried in pending
 * between calls. B clears transform, mac and pending, so each new encryption needs another call to
 * a.
 */
using System;
using System.Security.Cryptography;

namespace alviVia {
	/// <summary>
	/// All state lives in the fields below, and the ECIES fields are shared between a and the
	/// streaming methods, so one instance carries one ECIES message at a time.
	/// </summary>
	internal sealed class dr : AsymmetricAlgorithm {
		/// <summary>
		/// Cipher selectors stored in encryptionAlgorithm. SetupKeys maps 0 and 1 to CBC ciphers
		/// and 3 to GCM. With 2 it produces a keystream that XorEncrypt and XorDecrypt apply
		/// directly instead of a transform.
		/// </summary>
		private const int EncAes = 0;
		private const int Enc3Des = 1;
		private const int EncXor = 2;
		private const int EncAesGcm = 3;

		/// <summary>
		/// Set by a. kdfSharedInfo is the other-info input to Kdf or KdfTruncated for the non-GCM
		/// ciphers, and ComputeMac feeds macSharedInfo into the MAC before the tag is read.
		/// </summary>
		private byte[] kdfSharedInfo;
		private byte[] macSharedInfo;
		/// <summary>
		/// Caller IV for the CBC ciphers; when it is null or empty, SetupKeys allocates one
		/// instead.
		/// </summary>
		private byte[] iv;
		/// <summary>
		/// Built by SetupKeys. S, B, g and D all need it set, and B sets it back to null after the
		/// final block.
		/// </summary>
		private ICryptoTransform transform;
		/// <summary>
		/// Chosen in a from macAlgorithm 0 to 5. a does not assign it for GCM, whose tag comes from
		/// the transform.
		/// </summary>
		private tP mac;
		/// <summary>
		/// When encrypting, this is the serialized ephemeral public key still waiting to be written
		/// at the front of the output, and S or B emits it. When decrypting, it holds the sender
		/// key bytes g has gathered so far.
		/// </summary>
		private byte[] ephemeralKey;
		/// <summary>
		/// Bytes held back between streaming calls. When encrypting this is a partial block; when
		/// decrypting it holds at least the tag plus one block, so that D can check and finish
		/// them.
		/// </summary>
		private byte[] pending;
		/// <summary>
		/// Expected length of the sender key at the front of a ciphertext. a computes it for
		/// decryption, and XorEncrypt sets it to the generated key length.
		/// </summary>
		private int publicKeyLength;
		private dv key = new dv();
		/// <summary>
		/// At 0, r and s are written as two fixed-length halves; any other value passes them to
		/// dL.US. A value of 1 also enables the reduceHash branch in SignHash.
		/// </summary>
		private int signatureFormat = 0;
		/// <summary>
		/// Passed to L by S and Validate, and both throw when L returns false.
		/// </summary>
		private bool strictKeyCheck = false;
		private bool reduceHash = false;
		/// <summary>
		/// Index 0 to 4 into the hash list in SetupKeys, set by a.
		/// </summary>
		private int hashAlgorithm = 0;
		private int encryptionAlgorithm = 0;
		/// <summary>
		/// Bit length passed to dL.d for AES and AES-GCM; 3DES ignores it and uses 192.
		/// </summary>
		private int keyLength = 256;
		/// <summary>
		/// When 0, SetupKeys takes the MAC key length from the MAC, or uses 16 bytes for GCM;
		/// otherwise it uses this value divided by 8.
		/// </summary>
		private int macKeyLength = 0;
		private PaddingMode paddingMode = PaddingMode.PKCS7;
		/// <summary>
		/// At 0, Kdf and KdfTruncated count from 0; any other value counts from 1. The number of
		/// blocks is the same either way.
		/// </summary>
		private int kdfCounterStart = 0;
		private bool cofactor = false;
		/// <summary>
		/// Controls three things at once: prepending the public key to the shared secret before the
		/// non-GCM KDF, the key split order for XOR, and appending a length field in ComputeMac.
		/// </summary>
		private bool includeEphemeralKey = true;
		/// <summary>
		/// alternateKdf makes SetupKeys use KdfTruncated instead of Kdf for the non-GCM ciphers.
		/// noMacKey makes it skip copying a MAC key out of the KDF output.
		/// </summary>
		private bool alternateKdf = false;
		private bool noMacKey = false;

		public dr() {
		}

		/// <summary>
		/// Selects the ECDSA signature encoding used by SignHash; see signatureFormat.
		/// </summary>
		public void n(int value) {
			signatureFormat = value;
		}

		/// <summary>
		/// Sets key.I, which E and a pass to dv.UY when they generate a key of the same kind.
		/// </summary>
		public void i(int value) {
			key.I = value;
		}

		public override void FromXmlString(string xmlString) {
		}

		public override string ToXmlString(bool includePrivateParameters) {
			return "";
		}

		/// <summary>
		/// Returns the live key object, not a new one, so changes made through it affect this
		/// instance.
		/// </summary>
		public dv M() {
			return key;
		}

		/// <summary>
		/// When key.M() is false, a key is made from key.I and stored first, so later calls see the
		/// same key. The result is a separate dv on which E is called with the stored key and
		/// includePrivate.
		/// </summary>
		public dv E(bool includePrivate) {
			if (!key.M()) {
				key = dv.UY(key.I);
			}
			dv copy = new dv();
			copy.E(key, includePrivate);
			return copy;
		}

		/// <summary>
		/// Parameters that fail L under strictKeyCheck throw before key is touched, so a rejected
		/// call leaves the current key in place.
		/// </summary>
		public void S(dv parameters) {
			if (!parameters.L(strictKeyCheck)) throw new CryptographicException("Specified ECC parameters are invalid.");
			key.E(parameters, true);
		}

		/// <summary>
		/// Signs raw data. Keys for which key.nA() holds go to r unhashed with an empty context;
		/// all others are hashed with LN and signed by a.
		/// </summary>
		public byte[] j(byte[] data) {
			if (key.nA()) {
				return r(data, false, EmptyBuffer);
			} else {
				HashAlgorithm hash = new LN();
				return a(hash.ComputeHash(data));
			}
		}

		/// <summary>
		/// Mirror of j for verification: the same key test chooses either V, or LN hashing followed
		/// by f.
		/// </summary>
		public bool J(byte[] data, byte[] signature) {
			if (key.nA()) return V(data, signature, false, EmptyBuffer); else {
				HashAlgorithm hash = new LN();
				return f(hash.ComputeHash(data), signature);
			}
		}

		/// <summary>
		/// Signs a precomputed hash. For keys routed to r, the hash is treated as prehashed input,
		/// which the ph routines require to be 64 bytes. Otherwise A, dbq and U must all be present
		/// before SignHash runs.
		/// </summary>
		public byte[] a(byte[] hash) {
			if (key.nA()) return r(hash, true, EmptyBuffer);
			if (hash == null) throw new ArgumentNullException("rgbHash");
			if (key.A == null || key.dbq == null) throw new CryptographicException("Specified ECC parameters are invalid.");
			if (key.U == null) throw new CryptographicException("Cannot sign without a private key.");
			return SignHash(hash);
		}

		/// <summary>
		/// Null inputs and missing public coordinates throw here; a signature that fails the checks
		/// in VerifyHash returns false instead.
		/// </summary>
		public bool f(byte[] hash, byte[] signature) {
			if (key.nA()) return V(hash, signature, true, EmptyBuffer);
			if (hash == null) throw new ArgumentNullException("rgbHash");
			if (signature == null) throw new ArgumentNullException("rgbSignature");
			if (key.A == null || key.dbq == null) throw new CryptographicException("Specified ECC parameters are invalid.");
			return VerifyHash(hash, signature);
		}

		/// <summary>
		/// method selects the derivation inside DeriveSecret.
		/// </summary>
		public byte[] E(dv peer, int method, byte[] label, byte[] seed, byte[] extra) {
			return DeriveSecret(peer, method, label, seed, extra);
		}

		public byte[] v(dv peer, string hashName, byte[] algorithmId, byte[] partyUInfo, byte[] partyVInfo, byte[] suppPubInfo, byte[] suppPrivInfo) {
			// A null or empty hash name falls back to SHA256 before dL.F resolves it inside
			// DeriveConcatKdf.
			if (hashName == null || hashName.Length == 0) hashName = "SHA256";
			return DeriveConcatKdf(peer, hashName, algorithmId, partyUInfo, partyVInfo, suppPubInfo, suppPrivInfo);
		}

		public override string SignatureAlgorithm {
			get {
				return "ECDsa";
			}
		}

		public override string KeyExchangeAlgorithm {
			get {
				return null;
			}
		}


		~dr() {
		}

		protected override void Dispose(bool disposing) {
		}

		// Make sure parameters are good
		private void Validate() {
			// The curve object is checked before the key, so a missing curve is reported as bad
			// curve parameters rather than as an invalid key.
			if (key.V() == null || !key.V().D()) throw new CryptographicException("Invalid curve parameters");
			if (!key.L(strictKeyCheck)) throw new CryptographicException("The key is invalid");
		}


		// Sign Hash (by D)
		private byte[] SignHash(byte[] hash) {
			gh curve = key.V();
			byte[] orderData = curve.dcv;
			byte[] primeData = curve.dct;
			byte[] privateKey = key.U;
			byte[] aData = curve.O;
			byte[] bData = curve.y;
			byte[] gxData = curve.dcu;
			byte[] gyData = curve.c;
			int curveSize = curve.Q;
			int fieldType = curve.dcz;
			// Any absent or empty curve value, or an absent private key, stops signing here,
			// before Validate runs its own checks.
			if (orderData == null || orderData.Length == 0 || primeData == null || primeData.Length == 0 || privateKey == null || privateKey.Length == 0 || aData == null || aData.Length == 0 || bData == null || bData.Length == 0 || gxData == null || gxData.Length == 0 || gyData == null || gyData.Length == 0) {
				throw new CryptographicException("Bad key material.");
			}

			Validate();

			tY e = new tY();
			tY x = new tY();
			tY y = new tY();
			tY curveA = new tY();
			tY curveB = new tY();
			tY order = new tY();
			tY prime = new tY();
			tY d = new tY();
			tY sigR = new tY();
			tY sigS = new tY();
			tY x1 = new tY();
			tY y1 = new tY();
			tY nonce = new tY();
			tY nonceInverse = new tY();
			tY tmp = new tY();

			// Prepare for signing
			tY.j(primeData, 0, primeData.Length, prime);
			// Prime and order are loaded from raw bytes, while the generator and the curve
			// coefficients go through gh.M together with the prime.
			tY.j(orderData, 0, orderData.Length, order);
			gh.M(gxData, prime, ref x);
			gh.M(gyData, prime, ref y);
			gh.M(aData, prime, ref curveA);
			gh.M(bData, prime, ref curveB);

			// Rounds the value from tY.t(order) up to whole bytes: 256 gives 32 and 521 gives 66.
			// This size fixes the length of r and s in the output.
			int size = (tY.t(order) + 7) >> 3;
			tY.j(hash, 0, hash.Length, e);
			tY.j(privateKey, 0, privateKey.Length, d);
			// With signatureFormat 1 and reduceHash set, e is reduced by the order when tY.P holds
			// for it. Every other combination takes the branch below.
			if (signatureFormat == 1 && reduceHash) {
				if (tY.P(e, order)) {
					tY.Z(e, order, ref tmp);
					tY.D(ref e, tmp);
				}
			} else {
				// In all other cases, "padding" of hash to order bit length
				int diff = (hash.Length << 3) - tY.t(order);
				// diff compares the hash length in bits with tY.t(order). A 64-byte hash with a
				// value of 256 gives 512 − 256 = 256, which is passed to tY.a; a 32-byte hash
				// gives 0, and e is left as is.
				if (diff > 0) {
					tY.a(e, diff);
				}
			}

			// Draws a new random nonce whenever the check on sigR at the loop end holds, so a
			// rejected r is never used in a signature.
			do {
				// Generate a random k
				tY.Y(nonce, (size + 3) >> 2);
				// (size + 3) >> 2 sets the length passed to tY.Y: size 32 gives 8 and size 66
				// gives 17. The draw is reduced by the order, and tY.k(tmp) then decides between
				// tY.r and copying tmp into nonce.
				tY.Z(nonce, order, ref tmp);
				if (tY.k(tmp)) tY.r(tmp, 1u, nonce); else tY.D(ref nonce, tmp);

				// The curve's field-type code picks one of two scalar multiplication routines,
				// each with its own argument order. Any other code throws before a signature is
				// produced.
				if (fieldType == 24577) gS.I(x, y, prime, curveA, nonce, curveSize, ref x1, ref y1); else if (fieldType == 24578) gS.b(x, y, curveA, curveB, prime, nonce, curveSize, ref x1, ref y1); else throw new CryptographicException("Unsupported field");

				// r = k * G (mod n)
				tY.Z(x1, order, ref sigR);
			} while (tY.k(sigR));

			// s = k^-1 * (z + r * d) (mod n)
			tY.w(nonce, order, ref tmp, ref nonceInverse);
			// These four steps evaluate the formula above, reusing y1 and x1 as scratch, with the
			// nonce inverse coming from tY.w.
			tY.h(d, sigR, ref y1);
			tY.x(y1, e, x1);
			tY.h(x1, nonceInverse, ref y1);
			tY.Z(y1, order, ref sigS);

			// Both halves use the size derived from the order. In the default format r takes the
			// first size bytes and s the rest, so size 32 gives 32 + 32 = 64 bytes.
			byte[] b1 = gS.X(sigR, size);
			byte[] b2 = gS.X(sigS, size);

			byte[] signature;
			if (signatureFormat == 0) {
				signature = new byte[b1.Length + b2.Length];
				Array.Copy(b1, 0, signature, 0, b1.Length);
				Array.Copy(b2, 0, signature, b1.Length, b2.Length);
			} else {
				// Non-zero formats hand both halves to dL.US. VerifyHash accepts either form
				// because it tries dL.UO first.
				signature = dL.US(b1, b2);
			}

			return signature;
		}

		// Verify Signature and Hash (by Q)
		private bool VerifyHash(byte[] hash, byte[] signature) {
			gh curve = key.V();
			// Validate parameters
			Validate();

			// Convert signature
			wC sig = new wC();
			// If dL.UO cannot parse the signature, the bytes are taken as r followed by s and
			// split at the midpoint. A 64-byte signature gives 32 and 32, a 65-byte one gives 32
			// and 33, and an empty one returns false.
			bool isEncoded = dL.UO(signature, sig);
			if (!isEncoded) {
				int half = signature.Length >> 1;
				int rest = signature.Length - half;
				if (rest <= 0) return false;
				sig.d = new byte[half];
				sig.w = new byte[rest];
				Array.Copy(signature, 0, sig.d, 0, half);
				Array.Copy(signature, half, sig.w, 0, rest);
			}

			byte[] orderData = curve.dcv;
			byte[] primeData = curve.dct;
			byte[] aData = curve.O;
			byte[] bData = curve.y;
			byte[] gxData = curve.dcu;
			byte[] gyData = curve.c;
			byte[] qxData = key.A;
			byte[] qyData = key.dbq;
			int curveSize = curve.Q;
			int fieldType = curve.dcz;

			// Unlike SignHash, this check requires the public coordinates and does not need the
			// private key.
			if (orderData == null || orderData.Length == 0 || primeData == null || primeData.Length == 0 || aData == null || aData.Length == 0 || bData == null || bData.Length == 0 || gxData == null || gxData.Length == 0 || gyData == null || gyData.Length == 0 || qxData == null || qxData.Length == 0 || qyData == null || qyData.Length == 0) {
				throw new CryptographicException("Bad key material.");
			}

			// get curve parameters
			tY e = new tY();
			tY x = new tY(), y = new tY(), curveA = new tY(), curveB = new tY(), order = new tY(), prime = new tY();
			tY qx = new tY(), qy = new tY(), sigR = new tY(), sigS = new tY(), w = new tY();
			tY x1 = new tY(), y1 = new tY(), x2 = new tY(), y2 = new tY(), u1 = new tY(), u2 = new tY(), tmp = new tY();
			tY.j(primeData, 0, primeData.Length, prime);
			tY.j(orderData, 0, orderData.Length, order);
			gh.M(gxData, prime, ref x);
			gh.M(gyData, prime, ref y);
			gh.M(aData, prime, ref curveA);
			gh.M(bData, prime, ref curveB);
			// size here is derived from the prime, not the order. Public coordinates longer than
			// that many bytes make verification return false rather than being reduced.
			int size = (tY.t(prime) + 7) >> 3;
			if (qxData.Length > size || qyData.Length > size) return false;
			gh.M(qxData, prime, ref qx);
			gh.M(qyData, prime, ref qy);

			tY.j(hash, 0, hash.Length, e);
			tY.j(sig.d, 0, sig.d.Length, sigR);
			tY.j(sig.w, 0, sig.w.Length, sigS);
			// The hash adjustment mirrors SignHash, but here the reduce branch is chosen by the
			// signature having arrived in split form.
			if (!isEncoded && reduceHash) {
				if (tY.P(e, order)) {
					tY.Z(e, order, ref tmp);
					tY.D(ref e, tmp);
				}
			} else {
				// In all other cases, "padding" of hash to order bit length
				int diff = (hash.Length << 3) - tY.t(order);
				if (diff > 0) {
					tY.a(e, diff);
				}
			}

			// Returns false before any point arithmetic when tY.P against the order or tY.k holds
			// for either r or s.
			if (tY.P(sigR, order) || tY.P(sigS, order) || tY.k(sigR) || tY.k(sigS)) return false;

			// w comes from tY.w on sigS and the order. u1 is then formed from w and e, and u2 from
			// w and sigR, each reduced by the order, giving the two scalars for the sum below.
			tY.w(sigS, order, ref tmp, ref w);
			tY.h(w, e, ref tmp);
			tY.Z(tmp, order, ref u1);

			tY.h(w, sigR, ref tmp);
			tY.Z(tmp, order, ref u2);

			// 
			// Find [u1]G + [u2]Q.
			//
			if (fieldType == 24577) {
				// Each branch multiplies the generator by u1 and the public point by u2, then
				// combines the results into x and y, overwriting the generator variables.
				gS.I(x, y, prime, curveA, u1, curveSize, ref x1, ref y1);
				gS.I(qx, qy, prime, curveA, u2, curveSize, ref x2, ref y2);
				gS.g(x1, y1, x2, y2, prime, curveA, curveSize, ref x, ref y);
			} else if (fieldType == 24578) {
				gS.b(x, y, curveA, curveB, prime, u1, curveSize, ref x1, ref y1);
				gS.b(qx, qy, curveA, curveB, prime, u2, curveSize, ref x2, ref y2);
				gS.p(x1, y1, x2, y2, curveA, prime, curveSize, ref x, ref y);
			} else throw new CryptographicException("Unsupported field");

			// When x.v is 0, the signature is rejected before the final comparison.
			if (x.v == 0) return false;

			// The signature is invalid if r* != r.
			tY.Z(x, order, ref tmp);
			// tY.H compares the reduced x with sigR, and its result is the verification outcome.
			return tY.H(tmp, sigR);
		}

		/// <summary>
		/// Checks the TLS inputs before doing any curve work, then runs Validate and key.M(peer)
		/// before computing z. Method 12 yields 48 bytes from TlsPrf, 99 returns z unchanged, and
		/// every other code goes to dL.F with label, z, seed and extra.
		/// </summary>
		private byte[] DeriveSecret(dv peer, int method, byte[] label, byte[] seed, byte[] extra) {

			// Validate passed parameters
			if (method == 12) {
				// TLS derivation needs both label and seed, and the seed must be exactly 64 bytes;
				// a 32-byte seed throws the second message.
				if (label == null || seed == null || seed.Length == 0 || label.Length == 0) throw new CryptographicException("TLSSeed and TLSLabel must be set.");
				if (!(seed.Length == 64)) throw new CryptographicException("TLSSeed must be 64 bytes long.");
			}
			// Make sure parameters are good
			Validate();
			key.M(peer);

			// Passing false means the cofactor field has no effect on this path.
			byte[] z = n(key.S(), peer, false);

			byte[] secret;
			if (method == 12) { // TLS 1.2
				secret = TlsPrf(z, label, seed, 48);
			} else if (method == 99) {
				secret = z;
			} else {
				secret = dL.F(method, label, z, seed, extra);
			}
			return secret;
		}

		/// <summary>
		/// Validate and key.M(peer) run before the three required inputs are checked, so a bad key
		/// throws before a missing AlgorithmID does.
		/// </summary>
		private byte[] DeriveConcatKdf(dv peer, string hashName, byte[] algorithmId, byte[] partyUInfo, byte[] partyVInfo, byte[] suppPubInfo, byte[] suppPrivInfo) {
			// Make sure parameters are good
			Validate();
			key.M(peer);

			if (algorithmId == null || algorithmId.Length == 0) throw new CryptographicException("AlgorithmID must be specified.");
			if (partyUInfo == null || partyUInfo.Length == 0) throw new CryptographicException("PartyUInfo must be specified.");
			if (partyVInfo == null || partyVInfo.Length == 0) throw new CryptographicException("PartyVInfo  must be specified.");

			byte[] z = n(key.S(), peer, false);
			// dv.k combines the five inputs into the other-info bytes that ConcatKdf hashes after
			// the counter and z.
			byte[] other = dv.k(algorithmId, partyUInfo, partyVInfo, suppPubInfo, suppPrivInfo);

			HashAlgorithm hashmethod = dL.F(hashName);
			// byteswanted equals one hash output, so ConcatKdf runs a single round with counter 1.
			int byteswanted = dL.E(hashmethod) / 8;

			return ConcatKdf(z, hashmethod, byteswanted, other);
		}


		/// <summary>
		/// Each round hashes the counter, then z, then other; Kdf instead hashes z before the
		/// counter. reps is byteswanted divided by hashlength, with at least one round: 64 wanted
		/// with a hashlength of 32 gives counters 1 and 2, filling bytes 0–31 and 32–63.
		/// </summary>
		private static byte[] ConcatKdf(byte[] z, HashAlgorithm hashmethod, int byteswanted, byte[] other) {
			int hashlength = dL.E(hashmethod) / 8;
			int reps = byteswanted / hashlength;
			if (reps < 1) reps = 1;

			byte[] fullbuffer = new byte[byteswanted];
			// A null other is hashed as an empty final block.
			if (other == null) other = EmptyBuffer;

			for (int counter = 1; counter <= reps; counter++) {
				byte[] counterBytes = JqY.QO(counter, 4);
				// Resetting the hash between rounds makes each block depend only on its own
				// counter, z and other.
				hashmethod.Initialize();
				hashmethod.TransformBlock(counterBytes, 0, counterBytes.Length, counterBytes, 0); // Counter
				hashmethod.TransformBlock(z, 0, z.Length, z, 0); // Z
				hashmethod.TransformFinalBlock(other, 0, other.Length); // Other Info

				byte[] block = dL.L(hashmethod);

				// append.
				Array.Copy(block, 0, fullbuffer, (counter - 1) * hashlength, hashlength);
			}
			return fullbuffer;
		}

		// This function implements PRF(secret, label, seed) per the RFC.
		private static byte[] TlsPrf(byte[] exchangebytes, byte[] label, byte[] seed, int cbchunk) {

			// Without a label the seed is used as is; otherwise the label bytes come first. iw.G
			// then produces cbchunk bytes, which is 48 when called from DeriveSecret.
			byte[] newseed = seed;
			if (label != null && label.Length != 0) {
				// Prepend seed with label
				newseed = new byte[seed.Length + label.Length];
				Array.Copy(label, 0, newseed, 0, label.Length);
				Array.Copy(seed, 0, newseed, label.Length, seed.Length);
			}
			return iw.G(exchangebytes, newseed, cbchunk);
		}

		// Create shared secret from the peer's public point and the private key.
		public static byte[] n(byte[] privateKey, dv peer, bool useCofactor) {
			// Perform x25519 calculations instead.
			if (peer.z()) {
				// Peers for which z() or ne() holds skip the curve arithmetic: gC.J writes 32
				// bytes and gC.sd writes 56 bytes, both from the private key and peer.dbr.
				// useCofactor is ignored on these paths.
				byte[] shared = new byte[32];
				gC.J(privateKey, peer.dbr, shared);
				return shared;
			}
			if (peer.ne()) {
				byte[] shared = new byte[56];
				gC.sd(privateKey, peer.dbr, shared);
				return shared;
			}

			// Other peers supply their own curve. The private key is loaded as a plain scalar with
			// tY.j, not through gh.M.
			gh curve = peer.V();
			// Perform standard ECC calculation.

			byte[] pxData = peer.A;
			byte[] pyData = peer.dbq;
			byte[] primeData = curve.dct;
			byte[] aData = curve.O;
			byte[] bData = curve.y;
			int curveSize = curve.Q;
			int fieldType = curve.dcz;

			tY px = new tY();
			tY py = new tY();
			tY curveA = new tY();
			tY curveB = new tY();
			tY prime = new tY();
			tY scalar = new tY();
			tY resultX = new tY();
			tY resultY = new tY();

			tY.j(pxData, 0, pxData.Length, px);
			tY.j(pyData, 0, pyData.Length, py);
			tY.j(privateKey, 0, privateKey.Length, scalar);
			tY.j(primeData, 0, primeData.Length, prime);
			tY.j(aData, 0, aData.Length, curveA);
			tY.j(bData, 0, bData.Length, curveB);
			// With useCofactor set and curve.dcx above 1, t0 keeps the original scalar and tY.x is
			// applied with it dcx − 1 times; for dcx 4 that is three applications.
			if (useCofactor && curve.dcx > 1) {
				tY t0 = new tY();
				tY.D(ref t0, scalar);
				for (int i = 1; i < curve.dcx; i++) {
					tY.x(scalar, t0, scalar);
				}
			}

			// Same field-type dispatch as SignHash; unknown codes throw.
			if (fieldType == 24577) {
				gS.I(px, py, prime, curveA, scalar, curveSize, ref resultX, ref resultY);
			} else if (fieldType == 24578) {
				gS.b(px, py, curveA, curveB, prime, scalar, curveSize, ref resultX, ref resultY);
			} else throw new CryptographicException("Unsupported field");

			// The encoding length is resultX.v times 4, so it can exceed the field size. The trim
			// below keeps the trailing fieldBytes bytes: a 68-byte encoding with fieldBytes 66
			// drops its first 2 bytes.
			int length = resultX.v * 4;

			// Convert state to big-endian array.
			byte[] encoded = gS.X(resultX, length);
			int fieldBytes = (curve.P() + 7) >> 3;

			// Only the X component is used, trimmed to the field size.
			if (encoded.Length > fieldBytes) {
				byte[] trimmed = new byte[fieldBytes];
				Array.Copy(encoded, encoded.Length - fieldBytes, trimmed, 0, fieldBytes);
				return trimmed;
			}

			return encoded;
		}


		// ECIES
		public void a(byte[] initVector, int keyBits, int macKeyBits, int encryption, int hash, int macAlgorithm, byte[] macInfo, int counterStart, byte[] kdfInfo, bool useCofactor, bool encrypting, bool useAlternateKdf, bool skipMacKey) {
			// Keys for which np() or nS() holds are refused. Encryption needs key.M() and
			// decryption needs key.t(). Each check comes before any field changes, so a refused
			// call leaves the previous settings in place.
			if (key.np() || key.nS()) throw new Jqo("ECIES is not supported for this algorithm.");
			if (encrypting && !key.M()) throw new Jqo("ECC key not set.");
			if (!encrypting && !key.t()) throw new Jqo("ECC key not set.");

			// All settings are stored before the MAC and keys are set up, because SetupKeys reads
			// them. ephemeralKey is cleared so that bytes left from an earlier message are not
			// reused.
			keyLength = keyBits;
			macKeyLength = macKeyBits;
			encryptionAlgorithm = encryption;
			hashAlgorithm = hash;
			kdfCounterStart = counterStart;
			iv = initVector;
			macSharedInfo = macInfo;
			kdfSharedInfo = kdfInfo;
			cofactor = useCofactor;
			ephemeralKey = null;
			alternateKdf = useAlternateKdf;
			noMacKey = skipMacKey;

			// GCM produces its own tag, so only the other ciphers get a MAC; indexes 0 to 5 pick
			// the name passed to dL.q, and anything else throws. The MAC must exist before
			// SetupKeys runs, because SetupKeys reads its size.
			if (encryption != EncAesGcm) {
				if (macAlgorithm == 0) mac = (tP)dL.q("HMACSHA1");
				else if (macAlgorithm == 1) mac = (tP)dL.q("HMACSHA224");
				else if (macAlgorithm == 2) mac = (tP)dL.q("HMACSHA256");
				else if (macAlgorithm == 3) mac = (tP)dL.q("HMACSHA384");
				else if (macAlgorithm == 4) mac = (tP)dL.q("HMACSHA512");
				else if (macAlgorithm == 5) mac = (tP)dL.q("HMACRIPEMD160");
				else throw new Jqo("Invalid HMAC algorithm.");

				mac.Initialize();
			}

			// For XOR, key setup waits for XorEncrypt, because the keystream must match the
			// message length, which is not known yet.
			if (encrypting) {
				if (encryptionAlgorithm != EncXor) {
					// Generate an ephemeral local key pair.
					dv ephemeral = dv.UY(key.I);

					// The serialized public half goes into ephemeralKey, to be written ahead of
					// the ciphertext. The private half is used only for the agreement inside
					// SetupKeys.
					ephemeralKey = ephemeral.S(false);

					SetupKeys(ephemeral.U, key, ephemeralKey, true, 0);
				}
			} else {
				// Decryption keys are set up later, in g or XorDecrypt, once the sender key has
				// been read; here only its expected length is fixed. When gh.V returns 256, the
				// first formula gives 32·2+1 = 65; when it returns 163, the second gives 21·2+1 =
				// 43.
				gh curve = key.V();
				if (curve.dcz == 24577)
					publicKeyLength = (((gh.V(curve.dct) + 7) >> 3) << 1) + 1;
				else
					publicKeyLength = (((gh.V(curve.dct) + 6) >> 3) << 1) + 1;
			}
		}

		/// <summary>
		/// Encrypts a whole message in one call. S writes the ephemeral key and all full blocks, B
		/// writes the last block and the tag, and JqY.KU combines the two parts. XOR messages
		/// bypass the transform entirely.
		/// </summary>
		public byte[] M(byte[] clearText) {
			if (encryptionAlgorithm == EncXor) return XorEncrypt(clearText);
			byte[] buffer1 = S(clearText, 0, clearText.Length);
			byte[] buffer2 = B();
			return JqY.KU(buffer1, buffer2);
		}

		/// <summary>
		/// Decrypts a whole ciphertext. g reads the sender key and releases everything except the
		/// held-back tail; D checks the tag and finishes. When D returns nothing, only the output
		/// of g is returned.
		/// </summary>
		public byte[] z(byte[] cipher) {
			if (encryptionAlgorithm == EncXor) return XorDecrypt(cipher);
			byte[] buffer1 = g(cipher, 0, cipher.Length);
			byte[] buffer2 = D();
			if (buffer2 == null || buffer2.Length == 0) return buffer1; else return JqY.KU(buffer1, buffer2);
		}

		/// <summary>
		/// Only whole blocks are transformed, and any remainder moves to pending for the next call
		/// or for B. On the first call after a, ephemeralKey is written at the front and then
		/// cleared, so it appears only once.
		/// </summary>
		public byte[] S(byte[] buffer, int offset, int length) {
			bool hasKey = false;

			if (transform == null) throw new Jqo("ECIES not initialized.");

			if (ephemeralKey != null) {
				hasKey = true;
			}

			// Once the key has been emitted, an empty input has nothing to add.
			if (!hasKey && length == 0) return EmptyBuffer;

			bool isGcm = encryptionAlgorithm == EncAesGcm;
			int blockSize = dL.j(transform);
			int pendingLength = ((pending == null) ? 0 : pending.Length);
			int outputLength;
			// Output counts only whole blocks. With blockSize 16 and 40 new bytes, 32 are
			// transformed and 8 wait in pending; the first call also adds the key length, giving
			// 65 + 32 = 97.
			if (hasKey)
				outputLength = ephemeralKey.Length + length / blockSize * blockSize;
			else
				outputLength = (length + pendingLength) / blockSize * blockSize;
			byte[] retbuf = new byte[outputLength];
			int pos = 0;
			if (hasKey) {
				Array.Copy(ephemeralKey, 0, retbuf, pos, ephemeralKey.Length);
				pos += ephemeralKey.Length;
				ephemeralKey = null;
			}

			byte[] input;
			int inputOffset;
			int inputLength;
			// Bytes pending from the previous call are placed ahead of the new data, so the
			// transform sees one contiguous stream.
			if (pendingLength > 0) {
				inputLength = pendingLength + length;
				inputOffset = 0;
				input = new byte[inputLength];
				Array.Copy(pending, 0, input, 0, pendingLength);
				Array.Copy(buffer, offset, input, pendingLength, length);
				pending = null;
			} else {
				input = buffer;
				inputOffset = offset;
				inputLength = length;
			}
			// Each transformed chunk is fed to mac as well, so the tag covers the ciphertext; GCM
			// skips this step. Transform failures are rethrown as CryptographicException with the
			// same message.
			while (inputLength / blockSize > 0) {
				int written;
				try {
					written = transform.TransformBlock(input, inputOffset, inputLength / blockSize * blockSize, retbuf, pos);
				} catch (Exception exception) {
					throw new CryptographicException(exception.Message);
				}
				if (!isGcm) {
					mac.TransformBlock(retbuf, pos, written, retbuf, pos);
				}
				pos += written;
				inputOffset += written;
				inputLength -= written;
			}
			// Leftover bytes shorter than a block wait in pending.
			if (inputLength > 0) {
				pending = new byte[inputLength];
				Array.Copy(input, inputOffset, pending, 0, inputLength);
			}
			return retbuf;
		}

		/// <summary>
		/// Finishes an encryption started by a, with or without earlier S calls. The ephemeral key
		/// is written here only when S never ran, because S clears it after emitting it.
		/// </summary>
		public byte[] B() {
			bool hasKey = (ephemeralKey != null);
			int blockSize = dL.j(transform);
			int pendingLength = ((pending == null) ? 0 : pending.Length);
			bool isGcm = encryptionAlgorithm == EncAesGcm;
			int total;
			// Size estimate: GCM output is the remaining bytes plus a 16-byte tag, and CBC output
			// is one final block plus the MAC length.
			if (isGcm) {
				total = pendingLength + 16;
			} else {
				total = blockSize + dL.E(mac) / 8;
			}
			if (hasKey) {
				total += ephemeralKey.Length;
			}
			byte[] buffer = new byte[total];
			int pos = 0;
			if (hasKey) {
				Array.Copy(ephemeralKey, 0, buffer, pos, ephemeralKey.Length);
				pos += ephemeralKey.Length;
			}
			if (pending == null) pending = EmptyBuffer;
			byte[] finalBlock;
			try {
				// The pending tail goes through the final transform. For the MAC ciphers, the
				// final block is also fed to mac before ComputeMac adds the shared info and
				// produces the tag.
				finalBlock = transform.TransformFinalBlock(pending, 0, pendingLength);
			} catch (Exception exception) {
				throw new CryptographicException(exception.Message);
			}
			Array.Copy(finalBlock, 0, buffer, pos, finalBlock.Length);
			pos += finalBlock.Length;
			if (isGcm) {
				byte[] tag = ((tt)transform).e();
				Array.Copy(tag, 0, buffer, pos, tag.Length);
			} else {
				mac.TransformBlock(finalBlock, 0, finalBlock.Length, finalBlock, 0);
				byte[] tag = ComputeMac(mac, macSharedInfo, includeEphemeralKey);
				Array.Copy(tag, 0, buffer, pos, tag.Length);
			}
			// Clearing this state means the next message needs another call to a; without it, S
			// throws that ECIES is not initialized.
			transform = null;
			mac = null;
			pending = null;
			return buffer;
		}

		/// <summary>
		/// The first publicKeyLength bytes, possibly split across calls, form the sender key, and
		/// SetupKeys runs once that key is complete. After that, data is released only while more
		/// than the tag plus one block remain, so the final block and the tag stay in pending for
		/// D.
		/// </summary>
		public byte[] g(byte[] buffer, int offset, int length) {
			if (length == 0) return EmptyBuffer;
			byte[] input;
			int inputOffset;
			int inputLength;
			int count;
			bool isGcm;
			int tagLength;
			byte[] output;
			// While the key is still being collected, take at most what is missing: with 30 bytes
			// held and 65 expected, up to 35 come from this call.
			if (ephemeralKey == null || ephemeralKey.Length < publicKeyLength) {
				int have = ((ephemeralKey == null) ? 0 : ephemeralKey.Length);
				count = Math.Min(length, publicKeyLength - have);
				byte[] keyBuffer = new byte[count + have];
				if (have > 0) Array.Copy(ephemeralKey, 0, keyBuffer, 0, have);
				Array.Copy(buffer, offset, keyBuffer, have, count);
				offset += count;
				ephemeralKey = keyBuffer;
				if (publicKeyLength == ephemeralKey.Length) {
					// The assembled key must start with byte 4. XOR ciphertexts are refused here,
					// because XorDecrypt handles them only as one buffer.
					if (ephemeralKey[0] != 4) throw new Jqo("Public key not found");
					if (encryptionAlgorithm == EncXor) throw new Jqo("Stream mode is not supported for XOR.");

					dv peer = new dv();
					peer.I = key.I;
					// Sets the public key
					peer.C(ephemeralKey);
					// Creates agreement from and sets transform
					SetupKeys(key.U, peer, ephemeralKey, false, 0);
				}
				// Bytes after the key become pending; if none remain, the call returns nothing
				// yet.
				count = length - count;
				if (count > 0) {
					pending = new byte[count];
					Array.Copy(buffer, offset, pending, 0, count);
					input = pending;
					inputOffset = 0;
					inputLength = count;
				} else {
					// Not enough to get decryption under way
					return EmptyBuffer;
				}
			} else {
				int pendingLength = ((pending == null) ? 0 : pending.Length);
				if (pendingLength > 0) {
					inputLength = pendingLength + length;
					inputOffset = 0;
					input = new byte[inputLength];
					Array.Copy(pending, 0, input, 0, pendingLength);
					Array.Copy(buffer, offset, input, pendingLength, length);
				} else {
					input = buffer;
					inputOffset = offset;
					inputLength = length;
				}
			}
			isGcm = encryptionAlgorithm == EncAesGcm;
			tagLength = isGcm ? 16 : dL.E(mac) / 8;
			output = EmptyBuffer;
			// Holds back tagLength bytes plus one block. With blockSize 16, tagLength 32 and 100
			// input bytes, available is 68 and blocks is 4 − 1 = 3, so 48 bytes are decrypted and
			// 52 stay pending.
			if (inputLength > tagLength) {
				int available = inputLength - tagLength;
				int blockSize = dL.j(transform);
				int blocks = available / blockSize - 1;
				if (blocks > 0) {
					output = new byte[blocks * blockSize];
					int pos = 0;

					// For the MAC ciphers, the ciphertext is fed to mac before it is decrypted,
					// matching the ciphertext MAC that S builds when encrypting.
					if (!isGcm) {
						mac.TransformBlock(input, inputOffset, output.Length, input, 0);
					}
					while (blocks > 0) {
						try {
							count = transform.TransformBlock(input, inputOffset, output.Length, output, pos);
						} catch (Exception exception) {
							throw new CryptographicException(exception.Message);
						}
						pos += count;
						inputOffset += count;
						inputLength -= count;
						available -= count;
						blocks = available / blockSize - 1;
					}
				}
			}
			// Everything not released, including the tag, is kept for D or for the next call.
			pending = new byte[inputLength];
			Array.Copy(input, inputOffset, pending, 0, inputLength);
			return output;
		}

		/// <summary>
		/// Finishes decryption from pending, which must hold at least a full tag. For GCM, the last
		/// 16 bytes go to the transform before the final block. Otherwise TagEquals checks the tag
		/// first, and the data is decrypted only after that, so a mismatch throws without returning
		/// plaintext.
		/// </summary>
		public byte[] D() {
			bool isGcm = (encryptionAlgorithm == EncAesGcm);

			if (!isGcm && mac == null) throw new CryptographicException("Invalid cipher.");
			int tagLength = isGcm ? 16 : dL.E(mac) / 8;
			if (pending == null || pending.Length < tagLength) throw new CryptographicException("Invalid cipher.");
			int dataLength = pending.Length - tagLength;
			if (isGcm) {
				byte[] tag = new byte[16];

				Array.Copy(pending, dataLength, tag, 0, 16);
				((tt)transform).l(tag);

				try {
					return transform.TransformFinalBlock(pending, 0, dataLength);
				} catch (Exception exception) {
					throw new CryptographicException(exception.Message);
				}
			}

			{
				byte[] retbuf = EmptyBuffer;
				if (dataLength > 0) {
					mac.TransformBlock(pending, 0, dataLength, pending, 0);
				}

				// ComputeMac finishes the MAC with the same shared info and length field that B
				// used, so both sides must pass matching macInfo to a.
				byte[] expected = ComputeMac(mac, macSharedInfo, includeEphemeralKey);
				if (!TagEquals(expected, pending, dataLength)) throw new CryptographicException("Failed to decrypt.");

				if (dataLength > 0) {
					try {
						retbuf = transform.TransformFinalBlock(pending, 0, dataLength);
					} catch (Exception exception) {
						throw new CryptographicException(exception.Message);
					}
				}
				return retbuf;
			}
		}

		/// <summary>
		/// Derives the cipher and MAC keys from the agreement between privateKey and peer, with
		/// publicKey as the ephemeral key sent in the output. For XOR, the cipher key becomes a
		/// keystream of dataLength bytes and is returned; every other cipher leaves its result in
		/// transform and returns null.
		/// </summary>
		private byte[] SetupKeys(byte[] privateKey, dv peer, byte[] publicKey, bool encrypting, int dataLength) {
			HashAlgorithm hashmethod;
			// hashAlgorithm 0 to 4 selects the KDF hash, and any other value throws.
			if (hashAlgorithm == 0)
				hashmethod = dL.F("SHA1");
			else if (hashAlgorithm == 1)
				hashmethod = dL.F("SHA224");
			else if (hashAlgorithm == 2)
				hashmethod = dL.F("SHA256");
			else if (hashAlgorithm == 3)
				hashmethod = dL.F("SHA384");
			else if (hashAlgorithm == 4)
				hashmethod = dL.F("SHA512");
			else
				throw new Jqo("Invalid hash algorithm.");

			SymmetricAlgorithm encralg;
			// 3DES and AES run in CBC mode, and GCM gets 128 passed to R on its wu cast. XOR needs
			// no cipher object.
			if (encryptionAlgorithm == Enc3Des) {
				// 3DES
				encralg = dL.n("3DES");
				dL.C(encralg, CipherMode.CBC);
				dL.d(encralg, 192);
			} else if (encryptionAlgorithm == EncAes) {
				// AES
				encralg = dL.n("AES");
				dL.C(encralg, CipherMode.CBC);
				dL.d(encralg, keyLength);
			} else if (encryptionAlgorithm == EncAesGcm) {
				// AES-GCM
				encralg = dL.n("aes-gcm");
				dL.d(encralg, keyLength);
				((wu)encralg).R(128);
			} else if (encryptionAlgorithm == EncXor) {
				// XOR
				encralg = null;
			} else
				throw new Jqo("Unsupported encryption algorithm.");

			// With macKeyLength 0, the MAC key is 16 bytes for GCM and otherwise the value from
			// dL.E on mac divided by 8. A macKeyLength of 256 gives 32.
			int macKeyBytes;
			if (macKeyLength > 0)
				macKeyBytes = macKeyLength / 8;
			else {
				if (encryptionAlgorithm == EncAesGcm)
					macKeyBytes = 16;
				else
					macKeyBytes = dL.E(mac) / 8;
			}

			// For XOR the cipher key is as long as the message; otherwise its size comes from dL.D
			// on the cipher.
			int cipherKeyBytes;
			if (encryptionAlgorithm == EncXor)
				cipherKeyBytes = dataLength;
			else
				cipherKeyBytes = dL.D(encralg) / 8;

			byte[] keyproducts;
			byte[] z = n(privateKey, peer, cofactor);

			// GCM passes the ephemeral public key to Kdf as the other info. The MAC ciphers use
			// kdfSharedInfo instead and may prepend the public key to z.
			if (encryptionAlgorithm == EncAesGcm) {
				keyproducts = Kdf(z, publicKey, hashmethod, cipherKeyBytes + macKeyBytes, kdfCounterStart);
			} else {
				// The KDF input becomes publicKey followed by z: a 65-byte key and a 32-byte z
				// give 97 bytes.
				if (includeEphemeralKey) {
					keyproducts = new byte[publicKey.Length + z.Length];
					Array.Copy(publicKey, 0, keyproducts, 0, publicKey.Length);
					Array.Copy(z, 0, keyproducts, publicKey.Length, z.Length);
					z = keyproducts;
				}

				if (alternateKdf)
					keyproducts = KdfTruncated(z, kdfSharedInfo, hashmethod, cipherKeyBytes + macKeyBytes, kdfCounterStart);
				else
					keyproducts = Kdf(z, kdfSharedInfo, hashmethod, cipherKeyBytes + macKeyBytes, kdfCounterStart);
			}

			// Key material is split by position. With 32 cipher bytes and 32 MAC bytes, the KDF
			// returns 64: bytes 0–31 are the cipher key and 32–63 the MAC key. The exception is
			// XOR with includeEphemeralKey, where the MAC key comes first.
			byte[] cipherKey = new byte[cipherKeyBytes];
			byte[] macKey = new byte[macKeyBytes];

			if (encryptionAlgorithm == EncXor) {
				if (includeEphemeralKey) {
					Array.Copy(keyproducts, 0, macKey, 0, macKeyBytes);
					Array.Copy(keyproducts, macKeyBytes, cipherKey, 0, cipherKeyBytes);
				} else {
					Array.Copy(keyproducts, 0, cipherKey, 0, cipherKeyBytes);
					Array.Copy(keyproducts, cipherKeyBytes, macKey, 0, macKeyBytes);
				}
			} else {
				Array.Copy(keyproducts, 0, cipherKey, 0, cipherKeyBytes);
				if (!noMacKey)
					Array.Copy(keyproducts, cipherKeyBytes, macKey, 0, macKeyBytes);
			}

			// GCM receives both keys through e and Wf before its transform is created. The other
			// ciphers load macKey into mac with H.
			if (encryptionAlgorithm == EncAesGcm) {
				wu gcm = (wu)encralg;
				gcm.e(cipherKey);
				gcm.Wf(macKey);
				if (encrypting)
					transform = gcm.CreateEncryptor();
				else
					transform = gcm.CreateDecryptor();

				return null;
			} else if (encryptionAlgorithm == EncXor) {
				mac.H(macKey);
				return cipherKey;
			} else {
				mac.H(macKey);
				byte[] iva;
				// A caller IV is used when it is non-empty; otherwise a new array sized by dL.o
				// divided by 8 is used.
				if (iv != null && iv.Length != 0) iva = iv; else iva = new byte[dL.o(encralg) / 8];

				dL.Y(encralg, paddingMode);
				if (encrypting) transform = encralg.CreateEncryptor(cipherKey, iva);
				else transform = encralg.CreateDecryptor(cipherKey, iva);

				return null;
			}
		}

		/// <summary>
		/// Output layout is ephemeral key, then clear text XOR keystream, then tag; a 65-byte key,
		/// a 10-byte message and a 20-byte tag give 95 bytes. The tag covers the ciphertext and
		/// shared info but not the key bytes. This relies on a having set mac, and it clears the
		/// ECIES state at the end.
		/// </summary>
		private byte[] XorEncrypt(byte[] clearText) {
			int length = clearText.Length;

			dv ephemeral = dv.UY(key.I);
			ephemeralKey = ephemeral.S(false);

			// The decrypting side must arrive at the same length, which a derives from the curve.
			publicKeyLength = ephemeralKey.Length;

			byte[] keyproducts = SetupKeys(ephemeral.U, key, ephemeralKey, true, length);
			int macLength = dL.E(mac) / 8;
			int alllen = publicKeyLength + length + macLength;
			byte[] retbuf = new byte[alllen];
			int pos = 0;
			Array.Copy(ephemeralKey, 0, retbuf, pos, publicKeyLength);
			pos += publicKeyLength;

			for (int i = 0; i < length; i++) {
				retbuf[pos++] = (byte)((clearText[i] ^ keyproducts[i]) & 0xff);
			}

			mac.TransformBlock(retbuf, publicKeyLength, length, retbuf, publicKeyLength);
			byte[] hashValue = ComputeMac(mac, macSharedInfo, includeEphemeralKey);
			Array.Copy(hashValue, 0, retbuf, pos, hashValue.Length);

			ephemeral.n();

			ephemeralKey = null;
			transform = null;
			mac = null;
			return retbuf;
		}

		/// <summary>
		/// Splits the buffer using the lengths fixed by a: with 95 bytes, a 65-byte key and a
		/// 20-byte tag, length is 10. A negative length throws before any key work.
		/// </summary>
		private byte[] XorDecrypt(byte[] cipher) {
			int macLength = dL.E(mac) / 8;
			int length = cipher.Length - publicKeyLength - macLength;

			if (length < 0) throw new Jqo("Invalid cipher.");

			ephemeralKey = JqY.S(cipher, 0, publicKeyLength);

			// Set public key and agree shared secret
			dv peer = new dv();
			peer.I = key.I;
			peer.C(ephemeralKey);
			// SetupKeys returns a keystream of exactly length bytes.
			byte[] keyproducts = SetupKeys(key.U, peer, ephemeralKey, false, length);

			byte[] dbuf = new byte[length];

			for (int i = 0; i < length; i++) {
				dbuf[i] = (byte)((keyproducts[i] ^ cipher[publicKeyLength + i]) & 0xff);
			}

			// Hash key products and compare with tag.

			mac.TransformBlock(cipher, publicKeyLength, length, cipher, publicKeyLength);
			byte[] expected = ComputeMac(mac, macSharedInfo, includeEphemeralKey);
			// The plaintext is computed first, but it is returned only when every tag byte
			// matches. Differences are OR-ed together, so the loop runs over the full tag length.
			int diff = 0;
			for (int i = 0; i < macLength; i++) {
				diff |= expected[i] ^ cipher[publicKeyLength + length + i];
			}
			if (diff != 0) throw new CryptographicException("Failed to decrypt.");
			return dbuf;
		}

		// Compares a tag with the bytes at the given offset without early exit.
		private static bool TagEquals(byte[] expected, byte[] data, int offset) {
			// expected sets how many bytes are compared. data must hold that many bytes from
			// offset, which D ensures by checking pending against tagLength first.
			int diff = 0;
			for (int i = 0; i < expected.Length; i++) {
				diff |= expected[i] ^ data[offset + i];
			}
			return diff == 0;
		}

		// Ed25519 / Ed448 signing.
		public byte[] r(byte[] data, bool prehashed, byte[] context) {
			// The private and public bytes must both be present and equal in length before any
			// signing.
			if (!(key.dbs != null && key.dbr != null) || (key.dbs.Length != key.dbr.Length)) throw new CryptographicException("Bad key material.");

			byte[] signature;
			// key.nU() selects 64-byte signatures and key.nn() selects 114-byte ones; other keys
			// throw. Ed25519 uses the plain form without a context and the ctx form with one.
			// Ed448 always passes the context through, so that context must not be null.
			if (key.nU()) {
				signature = new byte[64];
				if (prehashed)
					Ed25519phSign(data, 0, data.Length, true, context, key.dbr, key.dbs, signature);
				else {
					if (context == null || context.Length == 0)
						Ed25519Sign(data, 0, data.Length, key.dbr, key.dbs, signature);
					else
						Ed25519ctxSign(data, 0, data.Length, context, key.dbr, key.dbs, signature);
				}
			} else if (key.nn()) {
				signature = new byte[114];
				if (prehashed)
					Ed448phSign(data, 0, data.Length, true, context, key.dbr, key.dbs, signature);
				else
					Ed448Sign(data, 0, data.Length, context, key.dbr, key.dbs, signature);
			} else throw new CryptographicException("Bad key material.");

			return signature;
		}

		/// <summary>
		/// A public key whose length differs from key.C(), or a signature of the wrong size, gives
		/// false instead of an exception. The routines below still throw on other bad inputs, such
		/// as a context longer than 255 bytes.
		/// </summary>
		public bool V(byte[] data, byte[] signature, bool prehashed, byte[] context) {
			if (key.dbr == null || key.dbr.Length != key.C()) return false;
			if (key.nU()) {
				if (signature.Length != 64) return false;
				if (prehashed)
					return Ed25519phVerify(data, 0, data.Length, true, context, key.dbr, signature);
				else {
					if (context == null || context.Length == 0)
						return Ed25519Verify(data, 0, data.Length, key.dbr, signature);
					else
						return Ed25519ctxVerify(data, 0, data.Length, context, key.dbr, signature);
				}
			} else if (key.nn()) {
				if (signature.Length != 114) return false;
				if (prehashed)
					return Ed448phVerify(data, 0, data.Length, true, context, key.dbr, signature);
				else
					return Ed448Verify(data, 0, data.Length, context, key.dbr, signature);
			} else return false;
		}

		// Finishes the MAC over the optional shared info and its bit length.
		private static byte[] ComputeMac(tP macAlgorithm, byte[] sharedInfo, bool appendLength) {
			// Optional extra info
			if (sharedInfo != null && sharedInfo.Length != 0) macAlgorithm.TransformBlock(sharedInfo, 0, sharedInfo.Length, sharedInfo, 0); // Other Info
			// The length field is 8 bytes from JqY.KT, holding the shared info length times 8: 12
			// bytes of info give 96. Without shared info, an eight-byte block is still fed in, so
			// the tag depends on appendLength even when the info is empty.
			if (appendLength) {
				byte[] thlen;
				if (sharedInfo != null && sharedInfo.Length != 0) {
					long count = sharedInfo.Length * 8L;
					thlen = JqY.KT(count, 8);
				} else {
					thlen = new byte[8];
				}
				macAlgorithm.TransformBlock(thlen, 0, thlen.Length, thlen, 0);
			}

			macAlgorithm.TransformFinalBlock(EmptyBuffer, 0, 0);
			return dL.L(macAlgorithm);
		}

		// KDF2
		private static byte[] Kdf(byte[] from, byte[] other, HashAlgorithm hashmethod, int length, int counterStart) {
			// max is the block count rounded up: length 48 with hlen 32 gives 2. With counterStart
			// 0 the counters are 0 and 1, otherwise 1 and 2. Either way the first block fills
			// bytes 0–31 and the last copies length − p = 16 bytes.
			int hlen = dL.E(hashmethod) / 8;
			int max = ((length - 1) / hlen) + 1;
			int counter;
			if (counterStart == 0) {
				counter = 0;
				max--;
			} else counter = 1;

			if (other == null) other = EmptyBuffer;
			// Procedure KDF2
			byte[] result = new byte[length];
			int p = 0;
			while (counter <= max) {
				byte[] state = JqY.QO(counter, 4);
				hashmethod.Initialize();
				// Each block hashes z, then the counter from JqY.QO, then other.
				hashmethod.TransformBlock(from, 0, from.Length, from, 0); // Z
				hashmethod.TransformBlock(state, 0, state.Length, state, 0); // Counter
				hashmethod.TransformFinalBlock(other, 0, other.Length); // Other Info

				byte[] block = dL.L(hashmethod);
				if (counter == max) Array.Copy(block, 0, result, p, length - p);
				else Array.Copy(block, 0, result, p, hlen);

				p += hlen;
				counter++;
			}

			// 
			// Return the derived keying information
			//
			return result;
		}

		// KDF2 variant whose last block copies length % hash length bytes.
		private static byte[] KdfTruncated(byte[] from, byte[] other, HashAlgorithm hashmethod, int length, int counterStart) {
			// Same loop and counters as Kdf. For length 48 and hlen 32, the last block copies 48 %
			// 32 = 16 bytes, matching Kdf.
			int hlen = dL.E(hashmethod) / 8;
			int max = ((length - 1) / hlen) + 1;
			int counter;
			if (counterStart == 0) {
				counter = 0;
				max--;
			} else counter = 1;

			if (other == null) other = EmptyBuffer;
			byte[] result = new byte[length];
			int p = 0;
			while (counter <= max) {
				byte[] state = JqY.QO(counter, 4);
				hashmethod.Initialize();
				hashmethod.TransformBlock(from, 0, from.Length, from, 0); // Z
				hashmethod.TransformBlock(state, 0, state.Length, state, 0); // Counter
				hashmethod.TransformFinalBlock(other, 0, other.Length); // Other Info

				byte[] block = dL.L(hashmethod);
				if (counter == max) Array.Copy(block, 0, result, p, length % hlen);
				else Array.Copy(block, 0, result, p, hlen);

				p += hlen;
				counter++;
			}

			// 
			// Return the derived keying information
			//
			return result;
		}

		private static void Ed25519Sign(byte[] message, int offset, int count, byte[] publicKey, byte[] privateKey, byte[] signature) {
			// Both keys must be 32 bytes and the output at least 64. R fills bytes 0–31 and S
			// fills bytes 32–63.
			if (privateKey.Length != 32 || publicKey.Length != 32) throw new CryptographicException("Bad key parameter length");
			if (signature.Length < 64) throw new CryptographicException("Bad signature parameter length");

			ge point = new ge();
			byte[] expanded, nonce, challenge;
			HashAlgorithm sha = dL.F("SHA512");

			// The private key is hashed with SHA-512 and the first half clamped. AND with 248
			// clears the low three bits of byte 0; AND 63 then OR 64 clears the top bit of byte 31
			// and sets the bit below it.
			expanded = sha.ComputeHash(privateKey, 0, privateKey.Length);
			expanded[0] = (byte)(expanded[0] & 248);
			expanded[31] = (byte)((expanded[31] & 63) | 64);

			// gen r part
			sha.Initialize();
			// The nonce hash uses the second half of the expanded key, bytes 32–63, followed by
			// the message.
			sha.TransformBlock(expanded, 32, 32, expanded, 32);
			sha.TransformFinalBlock(message, offset, count);
			nonce = dL.L(sha);

			// gen R value
			gC.u(nonce);
			gC.nA(ref point, nonce);
			gC.L(signature, point);

			// hash R | A | M
			sha.Initialize();
			// The challenge covers R, which is already written into signature, then the public key
			// and the message. This is why R must be encoded before this hash.
			sha.TransformBlock(signature, 0, 32, signature, 0);
			sha.TransformBlock(publicKey, 0, 32, publicKey, 0);
			sha.TransformFinalBlock(message, offset, count);
			challenge = dL.L(sha);

			gC.u(challenge);
			// gen S
			gC.E(signature, 32, challenge, expanded, nonce);
		}

		private static void Ed25519ctxSign(byte[] message, int offset, int count, byte[] context, byte[] publicKey, byte[] privateKey, byte[] signature) {
			if (privateKey.Length != 32 || publicKey.Length != 32) throw new CryptographicException("Bad key parameter length");
			// A context is required here, 1 to 255 bytes long; r sends empty contexts to
			// Ed25519Sign instead.
			if (context.Length == 0 || context.Length > 255) throw new CryptographicException("Bad context parameter length");
			if (signature.Length < 64) throw new CryptographicException("Bad signature parameter length");

			ge point = new ge();
			byte[] expanded, nonce, challenge, dom;
			HashAlgorithm sha = dL.F("SHA512");

			expanded = sha.ComputeHash(privateKey);
			expanded[0] = (byte)(expanded[0] & 248);
			expanded[31] = (byte)((expanded[31] & 63) | 64);

			// gen r part
			sha.Initialize();
			// Both hashes start with the same prefix: Ed25519CtxDomain, the value from JqY.UC for
			// the context length, and the context itself. Verification must rebuild the prefix in
			// the same order.
			sha.TransformBlock(Ed25519CtxDomain, 0, Ed25519CtxDomain.Length, Ed25519CtxDomain, 0);
			dom = JqY.UC(context.Length);
			sha.TransformBlock(dom, 0, dom.Length, dom, 0);
			sha.TransformBlock(context, 0, context.Length, context, 0);
			sha.TransformBlock(expanded, 32, 32, expanded, 32);
			sha.TransformFinalBlock(message, offset, count);
			nonce = dL.L(sha);

			// gen R value
			gC.u(nonce);
			gC.nA(ref point, nonce);
			gC.L(signature, point);

			// hash R | A | M
			sha.Initialize();
			sha.TransformBlock(Ed25519CtxDomain, 0, Ed25519CtxDomain.Length, Ed25519CtxDomain, 0);
			sha.TransformBlock(dom, 0, dom.Length, dom, 0);
			sha.TransformBlock(context, 0, context.Length, context, 0);
			sha.TransformBlock(signature, 0, 32, signature, 0);
			sha.TransformBlock(publicKey, 0, 32, publicKey, 0);
			sha.TransformFinalBlock(message, offset, count);
			challenge = dL.L(sha);

			// gen S
			gC.u(challenge);
			gC.E(signature, 32, challenge, expanded, nonce);
		}

		private static void Ed25519phSign(byte[] message, int offset, int count, bool prehashed, byte[] context, byte[] publicKey, byte[] privateKey, byte[] signature) {
			if (privateKey.Length != 32 || publicKey.Length != 32) throw new CryptographicException("Bad key parameter length");
			// Unlike the ctx form, the context may be empty here, but it may not exceed 255 bytes.
			if (context.Length > 255) throw new CryptographicException("Bad context parameter length");
			if (signature.Length < 64) throw new CryptographicException("Bad signature parameter length");

			ge point = new ge();
			byte[] expanded, nonce, challenge, dom, dig;
			HashAlgorithm sha = dL.F("SHA512");

			// Either Hash value, or Message
			if (prehashed) {
				// Prehashed input must be exactly 64 bytes. Otherwise the message is hashed first
				// and the hash reset, so that the key expansion starts fresh.
				if (count != 64) throw new CryptographicException("Bad message hash length");
				dig = new byte[count];
				Array.Copy(message, offset, dig, 0, count);
			} else {
				dig = sha.ComputeHash(message, offset, count);
				sha.Initialize();
			}

			expanded = sha.ComputeHash(privateKey, 0, privateKey.Length);
			expanded[0] = (byte)(expanded[0] & 248);
			expanded[31] = (byte)((expanded[31] & 63) | 64);

			// gen r part
			sha.Initialize();
			// Same structure as Ed25519ctxSign, but with Ed25519PhDomain, and with the digest in
			// place of the message.
			sha.TransformBlock(Ed25519PhDomain, 0, Ed25519PhDomain.Length, Ed25519PhDomain, 0);
			dom = JqY.UC(context.Length);
			sha.TransformBlock(dom, 0, dom.Length, dom, 0);
			sha.TransformBlock(context, 0, context.Length, context, 0);
			sha.TransformBlock(expanded, 32, 32, expanded, 32);
			sha.TransformFinalBlock(dig, 0, dig.Length);
			nonce = dL.L(sha);

			// gen R value
			gC.u(nonce);
			gC.nA(ref point, nonce);
			gC.L(signature, point);

			// hash R | A | M
			sha.Initialize();
			sha.TransformBlock(Ed25519PhDomain, 0, Ed25519PhDomain.Length, Ed25519PhDomain, 0);
			sha.TransformBlock(dom, 0, dom.Length, dom, 0);
			sha.TransformBlock(context, 0, context.Length, context, 0);
			sha.TransformBlock(signature, 0, 32, signature, 0);
			sha.TransformBlock(publicKey, 0, 32, publicKey, 0);
			sha.TransformFinalBlock(dig, 0, dig.Length);
			challenge = dL.L(sha);

			// gen S
			gC.u(challenge);
			gC.E(signature, 32, challenge, expanded, nonce);
		}

		private static bool Ed25519Verify(byte[] message, int offset, int count, byte[] publicKey, byte[] signature) {
			if (publicKey.Length != 32) throw new CryptographicException("Bad public key parameter length");
			if (signature.Length != 64) throw new CryptographicException("Bad signature parameter length");

			ge publicPoint = new ge();
			gJ check = new gJ();
			byte[] sValue, encoded, challenge;
			HashAlgorithm sha = dL.F("SHA512");

			// 224 masks the top three bits of the last signature byte. If any of them is set, or
			// the public key fails gC.nU, the signature is rejected before any hashing.
			if ((signature[63] & 224) != 0 || !gC.nU(ref publicPoint, publicKey)) {
				return false;
			}

			sValue = new byte[32];

			Array.Copy(signature, 32, sValue, 0, 32);

			// hash R | A | M
			sha.TransformBlock(signature, 0, 32, signature, 0);
			sha.TransformBlock(publicKey, 0, 32, publicKey, 0);
			sha.TransformFinalBlock(message, offset, count);
			challenge = dL.L(sha);
			gC.u(challenge);
			// gC.M combines the challenge, the public point and S into check, whose encoding must
			// equal the R half of the signature.
			gC.M(ref check, challenge, publicPoint, sValue);

			encoded = new byte[32];
			gC.C(encoded, check);

			// Is r == r'
			for (int i = 0; i < 32; i++) {
				// Compares the recomputed encoding with signature bytes 0–31.
				if (encoded[i] != signature[i]) return false;
			}
			return true;
		}

		private static bool Ed25519ctxVerify(byte[] message, int offset, int count, byte[] context, byte[] publicKey, byte[] signature) {
			if (publicKey.Length != 32) throw new CryptographicException("Bad public key parameter length");
			if (signature.Length != 64) throw new CryptographicException("Bad signature parameter length");
			// The context limits match Ed25519ctxSign, so signatures made with an empty context go
			// through Ed25519Verify instead.
			if (context.Length == 0 || context.Length > 255) throw new CryptographicException("Bad context parameter length");

			ge publicPoint = new ge();
			gJ check = new gJ();
			byte[] sValue, encoded, challenge;
			HashAlgorithm sha = dL.F("SHA512");

			if ((signature[63] & 224) != 0 || !gC.nU(ref publicPoint, publicKey)) {
				return false;
			}

			sValue = new byte[32];
			Array.Copy(signature, 32, sValue, 0, 32);

			// The prefix, the value from JqY.UC and the context are hashed before R, A and M, in
			// the same order used when signing.
			byte[] dom = JqY.UC(context.Length);
			sha.TransformBlock(Ed25519CtxDomain, 0, Ed25519CtxDomain.Length, Ed25519CtxDomain, 0);
			sha.TransformBlock(dom, 0, dom.Length, dom, 0);
			sha.TransformBlock(context, 0, context.Length, context, 0);
			// hash R | A | M
			sha.TransformBlock(signature, 0, 32, signature, 0);
			sha.TransformBlock(publicKey, 0, 32, publicKey, 0);
			sha.TransformFinalBlock(message, offset, count);
			challenge = dL.L(sha);
			gC.u(challenge);
			gC.M(ref check, challenge, publicPoint, sValue);

			encoded = new byte[32];
			gC.C(encoded, check);

			// Is r == r'
			for (int i = 0; i < 32; i++) {
				if (encoded[i] != signature[i]) return false;
			}
			return true;
		}

		private static bool Ed25519phVerify(byte[] message, int offset, int count, bool prehashed, byte[] context, byte[] publicKey, byte[] signature) {
			if (publicKey.Length != 32) throw new CryptographicException("Bad public key parameter length");
			if (signature.Length != 64) throw new CryptographicException("Bad signature parameter length");
			if (context.Length > 255) throw new CryptographicException("Bad context parameter length");

			ge publicPoint = new ge();
			gJ check = new gJ();

			if ((signature[63] & 224) != 0 || !gC.nU(ref publicPoint, publicKey)) {
				return false;
			}

			byte[] sValue, encoded, challenge, dig;
			HashAlgorithm sha = dL.F("SHA512");

			// Prehash handling mirrors Ed25519phSign: either exactly 64 bytes, or hash the message
			// and then reset.
			if (prehashed) {
				if (count != 64) throw new CryptographicException("Bad message hash length");
				dig = new byte[count];
				Array.Copy(message, offset, dig, 0, count);
			} else {
				dig = sha.ComputeHash(message, offset, count);
				sha.Initialize();
			}

			sValue = new byte[32];
			Array.Copy(signature, 32, sValue, 0, 32);

			byte[] dom = JqY.UC(context.Length);
			sha.TransformBlock(Ed25519PhDomain, 0, Ed25519PhDomain.Length, Ed25519PhDomain, 0);
			sha.TransformBlock(dom, 0, dom.Length, dom, 0);
			sha.TransformBlock(context, 0, context.Length, context, 0);

			// hash R | A | M
			sha.TransformBlock(signature, 0, 32, signature, 0);
			sha.TransformBlock(publicKey, 0, 32, publicKey, 0);
			sha.TransformFinalBlock(dig, 0, dig.Length);
			challenge = dL.L(sha);
			gC.u(challenge);
			gC.M(ref check, challenge, publicPoint, sValue);

			encoded = new byte[32];
			gC.C(encoded, check);

			// Is r == r'
			for (int i = 0; i < 32; i++) {
				if (encoded[i] != signature[i]) return false;
			}
			return true;
		}

		private static void Ed448Sign(byte[] message, int offset, int count, byte[] context, byte[] publicKey, byte[] privateKey, byte[] signature) {
			// Keys are 57 bytes and the signature exactly 114: R goes in bytes 0–56, S in 57–112,
			// and byte 113 is set to 0.
			if (privateKey.Length != 57 || publicKey.Length != 57) throw new CryptographicException("Bad key parameter length");
			if (context.Length > 255) throw new CryptographicException("Bad context parameter length");
			if (signature.Length != 114) throw new CryptographicException("Bad signature parameter length");

			uint[] secret, challengeWords, nonceWords;
			gt point = new gt();
			byte[] expanded, nonce, challenge, encoded, dom;
			Lz shake = new Lz();

			// shake.g(912) is set before each hash, and the expanded key is then read at bytes
			// 0–56 and 57–113.
			shake.g(912);
			expanded = shake.ComputeHash(privateKey, 0, 57);
			// Clamping: AND 252 clears the low two bits of byte 0, and OR 128 sets the top bit of
			// byte 55. gC.Uf then loads the scalar into 14 words.
			expanded[0] = (byte)(expanded[0] & 252);
			expanded[55] = (byte)(expanded[55] | 128);
			secret = new uint[14];
			gC.Uf(ref secret, expanded);

			// gen r part
			shake.Initialize();
			shake.g(912);
			shake.TransformBlock(Ed448Domain, 0, Ed448Domain.Length, Ed448Domain, 0);
			dom = JqY.UC(context.Length);
			shake.TransformBlock(dom, 0, dom.Length, dom, 0);
			shake.TransformBlock(context, 0, context.Length, context, 0);
			// The nonce hash uses the upper 57 bytes of the expanded key, after the domain prefix
			// and the context.
			shake.TransformBlock(expanded, 57, 57, expanded, 57);
			shake.TransformFinalBlock(message, offset, count);
			nonce = dL.L(shake);
			nonceWords = new uint[14];
			gC.sJ(ref nonceWords, nonce, nonce.Length);

			// gen R value
			gC.UJ(point, nonceWords);
			gC.nH(signature, point);

			// hash R | A | M
			shake.Initialize();
			shake.g(912);
			shake.TransformBlock(Ed448Domain, 0, Ed448Domain.Length, Ed448Domain, 0);
			shake.TransformBlock(dom, 0, dom.Length, dom, 0);
			shake.TransformBlock(context, 0, context.Length, context, 0);
			shake.TransformBlock(signature, 0, 57, signature, 0);
			shake.TransformBlock(publicKey, 0, 57, publicKey, 0);
			shake.TransformFinalBlock(message, offset, count);
			challenge = dL.L(shake);
			challengeWords = new uint[14];
			gC.sJ(ref challengeWords, challenge, challenge.Length);
			// gC.y combines the nonce, challenge and secret words into nonceWords, and gC.so
			// writes them as the 56 bytes of S at offset 57.
			gC.y(ref nonceWords, 14, challengeWords, 14, secret, 14, -1);
			encoded = new byte[56];
			gC.so(ref encoded, nonceWords, 56);
			Array.Copy(encoded, 0, signature, 57, 56);
			// Byte 113 stays 0, and both Ed448 verifiers reject a signature whose last byte is not
			// 0.
			signature[113] = 0;
		}

		private static void Ed448phSign(byte[] message, int offset, int count, bool prehashed, byte[] context, byte[] publicKey, byte[] privateKey, byte[] signature) {
			if (privateKey.Length != 57 || publicKey.Length != 57) throw new CryptographicException("Bad key parameter length");
			if (context.Length > 255) throw new CryptographicException("Bad context parameter length");
			if (signature.Length != 114) throw new CryptographicException("Bad signature parameter length");

			uint[] secret, challengeWords, nonceWords;
			gt point = new gt();
			byte[] expanded, nonce, challenge, encoded, dom, dig;
			Lz shake = new Lz();

			// With prehashed set, the 64 input bytes are used as the digest; otherwise
			// shake.g(512) is set and the message is hashed. Initialize and g(912) then reset
			// shake for the key expansion.
			if (prehashed) {
				if (count != 64) throw new CryptographicException("Bad message hash length");
				dig = new byte[count];
				Array.Copy(message, offset, dig, 0, count);
			} else {
				shake.g(512);
				dig = shake.ComputeHash(message, offset, count);
			}

			shake.Initialize();
			shake.g(912);
			expanded = shake.ComputeHash(privateKey, 0, 57);
			expanded[0] = (byte)(expanded[0] & 252);
			expanded[55] = (byte)(expanded[55] | 128);
			secret = new uint[14];
			gC.Uf(ref secret, expanded);

			// calc r part
			shake.Initialize();
			shake.g(912);
			// From here the steps match Ed448Sign, but with Ed448PhDomain and the digest in place
			// of the message.
			shake.TransformBlock(Ed448PhDomain, 0, Ed448PhDomain.Length, Ed448PhDomain, 0);
			dom = JqY.UC(context.Length);
			shake.TransformBlock(dom, 0, dom.Length, dom, 0);
			shake.TransformBlock(context, 0, context.Length, context, 0);
			shake.TransformBlock(expanded, 57, 57, expanded, 57);
			shake.TransformFinalBlock(dig, 0, dig.Length);
			nonce = dL.L(shake);
			nonceWords = new uint[14];
			gC.sJ(ref nonceWords, nonce, nonce.Length);

			gC.UJ(point, nonceWords);
			gC.nH(signature, point);

			// hash R | A | M
			shake.Initialize();
			shake.g(912);
			shake.TransformBlock(Ed448PhDomain, 0, Ed448PhDomain.Length, Ed448PhDomain, 0);
			shake.TransformBlock(dom, 0, dom.Length, dom, 0);
			shake.TransformBlock(context, 0, context.Length, context, 0);
			shake.TransformBlock(signature, 0, 57, signature, 0);
			shake.TransformBlock(publicKey, 0, 57, publicKey, 0);
			shake.TransformFinalBlock(dig, 0, dig.Length);
			challenge = dL.L(shake);
			challengeWords = new uint[14];

			gC.sJ(ref challengeWords, challenge, challenge.Length);
			gC.y(ref nonceWords, 14, challengeWords, 14, secret, 14, -1);
			encoded = new byte[56];
			gC.so(ref encoded, nonceWords, 56);
			Array.Copy(encoded, 0, signature, 57, 56);
			signature[113] = 0;
		}

		private static bool Ed448Verify(byte[] message, int offset, int count, byte[] context, byte[] publicKey, byte[] signature) {
			if (publicKey.Length != 57) throw new CryptographicException("Bad public key parameter length");
			if (signature.Length != 114) throw new CryptographicException("Bad signature parameter length");
			if (context.Length > 255) throw new CryptographicException("Bad context parameter length");

			gx sum = new gx();
			gx rPoint = new gx();
			gx sPoint = new gx();
			gi rCached = new gi();
			gt publicPoint = new gt();
			gt rDecoded = new gt();

			// If point is invalid then so is signature.
			if (signature[113] != 0 || !gC.nW(ref publicPoint, publicKey) || !gC.nW(ref rDecoded, signature)) {
				return false;
			}

			byte[] sBytes = new byte[57];
			uint[] sWords = new uint[14];
			Array.Copy(signature, 57, sBytes, 0, 57);
			// The S half, bytes 57–113, goes through gC.Uf, and a return of 0 rejects the
			// signature.
			if (gC.Uf(ref sWords, sBytes) == 0) return false;

			byte[] challenge, dom;
			Lz shake = new Lz();

			// hash dom4(0, C), R, A, M
			shake.g(912);
			shake.TransformBlock(Ed448Domain, 0, Ed448Domain.Length, Ed448Domain, 0);
			dom = JqY.UC(context.Length);
			shake.TransformBlock(dom, 0, dom.Length, dom, 0);
			shake.TransformBlock(context, 0, context.Length, context, 0);
			shake.TransformBlock(signature, 0, 57, signature, 0);
			shake.TransformBlock(publicKey, 0, 57, publicKey, 0);
			shake.TransformFinalBlock(message, offset, count);
			challenge = dL.L(shake);
			uint[] challengeWords = new uint[14];
			gC.sJ(ref challengeWords, challenge, challenge.Length);

			// sum is built from the public point, the challenge and R, and sPoint is built from S.
			// gC.z is applied to each before gC.Ug compares them.
			gC.sg(ref sPoint, sWords, 448);
			gC.Up(ref sum, publicPoint);
			gC.Ux(ref sum, challengeWords);
			gC.Up(ref rPoint, rDecoded);
			gC.UU(ref rCached, rPoint);
			gC.nz(ref sum, rCached);

			gC.z(sPoint);
			gC.z(sum);

			return gC.Ug(sum, sPoint);
		}

		private static bool Ed448phVerify(byte[] message, int offset, int count, bool prehashed, byte[] context, byte[] publicKey, byte[] signature) {
			if (publicKey.Length != 57) throw new CryptographicException("Bad public key parameter length");
			if (signature.Length != 114) throw new CryptographicException("Bad signature parameter length");
			if (context.Length > 255) throw new CryptographicException("Bad context parameter length");

			gx sum = new gx();
			gx rPoint = new gx();
			gx sPoint = new gx();
			gi rCached = new gi();
			gt publicPoint = new gt();
			gt rDecoded = new gt();

			// Same up-front checks as Ed448Verify.
			if (signature[113] != 0 || !gC.nW(ref publicPoint, publicKey) || !gC.nW(ref rDecoded, signature)) return false;

			byte[] sBytes = new byte[57];
			uint[] sWords = new uint[14];
			Array.Copy(signature, 57, sBytes, 0, 57);
			if (gC.Uf(ref sWords, sBytes) == 0) return false;

			byte[] challenge, dom, dig;
			Lz shake = new Lz();
			// Digest handling matches Ed448phSign, so signer and verifier must agree on the
			// prehashed flag.
			if (prehashed) {
				// Hash present in data
				if (count != 64) throw new CryptographicException("Bad message hash length");
				dig = new byte[count];
				Array.Copy(message, offset, dig, 0, count);
			} else {
				shake.g(512);
				dig = shake.ComputeHash(message, offset, count);
			}

			// hash dom4(1, C), R, A, PH(M)
			shake.Initialize();
			shake.g(912);

			shake.TransformBlock(Ed448PhDomain, 0, Ed448PhDomain.Length, Ed448PhDomain, 0);
			dom = JqY.UC(context.Length);

			shake.TransformBlock(dom, 0, dom.Length, dom, 0);
			shake.TransformBlock(context, 0, context.Length, context, 0);

			shake.TransformBlock(signature, 0, 57, signature, 0);
			shake.TransformBlock(publicKey, 0, 57, publicKey, 0);

			shake.TransformFinalBlock(dig, 0, dig.Length);
			challenge = dL.L(shake);
			uint[] challengeWords = new uint[14];

			gC.sJ(ref challengeWords, challenge, challenge.Length);

			gC.sg(ref sPoint, sWords, 448);
			gC.Up(ref sum, publicPoint);
			gC.Ux(ref sum, challengeWords);
			gC.Up(ref rPoint, rDecoded);
			gC.UU(ref rCached, rPoint);
			gC.nz(ref sum, rCached);

			gC.z(sPoint);
			gC.z(sum);

			return gC.Ug(sum, sPoint);
		}

		// A zero length buffer
		private static byte[] EmptyBuffer = new byte[0];
		/// <summary>
		/// Hashed first by the Ed25519 ctx sign and verify routines, before the value from JqY.UC
		/// and the context.
		/// </summary>
		private static byte[] Ed25519CtxDomain = new byte[] { 0x53, 0x69, 0x67, 0x45, 0x64, 0x32, 0x35, 0x35, 0x31, 0x39, 0x20, 0x6e, 0x6f, 0x20, 0x45, 0x64, 0x32, 0x35, 0x35, 0x31, 0x39, 0x20, 0x63, 0x6f, 0x6c, 0x6c, 0x69, 0x73, 0x69, 0x6f, 0x6e, 0x73, 0x00 };
		/// <summary>
		/// Differs from the table above only in its last byte, and is used by the Ed25519 ph
		/// routines.
		/// </summary>
		private static byte[] Ed25519PhDomain = new byte[] { 0x53, 0x69, 0x67, 0x45, 0x64, 0x32, 0x35, 0x35, 0x31, 0x39, 0x20, 0x6e, 0x6f, 0x20, 0x45, 0x64, 0x32, 0x35, 0x35, 0x31, 0x39, 0x20, 0x63, 0x6f, 0x6c, 0x6c, 0x69, 0x73, 0x69, 0x6f, 0x6e, 0x73, 0x01 };

		/// <summary>
		/// Prefix hashed by plain Ed448 signing and verification.
		/// </summary>
		private static byte[] Ed448Domain = new byte[] { 0x53, 0x69, 0x67, 0x45, 0x64, 0x34, 0x34, 0x38, 0x00 };
		/// <summary>
		/// Differs from Ed448Domain only in its last byte, and is used by the Ed448 ph routines.
		/// </summary>
		private static byte[] Ed448PhDomain = new byte[] { 0x53, 0x69, 0x67, 0x45, 0x64, 0x34, 0x34, 0x38, 0x01 };

		private static byte[] DerivePkLabel = new byte[] {
			0x64, 0x65, 0x72, 0x69, 0x76, 0x65, 0x70, 0x6b
		};
		private static byte[] SignNonceLabel = new byte[] {
			115, 105, 103, 110, 111, 110, 99, 101
		};
	} // end of class
} // end of namespace
