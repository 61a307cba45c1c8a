using System;				    // basic system types
using System.Text;			    // string builder, encodings
using System.Globalization;	    // text formatting
using System.Runtime.InteropServices;		// DllImport

using nsoftware.IPWorksEDI;

namespace alviVia {

    /// <summary>
    /// This class represents an encrypted data packet. (IETF RFC 2440, RFC 4880) 
    /// </summary>
    internal sealed class Ber : BJL {

		//////////////////////////////////////////
		// Properties
		//////////////////////////////////////////

		private int blockSize;
		/// <summary>
		/// Set by the streaming setup methods; selects whether the stream hooks call the cipher's
		/// decrypt or encrypt side.
		/// </summary>
		private bool decrypting;
		private eJf cipher;
		/// <summary>
		/// Holds the decrypted prefix or the random prefix; when streaming it is moved into
		/// readBuffer so the stream emits it ahead of the payload.
		/// </summary>
		private edM keyMatter = new edM(); // Temp buffer used to contain the key matter used to decrypt the payload.
		private edM readBuffer = new edM(); // Temp buffer to hold what we read from the stream.
		private edM encryptedData = new edM();

		public Ber() {
			this.t(9);
		}

		public override int fs() {
			return 0;
		}

		/*
		 * Decrypt the packet for streaming.
		 *
		 * param dataKey The data encryption key.
		 * param keyAlgorithm The data encryption algorithm.
		 */
		public void n(byte[] dataKey, int keyLength, int keyAlgorithm) {
			try {
				decrypting = true;
				// The algorithm's block size in bits, converted to bytes; every alignment below
				// rounds to a multiple of this value.
				blockSize = BBJ.E(keyAlgorithm) / 8;

				// "freshen up" the key every time
				this.cipher = BBJ.j(keyAlgorithm, dataKey, new byte[blockSize], true, System.Security.Cryptography.CipherMode.CFB, System.Security.Cryptography.PaddingMode.None);

				// Copy out the "key matter" so we can see it or
				// copy it to the encrypting thread.
				int prefixLength = blockSize + 2;

				// Two blocks are read so the full prefix of blockSize + 2 bytes fits; with 16-byte
				// blocks that is 32 bytes read for an 18-byte prefix.
				int readLength = blockSize * 2;
				byte[] prefix = new byte[readLength];
				edM plainPrefix;
				byte[] decrypted;
				if (fy()) {
					int bytesRead = 0;
					bytesRead = g(prefix, readLength);
					// Shrinks readLength to the bytes actually available, so a short stream is
					// caught by the length check below.
					readLength = BBJ.g(readLength, bytesRead);
				}
				else {
					readLength = BBJ.g(readLength, this.i());
					BBJ.g(this.n(), 0, prefix, 0, readLength);
				}

				// The prefix is the random block plus its last two bytes repeated, so fewer than
				// blockSize + 2 bytes cannot be checked.
				if (readLength < prefixLength)
					throw new ewr(130, "Not enough data.");

				plainPrefix = new edM();
				decrypted = this.cipher.D(prefix, 0, readLength, false);
				plainPrefix.B(decrypted);

				// The last two prefix bytes must repeat the two before them; a mismatch almost
				// always means a wrong session key.
				if (plainPrefix.aI((prefixLength - 3)) != plainPrefix.aI((prefixLength - 1)) || !(plainPrefix.aI((prefixLength - 4)) == plainPrefix.aI((prefixLength - 2)))) {
					// Check the weak integrity check and throw an error if bad
					throw new ewr(130, "The key is invalid.");
				}

				// Fix the IV
				this.cipher = BBJ.j(keyAlgorithm, dataKey, ewa.B(prefix, 2, blockSize), true, System.Security.Cryptography.CipherMode.CFB, System.Security.Cryptography.PaddingMode.None);

				// Keeps only the first blockSize + 2 read bytes; the rest of the two-block read is
				// left out of keyMatter.
				keyMatter.F(prefix, readLength);
				keyMatter.ac(prefixLength); // Truncate it to include nothing after and including the _bytesRead'th byte.
				if (fy()) {
					readBuffer.ag(keyMatter);
					keyMatter.k();
				}
			}
			catch (System.Exception ex) {
				throw new ewr(ex, 130, BBJ.DU(130));
			}
		}


