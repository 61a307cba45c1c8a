/*
 * Holds the secret half of a key packet: the S2K usage byte, a symmetric algorithm id, an S2K
 * specifier, the protected secret bytes, and separate buffers for RSA d and u, the discrete-log x
 * and the ECC secret. fW parses a packet body into these fields and xs writes them back out.
 * n(passphrase) decrypts encryptedSecretData into the per-algorithm buffers and EncryptSecretData
 * does the reverse, while o and xc convert between those buffers and .NET key-parameter objects.
 * Version 3 packets use a separate per-value CFB path that accepts only algorithm 1. A key string
 * passed to S(string) takes precedence, so n imports it instead of decrypting.
 */
namespace alviVia
{
	internal class BJo : BJY
	{
		/// <summary>
		/// 0 means the secret bytes are stored unencrypted; 254 or 255 means a symmetric algorithm
		/// byte and an S2K specifier follow; any other value is itself the symmetric algorithm id
		/// (see fW).
		/// </summary>
		private int s2kUsage;

		private int symmetricAlgorithm;

		/// <summary>
		/// Position in the packet buffer where the secret portion begins, recorded by both xs and
		/// fW.
		/// </summary>
		private int secretDataOffset;

		private BBd s2kSpecifier = new BBd();

		private edM encryptedSecretData = new edM();

		private edM rsaD = new edM();

		private edM rsaU = new edM();

		private edM dlogX = new edM();

		private edM eccSecret = new edM();

		/// <summary>
		/// When non-null, n imports from this instead of decrypting, and xs accepts an empty
		/// encryptedSecretData.
		/// </summary>
		private BJu importedKey;

		public BJo()
		{
			this.t(5);
			// New packets default to usage 254 with symmetric algorithm 3, so the S2K branch is
			// used unless a setter or fW changes it.
			s2kUsage = 254;
			symmetricAlgorithm = 3;
			secretDataOffset = 0;
			importedKey = null;
		}

		public int X()
		{
			((BJx)this).M();
			return s2kUsage;
		}

		public void a(int value)
		{
			// z is called only when the value actually changes.
			if (s2kUsage != value)
			{
				s2kUsage = value;
				this.z();
			}
		}

		public int w()
		{
			((BJx)this).M();
			return symmetricAlgorithm;
		}

		public BBd n()
		{
			((BJx)this).M();
			return s2kSpecifier;
		}

		public byte[] C()
		{
			((BJx)this).M();
			return rsaD.Y();
		}

		public int j()
		{
			((BJx)this).M();
			return rsaD.n();
		}

		/// <summary>
		/// Each setter copies length bytes into its buffer and then calls z, as a() does on change.
		/// </summary>
		public void M(byte[] data, int length)
		{
			rsaD.F(data, length);
			this.z();
		}

		public byte[] M()
		{
			((BJx)this).M();
			return rsaU.Y();
		}

		public int S()
		{
			((BJx)this).M();
			return rsaU.n();
		}

		public void w(byte[] data, int length)
		{
			rsaU.F(data, length);
			this.z();
		}

		public byte[] t()
		{
			((BJx)this).M();
			return dlogX.Y();
		}

		public int u()
		{
			((BJx)this).M();
			return dlogX.n();
		}

		public void B(byte[] data, int length)
		{
			dlogX.F(data, length);
			this.z();
		}

		public byte[] g()
		{
			((BJx)this).M();
			return eccSecret.Y();
		}

		public int L()
		{
			((BJx)this).M();
			return eccSecret.n();
		}

		public void D(byte[] data, int length)
		{
			eccSecret.F(data, length);
			this.z();
		}

		public override int fK()
		{
			base.n();
			((BJx)this).M();
			return secretDataOffset;
		}

		/// <summary>
		/// True when the secret values are already present: both rsaD and rsaU non-empty, or dlogX
		/// non-empty, or eccSecret non-empty. With rsaD at 128 bytes and rsaU empty, the first test
		/// fails and the result depends on u() and L().
		/// </summary>
		public bool fI()
		{
			if (j() <= 0 || S() <= 0)
			{
				if (u() <= 0)
				{
					return L() > 0;
				}
			}
			return true;
		}

