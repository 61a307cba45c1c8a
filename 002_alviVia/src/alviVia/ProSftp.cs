/*
 * Provides SSH cipher and MAC size lookups, an SFTP attribute record that parses and writes itself
 * per protocol version, and session channels that run a shell or one command. SshSessionChannel
 * holds the state every channel shares, binds a session in Open and returns to constructor values
 * in Release. SshCommandChannel adds command, terminal and standard-input settings and routes
 * incoming data to OnStdOut and OnStdErr. SshShellChannel and SshExecChannel each drive an Execute
 * state machine kept in state: synchronous calls loop to the end in one call, while asynchronous
 * runs advance one step per call or Poll. Settings must be in place before Open, which passes the
 * terminal settings to session.L and, for exec, the command to session.n.
 */
namespace alviVia {
	using System;

	/// <summary>
	/// Maps negotiated algorithm names to byte sizes; cipher names must match exactly and
	/// case-sensitively, MAC names match by prefix.
	/// </summary>
	internal sealed class SshAlgorithmSizes {
		/// <summary>
		/// Returns the IV length in bytes; the arcfour family returns 0, and any unlisted name
		/// throws ewr with code 1005 and the name in its message.
		/// </summary>
		public static int GetIvLength(string algorithm) {
			if (algorithm.Equals("aes256-cbc") || algorithm.Equals("aes256-ctr") || algorithm.Equals("aes192-cbc") || algorithm.Equals("aes192-ctr") || algorithm.Equals("aes128-cbc") || algorithm.Equals("aes128-ctr")) {
				return 16;
			}
			else if (algorithm.Equals("3des-cbc") || algorithm.Equals("3des-ctr")) {
				return 8;
			}
			else if (algorithm.Equals("cast128-cbc")) {
				return 8;
			}
			else if (algorithm.Equals("blowfish-cbc")) {
				return 8;
			}
			else if (algorithm.Equals("arcfour") || algorithm.Equals("arcfour128") || algorithm.Equals("arcfour256")) {
				return 0;
			}
			else if (algorithm.Equals("aes128-gcm@openssh.com") || algorithm.Equals("aes256-gcm@openssh.com")) {
				return 12;
			}
			else if (algorithm.Equals("chacha20-poly1305@openssh.com")) {
				return 8;
			}
			else {
				string message = ("Cipher algorithm \"" + algorithm + "\" not supported.");
				throw new ewr(1005, message);
			}
		}

		/// <summary>
		/// Key length in bytes; chacha20-poly1305 returns 64, twice the 32 of aes256, and both 3des
		/// modes return 24.
		/// </summary>
		public static int GetKeyLength(string algorithm) {
			if (algorithm.Equals("aes256-cbc") || algorithm.Equals("aes256-ctr") || algorithm.Equals("aes256-gcm@openssh.com")) {
				return 32;
			}
			else if (algorithm.Equals("aes192-cbc") || algorithm.Equals("aes192-ctr")) {
				return 24;
			}
			else if (algorithm.Equals("aes128-cbc") || algorithm.Equals("aes128-ctr") || algorithm.Equals("aes128-gcm@openssh.com")) {
				return 16;
			}
			else if (algorithm.Equals("3des-cbc") || algorithm.Equals("3des-ctr")) {
				return 24;
			}
			else if (algorithm.Equals("cast128-cbc")) {
				return 16;
			}
			else if (algorithm.Equals("blowfish-cbc")) {
				return 16;
			}
			else if (algorithm.Equals("arcfour") || algorithm.Equals("arcfour128")) {
				return 16;
			}
			else if (algorithm.Equals("arcfour256")) {
				return 32;
			}
			else if (algorithm.Equals("chacha20-poly1305@openssh.com")) {
				return 64;
			}
			else {
				string message = ("Cipher algorithm \"" + algorithm + "\" not supported.");
				throw new ewr(1005, message);
			}
		}

		/// <summary>
		/// Prefix matching lets suffixed names through, so "hmac-sha1-96" reaches the first branch,
		/// where shortSha1Key picks 16 instead of 20. "hmac-sha2-256" does not start with
		/// "hmac-sha1", so branch order hides nothing.
		/// </summary>
		public static int GetMacKeyLength(string algorithm, bool shortSha1Key) {
			if (algorithm.StartsWith("hmac-sha1", StringComparison.Ordinal)) {
				return shortSha1Key ? 16 : 20;
			}
			else if (algorithm.StartsWith("hmac-md5", StringComparison.Ordinal)) {
				return 16;
			}
			else if (algorithm.StartsWith("hmac-sha2-256", StringComparison.Ordinal)) {
				return 32;
			}
			else if (algorithm.StartsWith("hmac-sha2-512", StringComparison.Ordinal)) {
				return 64;
			}
			else if (algorithm.StartsWith("hmac-ripemd160", StringComparison.Ordinal)) {
				return 20;
			}
			else if (algorithm.StartsWith("umac-", StringComparison.Ordinal)) {
				return 16;
			}
			else {
				string message = ("HMAC algorithm \"" + algorithm + "\" not supported.");
				throw new ewr(1005, message);
			}
		}

		public SshAlgorithmSizes() {
		}
	}

