/*
 * Keeps an archive's entry list and runs the operations over it: building the list from disk paths
 * and wildcard patterns, choosing which entries an operation includes, and extracting them.
 * Entries live in G. Both n() and DoExtract fill the parallel flag array xmf and add up bytes in
 * xmw. ExtractEntries then walks G and skips entries that are unflagged, that carry an attribute
 * bit from A, or, in some cases, that resolve outside v. Subclasses supply the per-entry work
 * through rN and the xy, xe and xl hooks that DoExtract calls around that loop. Pattern tests go
 * through WZ, which splits '|' lists and compares with S, B and Y, folding case when erx.y is
 * false.
 */
namespace alviVia
{
    using System;
    /// <summary>
    /// Abstract base class for archive implementations.
    /// </summary>
    internal abstract class erg : erx
    {
        /// <summary>
        /// Prefix joined to relative entry paths in k and IsInsideBaseDir; E stores it with a
        /// trailing separator unless the given path is empty.
        /// </summary>
        protected internal string v = "";
        /// <summary>
        /// Every element is cast to erN wherever it is read, so anything added through xN must be
        /// an erN.
        /// </summary>
        protected internal Bha G = new Bha();
        /// <summary>
        /// One include flag per entry for the current operation; it is regrown only when shorter
        /// than G, never shrunk, so it can hold more slots than there are entries.
        /// </summary>
        protected internal bool[] xmf = new bool[0];
        /// <summary>
        /// '|' separated exclusion patterns, read by B(int) with directory resolution and by subset
        /// extraction without it.
        /// </summary>
        protected internal string xmg = "";
        /// <summary>
        /// Bit mask of excluded attributes; an entry whose xv() shares any bit with it is skipped
        /// both by B(int) and inside ExtractEntries.
        /// </summary>
        protected internal int A = 0;
        private bool extractFilesOnly = false;
        /// <summary>
        /// When true, directory arguments are added recursively by n and Y, and WZ lets a wildcard
        /// pattern's directory act as a prefix.
        /// </summary>
        protected internal bool xmi = true;

        /// <summary>
        /// Called by ExtractEntries once for each kept entry, after aW and, when w() is true, after
        /// the entry's E value has been replaced.
        /// </summary>
        protected internal abstract void rN(int index);

        public abstract void xI();

        public abstract void xy();

        /// <summary>
        /// Runs at the start of every extraction, before xmv and xmw are zeroed and the entries are
        /// selected.
        /// </summary>
        protected internal abstract void xe();

        /// <summary>
        /// Runs after ExtractEntries returns; an exception thrown earlier skips it.
        /// </summary>
        protected internal abstract void xl();

        /// <exclude />
        public erg(
            object owner) : base(owner)
        {
            // e starts true; g(bool) changes it and R sets it back to true.
            e = true;
        }

        /// <summary>
        /// Get information about files in the archive.
        /// </summary>
        /// <returns>The information about files in the archive.</returns>
        public virtual Bha xQ()
        {
            // Returns the live list itself, so changes a caller makes to it affect every later
            // operation.
            return G;
        }

        /// <exclude />
        public override void
            rl(string
                path)
        {
            // Raises error 125 when t() is true, before any entry is touched.
            if (t()) o(125, "Component is busy.");
            try
            {
                // Every entry's two size values are set to -1 before the base class handles the
                // new path.
                a();
                base.o();
                base.rl(path);
            }
            catch (System.IO.IOException ex)
            {
                k(ex);
            }
        }

        /// <summary>
        /// Resets the size values of every entry in the file list.
        /// </summary>
        protected internal void a()
        {
            for (int
                       index = 0; index < G.Count; index++)
            {
                ((erN)G[index]).w(-1L);
                ((erN)G[index]).C(-1L);
            }
        }

        /// <summary>
        /// Specifies the files that should be excluded from the archive operation.
        /// </summary>
        public void M(string patterns)
        {
            if (t()) o(125, "Component is busy.");
            // Stored as given; it takes effect at the next B(int) call or subset extraction.
            xmg = patterns;
        }

        private void SetExcludedAttributes(int attributes)
        {
            if (t()) o(125, "Component is busy.");
            A = attributes;
        }

