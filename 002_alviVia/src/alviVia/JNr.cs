/*
 * Holds the secret half of an OpenPGP secret-key packet and converts it between three forms: the
 * stored encrypted bytes, decrypted per-algorithm fields, and platform key structures. L decrypts
 * the stored bytes into the RSA d/p/q/u, the x value or the ECC secret. EncryptSecret and
 * EncryptVersion3 rebuild the stored bytes from those fields under a passphrase. D and Ns(object)
 * move values to and from RSAParameters, DSAParameters and the gY and dv types. lZ and Ns() write
 * and parse the packet body. Setting externalKey diverts decryption, passphrase change and export
 * to a JNq object instead of the stored bytes.
 */
using alviVia;
using System;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Threading.Tasks;

namespace alviVia
{
	/// <summary>
	/// The constructor passes 5 to the base and JNz passes 7; IG copies state only when D() returns
	/// one of these two values.
	/// </summary>
	internal class JNr : JNa
	{
		/// <summary>
		/// 0 means the secret is stored unencrypted, and 254 or 255 mean a symmetric algorithm byte
		/// and an S2K specifier follow. Any other value is itself the symmetric algorithm, as Ns()
		/// parses it.
		/// </summary>
		private int s2kUsage;
		private int symmetricAlgorithm;
		/// <summary>
		/// Used to derive the cipher key only when s2kUsage is 254 or 255.
		/// </summary>
		private JhM s2kSpecifier = new JhM();
		/// <summary>
		/// Stored secret part exactly as lZ writes it after the usage/algorithm/S2K header:
		/// ciphertext with IV, or plain MPIs plus check value when s2kUsage is 0.
		/// </summary>
		private JoP secretData = new JoP();
		/// <summary>
		/// Decrypted RSA fields: rsaD is d and rsaU is u; p and q live in the base fields knl and
		/// knm. These are filled by L, DecryptVersion3 or Ns(object).
		/// </summary>
		private JoP rsaD = new JoP();
		private JoP rsaU = new JoP();
		/// <summary>
		/// The single secret value shared by algorithms 16 and 17.
		/// </summary>
		private JoP secretX = new JoP();
		/// <summary>
		/// The secret for algorithms 18, 19 and 22.
		/// </summary>
		private JoP eccSecret = new JoP();
		/// <summary>
		/// Length of the output buffer when lZ starts writing this class's part, or the value
		/// ((JNN)this).j() returns during parsing.
		/// </summary>
		private int secretOffset;
		/// <summary>
		/// When non-null, L, o, n(string) and F work through this object, and lZ accepts an empty
		/// secretData.
		/// </summary>
		private JNq externalKey;
		/// <summary>
		/// Only o writes this field; F passes it to the converter when exporting a key that has no
		/// external source.
		/// </summary>
		private JoP passphrase = new JoP();

		public JNr()
		{
			base.j(5);
			this.s2kUsage = 254;
			this.symmetricAlgorithm = 3;
			this.secretOffset = 0;
			this.externalKey = null;
		}

		public int j()
		{
			base.P();
			return this.s2kUsage;
		}

		/// <summary>
		/// Changes the stored value and calls B() only when it differs, so setting the same usage
		/// twice has no further effect; Y(int) follows the same pattern.
		/// </summary>
		public void B(int c)
		{
			if (this.s2kUsage != c)
			{
				this.s2kUsage = c;
				this.B();
			}
		}

		public int Y()
		{
			base.P();
			return this.symmetricAlgorithm;
		}

		public void Y(int c)
		{
			if (this.symmetricAlgorithm != c)
			{
				this.symmetricAlgorithm = c;
				this.B();
			}
		}

		public JhM w()
		{
			base.P();
			return this.s2kSpecifier;
		}

		public byte[] t()
		{
			base.P();
			return this.rsaD.t();
		}

		public int u()
		{
			base.P();
			return this.rsaD.L();
		}

		public void n(byte[] c, int s)
		{
			this.rsaD.V(c, s);
			this.B();
		}

		public byte[] H()
		{
			base.P();
			return this.rsaU.t();
		}

		public int i()
		{
			base.P();
			return this.rsaU.L();
		}

		public void S(byte[] c, int s)
		{
			this.rsaU.V(c, s);
			this.B();
		}

		public byte[] k()
		{
			base.P();
			return this.secretX.t();
		}

