using System;
using System.Security.Cryptography;
using System.Threading.Tasks;
using BcBigInteger = Org.BouncyCastle.Math.BigInteger;

namespace alviVia {
	/// <summary>
	/// OpenPGP transferable key of the async engine (public or secret): the primary key packet (JNa,
	/// or JNr for a secret key), its direct-key and revocation signatures (JNM), its user ids (JNJ),
	/// user attributes (JNB) and subkeys (JNe), as a keyring holds them. A lone revocation
	/// certificate is held with no key packet. Jig keeps one for the public and one for the secret
	/// part of a key; JNx decodes (E) and encodes (i) keyrings of them. The packet classes do the
	/// OpenPGP work (JKP signs and verifies, JNr unlocks and protects); session keys are wrapped
	/// with BouncyCastle. Twin of the sync family's BJe.
	/// </summary>
	internal sealed class JNw : Jqr {
		private JNa key;
		private Joi keySignatures = new Joi();
		private Joi userIds = new Joi();
		private Joi attributes = new Joi();
		private Joi subkeys = new Joi();
		private bool revocationCertificate;
		private int trust;

		public JNw() {
			key = null;
			revocationCertificate = false;
			trust = 0;
		}

		// ----- keyrings -----

		/// <summary>
		/// Decodes the binary packets of a keyring into keys, appended to keys. A packet that cannot
		/// be placed, or a packet stream that breaks off, is reported in errors and the keys read so
		/// far are kept. With verify set every self-signature is checked, and a key whose check
		/// fails is reported and left out.
		/// </summary>
		public static void E(byte[] data, int length, Joi keys, bool verify, Joe errors) {
			Joi packets = new Joi();
			try {
				JNh.k(packets, data, length);
			} catch (Jqo ex) {
				errors.mI("Cannot decode key packets: " + Jqo.B(ex));
			}
			JNw current = null;
			JNJ userId = null;
			JNB attribute = null;
			JNe subkey = null;
			for (int i = 0; i < packets.Count; i++) {
				JNN packet = (JNN)packets[i];
				int tag = packet.D();
				if (tag == 5 || tag == 6) {
					current = new JNw();
					current.key = (JNa)packet;
					keys.Add(current);
					userId = null;
					attribute = null;
					subkey = null;
					continue;
				}
				if (current == null || current.revocationCertificate) {
					// Only a revocation signature may stand without its key: a revocation certificate.
					JKP signature = packet as JKP;
					if (signature != null && signature.w() == 32) {
						current = new JNw();
						current.revocationCertificate = true;
						JNM revocation = new JNM();
						revocation.a(null, signature);
						current.keySignatures.Add(revocation);
						keys.Add(current);
					} else if (tag != 12) {
						errors.mI("Unexpected packet before a key packet: " + Jiu.YL(tag));
					}
					continue;
				}
				switch (tag) {
				case 7:
				case 14:
					subkey = new JNe();
					subkey.X((JNa)packet);
					current.subkeys.Add(subkey);
					userId = null;
					attribute = null;
					break;
				case 13:
					userId = new JNJ();
					userId.n((JNS)packet);
					current.userIds.Add(userId);
					attribute = null;
					subkey = null;
					break;
				case 17:
					attribute = new JNB();
					attribute.Y((JNf)packet);
					current.attributes.Add(attribute);
					userId = null;
					subkey = null;
					break;
				case 12:
					// A trust packet right after the key packet carries the owner trust in its first byte.
					if (userId == null && attribute == null && subkey == null && packet.i() > 0) {
						current.trust = packet.R()[0];
					}
					break;
				case 2:
					current.Place((JKP)packet, userId, attribute, subkey);
					break;
				default:
					errors.mI("Unexpected packet in a key: " + Jiu.YL(tag));
					break;
				}
			}
			if (!verify) return;
			for (int i = keys.Count - 1; i >= 0; i--) {
				JNw item = (JNw)keys[i];
				try {
					item.z();
				} catch (Jqo ex) {
					errors.mI(Jqo.B(ex));
					keys.RemoveAt(i);
				}
			}
		}

		/// <summary>A signature goes to the subkey, user attribute or user id it follows, else to the key.</summary>
		private void Place(JKP signature, JNJ userId, JNB attribute, JNe subkey) {
			if (subkey != null) {
				// The first binding signature (type 24) binds the subkey; the others stay beside it.
				if (signature.w() == 24 && !Bound(subkey)) {
					subkey.w(signature);
				} else {
					subkey.n(signature);
				}
			} else if (userId != null) {
				int type = signature.w();
				if (type >= 16 && type <= 19 && IsOwn(signature)) {
					userId.M(signature, 1);
				} else {
					userId.a(signature, 0);
				}
			} else if (attribute != null) {
				attribute.R(signature);
			} else {
				JNM item = new JNM();
				item.a(key, signature);
				keySignatures.Add(item);
			}
		}

		private static bool Bound(JNe subkey) {
			Joi list = new Joi();
			subkey.C(list);
			return list.Count > 0 && ((JKP)list[0]).w() == 24;
		}

		private bool IsOwn(JKP signature) {
			JoP id = new JoP();
			key.L(id);
			return id.H(signature.fe(), 8) && signature.fe().Length == 8;
		}

		/// <summary>Encodes keys as one binary keyring (each key's packets in order) into output.</summary>
		public static void i(Joi keys, JoP output) {
			Joi packets = new Joi();
			for (int index = 0; keys != null && index < keys.Count; index++) {
				a((JNw)keys[index], false, packets);
			}
			JNh.a(packets, output);
		}