        private void ParseExcludedAttributes(string value)
        {
            int attributes;
            // attempt to convert the passed in string to int
            try
            {
                // A string that ezY.S accepts becomes the mask directly, so "3" gives 3; any
                // exception falls through to letter parsing.
                int parsed = ezY.S(value);
                SetExcludedAttributes(parsed);
                return;
            }
            catch (System.Exception)
            {
            }
            attributes = 0;
            // Letters are matched case-insensitively and in any order, and other characters are
            // ignored. Example: "rh" becomes "RH", which gives 1 | 2 = 3.
            value = value.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
            if (!(value.IndexOf('H') == -1)) attributes |= 2;
            if (!(value.IndexOf('S') == -1)) attributes |= 4;
            if (!(value.IndexOf('A') == -1)) attributes |= 32;
            if (!(value.IndexOf('R') == -1)) attributes |= 1;
            SetExcludedAttributes(attributes);
        }

        /// <summary>
        /// Gets the excluded attributes as a string of H, S, A and R flags.
        /// </summary>
        public string o()
        {
            // Letters are always produced in H, S, A, R order, so a mask of 3 reads back as "HR".
            // Bits other than 1, 2, 4 and 32 stay in A but never show in the string.
            string
                flags =
                    "";

            if ((A & 2) == 2) flags +=
                "H";

            if ((A & 4) == 4) flags +=
                "S";

            if ((A & 32) == 32) flags +=
                "A";

            if ((A & 1) == 1) flags +=
                "R";

            return flags;
        }

        /// <summary>
        /// Gets whether files are extracted without their directory paths.
        /// </summary>
        public bool w()
        {
            return extractFilesOnly;
        }

        /// <summary>
        /// Sets whether files are extracted without their directory paths.
        /// </summary>
        public void k(bool value)
        {
            extractFilesOnly = value;
        }

        public void g(bool value)
        {
            // Unlike q(bool), this setter has no busy check.
            e = value;
        }

        public void q(bool value)
        {
            if (t()) o(125, "Component is busy.");
            xmi = value;
        }

        /// <summary>
        /// Sets the base directory used for relative file paths.
        /// </summary>
        public virtual void E(string path)
        {
            // Whether to add the separator is decided on the original path, not on the L(path)
            // result. Example: "out" is stored as L("out") followed by erx.xms, while "out/" gets
            // no extra separator.
            v = L(path);
            if (!path.Equals("") && !ar(path)) v += erx.xms;
        }

        /// <exclude />
        protected internal override
            string TO(ewq
                setting)
        {
            // When setting.Or() is true, the current value is returned as text; otherwise the
            // value is applied. Any other name is handled by the base class.
            if (setting.S("excludedattributes"))
            {
                if (setting.Or()) return o() ?? "";
                ParseExcludedAttributes(setting.OJ());
            }

            else
            if (setting.S("GuiAvailable"))
            {
                if (setting.Or()) return OU().ToString() ?? "";
                TN(setting.Op());
            }

            else
            if (setting.S("ExtractFilesOnly"))
            {
                if (setting.Or()) return w().ToString() ?? "";
                k(setting.Op());
            }

            else return base.TO(setting);
            // A write through any recognised name returns an empty string.
            return "";
        }

        /// <summary>
        /// Writes one entry through Y and returns its result, or false when Y throws an
        /// IOException. A disk write whose name ends with '/' returns true without calling Y when
        /// ak reports the prefixed path.
        /// </summary>
        protected internal bool k(string path, string entryName, BSi source, long modified, int attributes
            , BSi target)
        {
            // Only disk writes, where W is set and there is no target stream, get the v prefix and
            // the directory-clash check; otherwise path goes to Y exactly as given.
            if (!path.Equals("") && W && target ==
                null) {
                path =
                    v + path;
                i(path);
                if (ak(path)) {
                    if (!entryName.EndsWith("/", System.StringComparison.Ordinal)) {
                        // An entry name without a trailing '/' cannot land on a path that ak
                        // reports, so error 112 is raised.
                        throw new ewr(112, "Can't write file " + path + ": a directory of that name already exists.");
                    }

                    // Only the X(modified) call depends on Q; the return true that follows it runs
                    // in both cases.
                    if (Q) new Bhq(path).
                        X(modified); return true;
                }
            }

            try {
                    return Y(path,
                        entryName, source, modified, attributes, false, target);
            }
                    catch (System.IO.IOException ex) {
                        k(ex);
            }

            return false;
        }