		public int P()
		{
			base.P();
			return this.secretX.L();
		}

		public void g(byte[] c, int s)
		{
			this.secretX.V(c, s);
			this.B();
		}

		public byte[] n()
		{
			base.P();
			return this.eccSecret.t();
		}

		public int C()
		{
			base.P();
			return this.eccSecret.L();
		}

		public void M(byte[] c, int s)
		{
			this.eccSecret.V(c, s);
			this.B();
		}

		/// <summary>
		/// Calls R() and base.P() before returning the offset recorded by lZ or Ns().
		/// </summary>
		public override int Nb()
		{
			this.R();
			base.P();
			return this.secretOffset;
		}

		/// <summary>
		/// RSA needs both d and u to be non-empty; every other algorithm needs only its one secret
		/// field. Other code treats true as "already decrypted".
		/// </summary>
		public bool dj()
		{
			return (this.u() > 0 && this.i() > 0) || this.P() > 0 || this.C() > 0;
		}

		/// <summary>
		/// Starts from the object returned by Ud() and adds the secret fields for the algorithm
		/// byte from base.w(). If nothing is decrypted yet, it first decrypts with c through L. The
		/// cast in each branch assumes Ud() returned the matching type, for example RSAParameters
		/// for 1 to 3.
		/// </summary>
		public object D(string c)
		{
			object key = this.Ud();
			if (!this.dj())
			{
				this.L(c);
			}
			this.CheckVersion(this.S());
			byte algorithm = base.w();
			if (algorithm >= 1 && algorithm <= 3)
			{
				RSAParameters rsaParameters = (RSAParameters)key;
				rsaParameters.D = this.t();
				rsaParameters.P = this.UI();
				rsaParameters.Q = this.Ub();
				return rsaParameters;
			}
			if (algorithm == 16)
			{
				if (JY.biq)
				{
					throw new Jqo(109, "ElGamal is not a FIPS compliant algorithm.");
				}
				gY elGamalKey = (gY)key;
				elGamalKey.D = this.k();
				return elGamalKey;
			}
			if (algorithm == 17)
			{
				DSAParameters dsaParameters = (DSAParameters)key;
				dsaParameters.X = this.k();
				return dsaParameters;
			}
			if (algorithm == 18)
			{
				dv eccKey = (dv)key;
				// When z() holds, the secret bytes go through JqY.w and JqY.bj into dbs; otherwise
				// they are copied unchanged into U.
				if (eccKey.z())
				{
					eccKey.dbs = JqY.w(this.n());
					JqY.bj(eccKey.dbs);
				}
				else
				{
					eccKey.U = this.n();
				}
				return eccKey;
			}
			if (algorithm == 19)
			{
				dv ecdsaKey = (dv)key;
				ecdsaKey.U = this.n();
				return ecdsaKey;
			}
			if (algorithm == 22)
			{
				dv eddsaKey = (dv)key;
				eddsaKey.dbs = this.n();
				return eddsaKey;
			}
			// Any algorithm byte outside 1-3, 16, 17, 18, 19 and 22 ends here with error 109.
			JoP message = new JoP();
			message.M("Unsupport public-key algorithms: ");
			message.j(Jiu.mQ(base.w()));
			throw new Jqo(109, message.F());
		}

		/// <summary>
		/// Inverse of D: it stores secret values from a platform key object and passes to i the
		/// algorithm ID used by the other switches. For RSA, u is not taken from the input; it is
		/// computed from the base fields knl and knm after p and q are stored into them.
		/// </summary>
		public override void Ns(object c)
		{
			base.Ns(c);
			if (c is RSAParameters)
			{
				RSAParameters rsaParameters = (RSAParameters)c;
				JoP inverse = new JoP();
				this.n(rsaParameters.D, rsaParameters.D.Length);
				this.a(rsaParameters.P, rsaParameters.P.Length);
				this.D(rsaParameters.Q, rsaParameters.Q.Length);
				this.ModInverse(this.knl, this.knm, inverse);
				this.S(inverse.t(), inverse.L());
				this.i(1);
				return;
			}
			if (c is DSAParameters)
			{
				DSAParameters dsaParameters = (DSAParameters)c;
				this.g(dsaParameters.X, dsaParameters.X.Length);
				this.i(17);
				return;
			}
			if (c is gY)
			{
				if (JY.biq)
				{
					throw new Jqo(109, "ElGamal is not a FIPS compliant algorithm.");
				}
				gY elGamalKey = (gY)c;
				this.g(elGamalKey.D, elGamalKey.D.Length);
				this.i(16);
				return;
			}
			// Anything that is not one of the four supported key types fails here before the dv
			// cast.
			if (!(c is dv))
			{
				JoP message = new JoP();
				message.M("Unsupport public-key algorithms: ");
				message.j(Jiu.mQ(base.w()));
				throw new Jqo(109, message.F());
			}
			dv eccKey = (dv)c;
			// Checked in order: nA() selects 22, then z() selects 18 with the same JqY transform D
			// undoes, and otherwise 19.
			if (eccKey.nA())
			{
				this.M(eccKey.dbs, eccKey.dbs.Length);
				this.i(22);
				return;
			}
			if (eccKey.z())
			{
				byte[] secret = JqY.w(eccKey.dbs);
				JqY.bj(secret);
				this.M(secret, secret.Length);
				this.i(18);
				return;
			}
			this.M(eccKey.U, eccKey.U.Length);
			this.i(19);
		}

