using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;

namespace alviVia {
	/// <summary>
	/// An OFTP start file command (SFID, 'H') of the async engine (twin of the sync VirtualFileStart):
	/// the virtual file's name, date and time, user data, destination and originator, format, record
	/// and file sizes, restart position, OFTP 2 security, cipher suite, compression, enveloping,
	/// signed EERP request and description; written (M) and read (n) for a protocol version, with
	/// the hash of the file's content (JH, cM, JO) and the received file name macros (cF).
	/// </summary>
	internal sealed class JBz {
		private string fileName;
		private string fileDate;
		private string fileTime;
		private string formattedDate;
		private string dateFormat;
		private string userData;
		private string originator;
		private string destination;
		private string fileFormat;
		private string description;
		private byte[] fileHash;
		private string signedEerpRequest;
		private int maxRecordSize;
		private int fileSize;
		private int originalFileSize;
		private int restartPosition;
		private int securityLevel;
		private int cipherSuite;
		private int compression;
		private int envelopingFormat;
		private HashAlgorithm hasher;

		public JBz() {
			g();
		}

		/// <summary>Clears the command.</summary>
		public void g() {
			fileName = "";
			fileDate = "";
			fileTime = "";
			formattedDate = "";
			dateFormat = "MM/dd/yyyy HH:mm:ss";
			userData = "";
			originator = "";
			destination = "";
			fileFormat = "U";
			fileHash = new byte[0];
			hasher = null;
			signedEerpRequest = "";
			cipherSuite = 0;
		}

		public string L() { return fileName; }
		public void n(string value) { fileName = value; }
		public string E() { return originator; }
		public void i(string value) { originator = value; }
		public string C() { return destination; }
		public void E(string value) { destination = value; }
		public string t() { return description; }
		public void S(string value) { description = value; }
		public string X() { return signedEerpRequest; }
		public void j(string value) { signedEerpRequest = value; }
		public byte[] a() { return fileHash; }
		public string JP() { return fileDate; }
		public string Jz() { return fileTime; }

		/// <summary>The file hash as base64 ("" when there is none).</summary>
		public string D() {
			return fileHash.Length == 0 ? "" : Convert.ToBase64String(fileHash);
		}

		/// <summary>The file format: 0 unstructured (U), 1 text (T), 2 fixed (F), 3 variable (V).</summary>
		public int z() {
			if (fileFormat.Equals("T")) return 1;
			if (fileFormat.Equals("V")) return 3;
			if (fileFormat.Equals("F")) return 2;
			return 0;
		}

		public void a(int value) {
			switch (value) {
				case 0: fileFormat = "U"; break;
				case 1: fileFormat = "T"; break;
				case 2: fileFormat = "F"; break;
				case 3: fileFormat = "V"; break;
			}
		}

		public int Jv() { return maxRecordSize; }
		public void F(int value) { maxRecordSize = value; }
		public void M(int value) { fileSize = value; }
		public void z(int value) { originalFileSize = value; }
		public int JJ() { return restartPosition; }
		public void cn(int value) { restartPosition = value; }
		public int Jy() { return securityLevel; }
		public void ci(int value) { securityLevel = value; }
		public int Jf() { return cipherSuite; }
		public void cE(int value) { cipherSuite = value; }
		public int JL() { return compression; }
		public void cS(int value) { compression = value; }
		public void cj(int value) { envelopingFormat = value; }

		/// <summary>The hash algorithm of the cipher suite ("" for none).</summary>
		private string HashName() {
			if (cipherSuite == 1 || cipherSuite == 2) return "sha1";
			if (cipherSuite == 3 || cipherSuite == 4) return "sha256";
			if (cipherSuite == 5 || cipherSuite == 6) return "sha512";
			return "";
		}

		/// <summary>The file date and time in the given format.</summary>
		public string ca(string format) {
			if (!format.Equals(dateFormat)) {
				formattedDate = "";
				dateFormat = format;
			}
			if (formattedDate.Length == 0) formattedDate = Format(fileDate, fileTime, format);
			return formattedDate;
		}