	/// <summary>
	/// Holds one file's attributes; the parsing constructor and Write agree on flag bits, and a
	/// field is present only when its bit is set and the version allows it.
	/// </summary>
	internal sealed class SftpFileAttributes {
		/// <summary>
		/// Read first on the wire; it decides which later fields the constructor reads, and Write
		/// trims it per version before writing it back.
		/// </summary>
		internal int flags = 0;
		/// <summary>
		/// Read and written only for version 4 and up; there 2 marks a directory and 3 a symlink.
		/// </summary>
		internal int fileType = 1;
		internal bool isDirectory = false;
		internal bool isSymlink = false;
		internal long size = 0;
		internal long allocationSize = 0;
		internal string owner = "";
		internal string group = "";
		internal int permissions = 0;
		/// <summary>
		/// Times hold wire seconds multiplied by TimeScale, so wire 5 is stored as 5000; the Nanos
		/// fields keep the separate sub-second value.
		/// </summary>
		internal long accessTime = 0;
		internal int accessTimeNanos = 0;
		internal long createTime = 0;
		internal int createTimeNanos = 0;
		internal long modifyTime = 0;
		internal int modifyTimeNanos = 0;
		internal string acl = "";
		internal int attribBits = 0;
		internal int attribBitsValid = 0;
		internal int textHint = 0;
		internal string mimeType = "";
		internal int linkCount = 0;
		internal string untranslatedName = "";
		internal SftpFileAttributes() {
		}
		/// <summary>
		/// Reads strictly in wire order, so a branch skipped or moved desynchronizes every later
		/// read. Below version 4, directory and symlink come from permissions instead of fileType.
		/// </summary>
		internal SftpFileAttributes(ete reader, int version) {
			flags = reader.dd();

			if (version >= 4) {
				fileType = reader.R();
				isDirectory = fileType == 2;
				isSymlink = fileType == 3;
			}
			if ((flags & 1) == 1) {
				size = reader.df();
			}
			if (version >= 6 && (flags & 1024) == 1024) {
				allocationSize = reader.df();
			}
			if (version < 4) {
				if ((flags & 2) == 2) {
					// Version 3 carries numeric ids, kept here as decimal strings.
					owner = reader.dd().ToString();
					group = reader.dd().ToString();
				}
			}
			else { // protocol version > = 4
				if ((flags & 128) == 128) {
					owner = reader.dm();
					group = reader.dm();
				}
			}

			if ((flags & 4) == 4) {
				permissions = reader.dd();
				// (permissions & 61440) keeps the top four mode bits: mode 16877 (octal 40755)
				// gives 16384, a directory, and a result of 40960 marks a symlink.
				if (version < 4) {
					isDirectory = (permissions & 61440) == 16384;
					isSymlink = (permissions & 61440) == 40960;
				}
			}
			if (version < 4) {
				if ((flags & 8) == 8) {
					accessTime = reader.dd() * TimeScale;
					modifyTime = reader.dd() * TimeScale;
				}
			}
			else { // protocol version > = 4
				if ((flags & 8) == 8) {
					accessTime = reader.df() * TimeScale;
					if ((flags & 256) == 256) {
						accessTimeNanos = reader.dd();
					}
				}
				if ((flags & 16) == 16) {
					createTime = reader.df() * TimeScale;
					if ((flags & 256) == 256) {
						createTimeNanos = reader.dd();
					}
				}
				if ((flags & 32) == 32) {
					modifyTime = reader.df() * TimeScale;
					if ((flags & 256) == 256) {
						modifyTimeNanos = reader.dd();
					}
				}
				// Bit 32768 carries a value, plus nanoseconds when bit 256 is set, that is read
				// and dropped only to keep later reads aligned.
				if ((flags & 32768) == 32768) {
					reader.df();
					if ((flags & 256) == 256) {
						reader.dd();
					}
				}
			}

			if (version >= 4 && (flags & 64) == 64) {
				acl = reader.dm();
			}

			if (version >= 5 && (flags & 512) == 512) {
				attribBits = reader.dd();
				if (version >= 6) {
					attribBitsValid = reader.dd();
				}
			}
			if (version >= 6) {
				if ((flags & 2048) == 2048) {
					textHint = reader.R();
				}
				if ((flags & 4096) == 4096) {
					mimeType = reader.dm();
				}
				if ((flags & 8192) == 8192) {
					linkCount = reader.dd();
				}
				if ((flags & 16384) == 16384) {
					untranslatedName = reader.dm();
				}
			}

			// flags is int and ExtendedFlag uint, so both widen to long; a negative flags
			// sign-extends and bit 31 still tests true. Each extension is two reads, both
			// discarded.
			if ((flags & ExtendedFlag) == ExtendedFlag) {
				for (int count = reader.dd(), index = 0; index < count; index++) {
					reader.dm();
					reader.dm();
				}
			}
		}


