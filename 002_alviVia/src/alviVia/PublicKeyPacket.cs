/*
 * Holds a key's public material and metadata: a version, a creation time, validity days for
 * versions 2 and 3, an algorithm id and the fields for that algorithm. These are the RSA modulus
 * and exponent; DSA p, q, g and y; ElGamal p, g and y; or an EC curve id and point with four KDF
 * bytes for 18. xs and fW handle the same fields in the same order for each algorithm. bL turns
 * them into a key parameter object, and xc does the reverse, choosing the algorithm id from the
 * object's type. The key id and fingerprint come from the hashed body (version 4) or the modulus,
 * and the fingerprint is cached. Y and TU copy every field from another instance.
 */
using System.Security.Cryptography;
using alviVia;

namespace alviVia {
	internal class BJY : BJx {
		// member fields
		private int version;
		private long creationTime;
		/// <summary>
		/// Used only for versions 2 and 3.
		/// </summary>
		private int validDays;
		protected internal byte algorithm;
		/// <summary>
		/// Stays -1 until a curve is set or read.
		/// </summary>
		protected internal int curveId;
		/// <summary>
		/// Filled by S(edM) and reused until empty or cE() is true.
		/// </summary>
		private edw fingerprint = new edw();
		protected internal edM modulus = new edM();
		protected internal edM exponent = new edM();
		/// <summary>
		/// b holds p for DSA and ElGamal and O holds q for DSA, following the mapping in bL.
		/// </summary>
		protected internal edM b = new edM();
		protected internal edM O = new edM();
		protected internal edM generator = new edM();
		protected internal edM publicValue = new edM();
		protected internal edM ecPoint = new edM();
		/// <summary>
		/// Four bytes: byte 0 is the count of the bytes after it (3), byte 2 is the hash id and
		/// byte 3 the KDF symmetric id, as TransformEcdhSessionKey reads them.
		/// </summary>
		protected internal edM kdfParameters = new edM();

		public BJY() {
			this.t(6);
			version = 4;
			creationTime = BBJ.w();
			algorithm = 1;
			validDays = 0;
			curveId = -1;
		}

		public int S() {
				base.M();
				return version;
		}


		public long C() {
				base.M();
				return creationTime;
		}


		public int GetValidDays() {
				base.M();
				return validDays;
		}


		public byte w() {
				base.M();
				return algorithm;
		}


		public void a(byte f) {
				if (!(algorithm == f)) {
					algorithm = f;
					this.z();
				}
		}


		public byte[] M() {
				base.M();
				return modulus.Y();
		}


		public int GetModulusLength() {
				base.M();
				return modulus.n();
		}


		public void SetModulus(byte[] f, int l) {
				modulus.F(f, l);
				this.z();
		}


		public byte[] j() {
				base.M();
				return exponent.Y();
		}


		public int GetExponentLength() {
				base.M();
				return exponent.n();
		}


		public void SetExponent(byte[] f, int l) {
				exponent.F(f, l);
				this.z();
		}


		public byte[] US() {
				base.M();
				return b.Y();
		}


		public int UC() {
				base.M();
				return b.n();
		}


		public void E(byte[] f, int l) {
				b.F(f, l);
				this.z();
		}


		public byte[] UY() {
				base.M();
				return O.Y();
		}


		public int Uw() {
				base.M();
				return O.n();
		}


		public void S(byte[] f, int l) {
				O.F(f, l);
				this.z();
		}


		public byte[] GetG() {
				base.M();
				return generator.Y();
		}


		public int GetGLength() {
				base.M();
				return generator.n();
		}


		public void SetG(byte[] f, int l) {
				generator.F(f, l);
				this.z();
		}


		public byte[] GetY() {
				base.M();
				return publicValue.Y();
		}


		public int GetYLength() {
				base.M();
				return publicValue.n();
		}


		public void SetY(byte[] f, int l) {
				publicValue.F(f, l);
				this.z();
		}


		public int GetCurveId() {
				base.M();
				return curveId;
		}


		public void SetCurveId(int f) {
				curveId = f;
				this.z();
		}


		public byte[] GetEcPoint() {
				base.M();
				return ecPoint.Y();
		}


		public int GetEcPointLength() {
				base.M();
				return ecPoint.n();
		}


		public void SetEcPoint(byte[] f, int l) {
				ecPoint.F(f, l);
				this.z();
		}