		/// <summary>The file name with only the characters a local file name may hold.</summary>
		private string SafeName() {
			StringBuilder result = new StringBuilder();
			foreach (char c in fileName) {
				if (char.IsLetterOrDigit(c) || "._-%$#@,; !^&()+=`~[]{}'".IndexOf(c) >= 0) result.Append(c);
			}
			return result.ToString();
		}

		private static readonly object timeLock = new object();
		private static string lastTime = "";

		/// <summary>A received file name made from a format with %VirtualFileName%, %VirtualFileDate%, %Originator%, %Destination%, %UserData%, %CurrentTime%, %GUID% and %VirtualFileDate:format%.</summary>
		public string cF(string template) {
			string result = Replace(template, "%VirtualFileName%", SafeName());
			result = Replace(result, "%VirtualFileDate%", fileDate + fileTime);
			result = Replace(result, "%Originator%", originator);
			result = Replace(result, "%Destination%", destination);
			result = Replace(result, "%UserData%", userData);
			if (Contains(result, "%CurrentTime%")) {
				string now;
				lock (timeLock) {
					now = NC.w("yyyyMMddHHmmssffff");
					while (now.Equals(lastTime)) now = NC.w("yyyyMMddHHmmssffff");
					lastTime = now;
				}
				result = Replace(result, "%CurrentTime%", now);
			}
			if (Contains(result, "%GUID%")) {
				result = Replace(result, "%GUID%", JqY.w().Replace("-", "").ToUpper(CultureInfo.InvariantCulture));
			}
			string prefix = "%VirtualFileDate:";
			if (Contains(result, prefix)) {
				int start = result.IndexOf(prefix, StringComparison.OrdinalIgnoreCase);
				int formatStart = start + prefix.Length;
				int end = result.IndexOf("%", formatStart, StringComparison.Ordinal);
				if (end > formatStart && start >= 0) {
					string formatted = Format(fileDate, fileTime, result.Substring(formatStart, end - formatStart));
					result = result.Substring(0, start) + formatted + result.Substring(end + 1);
				}
			}
			return result;
		}

		private static bool Contains(string text, string part) {
			return text != null && part != null && text.IndexOf(part, StringComparison.OrdinalIgnoreCase) >= 0;
		}

		private static string Replace(string text, string search, string replacement) {
			if (JqY.bL(text) || JqY.bL(search) || replacement == null) return text;
			StringBuilder builder = new StringBuilder();
			int next = 0;
			int found = text.IndexOf(search, StringComparison.OrdinalIgnoreCase);
			if (found < 0) return text;
			while (found >= 0) {
				builder.Append(text, next, found - next);
				builder.Append(replacement);
				next = found + search.Length;
				found = text.IndexOf(search, next, StringComparison.OrdinalIgnoreCase);
			}
			builder.Append(text.Substring(next));
			return builder.ToString();
		}

		/// <summary>Sets the file date and time from a time (OFTP 2: CCYYMMDD and HHMMSScccc, before: YYMMDD and HHMMSS).</summary>
		public void C(NC timestamp, int version) {
			Y(timestamp.M(version < 2 ? "yyMMddHHmmss" : "yyyyMMddHHmmssffff"), version);
		}

		/// <summary>Sets the file date and time from yyyyMMddHHmmss... text.</summary>
		public void Y(string timestamp, int version) {
			int split = version < 2 ? 6 : 8;
			fileDate = timestamp.Substring(0, split);
			fileTime = timestamp.Substring(split);
		}

		/// <summary>Starts the hash of the file content (by the cipher suite's algorithm).</summary>
		public void JH() {
			try {
				hasher = dL.F(HashName());
				hasher.Initialize();
			} catch (Exception e) {
				throw new Jqo(10220, "Unknown crypto error: " + Jqo.B(e));
			}
		}

		public void cM(byte[] data) {
			hasher.TransformBlock(data, 0, data.Length, null, 0);
		}

		public void JO() {
			hasher.TransformFinalBlock(new byte[0], 0, 0);
			fileHash = hasher.Hash ?? new byte[0];
		}

		/// <summary>Whether the virtual file is a certificate exchange file.</summary>
		public bool JM() {
			return JMg.E(fileName) != -1;
		}