		/*
		 * 
		 * Decrypt the packet.
		 *
		 * param dataKey The data encryption key.
		 * param keyAlgorithm The data encryption algorithm.
		 */
		public void M(byte[] dataKey, int keyLength, int keyAlgorithm, edM output) {
			try {			
				n(dataKey, keyLength, keyAlgorithm);
				// The payload starts after the blockSize + 2 prefix bytes, which are skipped here.
				output.B(this.cipher.D(this.n(), (blockSize + 2), this.i() - blockSize - 2, true));
			}
			catch (System.Exception ex) {
				throw new ewr(ex, 130, BBJ.DU(130));
			}
		}


		/*
		 *
		 * Encrypt the packet for streaming.
		 *
		 * param dataKey The data encryption key.
		 * param keyAlgorithm The data encryption algorithm.
		 */
		public void i(byte[] dataKey, int keyLength, int keyAlgorithm) {
			try {
				decrypting = false;
				blockSize = BBJ.E(keyAlgorithm) / 8;

				edM prefix = new edM();
				// Fills blockSize + 2 bytes; the two statements after it copy bytes n-3 and n-4
				// into n-1 and n-2, making the check bytes a decryptor tests.
				BBJ.F(prefix, (blockSize + 2));
				prefix.D(prefix.n() - 1, prefix.aI((prefix.n() - 3)));
				prefix.D(prefix.n() - 2, prefix.aI((prefix.n() - 4)));

				keyMatter.ag(prefix); // Copy the key matter.

				// Create our temporary key
				this.cipher = BBJ.j(keyAlgorithm, dataKey, new byte[blockSize], false, System.Security.Cryptography.CipherMode.CFB, System.Security.Cryptography.PaddingMode.None);
				// The prefix is encrypted with an all-zero IV, and its ciphertext sits at the
				// front of encryptedData ahead of the payload.
				encryptedData.B(this.cipher.B(keyMatter.Y(), 0, keyMatter.n(), true));

				// Now fix it
				this.cipher = BBJ.j(keyAlgorithm, dataKey, ewa.B(encryptedData.Y(), 2, blockSize), false, System.Security.Cryptography.CipherMode.CFB, System.Security.Cryptography.PaddingMode.None);
			}
			catch (System.Exception ex) {
				throw new ewr(ex, 130, BBJ.DU(130));
			}
		}


