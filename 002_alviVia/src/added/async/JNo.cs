namespace alviVia {
	/// <summary>
	/// OpenPGP public-key encrypted session key packet (tag 1): version 3, the recipient key ID,
	/// the public-key algorithm and one or two cipher fields whose meaning depends on that
	/// algorithm, plus the symmetric algorithm and session key they stand for once decrypted.
	/// Twin of the sync family's PublicKeyEncryptedSessionKeyPacket.
	/// </summary>
	internal sealed class JNo : JNN {
		private int version;
		private int publicKeyAlgorithm;
		private byte symmetricAlgorithm;
		private readonly JoP keyId = new JoP();
		private readonly JoP field1 = new JoP();
		private readonly JoP field2 = new JoP();
		private readonly JoP sessionKey = new JoP();

		/// <summary>New packets start as version 3 with public-key algorithm 1 and symmetric algorithm 3.</summary>
		public JNo() {
			j(1);
			version = 3;
			publicKeyAlgorithm = 1;
			symmetricAlgorithm = 3;
		}

		/// <summary>The recipient key ID.</summary>
		public byte[] w() {
			P();
			return keyId.t();
		}

		/// <summary>The public-key algorithm.</summary>
		public int F() {
			P();
			return publicKeyAlgorithm;
		}

		/// <summary>The symmetric algorithm of the session key.</summary>
		public byte X() {
			return symmetricAlgorithm;
		}

		/// <summary>Sets the symmetric algorithm; only a change marks the packet modified.</summary>
		public void o(byte value) {
			if (symmetricAlgorithm != value) {
				symmetricAlgorithm = value;
				B();
			}
		}

		/// <summary>The session key.</summary>
		public byte[] z() {
			return sessionKey.t();
		}

		/// <summary>Length of the session key.</summary>
		public int QD() {
			return sessionKey.L();
		}

		/// <summary>Sets the session key; only a changed key marks the packet modified.</summary>
		public void D(byte[] value, int length) {
			if (!(sessionKey.L() == length && sessionKey.H(value, length))) {
				sessionKey.V(value, length);
				B();
			}
		}

		/// <summary>
		/// Writes the packet body; field1 must hold data, and algorithm 18 writes field2 raw
		/// because it already carries its own length byte.
		/// </summary>
		protected internal override void lZ(JoP output) {
			E(output, version, 1);
			D(output, keyId.t(), keyId.L());
			E(output, publicKeyAlgorithm, 1);
			if (!(field1.L() > 0)) {
				throw new Jqo(113, Jiu.YP(113));
			}
			if (Jiu.YN(publicKeyAlgorithm)) {
				j(output, field1.t(), field1.L());
			} else if (publicKeyAlgorithm == 16) {
				j(output, field1.t(), field1.L());
				j(output, field2.t(), field2.L());
			} else if (publicKeyAlgorithm == 18) {
				j(output, field1.t(), field1.L());
				output.B(field2.t(), field2.L());
			} else {
				JoP message = new JoP();
				message.M("Unsupport public-key algorithms: ");
				message.j(Jiu.mQ(publicKeyAlgorithm));
				throw new Jqo(109, message.F());
			}
		}

		/// <summary>
		/// Reads the packet body. Only version 3 is accepted; unknown algorithms leave both fields
		/// empty instead of failing here.
		/// </summary>
		protected internal override void Ns() {
			version = w(1);
			if (version != 3) {
				throw new Jqo(108, "Unsupport version of Public-Key Encrypted Session Key Packet.");
			}
			keyId.H();
			k(keyId);
			publicKeyAlgorithm = w(1);
			field1.H();
			field2.H();
			if (Jiu.YN(publicKeyAlgorithm)) {
				X(field1);
			} else if (publicKeyAlgorithm == 16) {
				X(field1);
				X(field2);
			} else if (publicKeyAlgorithm == 18) {
				X(field1);
				// The ECDH wrapped key is stored after the length byte read just before it.
				int wrappedLength = w(1);
				E(field2, wrappedLength, 1);
				H(field2, wrappedLength);
			}
		}

		public override string ToString() {
			base.ToString();
			b.j("\r\n\tVersion: ");
			P();
			b.L(version);
			b.j("\r\n\tKeyId: ");
			Jiu.i(keyId.t(), 8, b);
			b.j("\r\n\tPublic-key algorithm: ");
			b.j(Jiu.mQ(publicKeyAlgorithm));
			b.j("\r\n\tSymmetric algorithm: ");
			b.j(Jiu.mW(symmetricAlgorithm));
			if (Jiu.YN(publicKeyAlgorithm)) {
				b.j("\r\n\tField1: ");
				b.j(JqY.Uh(field1.t()));
			} else if (publicKeyAlgorithm == 16) {
				b.j("\r\n\tField1: ");
				b.j(JqY.Uh(field1.t()));
				b.j("\r\n\tField2: ");
				b.j(JqY.Uh(field2.t()));
			} else {
				b.j("\r\nUnsupported public-key algorithm!!!");
			}
			return b.F();
		}
	}
}
