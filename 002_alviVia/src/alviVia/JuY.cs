/*
 * Compresses a file or stream into an archive, extracts members from one, or appends to an
 * existing archive file, tracking one archive member at a time. For the default method, extraction
 * opens a JfL reader (gzipInput) over the first source that is set (the muj stream, the muu path,
 * then archiveBytes). M then reads the member's header into fileComment, compressedName and
 * fileName, and t or H writes or skips that member's data. memberIndex, scanned and gzipInput
 * carry state between these calls, and X repeats q, D and t until no member is left. When
 * compressionMethod is 1, compression and extraction go through LzwCodec instead, and append
 * refuses to run.
 */
namespace alviVia {
	using System;
	using System.IO;
	using System.Threading.Tasks;
	
    internal sealed class JuY : JuS, JfC {
		/// <summary>
		/// Zero-based position of the current member in a multi-member archive. It advances after
		/// each extracted member, goes back to 0 whenever openInput builds a new reader, and feeds
		/// the numbered default names in computeDecompressedName.
		/// </summary>
		private int memberIndex = 0;
		/// <summary>
		/// True once M has read the current member's header. S uses it to choose between the reader
		/// and the file on disk, and t and H clear it so the next M reads the next header.
		/// </summary>
		private bool scanned = false;
		/// <summary>
		/// Created lazily by openInput. NN, Nh and M's failure path close it and set it back to
		/// null, so the next openInput starts from the beginning of the source.
		/// </summary>
		private JfL gzipInput = null;
		/// <summary>
		/// Output directory prefix for extraction, set through L so that it ends with a separator.
		/// </summary>
		protected internal string s = "";
		/// <summary>
		/// The value 1 sends work to the LzwCodec paths. P puts it back to 0.
		/// </summary>
		private int compressionMethod = 0;
		private JaJ inputStream = null;
		/// <summary>
		/// In-memory archive source, checked after muj and muu.
		/// </summary>
		private byte[] archiveBytes = null;
		private byte[] extraBytes = JY.bil;
		/// <summary>
		/// When set, M replaces a header name that passes JqY.bL with a name built by
		/// computeCompressedName.
		/// </summary>
		private bool suggestCompressedName = false;
		private string fileComment = "";
		private string compressedName = "";
		private string fileName = "";
		private long fileSize = 0L;
		
        public JuY(object progressTarget, object owner) : base(owner) {
            // A progressTarget of any other type leaves muo unchanged.
            if (progressTarget is Jff) {
                muo = (Jff) progressTarget;
            }
        }
		
        public void AQ(byte[] data, int offset, int count) {
			P(data, count, muu, mus);
		}
		
        public string n() {
			return fileName;
		}
		
        public void R(string value) {
			// x is 2 while a or vO are streaming data, so the name change is refused with code 125
			// in the middle of compression.
			if (x == 2) X(125, "Component is busy.");
			fileName = z(value);
		}
		
		// Returns the decompressed size of the current file.
        public long S() {
			// Before a scan, the size comes from the file named by fileName on disk, and -1 is
			// returned when file.j() is false.
			if (scanned) {
				return gzipInput.u();
			}
			else {
				Jox file = new Jox(n());
				if (file.j()) {
					return file.S();
				}
				else
					return -1L;
			}
		}
		
        private void openInput() {
			// The reader is built only once, so repeated calls keep the member position. If no
			// source is set, gzipInput stays null.
			if (gzipInput == null) {
				try {
					if (muj != null) {
						gzipInput = new JfL(muj);
						// muh is the same flag the Unix path uses to decide whether it closes muj.
						gzipInput.X(muh);
					}
					else if (muu.Length > 0) {
						gzipInput = new JfL(new Jaw(muu));
					}
					else if (archiveBytes != null && archiveBytes.Length != 0) {
						gzipInput = new JfL(new JaB(archiveBytes));
					}
				}
                
                catch (IOException ex) {
                    // A partly opened reader is closed before the error is wrapped in Jqo, and a
                    // failure while closing is ignored.
                    try {
                        if (gzipInput != null) {
                            gzipInput.QN();
                        }
                    }
                    
                    catch (IOException) {
                    }
                    throw new Jqo(ex);
                }

				// These are reset only when a new reader was created, so a fresh reader always
				// starts at member 0 with no header read.
				memberIndex = 0;
				scanned = false;
			}
		}
		
