/*
 * Parses a file that starts with %PDF- into one list of objects, one free list and one trailer for
 * each %%EOF segment it keeps, then reads and edits the root object named by the last trailer's
 * Root. The static E reads the input line by line through PeekNextToken, collects objects until
 * each %%EOF, reads xref tables in place and cross-reference streams through
 * ReadCrossReferenceStreamAsync, then finds the root and resolves stream lengths. Lookups go
 * through n, which tries the cache, then the sections from newest to oldest, and finally unpacks
 * the object stream named by a g() free-list entry. g follows chains of Y() 9 objects through n,
 * the page, metadata and form accessors build on it, and S registers new objects and returns a
 * reference to them.
 */
namespace alviVia {
    internal sealed class Jht {
        public Jht() {
        }
        /// <summary>
        /// E replaces this with the header version times ten, and it accepts only 10 through 17.
        /// </summary>
        private int pdfVersion = 17;
        /// <summary>
        /// E fills this from reader.D() only when the byte after the header is 37; otherwise it
        /// stays as constructed.
        /// </summary>
        private Jqz binaryComment = new Jqz();
        /// <summary>
        /// Holds one Joi of parsed objects per %%EOF segment that E keeps. It lines up by index
        /// with freeLists and trailers, because E adds all three together, and
        /// ExtractCompressedObjectsAsync walks freeLists and objectSections with one index.
        /// </summary>
        private Joi objectSections = new Joi();
        /// <summary>
        /// Holds the Jhx entries of each segment, one per object number through ReplaceEntry; n
        /// scans them from the newest segment backwards.
        /// </summary>
        private Joi freeLists = new Joi();
        private Joi trailers = new Joi();
        private JhL root = null;
        /// <summary>
        /// -1 means NextObjectNumber has not yet scanned for the highest number in use.
        /// </summary>
        private int lastObjectNumber = -1;
        /// <summary>
        /// Keyed by "number generation" strings. Only S adds entries and E removes them, so objects
        /// found by scanning sections are never stored here.
        /// </summary>
        private System.Collections.Hashtable objectCache = new System.Collections.Hashtable();
        /// <summary>
        /// Holds the object-stream numbers being unpacked, so a lookup that comes back to the same
        /// stream returns null instead of recursing.
        /// </summary>
        private System.Collections.Generic.HashSet<int> streamsInProgress = new System.Collections.Generic.HashSet<int>();
        /// <summary>
        /// Finds an object by number and generation; a number of zero or less or a negative
        /// generation gives null. It tries the cache, then the sections from newest to oldest, then
        /// the free lists newest first for a g() entry with the same number, whose R names the
        /// containing stream. It then unpacks that stream and scans again. The free-list match
        /// ignores generation, and unpacked objects are given generation 0.
        /// </summary>
        public async System.Threading.Tasks.Task<JhL> n(int objectNumber, int generation, Jhw log) {
            if (objectNumber <= 0 || generation < 0) return null;
            if (objectSections == null || !(objectSections.Count > 0)) return null;
            JhL cached = GetCachedObject(objectNumber, generation);
            if (cached != null) return cached;
            for (int i = objectSections.Count - 1; !(i < 0); i--) {
                if (objectSections[i] != null) {
                    JhL found = FindObject((Joi)objectSections[i], objectNumber, generation);
                    if (found != null) return found;
                }
            }
            if (freeLists == null || !(freeLists.Count > 0)) return null;
            int streamNumber = 0;
            // The streamNumber == 0 test stops the outer loop at the first segment that has a
            // match.
            for (int p = freeLists.Count - 1; streamNumber == 0 && !(p < 0); p--) {
                Joi freeList = (Joi)freeLists[p];
                for (int h = 0; h < freeList.Count; h++) {
                    Jhx entry = (Jhx)freeList[h];
                    if (entry.g() && entry.I == objectNumber) {
                        streamNumber = (int)entry.R;
                        log.s("Object is compressed in stream obj " + streamNumber.ToString() + " 0 obj.");
                        break;
                    }
                }
            }
            if (!(streamNumber > 0)) return null;
            // Add returns false when this stream is already being unpacked further up the call
            // chain, for example when looking up the stream itself leads back here.
            if (!streamsInProgress.Add(streamNumber)) return null;
            try {
                if (!await this.ExtractCompressedObjectsAsync(streamNumber, log)) return null;
            }
            finally {
                // Runs even when extraction throws, so a later lookup can try this stream again.
                streamsInProgress.Remove(streamNumber);
            }
            // This second scan sees the objects that ExtractCompressedObjectsAsync added to the
            // sections.
            for (int i = objectSections.Count - 1; !(i < 0); i--) {
                if (objectSections[i] != null) {
                    JhL found = FindObject((Joi)objectSections[i], objectNumber, generation);
                    if (found != null) return found;
                }
            }
            return null;
        }
        /// <summary>
        /// Unpacks every object that the free lists place in stream streamNumber. It fetches the
        /// stream with generation 0 and decodes its bytes with L. The bytes before the stream's
        /// First value are read as pairs of object number and offset, so "12 0 13 45" maps 12 to 0
        /// and 13 to 45, with offsets counted from First. Returns false when the stream, data,
        /// First or pairs are missing, and true otherwise, including after a logged IOException.
        /// </summary>
        private async System.Threading.Tasks.Task<bool> ExtractCompressedObjectsAsync(int streamNumber, Jhw log) {
            JhL stream = await this.n(streamNumber, 0, log);
            if (stream == null) return false;
            log.s("Find stream obj. Starting extract stream obj.");
            byte[] data = await stream.L(this, log);
            if (data == null || data.Length == 0) return false;
            int first = stream.t("First").P();
            // A First equal to data.Length passes, which leaves an empty object area.
            if (first < 0 || first > data.Length) return false;
            string[] parts = JqY.F(JqY.UY(data, 0, first), " \n", true);
            if (parts == null || parts.Length < 2) return false;
            System.Collections.Hashtable offsets = new System.Collections.Hashtable();
            // Stepping by two up to Length - 1 drops a trailing token that has no partner.
            for (int q = 0; q < parts.Length - 1; q += 2) {
                log.s("Read object offset: " + parts[q] + ", offset: " + parts[q + 1] + ".");
                Jq.l(offsets, Jhd.n(parts[q], -1), Jhd.n(parts[q + 1], -1));
            }
            Jhi streamReader = null;
            try {
                // The reader covers only the bytes from First onward, which is why the offsets are
                // passed to j unchanged.
                streamReader = new Jhi(JqY.S(data, first, data.Length - first));
                // The loop is bounded by freeLists.Count but indexes objectSections with the same
                // j, relying on E adding the two lists in pairs.
                for (int j = freeLists.Count - 1; !(j < 0); j--) {
                    Joi section = (Joi)objectSections[j];
                    Joi freeList = (Joi)freeLists[j];
                    // Walking backwards keeps RemoveAt(r) from shifting entries not yet visited.
                    for (int r = freeList.Count - 1; !(r < 0); r--) {
                        Jhx entry = (Jhx)freeList[r];
                        if (entry.g() && entry.R == streamNumber && offsets.ContainsKey(entry.I)) {
                            int offset = (int)Jq.O(offsets, entry.I);
                            // An offset that is negative or past the end of the object area is
                            // skipped, and its free-list entry stays in place.
                            if (offset < 0 || offset > data.Length - first) {
                                continue;
                            }
                            streamReader.j(offset);
                            log.s("Extract object " + entry.I.ToString() + " 0 obj.");
                            JhL extracted = await JhL.k(streamReader, log);
                            // The parsed object gets the entry's number and generation 0 before it
                            // joins the section that listed it. The entry is then dropped, so n no
                            // longer points to this stream for that number.
                            extracted.n(entry.I, 0);
                            section.Add(extracted);
                            freeList.RemoveAt(r);
                        }
                    }
                }
                log.s("Remove stream obj from object list.");
                // Removes the container stream from the sections and the cache once its contents
                // have been copied out.
                this.E(stream);
            }
            catch (System.IO.IOException ex) {
                log.s("Unable decode stream obj. Error: " + Jqo.B(ex) + ".");
            }
            log.s("Finished extracting stream obj.");
            return true;
        }
        /// <summary>
        /// Removes every copy of obj, matched by R() and X(), from all sections and drops its cache
        /// entry. Does nothing for null, for an empty section list, or when obj.B() is false.
        /// </summary>
        public void E(JhL obj) {
            if (!(obj != null && objectSections != null && objectSections.Count > 0) || !obj.B()) return;
            for (int d = objectSections.Count - 1; !(d < 0); d--) {
                Joi section = (Joi)objectSections[d];
                if (section != null) {
                    for (int m = section.Count - 1; !(m < 0); m--) {
                        JhL p = (JhL)section[m];
                        if (p.B() && p.R() == obj.R() && p.X() == obj.X()) {
                            section.RemoveAt(m);
                            this.SetCachedObject(obj.R(), obj.X(), null);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Returns the root's AcroForm entry resolved through g, or null when there is no root.
        /// </summary>
        public async System.Threading.Tasks.Task<JhL> P(Jhw log) {
            if (root == null) return null;
            return await this.g(root.V("AcroForm"), log);
        }
        /// <summary>
        /// Flattens the page tree. Pages under nested nodes are appended to the top Kids array,
        /// with Parent set to a JhL.E reference built from the Pages object's R() and X(). Count is
        /// then set to the new length of Kids. Both Kids and Pages must resolve.
        /// </summary>
        public async System.Threading.Tasks.Task j(Jhw log) {
            JhL kids = await this.t(log);
            JhL pages = await this.D(log);
            await this.FlattenPageTreeAsync(JhL.E(pages.R(), pages.X()), kids, kids, log);
            // Count is created when it is missing and updated in place otherwise; the same pattern
            // follows each change to Kids below.
            JhL count = pages.V("Count");
            if (count == null) {
                count = JhL.Bj(kids.j());
                pages.S("Count", count);
            }
            else {
                count.q(kids.j());
            }
        }
        public async System.Threading.Tasks.Task<JhL> D(Jhw log) {
            if (root == null) return null;
            return await this.g(root.V("Pages"), log);
        }
        /// <summary>
        /// Returns the Kids of the resolved Pages object, itself resolved through g; null when the
        /// root or Pages is missing.
        /// </summary>
        public async System.Threading.Tasks.Task<JhL> t(Jhw log) {
            if (root == null) return null;
            JhL pages = await this.D(log);
            if (pages == null) return null;
            return await this.g(pages.V("Kids"), log);
        }
        /// <summary>
        /// Clears the first kid whose H() and D() match the page's R() and X() using B(o, null),
        /// then resets Count from the length of Kids. A null page, missing Kids or no match changes
        /// nothing.
        /// </summary>
        public async System.Threading.Tasks.Task n(JhL page, Jhw log) {
            if (page == null) return;
            JhL kids = await this.t(log);
            if (kids == null) return;
            int total = kids.j();
            for (int o = 0; o < total; o++) {
                JhL item = kids.BB(o);
                if (item.H() == page.R() && item.D() == page.X()) {
                    kids.B(o, null);
                    JhL pages = await this.D(log);
                    JhL count = pages.V("Count");
                    if (count == null) {
                        count = JhL.Bj(kids.j());
                        pages.S("Count", count);
                    }
                    else {
                        count.q(kids.j());
                    }
                    return;
                }
            }
        }
        /// <summary>
        /// Registers page through S(JhL), appends the returned reference to Kids, updates Count and
        /// returns the reference. Throws Jqo 3004 when Kids cannot be found.
        /// </summary>
        public async System.Threading.Tasks.Task<JhL> S(JhL page, Jhw log) {
            if (page == null) return null;
            JhL kids = await this.t(log);
            if (kids == null) {
                throw new Jqo(3004, "Unable to append page, no Page Tree Nodes.");
            }
            JhL reference = this.S(page);
            kids.Bl(reference);
            JhL pages = await this.D(log);
            JhL count = pages.V("Count");
            if (count == null) {
                count = JhL.Bj(kids.j());
                pages.S("Count", count);
            }
            else {
                count.q(kids.j());
            }
            return reference;
        }
        /// <summary>
        /// Follows objects whose Y() is 9 by looking up their H() and D() through n until it
        /// reaches another kind of object or null. Each pair it visits is recorded as "H D", so a
        /// cycle such as 5 0 to 7 0 and back to 5 0 gives null instead of looping forever. The set
        /// is created only when a hop is needed.
        /// </summary>
        public async System.Threading.Tasks.Task<JhL> g(JhL obj, Jhw log) {
            System.Collections.Generic.HashSet<string> visited = null;
            while (obj != null && obj.Y() == 9) {
                if (visited == null) visited = new System.Collections.Generic.HashSet<string>();
                if (!visited.Add(obj.H().ToString() + " " + obj.D().ToString())) return null;
                obj = await this.n(obj.H(), obj.D(), log);
            }
            return obj;
        }
        /// <summary>
        /// Adds obj to the newest section and to the cache, then returns a new JhL.E reference for
        /// its number and generation. When obj.B() is false it first numbers obj with
        /// NextObjectNumber and generation 0. It creates the section list and a first section when
        /// they are missing.
        /// </summary>
        public JhL S(JhL obj) {
            if (!obj.B()) {
                obj.n(NextObjectNumber(), 0);
            }
            if (objectSections == null) {
                objectSections = new Joi();
                this.objectCache = new System.Collections.Hashtable();
            }
            if (!(objectSections.Count > 0)) {
                objectSections.Add(new Joi());
            }
            Joi c = (Joi)objectSections[objectSections.Count - 1];
            c.Add(obj);
            this.SetCachedObject(obj.R(), obj.X(), obj);
            return JhL.E(obj.R(), obj.X());
        }
        public async System.Threading.Tasks.Task<JhL> M(Jhw log) {
            if (root == null) return null;
            return await this.g(root.V("Metadata"), log);
        }
        /// <summary>
        /// Sets the root's Metadata entry. The value, resolved through g when B() is true, must
        /// have Y() 7, or Jqo 3004 is thrown. A value with B() true is stored as given; any other
        /// value is registered with S and the returned reference is stored instead.
        /// </summary>
        public async System.Threading.Tasks.Task q(JhL metadata, Jhw log) {
            if (root == null || metadata == null) return;
            JhL stream;
            if (metadata.B()) {
                stream = await this.g(metadata, log);
            }
            else {
                stream = metadata;
            }
            if (stream == null || !(stream.Y() == 7)) {
                throw new Jqo(3004, "The Metadata Stream is null or type is not stream.");
            }
            root.S("Metadata", metadata.B() ? metadata : this.S(metadata));
        }
        public async System.Threading.Tasks.Task<JhL> V(Jhw log) {
            if (root == null) return null;
            return await this.g(root.V("Names"), log);
        }
        public async System.Threading.Tasks.Task<JhL> H(Jhw log) {
            if (root == null) return null;
            return await this.g(root.V("AF"), log);
        }
        /// <summary>
        /// Walks kids recursively. A node whose Type matches pages under KQ has its own Kids
        /// flattened into target first, and is then cleared from kids. A page node found in a
        /// nested array gets the new Parent and is appended to target. At the top level kids is
        /// target, so pages already there stay where they are.
        /// </summary>
        private async System.Threading.Tasks.Task FlattenPageTreeAsync(JhL parent, JhL target, JhL kids, Jhw log) {
            if (target == null || kids == null) return;
            int total = kids.j();
            for (int i = 0; i < total; i++) {
                JhL node = await this.g(kids.BB(i), log);
                string type = node.V("Type").a();
                if (JqY.KQ(type, "pages")) {
                    JhL childKids = await this.g(node.V("Kids"), log);
                    await this.FlattenPageTreeAsync(parent, target, childKids, log);
                    // i and total both drop by one, so slot i is visited again with a shorter
                    // bound, as the cleared entry no longer counts.
                    kids.B(i, null);
                    i--;
                    total--;
                }
                if (JqY.KQ(type, "page") && target != kids) {
                    node.S("Parent", parent);
                    target.Bl(kids.BB(i));
                }
            }
        }
        private int NextObjectNumber() {
            if (!(lastObjectNumber > -1)) {
                int c = 0;
                if (objectSections == null || !(objectSections.Count > 0)) return c + 1;
                for (int l = objectSections.Count - 1; !(l < 0); l--) {
                    if (objectSections[l] != null) {
                        Joi section = (Joi)objectSections[l];
                        for (int p = 0; p < section.Count; p++) {
                            JhL obj = (JhL)section[p];
                            if (obj.R() > c) {
                                c = obj.R();
                            }
                        }
                    }
                }
                if (freeLists == null || !(freeLists.Count > 0)) return c + 1;
                for (int i = 0; i < freeLists.Count; i++) {
                    if (freeLists[i] != null) {
                        Joi freeList = (Joi)freeLists[i];
                        for (int m = 0; m < freeList.Count; m++) {
                            Jhx entry = (Jhx)freeList[m];
                            if (entry.I > c) {
                                c = entry.I;
                            }
                        }
                    }
                }
                lastObjectNumber = c;
            }
            lastObjectNumber++;
            return lastObjectNumber;
        }
        private void SetCachedObject(int objectNumber, int generation, JhL obj) {
            // Uses the same "number generation" key format as GetCachedObject and the visited set
            // in g.
            string key = objectNumber.ToString() + " " + generation.ToString();
            if (obj == null) {
                if (this.objectCache.ContainsKey(key)) this.objectCache.Remove(key);
            } else {
                Jq.l(this.objectCache, key, obj);
            }
        }
        private JhL GetCachedObject(int objectNumber, int generation) {
            string key = objectNumber.ToString() + " " + generation.ToString();
            return (JhL)(this.objectCache.ContainsKey(key) ? Jq.O(this.objectCache, key) : null);
        }
        /// <summary>
        /// Builds a document from reader. It checks the header, keeps the optional comment, then
        /// handles each line from PeekNextToken until none is left, collecting objects, xref
        /// entries and trailers and closing a segment at each %%EOF. Afterwards it requires at
        /// least one section, trailer and free list. It then finds the root through the last
        /// trailer and resolves stream Length values. Errors are raised as Jqo 3004.
        /// </summary>
        public static async System.Threading.Tasks.Task<Jht> E(Jhi reader, Jhw log) {
            log.P("Starting to read the PDF file.");
            Jht document = null;
            try {
                document = new Jht();
                log.s("Starting to read the PDF File Header.");
                string header = reader.R();
                log.s("Read file header: " + header + ".");
                if (!header.StartsWith("%PDF-", System.StringComparison.Ordinal)) {
                    throw new Jqo(3004, "Unknown pdf format. Cannot find File Header");
                }
                // The parsed number is scaled by ten and truncated, so 1.7 gives 17, while 2.0
                // gives 20 and is rejected below.
                document.pdfVersion = (int)(Jhd.w(JqY.KW(header, 5), 0d) * 10d);
                if (document.pdfVersion < 10 || document.pdfVersion > 17) {
                    throw new Jqo(3004, "Unsupported pdf version " + document.pdfVersion.ToString() + ".");
                }
                log.P("PDF version is " + document.pdfVersion.ToString() + ".");
                log.s("Starting to read the PDF Binary Comments.");
                byte marker = reader.j();
                if (marker == 37) {
                    log.s("Find Binary Comments");
                    document.binaryComment.S(reader.D());
                }
                else {
                    log.s("Do not find Binary Comments, skip.");
                }
                log.s("Starting to read the indirect objects.");
                JhL trailer = null;
                Joi objects = new Joi();
                Joi freeList = new Joi();
                string token = PeekNextToken(reader);
                // 1 is the normal state. A Y() 6 object with Linearized moves it to 2. In state 2
                // the next object or trailer moves it to 3. A %%EOF in any state other than 1
                // resets it to 1 and discards that segment's objects.
                int linearizationState = 1;
                // A nonzero value replaces the offset read after the next startxref, and is then
                // reset to 0.
                long previousXrefOffset = 0L;
                // Holds the trailer of a discarded segment; its ID, Info and Root fill any that
                // are missing from the next trailer with the same Y().
                JhL previousTrailer = null;
                while (token != null) {
                    if (token.StartsWith("%%EOF", System.StringComparison.Ordinal)) {
                        log.P("Find EOF in PDF.");
                        string eof = await reader.P("%%EOF".Length);
                        ExpectKeyword(eof, "%%EOF");
                        if (trailer == null) {
                            throw new Jqo(3004, "Trailer is missing.");
                        }
                        // Two accessor families are used: o, S and V for trailers with Y() 6, and
                        // P, i and t for the others, matching the split in GetTrailerKind.
                        if (previousTrailer != null && previousTrailer.Y() == trailer.Y()) {
                            if (trailer.Y() == 6) {
                                if (!trailer.o("ID"))
                                    trailer.S("ID", previousTrailer.V("ID"));
                                if (!trailer.o("Info"))
                                    trailer.S("Info", previousTrailer.V("Info"));
                                if (!trailer.o("Root"))
                                    trailer.S("Root", previousTrailer.V("Root"));
                            }
                            else {
                                if (!trailer.P("ID"))
                                    trailer.i("ID", previousTrailer.t("ID"));
                                if (!trailer.P("Info"))
                                    trailer.i("Info", previousTrailer.t("Info"));
                                if (!trailer.P("Root"))
                                    trailer.i("Root", previousTrailer.t("Root"));
                            }
                            previousTrailer = null;
                        }
                        // Only state 1 commits the segment, and the free list is renewed only
                        // then, so the entries of a discarded segment carry over into the next
                        // one.
                        if (linearizationState == 1) {
                            document.objectSections.Add(objects);
                            document.freeLists.Add(freeList);
                            document.trailers.Add(trailer);
                            log.c("Add objects, free list and trailer to PDF.");
                            freeList = new Joi();
                        }
                        else {
                            linearizationState = 1;
                            // Prev is read with the accessor family that matches the trailer's
                            // Y().
                            previousXrefOffset = trailer.Y() == 6 ? trailer.V("Prev").u() : trailer.t("Prev").u();
                            previousTrailer = trailer;
                            log.c("Skip objects to PDF.  But keep free list and trailer.");
                        }
                        trailer = null;
                        objects = new Joi();
                    }
                    else if (token.EndsWith("obj", System.StringComparison.Ordinal)) {
                        if (linearizationState == 2) {
                            // In state 2 the reader's D() value before this object is kept, so the
                            // following startxref reads its cross-reference stream from this
                            // point.
                            previousXrefOffset = ((JYr)reader).D();
                        }
                        JhL obj = await JhL.k(reader, log);
                        if (linearizationState > 3) {
                            throw new Jqo(3004, "Invalid linearized PDF document structure.");
                        }
                        if (linearizationState == 2) {
                            linearizationState = 3;
                        }
                        else if (obj.Y() == 6 && obj.o("Linearized")) {
                            linearizationState = 2;
                            log.s("Find Linearization parameter dictionary.");
                        }
                        objects.Add(obj);
                    }
                    else if (token.Equals("xref")) {
                        log.s("Starting to read the Cross-Reference table.");
                        log.c("Current file pointer is " + ((JYr)reader).D().ToString() + ".");
                        ExpectKeyword(Jhd.NA(reader.R()), "xref");
                        while (true) {
                            string line = Jhd.NA(reader.R());
                            if (line == null) {
                                throw new Jqo(3004, "Invalid Cross-Reference table.");
                            }
                            log.c("Read xref line: " + line + ".");
                            string[] fields = JqY.F(line, "\t\n\u000C\r \0", true);
                            // A subsection header must split into exactly two fields: the first
                            // object number and the number of entry lines that follow.
                            if (fields == null || !(fields.Length == 2)) {
                                throw new Jqo(3004, "Invalid Cross-Reference subsection. Data is " + line + ".");
                            }
                            int objectNumber = Jhd.n(fields[0], 0);
                            int count = Jhd.n(fields[1], 1);
                            log.s("Find subsection of xref. Starting to read it.");
                            log.c("Index is " + objectNumber.ToString() + ", count is " + count.ToString() + ".");
                            for (int f = 0; f < count; f++) {
                                line = Jhd.NA(reader.R());
                                log.c("Read xref line: " + line + ".");
                                fields = JqY.F(line, "\t\n\u000C\r \0", true);
                                if (fields == null || !(fields.Length == 3)) {
                                    throw new Jqo(3004, "Invalid Cross-Reference entry.");
                                }
                                // An entry's fields are offset and generation, plus a type of 1
                                // for "n" and 0 otherwise. Entries are numbered one after another
                                // from the header's first number.
                                Jhx entry = new Jhx(objectNumber, Jhd.X(fields[0], 0), Jhd.n(fields[1], 0), fields[2].Equals("n") ? 1 : 0);
                                log.c("xref entry: " + entry?.ToString() + ".");
                                // Only entries passing w() are kept, through ReplaceEntry, so a
                                // later entry with the same number replaces an earlier one.
                                if (entry.w()) {
                                    log.s("Empty object found in Cross Reference table.");
                                    ReplaceEntry(freeList, entry);
                                }
                                objectNumber++;
                            }
                            log.s("Finish read subsection of xref.");
                            token = PeekNextToken(reader);
                            // Stops at end of input, trailer, startxref or %%EOF, and treats any
                            // other line as the next subsection header. The peek rewinds, so the
                            // outer loop's peek sees the same line again.
                            if (!(token != null && !token.Equals("trailer") && !token.Equals("startxref")) || token.Equals("%%EOF")) {
                                break;
                            }
                        }
                    }
                    else if (token.Equals("trailer")) {
                        log.s("Starting to read the trailer object.");
                        ExpectKeyword(Jhd.NA(reader.R()), "trailer");
                        trailer = await JhL.k(reader, log);
                        log.s("Finish read trailer object.");
                        if (linearizationState == 2) {
                            linearizationState = 3;
                        }
                    }
                    else if (token.Equals("startxref")) {
                        // A linearized segment must have reached state 3 before its startxref.
                        if (linearizationState != 1 && linearizationState != 3) {
                            throw new Jqo(3004, "Invalid linearized PDF document structure.  Cannot find first-page cross-reference table and trailer.");
                        }
                        ExpectKeyword(Jhd.NA(reader.R()), "startxref");
                        long offset = Jhd.X(reader.R(), -1);
                        log.s("Find xref offset " + offset.ToString() + ".");
                        // An offset saved in state 2, or taken from a discarded segment's Prev,
                        // overrides the one written after startxref.
                        if (previousXrefOffset != 0L) {
                            offset = previousXrefOffset;
                            log.s("Change xref offset to " + offset.ToString() + ".");
                            previousXrefOffset = 0L;
                        }
                        if (trailer == null) {
                            // With no trailer in this segment, the cross-reference stream at the
                            // offset becomes the trailer.
                            trailer = await ReadCrossReferenceStreamAsync(document, offset, objects, freeList, document.objectSections, reader, log);
                        }
                        else if (GetTrailerKind(trailer) == 3) {
                            // A kind 3 trailer holds the offset of another cross-reference stream.
                            // That stream is read and stored back into the trailer under the key
                            // the offset came from.
                            log.s("Find compatibility Cross-Reference Stream.");
                            offset = trailer.V("").P();
                            log.s("The Cross-Reference Stream offset is " + offset.ToString() + ".");
                            JhL xrefStream = await ReadCrossReferenceStreamAsync(document, offset, objects, freeList, document.objectSections, reader, log);
                            trailer.S("", xrefStream);
                        }
                    }
                    else {
                        // A line with " obj" at index 3 or later is cut down by UO. If it then
                        // splits into three parts ending in obj, continue skips the peek at the
                        // loop end, so the shortened token is tested again by the branches above.
                        // Any other line is consumed by R() and logged.
                        int objIndex = token.IndexOf(" obj", System.StringComparison.Ordinal);
                        if (objIndex >= 3) {
                            token = JqY.UO(token, 0, objIndex + "obj".Length + 1);
                            string[] parts = JqY.F(token, " ", true);
                            if (parts != null && parts.Length == 3 && "obj".Equals(parts[2])) {
                                continue;
                            }
                        }
                        log.s("Found unknown token: " + reader.R() + ".");
                    }
                    token = PeekNextToken(reader);
                }
                // Fails when no segment was committed, for example when the input held only
                // segments that were discarded at %%EOF.
                if (!(document.objectSections.Count > 0 && document.trailers.Count > 0) || !(document.freeLists.Count > 0)) {
                    throw new Jqo(3004, "Incomplete PDF file.");
                }
                log.s("Starting to find the root object.");
                trailer = (JhL)document.trailers[document.trailers.Count - 1];
                JhL rootReference = null;
                // Kind 2 trailers are read with t and all others with V, as in the %%EOF merge.
                if (GetTrailerKind(trailer) == 2) {
                    rootReference = trailer.t("Root");
                }
                else {
                    rootReference = trailer.V("Root");
                }
                if (rootReference == null) {
                    throw new Jqo(3004, "Root is required in trailer.");
                }
                log.s("Find root id " + rootReference.H().ToString() + " " + rootReference.D().ToString() + " R.");
                document.root = await document.n(rootReference.H(), rootReference.D(), log);
                if (document.root == null) {
                    throw new Jqo(3004, "Cannot find root object.");
                }
                log.s("Find root object.");
                log.W("Root", document.root);
                // Runs after the root lookup, so objects unpacked from streams during that lookup
                // are covered as well.
                await ResolveStreamLengthsAsync(document, log);
            }
            finally {
                log.s("File is closed.");
            }
            log.P("Finished reading the PDF file.");
            return document;
        }
        private static void ReplaceEntry(Joi list, Jhx entry) {
            if (list == null || entry == null) return;
            for (int l = 0; l < list.Count; l++) {
                if (((Jhx)list[l]).I == entry.I) {
                    list.RemoveAt(l);
                    break;
                }
            }
            list.Add(entry);
        }
        /// <summary>
        /// Reads the cross-reference stream at offset and merges its entries into freeList. It
        /// restores the reader to its saved D() value afterwards, even on failure. The parsed
        /// object is swapped for the instance with the same number and generation in objects, or
        /// moved there from an older section, so the returned stream is the copy held in the
        /// document.
        /// </summary>
        private static async System.Threading.Tasks.Task<JhL> ReadCrossReferenceStreamAsync(Jht document, long offset, Joi objects, Joi freeList, Joi sections, Jhi reader, Jhw log) {
            JhL xrefStream = null;
            log.s("Finding Cross-Reference Stream.");
            long savedPosition = ((JYr)reader).D();
            try {
                reader.j(offset);
                xrefStream = await JhL.k(reader, log);
                if (!(GetTrailerKind(xrefStream) == 2)) {
                    throw new Jqo(3004, "Invalid Cross-Reference Stream.");
                }
                int streamNumber = xrefStream.R();
                int generation = xrefStream.X();
                xrefStream = FindObject(objects, streamNumber, generation);
                if (!(GetTrailerKind(xrefStream) == 2)) {
                    for (int i = sections.Count - 1; !(i < 0); i--) {
                        Joi section = (Joi)sections[i];
                        if (section != null) {
                            xrefStream = FindObject(section, streamNumber, generation);
                            if (GetTrailerKind(xrefStream) == 2) {
                                section.Remove(xrefStream);
                                objects.Add(xrefStream);
                                break;
                            }
                        }
                    }
                }
                if (!(GetTrailerKind(xrefStream) == 2)) {
                    throw new Jqo(3004, "Invalid Cross-Reference Stream.");
                }
                log.s("Found Cross-Reference Stream.");
                log.W("Cross-Reference Stream", xrefStream);
                // These are the W defaults. If reading the W array fails partway, the widths read
                // before the failure are kept.
                int typeWidth = 1;
                int offsetWidth = 2;
                int generationWidth = 1;
                JhL widths = xrefStream.t("W");
                if (widths != null && widths.Y() == 5 && widths.j() >= 3) {
                    try {
                        typeWidth = widths.BB(0).P();
                        offsetWidth = widths.BB(1).P();
                        generationWidth = widths.BB(2).P();
                    }
                    catch (System.Exception) {
                    }
                }
                log.c("Stream xref fields lengths: " + typeWidth.ToString() + ", " + offsetWidth.ToString() + ", " + generationWidth.ToString() + ".");
                if (typeWidth < 0 || offsetWidth < 0 || generationWidth < 0) {
                    throw new Jqo(3004, "Invalid Cross-Reference Stream.");
                }
                // The entry width is summed as a long; W [1 2 1] gives 4 bytes, so 20 bytes of
                // data hold 5 entries.
                long entryWidth = (long)typeWidth + offsetWidth + generationWidth;
                if (entryWidth == 0L) {
                    throw new Jqo(3004, "Invalid Cross-Reference Stream.");
                }
                log.s("Starting parse stream xref.");
                JhL index = xrefStream.t("Index");
                // An Index that does not have Y() 5 or has an odd count is ignored, and entries
                // are then numbered from 0.
                if (index != null && (index.Y() != 5 || index.j() % 2 != 0)) {
                    index = null;
                    log.P("Skip incorrect Index array of Stream xref.");
                }
                int objectNumber = 0;
                int rangeEnd = 0;
                int indexPosition = 0;
                byte[] data = await xrefStream.L(document, log);
                // The loop ends when fewer than entryWidth bytes remain. With Index, each time
                // objectNumber reaches rangeEnd the next start and count pair is loaded, so [0 5
                // 10 3] numbers entries 0 to 4 and then 10 to 12. Running out of pairs ends the
                // loop.
                for (int position = 0; position + entryWidth <= data.Length; objectNumber++) {
                    if (index != null && objectNumber >= rangeEnd) {
                        if (indexPosition + 1 >= index.j()) {
                            break;
                        }
                        objectNumber = index.BB(indexPosition++).P();
                        rangeEnd = objectNumber + index.BB(indexPosition++).P();
                    }
                    int type = 0;
                    // With a type width of 0 the type stays 0.
                    if (typeWidth > 0) {
                        type = JqY.L(data, position, typeWidth);
                        position += typeWidth;
                    }
                    int field2 = JqY.L(data, position, offsetWidth);
                    position += offsetWidth;
                    int field3 = JqY.L(data, position, generationWidth);
                    position += generationWidth;
                    Jhx entry = new Jhx(objectNumber, field2, field3, type);
                    log.c("xref entry: " + entry?.ToString() + ".");
                    if (entry.w()) {
                        log.s("Empty object found in Cross Reference table.");
                        ReplaceEntry(freeList, entry);
                    }
                    else if (entry.g()) {
                        // The stream named by a g() entry is moved into objects from an older
                        // section when it is not already there, so it sits in the same segment as
                        // the entries that point to it.
                        JhL stream = FindObject(objects, (int)entry.R, 0);
                        if (stream == null) {
                            for (int n = sections.Count - 1; !(n < 0); n--) {
                                Joi section = (Joi)sections[n];
                                if (section != null) {
                                    stream = FindObject(section, (int)entry.R, 0);
                                    if (stream != null) {
                                        section.Remove(stream);
                                        objects.Add(stream);
                                        break;
                                    }
                                }
                            }
                        }
                        log.s("Compressed object found in Cross Reference table.");
                        ReplaceEntry(freeList, entry);
                    }
                }
            }
            finally {
                reader.j(savedPosition);
            }
            return xrefStream;
        }
        /// <summary>
        /// Returns 3 or 1 for a Y() 6 object, depending on the o check. Returns 2 for a Y() 7
        /// object whose Type matches XRef under KQ. Anything else, including null, gives 0.
        /// </summary>
        private static int GetTrailerKind(JhL obj) {
            if (obj != null) {
                if (obj.Y() == 6) {
                    return obj.o("") ? 3 : 1;
                }
                if (obj.Y() == 7 && JqY.KQ(obj.t("Type").a(), "XRef")) {
                    return 2;
                }
            }
            return 0;
        }
        /// <summary>
        /// Returns the next line that is not empty after Jhd.NA, without consuming it. Empty lines
        /// are skipped, and the reader is moved back with j to the start of the returned line.
        /// Returns null at end of input.
        /// </summary>
        private static string PeekNextToken(Jhi reader) {
            while (true) {
                long position = ((JYr)reader).D();
                string line = Jhd.NA(reader.R());
                if (line == null) return null;
                if (line.Length > 0) {
                    reader.j(position);
                    return line;
                }
            }
        }
        private static void ExpectKeyword(string actual, string expected) {
            if (JqY.bL(expected)) return;
            // Compares with ordinal string equality and throws Jqo 3004 when actual is null or
            // differs from expected.
            if (actual == null || !expected.Equals(actual)) {
                throw new Jqo(3004, "Expect keyword is " + expected + " but is " + actual + ".");
            }
        }
        /// <summary>
        /// Scans the list in order and returns the first object with B() true and matching R() and
        /// X(). Rejects the same invalid numbers as n.
        /// </summary>
        private static JhL FindObject(Joi list, int objectNumber, int generation) {
            if (list == null || !(list.Count > 0)) return null;
            if (objectNumber <= 0 || generation < 0) return null;
            for (int m = 0; m < list.Count; m++) {
                JhL p = (JhL)list[m];
                if (p.B() && p.R() == objectNumber && p.X() == generation) {
                    return p;
                }
            }
            return null;
        }
        /// <summary>
        /// For each Y() 7 object that has Length, resolves that entry through g, since it may be a
        /// Y() 9 object, and passes its u() value to F. Null slots are skipped.
        /// </summary>
        private static async System.Threading.Tasks.Task ResolveStreamLengthsAsync(Jht document, Jhw log) {
            for (int i = 0; i < document.objectSections.Count; i++) {
                Joi section = (Joi)document.objectSections[i];
                for (int l = 0; l < section.Count; l++) {
                    if (section[l] == null)
                        continue;
                    JhL obj = (JhL)section[l];
                    if (obj.Y() == 7 && obj.P("Length")) {
                        JhL length = await document.g(obj.t("Length"), log);
                        long value = length.u();
                        obj.F(value);
                    }
                }
            }
        }
    }
}
