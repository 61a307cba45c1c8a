using System;
using System.Security.Cryptography;
using System.Text;

namespace alviVia {
	/// <summary>
	/// Byte buffer of the SSH and TLS packet code, in network byte order: the U* members append
	/// (bytes, booleans, 16/24/32/64-bit numbers, strings as a 32-bit length and the bytes),
	/// the Y* members and F, n, UT, UQ read from a cursor that starts at 0. A buffer
	/// made from bytes reads them; a new one is empty.
	/// </summary>
	internal sealed class Kf {
		private byte[] data;
		private int length;
		private int position;

		public Kf() {
			data = new byte[64];
		}

		public Kf(byte[] bytes) : this(bytes, 0, bytes.Length) {
		}

		public Kf(byte[] bytes, int offset, int count) {
			data = new byte[Math.Max(count, 16)];
			Buffer.BlockCopy(bytes, offset, data, 0, count);
			length = count;
		}

		/// <summary>Number of bytes held.</summary>
		public int Length {
			get { return length; }
		}

		/// <summary>Number of bytes held.</summary>
		public int B() {
			return length;
		}

		/// <summary>The read position.</summary>
		public int Y() {
			return position;
		}

		/// <summary>Moves the read position.</summary>
		public void L(int value) {
			position = value;
		}

		/// <summary>Back to the start.</summary>
		public void D() {
			position = 0;
		}

		/// <summary>Bytes left to read.</summary>
		public int o() {
			return length - position;
		}

		/// <summary>The bytes held (a copy).</summary>
		public byte[] k() {
			byte[] result = new byte[length];
			Buffer.BlockCopy(data, 0, result, 0, length);
			return result;
		}

		/// <summary>The bytes held.</summary>
		public byte[] L() {
			return data.Length == length ? data : k();
		}

		/// <summary>The bytes from index to the end.</summary>
		public byte[] F(int index) {
			return h(index, length - index);
		}

		/// <summary>count bytes from index.</summary>
		public byte[] h(int index, int count) {
			byte[] result = new byte[count];
			Buffer.BlockCopy(data, index, result, 0, count);
			return result;
		}

		/// <summary>The byte at index.</summary>
		public byte C(int index) {
			return data[index];
		}

		/// <summary>The 32-bit number at index.</summary>
		public int w(int index) {
			return data[index] << 24 | data[index + 1] << 16 | data[index + 2] << 8 | data[index + 3];
		}

		/// <summary>Copies count bytes from index into target at targetIndex.</summary>
		public void x(int index, int count, byte[] target, int targetIndex) {
			Buffer.BlockCopy(data, index, target, targetIndex, count);
		}

		/// <summary>The bytes held as text, one character per byte.</summary>
		public string t() {
			return Encoding.GetEncoding("iso-8859-1").GetString(data, 0, length);
		}

		// ----- writing -----

		private void Room(int count) {
			if (length + count > data.Length) {
				byte[] larger = new byte[Math.Max(data.Length * 2, length + count)];
				Buffer.BlockCopy(data, 0, larger, 0, length);
				data = larger;
			}
		}

		private void Put(long value, int size) {
			Room(size);
			for (int i = size - 1; i >= 0; i--) {
				data[length++] = (byte)(value >> (8 * i));
			}
		}

		/// <summary>Appends a byte.</summary>
		public void UC(int value) {
			Put(value, 1);
		}

		/// <summary>Appends a byte.</summary>
		public void US(byte value) {
			Put(value, 1);
		}

		/// <summary>Appends a byte given as a number (its low 8 bits).</summary>
		public void US(int value) {
			Put(value, 1);
		}

		/// <summary>Empties the buffer.</summary>
		public void KQ() {
			length = 0;
			position = 0;
		}

		/// <summary>Appends a boolean (one byte, 1 or 0).</summary>
		public void UO(bool value) {
			Put(value ? 1 : 0, 1);
		}

		/// <summary>Appends a 16-bit number.</summary>
		public void UY(int value) {
			Put(value, 2);
		}

		/// <summary>Appends a 32-bit number.</summary>
		public void UA(int value) {
			Put(value, 4);
		}

		/// <summary>Appends a 32-bit number.</summary>
		public void Ue(long value) {
			Put(value, 4);
		}

		/// <summary>Appends a 64-bit number.</summary>
		public void UK(long value) {
			Put(value, 8);
		}

		/// <summary>Appends bytes as they are.</summary>
		public void UU(byte[] bytes) {
			C(bytes, 0, bytes.Length);
		}

		/// <summary>Appends count bytes of bytes from offset as they are.</summary>
		public void C(byte[] bytes, int offset, int count) {
			Room(count);
			Buffer.BlockCopy(bytes, offset, data, length, count);
			length += count;
		}

		/// <summary>Appends count random bytes.</summary>
		public void Uh(int count) {
			byte[] random = new byte[count];
			using (RandomNumberGenerator rng = RandomNumberGenerator.Create()) {
				rng.GetBytes(random);
			}
			UU(random);
		}

		/// <summary>Appends a string: its 32-bit length, then the bytes.</summary>
		public void Ud(byte[] bytes) {
			Y(bytes, 0, bytes.Length);
		}

		/// <summary>Appends count bytes of bytes from offset as a string.</summary>
		public void Y(byte[] bytes, int offset, int count) {
			UA(count);
			C(bytes, offset, count);
		}

		/// <summary>Appends text as a UTF-8 string.</summary>
		public void Ur(string text) {
			Ud(Encoding.UTF8.GetBytes(text));
		}

		/// <summary>Appends text in the named charset as a string.</summary>
		public void D(string text, string charset) {
			Ud(Encoding.GetEncoding(charset).GetBytes(text));
		}

		// ----- reading -----

		private void Need(int count) {
			if (count < 0 || position + count > length) {
				throw new Jqo(-1, "Unexpected end of packet data.");
			}
		}

		private long Get(int size) {
			Need(size);
			long value = 0;
			for (int i = 0; i < size; i++) {
				value = value << 8 | data[position++];
			}
			return value;
		}

		/// <summary>Reads a byte.</summary>
		public byte F() {
			return (byte)Get(1);
		}

		/// <summary>Reads a boolean.</summary>
		public bool n() {
			return Get(1) != 0;
		}

		/// <summary>Reads a 16-bit number.</summary>
		public short YB() {
			return (short)Get(2);
		}

		/// <summary>Reads a 24-bit number.</summary>
		public int Yp() {
			return (int)Get(3);
		}

		/// <summary>Reads a 32-bit number.</summary>
		public int YD() {
			return (int)Get(4);
		}

		/// <summary>Reads a 64-bit number.</summary>
		public long Yx() {
			return Get(8);
		}

		/// <summary>Reads an unsigned number of size bytes.</summary>
		public long UL(int size) {
			return Get(size);
		}

		/// <summary>Reads count bytes.</summary>
		public byte[] UT(int count) {
			Need(count);
			byte[] result = h(position, count);
			position += count;
			return result;
		}

		/// <summary>Reads count bytes into target at offset.</summary>
		public void r(byte[] target, int offset, int count) {
			Need(count);
			Buffer.BlockCopy(data, position, target, offset, count);
			position += count;
		}

		/// <summary>Reads a string as bytes.</summary>
		public byte[] YW() {
			return UT(YD());
		}

		/// <summary>Reads a UTF-8 string.</summary>
		public string Yo() {
			return Encoding.UTF8.GetString(YW());
		}

		/// <summary>Reads a string in the named charset.</summary>
		public string UQ(string charset) {
			return Encoding.GetEncoding(charset).GetString(YW());
		}
	}
}