        public bool q() {
            // An open failure is swallowed, so a missing or broken source gives false instead of
            // an exception. This lets X use q as its loop test.
            try {
                openInput();
            }
            catch (Jqo) {
            }
			return !(gzipInput == null || ((JYP) gzipInput).Y()) ? gzipInput.t() : false;
		}
		
        protected internal override async Task<string> U(Jqu config) {
            string result;
            // Each recognised name is either read back as a string or stored from config,
            // depending on config.mx(). Any other name goes to base.U.
            if (config.mQ("writetoprogressevent")) {
                if (config.mx()) {
                    result = base.D() + "";
                }
                else {
                    B(config.mh());
                    result = "";
                }
            }
            else if (config.mQ("FileComment")) {
                if (config.mx()) {
                    result = fileComment;
                }
                else {
                    fileComment = config.mp();
                    result = "";
                }
            }
            else if (config.mQ("FileDecompressedSize") && config.mx()) {
                // Goes through S, so it gives -1 when no scan has run and fileName does not exist.
                result = S().ToString() + "";
            }
            else if (config.mQ("SuggestCompressedName")) {
                if (config.mx()) {
                    result = suggestCompressedName + "";
                }
                else {
                    suggestCompressedName = config.mh();
                    result = "";
                }
            }
            else {
                result = await base.U(config);
            }
            return result;
		}
		
        public override void NN(string value) {
			base.NN(value);
			// The in-memory source is dropped along with the reader. The finally block sets
			// gzipInput to null even when closing throws, so the next openInput always builds a
			// fresh reader.
			archiveBytes = null;
			if (gzipInput != null) {
				try {
					gzipInput.QN();
				}
				catch (IOException ex) {
					throw new Jqo(ex);
				}
				finally {
					gzipInput = null;
				}
			}
		}
		
        public void L(string path) {
			s = z(path);
			// Adds JuS.mup only when the path is neither empty nor already ends in '/' or '\'. For
			// example, "out" gets the separator and "out/" is kept as it is. The test looks at the
			// raw path, not at z(path).
			if (!path.Equals("") && !t(path)) s += JuS.mup;
		}
		
        protected internal bool t(string path) {
			// Only the last character is checked, so "" gives false and "a\" gives true.
			if (path.Length == 0) return false;
			else {
				char last = path[path.Length - 1];
				return last == '/' || last == '\\';
			}
		}
		
        public async Task F(JaJ stream) {
            // A stream set here replaces fileName as the input of a and vO. It also skips their
            // self-compression check and the archive.n call that takes its value from the file.
            inputStream = stream;
        }

