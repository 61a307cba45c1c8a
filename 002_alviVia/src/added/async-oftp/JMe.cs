using System;

namespace alviVia {
	/// <summary>
	/// An OFTP end-to-end response of the async engine (twin of the sync EndToEndResponse): the
	/// positive (EERP, 'E') or negative (NERP, 'N') answer for a virtual file, with its name, date,
	/// destination, originator, creator, reason and, for OFTP 2, the file hash and the signature
	/// over them (made with the S/MIME engine AsyncSmimeEngine when a certificate is given).
	/// </summary>
	internal sealed class JMe {
		private string fileName;
		private string fileDate;
		private string fileTime;
		private string userData;
		private string destination;
		private string originator;
		private byte[] fileHash;
		private byte[] signature;
		private string creator;
		private string reasonText;
		private int reasonCode;
		private bool signCreator;

		public JMe() {
			Reset();
		}

		private void Reset() {
			fileName = "";
			fileDate = "";
			fileTime = "";
			userData = "";
			destination = "";
			originator = "";
			fileHash = new byte[0];
			signature = new byte[0];
			creator = "";
			reasonText = "";
			reasonCode = 0;
			signCreator = true;
		}

		public string R() { return fileName; }
		public void Y(string value) { fileName = value; }
		public string X() { return destination; }
		public void w(string value) { destination = value; }
		public string B() { return originator; }
		public void t(string value) { originator = value; }
		public string H() { return creator; }
		public void i(string value) { creator = value; }
		public int j() { return reasonCode; }
		public void n(int value) { reasonCode = value; }
		public string D() { return reasonText; }
		public void k(string value) { reasonText = value; }
		public byte[] a() { return fileHash; }
		public byte[] u() { return signature; }
		public bool S() { return signCreator; }
		public void dj(bool value) { signCreator = value; }

		/// <summary>Sets the reason code unless one is set already.</summary>
		public void dX(int value) {
			if (reasonCode == 0) reasonCode = value;
		}

		/// <summary>Sets the reason text unless one is set already.</summary>
		public void dU(string value) {
			if (JqY.bL(reasonText)) reasonText = value;
		}

		/// <summary>The file date and time in the given format.</summary>
		public string j(string format) {
			try {
				string timestamp = fileDate + fileTime;
				if (timestamp.Length == 12) timestamp = "20" + timestamp + "0000";
				return new NC(NC.h(timestamp, false)).M(format);
			} catch (Exception) {
				throw new Jqo(680, "Invalid date timestamp.");
			}
		}

		/// <summary>Sets the file date and time from a date text (any form NC reads).</summary>
		public void w(string timestamp, int version) {
			string normalized = JqY.bL(timestamp) ? "" : new NC(NC.h(timestamp, false)).M(version < 2 ? "yyMMddHHmmss" : "yyyyMMddHHmmssffff");
			int split = Math.Min(version < 2 ? 6 : 8, normalized.Length);
			fileDate = normalized.Substring(0, split);
			fileTime = normalized.Substring(split);
		}

		/// <summary>The file hash as base64 ("" when there is none).</summary>
		public string w() {
			return fileHash.Length == 0 ? "" : Convert.ToBase64String(fileHash);
		}

		/// <summary>The signature as base64 ("" when there is none).</summary>
		public string P() {
			return signature.Length == 0 ? "" : Convert.ToBase64String(signature);
		}

		/// <summary>Sets the file hash from base64 text.</summary>
		public void u(string value) {
			fileHash = JqY.bL(value) ? new byte[0] : Convert.FromBase64String(value);
		}

		/// <summary>Sets the signature from base64 text.</summary>
		public void H(string value) {
			signature = JqY.bL(value) ? new byte[0] : Convert.FromBase64String(value);
		}

		/// <summary>The answer to a received start file: its file, date and hash, destination and originator swapped.</summary>
		public void dY(JBz start) {
			fileName = start.L();
			fileDate = start.JP();
			fileTime = start.Jz();
			destination = start.E();
			originator = start.C();
			fileHash = start.a();
		}

		/// <summary>The fields the signature is made over.</summary>
		private byte[] SignedData(int version) {
			JBr data = new JBr(false);
			data.Y(fileName, 26, "Virtual File Name");
			data.Y(fileDate, version < 2 ? 6 : 8, "Virtual File Date");
			data.Y(fileTime, version < 2 ? 6 : 10, "Virtual File Time");
			data.Y(destination, 25, "Destination");
			data.Y(originator, 25, "Originator");
			if (reasonCode != 0 && signCreator) data.Y(creator, 25, "Creator");
			data.w(fileHash);
			return data.X();
		}

		private static int Length(byte[] data, int offset) {
			return JBr.be(data[offset], data[offset + 1]);
		}

		private static void Require(byte[] data, int offset, int count) {
			if (offset < 0 || count < 0 || offset > data.Length - count) throw new Jqo(0, "Packet too short.");
		}

