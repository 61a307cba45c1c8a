/*
 * Keeps a list of Juf entries and drives how they are collected and extracted. The list is built
 * from file system paths and wildcard specs. An entry is excluded when its attributes overlap a
 * mask, when it matches a pattern list, or when it is the same path as muu. Extract and
 * ExtractAsync reset the counters, run the preparation hook, fill the selection array W and the
 * byte total mut, then call the per-entry Nm or NT implementation for each entry in v. Several
 * setters and entry points run the F() busy check first, and Nf() and NJ() put the settings back
 * to the constructor's defaults.
 */
using System;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;

namespace alviVia
{
		internal abstract class JuK: JuS
		{
			/// <summary>
			/// Recursion flag. When true, a wildcard scan adds and descends into directories,
			/// single-path adds recurse, and in a() a wildcard pattern can match files in
			/// subfolders of its directory. It starts true and the reset methods set it back to
			/// true.
			/// </summary>
			protected internal bool mtc;

			/// <summary>
			/// Extracts the entry at the given index synchronously; ExtractEntries calls it once
			/// for each entry it does not skip.
			/// </summary>
			protected internal abstract void Nm(int p0);

			/// <summary>
			/// Async counterpart of Nm(int), awaited by ExtractEntriesAsync.
			/// </summary>
			protected internal abstract Task NT(int p0);

			public abstract Task NT();

			public abstract void NO();

			/// <summary>
			/// Awaited by ExtractAsync before preparation, but only when base.x is not 1.
			/// </summary>
			public abstract Task Nv();

			/// <summary>
			/// Called by Extract before preparation, but only when base.x is not 1.
			/// </summary>
			public abstract void NU();

			/// <summary>
			/// Preparation hook that runs before the counters are reset and W is filled.
			/// </summary>
			protected internal abstract void Nd();

			protected internal abstract Task NG();

			/// <summary>
			/// Runs after all entries are processed; it is not reached when an exception aborts the
			/// run.
			/// </summary>
			protected internal abstract void Nr();

			protected internal static int mtd = 256;

			/// <summary>
			/// Extraction root. Nf(path) stores it with a trailing separator so entry names can be
			/// appended directly.
			/// </summary>
			protected internal string j = "";
			protected internal Joi v = new Joi();
			/// <summary>
			/// Selection flags kept in step with v. The array is grown to v.Count when too small
			/// but never shrunk, so it can be longer than v.
			/// </summary>
			protected internal bool[] W = new bool[0];
			/// <summary>
			/// Pipe-separated exclusion patterns.
			/// </summary>
			protected internal string mtb = "";
			/// <summary>
			/// Attribute bit mask; an entry whose attribute bits overlap it is excluded.
			/// </summary>
			protected internal int h = 0;
			private bool extractFilesOnly = false;
			public JuK (object parent) : base(parent)
			{
				J = true;
				mtc = true;
			}
			public virtual Joi NN()
			{
				return v;
			}

			/// <summary>
			/// Sets each entry's two long values to -1 through Y() and calls o() before the base
			/// gets the value. An IOException is handed to t(ex) instead of escaping.
			/// </summary>
			public override void NN(string value)
			{
				if (F()) {
					X(125, "Component is busy.");
				}
				try {
					Y();
					o();
					base.NN(value);
				} catch (IOException ex) {
					t(ex);
				}
			}

			protected internal void Y()
			{
				for (int index = 0; index < v.Count; index++)		{
					((Juf)v[index]).k(-1L);
					((Juf)v[index]).z(-1L);
				}
			}

			public void Nv(string value)
			{
				if (F()) {
					X(125, "Component is busy.");
				}
				mtb = value;
			}

			private void SetExcludedAttributes(int value)
			{
				if (F()) {
					X(125, "Component is busy.");
				}
				h = value;
			}