		/// <summary>
		/// The packets of a key, in keyring order, appended to packets; publicOnly turns the secret key
		/// packets into their public forms.
		/// </summary>
		public static void a(JNw source, bool publicOnly, Joi packets) {
			if (source.key != null) {
				packets.Add(publicOnly ? PublicPacket(source.key) : source.key);
			}
			for (int k = 0; k < source.keySignatures.Count; k++) {
				packets.Add(((JNM)source.keySignatures[k]).F());
			}
			for (int k = 0; k < source.userIds.Count; k++) {
				JNJ userId = (JNJ)source.userIds[k];
				packets.Add(userId.j());
				userId.C(packets);
			}
			for (int k = 0; k < source.attributes.Count; k++) {
				JNB attribute = (JNB)source.attributes[k];
				packets.Add(attribute.F());
				attribute.X(packets);
			}
			for (int k = 0; k < source.subkeys.Count; k++) {
				JNe subkey = (JNe)source.subkeys[k];
				if (publicOnly) {
					JNe copy = new JNe();
					subkey.F(copy, true);
					subkey = copy;
				}
				packets.Add(subkey.M());
				subkey.C(packets);
			}
		}

		private static JNa PublicPacket(JNa source) {
			JNa copy = source.D() == 7 || source.D() == 14 ? (JNa)new JNv() : new JNa();
			copy.k(source);
			return copy;
		}

		/// <summary>Gives target the public part of this key (the secret values are left out).</summary>
		public void NI(JNw target) {
			target.key = key == null ? null : PublicPacket(key);
			target.revocationCertificate = revocationCertificate;
			target.trust = trust;
			target.keySignatures.Clear();
			target.userIds.Clear();
			target.attributes.Clear();
			target.subkeys.Clear();
			for (int k = 0; k < keySignatures.Count; k++) {
				JNM copy = new JNM();
				copy.a(target.key, ((JNM)keySignatures[k]).F());
				target.keySignatures.Add(copy);
			}
			for (int k = 0; k < userIds.Count; k++) target.userIds.Add(((JNJ)userIds[k]).Clone());
			for (int k = 0; k < attributes.Count; k++) target.attributes.Add(((JNB)attributes[k]).Clone());
			for (int k = 0; k < subkeys.Count; k++) {
				JNe copy = new JNe();
				((JNe)subkeys[k]).F(copy, true);
				target.subkeys.Add(copy);
			}
		}

		/// <summary>Drops the user ids and subkeys that other holds too.</summary>
		public void NT(JNw other) {
			for (int k = userIds.Count - 1; k >= 0; k--) {
				if (other.Ne(((JNJ)userIds[k]).w())) userIds.RemoveAt(k);
			}
			for (int k = subkeys.Count - 1; k >= 0; k--) {
				string id = ((JNe)subkeys[k]).g();
				for (int m = 0; m < other.subkeys.Count; m++) {
					if (string.Equals(((JNe)other.subkeys[m]).g(), id, StringComparison.OrdinalIgnoreCase)) {
						subkeys.RemoveAt(k);
						break;
					}
				}
			}
		}

		// ----- what the key is -----

		/// <summary>True for a secret key.</summary>
		public bool P() {
			return key != null && key.D() == 5;
		}

		/// <summary>True for a revocation certificate (a revocation signature without its key).</summary>
		public bool w() {
			return revocationCertificate;
		}

		/// <summary>Fingerprint in hex.</summary>
		public string L() {
			if (key == null) return "";
			JoP print = new JoP();
			JoP hex = new JoP();
			key.n(print);
			Jiu.i(print.t(), print.L(), hex);
			return hex.F();
		}

		/// <summary>Appends the fingerprint in hex (a revocation certificate: the issuer key id).</summary>
		public void Nc(JoP output) {
			if (key == null) {
				Y(output, true);
				return;
			}
			output.j(L());
		}

		/// <summary>Appends the key id in hex: 16 digits, or the last 8 when longForm is false.</summary>
		public void Y(JoP output, bool longForm) {
			JoP id = new JoP();
			if (key != null) {
				key.L(id);
			} else if (keySignatures.Count > 0) {
				id.w(((JNM)keySignatures[0]).F().fe());
			}
			if (id.L() < 8) return;
			JoP hex = new JoP();
			Jiu.i(id.t(), id.L(), hex);
			output.j(longForm ? hex.F() : hex.F().Substring(8));
		}

		/// <summary>Appends the keygrip, the name of the key's file in private-keys-v1.d.</summary>
		public void Nv(JoP output) {
			key.B(output);
		}

		/// <summary>The path of the key's secret file in the folder dir (its keygrip plus ".key").</summary>
		public void u(string dir, JoP output) {
			output.H();
			key.i(dir, output);
		}

		/// <summary>Size of the key in bits.</summary>
		public int i() {
			if (key == null) return 0;
			switch (key.w()) {
			case 1:
			case 2:
			case 3:
				return new BcBigInteger(1, key.M()).BitLength;
			case 16:
			case 17:
				return new BcBigInteger(1, key.UI()).BitLength;
			default:
				dv ec = key.Ud() as dv;
				return ec == null ? 0 : ec.C() * 8;
			}
		}

		/// <summary>The public-key algorithm id of the primary key (0 without one).</summary>
		public int X() {
			return key == null ? 0 : key.w();
		}

