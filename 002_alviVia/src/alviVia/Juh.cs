/*
 * Compresses single files and walks archives entry by entry on top of JuS. CompressFile reads
 * curFile, or a stream the caller supplies, in JuS.mun-sized chunks and feeds a Jui compressor.
 * The entry methods instead open a JuN stream from muj or the muu filename and pass each entry to
 * the base writer under a name built by GetEntryName. archiveStream, archiveStarted and fileCount
 * are shared across calls, and R or V must start the archive before D or k handle an entry. x is 2
 * while compressing, 3 during an entry and 1 afterwards.
 */
using System;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;

namespace alviVia {
	/// <summary>
	/// Creates new archives and add files to existing archives.
	/// </summary>
	internal sealed class Juh : JuS, JfC {
		private int fileCount = 0;
		/// <summary>
		/// Default block size handed to the Jui compressor; i restores it to 9.
		/// </summary>
		private int blockSize = 9;
		private bool archiveStarted = false;
		private bool mergeExtractedData = false;
		private string curFile = "";
		private string baseDir = "";

		private JaJ inputStream = null;
		private JuN archiveStream = null;
		private byte[] defaultData = JY.bil;


		/// <summary>
		/// owner is kept in muo only when it is a JfK; any other object is ignored.
		/// </summary>
		public Juh(Object owner, Object continuation) : base(continuation) {
			if (owner is JfK) {
				muo = (JfK)owner;
			}
		}

		/// <summary>
		/// Each recognised key reads or writes one setting. When mx() is true the current value
		/// comes back as a string; otherwise the setting is assigned and "" is returned. Unknown
		/// keys fall through to the base class.
		/// </summary>
		protected internal override async Task<String> U(Jqu config) {
			if (config.mQ("writetoprogressevent")) {
				if (config.mx()) return base.D().ToString();
				B(config.mh());
				return "";
			}
			if (config.mQ("BlockSize")) {
				if (config.mx()) return blockSize.ToString();
				blockSize = config.mZ();
				return "";
			}
			if (config.mQ("MergeExtractedData")) {
				if (config.mx()) return mergeExtractedData.ToString();
				mergeExtractedData = config.mh();
				return "";
			}
			return await base.U(config);
		}

		public void S(String newCurFile) {
			if (base.x == 2) base.X(125, "Component is busy.");
			curFile = z(newCurFile);
		}

		public async Task D(JaJ newInputSt) {this.inputStream = newInputSt;}

		/// <summary>
		/// Changing the archive source closes any open archiveStream through Nh, so the next
		/// OpenArchive builds a stream from the new source.
		/// </summary>
		public override void NN(String value) {
			base.NN(value);
			this.Nh();
		}

		public override async Task Nv(JaJ value) {
			muj = value;
			Nh();
		}

		public override void NU(JaJ value) {
			muj = value;
			this.Nh();
		}

		/// <summary>
		/// The base directory to include with the filenames.
		/// </summary>
		public void o(String newBDir) {
			// The separator test uses the raw argument, not the value z returns. For example,
			// "out" becomes "out" followed by JuS.mup, while "out/" is kept as is.
			baseDir = z(newBDir);
			if (!newBDir.Equals("") && !EndsWithSeparator(newBDir))
				baseDir += JuS.mup;
		}

		/// <summary>
		/// Creates an archive.
		/// </summary>
		public async Task M() {
			if (F()) {
				X(125, "Component is busy.");
			}

			this.v = false;
			await CompressFile(false);
		}

		public async Task w() {
			if (F()) {
				X(125, "Component is busy.");
			}

			v = false;
			await CompressFile(true);
		}

		/// <summary>
		/// Processes every remaining entry: each pass restarts the archive with R and handles one
		/// entry with D, until n reports no more. The final close swallows any error.
		/// </summary>
		public async Task B() {
			base.V();
			OpenArchive();
			base.V();
			v = false;
			while (n()) {
				await R();
				await D();
			}
			try {
				if (archiveStream != null) archiveStream.QN();
			}
			catch (Exception) {}
		}

		public async Task D() {
			if (F()) {
				X(125, "Component is busy.");
			}

			v = false;
			await R();
			await ArchiveEntryAsync();
			// If more data remains, x is set to 0 so the caller can continue; otherwise x becomes
			// 1 and the stream is closed.
			if (n()) {
				base.x = 0;
			}
			else 
			{
				base.x = 1;
				if (archiveStream != null) archiveStream.QN();
			}
		}

		/// <summary>
		/// Synchronous form of D. It uses V to start the archive and ArchiveEntry for the entry.
		/// </summary>
		public void k() {
			if (F()) {
				X(125, "Component is busy.");
			}

			this.v = false;
			V();
			this.ArchiveEntry();
			if (n()) {
				base.x = 0;
			}
			else
			{
				base.x = 1;
				if (archiveStream != null) archiveStream.QN();
			}
		}

		public async Task i() {
			NN("");
			M(false);
			B(false);
			o("");
			k("");
			v = false;
			archiveStarted = false;
			fileCount = 0;
			inputStream = null;
			curFile = "";
			blockSize = 9;
			defaultData = JY.bil;
		}