		public object o(string passphrase)
		{
			// The object from bL() is cast per algorithm below, so its runtime type must match
			// base.w() or the cast throws InvalidCastException.
			object obj = bL();
			if (!fI())
			{
				// Decrypts only when fI finds no secret values; an empty passphrase on an
				// encrypted key, or a wrong one, ends in ewr 122 from n.
				n(passphrase);
			}
			CheckVersion(base.S());
			switch (base.w())
			{
			default:
				{
					edM edM = new edM();
					edM.E("Unsupport public-key algorithms: ");
					edM.M(BBJ.HH(base.w()));
					throw new ewr(109, edM.j());
				}
			case 1:
			case 2:
			case 3:
			{
				// RSA D comes from rsaD, while P and Q are read through US() and UY().
				System.Security.Cryptography.RSAParameters rSAParameters = (System.Security.Cryptography.RSAParameters)obj;
				rSAParameters.D = C();
				rSAParameters.P = US();
				rSAParameters.Q = UY();
				return rSAParameters;
			}
			case 17:
			{
				System.Security.Cryptography.DSAParameters dSAParameters = (System.Security.Cryptography.DSAParameters)obj;
				dSAParameters.X = t();
				return dSAParameters;
			}
			case 16:
			{
				if (ewY.vdr)
				{
					throw new ewr(109, "ElGamal is not a FIPS compliant algorithm.");
				}
				ePx obj3 = (ePx)obj;
				obj3.c = t();
				return obj3;
			}
			case 18:
			{
				JzK obj2 = (JzK)obj;
				// When obj2.L() holds, the secret passes through ewa.j and ewa.lt into uzr; xc
				// applies the same pair when storing, so data passes through it in both
				// directions.
				if (obj2.L())
				{
					obj2.uzr = ewa.j(g());
					ewa.lt(obj2.uzr);
				}
				else
				{
					obj2.H = g();
				}
				return obj2;
			}
			case 19:
			{
				JzK obj4 = (JzK)obj;
				obj4.H = g();
				return obj4;
			}
			case 22:
			{
				JzK obj5 = (JzK)obj;
				obj5.uzr = g();
				return obj5;
			}
			}
		}

		public override void xc(object key)
		{
			// Each branch reads .Length on the incoming arrays, so they must be non-null; the
			// algorithm id is then set through base.a from the key type.
			base.xc(key);
			if (key is System.Security.Cryptography.RSAParameters)
			{
				System.Security.Cryptography.RSAParameters rSAParameters = (System.Security.Cryptography.RSAParameters)key;
				edM edM = new edM();
				M(rSAParameters.D, rSAParameters.D.Length);
				E(rSAParameters.P, rSAParameters.P.Length);
				S(rSAParameters.Q, rSAParameters.Q.Length);
				// Once E and S have received P and Q, the inverse of b modulo O is computed and
				// stored in rsaU through w.
				ModInverse(b, O, edM);
				w(edM.Y(), edM.n());
				// All RSA parameters are stored as algorithm 1, even if the packet held 2 or 3
				// before.
				base.a((byte)1);
			}
			else if (key is System.Security.Cryptography.DSAParameters)
			{
				System.Security.Cryptography.DSAParameters dSAParameters = (System.Security.Cryptography.DSAParameters)key;
				B(dSAParameters.X, dSAParameters.X.Length);
				base.a((byte)17);
			}
			else if (key is ePx)
			{
				if (ewY.vdr)
				{
					throw new ewr(109, "ElGamal is not a FIPS compliant algorithm.");
				}
				ePx obj = (ePx)key;
				B(obj.c, obj.c.Length);
				base.a((byte)16);
			}
			else if (key is JzK)
			{
				JzK jzK = (JzK)key;
				// fv selects 22, then L selects 18 with the ewa transform, and any other JzK is
				// stored as 19 from H.
				if (jzK.fv())
				{
					D(jzK.uzr, jzK.uzr.Length);
					base.a((byte)22);
				}
				else if (jzK.L())
				{
					byte[] array = ewa.j(jzK.uzr);
					ewa.lt(array);
					D(array, array.Length);
					base.a((byte)18);
				}
				else
				{
					D(jzK.H, jzK.H.Length);
					base.a((byte)19);
				}
			}
			else
			{
				edM edM = new edM();
				edM.E("Unsupport public-key algorithms: ");
				edM.M(BBJ.HH(base.w()));
				throw new ewr(109, edM.j());
			}
		}