		public void Write(ete writer, int version) {
			int mask = 0;

			// 31741 keeps values 1, 4 through 512 and 2048 through 16384; 1021 keeps 1 and 4
			// through 512; 509 keeps 1 and 4 through 256; 15 keeps 1, 2, 4, 8. So allocationSize,
			// bit 32768 and extensions are never written, and flags 1029 (1|4|1024) goes out as 5
			// for version 6.
			if (version >= 6) {
				mask = flags & 31741;
			}
			else if (version >= 5) {
				mask = flags & 1021;
			}
			else if (version >= 4) {
				mask = flags & 509;
			}
			else {
				mask = flags & 15;
			}
			writer.Qz(mask);
			if (version >= 4) {
				writer.QC(fileType);
			}

			if ((mask & 1) == 1) {
				writer.DQ(size);
			}
			if (version < 4) {
				if ((mask & 2) == 2) {
					// Empty owner or group are stored back as "0", so Write changes this object;
					// text int.Parse rejects, such as "root", is written as 0.
					if (owner.Length == 0) {
						owner = "0";
					}
					if (group.Length == 0) {
						group = "0";
					}
					try {
						writer.Qz(int.Parse(owner));
					}
					catch (System.Exception) {
						writer.Qz(0);
					}
					try {
						writer.Qz(int.Parse(group));
					}
					catch (System.Exception) {
						writer.Qz(0);
					}
				}
			}
			else { // protocol version > = 4
				if ((mask & 128) == 128) {
					writer.DD(owner);
					writer.DD(group);
				}
			}
			if ((mask & 4) == 4) {
				writer.Qz(permissions);
			}
			if (version < 4) {
				if ((mask & 8) == 8) {
					// Version 3 divides back to seconds and narrows to int: 5000 is written as 5.
					writer.Qz((int)(accessTime / TimeScale));
					writer.Qz((int)(modifyTime / TimeScale));
				}
			}
			else { // protocol version > = 4
				if ((mask & 8) == 8) {
					writer.DQ(accessTime / TimeScale);
					if ((mask & 256) == 256) {
						writer.Qz(accessTimeNanos);
					}
				}
				if ((mask & 16) == 16) {
					writer.DQ(createTime / TimeScale);
					if ((mask & 256) == 256) {
						writer.Qz(createTimeNanos);
					}
				}
				if ((mask & 32) == 32) {
					writer.DQ(modifyTime / TimeScale);
					if ((mask & 256) == 256) {
						writer.Qz(modifyTimeNanos);
					}
				}
			}
			if (version >= 4 && (mask & 64) == 64) {
				writer.DD(acl);
			}

			if (version >= 5 && (mask & 512) == 512) {
				writer.Qz(attribBits);
				if (version >= 6) {
					writer.Qz(attribBitsValid);
				}
			}

			if (version >= 6) {
				if ((mask & 2048) == 2048) {
					writer.QC(textHint);
				}
				if ((mask & 4096) == 4096) {
					writer.DD(mimeType);
				}
				if ((mask & 8192) == 8192) {
					writer.Qz(linkCount);
				}
				if ((mask & 16384) == 16384) {
					writer.DD(untranslatedName);
				}
			}
		}

		public int GetFlags() {
			return flags;
		}
		public void SetFlags(int v) {
			flags = v;
		}
		public long GetAccessTime() {
			return accessTime;
		}
		public void SetAccessTime(long v) {
			accessTime = v;
		}
		public int GetAccessTimeNanos() {
			return accessTimeNanos;
		}
		public void SetAccessTimeNanos(int v) {
			accessTimeNanos = v;
		}
		public string GetAcl() {
			return acl;
		}
		public void SetAcl(string v) {
			acl = v;
		}
		public long GetAllocationSize() {
			return allocationSize;
		}
		public int GetAttribBits() {
			return attribBits;
		}
		public int GetAttribBitsValid() {
			return attribBitsValid;
		}
		public long GetCreateTime() {
			return createTime;
		}
		public void SetCreateTime(long v) {
			createTime = v;
		}
		public int GetCreateTimeNanos() {
			return createTimeNanos;
		}
		public void SetCreateTimeNanos(int v) {
			createTimeNanos = v;
		}
		public long GetSize() {
			return size;
		}
		public int GetFileType() {
			return fileType;
		}
		public void SetFileType(int v) {
			fileType = v;
		}
		public string GetGroup() {
			return group;
		}
		public void SetGroup(string v) {
			group = v;
		}
		public bool IsDirectory() {
			return isDirectory;
		}
		public bool IsSymlink() {
			return isSymlink;
		}
		public int GetLinkCount() {
			return linkCount;
		}
		public string GetUntranslatedName() {
			return untranslatedName;
		}
		public string GetMimeType() {
			return mimeType;
		}
		public void SetMimeType(string v) {
			mimeType = v;
		}
		public long GetModifyTime() {
			return modifyTime;
		}
		public void SetModifyTime(long v) {
			modifyTime = v;
		}
		public int GetModifyTimeNanos() {
			return this.modifyTimeNanos;
		}
		public void SetModifyTimeNanos(int v) {
			this.modifyTimeNanos = v;
		}
		public string GetOwner() {
			return owner;
		}
		public void SetOwner(string v) {
			owner = v;
		}
		public int GetPermissions() {
			return this.permissions;
		}
		public void SetPermissions(int v) {
			this.permissions = v;
		}
		public string GetPermissionsOctal() {
			return System.Convert.ToString(this.permissions, 8);
		}
		/// <summary>
		/// When ewa.lP(v) is true permissions become 0; otherwise v is parsed base 8, so "755"
		/// gives 493, which GetPermissionsOctal turns back into "755".
		/// </summary>
		public void SetPermissionsOctal(string v) {
			if (ewa.lP(v)) {
				this.permissions = 0;
			}
			else this.permissions = System.Convert.ToInt32(v, 8);
		}
		public int GetTextHint() {
			return textHint;
		}
		/// <summary>
		/// MemberwiseClone copies every field; all are value types or strings, so the copy shares
		/// nothing that changes in place.
		/// </summary>
		public object Clone() {
			return this.MemberwiseClone();
		}
		public static uint ExtendedFlag = 2147483648u;
		/// <summary>
		/// Factor between wire seconds and stored times; changing it rescales every time field in
		/// both directions.
		/// </summary>
		public static long TimeScale = 1000L;
	}