		/// <summary>
		/// The fewest hash bits a signature of the key needs: the size of q for DSA, of the curve for
		/// ECDSA; 0 (no minimum) for the other algorithms.
		/// </summary>
		public int M() {
			if (key == null) return 0;
			switch (key.w()) {
			case 17:
				return new BcBigInteger(1, key.Ub()).BitLength;
			case 19:
				dv ec = key.Ud() as dv;
				return ec == null ? 0 : ec.C() * 8;
			default:
				return 0;
			}
		}

		/// <summary>The flags of the features subpacket of the primary user id's self-signature (0 when none).</summary>
		public int S() {
			return userIds.Count > 0 ? ((JNJ)userIds[0]).k() : 0;
		}

		/// <summary>The owner trust read with the key (0 when the keyring held none).</summary>
		public int C() {
			return trust;
		}

		/// <summary>The primary user id (the first one), or "".</summary>
		public string g() {
			return userIds.Count > 0 ? ((JNJ)userIds[0]).w() : "";
		}

		/// <summary>Appends every user id, separated by ", ".</summary>
		public void NA(JoP output) {
			for (int k = 0; k < userIds.Count; k++) {
				if (k > 0) output.j(", ");
				output.j(((JNJ)userIds[k]).w());
			}
		}

		/// <summary>Preferred symmetric algorithms of the primary user id.</summary>
		public void NW(JoP output) {
			if (userIds.Count > 0) ((JNJ)userIds[0]).S(output); else output.w(Jiu.i());
		}

		/// <summary>Preferred hash algorithms of the primary user id.</summary>
		public void NQ(JoP output) {
			if (userIds.Count > 0) ((JNJ)userIds[0]).g(output); else output.w(Jiu.X());
		}

		/// <summary>Preferred compression algorithms of the primary user id.</summary>
		public void NK(JoP output) {
			if (userIds.Count > 0) ((JNJ)userIds[0]).M(output); else output.B(JNP.Y, 4);
		}

		/// <summary>The direct-key and revocation signatures of the key (JNM).</summary>
		public Joi a() {
			return keySignatures;
		}

		/// <summary>The user ids (JNJ).</summary>
		public Joi o() {
			return userIds;
		}

		/// <summary>The subkeys (JNe).</summary>
		public Joi q() {
			return subkeys;
		}

		/// <summary>
		/// True when pattern names the key: part of a user id (any case), or the key id, short key id
		/// or fingerprint of the key or of a subkey (hex, "0x" optional).
		/// </summary>
		public bool Ny(string pattern) {
			if (Jiu.YD(pattern)) return false;
			for (int k = 0; k < userIds.Count; k++) {
				if (((JNJ)userIds[k]).w().IndexOf(pattern, StringComparison.OrdinalIgnoreCase) >= 0) return true;
			}
			string hex = pattern.StartsWith("0x", StringComparison.OrdinalIgnoreCase) ? pattern.Substring(2) : pattern;
			if (hex.Length < 8) return false;
			if (key != null && IdMatches(key, hex)) return true;
			for (int k = 0; k < subkeys.Count; k++) {
				if (IdMatches(((JNe)subkeys[k]).M(), hex)) return true;
			}
			return false;
		}

		/// <summary>True when value is one of the user ids exactly, or the keygrip of the key or a subkey.</summary>
		public bool Ne(string value) {
			if (Jiu.YD(value)) return false;
			for (int k = 0; k < userIds.Count; k++) {
				if (string.Equals(((JNJ)userIds[k]).w(), value, StringComparison.Ordinal)) return true;
			}
			if (key == null) return false;
			JoP grip = new JoP();
			key.B(grip);
			if (grip.wj(value)) return true;
			for (int k = 0; k < subkeys.Count; k++) {
				grip.H();
				((JNe)subkeys[k]).S(grip);
				if (grip.wj(value)) return true;
			}
			return false;
		}

