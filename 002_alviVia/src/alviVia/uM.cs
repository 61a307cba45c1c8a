/*
 * Writes a byte stream to one file or across several. When the name holds a run of '?' after its
 * first character and the size is above zero, output is cut into parts of that size. Each part's
 * file is named by replacing the run with a zero-padded part number. Every write method funnels
 * into O, N or Wr(int), which track the bytes in the current part and call OpenPart to close it
 * and create the next. QT, Wx and QN act on the current part only.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace alviVia {
	/* @sealed */ internal sealed class uM : JaJ {
		#region Fields
		internal JaJ P = null;
		private bool overwrite = false;
		private string fileName = "";
		private long partSize = 0;
		private long written = 0;
		private int partIndex = 0;
		#endregion

		#region Constructors
		public uM(string name, long size, bool allowOverwrite) {
			partSize = size;
			// A '?' at index 0 counts as absent, so a name like "?.bin" is written unsplit.
			if (name.IndexOf("?", StringComparison.Ordinal) <= 0) partSize = 0;
			this.fileName = name;
			overwrite = allowOverwrite;
			OpenPart(name);
		}
		#endregion

		#region Methods
		private void OpenPart(string path) {
			bool exists;
			try {
				if (P != null) {
					P.QN(); }
			}
			catch (IOException) {
				throw new Jqo(304, "Error closing file \"" + path + "\"."); }
			written = 0;
			// Example: "out.???" with partIndex 7 becomes "out.007". An index wider than the run,
			// such as 1234, is inserted in full rather than cut.
			if (partSize > 0 && path.IndexOf("?", StringComparison.Ordinal) > 0) {
				int start = path.IndexOf("?", StringComparison.Ordinal), count = 0;
				for (int p = start; p < path.Length; p++) {
					if (path[p] == '?') count++;
					else break;
				}
				// The index only advances when a placeholder was replaced; without one, the
				// constructor drops the part size and a single file is written.
				var number = partIndex.ToString() ?? "";
				while (count > number.Length) number = "0" + number;
				path = JqY.UO(path, 0, start) + number + JqY.KW(path, start + count);
				partIndex++;
			}
			exists = new Jox(path).j();
			if (!overwrite & exists) throw new Jqo(8, "File " + "\"" + path + "\"" + " exists and Overwrite is set to false.");
			try
			{
				P = new JoY(new Jad(path));
			}
			catch (IOException) {
				throw new Jqo(3, "Cannot create file " + "\"" + path + "\"" + ".");
			}
		}

		public override void Wr(string text){Wr(JqY.F().GetBytes(text));}
		public override void Wr(long value){Wr((int) value);}
		public override void Wr(char value){Wr((int)value);}

		public override void Wr(byte[] buffer){
			O(buffer, 0, buffer.Length);
		}

		public override void O(byte[] buffer, int offset, int count) {
			if (buffer == null) {
				throw new NullReferenceException();
			}
			// The offset + count < 0 test catches int overflow of the sum.
			if (offset < 0 || offset > buffer.Length || count < 0 || offset + count > buffer.Length || offset + count < 0) {
				throw new Exception();
			}
			while (count > 0) {
				int chunk = count;
				if (partSize > 0) {
					// Example: with partSize 100, written 90 and count 25, this writes 10 bytes,
					// opens the next part, then writes 15 there. A write that ends exactly on a
					// boundary has already created the next part, which is still empty.
					chunk = (int) Math.Min(count, partSize - written);
				}
				P.O(buffer, offset, chunk);
				offset += chunk;
				count -= chunk;
				written += chunk;
				if (partSize > 0 && written >= partSize) {
					OpenPart(fileName);
				}
			}
		}

		public override async Task N(byte[] buffer, int offset, int count,
											CancellationToken token) {
			if (buffer == null) {
				throw new NullReferenceException();
			}
			if (offset < 0 || offset > buffer.Length || count < 0 || offset + count > buffer.Length || offset + count < 0) {
				throw new Exception();
			}
			while (count > 0) {
				int chunk = count;
				if (partSize > 0) {
					chunk = (int) Math.Min(count, partSize - written);
				}
				await P.N(buffer, offset, chunk, token);
				offset = offset + chunk;
				count -= chunk;
				written = written + chunk;
				if (partSize > 0 && written >= partSize) // Open the next part once the current one is full.
				{
					OpenPart(fileName);
				}
			}
		}

		public override void QT() {
			P.QT();
		}

		public override async Task Wx(CancellationToken token) {
			await P.Wx(token);
		}
		public override void QN() {
			P.QN();
		}
		public override void Wr(int value) {
			// Unlike O and N, this rotates before writing, so a full part is only replaced once
			// another byte arrives.
			if (partSize > 0 && written >= partSize) {
				OpenPart(fileName);
			}
			try {
				P.Wr(value);
			}
			catch (IOException) {
				throw new Jqo(3, "Cannot create file " + "\"" + fileName + "\"" + "."); }
			written++;
		}

		/// <summary>
		/// Counts the numbered parts opened so far, and stays 0 when output is not split.
		/// </summary>
		public int w() {
			return partIndex;
		}

		#endregion
	}}
