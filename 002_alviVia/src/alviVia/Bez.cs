using System;				    // basic system types
using System.Text;			    // string builder, encodings
using System.Globalization;	    // text formatting
using System.Runtime.InteropServices;		// DllImport

using nsoftware.IPWorksEDI;

namespace alviVia {

    /// <summary>
    /// This class represents an encrypted data packet. (IETF RFC 4880) 
    /// </summary>
	internal sealed class Bez : BJL {
		
		///////////////////////////////////////////////////////////////////////
		// data members
		///////////////////////////////////////////////////////////////////////

		private int version; // The version.
		private int blockSize;
		private bool decrypting;
		private eJf cipher;
		private edM encryptedData = new edM(); // The encrypted data
		private edM header = new edM(); // The header
		private edM pending = new edM();
		private int inputLength;
		/// <summary>
		/// Holds at most 262144 bytes; each read adds up to 131072, so the aligned part must be
		/// drained before the next read.
		/// </summary>
		private byte[] inputBuffer = new byte[262144];
		/// <summary>
		/// Runs over prefix, plaintext and the two marker bytes; its final value is compared with
		/// the 20 bytes trailing the plaintext.
		/// </summary>
		internal eJf xtb;

		public Bez() {
			this.t(18);
			version = 1;
			decrypting = false;
			this.blockSize = 0;
			inputLength = 0;
		}

		///////////////////////////////////////////////////////////////////////
		// getter methods
		///////////////////////////////////////////////////////////////////////

		// The packet version.
		public int t() {
			this.M();
			return version;
		}

		// The encrypted data.
		public byte[] i() {
			this.M();
			return encryptedData.Y();
		}

		public int B() {
			this.M();
			return encryptedData.n();
		}

		public override int fs() {
			return 1;
		}

		/*
		 * Decrypts the stream. Use the read() methods.
		 *
		 * param dataKey The data encryption key.
		 * param keyAlgorithm The data encryption algorithm.
		 */
		public void j(byte[] dataKey, int keyLength, int keyAlgorithm) {
			try {
				decrypting = true;

				this.blockSize = BBJ.E(keyAlgorithm) / 8;

				cipher = BBJ.j(keyAlgorithm, dataKey, new byte[this.blockSize], true, System.Security.Cryptography.CipherMode.CFB, System.Security.Cryptography.PaddingMode.None);
				edM plainPrefix = new edM();
				int prefixLength = this.blockSize + 2;
				int readLength = this.blockSize * 2;
				byte[] prefix = new byte[readLength];
				byte[] decrypted;
				if (fy()) {
					int bytesRead = 0;
					bytesRead = g(prefix, readLength);
					// Short reads are repeated until two blocks arrive or the stream ends, since a
					// split prefix would fail the check below.
					if (bytesRead < readLength && fI()) {
						int total = bytesRead;
						byte[] chunk = new byte[readLength];
						while (total < readLength && fI() && bytesRead > 0) {
							bytesRead = g(chunk, readLength - total);
							if (!(bytesRead > 0)) {
								break;
							}
							BBJ.g(chunk, 0, prefix, total, bytesRead);
							total += bytesRead;
						}

						bytesRead = total;
					}
					readLength = BBJ.g(readLength, bytesRead);
				}
				else {
					readLength = BBJ.g(readLength, B());
					BBJ.g(this.i(), 0, prefix, 0, readLength);
				}

				if (readLength < prefixLength)
					throw new ewr(130, "Not enough data.");

				decrypted = cipher.D(prefix, 0, readLength, false);
				plainPrefix.B(decrypted);

				if (plainPrefix.aI((prefixLength - 3)) != plainPrefix.aI((prefixLength - 1)) || !(plainPrefix.aI((prefixLength - 4)) == plainPrefix.aI((prefixLength - 2)))) {
					// Check the weak integrity check and throw an error if bad
					throw new ewr(130, "The key is invalid.");
				}

				// digest off session key
				xtb = BBJ.j(2);
				// The hash starts with the whole decrypted prefix, check bytes included, matching
				// the encrypt side, which hashes the header first.
				BBJ.E(xtb, plainPrefix.Y(), prefixLength);
				header.ag(plainPrefix);
				header.ac(prefixLength);
				if (fy()) {
					// When streaming, the prefix is put in pending so the first fc call takes it
					// like other decrypted bytes.
					pending.ag(header);
					header.k();
				}
			}
			catch (System.Exception ex) {
				throw new ewr(ex, 130, BBJ.DU(130));
			}
		}


