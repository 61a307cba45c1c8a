namespace alviVia {
	/// <summary>
	/// An attachment of the async HTML mailer (ht): a MIME part (ue) that goes into the message as
	/// it is, with Content-Disposition "attachment"; its file (o) gives it its name, type and
	/// transfer encoding unless they are set (w, D).
	/// </summary>
	internal sealed class Kz : ue {
		public Kz() {
			H("attachment");
		}

		/// <summary>Sets the file the attachment is read from.</summary>
		public new void o(string file) {
			i(file);
			string[] detected = Fb(file);
			if (B().Length == 0) w(detected == null ? "application/octet-stream" : detected[0]);
			if (L() == -1) D(Encoding(detected == null ? "base64" : detected[1]));
		}
	}
}
