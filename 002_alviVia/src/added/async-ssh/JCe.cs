namespace alviVia {
	/// <summary>
	/// The attributes of a remote file in the async SFTP engine (AsyncSftpSession; twin of the sync family's
	/// SftpFileAttributes): read from and written to an SFTP ATTRS block for the negotiated
	/// version. d is the size, r, mau and s the access, creation and modification times in
	/// milliseconds, G the file type, mar and mas owner and group, w the permissions, e the link count; j sets the flags, R / Y / X the three times.
	/// </summary>
	internal sealed class JCe {
		internal int flags = 0;
		public int G = 1;
		internal bool isDirectory = false;
		internal bool isSymlink = false;
		public long d = 0;
		internal long allocationSize = 0;
		public string mar = "";
		public string mas = "";
		public int w = 0;
		public long r = 0;
		internal int accessTimeNanos = 0;
		public long mau = 0;
		internal int createTimeNanos = 0;
		public long s = 0;
		internal int modifyTimeNanos = 0;
		internal string acl = "";
		internal int attribBits = 0;
		internal int attribBitsValid = 0;
		internal int textHint = 0;
		internal string mimeType = "";
		public int e = 0;
		internal string untranslatedName = "";
		public JCe() {
		}
		/// <summary>
		/// Decodes one SFTP ATTRS block; fields appear in wire order and only when their flag bit
		/// is set, so every read must stay in this order or later fields are misaligned.
		/// </summary>
		public JCe(Kf reader, int version) {
			flags = reader.YD();

			// From version 4 a one-byte type follows the flags; type 2 marks a directory and 3 a
			// symlink. Earlier versions derive these from the permission bits instead.
			if (version >= 4) {
				G = reader.F();
				isDirectory = G == 2;
				isSymlink = G == 3;
			}
			if ((flags & 1) == 1) {
				d = reader.Yx();
			}
			if (version >= 6 && (flags & 1024) == 1024) {
				allocationSize = reader.Yx();
			}
			// Before version 4 mar and mas travel as numeric ids under flag 2; they are kept
			// as decimal strings so both versions share the same string fields.
			if (version < 4) {
				if ((flags & 2) == 2) {
					mar = reader.YD().ToString();
					mas = reader.YD().ToString();
				}
			}
			else { // protocol version > = 4
				if ((flags & 128) == 128) {
					mar = reader.Yo();
					mas = reader.Yo();
				}
			}

			if ((flags & 4) == 4) {
				w = reader.YD();
				if (version < 4) {
					// 61440 is octal 170000, the file-type mask of a POSIX mode; 16384 (octal
					// 040000) is a directory and 40960 (octal 120000) a symlink.
					isDirectory = (w & 61440) == 16384;
					isSymlink = (w & 61440) == 40960;
				}
			}
			// Version 3 sends access and modify times as two 32-bit seconds under one flag;
			// version 4 and later send separate 64-bit seconds for each time, each followed by
			// nanoseconds when flag 256 is set.
			if (version < 4) {
				if ((flags & 8) == 8) {
					// Times are stored in milliseconds: seconds times TimeScale, so 1700000000 on
					// the wire becomes 1700000000000.
					r = reader.YD() * TimeScale;
					s = reader.YD() * TimeScale;
				}
			}
			else { // protocol version > = 4
				if ((flags & 8) == 8) {
					r = reader.Yx() * TimeScale;
					if ((flags & 256) == 256) {
						accessTimeNanos = reader.YD();
					}
				}
				if ((flags & 16) == 16) {
					mau = reader.Yx() * TimeScale;
					if ((flags & 256) == 256) {
						createTimeNanos = reader.YD();
					}
				}
				if ((flags & 32) == 32) {
					s = reader.Yx() * TimeScale;
					if ((flags & 256) == 256) {
						modifyTimeNanos = reader.YD();
					}
				}
				// Flag 32768 carries one more time stamp that is read only to keep the reader
				// aligned; its value is discarded.
				if ((flags & 32768) == 32768) {
					reader.Yx();
					if ((flags & 256) == 256) {
						reader.YD();
					}
				}
			}

			if (version >= 4 && (flags & 64) == 64) {
				acl = reader.Yo();
			}

			if (version >= 5 && (flags & 512) == 512) {
				attribBits = reader.YD();
				if (version >= 6) {
					attribBitsValid = reader.YD();
				}
			}
			if (version >= 6) {
				if ((flags & 2048) == 2048) {
					textHint = reader.F();
				}
				if ((flags & 4096) == 4096) {
					mimeType = reader.Yo();
				}
				if ((flags & 8192) == 8192) {
					e = reader.YD();
				}
				if ((flags & 16384) == 16384) {
					untranslatedName = reader.Yo();
				}
			}

			// Extended attributes are count-prefixed name/value string pairs; they are consumed
			// and dropped so that whatever follows the block still parses.
			if (((uint)flags & ExtendedFlag) == ExtendedFlag) {
				for (int count = reader.YD(), index = 0; index < count; index++) {
					reader.Yo();
					reader.Yo();
				}
			}
		}


		/// <summary>
		/// Encodes the attributes for the given version, writing only the flag bits that version
		/// defines so the peer never meets a field it cannot parse.
		/// </summary>
		public void R(Kf writer, int version) {
			int mask = 0;

			// Masks per version: 31741 keeps bits 1,4,8,16,32,64,128,256,512,1024 excluded...
			// specifically it drops 2, 1024 and 32768; 1021 keeps 1 and 4 through 512; 509 keeps 1
			// and 4 through 256; 15 keeps 1, 2, 4 and 8. Owner as id (2) only exists below version
			// 4.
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
			// The masked flags, not the stored ones, are sent, so the flag word always matches the
			// fields that follow.
			writer.UA(mask);
			if (version >= 4) {
				writer.UC(G);
			}

			if ((mask & 1) == 1) {
				writer.UK(d);
			}
			// Empty mar or mas is written as id 0; a name that does not parse as an integer
			// also falls back to 0. The fallback assigns "0" back into the fields.
			if (version < 4) {
				if ((mask & 2) == 2) {
					if (mar.Length == 0) {
						mar = "0";
					}
					if (mas.Length == 0) {
						mas = "0";
					}
					try {
						writer.UA(int.Parse(mar));
					}
					catch (System.Exception) {
						writer.UA(0);
					}
					try {
						writer.UA(int.Parse(mas));
					}
					catch (System.Exception) {
						writer.UA(0);
					}
				}
			}
			else { // protocol version > = 4
				if ((mask & 128) == 128) {
					writer.Ur(mar);
					writer.Ur(mas);
				}
			}
			if ((mask & 4) == 4) {
				writer.UA(w);
			}
			if (version < 4) {
				if ((mask & 8) == 8) {
					// Milliseconds are divided back to seconds and narrowed to 32 bits for version
					// 3; values beyond the int range wrap.
					writer.UA((int)(r / TimeScale));
					writer.UA((int)(s / TimeScale));
				}
			}
			else { // protocol version > = 4
				if ((mask & 8) == 8) {
					writer.UK(r / TimeScale);
					if ((mask & 256) == 256) {
						writer.UA(accessTimeNanos);
					}
				}
				if ((mask & 16) == 16) {
					writer.UK(mau / TimeScale);
					if ((mask & 256) == 256) {
						writer.UA(createTimeNanos);
					}
				}
				if ((mask & 32) == 32) {
					writer.UK(s / TimeScale);
					if ((mask & 256) == 256) {
						writer.UA(modifyTimeNanos);
					}
				}
			}
			if (version >= 4 && (mask & 64) == 64) {
				writer.Ur(acl);
			}

			if (version >= 5 && (mask & 512) == 512) {
				writer.UA(attribBits);
				if (version >= 6) {
					writer.UA(attribBitsValid);
				}
			}

			if (version >= 6) {
				if ((mask & 2048) == 2048) {
					writer.UC(textHint);
				}
				if ((mask & 4096) == 4096) {
					writer.Ur(mimeType);
				}
				if ((mask & 8192) == 8192) {
					writer.UA(e);
				}
				if ((mask & 16384) == 16384) {
					writer.Ur(untranslatedName);
				}
			}
		}

		/// <summary>Whether the file is a folder.</summary>
		public bool IsDirectory() {
			return isDirectory;
		}

		/// <summary>Whether the file is a symbolic link.</summary>
		public bool IsSymlink() {
			return isSymlink;
		}

		/// <summary>Sets which attributes are present (the flag word).</summary>
		public void j(int value) {
			flags = value;
		}

		/// <summary>Sets the access time (milliseconds).</summary>
		public void R(long millis) {
			r = millis;
		}

		/// <summary>Sets the creation time (milliseconds).</summary>
		public void Y(long millis) {
			mau = millis;
		}

		/// <summary>Sets the modification time (milliseconds).</summary>
		public void X(long millis) {
			s = millis;
		}

		public static uint ExtendedFlag = 2147483648u;
		public static long TimeScale = 1000L;
	}
}