		/*
		 * Decrypts the packet.
		 *
		 * param dataKey The data encryption key.
		 * param keyAlgorithm The data encryption algorithm.
		 */
		public void X(byte[] dataKey, int keyLength, int keyAlgorithm, edM output) {
			try {
				j(dataKey, keyLength, keyAlgorithm);

				// Skips the ciphertext prefix; header is empty after streaming setup, so in whole
				// mode offset is blockSize + 2.
				int offset = header.n() + blockSize + 2; // The size of the header, _fre and _iv.
				output.ag(header); // Copy the header to the buffer.
				output.a(cipher.D(i(), offset, B() - offset, true));

				// Do one last update and cycle the digest.
				BBJ.E(xtb, output.Y(), output.n() - 22);
				// The last 22 bytes are the marker (211, 20) and the 20-byte hash; they go into
				// pending for V and are cut from the output.
				pending.F(output.aO(output.n() - 22), 22);
				output.al(output.n() - 22);
			}
			catch (System.Exception ex) {
				throw new ewr(ex, 130, BBJ.DU(130));
			}
		}

		/*
		 * Encrypts the stream. Use the write methods.
		 *
		 * param dataKey The data encryption key.
		 * param keyAlgorithm The data encryption algorithm.
		 */
		public void Y(byte[] dataKey, int keyLength, int keyAlgorithm) {
			decrypting = false;
			this.blockSize = BBJ.E(keyAlgorithm) / 8;
			edM prefix = new edM();
			BBJ.F(prefix, (this.blockSize + 2));
			prefix.D(prefix.n() - 1, prefix.aI((prefix.n() - 3)));
			prefix.D(prefix.n() - 2, prefix.aI((prefix.n() - 4)));

			// Saved plain; fb prepends it to the first block so the prefix is encrypted in the
			// same CFB stream as the data.
			header.ag(prefix); // The header.
			cipher = BBJ.j(keyAlgorithm, dataKey, new byte[this.blockSize], false, System.Security.Cryptography.CipherMode.CFB, System.Security.Cryptography.PaddingMode.None);
			xtb = BBJ.j(2);
		}


		/*
		 * Encrypts the packet.
		 *
		 * param dataKey The data encryption key.
		 * param keyAlgorithm The data encryption algorithm.
		 * param data An array of bytes.
		 */
		public void t(byte[] dataKey, int keyLength, int keyAlgorithm, byte[] data, int dataLength) {
			try {
				this.Y(dataKey, keyLength, keyAlgorithm);
				BBJ.E(xtb, header.Y(), header.n());
				BBJ.E(xtb, data, dataLength);

				// Add the partial footer
				byte[] marker = new byte[2];
				marker[0] = 211;
				marker[1] = 20;
				// The marker enters the hash before it is finalised, so the stored hash covers it;
				// V and fA hash it the same way.
				BBJ.P(xtb, marker, 2);

				edw plain = new edw();
				plain.C(header.Y(), header.n());
				plain.C(data, dataLength);
				plain.C(marker, 2); // Partial footer
				// Appends the finished hash to the plaintext, so the encrypted body ends in marker
				// plus 20-byte hash.
				BBJ.o(xtb, plain);
				encryptedData.B(cipher.B(plain.Or(), 0, plain.Of(), true));

			}
			catch (System.Exception ex) {
				throw new ewr(ex, 130, BBJ.DU(130));
			}
		}

