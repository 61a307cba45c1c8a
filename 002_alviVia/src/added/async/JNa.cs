using System.Security.Cryptography;

namespace alviVia {
	/// <summary>
	/// OpenPGP public-key packet (tag 6) of the async engine, versions 2 to 4, holding RSA, DSA,
	/// ElGamal (gY) or EC (dv) key material and a cached fingerprint. Twin of the sync
	/// PublicKeyPacket; JNv (subkey, tag 14) and JNr (secret key) derive from it.
	/// </summary>
	internal class JNa : JNN {
		private int version;
		private long creationTime;
		private int validDays;
		private byte algorithm;
		private int curveId;
		private JoJ fingerprint = new JoJ();
		private JoP modulus = new JoP();
		private JoP exponent = new JoP();
		protected internal JoP knl = new JoP();
		protected internal JoP knm = new JoP();
		private JoP generator = new JoP();
		private JoP publicValue = new JoP();
		private JoP ecPoint = new JoP();
		private JoP kdfParameters = new JoP();

		public JNa() {
			// New keys are version 4 RSA stamped with the current time (milliseconds, as E() reads
			// it), with no curve yet (-1).
			j(6);
			version = 4;
			creationTime = Jiu.q();
			algorithm = 1;
			validDays = 0;
			curveId = -1;
		}

		/// <summary>Version.</summary>
		public int S() {
			P();
			return version;
		}

		/// <summary>Sets the version (2, 3 or 4).</summary>
		public void q(int value) {
			CheckVersion(value);
			if (version != value) {
				version = value;
				Changed();
			}
		}

		/// <summary>Sets the creation time, given in seconds since 1970 as the packet stores it.</summary>
		public void S(int seconds) {
			creationTime = (seconds & 0xffffffffL) * 1000L;
			Changed();
		}

		/// <summary>Creation time in milliseconds since 1970.</summary>
		public long C() {
			P();
			return creationTime;
		}

		/// <summary>Public-key algorithm id (1-3 RSA, 16 ElGamal, 17 DSA, 18 ECDH, 19 ECDSA, 22 EdDSA).</summary>
		public new byte w() {
			P();
			return algorithm;
		}

		public void i(byte value) {
			if (algorithm != value) {
				algorithm = value;
				Changed();
			}
		}

		/// <summary>RSA modulus.</summary>
		public new byte[] M() {
			P();
			return modulus.t();
		}

		/// <summary>RSA public exponent.</summary>
		public new byte[] j() {
			P();
			return exponent.t();
		}

		/// <summary>Prime p (DSA, ElGamal; the RSA p of a secret key).</summary>
		public byte[] UI() {
			P();
			return knl.t();
		}

		public int UU() {
			P();
			return knl.L();
		}

		public void a(byte[] value, int length) {
			knl.V(value, length);
			Changed();
		}

		/// <summary>Prime q (DSA; the RSA q of a secret key).</summary>
		public byte[] Ub() {
			P();
			return knm.t();
		}

		public int UO() {
			P();
			return knm.L();
		}

		public void D(byte[] value, int length) {
			knm.V(value, length);
			Changed();
		}

		/// <summary>Length of the public body; a secret key returns where its secret part starts.</summary>
		public virtual int Nb() {
			return i();
		}

		/// <summary>The key as a key object: RSAParameters, DSAParameters, gY or dv.</summary>
		public object Ud() {
			CheckVersion(S());
			switch (w()) {
			case 1:
			case 2:
			case 3:
				return new RSAParameters() { Modulus = modulus.t(), Exponent = exponent.t() };
			case 17:
				return new DSAParameters() { Y = publicValue.t(), P = knl.t(), G = generator.t(), Q = knm.t() };
			case 16:
				if (JY.biq) throw new Jqo(109, "ElGamal is not a FIPS compliant algorithm.");
				gY elGamal = new gY();
				elGamal.P = knl.t();
				elGamal.G = generator.t();
				elGamal.Y = publicValue.t();
				return elGamal;
			case 18:
			case 19:
			case 22:
				dv ec = new dv();
				ec.I = curveId;
				// The 25519 curves keep a raw key behind the 0x40 prefix; the others an encoded point.
				if (ec.nA() || ec.z()) {
					ec.dbr = Jiu.L(ecPoint.t());
				} else {
					Org.BouncyCastle.Math.EC.ECPoint point = ec.Domain().Curve.DecodePoint(ecPoint.t()).Normalize();
					int size = ec.C();
					ec.A = Org.BouncyCastle.Utilities.BigIntegers.AsUnsignedByteArray(size, point.AffineXCoord.ToBigInteger());
					ec.dbq = Org.BouncyCastle.Utilities.BigIntegers.AsUnsignedByteArray(size, point.AffineYCoord.ToBigInteger());
				}
				return ec;
			}
			throw UnsupportedAlgorithm();
		}