	internal class SshSessionChannel : evM {
		protected internal bool isAsync;
		protected internal bool isOpen;
		/// <summary>
		/// Only reset in the shown code.
		/// </summary>
		protected internal int pending;
		/// <summary>
		/// Passed with every call to the session's report methods; asynchronous runs take a new one
		/// when they start.
		/// </summary>
		protected internal string requestId;
		/// <summary>
		/// Step of the subclass Execute state machine; 0 is idle.
		/// </summary>
		protected internal int state;
		protected internal object context;
		/// <summary>
		/// Failure of the current run; subclasses rethrow it to synchronous callers.
		/// </summary>
		protected internal ewr error;
		/// <summary>
		/// Passes a null owner and channel type "session" to evM; both constructors start from the
		/// cleared state Release restores.
		/// </summary>
		public SshSessionChannel(string name) : base(null, "session", name) {
			isAsync = false;
			isOpen = false;
			pending = 0;
			requestId = "";
			state = 0;
			this.e = null;
			context = null;
			error = null;
		}
		public SshSessionChannel(SyncSshTransport owner, string channelType, string name) : base(owner, channelType, name) {
			isAsync = false;
			isOpen = false;
			pending = 0;
			requestId = "";
			state = 0;
			this.e = null;
			context = null;
			error = null;
		}
		public void SetAsync(bool value) {
			isAsync = value;
		}
		public bool IsAsync() {
			return isAsync;
		}
		public bool IsOpen() {
			return isOpen;
		}
		public int GetState() {
			return state;
		}
		public void SetError(int code, string message) {
			error = new ewr(code, message);
		}
		/// <summary>
		/// Stores session in e and takes context from it before the remaining calls; session.ff is
		/// skipped when the channel is an eav.
		/// </summary>
		public virtual void Open(SyncSshSession session) {
			isOpen = true;
			this.e = session;
			context = this.e.vdz;
			tH(session);
			this.tw(false);
			tG(false);
			ewz.Y(session.ad(), this.n() ?? "", this);
			if (!(this is eav)) session.ff(this, null);
		}
		/// <summary>
		/// Clears only what Open and a run set; subclass settings such as command and terminal
		/// values are left alone.
		/// </summary>
		public void Release() {
			isOpen = false;
			isAsync = false;
			pending = 0;
			state = 0;
			this.e = null;
			context = null;
			error = null;
			tH(null);
		}
		/// <summary>
		/// Empty defaults; subclasses override the hooks their channel needs, and OnRequest returns
		/// its answer in result[0].
		/// </summary>
		public virtual void ResetSettings() {}
		public virtual void CopySettings(SshSessionChannel other) {}
		public virtual void Poll() {}
		public virtual void OnClose() {}
		public virtual void OnData(ete reader) {}
		public virtual void OnRequest(string request, ete reader, bool[] result) {}
		public virtual void OnExtendedData(ete reader) {}
	}