        /// <summary>
        /// Compresses the file into the archive.
        /// </summary>
        public async Task a() {
            // The Unix path runs before the busy check, Nm and the skip callback, and does none of
            // them.
            if (compressionMethod == 1) {
                await compressUnixAsync();
                return;
            }

            if (F()) { X(125, "Component is busy."); }

            JaJ output = mui;
            Jfi archive = null;
            JaJ input = inputStream;

            try {
                // If Nm returns false, compression ends quietly without touching any stream.
                if (!Nm()) { return; }

                if (!muu.Equals("")) {
                    // filePath is "" for stream input, so the self-compression check can only
                    // match when the input is a file.
                    string archivePath = new Jox(muu).fv(), filePath = input == null ? new Jox(fileName).fv() : "";

                    // Make sure an archive is not being copied in to itself
                    if (archivePath.Equals(filePath)) {
                        X(112, "File cannot be compressed to itself.");
                    }
                }
                // A one-element array lets a(0, skip) hand a flag back to this method.
                bool[] skip = new bool[1];

                // if we ARE to be skipping this file...
                a(0, skip);
                if (skip[0]) { return; }

                // mut holds the expected total: the file length, or the stream's Qe(), or 0 when
                // Qe throws.
                if (input == null) {
                    mut = new Jox(fileName).S();
                }
                else {
                    try {
                        mut = input.Qe();
                    }
                    
                    catch (Exception) {
                        mut = 0L;
                    }
                }

                x = 2;

                // First open the archive file to be created/added to
                if (output == null) output = (muu.Equals("")) ? null : new Jad(muu);

                // Create the _archive object on top of the output stream
                archive = new Jfi(output, mue, r ? this : null);

                // Create input stream from file
                if (input == null) input = new Jaw(fileName);

                // The name is computed only when empty, so a name set earlier by the caller or by
                // M is kept.
                if (compressedName.Equals("")) compressedName = computeCompressedName();
                archive.i(fileComment); archive.E(compressedName);
                if (inputStream == null) archive.n(new Jox(fileName).t());

                archive.a(mur);

                byte[] buffer = new byte[JuS.mun];
                int count;
                // The loop ends at the end of the input or as soon as v becomes true. mus adds up
                // the bytes read so far for progress reports.
                while ((count = await input.k(buffer, 0, JuS.mun)) > 0 && !v)
                {
                    mus = mus + count;

                    // When r is true, this object was passed to Jfi in its place, and P is not
                    // called here.
                    if (!r) {
                        P(null, 0, muu, mus);
                    }

                    await archive.Al (buffer, 0, count);
                    await cT (0);
                }

                input.QN();
                archive.QN();
                // The output is closed when it was opened here (mui is null) or when mug asks for
                // it.
                if (mui == null || mug) output.QN();

                if (v && muf)
                {
                    new Jox (muu).M ();
                    // v is cleared after the interrupted-archive handling, so the next call does
                    // not start out flagged.
                    v = false;
                }

                x = 1;

                i(0);
                await cT (0);
            } catch (Exception ex) {
                // Closes every stream that was opened and ignores errors while closing, then hands
                // the original exception to t.
                try {
                    if (input != null) input.QN();
                    if (archive != null) archive.QN();
                    if (output != null) output.QN();

                    if (gzipInput != null) gzipInput.QN();
                }
                catch (Exception) {
                }
                t(ex);
            } finally {
                // x goes back to 1 on every path, including early returns and errors.
                x = 1;
            }
        }

        private async Task compressUnixAsync() {
            JaJ output = mui;
            // Failures to open are turned into Jqo codes: 112 for the archive and 111 for the
            // input file.
            if (output == null) {
                try {
                    output = new Jad(muu);
                }
                catch (IOException) {
                    throw new Jqo(112, "Unable to write to specified archive file.");
                }
            }

            JaJ input = inputStream;
            if (input == null) {
                try {
                    input = new Jaw(fileName);
                }
                catch (IOException) {
                    throw new Jqo(111, "File " + fileName + " not found.");
                }
            }

            try {
                try {
                    // The size read here lets LzwCodec report progress against a total, and 0 is
                    // used when the size cannot be read.
                    mut = input.Qe();
                }
                catch (Exception) {
                    mut = 0L;
                }

                await LzwCodec.CompressAsync(input, output, muo, mut);
            }
            catch (IOException ex) {
                throw new Jqo(150, ex.Message);
            }
            finally {
                // Unlike a, the output is closed even when it came from mui.
                try {
                    if (output != null) {
                        output.QN();
                    }
                    if (input != null) {
                        input.QN();
                    }
                }
                catch (IOException) {
                }
            }
        }

        /// <summary>
        /// Extracts all files of the archive.
        /// </summary>
        public async Task X() {
            ((JY) this).V();
            // With the Unix method, the whole archive becomes a single output file, so no member
            // loop is needed.
            if (compressionMethod == 1) {
                await decompressUnixAsync();
                return;
            }

            openInput();
            ((JY) this).V();

            try {
                // Each pass scans the next header with D and then extracts that member with t. The
                // loop stops when q reports that no member remains.
                while (q()) {
                    await D();
                    await t();
                }
            }
            catch (Jqo ex) {
                // A code 102 failure after at least one member was read is reported through E as
                // trailing data (code 154) instead of being thrown. On the first member it is
                // rethrown.
                if (memberIndex > 0 && ex.n() == 102) {
                    E("Trailing garbage data detected.", 154, memberIndex, "");
                }
                else {
                    throw;
                }
            }

            try {
                // The reader is closed at the end, and close errors are ignored.
                if (gzipInput != null) {
                    gzipInput.QN();
                }
            }
            catch (IOException) {
            }
        }