		private void EncryptSecretData(string passphrase)
		{
			// Version 3 packets are sent to EncryptVersion3; an empty passphrase is refused there
			// unless usage is already 0.
			if (base.S() == 3)
			{
				if (BBJ.Dm(passphrase) && X() != 0)
				{
					throw new ewr(122, BBJ.DU(122));
				}
				EncryptVersion3(passphrase);
				return;
			}
			// When BBJ.Dm(passphrase) holds, usage becomes 0 and the data is stored in the clear;
			// otherwise usage 0 becomes 254 so a passphrase always leads to encryption.
			if (BBJ.Dm(passphrase))
			{
				a(0);
			}
			else if (X() == 0)
			{
				a(254);
			}
			edM edM = new edM();
			try
			{
				switch (base.w())
				{
				case 16:
				case 17:
					BJx.P(edM, t(), u());
					break;
				case 18:
				case 19:
				case 22:
					BJx.P(edM, g(), L());
					break;
				case 1:
				case 2:
				case 3:
				{
					BJx.P(edM, C(), j());
					// The values are written as d, p, q, u when the value in b is below the value
					// in O; otherwise b and O are written swapped and u is recomputed as the
					// inverse of O modulo b, so it still matches the swapped order. n reads them
					// back in this written order.
					if (IsPLessThanQ())
					{
						BJx.P(edM, US(), UC());
						BJx.P(edM, UY(), Uw());
						BJx.P(edM, M(), S());
					}
					else
					{
						edM edM4 = new edM();
						BJx.P(edM, UY(), Uw());
						BJx.P(edM, US(), UC());
						ModInverse(O, b, edM4);
						BJx.P(edM, edM4.Y(), edM4.n());
					}
					break;
				}
				default:
				{
					edM edM5 = new edM();
					edM5.E("Unsupport public-key algorithms: ");
					edM5.M(BBJ.HH(base.w()));
					throw new ewr(109, edM5.j());
				}
				}
				// Usage 254 appends a digest from BBJ.j(2) over the plaintext; other usages append
				// BBJ.D's check value instead.
				if (X() == 254)
				{
					eJf j = BBJ.j(2);
					BBJ.P(j, edM.Y(), edM.n());
					BBJ.Y(j, edM);
				}
				else
				{
					BBJ.D(edM.Y(), edM.n(), edM);
				}
				if (X() != 0)
				{
					edw edw = new edw();
					// Usage 254 or 255 derives the key through the S2K specifier; other non-zero
					// usages hash the passphrase with the object from BBJ.j(1).
					if (X() == 254 || X() == 255)
					{
						n().j(edw, passphrase, BBJ.Dx(w()));
					}
					else
					{
						edM edM2 = new edM();
						BBJ.k(edM2, passphrase);
						eJf eJf = BBJ.j(1);
						BBJ.P(eJf, edM2.Y(), edM2.n());
						BBJ.o(eJf, edw);
					}
					edM edM3 = new edM();
					// The IV is BBJ.E(w())/8 random bytes from BBJ.F; if BBJ.E returns 128, that
					// is 16 bytes.
					BBJ.F(edM3, BBJ.E(w()) / 8);
					eJf cipher = BBJ.j(w(), edw.Or(), edM3.Y(), false, System.Security.Cryptography.CipherMode.CFB, System.Security.Cryptography.PaddingMode.None);
					edM edM6 = new edM();
					edM6.B(cipher.B(edM.Y(), 0, edM.n(), true));
					// The buffer is cleared and rebuilt as IV followed by CFB ciphertext, which is
					// the layout BJu.j in n receives.
					edM.k();
					edM.i(edM3.Y(), edM3.n());
					edM.i(edM6.Y(), edM6.n());
				}
				encryptedSecretData.F(edM.Y(), edM.n());
				z();
			}
			catch (System.Exception ex)
			{
				// Any failure, including an unsupported algorithm, is rethrown as ewr 123 with the
				// inner exception kept.
				throw new ewr(ex, 123, BBJ.j(123, ewr.n(ex)));
			}
		}