		/// <summary>The certificate exchange type of the virtual file (-1: none).</summary>
		public int Jb() {
			return JMg.E(fileName);
		}

		private static string Format(string date, string time, string format) {
			try {
				string timestamp = date + time;
				if (timestamp.Length == 12) timestamp = "20" + timestamp + "0000";
				return new NC(NC.h(timestamp, false)).M(format);
			} catch (Exception) {
				throw new Jqo(680, "Invalid date timestamp.");
			}
		}

		/// <summary>Reads the command from data at offset (its command byte).</summary>
		public void n(byte[] data, int offset, int version) {
			g();
			fileName = JqY.UC(data, offset + 1, 26).Trim();
			if (version < 2) {
				fileDate = JqY.UC(data, offset + 36, 6);
				fileTime = JqY.UC(data, offset + 42, 6);
			} else {
				fileDate = JqY.UC(data, offset + 30, 8);
				fileTime = JqY.UC(data, offset + 38, 10);
			}
			userData = JqY.UC(data, offset + 48, 8).Trim();
			destination = JqY.UC(data, offset + 56, 25).Trim();
			originator = JqY.UC(data, offset + 81, 25).Trim();
			fileFormat = JqY.UC(data, offset + 106, 1);
			maxRecordSize = int.Parse(JqY.UC(data, offset + 107, 5));
			if (version == 3) {
				fileSize = int.Parse(JqY.UC(data, offset + 112, 13));
				originalFileSize = int.Parse(JqY.UC(data, offset + 125, 13));
				restartPosition = int.Parse(JqY.UC(data, offset + 138, 17));
				securityLevel = int.Parse(JqY.UC(data, offset + 155, 2));
				cipherSuite = int.Parse(JqY.UC(data, offset + 157, 2));
				compression = int.Parse(JqY.UC(data, offset + 159, 1));
				envelopingFormat = int.Parse(JqY.UC(data, offset + 160, 1));
				signedEerpRequest = JqY.UC(data, offset + 161, 1);
				int length = int.Parse(JqY.UC(data, offset + 162, 3));
				if (offset + 165 > data.Length - length) throw new Jqo(0, "Packet too short.");
				description = length > 0 ? Encoding.UTF8.GetString(data, offset + 165, length) : "";
			} else {
				fileSize = int.Parse(JqY.UC(data, offset + 112, 7));
				restartPosition = int.Parse(JqY.UC(data, offset + 119, 9));
			}
		}

		/// <summary>Writes the command to packet.</summary>
		public void M(JBr packet, int version) {
			packet.L("H");
			packet.Y(fileName, 26, "Virtual Filename");
			if (version >= 2) {
				packet.Y("", 3, "Reserved");
				packet.Y(fileDate, 8, "Virtual File Date");
				packet.Y(fileTime, 10, "Virtual File Time");
			} else {
				packet.Y("", 9, "Reserved");
				packet.Y(fileDate, 6, "Virtual File Date");
				packet.Y(fileTime, 6, "Virtual File Time");
			}
			packet.Y(userData, 8, "User Data");
			packet.Y(destination, 25, "Destination");
			packet.Y(originator, 25, "Originator");
			packet.Y(fileFormat, 1, "File Format");
			packet.D(maxRecordSize, 5, "Maximum Record Size");
			if (version < 3) {
				packet.D(fileSize, 7, "File Size, 1K blocks");
				packet.D(restartPosition, 9, "Restart Position");
			} else {
				packet.D(fileSize, 13, "File Size, 1K blocks");
				packet.D(originalFileSize, 13, "Original File Size, 1K blocks");
				packet.D(restartPosition, 17, "Restart Position");
				packet.D(securityLevel, 2, "Security Level");
				packet.D(cipherSuite, 2, "Cipher Suite Selection");
				packet.D(compression, 1, "File compression algorithm");
				packet.D(envelopingFormat, 1, "File enveloping format.");
				packet.Y(signedEerpRequest, 1, "Signed EERP request.");
				byte[] text = JqY.Up(description ?? "");
				packet.D(text.Length, 3, "Virtual File Description Length");
				packet.w(text);
			}
		}
	}
}