			/// <summary>
			/// Accepts a number parsed by JYd.k or a string of letters; any exception from the
			/// numeric parse falls through to the letter form. Letters are matched without regard
			/// to case and other characters are ignored. For example, "hr" becomes "HR" and sets
			/// 2|1 = 3.
			/// </summary>
			private void ParseExcludedAttributes(string value)
			{
				int flags;
				try {
					int numeric = JYd.k(value);
					SetExcludedAttributes(numeric);
					return;
				}
				catch (Exception) {
				}
				flags = 0;
				value = value.ToUpper(CultureInfo.InvariantCulture);
				if (!(value.IndexOf('H') == - 1)) {
					flags = (flags|2);
				}
				if (!(value.IndexOf('S') == - 1)) {
					flags = (flags|4);
				}
				if (!(value.IndexOf('A') == - 1)) {
					flags = (flags|32);
				}
				if (!(value.IndexOf('R') == - 1)) {
					flags = (flags|1);
				}
				SetExcludedAttributes(flags);
			}
			/// <summary>
			/// Inverse of the letter form: h = 3 gives "HR", and the letters always come in the
			/// order H, S, A, R. Bits other than 1, 2, 4 and 32 do not appear in the result.
			/// </summary>
			public string S()
			{
				string result = "";
				if ((h&2) == 2) {
					result = (result+"H");
				}
				if ((h&4) == 4) {
					result = (result+"S");
				}
				if ((h&32) == 32) {
					result = (result+"A");
				}
				if ((h&1) == 1) {
					result = (result+"R");
				}

				return result;
			}

			public bool X()
			{
				return extractFilesOnly;
			}
			public void NG(bool value)
			{
				extractFilesOnly = value;
			}
			public void Nr(bool value)
			{
				J = value;
			}
			public void Nx(bool value)
			{
				if (F()) {
					X(125, "Component is busy.");
				}
				mtc = value;
			}

			public bool u()
			{
				return mtc;
			}

			/// <summary>
			/// Stores z(path) as the root and appends mup when the given path does not already end
			/// in '/' or '\\'. An empty path gets no separator.
			/// </summary>
			public virtual void Nf(string path)
			{
				j = z(path);
				if (!path.Equals("") && !mI(path)) {
					j = (j+mup);
				}
			}

			/// <summary>
			/// Handles three named settings. mx() chooses between a read, which returns the current
			/// value as text, and a write, which returns "". Any other name is passed to the base.
			/// </summary>
			protected internal override async Task<string> U(Jqu setting)
			{
				if (setting.mQ("excludedattributes")) {
					if (setting.mx()) {
						return S();
					} else {
						ParseExcludedAttributes(setting.mp());
					}
				}
				else if (setting.mQ("GuiAvailable")) {
					if (setting.mx()) {
						return (O()).ToString();
					} else {
						O(setting.mh());
					}
				}
				else if (setting.mQ("ExtractFilesOnly")) {
					if (setting.mx()) {
						return (X()).ToString();
					} else {
						NG(setting.mh());
					}
				}
				else {
					return await base.U(setting);
				}
				return "";
			}

			/// <summary>
			/// When a real file is targeted (non-empty name, G set, no output), the name gets root
			/// j in front and goes to q first. If that path is already a directory, an entry whose
			/// name ends in "/" only gets its time set (when p is set) and counts as done, while a
			/// file entry raises error 112. Every other case goes to U, and an IOException is
			/// reported through t and yields false.
			/// </summary>
			protected internal bool t(string fileName, string entryName, JaJ data, long modified, int attributes, JaJ output)
			{
				if (!fileName.Equals("") && G && output == null) {
					fileName = (j+fileName);
					q(fileName);
					if (mK(fileName)) {
						if (!entryName.EndsWith("/", StringComparison.Ordinal)) {
							throw new Jqo( 112 , "Can't write file "+fileName+": a directory of that name already exists.");
						}

						if (p) {
							new Jox(fileName).B(modified);
						}

						return true;
					}

				}

				try {
					return U(fileName, entryName, data, modified, attributes, false, output);
				} catch (IOException ex) {
					t(ex);
				}

				return false;
			}

			/// <summary>
			/// Async mirror of t(...), delegating to O instead of U.
			/// </summary>
			protected internal async Task<bool> x(string fileName, string entryName, JaJ data, long modified, int attributes, JaJ output)
			{
				if (!fileName.Equals("") && G && output == null) {
					fileName = (j+fileName);
					q(fileName);
					if (mK(fileName)) {
						if (!entryName.EndsWith("/", StringComparison.Ordinal)) {
							throw new Jqo( 112 , "Can't write file "+fileName+": a directory of that name already exists.");
						}

						if (p) {
							new Jox(fileName).B(modified);
						}

						return true;
					}

				}

				try {
					return await O(fileName, entryName, data, modified, attributes, false, output);
				} catch (IOException ex) {
					t(ex);
				}

				return false;
			}

