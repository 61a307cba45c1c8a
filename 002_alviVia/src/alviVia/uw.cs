/*
 * Reads bytes from one file or, when the path holds a run of '?' after its first character, from a
 * chain of numbered parts opened in order starting at 0. Ql and Qe move to the next part whenever
 * the current stream's Qe reports 0. A later part that fails to open ends the chain, after which
 * Ql returns -1. The bulk read methods are built on Ql one byte at a time.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace alviVia {
	internal sealed class uw : JaJ {
		#region Fields
		private JaJ stream;
		private string pattern = "";
		private bool numbered = false;
		private int partIndex = 0;
		#endregion

		#region Constructors
		public uw(string path) {
			pattern = path;
			OpenPart(path);
		}
		#endregion

		#region Methods
		private void OpenPart(string path) {
			if (stream != null) {
				try
				{
					stream.QN();
				}
				catch (IOException) {
					throw new Jqo(304, "Error closing file" + " \"" + path + "\"" + ".");
				}}
			bool exists;
			bool first = partIndex == 0;
			if (path.IndexOf("?", StringComparison.Ordinal) > 0) {
				numbered = true;
				int start = path.IndexOf("?", StringComparison.Ordinal), count = 0;
				for (int p = start; p < path.Length; p++) {
					if (path[p] == '?') count++;
					else break;
				}
				// Naming matches uM: the run of '?' is replaced by partIndex zero-padded to the
				// run's width, so "in.??" gives "in.00", then "in.01".
				var number = partIndex.ToString() ?? "";
				while (count > number.Length) number = "0" + number;
				path = JqY.UO(path, 0, start) + number + JqY.KW(path, start + count);
				partIndex++;
			}
			exists = new Jox(path).j();
			// The index may already be incremented when a placeholder was replaced, so the first
			// part is recognised by the index recorded before substitution.
			if (first && !exists)
			{
				throw new Jqo(4, "File " + "\"" + path + "\"" + " does not exist.");
			}
			try
				{stream = new Jof(new Jaw(path));}
			catch (IOException) {
				// Only a failed later part is treated as end of input. Undoing the increment
				// leaves n() equal to the number of parts opened, for example 2 when in.00 and
				// in.01 open and in.02 fails.
				if (!first) {
					stream = null;
					numbered = false;
					partIndex--;
				}
				else throw new Jqo(4, "Cannot open file " + "\""
				 + path + "\"" + " for reading."); }
		}

		public override int Ql() {
			// Qe may already open the next part; if that part also reports 0, this call moves on
			// once more.
			if (numbered && Qe() == 0) OpenPart(pattern);
			return stream == null ? -1 : stream.Ql();
		}

		public override int Wd(byte[] buffer) {
			return T(buffer, 0, buffer.Length);
		}

		public override async Task<int> WG(byte[] buffer) {
			return await k(buffer, 0, buffer.Length);
		}

		public override int T(byte[] buffer, int offset, int count) {
			if (buffer == null) {
				throw new NullReferenceException();
			}
			if (offset < 0 || offset > buffer.Length || count < 0 || offset + count > buffer.Length || offset + count < 0) {
				throw new Exception();
			}
			// Returns 0 for a count of 0, and -1 only when no byte is available at all. An
			// IOException after the first byte is swallowed, and the bytes read so far are
			// counted.
			if (count == 0) {
				return 0;
			}
			int ch = Ql();
			if (ch == -1) {
				return -1;
			}
			buffer[offset] = (byte) ch;
			int i = 1;
			try {
				for (; i < count; i++) {
					ch = Ql();
					if (ch == -1) {
						break;
					}
					if (buffer != null) {
						buffer[offset + i] = (byte) ch;
					}
				}
			}
			catch (IOException) {
			}
			return i;
		}

		/// <summary>
		/// Follows the same steps as T, but nothing is awaited, so it completes synchronously.
		/// </summary>
		public override async Task<int> l(byte[] buffer, int offset, int count,
											CancellationToken token) {
			if (buffer == null) {
				throw new NullReferenceException();
			}
			if (offset < 0 || offset > buffer.Length || count < 0 || offset + count > buffer.Length || offset + count < 0) {
				throw new Exception();
			}
			if (count == 0) {
				return 0;
			}
			int ch = Ql();
			if (ch == -1) {
				return -1;
			}
			buffer[offset] = (byte) ch;
			int read = 1;
			try {
				for (; read < count; read++) {
					ch = Ql();
					if (ch == -1) {
						break;
					}
					if (buffer != null) {
						buffer[offset + read] = (byte) ch;
					}
				}
			}
			catch (IOException) {
			}
			return read;
		}

		public override long KT(long position) {
			return stream.KT(position);
		}

		public override int Qe() {
			if (numbered && stream.Qe() == 0) {
				OpenPart(pattern);
			}
			return stream == null ? 0 : stream.Qe();
		}

		public override void QN() {
			if (stream != null) {
				stream.QN();
			}
		}

		public override bool Kh() {
			return stream.Kh();
		}

		public int n() {
			return partIndex;
		}

		#endregion
	}}
