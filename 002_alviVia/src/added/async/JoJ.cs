namespace alviVia {
	/// <summary>
	/// Byte buffer of the async engine's crypto code (keys, digests, cipher blocks). It keeps its
	/// bytes in a JoP, which does the work.
	/// </summary>
	internal sealed class JoJ {
		private readonly JoP data = new JoP();

		/// <summary>A copy of the bytes, exactly F() long.</summary>
		public byte[] i() {
			return data.t();
		}

		/// <summary>Number of bytes.</summary>
		public int F() {
			return data.L();
		}

		/// <summary>Empties the buffer.</summary>
		public void V() {
			data.H();
		}

		/// <summary>Sets the content to all of bytes.</summary>
		public void M(byte[] bytes) {
			data.V(bytes, bytes == null ? 0 : bytes.Length);
		}

		/// <summary>Decodes the base64 text held into its bytes (JMa: an XML-encryption CipherValue).</summary>
		public void M() {
			data.k();
		}

		/// <summary>Sets the content to the first count bytes of bytes.</summary>
		public void Ql(byte[] bytes, int count) {
			data.V(bytes, count);
		}

		/// <summary>Appends all of bytes.</summary>
		public void g(byte[] bytes) {
			data.w(bytes);
		}

		/// <summary>Appends the first count bytes of bytes.</summary>
		public void Qy(byte[] bytes, int count) {
			data.B(bytes, count);
		}

		/// <summary>Appends text, one byte per char.</summary>
		public void j(string text) {
			data.j(text);
		}

		/// <summary>Appends text, one byte per char.</summary>
		public void w(string text) {
			data.j(text);
		}

		/// <summary>Drops the first count bytes.</summary>
		public void wd(int count) {
			data.wp(count);
		}

		/// <summary>Holds exactly the first count bytes of bytes.</summary>
		public bool QN(byte[] bytes, int count) {
			return data.L() == count && data.H(bytes, count);
		}
	}
}