	internal class SshCommandChannel : SshSessionChannel {
		/// <summary>
		/// True here, but SshExecChannel forces it false in its constructor and ResetSettings.
		/// </summary>
		private bool requestPty = true;
		private string terminalType = "vt100";
		private int terminalWidth = 80;
		private int terminalHeight = 24;
		private bool terminalFlag = false;
		private byte[] terminalModes = ewo.j;
		private bool done = false;
		private int exitStatus = 0;
		/// <summary>
		/// Counts bytes of the stdin file passed to j, restarted for each file.
		/// </summary>
		protected internal long bytesSent = 0;
		private string command = "";
		/// <summary>
		/// Appended by SetCommand and by shell responses; set it before SetCommand for it to apply
		/// to that command.
		/// </summary>
		private string lineEnding = ewo.E;
		private string exitErrorMessage = "";
		protected internal string stdInFile = "";
		protected internal BSi stdIn = null;
		public SshCommandChannel(string name) : base(name) {}
		/// <summary>
		/// Clears per-run fields only; PTY and terminal settings survive, which SshShellChannel
		/// resets itself.
		/// </summary>
		public override void ResetSettings() {
			done = false;
			this.exitStatus = 0;
			bytesSent = 0;
			state = 0;
			command = "";
			lineEnding = ewo.E;
			stdInFile = "";
			stdIn = null;
		}
		/// <summary>
		/// Casts other, so a channel that is not a SshCommandChannel throws InvalidCastException;
		/// stdIn and terminalModes are shared references.
		/// </summary>
		public override void CopySettings(SshSessionChannel other) {
			command = ((SshCommandChannel)other).command;
			lineEnding = ((SshCommandChannel)other).lineEnding;
			stdInFile = ((SshCommandChannel)other).stdInFile;
			stdIn = ((SshCommandChannel)other).stdIn;
			requestPty = ((SshCommandChannel)other).requestPty;
			terminalType = ((SshCommandChannel)other).terminalType;
			terminalWidth = ((SshCommandChannel)other).terminalWidth;
			terminalHeight = ((SshCommandChannel)other).terminalHeight;
			terminalFlag = ((SshCommandChannel)other).terminalFlag;
			terminalModes = ((SshCommandChannel)other).terminalModes;
		}
		public void SetDone(bool value) {
			done = value;
		}
		public void SetLineEnding(string value) {
			lineEnding = value;
		}
		public void SetStdInFile(string value) {
			stdInFile = value;
		}
		public void SetRequestPty(bool value) {
			requestPty = value;
		}
		public void SetTerminalType(string value) {
			terminalType = value;
		}
		public void SetTerminalWidth(int value) {
			terminalWidth = value;
		}
		public void SetTerminalHeight(int value) {
			terminalHeight = value;
		}
		public void SetTerminalFlag(bool value) {
			terminalFlag = value;
		}
		public void SetTerminalModes(byte[] value) {
			terminalModes = value;
		}
		public bool IsDone() {
			return done;
		}
		public int GetExitStatus() {
			return this.exitStatus;
		}
		public string GetCommand() {
			return command;
		}
		public string GetLineEnding() {
			return lineEnding;
		}
		public string GetStdInFile() {
			return stdInFile;
		}
		public bool GetRequestPty() {
			return requestPty;
		}
		public string GetTerminalType() {
			return terminalType;
		}
		public int GetTerminalWidth() {
			return terminalWidth;
		}
		public int GetTerminalHeight() {
			return terminalHeight;
		}
		public bool GetTerminalFlag() {
			return terminalFlag;
		}
		public byte[] GetTerminalModes() {
			return terminalModes;
		}
		/// <summary>
		/// Appends the current line ending unless ewa.lP(value) is true or it is already there:
		/// with line ending "\n", "ls" becomes "ls\n" and "ls\n" is kept.
		/// </summary>
		public void SetCommand(string value) {
			if (!ewa.lP(value) && !value.EndsWith(lineEnding, StringComparison.Ordinal)) {
				value += lineEnding;
			}
			command = value;
		}
		public virtual void OnStdErr(byte[] data) {
			if (this.e != null) {
				this.e.Wh(requestId, this, data);
			}
		}
		public virtual void OnStdOut(byte[] data) {
			if (this.e != null) {
				this.e.WZ(requestId, this, data);
			}
		}
		/// <summary>
		/// context goes to ewz.w before Release, because Release sets it to null.
		/// </summary>
		public override void OnClose() {
			done = true;
			ewz.w(base.context);
			this.Release();
		}
		public override void OnData(ete reader) {
			byte[] data = reader.dW();
			this.OnStdOut(data);
		}
		/// <summary>
		/// Type 1 goes to OnStdErr; any other type goes to e.Wp with code 304 and its payload is
		/// left unread.
		/// </summary>
		public override void OnExtendedData(ete reader) {
			int dataType = reader.dd();
			if (dataType == 1) {
				byte[] data = reader.dW();
				OnStdErr(data);
			}
			else {
				this.e.Wp(requestId, 304, "Unexpected channel extended data type: " + dataType + ".");
			}
		}
		/// <summary>
		/// result[0] becomes false only for the keepalive request when e.af() is true, and true for
		/// every other request, known or not. For exit-signal only the value from Da is kept, in
		/// exitErrorMessage.
		/// </summary>
		public override void OnRequest(string request, ete reader, bool[] result) {
			if (request.Equals("exit-status")) {
				this.exitStatus = reader.dd();
			}
			else if (request.Equals("exit-signal")) {
				reader.dm();
				reader.V();
				exitErrorMessage = reader.Da("UTF-8");
				reader.dm();
			}
			else if (this.e.af() && request.Equals("keepalive@openssh.com")) {
				result[0] = false;
				return;
			}
			result[0] = true;
		}
	}