        /// <summary>
        /// Exclusion is decided in a fixed order. An empty xr() is never excluded. Otherwise any
        /// shared attribute bit excludes the entry, then equality with the resolved base.G, and
        /// finally a match against xmg with directories resolved.
        /// </summary>
        protected internal bool B(int index)
        {
            if (((erN)G[index]).xr().Equals("")) return false; else
            if ((A & ((erN)G[index]).xv()) != 0) return true; else {
                if (!base.G.Equals("")) {
                    string
                        entryPath =
                            new Bhq(((erN)G[index]).xr()).hI();

                    string
                        archivePath =
                            new Bhq(base.G).hI();

                    // An entry whose resolved path equals the resolved base.G is always excluded.
                    if (entryPath.Equals(archivePath)) return true;
                }

                return WZ(((erN)G[index]).xr(), xmg, true);
            }
        }

        /// <summary>
        /// Returns true when the entry should be skipped: an empty path, or a file that cannot be
        /// opened for reading, which is reported as error 111. Returns false for entries with xZ()
        /// set, for paths where Bhq.hl() is true, and when the open succeeds.
        /// </summary>
        protected internal bool a(string path, int index) {
            if (((erN)G[index]).xZ() != null) {
                if (((erN)G[index]).xd().
                        Length == 0) {
                    // An entry fed from xZ() must already carry a non-empty xd(); otherwise error
                    // 124 is raised.
                    throw new ewr(124, "Must specify a compressed name when using the InputStream functionality.");
                }
                return false;
            }

            if (path.Equals("")) return true; else
            if (new
                    Bhq(path).hl()) return false; else {
                try
                {
                    // The open only proves the file can be read; the handle is closed at once.
                    if (xmr)
                    {
                        System.IO.FileStream
                            fileStream =
                                new
                                    System.IO.FileStream(path, System.IO.FileMode.Open, System.IO.FileAccess.Read
                                        , System.IO.FileShare.Read);

                        fileStream.Close();
                    }
                    else
                    {
                        BSS
                            file =
                                new
                                    BSS(path);

                        file.vQ();
                    }
                }
                catch (System.IO.IOException)
                {
                    Y("Could not open file for read.", 111, index, path);
                    // IOException and UnauthorizedAccessException are reported the same way, and
                    // the entry is skipped.
                    return true;
                }
                catch (System.UnauthorizedAccessException)
                {
                    Y("Could not open file for read.", 111, index, path);
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Prepares an operation over the whole list. Entries without an xd() get one from q(xr()),
        /// each entry's xmf flag is set to the opposite of B(index), and xmw adds up sizes of
        /// included entries only. Always returns true.
        /// </summary>
        protected internal bool n() {
            if (t()) o(125, "Component is busy.");
            base.o();
            xmv = 0L;
            xmw = 0L;
            if (xmf.
                    Length < G.Count) xmf = new bool[G.Count];
            for (int index = 0; index < G.Count; index++) {
                if (((erN)G[index]).xd().Equals(""))
                    ((erN)G[index]).M(q(((erN
                        )G[index]).xr()));

                bool
                    excluded =
                        B(index);

                xmf[index] = !excluded;
                if (!excluded) {
                    // An included entry with xZ() set counts the length of xZ().k; every other
                    // entry counts xx().
                    if (((erN)G[index]).xZ() != null) xmw += ((erN)G[index]).xZ().k.Length; else xmw += ((erN
                    )G[index]).xx();
                }
            }

            return true;
        }

        protected internal override bool xK() {
            if (t()) o(125, "Component is busy.");
            base.o();
            // n() runs only when the base check succeeds.
            if (!base.xK()) return false;
            return n();
        }

        private void ExtractEntries(bool subset)
        {
            I = 3;
            int index = 0;
            while (index < G.Count)
            {
                if (s)
                {
                    break;
                }

                // A one-element array, so that j can change the decision for this entry.
                bool[] skip = { subset ? !xmf[index] : false };
                // The containment check is skipped when ewa.lP(v) is true or m is set.
                if (!ewa.lP(v) && !m) {
                    if (!this.IsInsideBaseDir(index)) {
                        skip[0] = true;
                        X("File has relative path outside the root folder.", 136, index,
                            ((erN)G[index]).xr()
                            , true);
                    }
                }

                j(index, skip);
                // The attribute mask still applies even when j has cleared the skip flag.
                if (!skip[0] && (((erN)G[index]).xv() & A) == 0)
                {
                    aW(index);
                    try
                    {
                        if (this.w())
                        {
                            ((erN)G[index]).E(this.q(((erN)G[index])
                                .xr()));
                        }

                        this.rN(index);
                    }
                    catch (ewr ex)
                    {
                        I = 1;
                        Y(ex.P(), ex.E(), index, ((erN)G[index]).xr());
                        I = 3;
                    }

                    this.M(index);
                }
                index++;
            }

            I = 1;
        }

        /// <summary>
        /// A relative entry path is joined to v and must fall under v according to o(string,
        /// string); a path for which ewa.lP is true always passes. Example: with v "out/" and entry
        /// "a/b", the check is o("out/", "out/a/b").
        /// </summary>
        private bool IsInsideBaseDir(int index) {
            erN
                entry =
                    (erN)G[index];

            string
                path =
                    entry.xr();

            if (!ewa.lP(path)) {
                path =
                    v + path;

                return o(v, path);
            }

            return true;
        }

        /// <summary>
        /// Same test as IsInsideBaseDir, but on xd() and relative to ".", so "a/b" is checked as
        /// o(".", "./a/b").
        /// </summary>
        protected internal bool aN(int index) {
            erN
                entry =
                    (erN)G[index];

            string
                path =
                    entry.xd();

            if (!ewa.lP(path)) {
                path =
                    "./" + path;

                return o(".", path);
            }

            return true;
        }

        /// <exclude />
        public static bool S() {
            return ewY.P();
        }

        /// <summary>
        /// Compares hI() strings by prefix. The base gets a separator unless it already ends with
        /// one, and the file always gets erx.xms appended, so a path equal to the base also passes.
        /// Example: base "out" and file "outer/x" fail, because "out" plus the separator is not a
        /// prefix of "outer/x" plus the separator.
        /// </summary>
        public static bool o(string basePath, string path) {
            Bhq
                baseFile =
                    new Bhq(basePath);

            Bhq
                file =
                    new Bhq(path);

            try {
                string baseName = baseFile.hI();
                if (!baseName.EndsWith(erx.xms.ToString(), System.StringComparison.Ordinal) &&
                    !baseName.EndsWith("/", System.StringComparison.Ordinal)) baseName += erx.xms;
                string fileName = file.hI() + erx.xms;
                // When S() is true the prefix test ignores case; otherwise it is an exact ordinal
                // test.
                if (S()) {
                    return
                        fileName.ToLower(System.Globalization.CultureInfo.InvariantCulture).
                            StartsWith(baseName.ToLower(System.Globalization.CultureInfo.InvariantCulture),
                                System.StringComparison.Ordinal);
                }

                return
                    fileName.
                        StartsWith(baseName, System.StringComparison.Ordinal);
            }
            catch (System.IO.IOException) {
            }

            // An IOException from resolving either path counts as outside.
            return false;
        }

        /// <summary>
        /// Empty hook, called for each kept entry just before rN.
        /// </summary>
        protected internal virtual void aW(int index)
        {
        }

        private void DoExtract(bool subset, string patterns) {
            try {
                s = false;
                if (t()) o(125, "Component is busy.");
                if (!(I == 1)) xy();
                xe();
                xmv = 0L;
                xmw = 0L;
                if (subset) {
                    if (xmf.Length < G.Count) xmf = new bool[G.Count];
                    for (int
                        index = 0; index < G.Count; index++)
                    {
                        // In subset mode an entry is chosen when its xd() matches patterns and
                        // does not match xmg. Directories are not resolved here, unlike in B(int).
                        xmf[index] = this.WZ(((erN)G[index]).xd(),
                                            patterns,
                                            false) &&
                                    !this.WZ(((erN)G[index]).xd(),
                                            xmg,
                                            false);

                        if (xmf[index]) xmw += ((erN)G[index]).
                            xx();
                    }
                }

                else {
                    // Full extraction adds xx() for every entry, including entries that attributes
                    // or j will skip later.
                    for (int
                        index = 0; index < G.Count; index++) xmw += ((erN
                    )G[index]).xx();
                }

                ExtractEntries(subset);
                xl();
            }
            catch (System.Exception ex) {
                G.Clear();
                base.o();
                k(ex);
            }
        }

        /// <summary>
        /// Extracts all the files from the archive.
        /// </summary>
        public virtual void B()
        {
            DoExtract(false, "");
        }

        /// <summary>
        /// Extracts the files from the archive that match a given file list.
        /// </summary>
        public virtual void aT(string patterns)
        {
            DoExtract(true, patterns);
        }
        /// <summary>
        /// Adds one path, and with recurse its directory tree, to G. When file is null it is built
        /// from path, and isDirectory is recomputed from Bhq.hl(), replacing the argument. A path
        /// already in existing or equal to the resolved base.G is skipped, and so is everything
        /// below it.
        /// </summary>
        protected internal void g(string path, string entryName, Bha existing, Bhq file, bool isDirectory
            , bool recurse) {
            if (file == null) {
                file =
                    new Bhq(path);

                isDirectory =
                    file.hl();
            }

            string
                fullPath = file.hI();

            if (!base.G.Equals("")) {
                string
                    archivePath =
                        new Bhq(base.G).hI();

                if (fullPath.Equals(archivePath)) return;
            }

            if (existing.Contains(fullPath)) {
            }

            else {
                // A directory gets an entry only when entryName is non-empty, and the name gains a
                // trailing '/'. A plain file is always added.
                if (!isDirectory || entryName.Length > 0) {
                    xN();
                    if (isDirectory && !ar(entryName)) {
                        entryName += "/";
                    }

                    ((erN)G[G.Count - 1]).M(entryName);
                    ((erN)G[G.Count - 1]).E(path);
                    int
                        attributes =
                            B(file, isDirectory);

                    ((erN)G[G.Count - 1]).
                        L(new
                            ezY(attributes).o());
                }

                // Children are named with AppendSeparator. Example: path "d", entryName "" and
                // child "a.txt" give childPath "d" plus erx.xms plus "a.txt", and childName
                // "a.txt". The recursive call passes a null file, so each child is re-examined.
                if (isDirectory & recurse) {
                    Bhq
                        dir =
                            file.hy();

                    string[]
                        children =
                            dir.hO();

                    // A null listing ends this branch without an error.
                    if (children == null) return;
                    for (int
                        index = 0; index < children.Length; index++) {
                        string
                            childPath =
                                AppendSeparator(path) +
                                children[index];

                        string
                            childName =
                                AppendSeparator(entryName) +
                                children[index];

                        g(childPath, childName, existing,
                            null, false, recurse);
                    }
                }
            }
        }

        protected internal virtual void xN()
        {
            G.Add(new erN());
        }

        /// <summary>
        /// An empty string stays empty; a path already ending in erx.xms or '/' is returned
        /// unchanged.
        /// </summary>
        private static string AppendSeparator(string path) {
            if (path.Length == 0) {
                return "";
            }

            char last = path[path.Length - 1];
            if (last == erx.xms || last == '/') return path;
            return
                path +
                erx.xms.ToString();
        }

        /// <summary>
        /// Lists dir ("." when empty) and adds each child whose name matches pattern under prefix
        /// plus the name. When xmi is false, subdirectories are ignored. Otherwise a matching
        /// subdirectory is added as prefix, name and "/" without recursion, and its contents are
        /// then scanned with the same pattern whether or not it matched. Tf(0) is called for each
        /// child, and the scan stops once s is true.
        /// </summary>
        protected internal void Y(string pattern, string dir, string prefix, Bha existing)
        {
            if (dir.Equals("")) dir = ".";
            Bhq folder = new Bhq(dir).hy();
            string[] names = folder.hO();
            string childPath = "";
            if (names == null) return;
            for (int index = 0; index < names.Length; index++)
            {
                if (s)
                {
                    return;
                }

                Tf(0);
                childPath = dir;
                // dir cannot be empty here because "." replaced it above, so reading its last
                // character is in range.
                char last = dir[dir.Length - 1];
                if (last != erx.xms && !(last == '/')) childPath += erx.xms.ToString();
                childPath +=
                    names[index];

                Bhq
                    child =
                        new Bhq(childPath);

                bool
                    isDirectory =
                        child.hl();

                if (isDirectory) {
                    if (this.xmi) {
                        if (Y(names[index], pattern)) g(childPath, prefix +
                                                 names[index]
                                                 + "/",
                                        existing, child, isDirectory,
                                        false);

                        Y(pattern, childPath, prefix + names[index] + "/",
                            existing);
                    }
                }

                else {
                    if (Y(names[index], pattern)) {
                        g(childPath, prefix + names[index], existing, child,
                            isDirectory, false);
                    }
                }
            }
        }

        protected internal void n(string path, Bha existing)
        {
            // A path without wildcards, as judged by ap, goes to g, with recursion following xmi.
            // A wildcard path is scanned by Y with q(path) as the pattern, w(path) as the
            // directory and an empty prefix.
            if (!ap(path)) g(X(path), q(X(path)),
                    existing, null, false,
                    this.xmi);

            else Y(q(path), w(path), "", existing);
        }

        /// <summary>
        /// Resolved hI() forms of every current entry's xr(). g compares against these, so adding a
        /// path that is already listed does nothing.
        /// </summary>
        private Bha CollectExistingPaths()
        {
            Bha
                paths =
                    new Bha();

            for (int
                index = 0; index < G.Count; index++)
                paths.Add(new
                    Bhq(((erN)G[index]).xr()).hI()
                );

            return paths;
        }

        /// <summary>
        /// Adds the files matching a '|' separated list of paths to the file list.
        /// </summary>
        public void aS(string paths)
        {
            if (t()) o(125, "Component is busy.");
            try {
                base.o();
                Bha
                    existing =
                        CollectExistingPaths();

                Bhz
                    tokenizer =
                        new Bhz(paths, "|");

                while (tokenizer.i() && !s)
                {
                    // Each '|' token is trimmed before it is added; the loop stops once s becomes
                    // true.
                    n(tokenizer.E().Trim(), existing);
                }

                // If adding stopped because s was set, R() discards the whole list, including
                // entries added before this call.
                if (s) R();
            }
            catch (System.IO.IOException ex) {
                k(ex);
            }
        }

        /// <summary>
        /// Resets the object's state.
        /// </summary>
        public virtual void R()
        {
            // rl("") runs while G still holds entries, so their sizes are reset before the list is
            // cleared. rl and the setters that check t() raise error 125 when it is true.
            rl("");
            G.
                Clear();

            SetExcludedAttributes(0);
            V(false);
            S(false);
            M("");
            E("");
            g(true);
            q(true);
            j("");
            s = false;
        }

        /// <exclude />
        public override void Te(bool value)
        {
            // This class's state is reset before value is passed to the base.
            R();
            base.Te(value);
        }

        /// <summary>
        /// Checks whether a path matches any entry of a '|' separated pattern list.
        /// </summary>
        protected internal bool WZ(string path, string patterns, bool resolveDirs)
        {
            Bhz
                tokenizer =
                    new Bhz(patterns, "|");

            while (tokenizer.i()) {
                string
                    pattern =
                        tokenizer.E().Trim();

                // Empty tokens, such as the one between "a||b", are skipped.
                if (pattern.Length == 0) {
                    continue;
                }

                string
                    patternName;
                // With resolveDirs, the directory parts of pattern and path are resolved through
                // Bhq.hI and joined to q of each. If resolving either one throws an IOException,
                // only this token is skipped. path keeps its rewritten form for the tokens that
                // follow.
                if (resolveDirs) {
                    if (!this.w(pattern).Equals("")) {
                        try {
                            string patternDir =
                                new
                                    Bhq(this.w(pattern)).hI();
                            if (!ar(patternDir)) patternDir += erx.xms;
                            pattern =
                                patternDir +
                                q(pattern);
                        }
                        catch (System.IO.IOException) {
                            continue;
                        }
                    }

                    if (!this.w(path).Equals("")) {
                        try {
                            string pathDir =
                                new
                                    Bhq(this.w(path)).hI();
                            if (!ar(pathDir)) pathDir += erx.xms;
                            path =
                                pathDir +
                                q(path);
                        }
                        catch (System.IO.IOException) {
                            continue;
                        }
                    }
                }

                // A direct match, after separator and case folding in S, succeeds at once.
                if (S(path, pattern)) {
                    return true;
                }

                // A pattern ending in a separator matches any path that begins with it. Example:
                // "docs/" matches "docs/a.txt" through the ewa.Bl slice of the path, and matches
                // "docs" because appending either separator makes them equal.
                if (ar(pattern)) {
                    if (!(pattern.Length > path.Length)) {
                        if (S(ewa.Bl(path, 0, pattern.Length), pattern)) {
                            return true;
                        }
                    }

                    else
                    if (!ar(path)) {
                        if (S(path + "\\", pattern) || S(path + "/", pattern)) {
                            return true;
                        }
                    }
                }

                patternName =
                    q(pattern);

                // When q changes the pattern, only the name parts are wildcard-matched. That
                // happens if both w parts are equal, or if xmi is set, the pattern has wildcards
                // and the path's w part starts with the pattern's. An empty q(path) never matches.
                if (!patternName.Equals(pattern)) {
                    if (this.S(this.w(pattern),
                            this.w(path)) ||
                        (this.xmi && this.B(this.w(path),
                                        this.w(pattern)) &&
                         this.ap(pattern))) {
                        string
                            fileName =
                                this.q(path);

                        if (fileName.Length > 0) if (this.Y(fileName,
                                patternName))
                                return true;
                    }
                }

                else {
                    // A pattern left unchanged by q is wildcard-matched against q(path) only when
                    // it contains wildcards; plain names have to match exactly above.
                    if (this.ap(pattern) && this.Y(this.q(path), pattern)) {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Equality after turning erx.xms into '/' and, when erx.y is false, upper-casing both with
        /// the invariant culture. Example: with erx.xms as '\' and erx.y false, "A\b" equals "a/B".
        /// </summary>
        protected internal bool S(string first, string second)
        {
            first =
                first.Replace(erx.xms, '/');
            second =
                second.Replace(erx.xms, '/');
            if (!erx.y) {
                first =
                    first.
                        ToUpper(System.Globalization.CultureInfo.InvariantCulture);

                second =
                    second.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
            }

            return first.Equals(second);
        }

        /// <summary>
        /// Ordinal prefix test with the same case rule as S, but separators are not normalised.
        /// </summary>
        protected internal bool B(string path, string prefix)
        {
            if (!erx.y) {
                path =
                    path.
                        ToUpper(System.Globalization.CultureInfo.
                            InvariantCulture);

                prefix =
                    prefix.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
            }

            return path.StartsWith(prefix, System.StringComparison.Ordinal);
        }

        /// <summary>
        /// Applies the same case rule, then edt.B decides the match.
        /// </summary>
        protected internal bool Y(string name, string pattern)
        {
            if (!erx.y) {
                name =
                    name.ToUpper(System.Globalization.CultureInfo.
                        InvariantCulture);

                pattern =
                    pattern.ToUpper(System.Globalization.CultureInfo.
                        InvariantCulture);
            }

            return edt.B(name, pattern);
        }

        /// <summary>
        /// True on '?' or '*', or on '[' unless a backslash comes right before it. Example: "a[1]"
        /// counts as a wildcard and "a\[1]" does not; a '[' at the start always counts.
        /// </summary>
        protected internal bool ap(string path)
        {
            for (int
                index = 0; index < path.Length; index++)
            {
                char
                    c =
                        path[index];

                if (c == '?' || c == '*') {
                    return true;
                }

                if (c == '[') {
                    if (index == 0 || !(path[index - 1] == '\\')) {
                        return true;
                    }
                }
            }

            return false;
        }

        protected internal bool ak(string path)
        {
            return
                new Bhq(path).hl();
        }

        /// <summary>
        /// False for an empty string; otherwise true only when the last character is '/' or '\',
        /// whatever erx.xms is.
        /// </summary>
        protected internal bool ar(string path)
        {
            if (path.
                Length == 0) return false; else {
                char
                    last =
                        path[path.Length - 1];

                return last == '/' || last == '\\';
            }
        }

        protected internal override bool xm()
        {
            return true;
        }

        /// <exclude />
        protected internal static
            int xmj = 256;
    }

}
