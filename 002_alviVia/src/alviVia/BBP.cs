using System;				    // basic system types
using System.Text;			    // string builder, encodings
using System.Globalization;	    // text formatting
using System.Runtime.InteropServices;		// DllImport

using nsoftware.IPWorksEDI;

namespace alviVia {

    /// <summary>
    /// A symmetric key encrypted packet. OpenPGP specification
	/// RFC 2440 - 5.3
	/// </summary>
    internal sealed class BBP : BJx {
		private int version;
		private byte algorithm;
		/// <summary>
		/// Derives the key from the passphrase; it is written and read between the algorithm byte
		/// and the session key.
		/// </summary>
		private BBd s2k = new BBd();
		private edM sessionKey = new edM(); // the encrypted session key

		public BBP() {
			this.t(3);
			version = 4;
			// Defaults: version 4 and algorithm 3; w(byte) changes the algorithm and calls z()
			// only when it differs.
			algorithm = 3;
		}


		public int a() {
			this.M();
			return version;
		}

		public byte o() {
			return algorithm;
		}

		public void w(byte value) {
			if (!(algorithm == value)) {
				algorithm = value;
				this.z();
			}
		}

		public BBd w() {
			this.M();
			return this.s2k;
		}

		public byte[] n() {
			this.M();
			return sessionKey.Y();
		}

		public int S() {
			this.M();
			return sessionKey.n();
		}

		/*
		 * Derive the key from a passphrase and, if an encrypted session key is present,
		 * decrypt it into the key.
		 * @param password The passphrase.
		 * @param key Receives the resulting key.
		 */
		public void k(string password, edw key) {
			try {
				// The passphrase key is sized for this packet's algorithm and is the session key
				// when no encrypted key follows.
				this.w().j(key, password, BBJ.Dx(algorithm));

				// If an encrypted session key is present, decrypt it with the derived key.
				if (!(this.n() == null || S() <= 0)) {
					eJf cipher = BBJ.j(algorithm, key.Or(), new byte[BBJ.E(algorithm) / 8], true, System.Security.Cryptography.CipherMode.CFB, System.Security.Cryptography.PaddingMode.None);
					key.S(cipher.D(this.n(), 0, S(), true));
				}
			}
			catch (System.Exception ex) {
				throw new ewr(ex, 130, BBJ.DU(130));
			}
		}


		/// <summary>
		/// Writes the packet header and body to an output stream.
		/// </summary>
		/// <param name="output">Output stream to write to.</param>
		protected internal override void xs(edM output) {
			// Version number - 4
			BJx.w(output, version, 1);
			// Symmetric key algorithm
			BJx.w(output, (algorithm & 255), 1);
			// String to key
			BJx.z(output, this.s2k);
			// Encrypted session key
			if (!(sessionKey.n() < 0)) {
				output.i(sessionKey.Y(), sessionKey.n());
			}
		}


		/// <summary>
		/// Read the packet body from the input stream.
		/// </summary>
		protected internal override void fW() {
			// Version number - 4
			version = H(1);
			// Symmetric key algorithm
			algorithm = (byte)H(1);
			// String to key
			B(this.s2k);
			// Encrypted session key
			sessionKey.k();
			// The session key takes every remaining body byte; it is read before the version
			// check, so any version is fully read first.
			a(sessionKey, -1);
			if (!(version == 4)) {
				edM message = new edM();
				message.E("Do not support version ");
				message.S(version);
				message.M(" symmetric key encrypted session key packet.");
				throw new ewr(108, message.j());
			}
		}

		public override string ToString() {
			base.ToString();
			this.v.M("\r\n\tVersion: ");
			this.v.S(a());
			this.v.M("\r\n\tSymmetric Algorithm: ");
			this.v.M(BBJ.HW(o()));
			this.v.M("\r\n\tS2K: ");
			this.v.M(this.s2k.ToString());
			this.v.M("\r\n\tEncrypted Session Key: ");
			BBJ.g(this.n(), S(), this.v);
			return this.v.j();
		}
	}
}