		/// <summary>Loads the public values of a key object and sets the algorithm to match it.</summary>
		public virtual void Ns(object key) {
			if (key is RSAParameters) {
				RSAParameters rsa = (RSAParameters)key;
				// Leading zero bytes would change the stored integer's length and so the fingerprint.
				byte[] n = rsa.Modulus;
				int skip = 0;
				while (skip < n.Length - 1 && n[skip] == 0) skip++;
				modulus.V(JqY.S(n, skip, n.Length - skip), n.Length - skip);
				exponent.V(rsa.Exponent, rsa.Exponent.Length);
				algorithm = 1;
			} else if (key is DSAParameters) {
				DSAParameters dsa = (DSAParameters)key;
				publicValue.V(dsa.Y, dsa.Y.Length);
				knl.V(dsa.P, dsa.P.Length);
				generator.V(dsa.G, dsa.G.Length);
				knm.V(dsa.Q, dsa.Q.Length);
				algorithm = 17;
			} else if (key is gY) {
				if (JY.biq) throw new Jqo(109, "ElGamal is not a FIPS compliant algorithm.");
				gY elGamal = (gY)key;
				knl.V(elGamal.P, elGamal.P.Length);
				generator.V(elGamal.G, elGamal.G.Length);
				publicValue.V(elGamal.Y, elGamal.Y.Length);
				algorithm = 16;
			} else if (key is dv) {
				dv ec = (dv)key;
				curveId = ec.I;
				byte[] point;
				if (ec.nA() || ec.z()) {
					point = Jiu.F(ec.dbr);
					algorithm = ec.z() ? (byte)18 : (byte)22;
				} else {
					point = ec.Q().GetEncoded(false);
					algorithm = 19;
				}
				ecPoint.V(point, point.Length);
			} else {
				throw UnsupportedAlgorithm();
			}
			Changed();
		}

		/// <summary>Key id: v4 the last 8 fingerprint bytes, older versions the low 8 modulus bytes.</summary>
		public void L(JoP output) {
			CheckVersion(S());
			if (S() == 4) {
				JoP print = new JoP();
				n(print);
				output.B(print.wI(print.L() - 8), 8);
			} else {
				output.B(modulus.wI(modulus.L() - 8), 8);
			}
		}

		/// <summary>
		/// Fingerprint: v4 is SHA-1 over 0x99, the 2-byte body length and the body; v2/v3 is MD5
		/// over the modulus and exponent. Cached until the key changes.
		/// </summary>
		public void n(JoP output) {
			CheckVersion(S());
			if (fingerprint.F() <= 0 || q()) {
				JoP data = new JoP();
				if (S() == 4) {
					int length = Nb();
					data.S((byte)0x99);
					E(data, length, 2);
					data.B(R(), length);
				} else {
					data.B(modulus.t(), modulus.L());
					data.B(exponent.t(), exponent.L());
				}
				try {
					xe hash = Jiu.P(S() == 4 ? 2 : 1);
					Jiu.t(hash, data.t(), data.L());
					fingerprint.V();
					Jiu.M(hash, fingerprint);
				} catch (CryptographicException e) {
					throw new Jqo(e);
				}
			}
			output.B(fingerprint.i(), fingerprint.F());
		}

		/// <summary>File name of the key: its name plus ".key", under dir.</summary>
		public void i(string dir, JoP output) {
			JoP name = new JoP();
			B(name);
			name.j(".key");
			Jiu.o(dir, name.F(), output);
		}