		/*
		 *
		 * read() time has another 20 bytes of data - those are the sha-1 hash over the
		 * plaintext and this fact must be considered by the decryption engine when
		 * decrypting heavily streamed packets, or else data corruption will occur.
		 */
		public void V() {
			// Check the footer.
			bool modified = true;
			// Only exactly 22 bytes with marker 211, 20 are checked; any other size or marker
			// counts as modified data.
			if (pending.n() == 22) {
				// Check the marker bytes.
				if (pending.aI(0) == 211 && pending.aI(1) == 20) {
					edw hash;
					try {
						// Hash in the marker bytes.
						BBJ.P(xtb, pending.Y(), pending.n() - 20);
					}
					catch (System.Exception ex) {
						throw new ewr(ex, 130, BBJ.DU(130));
					}

					// get rid of the marker bytes.
					pending.ac(2);

					hash = new edw();
					BBJ.o(xtb, hash);
					modified = !hash.w(pending.Y(), pending.n());
				}
			}

			if (modified) {
				throw new ewr(123, "The decrypted data was modified.");
			}
			pending.k();
		}


		/// <summary>
		/// Writes the packet header and body to an output stream.
		/// </summary>
		/// <param name="output">Output stream to write to.</param>
		protected internal override void xs(edM output) {
			// Version number
			BJx.w(output, version, 1);
			if (!this.fe() && !(encryptedData.n() > 0)) {
				throw new ewr(113, BBJ.DU(113));
			}

			// Encrypted data
			output.i(encryptedData.Y(), encryptedData.n());
		}


		/// <summary>
		/// Read the packet body from the input stream.
		/// </summary>
		protected internal override void fW() {
			// Version number
			version = H(1);
			// Only version 1 is read; other versions raise error 108 with the version number.
			if (version == 1) {
				// Encrypted data - get the rest of the bytes.
				encryptedData.k();
				a(encryptedData, -1);
			}
			else {
				edM message = new edM();
				message.E("Do not support version ");
				message.S(version);
				message.M(" symmetrically encrypted integrity protected data packet.");
				throw new ewr(108, message.j());
			}
		}


		/// <summary>
		/// A method for packing the objects into the temp buffer.
		/// </summary>
		protected internal override void fc() {
			xrz = 0; // Reset the array read length.
			G = 0; // Reset the buffered length

			// Here, we read more bytes then what we contain in the
			// temp array in case the encryptor needs to throw out
			// some garbage bytes.
			byte[] chunk = new byte[131072];

			bool atEnd = !fI();
			int bytesRead = 0;
			bool moreToRead;
			do {
				bytesRead = g(chunk, 131072);
				if (!atEnd && this.fK() == 0)
					atEnd = true;

				if (bytesRead > 0) {
					BBJ.g(chunk, 0, inputBuffer, inputLength, bytesRead);
					inputLength += bytesRead;
				}


				if (inputLength > 0) {
					try {
						int alignedLength = inputLength / this.blockSize * this.blockSize;

						// At the end, or while the output buffer has room, the whole remainder is
						// transformed and the cipher is finished.
						if (atEnd && alignedLength + G < 131072) {
							if (decrypting) {
								pending.a(cipher.D(inputBuffer, 0, inputLength, true));
							}
							else {
								pending.a(cipher.B(inputBuffer, 0, inputLength, true));
							}

							inputLength = 0;
						}
						else {
							if (decrypting) {
								pending.a(cipher.D(inputBuffer, 0, alignedLength, false));
							}
							else {
								pending.a(cipher.B(inputBuffer, 0, alignedLength, false));
							}

							// Move the remaining bytes to the front of the array
							if (alignedLength < inputLength) {
								BBJ.g(inputBuffer, alignedLength, inputBuffer, 0, inputLength - alignedLength);
								inputLength -= alignedLength;
							}
							else {
								inputLength = 0;
							}
						}
					}
					catch (System.Exception ex) {
						throw new ewr(ex, 130, BBJ.DU(130));
					}
				}

				// Reading continues until more than 22 bytes are pending, so the trailer is never
				// released as plaintext.
				moreToRead = !atEnd && pending.n() <= 22 && bytesRead > 0;
			} while (moreToRead);

			if (pending.n() > 22) {
				// All but the last 22 bytes are released and hashed; the held 22 may be the marker
				// and hash.
				BBJ.g(pending.Y(), 0, xry, G, pending.n() - 22);
				G += pending.n() - 22;
				// Digest everything but the trailing marker and hash.
				try {
					BBJ.E(xtb, pending.Y(), pending.n() - 22);
				}
				catch (System.Security.Cryptography.CryptographicException ex) {
					throw new ewr(ex, 130, BBJ.DU(130));
				}
				pending.ac(pending.n() - 22);
			}
		}