	/// <summary>
	/// Runs an interactive shell and counts output as finished when prompt or promptPattern
	/// matches; firstExpect and secondExpect get automatic answers on the way.
	/// </summary>
	internal sealed class SshShellChannel : SshCommandChannel {
		private byte[] firstExpect = ewo.j;
		private byte[] firstResponse = ewo.j;
		private byte[] secondExpect = ewo.j;
		private byte[] secondResponse = ewo.j;
		private byte[] prompt = ewo.j;
		private string promptPattern = "";
		/// <summary>
		/// Takes each output chunk in OnStdOut; its V() result is what prompts are matched against.
		/// </summary>
		private edB output = new edB();
		/// <summary>
		/// When set, transforms incoming data before any matching or forwarding.
		/// </summary>
		private evr decoder = null;
		public SshShellChannel(string name) : base(name) {}
		public void SetFirstExpect(byte[] value) {
			firstExpect = value;
		}
		public void SetFirstResponse(byte[] value) {
			firstResponse = value;
		}
		public void SetSecondExpect(byte[] value) {
			secondExpect = value;
		}
		public void SetSecondResponse(byte[] value) {
			secondResponse = value;
		}
		public void SetPrompt(byte[] value) {
			prompt = value;
		}
		public void SetPromptPattern(string value) {
			promptPattern = value;
		}
		public byte[] GetFirstExpect() {
			return firstExpect;
		}
		public byte[] GetFirstResponse() {
			return firstResponse;
		}
		public byte[] GetSecondExpect() {
			return secondExpect;
		}
		public byte[] GetSecondResponse() {
			return secondResponse;
		}
		public byte[] GetPrompt() {
			return prompt;
		}
		public string GetPromptPattern() {
			return promptPattern;
		}
		public edB GetOutput() {
			return output;
		}
		public void SetDecoder(evr value) {
			decoder = value;
		}
		public evr GetDecoder() {
			return decoder;
		}
		/// <summary>
		/// Unlike the base, also restores PTY and terminal defaults and clears prompt settings and
		/// output, then lets the base clear the run state.
		/// </summary>
		public override void ResetSettings() {
			this.SetRequestPty(true);
			SetTerminalType("vt100");
			this.SetTerminalWidth(80);
			SetTerminalHeight(24);
			this.SetTerminalFlag(false);
			SetTerminalModes(ewo.j);
			firstExpect = ewo.j;
			firstResponse = ewo.j;
			secondExpect = ewo.j;
			secondResponse = ewo.j;
			prompt = ewo.j;
			this.promptPattern = "";
			output.B();
			base.ResetSettings();
		}
		/// <summary>
		/// After the optional PTY request and the shell request, a configured prompt makes it call
		/// e.vb() until OnStdOut sets done, throwing 1001 if e.vJ() is false first. done, output
		/// and state are then reset so the first Execute starts clean.
		/// </summary>
		public override void Open(SyncSshSession session) {
			base.Open(session);

			if (this.GetRequestPty()) {
				session.L(this, this.GetTerminalType(), this.GetTerminalWidth(), this.GetTerminalHeight(), this.GetTerminalFlag(), ewa.Br(this.GetTerminalModes()));
			}

			session.n(this, "shell", null);

			if ((prompt.Length != 0) || ((this.promptPattern != null) && (this.promptPattern.Length > 0))) {
				while (!IsDone()) {
					this.e.vb();
					if (!IsDone() && !this.e.vJ()) {
						throw new ewr(1001, "Shell open failed: server disconnected before the prompt was received.");
					}
				}
			}
			this.SetDone(false);
			GetOutput().B();
			this.state = 0;
		}
		/// <summary>
		/// output and decoder become the same objects other uses, so both channels work on one
		/// output.
		/// </summary>
		public override void CopySettings(SshSessionChannel other) {
			firstExpect = ((SshShellChannel)other).firstExpect;
			firstResponse = ((SshShellChannel)other).firstResponse;
			secondExpect = ((SshShellChannel)other).secondExpect;
			secondResponse = ((SshShellChannel)other).secondResponse;
			prompt = ((SshShellChannel)other).prompt;
			promptPattern = ((SshShellChannel)other).promptPattern;
			output = ((SshShellChannel)other).output;
			decoder = ((SshShellChannel)other).decoder;
			base.CopySettings(other);
		}
		public override void Poll() {
			// Each Poll runs one Execute step of an asynchronous run.
			if (this.isAsync) this.Execute();
		}
		/// <summary>
		/// State 0 passes the command to j and moves to 2; state 2 waits for the prompt, or moves
		/// on at once when none is set; state 3 finishes and returns to 0. Synchronous calls loop
		/// 0, 2, 3 in one call and throw any stored error; asynchronous calls run one step and
		/// return requestId.
		/// </summary>
		public string Execute() {
			do {
				try {
					switch (this.state) {
						case 0:
							// With no command set, state 0 does nothing: an async call waits for a
							// later Poll, a synchronous call returns at once.
							if (ewa.lP(this.GetCommand())) {
								if (!this.isAsync) return this.requestId;
								break;
							}
							// Synchronous runs keep the existing requestId.
							if (this.isAsync) this.requestId = this.e.rr();
							this.error = null;
							this.SetDone(false);
							byte[] commandBytes = ewa.BU(this.GetCommand());
							j(commandBytes, 0, commandBytes.Length);
							this.state = 2;
							break;
						case 2:
							// Synchronous calls loop on e.vb() until done; an asynchronous call
							// runs it once and stays in state 2 until a later Poll sees done.
							if ((prompt.Length != 0) || ((this.promptPattern != null) && (this.promptPattern.Length > 0))) {
								do {
									this.e.vb();
								}
								while ((!this.isAsync) && (!this.IsDone()));
								if (this.IsDone()) this.state = 3;
							}
							else {
								this.state = 3;
							}
							break;
					}
				}
				catch (System.Exception ex) {
					// Any failure is stored, passed to e.Wp and moved to state 3, so the run still
					// ends and a synchronous caller gets it rethrown.
					if (ex is ewr) this.error = (ewr)ex;
					else this.error = new ewr(ex);
					this.e.Wp(this.requestId, this.error.E(), this.error.P());
					this.state = 3;
				}

				if (this.state == 3) {
					if (this.isAsync) {
						int errorCode = (this.error != null ? this.error.E() : 0);
						string errorMessage = (this.error != null ? this.error.P() : "");
						this.e.X(this.requestId, errorCode, errorMessage, this.GetExitStatus());
						// With the command cleared, later Polls stop in state 0 until a new one is
						// set.
						this.SetCommand("");
					}
					this.state = 0;
					break;
				}
			}
			while (!this.isAsync);
			if ((!this.isAsync) && (this.error != null)) throw this.error;
			return this.requestId;
		}
		public override void OnStdErr(byte[] data) {
			if (this.e != null) {
				this.e.Wh(this.requestId, this, data);
			}
		}
		/// <summary>
		/// Passes data on first, then, with a prompt configured, checks output.V() after output.Tp:
		/// firstExpect beats secondExpect, which beats the prompt. An expect match passes its
		/// response to tv and leaves done unchanged; otherwise done takes the prompt match result,
		/// so a later chunk can set it false again.
		/// </summary>
		public override void OnStdOut(byte[] data) {
			base.OnStdOut(data);
			// Check whether the prompt has been reached.
			if ((prompt.Length != 0) || ((this.promptPattern != null) && (this.promptPattern.Length > 0))) {
				output.Tp(data);
				if (MatchesText(output.V(), firstExpect)) {
					this.tv(WithLineEnding(firstResponse));
				}
				else if (MatchesText(output.V(), secondExpect)) {
					this.tv(WithLineEnding(secondResponse));
				}
				else {
					this.SetDone(MatchesText(output.V(), prompt) || MatchesPattern(output.V(), this.promptPattern));
				}
				output.Tr(data);
			}
		}
		public override void OnData(ete reader) {
			byte[] data = reader.dW();
			// Decoding happens before OnStdOut, so prompt matching sees decoded bytes.
			if (decoder != null) data = decoder.t(data);
			this.OnStdOut(data);
		}
		public override void OnExtendedData(ete reader) {
			int dataType = reader.dd();
			if (dataType == 1) {
				byte[] data = reader.dW();
				if (decoder != null) data = decoder.t(data);
				this.OnStdErr(data);
			}
			else {
				this.e.Wp(this.requestId, 304, "Unexpected channel extended data type: " + dataType + ".");
			}
		}
		/// <summary>
		/// Goes through ewa.Br and ewa.BU so the line ending is added as text; "yes" becomes "yes"
		/// plus the line ending, and an ending already present is not doubled.
		/// </summary>
		private byte[] WithLineEnding(byte[] value) {
			string text = ewa.Br(value);
			if (!text.EndsWith(this.GetLineEnding(), StringComparison.Ordinal)) {
				text += this.GetLineEnding();
			}
			return ewa.BU(text);
		}
		/// <summary>
		/// An empty expected never matches, so unset expects do nothing. If edB.E fails, trailing
		/// spaces (byte 32) are cut and it is tried again: "$ " is retried as "$". Data of only
		/// spaces, or with no trailing space, gets no retry.
		/// </summary>
		private bool MatchesText(byte[] data, byte[] expected) {
			if (expected.Length == 0) return false;
			bool matched = edB.E(data, expected);
			// Also try trimming trailing spaces.
			if (!matched) {
				int length = data.Length;
				while ((length > 0) && (data[length - 1] == 32)) length--;
				if ((length > 0) && (length < data.Length)) {
					byte[] trimmed = new byte[length];
					Bhu.k(data, 0, trimmed, 0, length);
					matched = edB.E(trimmed, expected);
				}
			}
			return matched;
		}
		/// <summary>
		/// Builds a new edP on each call; a null or empty pattern never matches.
		/// </summary>
		private bool MatchesPattern(byte[] data, string pattern) {
			if ((pattern != null) && (pattern.Length > 0)) {
				edP matcher = new edP(pattern, 2);
				return matcher.j(ewa.Br(data));
			}
			return false;
		}
	}