		/// <summary>
		/// Requires decrypted secrets (dj), because re-encryption reads the plain fields. The
		/// passphrase is stored before re-encryption so that F can reuse it later.
		/// </summary>
		public void o(string c)
		{
			this.CheckVersion(this.S());
			if (!this.dj())
			{
				throw new Jqo(508, "Have not decrypted, should not happen!");
			}
			this.passphrase.M(c);
			if (this.HasExternalKey())
			{
				this.ChangeExternalPassphrase(c);
			}
			else
			{
				this.EncryptSecret(c);
			}
		}

		private void EncryptSecret(string c)
		{
			// Version 3 packets reject an empty passphrase unless the usage is already 0 and use
			// their own per-MPI format. Version 4 instead adjusts the usage: an empty passphrase
			// forces 0, and a non-empty one turns 0 into 254.
			if (this.S() == 3)
			{
				if (Jiu.YD(c) && this.j() != 0)
				{
					throw new Jqo(122, Jiu.YP(122));
				}
				this.EncryptVersion3(c);
				return;
			}
			else
			{
				if (Jiu.YD(c))
				{
					this.B(0);
				}
				else if (this.j() == 0)
				{
					this.B(254);
				}
				JoP data = new JoP();
				try
				{
					byte algorithm = base.w();
					// RSA output puts the smaller prime first. When p is not below q, q is written
					// before p and u is recomputed for the swapped pair, so the stored form always
					// satisfies the order that IsPLessThanQ tests.
					if (algorithm >= 1 && algorithm <= 3)
					{
						JNN.j(data, this.t(), this.u());
						if (this.IsPLessThanQ())
						{
							JNN.j(data, this.UI(), this.UU());
							JNN.j(data, this.Ub(), this.UO());
							JNN.j(data, this.H(), this.i());
						}
						else
						{
							JoP inverse = new JoP();
							JNN.j(data, this.Ub(), this.UO());
							JNN.j(data, this.UI(), this.UU());
							this.ModInverse(this.knm, this.knl, inverse);
							JNN.j(data, inverse.t(), inverse.L());
						}
					}
					else if (algorithm == 16 || algorithm == 17)
					{
						JNN.j(data, this.k(), this.P());
					}
					else if (algorithm == 18 || algorithm == 19 || algorithm == 22)
					{
						JNN.j(data, this.n(), this.C());
					}
					else
					{
						JoP message = new JoP();
						message.M("Unsupport public-key algorithms: ");
						message.j(Jiu.mQ(base.w()));
						throw new Jqo(109, message.F());
					}
					// Usage 254 appends the digest from Jiu.P(2) over the MPIs; any other usage
					// appends the value from Jiu.g, the same routine used as a 2-byte checksum in
					// DecryptVersion3.
					if (this.j() == 254)
					{
						xe digest = Jiu.P(2);
						Jiu.t(digest, data.t(), data.L());
						Jiu.L(digest, data);
					}
					else
					{
						Jiu.g(data.t(), data.L(), data);
					}
					// From here on, MPIs and check value are encrypted together as one CFB stream;
					// with usage 0 they are stored in plain form.
					if (this.j() != 0)
					{
						JoJ key = new JoJ();
						// 254 and 255 derive the key through the S2K specifier. Other nonzero
						// usages use one Jiu.P(1) hash of the passphrase bytes, as the version 3
						// paths do.
						if (this.j() == 254 || this.j() == 255)
						{
							this.w().a(key, c, Jiu.YB(this.Y()));
						}
						else
						{
							JoP passBytes = new JoP();
							Jiu.Jb(passBytes, c);
							xe hash = Jiu.P(1);
							Jiu.t(hash, passBytes.t(), passBytes.L());
							Jiu.M(hash, key);
						}
						// IV length is the cipher's block size in bits divided by 8, for example
						// 128 bits gives 16 bytes.
						JoP iv = new JoP();
						Jiu.R(iv, Jiu.a(this.Y()) / 8);
						xe cipher = Jiu.v(this.Y(), key.i(), iv.t(), false, CipherMode.CFB, PaddingMode.None);
						JoP encrypted = new JoP();
						encrypted.E(cipher.P(data.t(), 0, data.L(), true));
						// data is cleared and rebuilt as IV followed by ciphertext; L passes this
						// layout to JNq.I.
						data.H();
						data.B(iv.t(), iv.L());
						data.B(encrypted.t(), encrypted.L());
					}
					this.secretData.V(data.t(), data.L());
					this.B();
				}
				catch (Exception ex)
				{
					// Every failure, including the unsupported-algorithm error above, reaches the
					// caller as error 123.
					throw new Jqo(ex, 123, Jiu.n(123, Jqo.B(ex)));
				}
				return;
			}
		}