        /// <summary>
        /// Extracts the current file of the archive.
        /// </summary>
        public async Task t() {
            // v is cleared first, so an earlier interruption does not stop this extraction.
            v = false;
            if (F()) { X(125, "Component is busy."); }

            // At least one of the muj stream, the muu path or non-empty archiveBytes must be
            // present.
            if (muj == null && muu.Equals("") && (archiveBytes == null || archiveBytes.Length == 0)) {
                X(119, "A valid archive stream or filename must be specified.");
            }

            if (compressionMethod == 1) {
                await decompressUnixAsync();
                return;
            }

            try {
                mus = 0L;
                mut = new Jox(muu).S();

                openInput();
                // When the header was already read (scanned is true), this does nothing, so X's
                // own D call is not repeated.
                await D();

                x = 3;
                bool[] skip = new bool[1];
                // The skip callback receives the index of the member about to be extracted.
                a(memberIndex, skip);

                if (skip[0])
                {
                    // A skipped member is still read to its end, so the reader sits at the start
                    // of the next member.
                    await skipEntryAsync(gzipInput, 0);
                }
                else
                {
                    if (!s.Equals("")) new Jox(s).fd();
                    string path = s.Length > 0 ? s + fileName : fileName;
                    // When O returns false, the member's data is drained the same way as for a
                    // skipped member.
                    if (!(await O(path, compressedName, gzipInput, gzipInput.w(), 0, false, null)))
                    {
                        await skipEntryAsync(gzipInput, 0);
                    }
                }

                // The reader moves on to the next member only when no interruption happened. i
                // gets the old index, so the first member reports 0 and memberIndex becomes 1.
                if (!v)
                {
                    gzipInput.mQ();
                    gzipInput.i();
                    i(memberIndex++);
                    await cT (0);
                }

                x = 1;
                // Clearing scanned makes the next M read the next member's header.
                scanned = false;
            } catch (Exception ex) {
                try {
                    if (gzipInput != null) gzipInput.QN();
                }
                catch (Exception) {
                }
                t(ex);
            } finally {
                // The finally block sets x to 0, which overrides the 1 set on success.
                x = 0;
            }
		}

        /// <summary>
        /// Synchronous counterpart of t that uses M, U, skipEntry and D(0) in place of their
        /// awaited versions.
        /// </summary>
        public void H() {
            v = false;
            if (F()) { X(125, "Component is busy."); }

            if (muj == null && muu.Equals("") && (archiveBytes == null || archiveBytes.Length == 0)) {
                X(119, "A valid archive stream or filename must be specified.");
            }

            if (compressionMethod == 1) {
                // Unlike t, the Unix branch here comes after the source check.
                decompressUnix();
            }
            else {
                try {
                    mus = 0L;
                    mut = new Jox(muu).S();

                    openInput();
                    M();

                    x = 3;
                    bool[] skip = new bool[1];
                    a(memberIndex, skip);

                    if (skip[0]) {
                        // Drains the skipped member so the reader is left at the next member
                        // boundary.
                        skipEntry(gzipInput, 0);
                    }
                    else {
                        if (!s.Equals("")) new Jox(s).fd();
                        string path = s.Length > 0 ? s + fileName : fileName;
                        if (!U(path, compressedName, gzipInput, gzipInput.w(), 0, false, null)) {
                            skipEntry(gzipInput, 0);
                        }
                    }

                    if (!v) {
                        gzipInput.mQ();
                        gzipInput.i();
                        i(memberIndex++);
                        D(0);
                    }

                    x = 1;
                    scanned = false;
                } catch (Exception ex) {
                    try {
                        if (gzipInput != null) gzipInput.QN();
                    }
                    catch (Exception) {
                    }
                    t(ex);
                } finally {
                    x = 0;
                }
            }
        }

