using System;
using System.Threading.Tasks;
using nsoftware.IPWorksEDI;

namespace alviVia {
	/// <summary>
	/// Holds a key, a signature and a status code. S moves the status from 1 to 0, 2 or 4, and once
	/// it is 2 or 4, later S calls leave it unchanged.
	/// </summary>
	internal sealed class JNM : Jqr, System.ICloneable {
		public JNM() {
			status = 1;
			signature.F();
			key.F();
		}

		/// <summary>
		/// Copies the signature every time, but copies the key only when sourceKey is non-null,
		/// then resets status to 1.
		/// </summary>
		internal void a(JNa sourceKey, JKP sourceSignature) {
			if (sourceKey != null) {
				key.i(sourceKey.R(), sourceKey.i());
			}

			signature.i(sourceSignature.R(), sourceSignature.i());
			status = 1;
		}

		public bool j() {
			return signature.w() == 32;
		}

		public JKP F() {
			return signature;
		}

		public JNa w() {
			return key;
		}

		public long q() {

			// When JNh.a(signature) is true, q, X, k and D return fixed fallbacks instead of
			// reading the signature.
			return !JNh.a(signature) ? signature.fv() : Jiu.q();
		}

		public int X() {

			return !JNh.a(signature) ? signature.n() : 1;
		}

		public int k() {

			return !JNh.a(signature) ? signature.C() : 2;
		}

		public int D() {

			return !JNh.a(signature) ? signature.w() : 31;
		}

		public string a() {
			var buffer = textBuffer;
			// Clears the reused buffer so that text from an earlier call is not carried over.
			buffer.H();
			var data = new JoP();
			data.E(signature.fQ());
			Jiu.i(data.t(), data.L(), buffer);
			return buffer.F();
		}

		public int M() {
			return status;
		}

		public void E(int value) {
			status = value;
		}

		public void P(JoP target) {
			target.B(signature.fe(), 8);
		}

		public string Y() {
			var buffer = keyIdBuffer;
			buffer.H();
			Jiu.i(signature.fe(), 8, buffer);
			return buffer.F();
		}

		public int R() {
			return signature.fd();
		}

		public void o(string name, JoP value) {
			key.i(name, value);
		}

		public void j(JoP data) {
			key.B(data);
		}

		public async Task D(string value) {
			// The key is cast to JNr and awaited only when key.D() is 5 or 7; otherwise the task
			// completes with no effect.
			if (key.D() == 5 || key.D() == 7) {
				await ((JNr) key).F(value);
			}
		}

		public bool t(long time) {
			return signature.fv() > time;
		}

		public void S(JNa candidateKey) {
			if (status != 2 && !(status == 4)) {
				if (JNh.a(signature)) {
					status = 4;
					return;
				}

				// The candidate's id is compared with 8 bytes from signature.fe(). On a match, Qc
				// must succeed or Jqo 119 is thrown with the status unchanged.
				var keyId = new JoP();
				candidateKey.L(keyId);

				if (keyId.H(signature.fe(), 8)) {
					if (!signature.Qc(candidateKey, key)) {
						throw new Jqo(119, "Revocation signature is not valid!");
					}

					status = 2;
				}
				else {
					// A mismatch sets status 0, which lets a later S call try another key.
					status = 0;
				}
			}
		}

		public override object Clone() {
			var copy = new JNM();
			copy.a(key, signature);
			// The status is copied after a, because a resets it to 1.
			copy.E(status);
			return copy;
		}

		private int status;

		private JNa key = new JNa();

		private JKP signature = new JKP();

		private JoP textBuffer = new JoP();

		private JoP keyIdBuffer = new JoP();
	}
}
