using System.Globalization;

namespace alviVia {
	/// <summary>
	/// What the sync Ftp component adds to the FTP client SyncFtpSession: the account (ACCT), overwriting the
	/// local file, the start byte of a transfer (REST), upload and download streams, the listing
	/// kept as etg entries, the results of the last file queries, appending (APPE), storing under a
	/// name the server picks (STOU), renaming (RNFR/RNTO), making and removing directories (MKD,
	/// RMD), changing the transfer mode and checking that a file exists.
	/// </summary>
	internal sealed partial class SyncFtpSession {
		private string account = "";
		private bool overwrite;
		private string startByte = "0";
		private BSi uploadStream;
		private BSi downloadStream;
		private readonly Bha dirList = new Bha();
		private bool fileExists;
		private long fileSize;
		private string fileTime = "";

		public string Ls() { return account; }
		public void Bt(string value) { account = value ?? ""; }
		public bool Lu() { return overwrite; }
		public void Bv(bool value) { overwrite = value; }
		public string Lp() { return remoteFile; }
		public int Lw() { return transferMode; }
		public string Lx() { return startByte; }

		public void Bz(string value) {
			long start;
			if (value != null && value.Length > 0 && !long.TryParse(value, NumberStyles.None, CultureInfo.InvariantCulture, out start)) throw new ewr(202, "Invalid value for StartByte.");
			startByte = value != null && value.Length > 0 ? value : "0";
		}

		private long StartByte() {
			return long.Parse(startByte, CultureInfo.InvariantCulture);
		}

		/// <summary>Whether no transfer is running.</summary>
		public bool LB() { return data == null; }
		/// <summary>The entries of the last listing (etg).</summary>
		public Bha LC() { return dirList; }
		public bool Ly() { return fileExists; }
		public long Lz() { return fileSize; }
		public string LA() { return fileTime; }

		/// <summary>The stream a download writes to when no local file is set.</summary>
		public void BG(BSi stream) {
			downloadStream = stream;
			if (stream != null) localFile = "";
		}

		/// <summary>The stream an upload reads when no local file is set.</summary>
		public void BH(BSi stream) {
			uploadStream = stream;
			if (stream != null) localFile = "";
		}

		/// <summary>Appends the local file to the remote file (APPE).</summary>
		public void LD() {
			Store("APPE");
		}

		/// <summary>Stores the local file under a name the server picks (STOU); RemoteFile becomes that name.</summary>
		public void LE() {
			Store("STOU");
			int name = lastReply.IndexOf("FILE: ", System.StringComparison.Ordinal);
			if (name >= 0) remoteFile = lastReply.Substring(name + 6).Trim();
		}

		public void BC(string directory) {
			if (!loggedOn) C();
			Check(Command("MKD", directory));
		}

		public void BD(string directory) {
			if (!loggedOn) C();
			Check(Command("RMD", directory));
		}

		/// <summary>Renames the remote file to newName (RNFR / RNTO); RemoteFile becomes newName.</summary>
		public void BE(string newName) {
			if (!loggedOn) C();
			int code = Command("RNFR", remoteFile);
			if (code != 350) Check(code);
			Check(Command("RNTO", newName));
			remoteFile = newName ?? "";
		}

		/// <summary>Changes the transfer mode, at once on a logged-on connection (TYPE).</summary>
		public void BF(int mode) {
			By(mode);
			if (loggedOn && vJ() && mode != 0) Check(Command("TYPE", mode == 1 ? "A" : "I"));
		}

		/// <summary>Whether the remote file exists (SIZE answered 213, not 550).</summary>
		public bool LF() {
			if (!loggedOn) C();
			int code = Command("SIZE", remoteFile);
			if (code != 550) Check(code);
			fileExists = code != 550;
			return fileExists;
		}

		public long LG() {
			if (!loggedOn) C();
			fileSize = Lo();
			return fileSize;
		}

		public string LH() {
			if (!loggedOn) C();
			fileTime = Lh();
			return fileTime;
		}
	}

	/// <summary>One entry of an FTP listing (sync twin of Kv).</summary>
	internal sealed class etg {
		private readonly string dirEntry;
		private readonly string fileName;
		private readonly bool isDir;
		private readonly bool isSymlink;
		private readonly long fileSize;
		private readonly string fileTime;

		public etg() : this("", "", false, false, 0, "") {
		}

		public etg(string dirEntry, string fileName, bool isDir, bool isSymlink, long fileSize, string fileTime) {
			this.dirEntry = dirEntry;
			this.fileName = fileName;
			this.isDir = isDir;
			this.isSymlink = isSymlink;
			this.fileSize = fileSize;
			this.fileTime = fileTime;
		}

		public string B() { return dirEntry; }
		public string o() { return fileName; }
		public bool V() { return isDir; }
		public long F() { return fileSize; }
		public string P() { return fileTime; }
		public bool j() { return isSymlink; }
		public object Clone() { return MemberwiseClone(); }
	}
}