        /// <summary>
        /// mus is set from the reader's own position (Nl) instead of adding up counts, so progress
        /// matches the position in the archive. The loop stops early when v becomes true.
        /// </summary>
        private async Task skipEntryAsync(JaJ stream, int index) {
            byte[] buffer = new byte[JuS.mun];
            while ((await stream.k(buffer, 0, buffer.Length)) > 0 && !v)
            {
                mus = ((JfL)stream).Nl();
                await cT(0);
            }
        }

        private void skipEntry(JaJ stream, int index) {
            byte[] buffer = new byte[JuS.mun];
            // Synchronous version of skipEntryAsync, with the same stopping rules and progress
            // updates.
            while (stream.T(buffer, 0, buffer.Length) > 0 && !v) {
                mus = ((JfL)stream).Nl();
                D(0);
            }
        }
		
		// Scans the archive to determine the original filename and the decompressed size
        public async Task D() {
            // Runs the synchronous M with no await, so callers that await it still block while the
            // header is read.
            M();
		}
		
		// Scans the archive to determine the original filename and the decompressed size
        public void M() {
			if (F()) { X(125, "Component is busy."); }

            if (muj == null && muu.Equals("") && (archiveBytes == null || archiveBytes.Length == 0)) {
				X(119, "A valid archive filename must be specified.");
			}

			try {
				if (!scanned) {
					// The Unix method has no header, so the name comes from muu. For example,
					// "data.Z" becomes "data" and "data.bin" becomes "data.bin.uncompressed". With
					// only archiveBytes the name is "temp.uncompressed", and with no source at all
					// the method returns without setting scanned.
					if (compressionMethod == 1) {
						string name = "";
						if (muu.Equals("")) {
							if (archiveBytes == null || archiveBytes.Length == 0) {
								return;
							}
							name = "temp.uncompressed";
						}
						else {
							name = tw(muu);
							if (name.EndsWith(".Z", StringComparison.Ordinal)) {
								name = JqY.UO(name, 0, name.LastIndexOf(".Z", StringComparison.Ordinal));
							}
							else {
								name = name + ".uncompressed";
							}
						}

						// The same name serves as both the stored name and the output name.
						compressedName = name;
						fileName = name;
						scanned = true;
					}
					else {
						openInput();

						// When q is false, scanned is still set and the earlier names stay in
						// place.
						if (q()) {
                            gzipInput.C(mue);
							gzipInput.H();
							fileComment = gzipInput.j();
							compressedName = gzipInput.Y();
                            if (JqY.bL(compressedName) && suggestCompressedName) {
                                compressedName = computeCompressedName();
                            }
                            // Built after compressedName, because computeDecompressedName prefers
                            // that header name.
                            fileName = computeDecompressedName();
							fileSize = gzipInput.w();
						}

						scanned = true;
					}
				}
			}
			catch (IOException ex) {
                // After a read failure, the reader is closed and set to null, so the next
                // openInput starts from member 0.
                try {
			        if (gzipInput != null) gzipInput.QN();
                }
                catch (IOException) {
			    }
				gzipInput = null;
				throw new Jqo (ex);
			}
		}

        public async Task P() {
            // Returns every setting and all scan state to its defaults. NN also closes any open
            // reader.
            NN("");
            M(false);
            B(false);
            L("");
            k("");
            v = false;
            compressionMethod = 0;
            inputStream = null;
            archiveBytes = null;
            extraBytes = JY.bil;
            fileComment = "";
            fileName = "";
            compressedName = "";
            fileSize = 0L;
            scanned = false;
        }
		