		/// <summary>
		/// Always clears archiveStream, even when closing it fails. The close error is rethrown
		/// wrapped in Jqo.
		/// </summary>
		protected internal override void Nh() {
			if (archiveStream != null) {
				try {
					archiveStream.QN();
				}
				catch (Exception ex) {
					throw new Jqo(ex);
				}
				finally {
					archiveStream = null;
				}
			}
		}

		/// <summary>
		/// Opening failures are swallowed here, so this returns false both when no source is set
		/// and when the open fails.
		/// </summary>
		public bool n() {
			try {
				OpenArchive();
			}
			catch (Jqo) {}
			return archiveStream != null ? archiveStream.E() : false;
		}

		public async Task R() {
			if (F()) {
				X(125, "Component is busy.");
			}
			if (muj == null && muu.Equals("")) {
				X(119, "A valid archive filename must be specified.");
			}
			// The archive is started only once until an entry resets archiveStarted. On a Jqo
			// failure the stream is closed only when this class opened it from a file (muj is
			// null); a caller-supplied stream is just dropped.
			if (!archiveStarted) {
				try{
					OpenArchive();
					if (n()) {
						archiveStream.q();
					}
					archiveStarted = true;
				}
				catch (Jqo ex) {
					if (archiveStream != null) {
						if (muj == null) {
							archiveStream.QN();
						}
						archiveStream = null;
					}
					throw ex;
				}
			}
		}

		public void V() {
			if (F()) {
				X(125, "Component is busy.");
			}
			if (muj == null && muu.Equals("")) {
				X(119, "A valid archive filename must be specified.");
			}
			if (!archiveStarted) {
				try{
					OpenArchive();
					if (n()) {
						archiveStream.q();
					}
					archiveStarted = true;
				}
				catch (Jqo ex) {
					if (archiveStream != null) {
						if (muj == null) {
							archiveStream.QN();
						}
						archiveStream = null;
					}
					throw ex;
				}
			}
		}

		public void AQ(byte[] dataBlock, int offset, int length) { 
			P(dataBlock, length, muu, mus);
		}

		/// <exclude/>
		private async Task CompressFile(bool append) {
			// mus counts bytes read so far and is reported through P as progress.
			mus = 0;
			JaJ input = inputStream;
			JaJ output = mui;
			Jui compressor = null;
			try {
				bool[] skip = new bool[1];
				// a may set skip[0] to cancel the work before anything is opened.
				a(0, skip);
				if (skip[0]) return;

				CheckNotCompressingToSelf(append);
				if (input == null) input = new Jaw(curFile);
				mut = input.Qe();
				base.x = 2;
				if (output == null) {
					output = muu.Equals("") ? null : new Jad(muu, append);
				}
				compressor = new Jui(output, blockSize, r ? this : null);
				byte[] buffer = new byte[JuS.mun];
				int read;
				// Stops on end of input or when v becomes true partway through.
				while ((read = await input.k(buffer, 0, JuS.mun)) > 0 && !v) {
					mus += read;
					if (!r) {
						P(null, 0, muu, mus);
					}
					compressor.S(buffer, 0, read);
					await cT(0);
				}
				input.QN();
				compressor.w();
				// The output is closed when this method created it, or when mug is set for a
				// caller-supplied stream.
				if (mui == null || mug) {
					if (output != null) output.QN();
				}
				if (v && muf) {
					new Jox(muu).M();
					v = false;
				}
				i(0);
				await cT(0);
			}
			catch (Exception ex) {
				try {
					if (input != null) input.QN();
					if (output != null) output.QN();
					if (compressor != null) compressor.w();
				} catch (Exception) {}

				this.t(ex);
			}
			finally {
				base.x = 1;
			}
		}

		/// <exclude/>
		private void ArchiveEntry() {
			if (muj == null && muu.Equals("")) {
				X(119, "A valid archive stream or filename must be specified.");
			}
			// curFile is temporarily replaced by the entry name and restored in finally, whatever
			// the outcome.
			String savedFile = curFile;
			String s = GetEntryName();
			curFile = s;
			try {
				mus = 0;
				OpenArchive();
				mut = archiveStream.a();
				if (n()) {
					archiveStream.n(false);
				}
				base.x = 3;
				bool[] skipFlag = new bool[1];
				String previousFile = curFile;
				// The handler may change curFile; if it does, the entry name is rebuilt from the
				// new value.
				a(fileCount, skipFlag);
				if(!JqY.KQ(curFile, previousFile))
					s = GetEntryName();
				bool skip = skipFlag[0];
				// A skipped or refused entry is still read to the end so the stream moves past it.
				if (skip) {
					DrainArchive();
				}
				else 
				if(!U(s, s, archiveStream, Jog.n(DateTime.Now.Ticks), 0, fileCount != 0 && mergeExtractedData, null /*InputStream*/))
					DrainArchive();

				if (!v && !skip) {
					this.i(fileCount);
					D(0);
				}
				// fileCount grows even for skipped entries, so later names still get the matching
				// N_ prefix.
				fileCount++;
			}
			catch (Exception ex) {
				try {
					if (archiveStream != null) archiveStream.QN();
					archiveStream = null;
				} catch(Exception) {}

				this.t(ex);
			}
			finally {
				curFile = savedFile;
				base.x = 1;
				// Clearing archiveStarted makes the next R or V call start the archive again.
				archiveStarted = false;
			}
		}