		public byte[] GetKdfParameters() {
				base.M();
				return this.kdfParameters.Y();
		}


		public int GetKdfParametersLength() {
				base.M();
				return this.kdfParameters.n();
		}


		/// <summary>
		/// Virtual; the value is written as two bytes ahead of the hashed body in S(edM) and sets
		/// how many bytes of n() are hashed.
		/// </summary>
		public virtual int fK() {
			return this.i();
		}

		/// <summary>
		/// The version is checked first, and an unknown algorithm throws 109. RSA ids 1 to 3 give
		/// only Modulus and Exponent. ElGamal is refused when ewY.vdr is set. The EC ids share one
		/// JzK built from the curve id and point, and fO() selects how the point is loaded.
		/// </summary>
		public object bL() {
			CheckVersion(S());
			switch (this.w()) {
			case 1: //PublicKeyAlgorithmTag.RSA_ENCRYPT_OR_SIGN = 1
			case 2: //PublicKeyAlgorithmTag.RSA_ENCRYPT = 2
			case 3: //PublicKeyAlgorithmTag.RSA_SIGN = 3
				return new RSAParameters() { Modulus = this.M(), Exponent = this.j() };

			case 17: //PublicKeyAlgorithmTag.DSA = 17
				return new DSAParameters() { Y = this.GetY(), P = this.US(), G = this.GetG(), Q = this.UY() };

			case 16: //PublicKeyAlgorithmTag.ELGAMAL: = 16
				if (ewY.vdr) {
					throw new ewr(109, "ElGamal is not a FIPS compliant algorithm.");
				}
				ePx elGamalKeyPar = new ePx();
				elGamalKeyPar.t = this.US();
				elGamalKeyPar.i = this.GetG();
				elGamalKeyPar.B = this.GetY();
				return elGamalKeyPar;

			case 19: //PublicKeyAlgorithmTag.ECDSA,
			case 18: //PublicKeyAlgorithmTag.ECDH:
			case 22: //PublicKeyAlgorithmTag.EDDSA:
				JzK ecPar = new JzK();
				ecPar.uzs = this.GetCurveId();
				if (ecPar.fO()) {
					ecPar.W = BBJ.k(this.GetEcPoint());
				}
				else {
					ecPar.o(this.GetEcPoint());
				}
				return ecPar;
			}
			edM msg = new edM();
			msg.E("Unsupport public-key algorithms: ");
			msg.M(BBJ.HH(this.w()));
			throw new ewr(109, msg.j());
		}


		public virtual void xc(object f) {
			if (f is RSAParameters) {
				RSAParameters rsaPar = (RSAParameters)f;
				// RSAParameters is a struct, so rsaPar is a local copy. Leading zero bytes are
				// dropped one at a time; a 257-byte modulus starting with 0 is stored as 256
				// bytes.
				while (rsaPar.Modulus[0] == 0) {
					byte[] trimmed = new byte[rsaPar.Modulus.Length - 1];
					ewz.X(rsaPar.Modulus, 1, trimmed, 0, trimmed.Length);
					rsaPar.Modulus = trimmed;
				}

				this.SetModulus(rsaPar.Modulus, rsaPar.Modulus.Length);
				this.SetExponent(rsaPar.Exponent, rsaPar.Exponent.Length);
				this.a((byte)1);
			}
			else if (f is DSAParameters) {
				DSAParameters dsaPar = (DSAParameters)f;
				this.SetY(dsaPar.Y, dsaPar.Y.Length);
				this.E(dsaPar.P, dsaPar.P.Length);
				this.SetG(dsaPar.G, dsaPar.G.Length);
				this.S(dsaPar.Q, dsaPar.Q.Length);
				this.a((byte)17);
			}
			else if (f is ePx) {
				if (ewY.vdr) {
					throw new ewr(109, "ElGamal is not a FIPS compliant algorithm.");
				}

				ePx elGamalPar = (ePx)f;
				this.E(elGamalPar.t, elGamalPar.t.Length);
				this.SetG(elGamalPar.i, elGamalPar.i.Length);
				this.SetY(elGamalPar.B, elGamalPar.B.Length);
				this.a((byte)16);
			}
			else if (f is JzK) {
				JzK ecPar = (JzK)f;
				// When fv() or L() is true, the point comes from BBJ.a(W) and the id is 18 if L()
				// holds, otherwise 22; any other JzK is stored as 19.
				if (ecPar.fv() || ecPar.L()) {
					this.SetCurveId(ecPar.uzs);
					byte[] point = BBJ.a(ecPar.W);
					this.SetEcPoint(point, point.Length);
					this.a(ecPar.L() ? (byte) 18 : (byte) 22);
				}
				else {
					this.SetCurveId(ecPar.uzs);
					byte[] point = ecPar.Y(false);
					this.SetEcPoint(point, point.Length);
					this.a((byte)19);
				}
			}
			else {
				// The message names the algorithm already stored, because the object's type
				// matched none of the branches.
				edM msg = new edM();
				msg.E("Unsupport public-key algorithms: ");
				msg.M(BBJ.HH(this.w()));
				throw new ewr(109, msg.j());
			}
		}