		/// <summary>
		/// Name of the key: its keygrip in hex, the name GnuPG 2 gives the key's file in
		/// private-keys-v1.d. RSA hashes n; DSA, ElGamal and EC keys hash each parameter as
		/// "(1:" name length ":" bytes ")" (libgcrypt's rule; EC: p a b g n q, no cofactor).
		/// </summary>
		public void B(JoP output) {
			JoP data = new JoP();
			switch (w()) {
			case 1:
			case 2:
			case 3:
				data.w(Signed(modulus.t()));
				break;
			case 17:
				Grip(data, 'p', Signed(knl.t()));
				Grip(data, 'q', Signed(knm.t()));
				Grip(data, 'g', Signed(generator.t()));
				Grip(data, 'y', Signed(publicValue.t()));
				break;
			case 16:
				Grip(data, 'p', Signed(knl.t()));
				Grip(data, 'g', Signed(generator.t()));
				Grip(data, 'y', Signed(publicValue.t()));
				break;
			default:
				dv ec = Ud() as dv;
				if (ec == null) throw UnsupportedAlgorithm();
				if (ec.nA() || ec.z()) {
					// libgcrypt's tables for the two 25519 curves (a and b as it writes them), with
					// the point without its 0x40 prefix.
					Grip(data, 'p', JqY.UM("7FFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFED"));
					Grip(data, 'a', JqY.UM(ec.nA() ? "01" : "01DB41"));
					Grip(data, 'b', JqY.UM(ec.nA() ? "2DFC9311D490018C7338BF8688861767FF8FF5B2BEBE27548A14B235ECA6874A" : "01"));
					Grip(data, 'g', JqY.UM(ec.nA()
						? "04216936D3CD6E53FEC0A4E231FDD6DC5C692CC7609525A7B2C9562D608F25D51A6666666666666666666666666666666666666666666666666666666666666658"
						: "04000000000000000000000000000000000000000000000000000000000000000920AE19A1B8A086B4E01EDD2C7748D14C923D4D7E6D7C61B229E9C5A27ECED3D9"));
					Grip(data, 'n', JqY.UM("1000000000000000000000000000000014DEF9DEA2F79CD65812631A5CF5D3ED"));
					Grip(data, 'q', Jiu.L(ecPoint.t()));
					break;
				}
				Org.BouncyCastle.Crypto.Parameters.ECDomainParameters domain = ec.Domain();
				Grip(data, 'p', domain.Curve.Field.Characteristic.ToByteArrayUnsigned());
				Grip(data, 'a', domain.Curve.A.ToBigInteger().ToByteArrayUnsigned());
				Grip(data, 'b', domain.Curve.B.ToBigInteger().ToByteArrayUnsigned());
				Grip(data, 'g', domain.G.GetEncoded(false));
				Grip(data, 'n', domain.N.ToByteArrayUnsigned());
				Grip(data, 'q', ecPoint.t());
				break;
			}
			xe hash = Jiu.P(2);
			Jiu.t(hash, data.t(), data.L());
			JoJ grip = new JoJ();
			Jiu.M(hash, grip);
			Jiu.i(grip.i(), grip.F(), output);
		}

		private static void Grip(JoP data, char name, byte[] value) {
			data.j("(1:" + name + value.Length + ":");
			data.w(value);
			data.j(")");
		}

		// An MPI as GnuPG stores it: a leading zero byte when the top bit is set.
		private static byte[] Signed(byte[] value) {
			if (value.Length == 0 || (value[0] & 0x80) == 0) return value;
			byte[] result = new byte[value.Length + 1];
			System.Array.Copy(value, 0, result, 1, value.Length);
			return result;
		}

		/// <summary>Copies only the public part of source (a secret key's secret part is dropped).</summary>
		public void k(JNa source) {
			a(source, source.D() == 7 || source.D() == 5 ? source.Nb() : -1);
			CopyFields(source);
		}

		/// <summary>Full copy of source, tag included.</summary>
		public virtual void IG(JNa source) {
			Y(source);
			CopyFields(source);
		}

