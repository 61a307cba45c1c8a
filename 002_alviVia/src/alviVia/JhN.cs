/*
 * Turns the bytes read from a wrapped JaJ source into Base64 text, which callers read back as a
 * byte stream. Ql hands out one encoded byte at a time and calls Fill whenever the `encoded`
 * buffer is used up. Fill reads the next block from the source, encodes each complete 3-byte group
 * as 4 characters, and keeps 1 or 2 leftover bytes in `pending` for the next call. Only when the
 * source has nothing more to add does it pad those leftover bytes with '='. T and l copy bytes out
 * through Ql, and QN passes through to the source.
 */
using System;
using System.IO;
namespace alviVia
{
	internal sealed class JhN:JaJ       
	{
		/// <summary>
		/// Maps each 6-bit value (0–63) to its output character in the order A–Z, a–z, 0–9, '+',
		/// '/'.
		/// </summary>
		private static char[] Alphabet;
		static JhN()        
		{
			Alphabet = new char[64];
			int index = 0;
			Alphabet[index++] = 'A';
			Alphabet[index++] = 'B';
			Alphabet[index++] = 'C';
			Alphabet[index++] = 'D';
			Alphabet[index++] = 'E';
			Alphabet[index++] = 'F';
			Alphabet[index++] = 'G';
			Alphabet[index++] = 'H';
			Alphabet[index++] = 'I';
			Alphabet[index++] = 'J';
			Alphabet[index++] = 'K';
			Alphabet[index++] = 'L';
			Alphabet[index++] = 'M';
			Alphabet[index++] = 'N';
			Alphabet[index++] = 'O';
			Alphabet[index++] = 'P';
			Alphabet[index++] = 'Q';
			Alphabet[index++] = 'R';
			Alphabet[index++] = 'S';
			Alphabet[index++] = 'T';
			Alphabet[index++] = 'U';
			Alphabet[index++] = 'V';
			Alphabet[index++] = 'W';
			Alphabet[index++] = 'X';
			Alphabet[index++] = 'Y';
			Alphabet[index++] = 'Z';
			Alphabet[index++] = 'a';
			Alphabet[index++] = 'b';
			Alphabet[index++] = 'c';
			Alphabet[index++] = 'd';
			Alphabet[index++] = 'e';
			Alphabet[index++] = 'f';
			Alphabet[index++] = 'g';
			Alphabet[index++] = 'h';
			Alphabet[index++] = 'i';
			Alphabet[index++] = 'j';
			Alphabet[index++] = 'k';
			Alphabet[index++] = 'l';
			Alphabet[index++] = 'm';
			Alphabet[index++] = 'n';
			Alphabet[index++] = 'o';
			Alphabet[index++] = 'p';
			Alphabet[index++] = 'q';
			Alphabet[index++] = 'r';
			Alphabet[index++] = 's';
			Alphabet[index++] = 't';
			Alphabet[index++] = 'u';
			Alphabet[index++] = 'v';
			Alphabet[index++] = 'w';
			Alphabet[index++] = 'x';
			Alphabet[index++] = 'y';
			Alphabet[index++] = 'z';
			Alphabet[index++] = '0';
			Alphabet[index++] = '1';
			Alphabet[index++] = '2';
			Alphabet[index++] = '3';
			Alphabet[index++] = '4';
			Alphabet[index++] = '5';
			Alphabet[index++] = '6';
			Alphabet[index++] = '7';
			Alphabet[index++] = '8';
			Alphabet[index++] = '9';
			Alphabet[index++] = '+';
			Alphabet[index++] = '/';
		}
		/// <summary>
		/// One Fill reads at most 196608 bytes, which is 65536 groups and so 262144 characters. It
		/// adds 2 bytes after every 19 groups, about 6898 more, so the output fits in 0x50000
		/// (327680).
		/// </summary>
		private byte[] encoded = new byte[0x50000];

		private int readPosition = 0;

		private int encodedLength = 0;

		/// <summary>
		/// Kept across Fill calls so that line breaks are counted over the whole output, not per
		/// block.
		/// </summary>
		private int lineLength = 0;

		private JaJ source = null;

		/// <summary>
		/// Holds the 0–2 input bytes left over from the previous Fill. They are placed in front of
		/// the next block so that groups stay aligned to 3 bytes.
		/// </summary>
		private byte[] pending = new byte[0];

		public JhN(JaJ source)        
		{
			this.source = source;
		}
		
		/// <summary>
		/// Returns -1 only when no byte is available at the start. Otherwise it returns how many
		/// bytes (1 to count) were copied, stopping early at the end of the data.
		/// </summary>
		public override int T(byte[] buffer, int offset, int count)        
		{
			int read = 0;
			int current = this.Ql();
			if (current == - 1)
			{
				return - 1;
            }
			buffer[offset] = (byte) current;
			read = 1;
			// An IOException after the first byte is swallowed, so the bytes already copied are
			// still reported.
			try
			{
				while (read < count)
				{
					current = this.Ql();
					if (current == - 1)
					{
						break;
					}
					
					buffer[offset + read] = (byte) current;
					read++;
                }
			}
			catch (IOException)
			{
			}
			return read;
		}