		public void w(edM f) {
				this.CheckVersion(this.S());
				edM l = new edM();
				// Version 4 takes the key id from the 8 bytes left after ac(n - 8) on the
				// fingerprint, so a 20-byte fingerprint gives ac(12). Versions 2 and 3 use the
				// last 8 modulus bytes.
				if (this.S() == 4) {
					this.S(l);
					l.ac(l.n() - 8);
					f.i(l.Y(), 8);
				}
				else {
					base.M();
					f.i(this.modulus.aO(this.modulus.n() - 8), 8);
				}
		}


		public void M(string f, edM l) {
				edM name = new edM();
				// GetKeyName goes through bL, so an unsupported algorithm throws here before any
				// name is built.
				this.GetKeyName(name);
				name.M(".key");
				BBJ.M(f, name.j(), l);
		}


		public void GetKeyName(edM f) {
				object l = this.bL();
				BJw.Y(l, f);
		}


		public void S(edM f) {
				this.CheckVersion(this.S());
				// Recomputed when no fingerprint is cached or cE() is true. Version 4 hashes a
				// 0x99 byte, fK() as two bytes and fK() bytes of n() with BBJ.j(2). Versions 2 and
				// 3 hash the modulus and exponent with BBJ.j(1).
				if (fingerprint.Of() <= 0 || this.cE()) {
					edM data = new edM();
					if (this.S() == 4) {
						data.aa(0x99);
						BJx.w(data, this.fK(), 2);
					}

					eJf hash = BBJ.j(this.S() == 4 ? 2 : 1);
					try {
						if (this.S() == 4) {
							data.i(this.n(), this.fK());
						}
						else if (this.S() == 2 || this.S() == 3) {
							data.i(this.M(), this.GetModulusLength());
							data.i(this.j(), this.GetExponentLength());
						}

						BBJ.P(hash, data.Y(), data.n());

						BBJ.o(hash, fingerprint);
					} catch(System.Security.Cryptography.CryptographicException e) {
						throw new ewr(e);
					}
				}

				f.i(fingerprint.Or(), fingerprint.Of());
		}


		private void CheckVersion(int f) {
				if (!(f == 2 || f == 3 || f == 4)) {
					edM s = new edM();
					s.E("Do not support version ");
					s.S(f);
					s.M(" public key or public-subkey packet");
					throw new ewr(108, s.j());
				}
		}