		/// <summary>
		/// Decrypts secretData into the per-algorithm fields, or imports from externalKey when one
		/// is set. The MPIs are read in the same order EncryptSecret writes them.
		/// </summary>
		public void L(string c)
		{
			this.CheckVersion(this.S());
			if (this.HasExternalKey())
			{
				this.ImportExternalKey(c, false);
				return;
			}
			if (this.secretData.L() <= 0)
			{
				throw new Jqo(508, "No secret key data, should not happen!");
			}
			// An empty passphrase is rejected unless the usage says the data is unencrypted.
			if (Jiu.YD(c) && this.j() != 0)
			{
				throw new Jqo(122, Jiu.YP(122));
			}
			if (this.S() == 3)
			{
				this.DecryptVersion3(c);
				return;
			}
			JoP plain = new JoP();
			try
			{
				// JNq.I gets the usage, algorithm and S2K specifier, so it handles usages 0,
				// 254/255 and the direct-algorithm form from the stored bytes.
				JNq.I(this.Y(), this.j(), c, this.w(), this.secretData.t(), this.secretData.L(), plain);
				JNN reader = new JNN();
				reader.i(plain.t(), plain.L());
				byte algorithm = base.w();
				// Each target field is cleared before reading so that no earlier value survives a
				// re-decrypt.
				if (algorithm >= 1 && algorithm <= 3)
				{
					this.rsaD.H();
					this.knl.H();
					this.knm.H();
					this.rsaU.H();
					reader.X(this.rsaD);
					reader.X(this.knl);
					reader.X(this.knm);
					reader.X(this.rsaU);
					return;
				}
				if (algorithm == 16 || algorithm == 17)
				{
					this.secretX.H();
					reader.X(this.secretX);
					return;
				}
				if (algorithm == 18 || algorithm == 19 || algorithm == 22)
				{
					this.eccSecret.H();
					reader.X(this.eccSecret);
					return;
				}
				// This throw lies inside the try, so the caller sees it wrapped under error 122.
				JoP message = new JoP();
				message.M("Unsupport public-key algorithms: ");
				message.j(Jiu.mQ(base.w()));
				throw new Jqo(109, message.F());
			}
			catch (Exception ex)
			{
				throw new Jqo(ex, 122, Jiu.YP(122));
			}
		}

		/// <summary>
		/// Creates the external key source, loads it through k, then calls g(); t does the same
		/// through the awaited X.
		/// </summary>
		public void R(string c)
		{
			this.externalKey = new JNq();
			this.externalKey.k(c);
			this.g();
		}

		public async Task t(string c)
		{
			this.externalKey = new JNq();
			await this.externalKey.X(c);
			this.g();
		}

		/// <summary>
		/// Only has an effect with an external key: it imports with c and then re-encrypts the
		/// stored secret under the same passphrase.
		/// </summary>
		public void n(string c)
		{
			if (this.HasExternalKey())
			{
				this.ImportExternalKey(c, true);
				this.B();
			}
		}