			/// <summary>
			/// An empty Ol() is never excluded. Otherwise the entry is excluded when its attributes
			/// overlap h, when its Ol() has the same fv() form as muu, or when it matches the mtb
			/// patterns with resolve on.
			/// </summary>
			protected internal bool NJ(int index)
			{
				if (((Juf)v[index]).Ol().Equals("")) {
					return false;
				} else if ((h&((Juf)v[index]).B()) != 0) {
					return true;
				} else {
					if (!muu.Equals("")) {
						string entryPath = new Jox(((Juf)v[index]).Ol()).fv();
						string archivePath = new Jox(muu).fv();
						if (entryPath.Equals(archivePath)) {
							return true;
						}

					}

					return a(((Juf)v[index]).Ol(), mtb, true);
				}

			}

			/// <summary>
			/// Returns true when the entry should be skipped. Entries with OK() data need a
			/// non-empty V() (error 124) and are never skipped. An empty name is skipped and a
			/// directory is kept. A file is test-opened for reading, and an IO or access failure is
			/// reported as error 111 and skipped.
			/// </summary>
			protected internal bool o(string fileName, int index)
			{
				if (((Juf)v[index]).OK() != null) {
					if (((Juf)v[index]).V().Length == 0) {
						throw new Jqo( 124 , "Must specify a compressed name when using the InputStream functionality.");
					}

					return false;
				}

				if (fileName.Equals("")) {
					return true;
				} else if (new Jox(fileName).fh()) {
					return false;
				} else {
					try {
						if (mum) {
							FileStream stream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read);
							stream.Close();
						} else {
							Jaw file = new Jaw(fileName);
							file.QN();
						}

					} catch (IOException) {
						E("Could not open file for read.", 111, index, fileName);
						return true;
					} catch (UnauthorizedAccessException) {
						E("Could not open file for read.", 111, index, fileName);
						return true;
					}

					return false;
				}

			}

			/// <summary>
			/// Fills missing V() names from tw(Ol()) and sets W from NJ. It adds to mut the size of
			/// each selected entry: the length of OK().a when that data is present, otherwise OO().
			/// It always returns true.
			/// </summary>
			protected internal bool D()
			{
				if (F()) {
					X(125, "Component is busy.");
				}
				o();
				mus = 0L;
				mut = 0L;
				if (W.Length < v.Count) {
					W = new bool[v.Count];
				}
				for (int index = 0; index < v.Count; index++) {
					if (((Juf)v[index]).V().Equals("")) {
						((Juf)v[index]).t(tw(((Juf)v[index]).Ol()));
					}
					bool excluded = NJ(index);
					W[index] = !excluded;
					if (!excluded) {
						if (((Juf)v[index]).OK() != null) {
							mut = (mut+((Juf)v[index]).OK().a.Length);
						} else {
							mut = (mut+((Juf)v[index]).OO());
						}

					}

				}

				return true;
			}
			/// <summary>
			/// D() runs only when the base check succeeds.
			/// </summary>
			protected internal override bool Nm()
			{
				if (F()) {
					X(125, "Component is busy.");
				}
				o();
				if (!base.Nm()) {
					return false;
				}

				return D();
			}

			/// <summary>
			/// Runs with base.x at 3 and leaves it at 1; the loop stops early once base.v is set.
			/// </summary>
			private void ExtractEntries(bool filtered)
			{
				base.x = 3;
				for (int index = 0; index < v.Count; index++) {
					if (base.v) {
						break;
					}

					// A one-element array lets a(index, skip) change the decision. When filtered
					// is false the start value is false and W is not read.
					bool[] skip = new bool[]{filtered ? !W[index] : false};
					// The containment check applies only when JqY.bL(j) is false and r is false.
					// An entry outside the root is reported as 136 and skipped.
					if (!JqY.bL(j) && !r) {
						if (!IsInsideExtractRoot(index)) {
							skip[0] = true;
							k("File has relative path outside the root folder.", 136, index, ((Juf)v[index]).Ol(), true);
						}

					}

					a(index, skip);
					if (skip[0]) {
					} else {
						// Entries that share bits with h are passed over here, before NO and i are
						// called.
						if ((((Juf)v[index]).B()&h) != 0) continue;
						NO(index);
						try {
							// In files-only mode, C is set to tw(Ol()) before extraction.
							if (X()) {
								((Juf)v[index]).C(tw(((Juf)v[index]).Ol()));
							}

							Nm(index);
						} catch (Jqo ex) {
							// base.x drops to 1 while E reports the failure and then goes back to
							// 3, so the loop moves on to the next entry.
							base.x = 1;
							E(ex.S(), ex.n(), index, ((Juf)v[index]).Ol());
							base.x = 3;
						}

						// i runs after every attempted entry, whether Nm succeeded or raised Jqo.
						i(index);
					}

				}

				base.x = 1;
			}