		protected internal override void xs(edM l) {
			// The version is checked before anything is written, then the version byte, creation
			// time, optional days and algorithm byte are written ahead of the key fields.
			this.CheckVersion(this.version);
			BJx.w(l, this.version, 1);
			BJx.E(l, this.creationTime);
			// Versions 2 and 3 carry the validity days, as the parser reads them.
			if (this.version == 2 || this.version == 3) {
				BJx.w(l, this.validDays, 2);
			}

			BJx.w(l, this.algorithm, 1);
			switch (this.algorithm) {
			case 1: //PublicKeyAlgorithmTag.RSA_ENCRYPT_OR_SIGN = 1
			case 2: //PublicKeyAlgorithmTag.RSA_ENCRYPT = 2
			case 3: //PublicKeyAlgorithmTag.RSA_SIGN = 3
				BJx.P(l, modulus.Y(), modulus.n());
				BJx.P(l, exponent.Y(), exponent.n());
				break;
			case 17: //PublicKeyAlgorithmTag.DSA = 17
				BJx.P(l, b.Y(), b.n());
				BJx.P(l, O.Y(), O.n());
				BJx.P(l, generator.Y(), generator.n());
				BJx.P(l, publicValue.Y(), publicValue.n());
				break;
			case 16: //PublicKeyAlgorithmTag.ELGAMAL: = 16
				BJx.P(l, b.Y(), b.n());
				BJx.P(l, generator.Y(), generator.n());
				BJx.P(l, publicValue.Y(), publicValue.n());
				break;

			case 19: //PublicKeyAlgorithmTag.ECDSA,
			case 18: //PublicKeyAlgorithmTag.ECDH:
			case 22: //PublicKeyAlgorithmTag.EDDSA:
				// For the EC ids, the curve OID from BBJ.DE comes first and then the point; only
				// 18 adds the KDF bytes.
				byte[] dat = BBJ.DE(this.GetCurveId());
				BJx.S(l, dat);
				BJx.P(l, ecPoint.Y(), ecPoint.n());
				if (this.algorithm == 18) { //PublicKeyAlgorithmTag.ECDH:
					// A kdfParameters buffer of any length other than 4, including empty, is
					// replaced by the default bytes.
					if(kdfParameters.n() == 4) {
						l.i(kdfParameters.Y(), 4);
					} else {
						byte[] StanKDFParam = new byte[] {0x03, 0x01, 8, 9}; // default SHA256, AES-256
						l.i(StanKDFParam,  4);
					}
				}
				break;
			default:
				edM msg = new edM();
				msg.M("Unsupport public-key algorithms: ");
				msg.M(BBJ.HH(this.algorithm));
				throw new ewr(109, msg.j());
			}
		}


		protected internal override void fW() {
			this.version = this.H(1);
			this.CheckVersion(this.version);
			this.creationTime = this.cM();
			// Reads in the order xs writes, so both methods must change together.
			if (this.version == 2 || this.version == 3) {
				this.validDays = this.H(2);
			}

			this.algorithm = (byte) this.H(1);
			switch (this.algorithm) {
			case 1: //PublicKeyAlgorithmTag.RSA_ENCRYPT_OR_SIGN = 1
			case 2: //PublicKeyAlgorithmTag.RSA_ENCRYPT = 2
			case 3: //PublicKeyAlgorithmTag.RSA_SIGN = 3
				this.modulus.k();
				this.exponent.k();
				this.C(this.modulus);
				this.C(this.exponent);
				return;
			case 17: //PublicKeyAlgorithmTag.DSA = 17
				this.b.k();
				this.O.k();
				this.generator.k();
				this.publicValue.k();
				this.C(this.b);
				this.C(this.O);
				this.C(this.generator);
				this.C(this.publicValue);
				return;
			case 16: //PublicKeyAlgorithmTag.ELGAMAL: = 16
				this.b.k();
				this.generator.k();
				this.publicValue.k();
				this.C(this.b);
				this.C(this.generator);
				this.C(this.publicValue);
				return;

			case 19: //PublicKeyAlgorithmTag.ECDSA,
			case 18: //PublicKeyAlgorithmTag.ECDH:
			case 22: //PublicKeyAlgorithmTag.EDDSA:
				edM dat = new edM();
				this.ecPoint.k();
				this.o(dat);
				this.C(this.ecPoint);
				// curveId is resolved from the OID bytes by BBJ.Dl after the point has been read.
				this.curveId = BBJ.Dl(dat.Y());
				if (this.algorithm == 18) { //PublicKeyAlgorithmTag.ECDH:
					int lenSKDFParam = H(1);
					this.kdfParameters.k();
                    // The length value is stored as the first byte, followed by that many bytes.
                    // The total must be 4, so only a length of 3 passes; anything else throws 145.
                    this.kdfParameters.aM((char) lenSKDFParam);
					this.a(this.kdfParameters, lenSKDFParam);
					if (this.kdfParameters.n() != 4) throw new ewr(145, "Invalid KDF parameters."); 
				}
				// An unknown algorithm falls out of the switch without an error, leaving the key
				// fields unread.
				return;
			}
		}