		public void n(string passphrase)
		{
			// Checks run in order: version, imported key, empty data, empty passphrase, then
			// version 3 or version 4 decryption.
			CheckVersion(base.S());
			if (HasImportedKey())
			{
				ImportKey(passphrase, false);
				return;
			}
			if (encryptedSecretData.n() <= 0)
			{
				throw new ewr(508, "No secret key data, should not happen!");
			}
			if (BBJ.Dm(passphrase) && X() != 0)
			{
				throw new ewr(122, BBJ.DU(122));
			}
			if (base.S() == 3)
			{
				DecryptVersion3(passphrase);
				return;
			}
			edM edM = new edM();
			try
			{
				// BJu.j decrypts encryptedSecretData into edM; BJx then reads the values with C in
				// the same order EncryptSecretData wrote them.
				BJu.j(w(), X(), passphrase, n(), encryptedSecretData.Y(), encryptedSecretData.n(), edM);
				BJx bJx = new BJx();
				bJx.i(edM.Y(), edM.n());
				switch (base.w())
				{
				default:
				{
					edM edM2 = new edM();
					edM2.E("Unsupport public-key algorithms: ");
					edM2.M(BBJ.HH(base.w()));
					throw new ewr(109, edM2.j());
				}
				case 16:
				case 17:
					dlogX.k();
					bJx.C(dlogX);
					break;
				case 18:
				case 19:
				case 22:
					eccSecret.k();
					bJx.C(eccSecret);
					break;
				case 1:
				case 2:
				case 3:
					// Buffers are cleared first so each C call fills them fresh instead of
					// appending.
					rsaD.k();
					b.k();
					O.k();
					rsaU.k();
					bJx.C(rsaD);
					bJx.C(b);
					bJx.C(O);
					bJx.C(rsaU);
					break;
				}
			}
			catch (System.Exception ex)
			{
				// Every failure here, including the unsupported-algorithm branch, is reported as
				// ewr 122.
				throw new ewr(ex, 122, BBJ.DU(122));
			}
		}

		public void S(string key)
		{
			// Only stores the key text; the import runs later when n is called.
			importedKey = new BJu();
			importedKey.E(key);
			ci();
		}

		private void DecryptVersion3(string passphrase)
		{
			if (base.w() != 1)
			{
				throw new ewr(109, "Version 3 key packet only support RSA public-key algorithm.");
			}
			try
			{
				edM edM = new edM();
				edM edM2 = new edM();
				edM edM3 = new edM();
				// Layout: an IV of BBJ.E(w())/8 bytes, the protected values, then a 2-byte check
				// value. With an 8-byte IV and 300 bytes in total, edM2 gets 300 - 8 - 2 = 290
				// bytes.
				edM.F(encryptedSecretData.Y(), BBJ.E(w()) / 8);
				edM2.F(encryptedSecretData.aO(edM.n()), encryptedSecretData.n() - edM.n() - 2);
				edM3.F(encryptedSecretData.aO(edM.n() + edM2.n()), 2);
				BJx bJx = new BJx();
				bJx.i(edM2.Y(), edM2.n());
				edM edM4 = new edM();
				edM edM5 = new edM();
				edM edM6 = new edM();
				edM edM7 = new edM();
				edM edM9 = new edM();
				bJx.j(edM4, false);
				bJx.j(edM5, false);
				bJx.j(edM6, false);
				bJx.j(edM7, false);
				edw edw = new edw();
				edM edM10 = new edM();
				BBJ.k(edM10, passphrase);
				eJf eJf = BBJ.j(1);
				BBJ.P(eJf, edM10.Y(), edM10.n());
				BBJ.o(eJf, edw);
				// Each of the four values is decrypted on its own, and the IV for the next one is
				// the last IV-length bytes of the previous ciphertext, matching EncryptVersion3.
				eJf = BBJ.j(w(), edw.Or(), edM.Y(), true, System.Security.Cryptography.CipherMode.CFB, System.Security.Cryptography.PaddingMode.None);
				edM9.k();
				edM9.B(eJf.D(edM4.Y(), 0, edM4.n(), true));
				edM.F(edM4.aO(edM4.n() - edM.n()), edM.n());
				edM4.ag(edM9);
				eJf = BBJ.j(w(), edw.Or(), edM.Y(), true, System.Security.Cryptography.CipherMode.CFB, System.Security.Cryptography.PaddingMode.None);
				edM9.k();
				edM9.B(eJf.D(edM5.Y(), 0, edM5.n(), true));
				edM.F(edM5.aO(edM5.n() - edM.n()), edM.n());
				edM5.ag(edM9);
				eJf = BBJ.j(w(), edw.Or(), edM.Y(), true, System.Security.Cryptography.CipherMode.CFB, System.Security.Cryptography.PaddingMode.None);
				edM9.k();
				edM9.B(eJf.D(edM6.Y(), 0, edM6.n(), true));
				edM.F(edM6.aO(edM6.n() - edM.n()), edM.n());
				edM6.ag(edM9);
				eJf = BBJ.j(w(), edw.Or(), edM.Y(), true, System.Security.Cryptography.CipherMode.CFB, System.Security.Cryptography.PaddingMode.None);
				edM9.k();
				edM9.B(eJf.D(edM7.Y(), 0, edM7.n(), true));
				edM7.ag(edM9);
				edM2.k();
				BJx.P(edM2, edM4.Y(), edM4.n());
				BJx.P(edM2, edM5.Y(), edM5.n());
				BJx.P(edM2, edM6.Y(), edM6.n());
				BJx.P(edM2, edM7.Y(), edM7.n());
				edM edM11 = new edM();
				BBJ.D(edM2.Y(), edM2.n(), edM11);
				// On a check-value mismatch the key is still accepted with only d when d's length
				// is not a multiple of 8 and IsValidPrivateExponent succeeds; p, q and u are then
				// cleared.
				if (!edM3.a(edM11.Y(), edM11.n()))
				{
					if (edM4.n() % 8 != 0 && IsValidPrivateExponent(edM4.Y()))
					{
						edM5.k();
						edM6.k();
						edM7.k();
					}
					else
					{
						throw new ewr(122, BBJ.DU(122));
					}
				}
				b.ag(edM5);
				O.ag(edM6);
				rsaU.ag(edM7);
				rsaD.ag(edM4);
			}
			catch (System.Exception ex)
			{
				throw new ewr(ex, 122, BBJ.DU(122));
			}
		}