		/*
		 *
		 * Encrypt the packet.
		 *
		 * param dataKey The data encryption key.
		 * param keyAlgorithm The data encryption algorithm.
		 * param data An array of bytes.
		 */
		public void k(byte[] dataKey, int keyLength, int keyAlgorithm, byte[] data, int dataLength) {
			try {
				this.i(dataKey, keyLength, keyAlgorithm);
				// Appends to encryptedData so the payload follows the encrypted prefix instead of
				// replacing it.
				encryptedData.a(this.cipher.B(data, 0, dataLength, true));
			}
			catch (System.Exception ex) {
				throw new ewr(ex, 130, BBJ.DU(130));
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

			// atEnd is set before reading and also when fK() reports nothing left, so a stream
			// that ends exactly on a read still takes the final branch.
			bool atEnd = !fI();
			int bytesRead = 0;
			bytesRead = g(chunk, 131072);

			if (!atEnd && this.fK() == 0)
				atEnd = true;

			if (bytesRead > 0) {
				readBuffer.i(chunk, bytesRead);
			}


			if (readBuffer.n() > 0) {
				try {
					// Only whole blocks are processed mid-stream; a partial tail stays in
					// readBuffer for the next call. With 16-byte blocks and 40 bytes, 32 are
					// processed and 8 kept.
					int alignedLength = readBuffer.n() / blockSize * blockSize;

					edM processed = new edM();

					// If we're at the end, make sure to process everything - even the garbage.
					if (atEnd && alignedLength + G < 131072) {
						if (decrypting) {
							processed.B(this.cipher.D(readBuffer.Y(), 0, readBuffer.n(), true));
						}
						else {
							processed.B(this.cipher.B(readBuffer.Y(), 0, readBuffer.n(), true));
						}

						readBuffer.k();
						BBJ.g(processed.Y(), 0, xry, G, processed.n());
						G += processed.n();
					}
					else {
						if (decrypting) {
							processed.B(this.cipher.D(readBuffer.Y(), 0, alignedLength, false));
						}
						else {
							processed.B(this.cipher.B(readBuffer.Y(), 0, alignedLength, false));
						}

						// Remove the bytes we processed below.
						readBuffer.ac(alignedLength);
						BBJ.g(processed.Y(), 0, xry, G, processed.n());
						// Advances by alignedLength, which for this branch equals the processed
						// output length.
						G += alignedLength;
					}
				}
				catch (System.Exception ex) {
					throw new ewr(ex, 130, BBJ.DU(130));
				}
			}
		}


		/// <summary>
		/// A method called when stream buffer is full - must flush any incomplete buffers.
		/// </summary>
		protected internal override void fb() {

			// The prefix is written once; later flushes find keyMatter empty.
			if (keyMatter.n() > 0) {
				keyMatter.k();
			}

			// Only whole blocks are transformed here; the unaligned tail is moved to the front of
			// xry for the next flush or for fA.
			int alignedLength = G / blockSize * blockSize;

			if (alignedLength > 0) {
				byte[] output;
				try {
					if (decrypting) {
						output = this.cipher.D(xry, 0, alignedLength, false);
					}
					else {
						output = this.cipher.B(xry, 0, alignedLength, false);
					}
				}
				catch (System.Exception ex) {
					throw new ewr(ex, 123, BBJ.DU(123));
				}

				this.L(output, alignedLength);
			}

			G -= alignedLength;
			BBJ.g(xry, alignedLength, xry, 0, G);
		}


		/// <summary>
		/// A method called from within the read() for wrapping incomplete buffers.
		/// </summary>
		protected internal override void fA() {
			edM output = new edM();

			try {
				edM remaining = new edM();
				if (G > 0) {
					remaining.i(xry, G);
				}

				if (decrypting) {
					// Finishes the cipher over whatever is left, even an empty remainder.
					output.B(this.cipher.D(remaining.Y(), 0, remaining.n(), true));
				}
				else {
					output.B(this.cipher.B(remaining.Y(), 0, remaining.n(), true));
				}
			}
			catch (System.Exception ex) {
				throw new ewr(ex, 123, BBJ.DU(123));
			}

			this.L(output.Y(), output.n());
		}


		/// <summary>
		/// Writes the packet header and body to an output stream.
		/// </summary>
		/// <param name="output">Output stream to write to.</param>
		protected internal override void xs(edM output) {
			// With no body and fe() false there is nothing to write, so this raises error 113
			// instead of writing an empty packet.
			if (!this.fe() && !(encryptedData.n() > 0)) {
				throw new ewr(113, BBJ.DU(113));
			}

			output.i(encryptedData.Y(), encryptedData.n());
		}


		/// <summary>
		/// Read the packet body from the input stream.
		/// </summary>
		protected internal override void fW() {
			encryptedData.k();
			// The length -1 reads every remaining body byte into encryptedData.
			a(encryptedData, -1);
		}


		public override string ToString() {
			base.ToString();
			base.v.M("\r\n\tEncrypted Data: ");
			if (fy() || this.fe()) {
				base.v.M("[Dynamic Data]");
				if (fy()) {
					base.v.M(", len = ");
					base.v.S(this.fK());
				}
			}
			else {
				BBJ.g(this.n(), this.i(), base.v);
			}

			return base.v.j();
		}
	}
}