	/// <summary>
	/// Runs one command and feeds it standard input, first from stdIn, then from the file named by
	/// stdInFile.
	/// </summary>
	internal sealed class SshExecChannel : SshCommandChannel {
		/// <summary>
		/// Non-null only while state 2 is sending the file; CloseStdInFile nulls it again.
		/// </summary>
		private BSS stdInFileStream = null;

		public SshExecChannel(string name) : base(name) {
			this.SetRequestPty(false);
		}

		public override void ResetSettings() {
			this.SetRequestPty(false);
			base.ResetSettings();
		}
		/// <summary>
		/// The command goes out with the exec request, so SetCommand must come before Open; Execute
		/// then only sends input and waits.
		/// </summary>
		public override void Open(SyncSshSession session) {
			base.Open(session);

			if (this.GetRequestPty()) {
				session.L(this, this.GetTerminalType(), this.GetTerminalWidth(), this.GetTerminalHeight(), this.GetTerminalFlag(), ewa.Br(this.GetTerminalModes()));
			}

			session.n(this, "exec", this.GetCommand());

			this.SetDone(false);
			this.state = 0;
		}
		public override void CopySettings(SshSessionChannel other) {
			base.CopySettings(other);
		}

		public override void Poll() {
			// State 0 is idle, so an asynchronous run must begin with a direct Execute call; Poll
			// only continues it.
			if (this.isAsync && this.state != 0) this.Execute();
		}