		private void ImportKey(string passphrase, bool encrypt)
		{
			importedKey.B(passphrase);
			// 1, 2, 3 and 4 select RSA, DSA, JzK and ElGamal imports; any other value imports
			// nothing.
			int num = importedKey.j();
			if (num == 1)
			{
				System.Security.Cryptography.RSAParameters parameters = default(System.Security.Cryptography.RSAParameters);
				importedKey.k(ref parameters);
				JzP.cz(ref parameters);
				xc(parameters);
			}
			else if (num == 2)
			{
				System.Security.Cryptography.DSAParameters parameters2 = default(System.Security.Cryptography.DSAParameters);
				importedKey.P(ref parameters2);
				JzP.cM(ref parameters2);
				xc(parameters2);
			}
			else if (num == 3)
			{
				// The algorithm is saved beforehand because xc picks 18, 19 or 22 from the JzK
				// flags; a prior 18 or 19 is restored afterwards.
				byte publicKeyAlgorithm = base.w();
				JzK jzK = new JzK();
				importedKey.H(ref jzK);
				xc(jzK);
				if (publicKeyAlgorithm == 18 || publicKeyAlgorithm == 19)
				{
					base.a(publicKeyAlgorithm);
				}
			}
			else if (num == 4)
			{
				if (ewY.vdr)
				{
					throw new ewr(109, "ElGamal is not a FIPS compliant algorithm.");
				}
				ePx ePx = new ePx();
				importedKey.u(ref ePx);
				xc(ePx);
			}
			if (encrypt)
			{
				EncryptSecretData(passphrase);
			}
		}

		private bool IsValidPrivateExponent(byte[] exponent)
		{
			try
			{
				eJf eJf = new eJf();
				System.Security.Cryptography.RSAParameters parameters = default(System.Security.Cryptography.RSAParameters);
				parameters.D = exponent;
				// A fixed string is encrypted and decrypted with the candidate D and the public
				// exponent and modulus; a match proves d fits. Only CryptographicException is
				// mapped to false, and other exceptions propagate.
				parameters.Exponent = base.j();
				parameters.Modulus = base.M();
				eJf.t(parameters);
				edM edM = new edM();
				edM.E("Hello Kitty");
				byte[] array = eJf.F(edM.Y());
				byte[] a = eJf.i(array);
				return edM.ap(a);
			}
			catch (System.Security.Cryptography.CryptographicException)
			{
				return false;
			}
		}