		private static bool IdMatches(JNa packet, string hex) {
			JoP print = new JoP();
			JoP text = new JoP();
			packet.n(print);
			Jiu.i(print.t(), print.L(), text);
			return text.F().EndsWith(hex, StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// True when the key named by keyId (the key or a subkey) is revoked or expired, so a
		/// signature it made is reported apart from a plainly valid one.
		/// </summary>
		public bool Ns(string keyId) {
			if (key == null) return true;
			for (int k = 0; k < subkeys.Count; k++) {
				JNe subkey = (JNe)subkeys[k];
				if (!Jiu.YD(keyId) && IdMatches(subkey.M(), keyId)) return subkey.aa() || subkey.aN() || Revoked();
			}
			return Revoked() || Expired();
		}

		private bool Revoked() {
			for (int k = 0; k < keySignatures.Count; k++) {
				if (((JNM)keySignatures[k]).j()) return true;
			}
			return false;
		}

		private bool Expired() {
			for (int k = 0; k < userIds.Count; k++) {
				long lifetime = ((JNJ)userIds[k]).L();
				if (lifetime > 0 && Jiu.q() > key.C() + lifetime * 1000L) return true;
			}
			return false;
		}

		/// <summary>
		/// Checks the self-signatures of the user ids, the subkey bindings and the key's own
		/// revocation signatures; a bad one throws 119. Each is checked once.
		/// </summary>
		public void z() {
			if (key == null) return;
			for (int k = 0; k < userIds.Count; k++) ((JNJ)userIds[k]).nS(key);
			for (int k = 0; k < subkeys.Count; k++) ((JNe)subkeys[k]).t(key);
			for (int k = 0; k < keySignatures.Count; k++) ((JNM)keySignatures[k]).S(key);
		}

		/// <summary>Whether signature, made by signer's key, certifies packet of this key.</summary>
		public bool E(JNw signer, JKP signature, JNN packet) {
			if (signer == null || signer.key == null || key == null) return false;
			try {
				return signature.As(signer.key, key, packet);
			} catch (Jqo) {
				return false;
			}
		}

		// ----- keys for a job -----

		/// <summary>
		/// The key packet for signing (encrypt false) or encrypting: the subkey keyId names, else the
		/// primary key when its flags allow the job (signing prefers it), else the first usable subkey.
		/// </summary>
		private JNa Pick(string keyId, bool encrypt) {
			if (key == null) throw new Jqo(114, Jiu.YP(114));
			string hex = Jiu.YD(keyId) || keyId == "*" ? null : (keyId.StartsWith("0x", StringComparison.OrdinalIgnoreCase) ? keyId.Substring(2) : keyId);
			for (int k = 0; hex != null && hex.Length >= 8 && k < subkeys.Count; k++) {
				JNe subkey = (JNe)subkeys[k];
				if (IdMatches(subkey.M(), hex) && Jiu.n(subkey.E(), subkey.S(), encrypt, !encrypt)) return subkey.M();
			}
			int flags = userIds.Count > 0 ? ((JNJ)userIds[0]).n() : 0;
			bool primary = Jiu.n(key.w(), flags, encrypt, !encrypt);
			if (primary && !encrypt) return key;
			for (int k = 0; k < subkeys.Count; k++) {
				JNe subkey = (JNe)subkeys[k];
				if (subkey.aa() || subkey.aN()) continue;
				if (Jiu.n(subkey.E(), subkey.S(), encrypt, !encrypt)) return subkey.M();
			}
			if (primary) return key;
			throw new Jqo(encrypt ? 123 : 120, encrypt ? "The key has no encryption key." : "The key has no signing key.");
		}

		private static JNr Secret(JNa packet) {
			JNr secret = packet as JNr;
			if (secret == null) throw new Jqo(114, "The secret key is not available in the current key.");
			return secret;
		}

		private JNr Primary() {
			return Secret(key);
		}

		/// <summary>Fills the one-pass signature packet that goes before data this key signs.</summary>
		public void w(byte hashAlgorithm, JNi onePass, string keyId, int keyIdMode) {
			JNa signing = Pick(keyId, false);
			JoP id = new JoP();
			signing.L(id);
			onePass.Nb(hashAlgorithm);
			onePass.Nc(signing.w());
			onePass.j(id.t(), id.L());
		}

		/// <summary>
		/// Signs the data fed into hash into signature (type 1 for text, 0 for binary) with the
		/// signing key, unlocked by passphrase.
		/// </summary>
		public void I(xe hash, byte hashAlgorithm, string passphrase, JKP signature, string keyId, int keyIdMode, bool textMode) {
			JNr signing = Secret(Pick(keyId, false));
			int type = textMode ? 1 : 0;
			signature.i(type);
			signature.B(((JNa)signing).w());
			signature.V(hashAlgorithm);
			signature.F(type);
			signature.S(signing, passphrase, false, hash);
		}

		/// <summary>Whether signature, by the key or subkey keyId names, is good for the data fed into hash.</summary>
		public bool H(JKP signature, string keyId, xe hash) {
			JNa signer = key;
			for (int k = 0; !Jiu.YD(keyId) && k < subkeys.Count; k++) {
				JNe subkey = (JNe)subkeys[k];
				if (IdMatches(subkey.M(), keyId)) signer = subkey.M();
			}
			if (signer == null) return false;
			return signature.Qs(signer, hash);
		}

		/// <summary>
		/// Encrypts the session key that file holds (its algorithm, the key and their checksum) to the
		/// encryption key, and sets the packet body: version 3, the key id, the algorithm and the
		/// encrypted values.
		/// </summary>
		public void u(JNo file, string keyId, int keyIdMode) {
			JNa recipient = Pick(keyId, true);
			JoP message = new JoP();
			message.S(file.X());
			message.B(file.z(), file.QD());
			Jiu.g(file.z(), file.QD(), message);
			JoP body = new JoP();
			JoP id = new JoP();
			recipient.L(id);
			body.S(3);
			body.B(id.t(), 8);
			body.S(recipient.w());
			object publicKey = recipient.Ud();
			if (publicKey is RSAParameters) {
				RSAParameters rsa = (RSAParameters)publicKey;
				Org.BouncyCastle.Crypto.Encodings.Pkcs1Encoding engine = new Org.BouncyCastle.Crypto.Encodings.Pkcs1Encoding(new Org.BouncyCastle.Crypto.Engines.RsaEngine());
				engine.Init(true, new Org.BouncyCastle.Crypto.Parameters.ParametersWithRandom(
					new Org.BouncyCastle.Crypto.Parameters.RsaKeyParameters(false, new BcBigInteger(1, rsa.Modulus), new BcBigInteger(1, rsa.Exponent)),
					new Org.BouncyCastle.Security.SecureRandom()));
				byte[] sealedKey = engine.ProcessBlock(message.t(), 0, message.L());
				JNN.j(body, sealedKey, sealedKey.Length);
			} else if (publicKey is gY) {
				gY elGamal = (gY)publicKey;
				Org.BouncyCastle.Crypto.Encodings.Pkcs1Encoding engine = new Org.BouncyCastle.Crypto.Encodings.Pkcs1Encoding(new Org.BouncyCastle.Crypto.Engines.ElGamalEngine());
				engine.Init(true, new Org.BouncyCastle.Crypto.Parameters.ParametersWithRandom(
					new Org.BouncyCastle.Crypto.Parameters.ElGamalPublicKeyParameters(new BcBigInteger(1, elGamal.Y),
						new Org.BouncyCastle.Crypto.Parameters.ElGamalParameters(new BcBigInteger(1, elGamal.P), new BcBigInteger(1, elGamal.G))),
					new Org.BouncyCastle.Security.SecureRandom()));
				byte[] sealedKey = engine.ProcessBlock(message.t(), 0, message.L());
				int half = sealedKey.Length / 2;
				JNN.j(body, JqY.S(sealedKey, 0, half), half);
				JNN.j(body, JqY.S(sealedKey, half, half), half);
			} else if (publicKey is dv) {
				// ECDH (RFC 6637): an ephemeral key on the recipient's curve agrees a secret, the KDF
				// makes the key-wrap key, and AES key wrap seals the padded message.
				dv peer = (dv)publicKey;
				dv ephemeral = xe.a(peer.I);
				xe agreement = new xe();
				agreement.Y(ephemeral);
				byte[] point = ephemeral.z() ? Jiu.F(ephemeral.dbr) : ephemeral.Q().GetEncoded(false);
				int padding = 8 - message.L() % 8;
				for (int k = 0; k < padding; k++) message.S((byte)padding);
				Org.BouncyCastle.Crypto.Engines.Rfc3394WrapEngine wrap = new Org.BouncyCastle.Crypto.Engines.Rfc3394WrapEngine(new Org.BouncyCastle.Crypto.Engines.AesEngine());
				wrap.Init(true, new Org.BouncyCastle.Crypto.Parameters.KeyParameter(WrapKey(recipient, agreement, peer)));
				byte[] wrapped = wrap.Wrap(message.t(), 0, message.L());
				JNN.j(body, point, point.Length);
				body.S((byte)wrapped.Length);
				body.B(wrapped, wrapped.Length);
			} else {
				throw new Jqo(109, "Unsupport public-key algorithms: " + Jiu.mQ(recipient.w()));
			}
			file.i(body.t(), body.L());
		}

		/// <summary>
		/// Decrypts the session key of file with the secret key or subkey its key id names (all
		/// encryption keys are tried for a zero key id), and sets it and its algorithm on file.
		/// </summary>
		public void w(JNo file, string passphrase) {
			JNN reader = new JNN();
			reader.i(file.R(), file.i());
			reader.Y();
			reader.w(1);
			JoP id = new JoP();
			reader.k(id);
			int algorithm = reader.w(1);
			JoP first = new JoP();
			JoP second = new JoP();
			reader.F(first, false);
			if (algorithm == 16) reader.F(second, false);
			if (algorithm == 18) reader.H(second, reader.w(1));
			bool anyKey = true;
			for (int k = 0; k < 8; k++) if (id.t()[k] != 0) anyKey = false;
			Jqo failure = null;
			for (int k = -1; k < subkeys.Count; k++) {
				JNa candidate = k < 0 ? key : ((JNe)subkeys[k]).M();
				if (!(candidate is JNr) || candidate.w() != algorithm) continue;
				JoP candidateId = new JoP();
				candidate.L(candidateId);
				if (!anyKey && !candidateId.H(id.t(), 8)) continue;
				try {
					byte[] message = Open((JNr)candidate, passphrase, first.t(), second.t());
					JoP sum = new JoP();
					Jiu.g(JqY.S(message, 1, message.Length - 3), message.Length - 3, sum);
					if (sum.t()[0] != message[message.Length - 2] || sum.t()[1] != message[message.Length - 1]) {
						throw new Jqo(123, "The session key checksum does not match.");
					}
					file.o(message[0]);
					file.D(JqY.S(message, 1, message.Length - 3), message.Length - 3);
					return;
				} catch (Jqo ex) {
					failure = ex;
				} catch (Org.BouncyCastle.Crypto.InvalidCipherTextException ex) {
					failure = new Jqo(ex, 123, "Cannot decrypt the session key: " + ex.Message);
				}
			}
			throw failure ?? new Jqo(114, "The secret key is not available in the current key.");
		}

		private static byte[] Open(JNr secret, string passphrase, byte[] first, byte[] second) {
			object privateKey = secret.D(passphrase);
			if (privateKey is RSAParameters) {
				RSAParameters rsa = (RSAParameters)privateKey;
				Org.BouncyCastle.Crypto.Encodings.Pkcs1Encoding engine = new Org.BouncyCastle.Crypto.Encodings.Pkcs1Encoding(new Org.BouncyCastle.Crypto.Engines.RsaEngine());
				engine.Init(false, new Org.BouncyCastle.Crypto.Parameters.RsaKeyParameters(true, new BcBigInteger(1, rsa.Modulus), new BcBigInteger(1, rsa.D)));
				return engine.ProcessBlock(first, 0, first.Length);
			}
			if (privateKey is gY) {
				gY elGamal = (gY)privateKey;
				Org.BouncyCastle.Crypto.Parameters.ElGamalParameters group = new Org.BouncyCastle.Crypto.Parameters.ElGamalParameters(new BcBigInteger(1, elGamal.P), new BcBigInteger(1, elGamal.G));
				Org.BouncyCastle.Crypto.Encodings.Pkcs1Encoding engine = new Org.BouncyCastle.Crypto.Encodings.Pkcs1Encoding(new Org.BouncyCastle.Crypto.Engines.ElGamalEngine());
				engine.Init(false, new Org.BouncyCastle.Crypto.Parameters.ElGamalPrivateKeyParameters(new BcBigInteger(1, elGamal.D), group));
				int size = (group.P.BitLength + 7) / 8;
				byte[] block = new byte[2 * size];
				Array.Copy(first, 0, block, size - first.Length, first.Length);
				Array.Copy(second, 0, block, 2 * size - second.Length, second.Length);
				return engine.ProcessBlock(block, 0, block.Length);
			}
			if (((JNa)secret).w() == 18) {
				if (!secret.dj()) secret.L(passphrase);
				dv own = (dv)secret.Ud();
				dv peer = new dv();
				peer.I = own.I;
				if (own.z()) {
					// The packet keeps the native X25519 scalar as a big-endian number, so it is reversed.
					byte[] scalar = new byte[32];
					byte[] stored = secret.n();
					for (int k = 0; k < stored.Length && k < 32; k++) scalar[k] = stored[stored.Length - 1 - k];
					own.dbs = scalar;
					peer.dbr = Jiu.L(first);
				} else {
					own.U = secret.n();
					Org.BouncyCastle.Math.EC.ECPoint point = own.Domain().Curve.DecodePoint(first).Normalize();
					peer.A = Org.BouncyCastle.Utilities.BigIntegers.AsUnsignedByteArray(own.C(), point.AffineXCoord.ToBigInteger());
					peer.dbq = Org.BouncyCastle.Utilities.BigIntegers.AsUnsignedByteArray(own.C(), point.AffineYCoord.ToBigInteger());
				}
				xe agreement = new xe();
				agreement.Y(own);
				Org.BouncyCastle.Crypto.Engines.Rfc3394WrapEngine wrap = new Org.BouncyCastle.Crypto.Engines.Rfc3394WrapEngine(new Org.BouncyCastle.Crypto.Engines.AesEngine());
				wrap.Init(false, new Org.BouncyCastle.Crypto.Parameters.KeyParameter(WrapKey(secret, agreement, peer)));
				byte[] padded = wrap.Unwrap(second, 0, second.Length);
				int padding = padded[padded.Length - 1];
				if (padding < 1 || padding > 8 || padding > padded.Length) throw new Jqo(123, "Invalid session key padding.");
				return JqY.S(padded, 0, padded.Length - padding);
			}
			throw new Jqo(109, "Unsupport public-key algorithms: " + Jiu.mQ(((JNa)secret).w()));
		}

		/// <summary>
		/// The key-wrap key of RFC 6637: the KDF hash (named by the key's KDF parameters) over
		/// 00000001, the agreed secret and the curve OID, algorithm, KDF parameters, "Anonymous
		/// Sender    " and the recipient's fingerprint, cut to the size of the KDF cipher.
		/// </summary>
		private static byte[] WrapKey(JNa recipient, xe agreement, dv peer) {
			JNN reader = new JNN();
			reader.i(recipient.R(), recipient.Nb());
			reader.Y();
			reader.w(1);
			reader.w(4);
			reader.w(1);
			JoP oid = new JoP();
			reader.q(oid);
			JoP point = new JoP();
			reader.X(point);
			JoP kdf = new JoP();
			reader.H(kdf, reader.w(1));
			int hash = kdf.L() == 3 ? kdf.t()[1] : 8;
			int cipher = kdf.L() == 3 ? kdf.t()[2] : 9;
			JoP parameters = new JoP();
			parameters.S((byte)oid.L());
			parameters.B(oid.t(), oid.L());
			parameters.S(18);
			parameters.S(3);
			parameters.S(1);
			parameters.S((byte)hash);
			parameters.S((byte)cipher);
			parameters.j("Anonymous Sender    ");
			recipient.n(parameters);
			int method = hash == 2 ? 0 : hash == 11 ? 1 : hash == 8 ? 2 : hash == 9 ? 3 : hash == 10 ? 4 : -1;
			if (method < 0) throw new Jqo(126, "Unsupported KDF hash: " + Jiu.mr(hash));
			byte[] digest = agreement.Y(peer, method, new byte[] { 0, 0, 0, 1 }, parameters.t(), null);
			int size = cipher == 7 ? 16 : cipher == 8 ? 24 : cipher == 9 ? 32 : 0;
			if (size == 0 || size > digest.Length) throw new Jqo(125, "Unsupported KDF cipher: " + Jiu.mW(cipher));
			return JqY.S(digest, 0, size);
		}

		// ----- passphrases and secret files -----

		/// <summary>
		/// Unlocks the secret key with passphrase (a wrong one throws 122), and the secret subkeys
		/// that the same passphrase opens.
		/// </summary>
		public void Nl(string passphrase) {
			Primary().L(passphrase);
			for (int k = 0; k < subkeys.Count; k++) {
				JNr secret = ((JNe)subkeys[k]).M() as JNr;
				if (secret == null || secret.dj()) continue;
				try {
					secret.L(passphrase);
				} catch (Jqo) {
					// A subkey under another passphrase stays locked until it is used.
				}
			}
		}

		/// <summary>
		/// Changes the passphrase of the secret key from oldPassphrase to newPassphrase; with subkeys
		/// set the secret subkeys change too.
		/// </summary>
		public void k(string oldPassphrase, string newPassphrase, bool subkeysToo) {
			JNr primary = Primary();
			primary.L(oldPassphrase);
			primary.o(newPassphrase);
			for (int k = 0; subkeysToo && k < subkeys.Count; k++) {
				JNr secret = ((JNe)subkeys[k]).M() as JNr;
				if (secret == null) continue;
				secret.L(oldPassphrase);
				secret.o(newPassphrase);
			}
		}

		/// <summary>
		/// Builds this secret key from publicKey and the key file at path (private-keys-v1.d); each
		/// subkey whose file is in dir comes in as a secret subkey, the others stay public.
		/// </summary>
		public void B(JNw publicKey, string path, string dir) {
			JNr primary = CopyFrom(publicKey);
			primary.R(path);
			Restamp(primary);
			for (int k = 0; k < publicKey.subkeys.Count; k++) {
				JNe source = (JNe)publicKey.subkeys[k];
				JoP file = new JoP();
				source.Y(dir, file);
				JNe subkey = new JNe();
				if (Jiu.YS(file.F())) subkey.o(source, file.F()); else source.F(subkey, true);
				Restamp(subkey.M());
				subkeys.Add(subkey);
			}
		}

		/// <summary>The async twin of B.</summary>
		public async Task L(JNw publicKey, string path, string dir) {
			JNr primary = CopyFrom(publicKey);
			await primary.t(path);
			Restamp(primary);
			for (int k = 0; k < publicKey.subkeys.Count; k++) {
				JNe source = (JNe)publicKey.subkeys[k];
				JoP file = new JoP();
				source.Y(dir, file);
				JNe subkey = new JNe();
				if (Jiu.YS(file.F())) await subkey.V(source, file.F()); else source.F(subkey, true);
				Restamp(subkey.M());
				subkeys.Add(subkey);
			}
		}

		// A secret key packet copied from a public one holds only the public body, so it does not yet
		// know where its secret part starts; setting its own creation time again has it written
		// anew, which places that mark (signatures over the key hash the public part up to it).
		private static void Restamp(JNa packet) {
			packet.S((int)(packet.C() / 1000L));
		}

		private JNr CopyFrom(JNw publicKey) {
			publicKey.NI(this);
			subkeys.Clear();
			JNr primary = new JNr();
			primary.k(publicKey.key);
			key = primary;
			for (int k = 0; k < keySignatures.Count; k++) {
				JNM item = new JNM();
				item.a(key, ((JNM)keySignatures[k]).F());
				keySignatures[k] = item;
			}
			return primary;
		}

		/// <summary>Takes the secret values of the key files read by B or L, protected by passphrase.</summary>
		public void NU(string passphrase) {
			Primary().n(passphrase);
			for (int k = 0; k < subkeys.Count; k++) {
				JNr secret = ((JNe)subkeys[k]).M() as JNr;
				if (secret != null) secret.n(passphrase);
			}
		}

		/// <summary>Writes the secret key as a private-keys-v1.d key file at path.</summary>
		public async Task NO(string path) {
			await Primary().F(path);
		}

		// ----- changing the key -----

		private static JKP NewSignature(JNa signer, int type, byte hashAlgorithm) {
			JKP signature = new JKP();
			signature.i(type);
			signature.B(signer.w());
			signature.V(hashAlgorithm != 0 ? hashAlgorithm : Jiu.X()[0]);
			signature.F(type);
			return signature;
		}

		/// <summary>Certifies the user id userId of this key (every user id for "*") with issuer's secret key.</summary>
		public void n(JNw issuer, string passphrase, byte certificationLevel, string userId, string keyId, int keyIdMode) {
			JNr signer = issuer.Primary();
			int type = certificationLevel < 16 ? 16 + (certificationLevel & 3) : certificationLevel;
			int count = 0;
			for (int k = 0; k < userIds.Count; k++) {
				JNJ item = (JNJ)userIds[k];
				if (!(userId == "*" || Jiu.YD(userId) || item.w() == userId)) continue;
				JKP signature = new JKP();
				signature.i(type);
				signature.B(((JNa)signer).w());
				signature.V(Jiu.X()[0]);
				signature.F(0);
				signature.C(signer, key, passphrase, item.j());
				item.a(signature, 0);
				count++;
			}
			if (count == 0) throw new Jqo(121, "The user id is not found in the key: " + userId);
		}

		/// <summary>Adds the user id userId, self-signed by signingKey (hashAlgorithm 0: the default hash).</summary>
		public void j(JNw signingKey, string passphrase, byte hashAlgorithm, string userId) {
			JNr signer = signingKey.Primary();
			JNS packet = new JNS();
			packet.P(userId);
			JNJ item = new JNJ();
			item.n(packet);
			JNJ primary = userIds.Count > 0 ? (JNJ)userIds[0] : null;
			JKP signature = NewSignature(signer, 19, hashAlgorithm);
			signature.D(primary != null && primary.n() != 0 ? primary.n() : 15);
			signature.H(primary != null ? primary.L() : 0);
			signature.C(signer, key, passphrase, packet);
			item.M(signature, 2);
			userIds.Add(item);
		}

		/// <summary>Sets the key's expiration to seconds after its creation (0: never) in every self-signature.</summary>
		public void P(JNw signingKey, string passphrase, uint seconds) {
			JNr signer = signingKey.Primary();
			for (int k = 0; k < userIds.Count; k++) ((JNJ)userIds[k]).k(signer, passphrase, seconds);
		}

		/// <summary>True when the key with fingerprint (hex) is already a designated revoker of this key.</summary>
		public bool NN(string fingerprint) {
			for (int k = 0; k < keySignatures.Count; k++) {
				if (string.Equals(((JNM)keySignatures[k]).a(), fingerprint, StringComparison.OrdinalIgnoreCase)) return true;
			}
			return false;
		}

		/// <summary>
		/// Makes the key with fingerprint (hex) a designated revoker of this key: a direct-key
		/// signature (type 31) by signingKey with the revocation-key subpacket.
		/// </summary>
		public void U(JNw signingKey, string passphrase, byte hashAlgorithm, string fingerprint, bool sensitive, string keyId, int keyIdMode) {
			JNr signer = signingKey.Primary();
			byte[] print = JqY.UM(fingerprint);
			if (print.Length != 20) throw new Jqo(106, "Invalid revoker fingerprint: " + fingerprint);
			JKP signature = NewSignature(signer, 31, hashAlgorithm);
			signature.QQ(print, print.Length);
			signature.M(sensitive);
			signature.C(signer, key, passphrase, key);
			JNM item = new JNM();
			item.a(key, signature);
			keySignatures.Add(item);
		}

		/// <summary>
		/// Adds a revocation signature by issuer's secret key: of the key (type 32), of the subkey
		/// target names (type 40), or of the user id target (type 48).
		/// </summary>
		public void l(JNw issuer, string passphrase, string target, byte reasonCode, int signatureType, string reasonText, string keyId, int keyIdMode) {
			JNr signer = issuer.Primary();
			JKP signature = NewSignature(signer, signatureType, 0);
			signature.a(reasonCode);
			if (!Jiu.YD(reasonText)) signature.k(reasonText);
			if (signatureType == 40) {
				for (int k = 0; k < subkeys.Count; k++) {
					JNe subkey = (JNe)subkeys[k];
					if (!IdMatches(subkey.M(), target)) continue;
					signature.C(signer, key, passphrase, subkey.M());
					subkey.n(signature);
					return;
				}
				throw new Jqo(114, "The subkey to revoke is not found: " + target);
			}
			if (signatureType == 48) {
				for (int k = 0; k < userIds.Count; k++) {
					JNJ item = (JNJ)userIds[k];
					if (item.w() != target) continue;
					signature.C(signer, key, passphrase, item.j());
					item.a(signature, 2);
					return;
				}
				throw new Jqo(121, "The user id is not found in the key: " + target);
			}
			signature.C(signer, key, passphrase, key);
			JNM revocation = new JNM();
			revocation.a(key, signature);
			keySignatures.Add(revocation);
		}

		/// <summary>Takes the revocation signatures of the revocation certificate certificate.</summary>
		public void Nm(JNw certificate) {
			for (int k = 0; k < certificate.keySignatures.Count; k++) {
				JNM revocation = new JNM();
				revocation.a(key, ((JNM)certificate.keySignatures[k]).F());
				keySignatures.Add(revocation);
			}
		}

		/// <summary>
		/// Writes the revocation certificate of the key into output: its revocation signatures
		/// (type 32) as binary packets; target is the user id the certificate is asked for.
		/// </summary>
		public void t(string target, JoP output) {
			Joi packets = new Joi();
			for (int k = 0; k < keySignatures.Count; k++) {
				JNM item = (JNM)keySignatures[k];
				if (item.j()) packets.Add(item.F());
			}
			if (packets.Count == 0) throw new Jqo(114, "The key holds no revocation signature for \"" + target + "\".");
			output.H();
			JNh.a(packets, output);
		}

		/// <summary>
		/// Adds a new subkey made with algorithm (empty: the one that suits the primary key and
		/// usage), curve and length, bound by a signature with the usage flags and the expiration
		/// (hashAlgorithm 0: the default hash); the secret subkey is protected by passphrase, and
		/// publicKey (when given) gets its public part.
		/// </summary>
		public void B(string passphrase, string algorithm, string curve, int keyLength, int usage, uint expiration, byte hashAlgorithm, JNw publicKey) {
			JNr primary = Primary();
			byte primaryAlgorithm = ((JNa)primary).w();
			byte chosen = Jiu.X(primaryAlgorithm, algorithm, usage);
			dv primaryCurve = primary.Ud() as dv;
			// Only the EC algorithms take a curve (that of the primary key when none is named).
			int curveIndex = chosen == 18 || chosen == 19 || chosen == 22 ? Jiu.t(primaryAlgorithm, primaryCurve == null ? null : Jiu.mY(primaryCurve.I), algorithm, curve) : -1;
			object material = Jiu.L(chosen, keyLength, curveIndex);
			JNe subkey = new JNe();
			subkey.E(4, material, chosen, primary.Y() == 0 ? 9 : primary.Y(), (uint)JqY.j(), passphrase);
			JKP binding = NewSignature(primary, 24, hashAlgorithm);
			binding.D(usage);
			binding.H(expiration);
			binding.C(primary, key, passphrase, subkey.M());
			subkey.w(binding);
			subkeys.Add(subkey);
			if (publicKey != null) {
				JNe copy = new JNe();
				subkey.F(copy, true);
				publicKey.subkeys.Add(copy);
			}
		}
	}
}