		// Computes the name stored in the archive for the file being compressed.
        private string computeCompressedName() {
	
			// defaults
			string name = muu + ".zipped";
			// fileName wins when set. Otherwise a muu ending in ".gz" in any case loses that
			// suffix with its original case kept, so "Data.GZ" becomes "Data". The length check
			// above 4 leaves "a.gz" as "a.gz.zipped".
			if (!fileName.Equals("")) name = fileName;
			else if (muu.Length > 4) {
				string lower = muu.ToLower (System.Globalization.CultureInfo.InvariantCulture);
				if (lower.EndsWith (".gz", StringComparison.Ordinal)) name = JqY.UO (muu, 0, muu.Length - 3);
			}
		
			return tw(name);
		}
		
		// Computes the file name of the current archive member after decompression.
        private string computeDecompressedName() {
			// The header name wins when set. Otherwise, for "logs.gz", member 0 becomes "logs" and
			// member 2 becomes "logs.2". A muu of "x.tar" at member 1 falls back to
			// "x.tar.1.unzipped".
			string name = muu + "." + memberIndex.ToString () + ".unzipped";
			if (!compressedName.Equals("")) name = compressedName;
			else if (muu.Length > 4) {
				string lower = muu.ToLower (System.Globalization.CultureInfo.InvariantCulture);
				if (lower.EndsWith (".gz", StringComparison.Ordinal)) name = JqY.UO (muu, 0, muu.Length - 3) + (memberIndex > 0 ? "." + memberIndex.ToString() : "");
			}

			name = tw(name);
			
			return name;
		}

        /// <summary>
        /// Decompresses a Unix compress archive.
        /// </summary>
        private async Task decompressUnixAsync() {
            if (F())
            { X(125, "Component is busy."); }

            // Unlike t, a muj stream alone is not enough here. Either muu or archiveBytes must be
            // set.
            if (muu.Equals("") && (archiveBytes == null || archiveBytes.Length == 0))
            {
                X(119, "A valid archive filename must be specified.");
            }

            // When x is not 1, the scan runs first so that fileName is derived from muu before the
            // output file is created.
            if (x != 1)
            {
                await D();
            }

            JaJ input = null, output = null;
            bool closeInput = true;
            try
            {
                if (muj != null)
                {
                    // The caller's stream is closed afterwards only when muh is true.
                    input = muj; closeInput = muh;
                }
                else if (!muu.Equals(""))
                {
                    input = new Jaw(muu);
                }
                else
                {
                    input = new JaB(archiveBytes);
                }
                // Extraction writes to the output directory s followed by the derived fileName.
                output = new Jad(s + fileName);
            }
            catch (IOException)
            {
                // An IOException from opening either the input or the output is reported as code
                // 119.
                throw new Jqo(119, "Archive file " + muu + " was not found.");
            }

            try
            {
                try
                {
                    mut = input.Qe();
                }
                catch (Exception)
                {
                    mut = 0L;
                }

                await LzwCodec.DecompressAsync(input, output, muo, mut);
            }
            catch (IOException ex)
            {
                throw new Jqo(ex);
            }
            finally
            {
                try
                {
                    if (closeInput && input != null)
                    {
                        input.QN();
                    }
                    if (output != null)
                    {
                        output.QN();
                    }
                }
                catch (IOException)
                {
                }
            }
        }

        /// <summary>
        /// Synchronous counterpart of decompressUnixAsync, with the same source order, close rules
        /// and error codes.
        /// </summary>
        private void decompressUnix() {
            if (F()) { X(125, "Component is busy."); }

            if (muu.Equals("") && (archiveBytes == null || archiveBytes.Length == 0)) {
                X(119, "A valid archive filename must be specified.");
            }

            if (x != 1) {
                M();
            }

            JaJ input = null;
            JaJ output = null;
            bool closeInput = true;
            try {
                if (muj != null) {
                    input = muj;
                    closeInput = muh;
                }
                else if (!muu.Equals("")) {
                    input = new Jaw(muu);
                }
                else {
                    input = new JaB(archiveBytes);
                }
                output = new Jad(s + fileName);
            }
            catch (IOException) {
                throw new Jqo(119, "Archive file " + muu + " was not found.");
            }

            try {
                try {
                    mut = input.Qe();
                }
                catch (Exception) {
                    mut = 0L;
                }

                LzwCodec.Decompress(input, output, muo, mut);
            }
            catch (IOException ex) {
                throw new Jqo(ex);
            }
            finally {
                try {
                    if (closeInput && input != null) {
                        input.QN();
                    }
                    if (output != null) {
                        output.QN();
                    }
                }
                catch (IOException) {
                }
            }
        }