		/// <summary>
		/// A method called when stream buffer is full - must flush any incomplete buffers.
		/// </summary>
		protected internal override void fb() {

			// whatever was left in the header must be used.
			edM combined = new edM();
			byte[] source = xry;
			int sourceLength = G;
			// Header exists only when encrypting; it goes in front of the first data to encrypt it
			// with the data.
			if (header.n() > 0) {
				combined.i(header.Y(), header.n());
				header.k();
				combined.i(xry, G);
				source = combined.Y();
				sourceLength = combined.n();
			}

			int alignedLength = sourceLength / this.blockSize * this.blockSize;

			if (alignedLength > 0) {
				byte[] output;
				try {
					// Plaintext is hashed before encryption, whole blocks only; the tail is hashed
					// in fA.
					BBJ.E(xtb, source, alignedLength);
					if (decrypting) {
						output = cipher.D(source, 0, alignedLength, false);
					}
					else {
						output = cipher.B(source, 0, alignedLength, false);
					}
				}
				catch (System.Exception ex) {
					throw new ewr(ex, 123, BBJ.DU(123));
				}
				this.L(output, alignedLength);
			}

			// The unaligned tail is moved to the start of xry for the next flush or for fA.
			G = sourceLength - alignedLength;
			BBJ.g(source, alignedLength, xry, 0, G);
		}

		/// <summary>
		/// A method called from within the read() for wrapping incomplete buffers.
		/// </summary>
		protected internal override void fA() {
			edM output = new edM();

			try {
				edw plain = new edw();
				if (G > 0) {
					plain.C(xry, G);
					// Digest over the remaining data.
					BBJ.E(xtb, xry, G);
				}

				// Digest in the specially formulated "MDC-like" packet.
				byte[] marker = new byte[2];
				marker[0] = 211;
				marker[1] = 20;
				BBJ.P(xtb, marker, 2);
				plain.C(marker, 2);

				// Appends the hash to the final plaintext, which is then encrypted and finished.
				BBJ.o(xtb, plain);

				if (decrypting) {
					output.B(cipher.D(plain.Or(), 0, plain.Of(), true));
				}
				else {
					output.B(cipher.B(plain.Or(), 0, plain.Of(), true));
				}
			}
			catch (System.Exception ex) {
				throw new ewr(ex, 123, BBJ.DU(123));
			}

			this.L(output.Y(), output.n());
		}

		public override string ToString() {
			base.ToString();
			this.v.M("\r\n\tVersion: ");
			this.v.S(this.t());
			this.v.M("\r\n\tEncrypted Data: ");
			if (fy() || this.fe()) {
				this.v.M("[Dynamic Data]");
				if (fy()) {
					this.v.M(", len = ");
					this.v.S(this.fK());
				}
			}
			else {
				BBJ.g(this.i(), B(), this.v);
			}

			return this.v.j();
		}
	}
}
