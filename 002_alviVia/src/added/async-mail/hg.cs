namespace alviVia {
	/// <summary>
	/// An image (or linked file) embedded by the async HTML mailer (ht): its file (E) or data (j),
	/// the content id the HTML refers to it by (u, w) and its content type.
	/// </summary>
	internal sealed class hg : hx {
		private byte[] data;
		private string cid;

		public hg() {
		}

		/// <summary>An image read from file.</summary>
		public hg(string file, string cid, string contentType) {
			gsz = file ?? "";
			this.cid = cid;
			gsy = contentType ?? "";
		}

		/// <summary>An image given as data (a data: URL), known by its content id.</summary>
		public hg(byte[] data, string cid, string contentType) {
			this.data = data;
			gsz = cid ?? "";
			this.cid = cid;
			gsy = contentType ?? "";
		}

		/// <summary>The file.</summary>
		public string E() {
			return gsz;
		}

		/// <summary>The data (null when the image is read from its file).</summary>
		public byte[] j() {
			return data;
		}

		/// <summary>The content id (null while none is given).</summary>
		public string u() {
			return cid;
		}

		/// <summary>Sets the content id.</summary>
		public void w(string value) {
			cid = value;
		}
	}
}