			/// <summary>
			/// Same steps as ExtractEntries, but awaits NT(index) instead of calling Nm(index).
			/// </summary>
			private async Task ExtractEntriesAsync(bool filtered)
			{
				base.x = 3;
				for (int index = 0; index < v.Count; index++) {
					if (base.v) {
						break;
					}

					bool[] skip = new bool[]{filtered ? !W[index] : false};
					if (!JqY.bL(j) && !r) {
						if (!IsInsideExtractRoot(index)) {
							skip[0] = true;
							k("File has relative path outside the root folder.", 136, index, ((Juf)v[index]).Ol(), true);
						}

					}

					a(index, skip);
					if (skip[0]) {
					} else {
						if ((((Juf)v[index]).B()&h) != 0) continue;
						NO(index);
						try {
							if (X()) {
								((Juf)v[index]).C(tw(((Juf)v[index]).Ol()));
							}

							await NT(index);
						} catch (Jqo ex) {
							base.x = 1;
							E(ex.S(), ex.n(), index, ((Juf)v[index]).Ol());
							base.x = 3;
						}

						i(index);
					}

				}

				base.x = 1;
			}

			/// <summary>
			/// Joins j and Ol() and asks B whether the result stays under j; a path for which
			/// JqY.bL is true is accepted without the check.
			/// </summary>
			private bool IsInsideExtractRoot(int index)
			{
				Juf entry = (Juf)v[index];
				string path = entry.Ol();
				if (!JqY.bL(path)) {
					path = (j+path);
					return B(j, path);
				} else {
					return true;
				}

			}

			/// <summary>
			/// Same containment test, applied to V() relative to ".".
			/// </summary>
			protected internal bool ms(int index)
			{
				Juf entry = (Juf)v[index];
				string path = entry.V();
				if (!JqY.bL(path)) {
					path = ("./"+path);
					return B(".", path);
				} else {
					return true;
				}

			}

			public static bool P()
			{
				return JY.H();
			}

			/// <summary>
			/// Compares the fv() forms as a prefix test, ignoring case when P() is true. The root
			/// gets a trailing separator so that, with forms "C:\out" and "C:\outside\x", the check
			/// fails: "C:\outside\x\" does not start with "C:\out\". The path gets a trailing
			/// separator too, so the root itself counts as inside. An IOException gives false.
			/// </summary>
			public static bool B(string root, string path)
			{
				Jox rootFile = new Jox(root);
				Jox pathFile = new Jox(path);
				try {
					string rootPath = rootFile.fv();
					if (rootPath.Length > 0 && rootPath[rootPath.Length - 1] != mup && rootPath[rootPath.Length - 1] != '/') {
						rootPath = (rootPath+mup);
					}
					string fullPath = (pathFile.fv()+mup);
					if (P()) {
						return fullPath.ToLower(CultureInfo.InvariantCulture).StartsWith(rootPath.ToLower(CultureInfo.InvariantCulture), StringComparison.Ordinal);
					}

					return fullPath.StartsWith(rootPath, StringComparison.Ordinal);
				} catch (IOException) {
					return false;
				}

			}

			/// <summary>
			/// Hook called just before each entry is extracted; it does nothing here.
			/// </summary>
			protected internal virtual void NO(int index)
			{
			}

			/// <summary>
			/// In filtered mode, W[i] is true only when V() matches filter and does not match mtb
			/// (both without resolve), and mut adds OO() for the selected entries only; otherwise
			/// every entry counts. Any exception clears v, calls o() and is passed to t, so a
			/// failed run leaves an empty list.
			/// </summary>
			private void Extract(bool filtered, string filter)
			{
				try {
					base.v = false;
					if (F()) {
						X(125, "Component is busy.");
					}

					if (!(base.x == 1)) {
						NU();
					}

					Nd();
					mus = 0L;
					mut = 0L;
					if (filtered) {
						if (W.Length < v.Count) {
							W = new bool[v.Count];
						}

						for (int index = 0; index < v.Count; index++) {
							W[index] = a(((Juf)v[index]).V(), filter, false) && !a(((Juf)v[index]).V(), mtb, false);
							if (W[index]) {
								mut = (mut+((Juf)v[index]).OO());
							}

						}

					} else {
						for (int index = 0; index < v.Count; index++) {
							mut = (mut+((Juf)v[index]).OO());
						}

					}

					ExtractEntries(filtered);
					Nr();
				} catch (Exception ex) {
					v.Clear();
					o();
					t(ex);
				}

			}