		private void EncryptVersion3(string passphrase)
		{
			if (base.w() != 1)
			{
				throw new ewr(109, "Version 3 key packet only support RSA public-key algorithm.");
			}
			// Usage is set to the symmetric algorithm id, so xs and fW treat the usage byte itself
			// as the cipher id.
			a(w());
			try
			{
				edw edw = new edw();
				edM edM = new edM();
				BBJ.k(edM, passphrase);
				eJf eJf = BBJ.j(1);
				BBJ.P(eJf, edM.Y(), edM.n());
				BBJ.o(eJf, edw);
				edM edM2 = new edM();
				edM edM3 = new edM();
				BBJ.F(edM2, BBJ.E(w()) / 8);
				eJf = BBJ.j(w(), edw.Or(), edM2.Y(), false, System.Security.Cryptography.CipherMode.CFB, System.Security.Cryptography.PaddingMode.None);
				edM edM4 = new edM();
				edM4.B(eJf.B(C(), 0, j(), true));
				edM3.F(edM4.aO(edM4.n() - edM2.n()), edM2.n());
				edM edM5 = new edM();
				eJf = BBJ.j(w(), edw.Or(), edM3.Y(), false, System.Security.Cryptography.CipherMode.CFB, System.Security.Cryptography.PaddingMode.None);
				edM5.B(eJf.B(US(), 0, UC(), true));
				edM3.F(edM5.aO(edM5.n() - edM2.n()), edM2.n());
				edM edM6 = new edM();
				eJf = BBJ.j(w(), edw.Or(), edM3.Y(), false, System.Security.Cryptography.CipherMode.CFB, System.Security.Cryptography.PaddingMode.None);
				edM6.B(eJf.B(UY(), 0, Uw(), true));
				edM3.F(edM6.aO(edM6.n() - edM2.n()), edM2.n());
				edM edM7 = new edM();
				eJf = BBJ.j(w(), edw.Or(), edM3.Y(), false, System.Security.Cryptography.CipherMode.CFB, System.Security.Cryptography.PaddingMode.None);
				edM7.B(eJf.B(M(), 0, S(), true));
				// Output is the IV, then for each of d, p, q, u a BJx.g header and its ciphertext,
				// then a BBJ.D check value over the plaintext values.
				encryptedSecretData.k();
				encryptedSecretData.i(edM2.Y(), edM2.n());
				BJx.g(encryptedSecretData, C(), j());
				encryptedSecretData.i(edM4.Y(), edM4.n());
				BJx.g(encryptedSecretData, US(), UC());
				encryptedSecretData.i(edM5.Y(), edM5.n());
				BJx.g(encryptedSecretData, UY(), Uw());
				encryptedSecretData.i(edM6.Y(), edM6.n());
				BJx.g(encryptedSecretData, M(), S());
				encryptedSecretData.i(edM7.Y(), edM7.n());
				edM edM8 = new edM();
				BJx.P(edM8, C(), j());
				BJx.P(edM8, US(), UC());
				BJx.P(edM8, UY(), Uw());
				BJx.P(edM8, M(), S());
				BBJ.D(edM8.Y(), edM8.n(), encryptedSecretData);
				z();
			}
			catch (System.Exception ex)
			{
				throw new ewr(ex, 123, BBJ.DU(123));
			}
		}

		private void CheckVersion(int version)
		{
			// Only versions 3 and 4 are accepted; anything else throws ewr 108.
			if (version != 3 && version != 4)
			{
				edM edM = new edM();
				edM.E("Do not support version ");
				edM.S(version);
				edM.M(" secret key or secret-subkey packet");
				throw new ewr(108, edM.j());
			}
		}

		private bool IsPLessThanQ()
		{
			// Both JaY values are built with 1 and the buffer bytes, and the nC result being below
			// zero decides the order.
			return new JaY(1, b.Y()).nC(new JaY(1, O.Y())) < 0;
		}

		private void ModInverse(edM value, edM modulus, edM result)
		{
			// Computes the inverse of value modulo modulus with JaY.H and writes the BBJ.C bytes
			// into result.
			result.B(BBJ.C(new JaY(1, value.Y()).H(new JaY(1, modulus.Y()))));
		}