		/// <summary>
		/// Export needs decrypted secrets. With an external key, that object writes the output.
		/// Otherwise a new JNq is filled from D and the stored passphrase, and the result goes to
		/// Jiu.V with the target c.
		/// </summary>
		public async Task F(string c)
		{
			if (!this.dj())
			{
				throw new Jqo(112, "Convert keyring is not supported yet.");
			}
			JoJ output = new JoJ();
			if (this.HasExternalKey())
			{
				this.externalKey.q(output);
			}
			else
			{
				JNq converter = new JNq();
				// dj() is already true here, so D does not decrypt and the empty argument is not
				// used.
				object key = this.D("");
				if (key is RSAParameters)
				{
					RSAParameters rsaParameters = (RSAParameters)key;
					// InverseQ comes from u only when p is below q; otherwise P and Q are swapped
					// and the inverse is recomputed for the new pair.
					if (this.IsPLessThanQ())
					{
						rsaParameters.InverseQ = this.H();
					}
					else
					{
						rsaParameters.P = ((RSAParameters)key).Q;
						rsaParameters.Q = ((RSAParameters)key).P;
						JoP inverse = new JoP();
						this.ModInverse(this.knm, this.knl, inverse);
						rsaParameters.InverseQ = inverse.t();
					}
					key = rsaParameters;
				}
				converter.S(key);
				converter.E(this.passphrase.F());
				converter.q(output);
			}
			await Jiu.V(c, output.i(), output.F());
		}

		/// <summary>
		/// Version 3 layout: an IV, then d, p, q and u, each with a clear length prefix and
		/// separately CFB-encrypted data, then a 2-byte checksum. For example, a 300-byte
		/// secretData with an 8-byte IV gives a 290-byte body.
		/// </summary>
		private void DecryptVersion3(string c)
		{
			if (base.w() != 1)
			{
				throw new Jqo(109, "Version 3 key packet only support RSA public-key algorithm.");
			}
			try
			{
				JoP iv = new JoP();
				JoP body = new JoP();
				JoP checksum = new JoP();
				iv.V(this.secretData.t(), Jiu.a(this.Y()) / 8);
				body.V(this.secretData.wI(iv.L()), this.secretData.L() - iv.L() - 2);
				checksum.V(this.secretData.wI(iv.L() + body.L()), 2);
				JNN reader = new JNN();
				reader.i(body.t(), body.L());
				JoP d = new JoP();
				JoP p = new JoP();
				JoP q = new JoP();
				JoP u = new JoP();
				JoP plain = new JoP();
				reader.F(d, false);
				reader.F(p, false);
				reader.F(q, false);
				reader.F(u, false);
				JoJ key = new JoJ();
				JoP passBytes = new JoP();
				Jiu.Jb(passBytes, c);
				xe hash = Jiu.P(1);
				Jiu.t(hash, passBytes.t(), passBytes.L());
				Jiu.M(hash, key);
				xe cipher = Jiu.v(this.Y(), key.i(), iv.t(), true, CipherMode.CFB, PaddingMode.None);
				plain.H();
				plain.E(cipher.S(d.t(), 0, d.L(), true));
				// The next IV is the last block of this MPI's ciphertext. It must be taken before
				// wb replaces d with plaintext, or the following MPI would decrypt with the wrong
				// IV.
				iv.V(d.wI(d.L() - iv.L()), iv.L());
				d.wb(plain);
				cipher = Jiu.v(this.Y(), key.i(), iv.t(), true, CipherMode.CFB, PaddingMode.None);
				plain.H();
				plain.E(cipher.S(p.t(), 0, p.L(), true));
				iv.V(p.wI(p.L() - iv.L()), iv.L());
				p.wb(plain);
				cipher = Jiu.v(this.Y(), key.i(), iv.t(), true, CipherMode.CFB, PaddingMode.None);
				plain.H();
				plain.E(cipher.S(q.t(), 0, q.L(), true));
				iv.V(q.wI(q.L() - iv.L()), iv.L());
				q.wb(plain);
				cipher = Jiu.v(this.Y(), key.i(), iv.t(), true, CipherMode.CFB, PaddingMode.None);
				plain.H();
				plain.E(cipher.S(u.t(), 0, u.L(), true));
				u.wb(plain);
				body.H();
				JNN.j(body, d.t(), d.L());
				JNN.j(body, p.t(), p.L());
				JNN.j(body, q.t(), q.L());
				JNN.j(body, u.t(), u.L());
				JoP computed = new JoP();
				Jiu.g(body.t(), body.L(), computed);
				// The checksum covers the re-encoded plaintext MPIs, as EncryptVersion3 computes
				// it.
				if (!checksum.H(computed.t(), computed.L()))
				{
					// On a checksum mismatch the key is still accepted when d's length is not a
					// multiple of 8 and d passes VerifyRsaExponent. In that case only d is kept
					// and p, q and u are emptied.
					if (d.L() % 8 == 0 || !this.VerifyRsaExponent(d.t()))
					{
						throw new Jqo(122, Jiu.YP(122));
					}
					p.H();
					q.H();
					u.H();
				}
				this.knl.wb(p);
				this.knm.wb(q);
				this.rsaU.wb(u);
				this.rsaD.wb(d);
			}
			catch (Exception ex)
			{
				throw new Jqo(ex, 122, Jiu.YP(122));
			}
		}