		private void CopyFields(JNa source) {
			version = source.version;
			creationTime = source.creationTime;
			validDays = source.validDays;
			algorithm = source.algorithm;
			fingerprint.M(source.fingerprint.i());
			modulus.wb(source.modulus);
			exponent.wb(source.exponent);
			knl.wb(source.knl);
			knm.wb(source.knm);
			generator.wb(source.generator);
			publicValue.wb(source.publicValue);
			curveId = source.curveId;
			ecPoint.wb(source.ecPoint);
			kdfParameters.wb(source.kdfParameters);
		}

		protected internal override void lZ(JoP output) {
			CheckVersion(version);
			E(output, version, 1);
			B(output, creationTime);
			if (version == 2 || version == 3) E(output, validDays, 2);
			E(output, algorithm, 1);
			switch (algorithm) {
			case 1:
			case 2:
			case 3:
				j(output, modulus.t(), modulus.L());
				j(output, exponent.t(), exponent.L());
				break;
			case 17:
				j(output, knl.t(), knl.L());
				j(output, knm.t(), knm.L());
				j(output, generator.t(), generator.L());
				j(output, publicValue.t(), publicValue.L());
				break;
			case 16:
				j(output, knl.t(), knl.L());
				j(output, generator.t(), generator.L());
				j(output, publicValue.t(), publicValue.L());
				break;
			case 18:
			case 19:
			case 22:
				V(output, Jiu.Yt(curveId));
				j(output, ecPoint.t(), ecPoint.L());
				if (algorithm == 18) {
					// Only a four-byte KDF block (length 3, 1, hash, cipher) is written; the default
					// is SHA-256 with AES-256.
					if (kdfParameters.L() == 4) {
						output.B(kdfParameters.t(), 4);
					} else {
						output.B(new byte[] { 0x03, 0x01, 8, 9 }, 4);
					}
				}
				break;
			default:
				throw UnsupportedAlgorithm();
			}
		}

		protected internal override void Ns() {
			fingerprint.V();
			version = w(1);
			CheckVersion(version);
			creationTime = E();
			if (version == 2 || version == 3) validDays = w(2);
			algorithm = (byte)w(1);
			switch (algorithm) {
			case 1:
			case 2:
			case 3:
				modulus.H();
				exponent.H();
				X(modulus);
				X(exponent);
				return;
			case 17:
				knl.H();
				knm.H();
				generator.H();
				publicValue.H();
				X(knl);
				X(knm);
				X(generator);
				X(publicValue);
				return;
			case 16:
				knl.H();
				generator.H();
				publicValue.H();
				X(knl);
				X(generator);
				X(publicValue);
				return;
			case 18:
			case 19:
			case 22:
				JoP oid = new JoP();
				ecPoint.H();
				q(oid);
				X(ecPoint);
				curveId = Jiu.Yh(oid.t());
				if (algorithm == 18) {
					// The length byte stays first, so a valid block is 4 bytes, as lZ writes it.
					int length = w(1);
					kdfParameters.H();
					kdfParameters.S((byte)length);
					H(kdfParameters, length);
					if (kdfParameters.L() != 4) throw new Jqo(145, "Invalid KDF parameters.");
				}
				return;
			}
		}

		public override string ToString() {
			base.ToString();
			JoP value = new JoP();
			b.j("\r\n\tKeyId: ");
			L(value);
			Jiu.i(value.t(), value.L(), b);
			b.j("\r\n\tFingerPrint: ");
			value.H();
			n(value);
			Jiu.i(value.t(), value.L(), b);
			b.j("\r\n\tVersion: ");
			b.L(S());
			b.j("\r\n\tCreated Time: ");
			Jiu.q(C(), "dd-MMM-yyyy HH:mm:ss", b);
			b.j("\r\n\tAlgorithm: ");
			b.j(Jiu.mQ(w()));
			return b.F();
		}

		private void Changed() {
			fingerprint.V();
			B();
		}

		private Jqo UnsupportedAlgorithm() {
			return new Jqo(109, "Unsupport public-key algorithms: " + Jiu.mQ(algorithm));
		}

		private void CheckVersion(int value) {
			if (!(value == 2 || value == 3 || value == 4)) {
				throw new Jqo(108, "Do not support version " + value + " public key or public-subkey packet");
			}
		}
	}
}