		protected internal override void xs(edM buffer)
		{
			base.xs(buffer);
			// The offset is recorded after the base fields so it points at the usage byte.
			secretDataOffset = buffer.n();
			if (s2kUsage == 0)
			{
				BJx.w(buffer, s2kUsage, 1);
			}
			else if (s2kUsage == 254 || s2kUsage == 255)
			{
				BJx.w(buffer, s2kUsage, 1);
				BJx.w(buffer, symmetricAlgorithm, 1);
				BJx.z(buffer, s2kSpecifier);
			}
			else
			{
				BJx.w(buffer, symmetricAlgorithm, 1);
			}
			// Throws ewr 113 when there are no secret bytes and no imported key.
			if (encryptedSecretData.n() <= 0 && !HasImportedKey())
			{
				throw new ewr(113, BBJ.DU(113));
			}
			buffer.i(encryptedSecretData.Y(), encryptedSecretData.n());
		}

		protected internal override void fW()
		{
			base.fW();
			// Mirrors xs: the offset comes from cj, then the usage byte decides whether an
			// algorithm byte and specifier follow.
			secretDataOffset = cj();
			s2kUsage = H(1);
			if (s2kUsage == 0)
			{
				symmetricAlgorithm = 0;
			}
			else if (s2kUsage == 254 || s2kUsage == 255)
			{
				symmetricAlgorithm = H(1);
				B(s2kSpecifier);
			}
			else
			{
				symmetricAlgorithm = s2kUsage;
			}
			// Cleared first so parsing again does not append; every remaining byte goes into
			// encryptedSecretData.
			encryptedSecretData.k();
			this.a(encryptedSecretData, -1);
		}

		private bool HasImportedKey()
		{
			return importedKey != null;
		}

		public override string ToString()
		{
			base.ToString();
			v.M("\r\n\tS2K Usage: ");
			v.S(X());
			v.M("\r\n\tSecret-Key Encryption: ");
			if (X() == 0)
			{
				v.M("Unencrypted");
			}
			else if (X() == 254 || X() == 255)
			{
				v.M("\r\n\t\tSymmetric Alg: ");
				v.M(BBJ.HW(w()));
				v.M("\r\n\t\tS2K: ");
				v.M(s2kSpecifier.ToString());
			}
			else
			{
				v.M("\r\n\t\tSymmetric Alg: ");
				v.M(BBJ.HW(w()));
			}
			// Values are printed only when j() or u() is positive; otherwise only the encrypted
			// length is shown.
			if (j() > 0 || u() > 0)
			{
				switch (base.w())
				{
				case 1:
				case 2:
				case 3:
					v.M("\r\n\td: ");
					BBJ.g(C(), j(), v);
					v.M("\r\n\tp: ");
					BBJ.g(US(), UC(), v);
					v.M("\r\n\tq: ");
					BBJ.g(UY(), Uw(), v);
					v.M("\r\n\tu: ");
					BBJ.g(M(), S(), v);
					break;
				case 16:
				case 17:
					v.M("\r\n\tx: ");
					BBJ.g(t(), u(), v);
					break;
				case 18:
				case 19:
				case 22:
					v.M("\r\n\tsk: ");
					BBJ.g(g(), L(), v);
					break;
				default:
					v.M("\r\n\tUnsupported public-key algorithm!!!");
					break;
				}
			}
			else
			{
				v.M("\r\n\t[Encrypted Data] len: ");
				v.S(encryptedSecretData.n());
			}
			return v.j();
		}

		public override void TU(BJY source)
		{
			base.TU(source);
			// Secret fields are copied only when the source's S() is 7 or 5, the values the two
			// constructors pass to t.
			if (((BJx)source).S() != 7 && ((BJx)source).S() != 5)
			{
				return;
			}
			BJo bJo = (BJo)source;
			s2kUsage = bJo.s2kUsage;
			symmetricAlgorithm = bJo.symmetricAlgorithm;
			s2kSpecifier.R(bJo.s2kSpecifier);
			encryptedSecretData.ag(bJo.encryptedSecretData);
			rsaD.ag(bJo.rsaD);
			rsaU.ag(bJo.rsaU);
			dlogX.ag(bJo.dlogX);
			eccSecret.ag(bJo.eccSecret);
			secretDataOffset = bJo.secretDataOffset;
			if (bJo.importedKey != null)
			{
				// The imported key is copied into a new BJu rather than shared.
				importedKey = new BJu();
				importedKey.w(bJo.importedKey);
			}
			else
			{
				importedKey = null;
			}
		}
	}
	/// <summary>
	/// Identical to BJo except that its constructor passes 7 instead of 5 to t.
	/// </summary>
	internal sealed class BJa : BJo
	{
		public BJa()
		{
			this.t(7);
		}
	}
}