			/// <summary>
			/// Async form of Extract, using Nv, NG and ExtractEntriesAsync.
			/// </summary>
			private async Task ExtractAsync(bool filtered, string filter)
			{
				try {
					base.v = false;
					if (F()) {
						X(125, "Component is busy.");
					}

					if (!(base.x == 1)) {
						await Nv();
					}

					await NG();
					mus = 0L;
					mut = 0L;
					if (filtered) {
						if (W.Length < v.Count) {
							W = new bool[v.Count];
						}

						for (int i = 0; i < v.Count; i++) {
							W[i] = a(((Juf)v[i]).V(), filter, false) && !a(((Juf)v[i]).V(), mtb, false);
							if (W[i]) {
								mut = (mut+((Juf)v[i]).OO());
							}

						}

					} else {
						for (int i = 0; i < v.Count; i++) {
							mut = (mut+((Juf)v[i]).OO());
						}

					}

					await ExtractEntriesAsync(filtered);
					Nr();
				} catch (Exception ex) {
					v.Clear();
					o();
					t(ex);
				}

			}

			public virtual async Task B()
			{
				await ExtractAsync(false, "");
			}

			public virtual void a()
			{
				Extract(false, "");
			}

			/// <summary>
			/// Async filtered extraction; filter is a pipe-separated pattern list.
			/// </summary>
			public virtual async Task mc(string filter)
			{
				await ExtractAsync(true, filter);
			}

			/// <summary>
			/// Skipped when the fv() form of the path equals that of muu or is already in added. A
			/// directory with an empty name gets no entry of its own but can still be descended,
			/// and directory names get a trailing '/'. Children are joined through AppendSeparator:
			/// path "src" with name "" gives child name "a.cs". A null child list ends the
			/// recursion.
			/// </summary>
			protected internal void w(string path, string name, Joi added, Jox file, bool isDirectory, bool recurse)
			{
				if (file == null) {
					file = new Jox(path);
					isDirectory = file.fh();
				}

				string fullPath = file.fv();
				if (!muu.Equals("")) {
					string archivePath = new Jox(muu).fv();
					if (fullPath.Equals(archivePath)) {
						return;
					}

				}

				if (added.Contains(fullPath)) {
				} else {
					if (!isDirectory || name.Length > 0) {
						Nx();
						if (isDirectory && !mI(name)) {
							name = (name+"/");
						}

						((Juf)v[v.Count - 1]).t(name);
						((Juf)v[v.Count - 1]).C(path);
						int attributes = Y(file, isDirectory);
						((Juf)v[v.Count - 1]).L(new JYd(attributes).Y());
					}

					if (isDirectory & recurse) {
						Jox directory = file.fO();
						string[] children = directory.fK();
						if (children == null) {
							return;
						}

						for (int index = 0; index < children.Length; index++) {
							string childPath = (AppendSeparator(path)+children[index]);
							string childName = (AppendSeparator(name)+children[index]);
							w(childPath, childName, added, null, false, recurse);
						}

					}

				}

			}

			/// <summary>
			/// Appends an empty Juf. w then fills in the last element, so an override must also
			/// append at the end of v.
			/// </summary>
			protected internal virtual void Nx()
			{
				v.Add(new Juf());
			}