		private void ChangeExternalPassphrase(string c)
		{
			this.externalKey.E(c);
		}

		/// <summary>
		/// Fills the secret fields from the external key via Ns(object), chosen by the type number
		/// Y() reports. For type 3 it restores a previous algorithm byte of 18 or 19, since
		/// Ns(object) may have picked another. When s is true it then re-encrypts secretData with
		/// c.
		/// </summary>
		private void ImportExternalKey(string c, bool s)
		{
			this.externalKey.M(c);
			int keyType = this.externalKey.Y();
			if (keyType == 1)
			{
				RSAParameters rsaParameters = default(RSAParameters);
				this.externalKey.j(ref rsaParameters);
				dL.rD(ref rsaParameters);
				this.Ns(rsaParameters);
			}
			else if (keyType == 2)
			{
				DSAParameters dsaParameters = default(DSAParameters);
				this.externalKey.w(ref dsaParameters);
				dL.ry(ref dsaParameters);
				this.Ns(dsaParameters);
			}
			else if (keyType == 3)
			{
				byte algorithm = base.w();
				dv eccKey = new dv();
				this.externalKey.L(ref eccKey);
				this.Ns(eccKey);
				if (algorithm == 18 || algorithm == 19)
				{
					this.i(algorithm);
				}
			}
			else if (keyType == 4)
			{
				if (JY.biq)
				{
					throw new Jqo(109, "ElGamal is not a FIPS compliant algorithm.");
				}
				gY elGamalKey = new gY();
				this.externalKey.n(ref elGamalKey);
				this.Ns(elGamalKey);
			}
			if (s)
			{
				this.EncryptSecret(c);
			}
		}

