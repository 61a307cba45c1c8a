/*
 * Compresses, scans, appends to, deletes from, updates and extracts zip archives, and also checks
 * archive passwords. Most operations come as a synchronous and an awaitable pair that follow the
 * same steps. All of them share the file record list base.v, the reader mzf, the writer mzt, the
 * state code in ((JuS)this).x (1 while reading, 2 while writing, 0 when finished) and the abort
 * flag ((JuS)this).v. A scan rebuilds base.v from mzf and sets scanned, and update refuses to run
 * until that has happened. Compress opens a writer if none is open and leaves it open between
 * calls when closeArchiveAfterCompress is false.
 */
using System;
using System.IO;
using System.Threading.Tasks;

namespace alviVia
{
	/// <summary>
	/// Engine for one archive. Its settings fields are read when the writer is opened and when each
	/// entry is built, so a change affects later compress calls but not entries already written.
	/// </summary>
	internal sealed class AsyncZipEngine : JuK, JfC
	{
		/// <summary>
		/// Reader or writer for the archive that was last scanned or appended to. Scan, append and
		/// delete replace it, and z() closes it.
		/// </summary>
		protected internal JqJ mzf;

		// begin JfC Implementation
		public void AQ(byte[] buffer, int offset, int length)
		{
			// Passes the buffer and length to P together with the archive path muu and the running
			// byte total mus, the same arguments that compressFile uses for its progress calls.
			this.P(buffer, length, muu, mus);
		}
		// end
		public void t(long value) {	// setStartingOffset
			startingOffset = value;
		}
		public long E() {	// getStartingOffset
			return startingOffset;
		}
		public bool H() {	// getInheritPermissions
			return inheritPermissions;
		}
		public void i(bool value) {	// setInheritPermissions
			inheritPermissions = value;
		}
		public void B(string value) {	// setPassword
			// A null password is stored as "" so that the many Equals("") checks never see null.
			// The new value is then pushed into every loaded file record, so entries that are
			// already listed use it as well.
			password = value == null? "": value;
			for (int index = 0; index < base.v.Count; index++) {
				((Juf) base.v[index]).Ob(password);
			}
		}
		public bool t() {	// getEnableDeleteFileEvents
			return enableDeleteFileEvents;
		}
		public bool i() {	// getCloseArchiveAfterCompress
			return closeArchiveAfterCompress;
		}
		public void V(bool value) {	// setCloseArchiveAfterCompress
			closeArchiveAfterCompress = value;
		}
		public int C() {	// getCompressionMethod
			return compressionMethod;
		}
		public void F(int value) {	// setCompressionMethod
			compressionMethod = value;
		}
		public int w() {	// getSubAllocSize
			return subAllocSize;
		}
		public void H(int value) {	// setSubAllocSize
			subAllocSize = value;
		}
		public int X() {	// getMaximumModelOrder
			return maximumModelOrder;
		}
		public void D(int value) {	// setMaximumModelOrder
			maximumModelOrder = value;
		}
		public string n() {	// getComment
			return W;
		}
		public void M(string value) {	// setComment
			// A null comment is stored as "", so the getter never returns null.
			if (value == null) value = "";
			W = value;
		}
		public override Joi NN()
		{	// getFiles
			return base.v;
		}
		protected internal override void Nx()
		{	// sizeFiles
			// Appends one empty JfB record. LoadFileInfo calls this once per archive entry and
			// then fills in base.v[index].
			base.v.Add(new JfB());
		}
		/// <summary>
		/// An empty password gives an empty key. Otherwise the text is encoded with JqY.Ux when mue
		/// is empty, or with JqY.KN using mue when it is set.
		/// </summary>
		private byte[] PasswordBytes(string value) {
			if (value.Equals("")) return new byte[0];
			else if (mue.Equals("")) return JqY.Ux(value);
			else return JqY.KN(value, mue);
		}
		public void a(bool value) {	// setMarkAsText
			d = value;
		}
		public bool Y() {	// getMarkAsText
			return d;
		}
		public void k(bool value) {	// setEnableStreamingEncryption
			mzg = value;
		}
		public bool S() {	// getEnableStreamingEncryption
			return mzg;
		}
		public void w(bool value) {	// setAESGenerateUniqueKeys
			// Stores the default and also pushes it into each existing record, so records loaded
			// earlier follow the new value.
			g = value;
			for (int index = 0; index < base.v.Count; index++) {
				((Juf) base.v[index]).g(value);
			}
		}
		public bool R() {	// getAESGenerateUniqueKeys
			return g;
		}
		public override void NN(string value) {
			base.NN(value);
			// Dropping the in-memory bytes makes the next scan read the named file instead of
			// archiveBytes.
			archiveBytes = null;
		}
		/// <summary>
		/// Handles settings by name. When setting.mx() is true the current value is returned as
		/// text; otherwise the value is applied and "" is returned. Names not listed here go to the
		/// base class. A name matched only for reading (FileHash, VerifyPassword) returns "" when
		/// written.
		/// </summary>
		protected internal async override Task<string> U(Jqu setting) {	// fireCompressSetting
			if (setting.mQ("StartingOffset")) {
				if (setting.mx()) return E().ToString();
				else {
					t(setting.Ts());
					return "";
				}

			} else if (setting.mQ("markastext")) {
				if (setting.mx()) return Y().ToString();
				else {
					a(setting.mh());
					return "";
				}

			} else if (setting.mQ("writetoprogressevent")) {
				if (setting.mx()) return ((JuS) this).D().ToString();
				else {
					B(setting.mh());
					return "";
				}

			} else if (setting.mQ("enablestreamingencryption")) {
				if (setting.mx()) return S().ToString();
				else {
					k(setting.mh());
					return "";
				}

			} else if (setting.mQ("aesgenerateuniquekeys")) {
				if (setting.mx()) return R().ToString();
				else {
					w(setting.mh());
					return "";
				}

			} else if (setting.mQ("ignoreversion")) {
				if (setting.mx()) return ignoreVersion.ToString();
				else {
					ignoreVersion = setting.mh();
					return "";
				}

			} else if (setting.mQ("Files.CompressionLevel")) {
				// Per-file settings use setting.mG() as the index into base.v. The read path
				// compares it with the record count first.
				if (setting.mx() && setting.mG() < base.v.Count) return ((JfB) base.v[setting.mG()]).Y().ToString();
				else {
					((JfB) base.v[setting.mG()]).D(setting.mZ());
					return "";
				}

			} else if (setting.mQ("Files.Salt")) {
				if (setting.mx() && setting.mG() < base.v.Count) {
					// Both directions pass 8 as the length argument: reading formats the salt
					// through JqY.QT and Uj, and writing parses the text with JqY.UF and Ql before
					// storing it.
					byte[] salt = ((JfB) base.v[setting.mG()]).OS();
					return JqY.Uj(JqY.QT(8, salt));
				} else {
					byte[] salt = JqY.Ql(8, JqY.UF(setting.mp()));
					((JfB) base.v[setting.mG()]).OW(salt);
					return "";
				}

			} else if (setting.mQ("UseFileModifiedByte")) {
				if (setting.mx()) return useFileModifiedByte.ToString();
				else {
					useFileModifiedByte = setting.mh();
					return "";
				}

			} else if (setting.mQ("InheritPermissions")) {
				if (setting.mx()) return H().ToString();
				else {
					i(setting.mh());
					return "";
				}

			} else if (setting.mQ("CompressionMethod")) {
				if (setting.mx()) return C().ToString();
				else {
					F(setting.mZ());
					return "";
				}

			} else if (setting.mQ("SubAllocSize")) {
				if (setting.mx()) return w().ToString();
				else {
					H(setting.mZ());
					return "";
				}

			} else if (setting.mQ("MaximumModelOrder")) {
				if (setting.mx()) return X().ToString();
				else {
					D(setting.mZ());
					return "";
				}

			} else if (setting.mQ("BlockSize")) {
				if (setting.mx()) return blockSize.ToString();
				else {
					blockSize = setting.mZ();
					return "";
				}

			} else if (setting.mQ("CloseArchiveAfterCompress")) {
				if (setting.mx()) return i().ToString();
				else {
					V(setting.mh());
					return "";
				}

			} else if (setting.mQ("Files.FileHash")) {
				if (setting.mx() && setting.mG() < base.v.Count) return ((JfB) base.v[setting.mG()]).OB();
			} else if (setting.mQ("forceZip64Format")) {
				if (setting.mx()) return forceZip64.ToString();
				else {
					forceZip64 = setting.mh();
					return "";
				}

			} else if (setting.mQ("usePlatformCompressionApi")) {
				if (setting.mx()) return usePlatformCompressionApi.ToString();
				else {
					usePlatformCompressionApi = setting.mh();
					return "";
				}

			} else if (setting.mQ("EnableDeleteFileEvents")) {
				if (setting.mx()) return enableDeleteFileEvents.ToString();
				else {
					enableDeleteFileEvents = setting.mh();
					return "";
				}

			} else if (setting.mQ("VerifyPassword")) {
				if (setting.mx()) {
					int index = setting.mG();
					// Awaits ii, which scans the archive first if needed. A negative index checks
					// every encrypted entry.
					bool valid = await ii(index);
					return valid.ToString();
				}
			} else if (setting.mQ("UseIBM437AsDefaultEncoding")) {
				if (setting.mx()) return useIBM437.ToString();
				else {
					useIBM437 = setting.mh();
					return "";
				}

			} else return await base.U(setting);
			return "";
		}
		/// <summary>
		/// The owner is kept in muo only when it is a JYw. muo is later handed to readers and
		/// writers and is used by F to ask for passwords.
		/// </summary>
		public AsyncZipEngine(Object owner, Object syncRoot) : base(syncRoot) {	// constructor
			if (owner is JYw) {
				muo = (JYw) owner;
			}
		}
		/// <summary>
		/// Reads the whole source once through Yq and returns its checksum. A file source is opened
		/// and closed here. A stream source is moved back by the number of bytes read, so
		/// compressFile can read the same data again. For example, after reading 5000 bytes
		/// KT(-5000) returns it to where it started. Kh is checked after that rewind and a
		/// non-seeking stream raises error 106.
		/// </summary>
		private long ComputeChecksum(String fileName, JaJ stream) {
			if (stream == null) {
				Jaw file = new Jaw(fileName);
				byte[] buffer = new byte[JuS.mun];
				int read = 0;
				Yq checksum = new Yq();
				while ((read = file.T(buffer, 0, JuS.mun)) != -1) checksum.cW(buffer, 0, read);
				file.QN();
				return checksum.IA();
			} else {
				long total = 0;
				byte[] buffer = new byte[JuS.mun];
				int read = 0;
				Yq checksum = new Yq();
				while ((read = stream.T(buffer, 0, JuS.mun)) != -1) {
					total += read;
					checksum.cW(buffer, 0, read);
				}
				stream.KT(-total);
				if (!stream.Kh()) {
					throw new Jqo(106, "The input stream does not support seeking. Please use a stream that supports seeking.");
				}
				return checksum.IA();
			}
		}
		/// <summary>
		/// Awaitable twin of ComputeChecksum that reads with k instead of T. The rewind and seek
		/// check are the same.
		/// </summary>
		private async Task<long> ComputeChecksumAsync(String fileName, JaJ stream) {
			if (stream == null) {
				Jaw file = new Jaw(fileName);
				byte[] buffer = new byte[JuS.mun];
				int read = 0;
				Yq checksum = new Yq();
				while ((read = await file.k(buffer, 0, JuS.mun)) != -1) checksum.cW(buffer, 0, read);
				file.QN();
				return checksum.IA();
			} else {
				long total = 0;
				byte[] buffer = new byte[JuS.mun];
				int read = 0;
				Yq checksum = new Yq();
				while ((read = await stream.k(buffer, 0, JuS.mun)) != -1) {
					total += read;
					checksum.cW(buffer, 0, read);
				}
				stream.KT(-total);
				if (!stream.Kh()) {
					throw new Jqo(106, "The input stream does not support seeking. Please use a stream that supports seeking.");
				}
				return checksum.IA();
			}
		}
		/// <summary>
		/// Builds a JqP for one source and writes it to the writer. Directories get a header only.
		/// Other sources get a header and then their data, with an optional hash. The result is the
		/// entry, or null when the abort flag was raised while copying data.
		/// </summary>
		public JqP v(String name, String fileName, int attributes, String fileComment, JaJ stream, long modified, IAsyncZipArchiveWriter writer, int algorithm, String filePassword, bool uniqueKeys, int level, bool readFromFile, byte[] salt) {	// compressFile
			bool reportProgress = (writer is Jqx) || (writer is Jqw);
			JqP entry = new JqP(name);
			// The given timestamp is used for streams and for records not read from disk.
			// Otherwise the file's own time is taken from Jox.t().
			if ((stream != null) || (!readFromFile)) {
				entry.Uv(modified);
			} else {
				entry.Uv(new Jox(fileName).t());
			}
			entry.Ud(attributes);
			entry.UM(fileComment);
			entry.Uh(Y());
			// Attribute bit 16 marks a directory, as does a path for which mK is true. Such
			// entries are written with method 0 and zero sizes, and no data follows.
			if (mK(fileName) || ((attributes & 16) == 16)) {
				entry.Y(0);
				entry.UT(10);
				entry.UI(0);
				entry.F(0);
				writer.NJ(entry);
			} else {
				if (level < 0) {
					// A negative level selects the default in mur.
					level = mur;
				}
				entry.w(level);
				if (level == 0) {
					entry.Y(0);
					entry.UT(10);
				} else {
					// Chooses the ZIP method ID from compressionMethod: 8 for 0, 98 for 1 and 12
					// for 2 (deflate, PPMd and bzip2 in the ZIP format). Only deflate also passes
					// the level to the writer. Any other value leaves the method as it is.
					switch (compressionMethod) {
					case 0:
						entry.Y(8);
						writer.Nh(level);
						break;
					case 1:
						entry.Y(98);
						break;
					case 2:
						entry.Y(12);
						break;
					}
				}
				// The archive-wide password takes precedence over the per-file one. When it is
				// set, the unique-key choice and the algorithm come from the engine fields g and
				// encryptionAlgorithm instead of the call arguments.
				if (!password.Equals("") || !filePassword.Equals("")) {
					entry.UN(mue);
					entry.Uw(password.Equals("")? filePassword: password);
					entry.UU(true);
					entry.UC(password.Equals("")? uniqueKeys: g);
					entry.UY(salt);
					algorithm = password.Equals("")? algorithm: encryptionAlgorithm;
					// Algorithm 0 needs the checksum before any data is written, so unless
					// useFileModifiedByte is set the source is read twice: once here and once for
					// compression. With the flag set, only entry.j(true) is recorded.
					if (algorithm == 0) {
						if (!useFileModifiedByte) {
							entry.L(ComputeChecksum(fileName, stream));
						} else {
							entry.j(true);
						}
					} else {
						entry.UO(algorithm);
					}
				}
				if (stream != null) {
					// The Zip64 flag is set above 4,200,000,000 bytes, which leaves room under the
					// 32-bit limit of 4,294,967,295. For example, a 4,250,000,000-byte file gets
					// Zip64 even without forceZip64.
					if (stream.a.Length > 4200000000L) {
						entry.S(true);
					}
				} else {
					if (new Jox(fileName).S() > 4200000000L) {
						entry.S(true);
					}
				}
				if (forceZip64) {
					entry.S(true);
				}
				// The header is written before any data, so every flag that affects it must
				// already be set at this point.
				writer.NJ(entry);
				if ((stream == null) & readFromFile) {
					stream = new Jaw(fileName);
				}
				if (stream != null) {
					System.Security.Cryptography.HashAlgorithm hash = null;
					// A hash is computed only when base.H() names an algorithm. An unknown name
					// becomes error 300.
					if (!JqY.bL(base.H())) {
						try {
							hash = dL.F(base.H());
						} catch (System.Security.Cryptography.CryptographicException) {
							throw new Jqo(300, "Not supported hash algorithm:" + base.H());
						}
					}
					byte[] buffer = new byte[JuS.mun];
					int read = 0;
					try {
						byte[] hashOutput = new byte[JuS.mun];
						// Copies block by block until end of data or until the abort flag is
						// raised. mus grows by each block size, so progress reports carry the
						// running total.
						while (((read = stream.T(buffer, 0, JuS.mun)) != -1) && !((JuS)this).v) {
							mus += read;
							if (reportProgress) {
								// Progress is reported only for Jqx and Jqw writers.
								this.P(null, 0, muu, mus);
							}
							if ((read > 0) && (hash != null)) {
								try {
									hash.TransformBlock(buffer, 0, read, hashOutput, 0);
								} catch (System.Security.Cryptography.CryptographicException ex) {
									throw new Jqo(301, "Error computing hash:" + Jqo.B(ex));
								}
							}
							writer.O(buffer, 0, read);
							((Md)this).D(0);
						}
						if (hash != null) {
							try {
								// Finishing with a zero-length block completes the hash, which is
								// then stored on the entry through M.
								hash.TransformFinalBlock(JY.bil, 0, 0);
							} catch (System.Security.Cryptography.CryptographicException ex) {
								throw new Jqo(301, "Error computing hash:" + Jqo.B(ex));
							}
							entry.M(hash.Hash);
						}
					} finally {
						// The source stream is always closed here, including streams supplied by
						// the caller.
						stream.QN();
					}
				}
				// On abort the entry is left unfinished and null is returned, so callers must
				// check the abort flag before using the result.
				if (((JuS)this).v) {
					return null;
				}
				// Completes the entry after its data. The directory branch does not call this.
				writer.me();
			}
			return entry;
		}
		/// <summary>
		/// Awaitable twin of v. It differs only in awaiting the writer's Np, Al and ml and the
		/// async checksum, and in calling cT instead of D after each block.
		/// </summary>
		public async Task<JqP> J(String name, String fileName, int attributes, String fileComment, JaJ stream, long modified, IAsyncZipArchiveWriter writer, int algorithm, String filePassword, bool uniqueKeys, int level, bool readFromFile, byte[] salt) {	// compressFileAsync
			bool reportProgress = (writer is Jqx) || (writer is Jqw);
			JqP entry = new JqP(name);
			if ((stream != null) || (!readFromFile)) {
				entry.Uv(modified);
			} else {
				entry.Uv(new Jox(fileName).t());
			}
			entry.Ud(attributes);
			entry.UM(fileComment);
			entry.Uh(Y());
			if (mK(fileName) || ((attributes & 16) == 16)) {
				entry.Y(0);
				entry.UT(10);
				entry.UI(0);
				entry.F(0);
				await writer.Np(entry);
			} else {
				if (level < 0) {
					level = mur;
				}
				entry.w(level);
				if (level == 0) {
					entry.Y(0);
					entry.UT(10);
				} else {
					switch (compressionMethod) {
					case 0:
						entry.Y(8);
						writer.Nh(level);
						break;
					case 1:
						entry.Y(98);
						break;
					case 2:
						entry.Y(12);
						break;
					}
				}
				if (!password.Equals("") || !filePassword.Equals("")) {
					entry.UN(mue);
					entry.Uw(password.Equals("")? filePassword: password);
					entry.UU(true);
					entry.UC(password.Equals("")? uniqueKeys: g);
					entry.UY(salt);
					algorithm = password.Equals("")? algorithm: encryptionAlgorithm;
					if (algorithm == 0) {
						if (!useFileModifiedByte) {
							entry.L(await ComputeChecksumAsync(fileName, stream));
						} else {
							entry.j(true);
						}
					} else {
						entry.UO(algorithm);
					}
				}
				if (stream != null) {
					if (stream.a.Length > 4200000000L) {
						entry.S(true);
					}
				} else {
					if (new Jox(fileName).S() > 4200000000L) {
						entry.S(true);
					}
				}
				if (forceZip64) {
					entry.S(true);
				}
				await writer.Np(entry);
				if ((stream == null) & readFromFile) {
					stream = new Jaw(fileName);
				}
				if (stream != null) {
					System.Security.Cryptography.HashAlgorithm hash = null;
					if (!JqY.bL(base.H())) {
						try {
							hash = dL.F(base.H());
						} catch (System.Security.Cryptography.CryptographicException) {
							throw new Jqo(300, "Not supported hash algorithm:" + base.H());
						}
					}
					byte[] buffer = new byte[JuS.mun];
					int read = 0;
					try {
						byte[] hashOutput = new byte[JuS.mun];
						while (((read = await stream.k(buffer, 0, JuS.mun)) != -1) && !((JuS)this).v) {
							mus += read;
							if (reportProgress) {
								this.P(null, 0, muu, mus);
							}
							if ((read > 0) && (hash != null)) {
								try {
									hash.TransformBlock(buffer, 0, read, hashOutput, 0);
								} catch (System.Security.Cryptography.CryptographicException ex) {
									throw new Jqo(301, "Error computing hash:" + Jqo.B(ex));
								}
							}
							await writer.Al(buffer, 0, read);
							await this.cT(0);
						}
						if (hash != null) {
							try {
								hash.TransformFinalBlock(JY.bil, 0, 0);
							} catch (System.Security.Cryptography.CryptographicException ex) {
								throw new Jqo(301, "Error computing hash:" + Jqo.B(ex));
							}
							entry.M(hash.Hash);
						}
					} finally {
						stream.QN();
					}
				}
				if (((JuS)this).v) {
					return null;
				}
				await writer.ml();
			}
			return entry;
		}
		/// <summary>
		/// Writes one record through v and copies the results back into it. The skip flag starts
		/// from o(path, index) and is forced on when ms rejects the path, with error 136. It is
		/// passed to a() as a one-element array so that a() can change it.
		/// </summary>
		protected internal void V(int index, IAsyncZipArchiveWriter writer) {	// addFile
			bool[] skip = {o(((Juf) base.v[index]).Ol(), index)};
			if (!ms(index)) {
				skip[0] = true;
				k("File has relative path outside the root folder.", 136, index, ((Juf) base.v[index]).V(), true);
			}
			a(index, skip);
			if (skip[0]) {
			} else {
				int attributes;
				String filePassword;
				String[] passwords;
				JqP entry;
				// For a record with no stream whose path is a directory, the attributes are
				// re-read from disk before the entry is built.
				if ((((Juf) base.v[index]).OK() == null) && mK(((Juf) base.v[index]).Ol())) {
					int fileAttributes = Y(new Jox(((Juf) base.v[index]).Ol()), true);
					((Juf) base.v[index]).L(fileAttributes);
				}
				attributes = ((Juf) base.v[index]).B();
				filePassword = ((Juf) base.v[index]).OQ();
				if (filePassword == null) filePassword = "";
				passwords = new String[] {filePassword};
				// F may replace the password through the owner. The replacement is used for this
				// entry only and is not stored back in the record.
				F(index, passwords);
				if (!filePassword.Equals(passwords[0])) {
					filePassword = passwords[0];
				}
				entry = this.v(((Juf) base.v[index]).V(), ((Juf) base.v[index]).Ol(), attributes, ((Juf) base.v[index]).E(), ((Juf) base.v[index]).OK(), Jog.n(((Juf) base.v[index]).M()), writer, ((Juf) base.v[index]).OR(), filePassword, ((Juf) base.v[index]).S(), ((Juf) base.v[index]).Y(), ((Juf) base.v[index]).R(), ((Juf) base.v[index]).OS());
				// Sizes, checksum and other entry values are copied back only when compression was
				// not aborted, because v returns null on abort.
				if (!((JuS)this).v) {
					((Juf) base.v[index]).V(entry.S());
					((Juf) base.v[index]).k(entry.u());
					((Juf) base.v[index]).z(entry.a());
					((Juf) base.v[index]).M(true);
					((Juf) base.v[index]).Oh(entry.o());
					base.i(index);
				}
			}
		}
		protected internal async Task j(int index, IAsyncZipArchiveWriter writer) {	// addFileAsync
			bool[] skip = {o(((Juf) base.v[index]).Ol(), index)};
			if (!ms(index)) {
				skip[0] = true;
				k("File has relative path outside the root folder.", 136, index, ((Juf) base.v[index]).V(), true);
			}
			a(index, skip);
			if (skip[0]) {
			} else {
				int attributes;
				String filePassword;
				String[] passwords;
				JqP entry;
				if ((((Juf) base.v[index]).OK() == null) && mK(((Juf) base.v[index]).Ol())) {
					int fileAttributes = Y(new Jox(((Juf) base.v[index]).Ol()), true);
					((Juf) base.v[index]).L(fileAttributes);
				}
				attributes = ((Juf) base.v[index]).B();
				filePassword = ((Juf) base.v[index]).OQ();
				if (filePassword == null) filePassword = "";
				passwords = new String[] {filePassword};
				F(index, passwords);
				if (!filePassword.Equals(passwords[0])) {
					filePassword = passwords[0];
				}
				entry = await this.J(((Juf) base.v[index]).V(), ((Juf) base.v[index]).Ol(), attributes, ((Juf) base.v[index]).E(), ((Juf) base.v[index]).OK(), Jog.n(((Juf) base.v[index]).M()), writer, ((Juf) base.v[index]).OR(), filePassword, ((Juf) base.v[index]).S(), ((Juf) base.v[index]).Y(), ((Juf) base.v[index]).R(), ((Juf) base.v[index]).OS());
				if (!((JuS)this).v) {
					((Juf) base.v[index]).V(entry.S());
					((Juf) base.v[index]).k(entry.u());
					((Juf) base.v[index]).z(entry.a());
					((Juf) base.v[index]).M(true);
					((Juf) base.v[index]).Oh(entry.o());
					base.i(index);
				}
			}
		}
		/// <summary>
		/// Exact, case-sensitive name match over the whole list. Append uses it to detect clashes
		/// with existing entries.
		/// </summary>
		public bool j(String name) {
			for (int index = 0; index < base.v.Count; index++) if (((Juf) base.v[index]).V().Equals(name)) return true;
			return false;
		}
		/// <summary>
		/// Adds pending records to an existing archive file. The first pass chooses which records
		/// to add and settles name clashes. Overwritten entries are then removed by rewriting the
		/// archive, and the second pass writes the chosen records. In-memory, streamed, unnamed or
		/// missing archives are reported through X with codes 121 and 119.
		/// </summary>
		public async Task q() {	// append
			if (F()) X(125, "Component is busy.");
			if ((archiveBytes != null) && (archiveBytes.Length != 0)) {
				X(121, "Append not supported for in-memory archives.");
			} else if (muj != null) {
				X(121, "Append not supported for streamed archives.");
			} else if (muu.Length == 0) {
				X(121, "Append not supported for in-memory archives.");
			} else if (!((new Jox(muu)).j())) {
				X(119, "A valid archive filename must be specified.");
			}
			bool open = false;
			try {
				// A separate engine holds the existing entry list so that this engine's own
				// pending records in base.v are not replaced by the scan.
				AsyncZipEngine existing = new AsyncZipEngine(muo, new Object());
				existing.i(H());
				existing.Nx(u());
				existing.NN(k());
				if (F()) {
					X(125, "Component is busy.");
				}
				// Both branches reopen the archive with a Jqw writer and reload the existing
				// entries into a separate AsyncZipEngine. This list is then used only for name clashes.
				if ((((JuS)this).x == 1) && (!(mzf.z()))) {
					mzf = new Jqw(muu, o(), mue, muo);
					existing.LoadFileInfo(mzf);
				} else {
					((JuS)this).x = 1;
					mzf = new Jqw(muu, o(), mue, muo);
					existing.LoadFileInfo(mzf);
				}
				// add is indexed like base.v, and replaced is indexed like the existing entries in
				// mzf.
				bool[] add = new bool[base.v.Count];
				bool[] replaced = new bool[mzf.nfg];
				bool replace = false;
				int count = 0;
				mut = 0;
				mus = 0;
				int index;
				for (index = 0; index < base.v.Count; index += 1) {
					add[index] = false;
					// Records for which NJ(index) is true are left out completely.
					if (!(NJ(index))) {
						Juf file = (Juf) base.v[index];
						// A record with no path, no stream and i() false is built from its name
						// alone. A trailing '/' or '\' adds the directory bit 16, and a zero time
						// is replaced by the current time converted through Jog.i.
						if ((!file.i()) && (JqY.bL(file.Ol())) && (file.OK() == null)) {
							file.n(false);
							if ((file.V().EndsWith("/", System.StringComparison.Ordinal)) || (file.V().EndsWith("\\", System.StringComparison.Ordinal))) {
								file.L(file.B() | 16);
							}
							if (file.M() == 0) {
								long now = Jod.S();
								now = Jog.i(now);
								file.a(now);
							}
						} else {
							file.n(true);
						}
						bool include = !(file.R());
						// Clash handling applies only when i() is false and o(path, index) is
						// false. Other records keep include = !R().
						if (!(file.i() || o(file.Ol(), index))) {
							if (!(existing.j(file.V()))) {
								include = true;
							} else {
								String name = file.V();
								String[] names = {name};
								bool[] overwrite = {((JuS)this).J};
								// B receives the name and the overwrite default as one-element
								// arrays. A changed name means rename, and a true overwrite means
								// the old entry is replaced.
								B(names, overwrite);
								bool renamed = !(name.Equals(names[0]));
								bool overwritten = overwrite[0];
								if (overwritten || renamed) {
									if (renamed) {
										include = true;
										file.t(names[0]);
									} else if (overwritten) {
										include = true;
										// Only the first existing entry with the same name is
										// marked for removal.
										for (int entry = 0; entry < mzf.nfg; entry += 1) {
											if (name.Equals(mzf.M(entry).g())) {
												replaced[entry] = true;
												break;
											}
										}
										replace = true;
									}
								}
							}
							if (!include) {
								// A clash that is neither renamed nor overwritten is reported with
								// code 133 and the record is not added.
								E("File already exists in the archive.", 133, index, file.V());
							}
						}
						if (include) {
							add[index] = true;
							// mut totals the bytes to be added (stream length or OO()) for the
							// Zip64 check below.
							if (file.OK() != null) mut += file.OK().a.Length;
							else mut += file.OO();
							count += 1;
						}
					}
				}
				if (replace) {
					((JuS)this).x = 2;
					// Rewrites the archive without the marked entries, then closes and reopens it
					// so that new entries are appended to the rewritten file.
					await mzf.R(replaced, existing);
					this.z();
					mzf = new Jqw(muu, o(), mue, muo);
					((JuS)this).x = 1;
				}
				if (count > 0) {
					((Jqw) mzf).NZ(n());
					Jox archive = new Jox(muu);
					// Zip64 is switched on when the final size could pass 4,200,000,000 bytes or
					// the entry count would pass 65,534. For example, 65,530 existing plus 10 new
					// is 65,540, which turns it on.
					if (((archive.S() + mut) > 4200000000L)) ((Jqw) mzf).Nx(true);
					if (((mzf.nfg + count) > 65534)) ((Jqw) mzf).Nx(true);
					((JuS)this).x = 2;
					for (index = 0; index < base.v.Count; index += 1) {
						if (add[index]) {
							bool[] skip = new bool[1];
							if (!(ms(index))) {
								skip[0] = true;
								k("File has relative path outside the root folder.", 136, index, ((Juf) base.v[index]).V(), true);
							}
							a(index, skip);
							if (skip[0]) {
								continue;
							}
							Juf file = ((Juf) base.v[index]);
							int attributes = file.B();
							// Appended entries are written with an empty comment.
							await this.J(file.V(), file.Ol(), attributes, "", file.OK(), Jog.n(file.M()), (Jqw) mzf, file.OR(), file.OQ(), file.S(), file.Y(), file.R(), file.OS());
							if (!((JuS)this).v) {
								file.M(true);
								i(index);
							}
						}
					}
					// On abort the writer is finished with k(); otherwise with mm().
					if (((JuS)this).v) await ((Jqw) mzf).k();
					else await ((Jqw) mzf).mm();
				}
				z();
				open = true;
				((JuS)this).x = 0;
				if (!((JuS)this).v) {
					// A rescan after success reloads base.v from the updated file, and it is
					// skipped on abort.
					await Nv();
				}
				((JuS)this).v = false;
			} catch (IOException ex) {
				t(ex);
			} finally {
				// Any state other than 1 is reset to idle, whether or not the method succeeded.
				if (((JuS)this).x != 1) ((JuS)this).x = 0;
				// If the method did not reach its normal end, the archive is closed here and
				// errors from that close go to t.
				if (!open) {
					try {
						z();
					} catch (IOException ex) {
						t(ex);
					}
				}
			}
		}
		/// <summary>
		/// Removes every entry whose name matches mask and does not match mtb, by rewriting the
		/// archive through mzf.R. A rescan first makes base.v line up with the entries that mzf
		/// will rewrite.
		/// </summary>
		public async Task u(String mask) {	// delete
			if (F()) {
				X(125, "Component is busy.");
			}
			if ((archiveBytes != null) && (archiveBytes.Length != 0)) {
				X(122, "Delete not supported for in-memory archives.");
			}
			try {
				await Nv();
				await mzf.F();
				((JuS)this).x = 2;
				bool[] remove = new bool[base.v.Count];
				for (int index = 0; index < base.v.Count; index += 1) remove[index] = (a(((Juf) base.v[index]).V(), mask, false) && !(a(((Juf) base.v[index]).V(), mtb, false)));
				await mzf.R(remove, this);
				((JuS)this).x = 1;
				if (!((JuS)this).v) {
					await Nv();
				}
				((JuS)this).v = false;
			} catch (IOException ex) {
				t(ex);
			}
		}
		/// <summary>
		/// Replaces matching entries with the pending records through mzf.F. The records are copied
		/// before the rescan because Nv clears base.v and reloads it from the archive.
		/// </summary>
		public async Task z(String mask) {	// update
			if (F()) {
				X(125, "Component is busy.");
			}
			if ((archiveBytes != null) && (archiveBytes.Length != 0)) {
				X(122, "Delete not supported for in-memory archives.");
			}
			if (!scanned) {
				X(116, "Please scan the archive first before updating.");
			}
			try {
				Joi files = new Joi();
				for (int index = 0; index < base.v.Count; index += 1) {
					try {
						// When Clone throws, the record itself is kept instead, so the snapshot
						// may share that instance with the old list.
						files.Add(((Juf) base.v[index]).Clone());
					} catch (Exception) {
						files.Add((Juf) base.v[index]);
					}
				}
				await Nv();
				await mzf.F();
				((JuS)this).x = 2;
				bool[] update = new bool[base.v.Count];
				// Match flags are computed against the list just reloaded from the archive, using
				// the same mask and mtb rule as delete.
				for (int index = 0; index < base.v.Count; index += 1) update[index] = a(((Juf) base.v[index]).V(), mask, false) && (!(a(((Juf) base.v[index]).V(), mtb, false)));
				await mzf.F(update, files, this);
				((JuS)this).x = 1;
				if (!((JuS)this).v) {
					await Nv();
				}
				((JuS)this).v = false;
			} catch (IOException ex) {
				t(ex);
			}
		}
		/// <summary>
		/// Compressor factory for the current method. Method 1 takes the model order and
		/// sub-allocation size (defaults 16 and 64), method 2 takes blockSize (default 9), and 0 or
		/// any other value gives JYg.
		/// </summary>
		public JfM o() {	// opc
			JfM compressor;
			switch (compressionMethod) {
			default:
			case 0:
				compressor = new JYg();
				break;
			case 1:
				compressor = new Jfx(X(), this.w());
				break;
			case 2:
				compressor = new Jfw(blockSize);
				break;
			}
			return compressor;
		}
		/// <summary>
		/// Compresses every record flagged in base.W, opening the writer first when it is closed.
		/// When closeArchiveAfterCompress is false the writer stays open, so a later call adds its
		/// records to the same output.
		/// </summary>
		public async override Task NT() {	// compress
			try {
				if (writerState == WriterClosed) {
					// Nm() can cancel the whole operation before any writer is created.
					if (!Nm()) return;
					((JuS)this).x = 2;
					Jox archive = muu.Equals("")? null: new Jox(muu);
					JfM compressor = o();
					// Output goes to the caller's stream mui when it is set, and r selects the
					// streaming writer Jqi. Only a plain file target with r unset uses Jqx over a
					// read-write Jag.
					if (this.r && mui != null) {
						mzt = new Jqi(mui, compressor, mue, this);
					} else if (mui != null) {
						mzt = new Jqi(mui, compressor, mue, null);
					} else if (this.r && archive == null) {
						mzt = new Jqi(null, compressor, mue, this);
					} else if (this.r) {
						mzt = new Jqi(new Jad(archive), compressor, mue, this);
					} else {
						mzt = new Jqx(new Jag(archive, "rw"), compressor, mue);
					}
					mzt.ms(E());
					mzt.Nf(true);
					mzt.NZ(W);
					if ((mut > 4200000000L) || (forceZip64)) mzt.Nx(true);
					if (!(base.v.Count < 65534)) mzt.Nx(true);
					// Encrypting while streaming is allowed only when streaming encryption (mzg)
					// is enabled; otherwise error 106 is reported.
					if (!(password.Equals(""))) {
						if (mui != null || this.r) {
							if (!mzg) {
								X(106, "Streaming not supported while encrypting zip files.");
							}
						}
					}
					if (!(this.i())) {
						writerState = WriterOpen;
					}
				} else {
					this.D();
				}
				for (int index = 0; index < base.v.Count; index++) if (base.W[index] && ! ((JuS) this).v) {
						await j(index, this.mzt);
				}
				if (this.i()) {
					if (!((JuS) this).v) await mzt.mm();
					// The caller's stream is closed only when mug is set. Archives the engine
					// opened itself are always closed.
					if (mui == null || mug) mzt.QN();
					mzt = null;
					writerState = WriterClosed;
				}
			} catch (Exception ex) {
				writerState = WriterClosed;
				try {
					if ((mui == null || mug) && mzt != null) mzt.QN();
				} catch (Exception) {
				}
				((JuS) this).x = 0;
				// IOExceptions go to t, Jqo is rethrown as it is, and any other exception is
				// wrapped as error 700 with its type name.
				if (ex is IOException) {
					t(ex);
				} else if (ex is Jqo) {
					throw (Jqo) ex;
				} else {
					String typeName = ex.GetType().Name;
					String message = "Unknown exception type (" + typeName + "): " + Jqo.B(ex);
					throw new Jqo(700, message);
				}
			}
			((JuS) this).x = 0;
			// After an abort, the archive path gets M() with any error ignored, and the engine is
			// then reset through Nf.
			if (((JuS) this).v) {
				try {
					new Jox(muu).M();
				} catch (Exception) {
				}
				await Nf();
			}
		}
		/// <summary>
		/// Rebuilds base.v from the archive. The source is chosen in this order: the stream muj,
		/// then the file muu when there are no in-memory bytes, then archiveBytes. On any failure
		/// the list is cleared before the error is reported, so it never stays half-loaded.
		/// </summary>
		public async override Task Nv() {	// scan
			if (F()) X(125, "Component is busy.");
			((JuS)this).x = 1;
			try {
				// Any previous reader is closed before it is replaced.
				if (mzf != null) z();
				if (this.muj != null) {
					mzf = new JqJ(muj, GetEncoding(), muo, ignoreVersion);
				} else if (archiveBytes == null || archiveBytes.Length == 0) {
					if (muu.Equals("")) X(119, "A valid archive filename must be specified.");
					mzf = new JqJ(muu, GetEncoding(), muo, ignoreVersion);
				} else {
					mzf = new JqJ(archiveBytes, GetEncoding(), muo, ignoreVersion);
				}
				await mzf.M();
				mzf.i(usePlatformCompressionApi);
				LoadFileInfo(mzf);
				// E() is called after loading, the same call that Nr makes and that ii makes when
				// it finishes.
				mzf.E();
			} catch (Exception ex) {
				base.v.Clear();
				base.o();
				t(ex);
			}
		}
		/// <summary>
		/// Synchronous twin of NT. It writes through V, finishes with mN and resets through NJ.
		/// </summary>
		public override void NO(){	// compress
			try {
				if (writerState == WriterClosed) {
					if (!Nm()) return;
					((JuS)this).x = 2;
					Jox archive = muu.Equals("")? null: new Jox(muu);
					JfM compressor = o();
					if (this.r && mui != null) {
						mzt = new Jqi(mui, compressor, mue, this);
					} else if (mui != null) {
						mzt = new Jqi(mui, compressor, mue, null);
					} else if (this.r && archive == null) {
						mzt = new Jqi(null, compressor, mue, this);
					} else if (this.r) {
						mzt = new Jqi(new Jad(archive), compressor, mue, this);
					} else {
						mzt = new Jqx(new Jag(archive, "rw"), compressor, mue);
					}
					mzt.ms(E());
					mzt.Nf(true);
					mzt.NZ(W);
					if ((mut > 4200000000L) || (forceZip64)) mzt.Nx(true);
					if (!(base.v.Count < 65534)) mzt.Nx(true);
					if (!(password.Equals(""))) {
						if (mui != null || this.r) {
							if (!mzg) {
								X(106, "Streaming not supported while encrypting zip files.");
							}
						}
					}
					if (!(this.i())) {
						writerState = WriterOpen;
					}
				} else {
					this.D();
				}
				for (int index = 0; index < base.v.Count; index++) if (base.W[index] && ! ((JuS) this).v) V(index, this.mzt);
				if (this.i()) {
					if (!((JuS) this).v) mzt.mN();
					if (mui == null || mug) mzt.QN();
					mzt = null;
					writerState = WriterClosed;
				}
			} catch (Exception ex) {
				writerState = WriterClosed;
				try {
					if ((mui == null || mug) && mzt != null) mzt.QN();
				} catch (Exception) {
				}
				((JuS) this).x = 0;
				if (ex is IOException) {
					t(ex);
				} else if (ex is Jqo) {
					throw (Jqo) ex;
				} else {
					String typeName = ex.GetType().Name;
					String message = "Unknown exception type (" + typeName + "): " + Jqo.B(ex);
					throw new Jqo(700, message);
				}
			}
			((JuS) this).x = 0;
			if (((JuS) this).v) {
				try {
					new Jox(muu).M();
				} catch (Exception) {
				}
				NJ();
			}
		}
		/// <summary>
		/// Synchronous twin of Nv, reading the directory with X() instead of the awaited M().
		/// </summary>
		public override void NU() {	// scan
			if (this.F()) X(125, "Component is busy.");
			((JuS)this).x = 1;
			try {
				if (mzf != null) z();
				if (muj != null) {
					mzf = new JqJ(muj, GetEncoding(), muo, ignoreVersion);
				} else if (archiveBytes == null || archiveBytes.Length == 0) {
					if (muu.Equals("")) X(119, "A valid archive filename must be specified.");
					mzf = new JqJ(muu, GetEncoding(), muo, ignoreVersion);
				} else {
					mzf = new JqJ(archiveBytes, GetEncoding(), muo, ignoreVersion);
				}
				mzf.X();
				mzf.i(usePlatformCompressionApi);
				this.LoadFileInfo(mzf);
				mzf.E();
			} catch (Exception ex) {
				base.v.Clear();
				base.o();
				this.t(ex);
			}
		}
		/// <summary>
		/// Applies a record's own password to the reader. An empty password leaves the reader's
		/// current key unchanged.
		/// </summary>
		protected internal override void NO(int index) {	// setFilePassword
			String filePassword = ((Juf) base.v[index]).OQ();
			if (!filePassword.Equals("")) mzf.n(PasswordBytes(filePassword));
		}
		protected internal override void Nd() {
			mzf.S();
		}
		protected internal async override Task NG() {
			await mzf.F();
		}
		protected internal override void Nr() {
			mzf.E();
		}
		protected internal void z() {	// closeArchive
			if (mzf != null) {
				mzf.q();
			}
		}
		/// <summary>
		/// Extracts one entry. Directory entries (bit 16) only create their folder under base.j,
		/// and only when the record has a path, G is set and OE() is null. Files go through t and
		/// then get their attributes applied with R.
		/// </summary>
		protected internal override void Nm(int index) {	// extractFile
			try {
				JqP entry = mzf.M(index);
				if ((entry.gm() & 16) != 0) {
					if (((Juf) base.v[index]).Ol().Length > 0 && G && ((Juf) base.v[index]).OE() == null) {
						String path = base.j + ((Juf) base.v[index]).Ol();
						if (!new Jox(path).j()) {
							bool created = new Jox(path).fd();
							if (!created) X(113, "Failed to create necessary directories.");
						}
					}
				} else {
					bool extracted = this.t(((Juf) base.v[index]).Ol(), ((Juf) base.v[index]).V(), mzf.ci(index), mzf.M(index).ga(), index, ((Juf) base.v[index]).OE());
					if (((Juf) base.v[index]).OE() == null & extracted && !((JuS)this).v && G && !((Juf) base.v[index]).Ol().Equals("")) R(new Jox(base.j + ((Juf) base.v[index]).Ol()), ((Juf) base.v[index]).B());
				}
			} catch (IOException ex) {
				this.t(ex);
			} catch (Jqo ex) {
				// Error 105 triggers a password request. An empty answer rethrows. Otherwise the
				// new password is stored, applied to the reader and the extraction is retried by
				// recursion, so the request repeats until it succeeds or the answer is empty.
				if (ex.n() == 105) {
					String[] passwords = new String[] {""};
					F(index, passwords);
					if (passwords[0].Length == 0) {
						throw;
					}
					((Juf) base.v[index]).Ob(passwords[0]);
					NO(index);
					Nm(index);
				} else {
					throw;
				}
			}
		}
		/// <summary>
		/// Awaitable twin of Nm, using x for file data and retrying through NT.
		/// </summary>
		protected internal async override Task NT(int index) {	// extractFileAsync
			try {
				JqP entry = mzf.M(index);
				if ((entry.gm() & 16) != 0) {
					if (((Juf) base.v[index]).Ol().Length > 0 && G && ((Juf) base.v[index]).OE() == null) {
						String path = base.j + ((Juf) base.v[index]).Ol();
						if (!new Jox(path).j()) {
							bool created = new Jox(path).fd();
							if (!created) X(113, "Failed to create necessary directories.");
						}
					}
				} else {
					bool extracted = await x(((Juf) base.v[index]).Ol(), ((Juf) base.v[index]).V(), mzf.ci(index), mzf.M(index).ga(), index, ((Juf) base.v[index]).OE());
					if (((Juf) base.v[index]).OE() == null & extracted && !((JuS)this).v && G && !((Juf) base.v[index]).Ol().Equals("")) R(new Jox(base.j + ((Juf) base.v[index]).Ol()), ((Juf) base.v[index]).B());
				}
			} catch (IOException ex) {
				this.t(ex);
			} catch (Jqo ex) {
				if (ex.n() == 105) {
					String[] passwords = new String[] {""};
					F(index, passwords);
					if (passwords[0].Length == 0) {
						throw;
					}
					((Juf) base.v[index]).Ob(passwords[0]);
					NO(index);
					await NT(index);
				} else {
					throw;
				}
			}
		}
		protected internal override void Nh() {
			if (mzf != null) z();
		}
		/// <summary>
		/// Clears the password, comment, text flag and the options listed here, and marks the list
		/// as not scanned. Other settings such as the compression method keep their values.
		/// </summary>
		public async override Task Nf() {	// reset
			await base.Nf();
			B("");
			this.M("");
			a(false);
			startingOffset = 0;
			scanned = false;
			usePlatformCompressionApi = false;
			forceZip64 = false;
			enableDeleteFileEvents = false;
			writerState = WriterClosed;
		}
		public override void NJ() {	// reset
			base.NJ();
			B("");
			this.M("");
			a(false);
			startingOffset = 0;
			scanned = false;
			usePlatformCompressionApi = false;
			forceZip64 = false;
			enableDeleteFileEvents = false;
			writerState = WriterClosed;
		}
		/// <summary>
		/// Returns true unless opening the data stream of an encrypted entry (n() true) fails. Each
		/// entry gets its own password through NO first. A negative index checks every entry, and
		/// any other index checks only that entry. The first failure stops the loop.
		/// </summary>
		public async Task<bool> ii(int index) {	// verifyPassword
			bool valid = true;
			if (!scanned) {
				await Nv();
			}
			try {
				try {
					await mzf.F();
					for (int current = 0; current < mzf.I.Length; current++) {
						if (index >= 0 && index != current) continue;
						JqP entry = mzf.I[current];
						NO(current);
						if (entry.n()) {
							JaJ stream = null;
							try {
								try {
									stream = mzf.ci(current);
								} catch (Exception) {
									valid = false;
									break;
								}
							} finally {
								if (stream != null) {
									try {
										stream.QN();
									} catch (Exception) {
									}
								}
							}
						}
					}
				} catch (Exception) {
					valid = false;
				}
			} finally {
				try {
					mzf.E();
				} catch (Exception) {
				}
			}
			return valid;
		}
		/// <summary>
		/// Asks the owner for a password through passwords[0]. Without a JYw owner the array is
		/// left as it is.
		/// </summary>
		public void F(int index, String[] passwords) {	// firePassword
			if (muo != null && muo is JYw) {
				((JYw) muo).a(index, passwords);
			}
		}
		/// <summary>
		/// When JqY.bL(mue) is false, mue is used. Otherwise "IBM437" is used if useIBM437 is set,
		/// and mue unchanged if not.
		/// </summary>
		private String GetEncoding() {
			if (!(JqY.bL(mue))) {
				return mue;
			} else if (this.useIBM437) {
				return "IBM437";
			} else return mue;
		}
		/// <summary>
		/// Replaces base.v with one record per archive entry, copying sizes, times, attributes and
		/// the encrypted flag, and sets each record to the engine password. Every U+00A0 in names
		/// and paths becomes 'á'. Afterwards the archive comment is stored in W and scanned is set.
		/// </summary>
		private void LoadFileInfo(JqJ archive) {	// getFileInfo
			base.v.Clear();
			for (int index = 0; index < archive.nfg; index++) {
				JqP entry = archive.M(index);
				this.Nx();
				((Juf) base.v[index]).a(Jog.i(entry.ga()));
				((Juf) base.v[index]).t(this.tv(entry.g()).Replace('\u00A0', 'á'));
				((Juf) base.v[index]).C(base.z(entry.g()).Replace('\u00A0', 'á'));
				((Juf) base.v[index]).k(entry.u());
				((Juf) base.v[index]).z(entry.a());
				((Juf) base.v[index]).L(entry.gm());
				((Juf) base.v[index]).i(entry.gy());
				((Juf) base.v[index]).Ob(password);
				((Juf) base.v[index]).Oe(entry.n());
				((Juf) base.v[index]).V(entry.S());
				((Juf) base.v[index]).Or(entry.gk() ? entry.gp() : 0);
				((Juf) base.v[index]).M(true);
			}
			W = archive.U;
			scanned = true;
		}
		/// <summary>
		/// In-memory archive source. When it is non-empty, scan reads from it and append, delete
		/// and update are refused.
		/// </summary>
		private byte[] archiveBytes = null;
		/// <summary>
		/// Archive comment. Its setter and LoadFileInfo keep it from being null.
		/// </summary>
		protected internal string W = "";
		/// <summary>
		/// Text flag copied onto each new entry through Uh.
		/// </summary>
		internal bool d = false;
		/// <summary>
		/// Allows a password together with streamed output. Without it compress reports error 106.
		/// </summary>
		internal bool mzg = false;
		/// <summary>
		/// Unique-key choice used for entries encrypted with the archive-wide password.
		/// </summary>
		internal bool g = false;
		private bool ignoreVersion = false;
		private bool useFileModifiedByte = false;
		private bool inheritPermissions = false;
		private String password = "";
		/// <summary>
		/// Algorithm used with the archive-wide password. 0 selects the checksum pre-pass in
		/// compressFile.
		/// </summary>
		private int encryptionAlgorithm = 0;
		private long startingOffset = 0;
		private int compressionMethod = 0;
		private int subAllocSize = 64;
		private int maximumModelOrder = 16;
		private int blockSize = 9;
		private bool closeArchiveAfterCompress = true;
		/// <summary>
		/// WriterOpen only between compress calls that leave the writer open. Every error path sets
		/// it back to WriterClosed.
		/// </summary>
		private int writerState = WriterClosed;
		private bool forceZip64 = false;
		private bool useIBM437 = true;
		private bool scanned = false;
		private bool enableDeleteFileEvents = false;
		private bool usePlatformCompressionApi = false;
		/// <summary>
		/// Writer shared by successive compress calls while writerState is WriterOpen. It is set to
		/// null when closed.
		/// </summary>
		internal IAsyncZipArchiveWriter mzt = null;
		private static int WriterClosed = 0;
		private static int WriterOpen = 1;
	}
}