			/// <summary>
			/// An empty value stays empty, so top-level names carry no leading separator.
			/// </summary>
			private static string AppendSeparator(string path)
			{
				if (path.Length == 0) {
					return "";
				} else {
					char last = path[path.Length - 1];
					if (last == mup || last == '/') {
						return path;
					} else {
						return (path+mup);
					}

				}

			}
			/// <summary>
			/// Scans one directory, using "." when none is given, and adds files whose names match
			/// pattern. Subdirectories are considered only when mtc is true: each is added if it
			/// matches and then scanned with prefix plus its name and "/". Setting base.v stops the
			/// scan.
			/// </summary>
			protected internal void Y(string pattern, string directory, string prefix, Joi added)
			{
				if (directory.Equals("")) {
					directory = ".";
				}

				Jox dir = new Jox(directory).fO();
				string[] entries = dir.fK();
				string path = "";
				if (entries == null) {
					return;
				}

				for (int index = 0; index < entries.Length; index++) {
					if (base.v) {
						return;
					}

					D(0);
					path = directory;
					char last = directory[directory.Length - 1];
					if (last != mup && !(last == '/')) {
						path = (path+mup);
					}

					path = (path+entries[index]);
					Jox entry = new Jox(path);
					bool isDirectory = entry.fh();
					if (isDirectory) {
						if (mtc) {
							if (w(entries[index], pattern)) {
								w(path, (prefix+entries[index]+"/"), added, entry, isDirectory, false);
							}

							Y(pattern, path, (prefix+entries[index]+"/"), added);
						}

					} else {
						if (w(entries[index], pattern)) {
							w(path, (prefix+entries[index]), added, entry, isDirectory, false);
						}

					}

				}

			}
			/// <summary>
			/// A spec without wildcard characters is added directly and recurses when mtc is set;
			/// otherwise tt(spec) is scanned with tw(spec) as the pattern.
			/// </summary>
			protected internal void V(string spec, Joi added)
			{
				if (!mQ(spec)) {
					w(tx(spec), tw(tx(spec)), added, null, false, mtc);
				} else {
					Y(tw(spec), tt(spec), "", added);
				}

			}

			/// <summary>
			/// Collects the fv() forms of every current Ol(), so repeated adds skip paths already
			/// present.
			/// </summary>
			private Joi GetAddedPaths()
			{
				Joi paths = new Joi();
				for (int index = 0; index < v.Count; index++) {
					paths.Add(new Jox(((Juf)v[index]).Ol()).fv());
				}

				return paths;
			}

			/// <summary>
			/// Adds each trimmed entry of a pipe-separated list; for example, "a.txt | docs\*.log"
			/// gives two specs. If base.v is set, the loop stops and everything is reset with Nf().
			/// </summary>
			public async Task mA(string files)
			{
				if (F()) {
					X(125, "Component is busy.");
				}
				try {
					o();
					Joi added = GetAddedPaths();
					Joh tokens = new Joh(files, "|");
					while (tokens.i() && !base.v) {
						V(tokens.E().Trim(), added);
					}

					if (base.v) {
						await Nf();
					}

				} catch (IOException ex) {
					t(ex);
				}

			}

			/// <summary>
			/// Sync form of mA, which resets with NJ() instead.
			/// </summary>
			public void mW(string files)
			{
				if (F()) {
					X(125, "Component is busy.");
				}
				try {
					o();
					Joi added = GetAddedPaths();
					Joh tokens = new Joh(files, "|");
					while (tokens.i() && !base.v) {
						V(tokens.E().Trim(), added);
					}

					if (base.v) {
						NJ();
					}

				} catch (IOException ex) {
					t(ex);
				}

			}

			/// <summary>
			/// Empties the list and the root, clears the excluded attributes and patterns, sets J
			/// and mtc to true and clears base.v.
			/// </summary>
			public virtual async Task Nf()
			{
				NN("");
				v.Clear();
				SetExcludedAttributes(0);
				M(false);
				B(false);
				Nv("");
				Nf("");
				Nr(true);
				Nx(true);
				k("");
				base.v = false;
			}

			/// <summary>
			/// Same reset as Nf(), without awaiting.
			/// </summary>
			public virtual void NJ()
			{
				NN("");
				v.Clear();
				SetExcludedAttributes(0);
				M(false);
				B(false);
				Nv("");
				Nf("");
				Nr(true);
				Nx(true);
				k("");
				base.v = false;
			}