		/// <summary>Reads an EERP from data at offset (its command byte).</summary>
		public void X(byte[] data, int offset, int version) {
			Reset();
			fileName = JqY.UC(data, offset + 1, 26).Trim();
			fileDate = JqY.UC(data, offset + (version < 2 ? 36 : 30), version < 2 ? 6 : 8);
			fileTime = JqY.UC(data, offset + (version < 2 ? 42 : 38), version < 2 ? 6 : 10);
			userData = JqY.UC(data, offset + 48, 8).Trim();
			destination = JqY.UC(data, offset + 56, 25).Trim();
			originator = JqY.UC(data, offset + 81, 25).Trim();
			if (version == 3) ReadSecurity(data, offset + 106);
		}

		/// <summary>Reads a NERP from data at offset (its command byte).</summary>
		public void w(byte[] data, int offset, int version) {
			Reset();
			fileName = JqY.UC(data, offset + 1, 26).Trim();
			fileDate = JqY.UC(data, offset + 33, 8);
			fileTime = JqY.UC(data, offset + 41, 10);
			destination = JqY.UC(data, offset + 51, 25).Trim();
			originator = JqY.UC(data, offset + 76, 25).Trim();
			creator = JqY.UC(data, offset + 101, 25).Trim();
			reasonCode = int.Parse(JqY.UC(data, offset + 126, 2));
			int length = int.Parse(JqY.UC(data, offset + 128, 3));
			Require(data, offset + 131, length);
			reasonText = JqY.UC(data, offset + 131, length);
			if (version == 3) ReadSecurity(data, offset + 131 + length);
		}

		private void ReadSecurity(byte[] data, int at) {
			Require(data, at, 2);
			if (data[at + 1] == 0) return;
			int hashLength = Length(data, at);
			Require(data, at + 2, hashLength + 2);
			fileHash = JqY.S(data, at + 2, hashLength);
			at += 2 + hashLength;
			int signatureLength = Length(data, at);
			Require(data, at + 2, signatureLength);
			signature = JqY.S(data, at + 2, signatureLength);
		}

		/// <summary>Writes an EERP to packet; owner is the engine the signer reports to.</summary>
		public void n(JBr packet, int version, No certificate, object owner, bool keepSignature) {
			packet.L("E");
			packet.Y(fileName, 26, "Virtual File Name");
			WriteDate(packet, version, version < 2 ? 9 : 3);
			packet.Y("", 8, "User Data");
			packet.Y(destination, 25, "Destination");
			packet.Y(originator, 25, "Originator");
			WriteSecurity(packet, version, certificate, owner, keepSignature);
		}

		/// <summary>Writes a NERP to packet; owner is the engine the signer reports to.</summary>
		public void S(JBr packet, int version, No certificate, object owner, bool keepSignature) {
			if (creator.Length == 0) creator = originator;
			byte[] text = JqY.Up(reasonText ?? "");
			packet.L("N");
			packet.Y(fileName, 26, "Virtual File Name");
			WriteDate(packet, version, version < 2 ? 9 : 6);
			packet.Y(destination, 25, "Destination");
			packet.Y(originator, 25, "Originator");
			packet.Y(creator, 25, "Creator");
			packet.D(reasonCode, 2, "Reason code");
			packet.D(text.Length, 3, "Reason text length");
			packet.w(text);
			WriteSecurity(packet, version, certificate, owner, keepSignature);
		}

		private void WriteDate(JBr packet, int version, int reserved) {
			packet.Y("", reserved, "Reserved");
			packet.Y(fileDate, version < 2 ? 6 : 8, "Virtual File Date");
			packet.Y(fileTime, version < 2 ? 6 : 10, "Virtual File Time");
		}

		private void WriteSecurity(JBr packet, int version, No certificate, object owner, bool keepSignature) {
			if (version != 3) {
				fileHash = new byte[0];
				signature = new byte[0];
				return;
			}
			if (!keepSignature) {
				if (certificate == null) {
					fileHash = new byte[0];
					signature = new byte[0];
				} else {
					AsyncSmimeEngine signer = new AsyncSmimeEngine(null, owner);
					signer.Uw(false);
					signer.U("IncludeHeaders=false").GetAwaiter().GetResult();
					signer.U("IncludeInternalHeaders=false").GetAwaiter().GetResult();
					signer.M(certificate);
					signer.UF(SignedData(version));
					signer.UI(false);
					signer.D().GetAwaiter().GetResult();
					signature = signer.wz();
				}
			}
			packet.n(fileHash.Length >> 8 & 255);
			packet.n(fileHash.Length & 255);
			packet.w(fileHash);
			packet.n(signature.Length >> 8 & 255);
			packet.n(signature.Length & 255);
			packet.w(signature);
		}
	}
}