        /// <summary>
        /// Appends to archive.
        /// </summary>
        public async Task vO() {
            // Only the default method can append, and neither in-memory archives nor a missing
            // archive name are accepted.
            if (compressionMethod == 1)
            {
                throw new Jqo(702, "Append is not supported by the UnixCompress compression method.");
            }

            if (archiveBytes != null && archiveBytes.Length != 0)
            {
                X(121, "Append not supported for in-memory archives.");
            }
            if (muu.Length == 0)
            {
                X(119, "A valid archive filename must be specified.");
            }

            if (F()) { X(125, "Component is busy.");  }

            bool[] skip = new bool[1];
            // The skip callback runs before any stream is opened, so a skipped file leaves the
            // archive untouched.
            a(0, skip);

            // if we ARE to be skipping this file...
            if (skip[0]) { 
                return;
            }

            JaJ output = null;
            Jfi archive = null;
            JaJ input = inputStream;

            try
            {
                mus = 0L;
                if (!muu.Equals(""))
                {
                    string archivePath = new Jox(muu).fv();

                    string filePath = input == null ? new Jox(fileName).fv() : "";

                    // Make sure an archive is not being copied in to itself
                    if (archivePath.Equals(filePath))
                    {
                        X(112, "File cannot be compressed to itself.");
                    }
                }

                if (input == null)
                {
                    mut = new Jox(fileName).S();
                }
                else
                {
                    try
                    {
                        mut = input.Qe();
                    }
                    catch (Exception)
                    {
                        mut = 0L;
                    }
                }

                // From here until the finally block, x stays 2, which makes R and the busy checks
                // refuse other work.
                x = 2;

                // First open the archive file to be created/added to
                output = (muu.Equals("")) ? null : new Jad(muu, true);

                // Create the _archive object on top of the output stream
                archive = new Jfi(output, mue, r ? this : null);

                // Create input stream from file
                if (input == null)
                {
                    input = new Jaw(fileName);
                }

                // As in a, a name that is already set is kept, and a new one is computed only when
                // it is empty.
                if (compressedName.Equals(""))
                {
                    compressedName = computeCompressedName();
                }
                archive.i(fileComment);
                archive.E(compressedName);

                if (inputStream == null)
                {
                    archive.n(new Jox(fileName).t());
                }
                archive.a(mur);

                byte[] buffer = new byte[JuS.mun];
                int count;

                while ((count = await input.k(buffer, 0, JuS.mun)) > 0 && !v)
                {
                    mus = mus + count;

                    if (!r)
                        P(null, 0, muu, mus);

                    await archive.Al(buffer, 0, count);
                    await cT(0);
                }

                input.QN();
                archive.QN();

                // The output is always opened here, never taken from mui, so it is always closed.
                output.QN();

                if (v && muf)
                {
                    new Jox(muu).M();
                    v = false;
                }

                x = 1;

                i(0);
            }
            catch (Exception ex)
            {
                // Cleanup matches a: every stream opened is closed, close errors are ignored, and
                // the original error goes to t.
                try
                {
                    if (input != null) input.QN();
                    if (archive != null) archive.QN();
                    if (output != null) output.QN();

                    if (gzipInput != null) gzipInput.QN();
                }
                catch (Exception)
                {
                }
                t(ex);
            }
            finally
            {
                x = 1;
            }
        }
		
        protected internal override void Nh() {

            // The reader is set to null even when closing fails, and that failure is rethrown
            // wrapped in Jqo.
            if (gzipInput != null) {
                try {
                gzipInput.QN();
                } catch (Exception ex) {
                    throw new Jqo(ex);
                }
                finally
                {
                    gzipInput = null;
                }
            }

        }
	}

}