		/// <summary>
		/// State 0 starts a run and moves to 1; 1 passes one stdIn chunk per step and, once none is
		/// left, creates the file stream and moves to 2 in the same step; 2 sends file chunks and
		/// then moves to 3; 3 calls Yd and, when YY().B() is positive, WaitForExit. Synchronous
		/// calls loop through all of it and throw any stored error.
		/// </summary>
		public string Execute() {
			do {
				try {
					// A stored error from an earlier step is rethrown here so the catch below ends
					// the run in state 3.
					if ((this.state != 0) && (this.error != null)) throw this.error;
					if (this.state == 0) {
						this.error = null;
						if (this.isAsync) this.requestId = this.e.rr();
						this.state = 1;
					}
					else {
						if (this.state == 1 && !SendStdInChunk()) {
							OpenStdInFile();
							this.state = 2;
						}
						if (this.state == 2 && !SendStdInFileChunk()) {
							this.stdInFile = "";
							this.state = 3;
						}
					}
				}
				catch (System.Exception ex) {
					// The file stream is closed before the failure is recorded, so none outlives
					// the run.
					CloseStdInFile();
					if (ex is ewr) this.error = (ewr)ex;
					else this.error = new ewr(ex);
					this.e.Wp(this.requestId, this.error.E(), this.error.P());
					this.state = 3;
				}
				if (this.state == 3) {
					this.Yd();
					if (this.YY() != null && this.YY().B() > 0) WaitForExit();
					this.state = 0;
					break;
				}
			}
			while (!this.isAsync);
			if ((!this.isAsync) && (this.error != null)) throw this.error;
			return this.requestId;
		}

		/// <summary>
		/// Passes at most 16384 bytes per call to j and returns true while Af yields a positive
		/// count; a null stdIn returns false at once. IOException becomes ewr 305.
		/// </summary>
		private bool SendStdInChunk() {
			if (this.stdIn == null) return false;
			try {
				int count = 0;
				byte[] buffer = new byte[16384];
				if ((count = this.stdIn.Af(buffer, 0, buffer.Length)) > 0) {
					j(buffer, 0, count);
					return true;
				}
			}
			catch (System.IO.IOException ex) {
				throw new ewr(305, "Could not send std in to executing command: " + ewr.n(ex));
			}
			return false;
		}

		/// <summary>
		/// Does nothing when no file is set, leaving the stream null so state 2 ends on its first
		/// step; any failure creating the BSS becomes ewr 305.
		/// </summary>
		private void OpenStdInFile() {
			if (!ewa.lP(this.GetStdInFile())) {
				try {
					this.stdInFileStream = new BSS(this.GetStdInFile());
					this.e.BF("[StdInFile] Start sending \"" + stdInFile + "\".");
					this.bytesSent = 0;
				}
				catch (System.Exception ex) {
					throw new ewr(305, "An I/O exception has occurred: " + ewr.n(ex));
				}
			}
		}

		/// <summary>
		/// bytesSent grows per chunk: a 40000-byte file read in full 16384-byte chunks logs 16384,
		/// 32768, then 40000, and the next call logs the finish, closes the file and returns false.
		/// </summary>
		private bool SendStdInFileChunk() {
			if (this.stdInFileStream == null) return false;
			try {
				int count = 0;
				byte[] buffer = new byte[16384];
				if ((count = this.stdInFileStream.Af(buffer, 0, buffer.Length)) > 0) {
					j(buffer, 0, count);
					this.bytesSent += count;
					this.e.BF("[StdInFile] " + this.bytesSent + " bytes sent for \"" + stdInFile + "\".");
					return true;
				}
				this.e.BF("[StdInFile] Finish sending \"" + stdInFile + "\".");
			}
			catch (System.IO.IOException ex) {
				throw new ewr(305, "An I/O exception has occurred: " + ewr.n(ex));
			}
			CloseStdInFile();
			return false;
		}

		/// <summary>
		/// Errors from vQ are ignored and the field is always nulled, so calling this twice is
		/// harmless.
		/// </summary>
		private void CloseStdInFile() {
			if (this.stdInFileStream != null) {
				try {
					this.stdInFileStream.vQ();
				}
				catch (System.Exception) {
					/* No op. */
				}
			}
			this.stdInFileStream = null;
		}

		/// <summary>
		/// Calls e.vb() until OnClose sets done, throwing 1001 if e.vJ() is false first. An ewr
		/// from Yj goes to e.Wp instead of being thrown.
		/// </summary>
		public void WaitForExit() {
			while (!IsDone()) {
				this.e.vb();
				if (IsDone()) {
					break;
				}
				if (!this.e.vJ()) {
					throw new ewr(1001, "Command execution failed: server disconnected before the process exited.");
				}
			}

			try {
				Yj();
			}
			catch (ewr ex) {
				this.e.Wp(this.requestId, ex.E(), ex.P());
			}
		}

		/// <summary>
		/// Asynchronous runs report their result here, with the exit status, not in Execute;
		/// context goes to ewz.w before Release clears it.
		/// </summary>
		public override void OnClose() {
			this.SetDone(true);
			if (this.isAsync) {
				int errorCode = (this.error != null ? this.error.E() : 0);
				string errorMessage = (this.error != null ? this.error.P() : "");
				this.e.X(this.requestId, errorCode, errorMessage, this.GetExitStatus());
			}
			ewz.w(this.context);
			this.Release();
		}
	}

	/// <summary>
	/// Per-transfer record of paths, stream and progress, held in public fields.
	/// </summary>
	internal sealed class SshTransferState {
		public bool enabled = true;
		public long bytesTransferred = 0;
		public BSi stream = null;
		public string localPath = "";
		public string remotePath = "";
		public string tempPath = "";
		public string fileName = "";
		public bool completed = false;
		public SshTransferState() {}
	}
}