		/// <exclude/>
		private async Task ArchiveEntryAsync() {
			if (muj == null && muu.Equals("")) {
				X(119, "A valid archive stream or filename must be specified.");
			}
			String savedFile = curFile;
			String s = GetEntryName();
			curFile = s;
			try {
				mus = 0;
				OpenArchive();
				mut = archiveStream.a();
				if (n()) {
					archiveStream.n(false);
				}
				base.x = 3;
				bool[] skipFlag = new bool[1];
				String previousFile = curFile;
				a(fileCount, skipFlag);
				if(!JqY.KQ(curFile, previousFile))
					s = GetEntryName();
				bool skip = skipFlag[0];
				if (skip) {
					DrainArchive();
				}
				else 
				if(! await O(s, s, archiveStream, Jog.n(DateTime.Now.Ticks), 0, fileCount != 0 && mergeExtractedData, null /*InputStream*/))
					DrainArchive();

				if (!v && !skip) {
					this.i(fileCount);
					await cT(0);
				}
				fileCount++;
			}
			catch (Exception ex) {
				try {
					if (archiveStream != null) archiveStream.QN();
					archiveStream = null;
				} catch(Exception) {}

				this.t(ex);
			}
			finally {
				curFile = savedFile;
				base.x = 1;
				archiveStarted = false;
			}
		}


		/// <exclude/>
		private bool EndsWithSeparator(String s) {
			if(s.Length == 0) return false;
			char c = s[s.Length - 1];
			return c == '/' || c == '\\';
		}
		

		// validate that we aren't archiving to ourselves.
		private void CheckNotCompressingToSelf(bool append) {
			// only necessary when not in stream mode.
			if (!muu.Equals("")) {
				// A new archive name may be replaced by B before the paths are compared. When
				// inputStream is set, the source path is "".
				if (!append) {
					String[] names = {muu};
					B(names, 0, false);
					muu = names[0];
				}
				String archivePath = new Jox(muu).fv();
				String sourcePath = (inputStream == null) ? new Jox(curFile).fv() : "";
				if (archivePath.Equals(sourcePath))
					X(112, "File cannot be compressed to itself.");
			}
		}

		/// <summary>
		/// Reads the stream until Ql returns -1. It does nothing when no stream is open.
		/// </summary>
		private void DrainArchive() {
			if (archiveStream != null) {
				while (true) {
					if (archiveStream.Ql() == -1) {
						break;
					}
				}
			}
		}

		private void OpenArchive() {
			// A stream already open is reused. Otherwise one is built from muj, or from the file
			// named by muu; with neither source set, archiveStream stays null.
			if (archiveStream == null) {
				try {
					if (muj != null) {
						archiveStream = new JuN(muj);
						archiveStream.S(muh);
					}
					else if (muu.Length > 0) {
						Jox archiveFile = new Jox(muu);
						archiveStream = new JuN(new Jaw(muu), archiveFile.S());
					}
				}
				catch (IOException ex) {
					try {
						if (archiveStream != null) {
							archiveStream.QN();
						}
					}
					catch (Exception exIgnored) {}
					finally {
						// Any IOException during opening reaches the caller as Jqo, after a
						// best-effort close.
						throw new Jqo(ex);
					}
				}
				// Only a newly created stream resets the entry counter and the started flag.
				fileCount = 0;
				archiveStarted = false;
			}
		}

		// Retrieves the actual filename to be used when archiving. This may or may not be "curFile".
		private String GetEntryName() {
			if(baseDir.Length == 0 && curFile.Length == 0) return "";

			String s = "";

			if(baseDir.Length > 0) {
				q(baseDir);
				s = baseDir;
			}

			String file = tt(curFile);

			// With no base directory, curFile is used unchanged. Otherwise the name comes from tw
			// of curFile (stream case) or of muu, with a trailing ".bz2" of any case cut. From the
			// second entry on, a counter prefix is added unless merging. For example, with baseDir
			// "out/", fileCount 2 and tw giving "log", the name is "out/2_log".
			if (baseDir.Length == 0 && curFile.Length > 0) {
				s += curFile;
			} else {
				bool isInStream = file.Length == 0 && curFile.Length > 0;
				String path = tw(isInStream ? curFile : muu);
				if(path.ToLower(CultureInfo.InvariantCulture).EndsWith(".bz2", StringComparison.Ordinal)) {
						path = JqY.UO(path, 0, path.Length - 4);
				}
				if (fileCount > 0 && !isInStream && !mergeExtractedData)
					s = s + fileCount.ToString() + "_";
				s += path;
			}

			if(s.Length == 0)
				s = "noname";

			return s;
		}
	}
}