		public override async System.Threading.Tasks.Task<int> l(byte[] buffer, int offset, int count, System.Threading.CancellationToken cancellationToken)        
		{
			int current;
			int read = 0;
			current = this.Ql();
			if (current == - 1)
			{
				return - 1;
            }
			buffer[offset] = (byte) current;
			read = 1;
			try
			{
				while (read < count)
				{
					current = this.Ql();
					if (current == - 1)
					{
						break;
					}
					
					buffer[offset + read] = (byte) current;
					read++;
                }
			}
			catch (IOException)
			{
			}
            return read;
		}

		public override int Wd(byte[] buffer)
		{
			return this.T(buffer, 0, buffer.Length);
		}

        public override async System.Threading.Tasks.Task<int> WG(byte[] buffer)        
		{
			return await this.k(buffer, 0, buffer.Length);
		}

		/// <summary>
		/// Returns the next encoded byte, or -1 once Fill produces nothing because the source and
		/// `pending` are both exhausted.
		/// </summary>
		public override int Ql()
		{
			if (this.readPosition >= this.encodedLength)
			{
				this.Fill();
				if (this.encodedLength == 0)
				{
					return - 1;
				}
            }
			return this.encoded[this.readPosition++];
		}
		
		public override void QN()
		{
			this.source.QN();
		}
		
		private void Fill()        
		{
			// 196608 is a multiple of 3, so a full read splits into complete groups.
			byte[] input = new byte[196608];
				Array.Copy(this.pending, 0, input, 0, this.pending.Length);
			int group = 0;
			int read = this.source.T(input, this.pending.Length, input.Length - this.pending.Length);
			int readCount = read > 0?read:0;
			// Keeps reading until at least one whole group (3 bytes) is present or the source
			// stops returning data.
			while (read > 0 && readCount + this.pending.Length < 3)
			{
				read = this.source.T(input, this.pending.Length + readCount, input.Length - this.pending.Length - readCount);
				readCount += read > 0?read:0;
			}
			int total = readCount + this.pending.Length;
			this.readPosition = this.encodedLength = 0;
			int groups = total / 3;
			// The remainder of total divided by 3 becomes the new `pending`. For example, with
			// total 10, 3 groups are encoded and the last byte is carried over.
			this.pending = new byte[total % 3];
				Array.Copy(input, total - this.pending.Length, this.pending, 0, this.pending.Length);
			
			for (group = 0; group < groups; group++)
			{
				int start = group * 3;
				// For example, the bytes 0x4D 0x61 0x6E give the indexes 19, 22, 5 and 46, which
				// produce "TWFu".
				this.encoded[this.encodedLength] = (byte) JhN.Alphabet[input[start] >> 2 & 63];
				this.encoded[this.encodedLength + 1] = (byte) JhN.Alphabet[(input[start] << 4 & 48) + (input[start + 1] >> 4 & 15)];
				this.encoded[this.encodedLength + 2] = (byte) JhN.Alphabet[(input[start + 1] << 2 & 60) + (input[start + 2] >> 6 & 3)];
				this.encoded[this.encodedLength + 3] = (byte) JhN.Alphabet[input[start + 2] & 63];
				this.lineLength += 4;
				// 76 characters is 19 groups. At that point the bytes JY.J[0] and JY.y[0] are
				// appended and the count restarts.
				if (this.lineLength == 76)
				{
					this.encoded[this.encodedLength + 4] = JY.J[0];
					this.encoded[this.encodedLength + 5] = JY.y[0];
					this.lineLength = 0;
					this.encodedLength += 6;
                }
				else
				{
					this.encodedLength += 4;
				}
            }

			// Reached only when the source added too little to make a group, so the 1 or 2
			// leftover bytes are the final ones and are padded.
			if (total < 3 && this.pending.Length != 0)
			{
				if (this.pending.Length == 1)
				{
					this.encoded[this.encodedLength] = (byte) JhN.Alphabet[this.pending[0] >> 2 & 63];
					// For example, a lone byte 0x4D gives 'T', then 'Q' (from 16), then "==".
					this.encoded[this.encodedLength + 1] = (byte) JhN.Alphabet[this.pending[0] << 4 & 48];
					this.encoded[this.encodedLength + 2] = (byte) '=';
					this.encoded[this.encodedLength + 3] = (byte) '=';
					this.encodedLength += 4;
                }
				else if (this.pending.Length == 2)
				{
					this.encoded[this.encodedLength] = (byte) JhN.Alphabet[this.pending[0] >> 2 & 63];
					this.encoded[this.encodedLength + 1] = (byte) JhN.Alphabet[(this.pending[0] << 4 & 48) + (this.pending[1] >> 4 & 15)];
					this.encoded[this.encodedLength + 2] = (byte) JhN.Alphabet[this.pending[1] << 2 & 60];
					this.encoded[this.encodedLength + 3] = (byte) '=';
					this.encodedLength += 4;
                }
				// `pending` is cleared so that the next Fill reads 0 bytes, sets `encodedLength`
				// to 0, and Ql then returns -1.
				this.pending = new byte[0];
				this.lineLength += 4;
				if (this.lineLength == 76)
				{
					this.encoded[this.encodedLength] = JY.J[0];
					this.encoded[this.encodedLength + 1] = JY.y[0];
					this.lineLength = 0;
					this.encodedLength += 2;
                }
            }
        }
    }
}
