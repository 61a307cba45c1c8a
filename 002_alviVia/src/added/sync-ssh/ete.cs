using System;
using System.IO;
using System.Text;

namespace alviVia {
	/// <summary>
	/// One SSH packet payload of the sync SSH engine (twin of the async Kf), written and read in the
	/// wire's encodings (RFC 4251): a byte (QC / R), a boolean (V), a uint32 (Qz / dd), a uint64
	/// (DQ / df), a string of bytes or text (dW, dm, Da / DD) and an mpint. Reading starts at the
	/// start of the data and moves on.
	/// </summary>
	internal sealed class ete {
		private readonly MemoryStream data;
		private int position;

		/// <summary>An empty payload to write.</summary>
		public ete() {
			data = new MemoryStream();
		}

		/// <summary>A payload of the given type (its first byte).</summary>
		public ete(int messageType) : this() {
			QC(messageType);
		}

		/// <summary>A received payload to read.</summary>
		public ete(byte[] bytes) {
			data = new MemoryStream();
			data.Write(bytes, 0, bytes.Length);
		}

		/// <summary>The payload's bytes.</summary>
		internal byte[] ToArray() {
			return data.ToArray();
		}

		/// <summary>The message type (the first byte).</summary>
		internal int Type() {
			return data.Length > 0 ? data.GetBuffer()[0] : -1;
		}

		public void QC(int value) {
			data.WriteByte((byte)value);
		}

		internal void WriteBool(bool value) {
			data.WriteByte((byte)(value ? 1 : 0));
		}

		public void Qz(int value) {
			data.WriteByte((byte)(value >> 24));
			data.WriteByte((byte)(value >> 16));
			data.WriteByte((byte)(value >> 8));
			data.WriteByte((byte)value);
		}

		public void DQ(long value) {
			Qz((int)(value >> 32));
			Qz((int)value);
		}

		/// <summary>Writes bytes as they are (no length).</summary>
		internal void WriteRaw(byte[] bytes) {
			data.Write(bytes, 0, bytes.Length);
		}

		/// <summary>Writes a string of bytes.</summary>
		internal void WriteBytes(byte[] bytes) {
			Qz(bytes.Length);
			WriteRaw(bytes);
		}

		/// <summary>Writes a text string (UTF-8).</summary>
		public void DD(string text) {
			WriteBytes(Encoding.UTF8.GetBytes(text ?? ""));
		}

		/// <summary>Writes an unsigned big-endian number as an mpint.</summary>
		internal void WriteMpint(byte[] magnitude) {
			int start = 0;
			while (start < magnitude.Length && magnitude[start] == 0) start++;
			int length = magnitude.Length - start;
			bool pad = length > 0 && magnitude[start] >= 0x80;
			Qz(length + (pad ? 1 : 0));
			if (pad) data.WriteByte(0);
			data.Write(magnitude, start, length);
		}

		private void Need(int count) {
			if (count < 0 || position + count > data.Length) throw new ewr(1015, "Malformed SSH packet: it ends before its fields do.");
		}

		public int R() {
			Need(1);
			return data.GetBuffer()[position++];
		}

		public bool V() {
			return R() != 0;
		}

		public int dd() {
			Need(4);
			byte[] b = data.GetBuffer();
			int value = (b[position] << 24) | (b[position + 1] << 16) | (b[position + 2] << 8) | b[position + 3];
			position += 4;
			return value;
		}

		public long df() {
			long high = dd() & 0xFFFFFFFFL;
			return (high << 32) | (dd() & 0xFFFFFFFFL);
		}

		/// <summary>Reads count bytes as they are.</summary>
		internal byte[] ReadRaw(int count) {
			Need(count);
			byte[] value = new byte[count];
			Buffer.BlockCopy(data.GetBuffer(), position, value, 0, count);
			position += count;
			return value;
		}

		/// <summary>Reads a string of bytes.</summary>
		public byte[] dW() {
			return ReadRaw(dd());
		}

		/// <summary>Reads a text string (UTF-8).</summary>
		public string dm() {
			return Encoding.UTF8.GetString(dW());
		}

		/// <summary>Reads a text string in the named charset.</summary>
		public string Da(string charset) {
			return Encoding.GetEncoding(charset).GetString(dW());
		}
	}
}
