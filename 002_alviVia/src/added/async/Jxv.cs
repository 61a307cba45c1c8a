namespace alviVia {
	/// <summary>
	/// Triple-DES block cipher (Jiw algorithm 8, "3des"): the default cipher of the XML encryption
	/// code, beside Jxf (AES, 0) and JxY (DES, 3) declared in IByteArrayProcessor.cs.
	/// </summary>
	internal sealed class Jxv : Jiw {
		public Jxv(object owner, object config) : base(owner, config, 8) {}
	}
}