			/// <summary>
			/// The state is reset before the base receives the value.
			/// </summary>
			public override void m(bool value)
			{
				NJ();
				base.m(value);
			}
			/// <summary>
			/// Returns true when path matches any non-empty entry of patterns. With resolve on, the
			/// directory parts of both the pattern and the path are replaced by their fv() forms
			/// plus a separator, and a pattern whose resolution throws IOException is skipped.
			/// </summary>
			protected internal bool a(string path, string patterns, bool resolve)
			{
				Joh tokens = new Joh(patterns, "|");
				while (tokens.i()) {
					string pattern = tokens.E().Trim();
					if (pattern.Length == 0) {
						continue;
					}

					if (resolve) {
						if (!tt(pattern).Equals("")) {
							try {
								string patternDir = new Jox(tt(pattern)).fv();
								if (!mI(patternDir)) {
									patternDir = (patternDir+mup);
								}

								pattern = (patternDir+tw(pattern));
							} catch (IOException) {
								continue;
							}

						}

						if (!tt(path).Equals("")) {
							try {
								string pathDir = new Jox(tt(path)).fv();
								if (!mI(pathDir)) {
									pathDir = (pathDir+mup);
								}

								path = (pathDir+tw(path));
							} catch (IOException) {
								continue;
							}

						}

					}

					if (M(path, pattern)) {
						return true;
					}

					// A pattern ending in a separator matches what lies under that folder. For
					// example, "docs/" matches "docs/a.txt" through its leading pattern-length
					// part, and matches "docs" itself by trying the path with either separator
					// added.
					if (mI(pattern)) {
						if (!(pattern.Length > path.Length)) {
							if (M(JqY.UO(path, 0, pattern.Length), pattern)) {
								return true;
							}

						} else {
							if (!mI(path)) {
								if (M(path+"\\", pattern) || M(path+"/", pattern)) {
									return true;
								}

							}

						}

					}

					// When the pattern has a directory part, the directories must be equal; or,
					// when mtc is set and the pattern has wildcards, the path's directory may
					// start with the pattern's. Then the name parts are wildcard-matched. Without
					// a directory part, only a pattern containing wildcards is tested against the
					// path's name.
					string patternName = tw(pattern);
					if (!patternName.Equals(pattern)) {
						if (M(tt(pattern), tt(path)) || (mtc && X(tt(path), tt(pattern)) && mQ(pattern))) {
							string name = tw(path);
							if (name.Length > 0) if (w(name, patternName)) {
								return true;
							}

						}

					} else {
						if (mQ(pattern) && w(tw(path), pattern)) {
							return true;
						}

					}

				}

				return false;
			}

			/// <summary>
			/// Tests equality after mapping mup to '/', ignoring case unless muq is set.
			/// </summary>
			protected internal bool M(string first, string second)
			{
				first = first.Replace(mup, '/');
				second = second.Replace(mup, '/');
				if (!muq) {
					first = first.ToUpper(CultureInfo.InvariantCulture);
					second = second.ToUpper(CultureInfo.InvariantCulture);
				}

				return first.Equals(second);
			}
			/// <summary>
			/// Prefix test with the same case rule; separators are not mapped.
			/// </summary>
			protected internal bool X(string value, string prefix)
			{
				if (!muq) {
					value = value.ToUpper(CultureInfo.InvariantCulture);
					prefix = prefix.ToUpper(CultureInfo.InvariantCulture);
				}

				return value.StartsWith(prefix, StringComparison.Ordinal);
			}

			/// <summary>
			/// Wildcard match through JoM.n, ignoring case unless muq is set.
			/// </summary>
			protected internal bool w(string name, string pattern)
			{
				if (!muq) {
					name = name.ToUpper(CultureInfo.InvariantCulture);
					pattern = pattern.ToUpper(CultureInfo.InvariantCulture);
				}

				return JoM.n(name, pattern);
			}

			/// <summary>
			/// '?' or '*' anywhere counts as a wildcard, and so does '[' unless a backslash comes
			/// right before it: "a[1].txt" is a pattern, "a\[1].txt" is not.
			/// </summary>
			protected internal bool mQ(string value)
			{
				for (int index = 0; index < value.Length; index++) {
					char current = value[index];
					if (current == '?' || current == '*') {
						return true;
					} else if (current == '[') {
						if (index == 0 || !(value[index - 1] == '\\')) {
							return true;
						}

					}

				}

				return false;
			}
			/// <summary>
			/// Uses fh(), the same test that sets isDirectory elsewhere.
			/// </summary>
			protected internal bool mK(string path)
			{
				return new Jox(path).fh();
			}

			/// <summary>
			/// True when the path ends in either separator; an empty path gives false.
			/// </summary>
			protected internal bool mI(string path)
			{
				if (path.Length == 0) return false; else {
					char last = path[path.Length - 1];
					return last == '/' || last == '\\';
				}

			}

			protected internal override bool Np()
			{
				return true;
			}
		}
	}