		public override string ToString() {
			base.ToString();

			this.v.M("\r\n\tKeyId: ");
			edM keyid = new edM();
			this.w(keyid);
			BBJ.g(keyid.Y(), keyid.n(), this.v);

			this.v.M("\r\n\tFingerPrint: ");
			// The keyid buffer is reused for the fingerprint after k().
			keyid.k();
			this.S(keyid);
			BBJ.g(keyid.Y(), keyid.n(), this.v);

			this.v.M("\r\n\tVersion: ");
			this.v.S(this.S());

			this.v.M("\r\n\tCreated Time: ");
			BBJ.i(this.C(), "dd-MMM-yyyy HH:mm:ss", this.v);

			if (this.S() == 2 || this.S() == 3) {
				this.v.M("\r\n\tExpire Days: ");
				this.v.S(this.GetValidDays());
			}

			this.v.M("\r\n\tAlgorithm: ");
			this.v.M(BBJ.HH(this.w()));
			switch (this.w()) {
			case 1: //PublicKeyAlgorithmTag.RSA_ENCRYPT_OR_SIGN = 1
			case 2: //PublicKeyAlgorithmTag.RSA_ENCRYPT = 2
			case 3: //PublicKeyAlgorithmTag.RSA_SIGN = 3
				this.v.M("\r\n\tn: ");
				BBJ.g(this.M(), this.GetModulusLength(), this.v);
				this.v.M("\r\n\te: ");
				BBJ.g(this.j(), this.GetExponentLength(), this.v);
				return this.v.j();
			case 17: //PublicKeyAlgorithmTag.DSA = 17
				this.v.M("\r\n\tp: ");
				BBJ.g(this.US(), this.UC(), this.v);
				this.v.M("\r\n\tq: ");
				BBJ.g(this.UY(), this.Uw(), this.v);
				this.v.M("\r\n\tg: ");
				BBJ.g(this.GetG(), this.GetGLength(), this.v);
				this.v.M("\r\n\ty: ");
				BBJ.g(this.GetY(), this.GetYLength(), this.v);
				return this.v.j();
			case 16: //PublicKeyAlgorithmTag.ELGAMAL: = 16
				this.v.M("\r\n\tp: ");
				BBJ.g(this.US(), this.UC(), this.v);
				this.v.M("\r\n\tg: ");
				BBJ.g(this.GetG(), this.GetGLength(), this.v);
				this.v.M("\r\n\ty: ");
				BBJ.g(this.GetY(), this.GetYLength(), this.v);
				return this.v.j();

			case 19: //PublicKeyAlgorithmTag.ECDSA,
			case 18: //PublicKeyAlgorithmTag.ECDH:
			case 22: //PublicKeyAlgorithmTag.EDDSA:
				this.v.M("\r\n\tCurve name: ");
				this.v.M(BBJ.DN(this.GetCurveId()));
				this.v.M("\r\n\tEC point: ");
				BBJ.g(this.GetEcPoint(), this.GetEcPointLength(), this.v);
				return this.v.j();
			}

			this.v.M("\r\n\tUnsupported public-key algorithm!!!");
			return this.v.j();
		}


		public void Y(BJY f) {
				// The second argument to cn is f.fK() when f's S() is 7 or 5, and -1 otherwise.
				// The fields below are copied the same way in TU.
				if (((BJx)f).S() == 7 || ((BJx)f).S() == 5) {
					cn(f, f.fK());
				}
				else {
					cn(f, -1);
				}

				this.version = f.version;
				this.creationTime = f.creationTime;
				this.validDays = f.validDays;
				this.algorithm = f.algorithm;
				this.fingerprint.u(f.fingerprint);
				this.modulus.ag(f.modulus);
				this.exponent.ag(f.exponent);
				this.b.ag(f.b);
				this.O.ag(f.O);
				this.generator.ag(f.generator);
				this.publicValue.ag(f.publicValue);
				this.curveId = f.curveId;
				this.ecPoint.ag(f.ecPoint);
				this.kdfParameters.ag(f.kdfParameters);
		}


		/// <summary>
		/// The same field copy as Y, but it starts with n(f) instead of cn.
		/// </summary>
		public virtual void TU(BJY f) {
				this.n(f);
				this.version = f.version;
				this.creationTime = f.creationTime;
				this.validDays = f.validDays;
				this.algorithm = f.algorithm;
				this.fingerprint.u(f.fingerprint);
				this.modulus.ag(f.modulus);
				this.exponent.ag(f.exponent);
				this.b.ag(f.b);
				this.O.ag(f.O);
				this.generator.ag(f.generator);
				this.publicValue.ag(f.publicValue);
				this.curveId = f.curveId;
				this.ecPoint.ag(f.ecPoint);
				this.kdfParameters.ag(f.kdfParameters);
		}
	} // PublicKeyPacket
} // namespace alviVia