		/// <summary>
		/// Tests candidate d by an RSA round trip with the packet's exponent and modulus: a fixed
		/// probe string is encrypted and decrypted. It returns true only if the result matches, and
		/// false on any CryptographicException.
		/// </summary>
		private bool VerifyRsaExponent(byte[] c)
		{
			bool result;
			try
			{
				xe rsa = new xe();
				RSAParameters rsaParameters = default(RSAParameters);
				rsaParameters.D = c;
				rsaParameters.Exponent = base.j();
				rsaParameters.Modulus = this.M();
				rsa.M(rsaParameters);
				JoP probe = new JoP();
				probe.M("Hello Kitty");
				byte[] encrypted = rsa.w(probe.t());
				byte[] decrypted = rsa.g(encrypted);
				result = probe.wd(decrypted);
			}
			catch (CryptographicException)
			{
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Writes the version 3 form that DecryptVersion3 reads. The usage byte is set to the
		/// symmetric algorithm ID, which lZ writes as a lone algorithm byte.
		/// </summary>
		private void EncryptVersion3(string c)
		{
			if (base.w() != 1)
			{
				throw new Jqo(109, "Version 3 key packet only support RSA public-key algorithm.");
			}
			this.B(this.Y());
			try
			{
				JoJ key = new JoJ();
				JoP passBytes = new JoP();
				Jiu.Jb(passBytes, c);
				xe hash = Jiu.P(1);
				Jiu.t(hash, passBytes.t(), passBytes.L());
				Jiu.M(hash, key);
				JoP iv = new JoP();
				JoP nextIv = new JoP();
				Jiu.R(iv, Jiu.a(this.Y()) / 8);
				xe cipher = Jiu.v(this.Y(), key.i(), iv.t(), false, CipherMode.CFB, PaddingMode.None);
				JoP encD = new JoP();
				encD.E(cipher.P(this.t(), 0, this.u(), true));
				// Each following MPI is encrypted with the last block of the previous ciphertext
				// as its IV.
				nextIv.V(encD.wI(encD.L() - iv.L()), iv.L());
				JoP encP = new JoP();
				cipher = Jiu.v(this.Y(), key.i(), nextIv.t(), false, CipherMode.CFB, PaddingMode.None);
				encP.E(cipher.P(this.UI(), 0, this.UU(), true));
				nextIv.V(encP.wI(encP.L() - iv.L()), iv.L());
				JoP encQ = new JoP();
				cipher = Jiu.v(this.Y(), key.i(), nextIv.t(), false, CipherMode.CFB, PaddingMode.None);
				encQ.E(cipher.P(this.Ub(), 0, this.UO(), true));
				nextIv.V(encQ.wI(encQ.L() - iv.L()), iv.L());
				JoP encU = new JoP();
				cipher = Jiu.v(this.Y(), key.i(), nextIv.t(), false, CipherMode.CFB, PaddingMode.None);
				encU.E(cipher.P(this.H(), 0, this.i(), true));
				this.secretData.H();
				this.secretData.B(iv.t(), iv.L());
				// JNN.P writes each MPI's length prefix unencrypted ahead of its ciphertext.
				JNN.P(this.secretData, this.t(), this.u());
				this.secretData.B(encD.t(), encD.L());
				JNN.P(this.secretData, this.UI(), this.UU());
				this.secretData.B(encP.t(), encP.L());
				JNN.P(this.secretData, this.Ub(), this.UO());
				this.secretData.B(encQ.t(), encQ.L());
				JNN.P(this.secretData, this.H(), this.i());
				this.secretData.B(encU.t(), encU.L());
				JoP checksumData = new JoP();
				JNN.j(checksumData, this.t(), this.u());
				JNN.j(checksumData, this.UI(), this.UU());
				JNN.j(checksumData, this.Ub(), this.UO());
				JNN.j(checksumData, this.H(), this.i());
				// Jiu.g appends the checksum of the plaintext MPIs as the final bytes of
				// secretData.
				Jiu.g(checksumData.t(), checksumData.L(), this.secretData);
				this.B();
			}
			catch (Exception ex)
			{
				throw new Jqo(ex, 123, Jiu.YP(123));
			}
		}

		/// <summary>
		/// Only packet versions 3 and 4 pass; anything else throws error 108.
		/// </summary>
		private void CheckVersion(int c)
		{
			if (c != 3 && c != 4)
			{
				JoP message = new JoP();
				message.M("Do not support version ");
				message.L(c);
				message.j(" secret key or secret-subkey packet");
				throw new Jqo(108, message.F());
			}
		}

		/// <summary>
		/// Compares the base fields knl and knm (p and q) as unsigned big integers via L with sign
		/// 1.
		/// </summary>
		private bool IsPLessThanQ()
		{
			L p = new L(1, this.knl.t());
			L q = new L(1, this.knm.t());
			return p.D(q) < 0;
		}

		/// <summary>
		/// The result goes into y through E and is used as u: Ns(object) calls it as (p, q), and
		/// the swapped-prime paths call it as (q, p).
		/// </summary>
		private void ModInverse(JoP c, JoP s, JoP y)
		{
			y.E(Jiu.t(new L(1, c.t()).M(new L(1, s.t()))));
		}

		/// <summary>
		/// Writes this class's part after the base output: the usage byte, then the algorithm byte
		/// and S2K specifier for 254/255, or only the algorithm byte for other nonzero usages, then
		/// secretData.
		/// </summary>
		protected internal override void lZ(JoP c)
		{
			base.lZ(c);
			this.secretOffset = c.L();
			if (this.s2kUsage == 0)
			{
				JNN.E(c, this.s2kUsage, 1);
			}
			else if (this.s2kUsage == 254 || this.s2kUsage == 255)
			{
				JNN.E(c, this.s2kUsage, 1);
				JNN.E(c, this.symmetricAlgorithm, 1);
				JNN.S(c, this.s2kSpecifier);
			}
			else
			{
				JNN.E(c, this.symmetricAlgorithm, 1);
			}
			// Empty secretData is allowed only with an external key, in which case nothing follows
			// the header.
			if (this.secretData.L() <= 0 && !this.HasExternalKey())
			{
				throw new Jqo(113, Jiu.YP(113));
			}
			c.B(this.secretData.t(), this.secretData.L());
		}

		/// <summary>
		/// Parse counterpart of lZ. The usage byte decides whether an algorithm byte and S2K
		/// specifier follow, and everything left in the packet becomes secretData.
		/// </summary>
		protected internal override void Ns()
		{
			base.Ns();
			this.secretOffset = ((JNN)this).j();
			this.s2kUsage = this.w(1);
			if (this.s2kUsage == 0)
			{
				this.symmetricAlgorithm = 0;
			}
			else if (this.s2kUsage == 254 || this.s2kUsage == 255)
			{
				this.symmetricAlgorithm = this.w(1);
				this.D(this.s2kSpecifier);
			}
			else
			{
				// For usages other than 0, 254 and 255, the usage byte itself names the symmetric
				// algorithm.
				this.symmetricAlgorithm = this.s2kUsage;
			}
			this.secretData.H();
			this.H(this.secretData, -1);
		}

		private bool HasExternalKey()
		{
			return this.externalKey != null;
		}

		public override string ToString()
		{
			base.ToString();
			base.b.j("\r\n\tS2K Usage: ");
			base.b.L(this.j());
			base.b.j("\r\n\tSecret-Key Encryption: ");
			if (this.j() == 0)
			{
				base.b.j("Unencrypted");
			}
			else if (this.j() == 254 || this.j() == 255)
			{
				base.b.j("\r\n\t\tSymmetric Alg: ");
				base.b.j(Jiu.mW(this.Y()));
				base.b.j("\r\n\t\tS2K: ");
				base.b.j(this.s2kSpecifier.ToString());
			}
			else
			{
				base.b.j("\r\n\t\tSymmetric Alg: ");
				base.b.j(Jiu.mW(this.Y()));
			}
			// Plaintext values are printed only when d or x is non-empty; otherwise only the
			// length of the stored secret bytes is shown.
			if (this.u() > 0 || this.P() > 0)
			{
				byte algorithm = base.w();
				if (algorithm >= 1 && algorithm <= 3)
				{
					base.b.j("\r\n\td: ");
					Jiu.i(this.t(), this.u(), base.b);
					base.b.j("\r\n\tp: ");
					Jiu.i(this.UI(), this.UU(), base.b);
					base.b.j("\r\n\tq: ");
					Jiu.i(this.Ub(), this.UO(), base.b);
					base.b.j("\r\n\tu: ");
					Jiu.i(this.H(), this.i(), base.b);
				}
				else if (algorithm == 16 || algorithm == 17)
				{
					base.b.j("\r\n\tx: ");
					Jiu.i(this.k(), this.P(), base.b);
				}
				else if (algorithm == 18 || algorithm == 19 || algorithm == 22)
				{
					base.b.j("\r\n\tsk: ");
					Jiu.i(this.n(), this.C(), base.b);
				}
				else
				{
					base.b.j("\r\n\tUnsupported public-key algorithm!!!");
				}
			}
			else
			{
				base.b.j("\r\n\t[Encrypted Data] len: ");
				base.b.L(this.secretData.L());
			}
			return base.b.F();
		}

		/// <summary>
		/// Copies every secret-related field from another tag 5 or 7 packet; the external key is
		/// cloned through wL instead of shared.
		/// </summary>
		public override void IG(JNa c)
		{
			base.IG(c);
			if (c.D() == 7 || c.D() == 5)
			{
				JNr other = (JNr)c;
				this.s2kUsage = other.s2kUsage;
				this.symmetricAlgorithm = other.symmetricAlgorithm;
				this.s2kSpecifier.w(other.s2kSpecifier);
				this.secretData.wb(other.secretData);
				this.rsaD.wb(other.rsaD);
				this.rsaU.wb(other.rsaU);
				this.secretX.wb(other.secretX);
				this.eccSecret.wb(other.eccSecret);
				this.secretOffset = other.secretOffset;
				if (other.externalKey != null)
				{
					this.externalKey = new JNq();
					this.externalKey.wL(other.externalKey);
					return;
				}
				this.externalKey = null;
			}
		}
	}
}
