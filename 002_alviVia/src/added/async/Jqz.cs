using System;
using System.Text;

namespace alviVia {
	/// <summary>
	/// Growable in-memory byte buffer of the async engine: collects written bytes, then hands them
	/// out whole or in ranges, searches them and drops consumed ranges. Text is written and read
	/// in the buffer's charset (one byte per char until n names another).
	/// </summary>
	internal sealed class Jqz {
		private byte[] data;
		private int count;
		private Encoding encoding = JqY.F();

		public Jqz() : this(256) {
		}

		public Jqz(int capacity) {
			data = new byte[Math.Max(capacity, 16)];
		}

		public Jqz(byte[] bytes) : this(bytes, 0, bytes.Length) {
		}

		/// <summary>A buffer holding the bytes from start up to, not including, end (as k).</summary>
		public Jqz(byte[] bytes, int start, int end) : this(end - start) {
			k(bytes, start, end);
		}

		public Jqz(string text) : this() {
			C(text);
		}

		/// <summary>Sets the charset used for text.</summary>
		public void n(string charset) {
			encoding = Encoding.GetEncoding(charset);
		}

		// ----- write -----

		/// <summary>
		/// Writes the bytes from start up to, not including, end: callers pass (data, offset,
		/// offset + count), or (data, 0, count).
		/// </summary>
		public void k(byte[] bytes, int start, int end) {
			int offset = start, length = end - start;
			if (length <= 0) return;
			if (count + length > data.Length) {
				byte[] grown = new byte[Math.Max(count + length, data.Length * 2)];
				Buffer.BlockCopy(data, 0, grown, 0, count);
				data = grown;
			}
			Buffer.BlockCopy(bytes, offset, data, count, length);
			count += length;
		}

		/// <summary>Writes all of bytes and returns this buffer, so writes chain.</summary>
		public Jqz R(byte[] bytes) {
			k(bytes, 0, bytes.Length);
			return this;
		}

		/// <summary>Writes all of bytes and returns this buffer.</summary>
		public Jqz S(byte[] bytes) {
			R(bytes);
			return this;
		}

		/// <summary>Writes one byte.</summary>
		public void B(int value) {
			k(new byte[] { (byte)value }, 0, 1);
		}

		/// <summary>Writes one byte.</summary>
		public void o(byte value) {
			B(value);
		}

		/// <summary>Writes value as length big-endian bytes.</summary>
		public void B(int value, int length) {
			R(JqY.KT(value, length));
		}

		/// <summary>Writes text in the buffer's charset.</summary>
		public void C(string text) {
			R(encoding.GetBytes(text));
		}

		/// <summary>Empties the buffer.</summary>
		public void R() {
			count = 0;
		}

		/// <summary>Drops the bytes from start up to, not including, end.</summary>
		public void M(int start, int end) {
			Buffer.BlockCopy(data, end, data, start, count - end);
			count -= end - start;
		}

		// ----- read -----

		/// <summary>Number of bytes held.</summary>
		public int D() {
			return count;
		}

		/// <summary>The byte at index.</summary>
		public byte nn(int index) {
			return data[index];
		}

		/// <summary>The bytes as text, one char per byte.</summary>
		public string L() {
			return JqY.UQ(H());
		}

		/// <summary>A copy of the bytes held.</summary>
		public byte[] H() {
			return C(0, count);
		}

		/// <summary>The storage itself: the first D() bytes are the content.</summary>
		public byte[] w() {
			return data;
		}

		/// <summary>A copy of the bytes from start up to, not including, end.</summary>
		public byte[] C(int start, int end) {
			byte[] copy = new byte[end - start];
			Buffer.BlockCopy(data, start, copy, 0, copy.Length);
			return copy;
		}

		/// <summary>A copy of the bytes from start to the end.</summary>
		public byte[] nP(int start) {
			return C(start, count);
		}

		/// <summary>The bytes held as text in the buffer's charset.</summary>
		public string F() {
			return encoding.GetString(data, 0, count);
		}

		/// <summary>The bytes from start up to, not including, end as text in the buffer's charset.</summary>
		public string Y(int start, int end) {
			return encoding.GetString(data, start, end - start);
		}

		/// <summary>Position of the first occurrence of pattern, or -1.</summary>
		public int z(byte[] pattern) {
			return IndexOf(data, count, pattern);
		}

		/// <summary>The bytes held start with prefix.</summary>
		public bool V(byte[] prefix) {
			return StartsWith(data, count, prefix);
		}

		// ----- static byte array helpers -----

		private static int IndexOf(byte[] bytes, int length, byte[] pattern) {
			for (int i = 0; i + pattern.Length <= length; i++) {
				int j = 0;
				while (j < pattern.Length && bytes[i + j] == pattern[j]) j++;
				if (j == pattern.Length) return i;
			}
			return -1;
		}

		private static bool StartsWith(byte[] bytes, int length, byte[] prefix) {
			if (prefix.Length > length) return false;
			for (int i = 0; i < prefix.Length; i++) {
				if (bytes[i] != prefix[i]) return false;
			}
			return true;
		}

		/// <summary>Position of the first occurrence of pattern in bytes, or -1.</summary>
		public static int L(byte[] bytes, byte[] pattern) {
			return IndexOf(bytes, bytes.Length, pattern);
		}

		/// <summary>Position of the first occurrence of pattern in bytes, or -1.</summary>
		public static int S(byte[] bytes, byte[] pattern) {
			return IndexOf(bytes, bytes.Length, pattern);
		}

		/// <summary>bytes starts with prefix.</summary>
		public static bool g(byte[] bytes, byte[] prefix) {
			return StartsWith(bytes, bytes.Length, prefix);
		}

		/// <summary>bytes ends with suffix.</summary>
		public static bool t(byte[] bytes, byte[] suffix) {
			if (suffix.Length > bytes.Length) return false;
			int offset = bytes.Length - suffix.Length;
			for (int i = 0; i < suffix.Length; i++) {
				if (bytes[offset + i] != suffix[i]) return false;
			}
			return true;
		}

		/// <summary>Same length and bytes.</summary>
		public static bool u(byte[] a, byte[] b) {
			return JqY.Qr(a, b);
		}
	}
}
