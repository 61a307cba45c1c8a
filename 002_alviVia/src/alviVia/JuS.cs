/*
 * Provides the shared base for a component that copies entries from input streams to files or
 * streams, reporting progress, errors and overwrite questions through an optional forwarder in
 * muo. Callers set streams, an archive path and flags (several also via the string-keyed U(Jqu)),
 * then Nm prepares the archive target and U, or its async twin O, copies each entry through a
 * 4096-byte buffer. Setters that change the job call F first and throw while x is 2 or 3. Errors
 * pass through k, which throws Jqo unless the flag s or a handler marks them ignored, and the
 * abort flag v makes the copy loops read on without processing.
 */
using System;
using System.IO;
using System.Threading.Tasks;

namespace alviVia
{
    /// <summary>
    /// Subclasses supply Nh. Both o() and the dispose path m call it and swallow its exceptions.
    /// </summary>
    internal abstract class JuS : Md
    {
        protected internal abstract void Nh();

        /// <summary>
        /// Busy test used by NN, B(bool), w and Nm. When x is 2 or 3 they throw error 125, and o()
        /// sets x back to 0.
        /// </summary>
        protected internal bool F()
        {
            return x == 2 || x == 3;
        }
        public bool t()
        {
            return this.v;
        }

        /// <summary>
        /// Passes owner to Md, then calls the base method cv(0).
        /// </summary>
        public JuS(object owner) : base(owner)
        {
            cv(0);
        }


        protected internal long e = 0;
        protected internal int x = 0;
        /// <summary>
        /// Stream set through H or o(JaJ). Nm accepts an empty archive path only if this is
        /// non-null or r is set.
        /// </summary>
        protected internal JaJ mui = null;
        /// <summary>
        /// Stream set by Nv, NU or w, and returned unchanged by g() and E().
        /// </summary>
        protected internal JaJ muj = null;
        /// <summary>
        /// When true, U and O take an expected length from input.Qe() and raise error 156 if the
        /// copied byte count differs.
        /// </summary>
        protected internal bool muk = false;
        protected internal string mul = "";
        protected internal bool mum = false;
        /// <summary>
        /// Optional forwarder. When it is null, every notification method below does nothing, so
        /// array arguments keep their initial values.
        /// </summary>
        internal JfN muo = null;
        /// <summary>
        /// Starting answer given to the forwarder when a target already exists. With no forwarder
        /// it alone decides the overwrite.
        /// </summary>
        protected internal bool J = true;
        /// <summary>
        /// Archive path. Empty means no archive file, and Nm then needs a stream or r instead.
        /// </summary>
        protected internal string muu = "";
        //constants
        protected internal static int mun = 4096;
        /// <summary>
        /// Character from Jox.fp(). z and tv swap it with '/'.
        /// </summary>
        protected internal static char mup = Jox.fp();
        protected internal static bool muq = ('/' == mup);



        protected internal int Y(Jox file, bool isDirectory)
        {
            return o(file, isDirectory, true);

        }

        /// <summary>
        /// Builds a bitmask from the file's attributes. When useGivenDirectoryFlag is false, the
        /// isDirectory argument is replaced by file.fh(). Example: a hidden, read-only file that is
        /// not a directory gives 2 | 1 = 3.
        /// </summary>
        protected internal int o(Jox file, bool isDirectory, bool useGivenDirectoryFlag)
        {
            int attributes = 0;
            if (!useGivenDirectoryFlag)
            {
                isDirectory = file.fh();
            }
            if (isDirectory)
            {
                attributes |= 16;
            }
            System.IO.FileAttributes fileAttrs = new System.IO.FileInfo(file.fv()).Attributes;
            if ((fileAttrs & System.IO.FileAttributes.Hidden) == System.IO.FileAttributes.Hidden)
            {
                attributes |= 2;
            }
            if ((fileAttrs & System.IO.FileAttributes.ReadOnly) == System.IO.FileAttributes.ReadOnly)
            {
                attributes |= 1;
            }
            if ((fileAttrs & System.IO.FileAttributes.Archive) == System.IO.FileAttributes.Archive)
            {
                attributes |= 32;
            }
            if ((fileAttrs & System.IO.FileAttributes.System) == System.IO.FileAttributes.System)
            {
                attributes |= 4;
            }
            return attributes;
        }

        /// <summary>
        /// Casts the bitmask straight to FileAttributes. This works because the bits o sets equal
        /// the enum's values: ReadOnly 1, Hidden 2, System 4, Directory 16, Archive 32.
        /// </summary>
        protected internal void R(Jox file, int attributes)
        {
            file.i((System.IO.FileAttributes)attributes);
        }
        protected internal string mue = "";
        public string H()
        {
            return mul;
        }
        protected internal bool v = false;
        protected internal bool muf = true;
        protected internal bool mug = true;
        protected internal bool muh = true;
        protected internal bool G = true;
        protected internal bool p = true;

        /// <summary>
        /// Always throws, so code after a call to X never runs.
        /// </summary>
        protected internal void X(int code, string message)
        {
            this.PrepareError();
            throw new Jqo(code, message);
        }

        /// <summary>
        /// Rethrows a Jqo unchanged and wraps any other exception in a new Jqo, so callers only
        /// ever see Jqo.
        /// </summary>
        protected internal void t(System.Exception ex)
        {
            this.PrepareError();
            if (ex is Jqo) throw (Jqo)ex;
            throw new Jqo(ex);

        }

        /// <summary>
        /// Non-immediate error report. Whether it throws depends on s and on the handlers.
        /// </summary>
        protected internal void E(string message, int code, int index, string fileName)
        {
            k(message, code, index, fileName, false);
        }
        //---------------------------------------------------------------------
        // k - reports an error, allowing the immediate-error flag to be set
        //---------------------------------------------------------------------
        protected internal void k(string message, int code, int index, string fileName, bool immediate)
        {
            // The array lets the handler change the flag. True means ignore the error. It starts
            // as true when s or immediate is set. With s false, immediate false and no forwarder,
            // the call throws Jqo(code, message).
            bool[] cancel = new bool[1];
            cancel[0] = s | immediate;
            g(message, code, index, fileName, cancel);
            if (!cancel[0])
            {
                throw new Jqo(code, message);
            }
        }

        private void PrepareError()
        {
        }

        //used for memory operations
        protected internal void w(byte[] data)
        {
            // Replaces the input with an in-memory stream over data and clears the archive path.
            // Any previous state is first reset through o().
            if (this.F()) X(125, "Component is busy.");
            o();
            muj = new JaB(data);
            muu = "";
        }

        /// <summary>
        /// Nv and NU only store the stream. The async form has no await, so it completes
        /// synchronously.
        /// </summary>
        public virtual async System.Threading.Tasks.Task Nv(JaJ stream)
        {
            muj = stream;
        }

        public virtual void NU(JaJ stream)
        {
            muj = stream;
        }

        public virtual async Task<JaJ> g()
        {
            return muj;
        }

        public virtual JaJ E()
        {
            return muj;
        }

        /// <summary>
        /// Sets mui, which Nm counts as a destination when no archive path is given.
        /// </summary>
        public virtual async System.Threading.Tasks.Task H(JaJ stream)
        {
            mui = stream;
        }

        public virtual void o(JaJ stream)
        {
            mui = stream;
        }

        /// <summary>
        /// Resets the state x to 0. It calls Nh only when x is not already 0 and ignores
        /// IOException from it.
        /// </summary>
        protected internal void o()
        {
            if (x != 0)
            {
                try
                {
                    Nh();
                }
                catch (IOException)
                {
                }
            }

            x = 0;
        }

        //---------------------------------------------------------------------
        // m - Disposes this object.
        //---------------------------------------------------------------------
        public override void m(bool disposing)
        {
            // Calls Nh only on an explicit dispose while the base flag biy is false. Any exception
            // is swallowed so that base.m still runs.
            if (disposing && !biy)
            {
                try
                {
                    Nh();
                }
                catch (System.Exception)
                {
                }
            }
            base.m(disposing);
        }

        public long w()
        {
            return mut;
        }
        /// <summary>
        /// Total size used by P as the 100% mark. At 0, progress stays at 0 and U and O send one
        /// final 100 report.
        /// </summary>
        protected internal long mut = 0;
        protected internal int mur = 4;
        public int V()
        {
            return mur;
        }
        /// <summary>
        /// Clamps the level to 0..6. Example: C(9) stores 6 and C(-2) stores 0.
        /// </summary>
        public virtual void C(int level)
        {
            mur = level;
            if (mur < 0) mur = 0;
            if (mur > 6) mur = 6;
        }
        /// <summary>
        /// Default for the ignore flag in k. When true, errors reported through E do not throw
        /// unless a handler clears the flag.
        /// </summary>
        protected internal bool s = false;
        public void M(bool value)
        {
            s = value;
        }

        /// <summary>
        /// When true, B(string[], int, bool) calls f.i and f.M on a read-only existing target.
        /// Otherwise it reports error 112.
        /// </summary>
        protected internal bool d = false;
        public void B(bool value)
        {
            // Sets r, not d, and is refused while busy.
            if (this.F()) X(125, "Component is busy.");
            this.r = value;
        }


        public bool D()
        {
            return this.r;
        }

        /// <summary>
        /// When true, U and O pass the copied bytes to P, and a missing file name or archive path
        /// is allowed.
        /// </summary>
        protected internal bool r = false;
        protected internal void k(string encoding)
        {
            mue = encoding;
        }
        /// <summary>
        /// Running byte count for the current entry, reset to 0 by Nm.
        /// </summary>
        protected internal long mus = 0;
        public virtual void NN(string archive)
        {
            if (this.F()) X(125, "Component is busy.");
            muu = archive;
        }
        public string k()
        {
            return muu;
        }
        /// <summary>
        /// Both NZ and ms set the abort flag v. The copy loops and the end-of-entry steps check it.
        /// </summary>
        public virtual async System.Threading.Tasks.Task NZ()
        {
            v = true;
        }
        public virtual void ms()
        {
            this.v = true;
        }
        /// <summary>
        /// Decides whether fileNames[0] may be written. The one-element array is an in/out slot
        /// because the forwarder may change the name. If the forwarder changes the name or keeps
        /// the overwrite answer true, writing proceeds.
        /// </summary>
        internal bool B(string[] fileNames, int index, bool append)
        {
            bool retVal = false;
            string origFile = fileNames[0];
            Jox f = new Jox(fileNames[0]);
            // When f.j() is false, there is nothing to ask and writing is allowed.
            if (!f.j()) retVal = true; else
            {
                bool[] cancel = new bool[1];
                cancel[0] = J;
                B(fileNames, cancel);
                retVal = !origFile.Equals(fileNames[0]) || cancel[0];
            }

            // Re-created because the forwarder may have replaced the name.
            f = new Jox(fileNames[0]);
            if (f.j() & retVal)
            {
                if ((f.X() & System.IO.FileAttributes.ReadOnly) == System.IO.FileAttributes.ReadOnly)
                {
                    // The read-only case either calls f.i and f.M (when d is set) or refuses. E
                    // may throw here instead of returning, depending on s and the handlers.
                    if (d)
                    {
                        f.i(f.X() & (~System.IO.FileAttributes.ReadOnly));
                        f.M();
                    }
                    else
                    {
                        retVal = false;
                        E("File " + fileNames[0] + " exists and is readonly.", 112, index,
                            fileNames[0]);
                    }
                }
            }

            if (retVal && !append)
            {
                try
                {
                    // Unless appending, the target is opened as Jad and closed again at once. An
                    // IOException then becomes error 112 and a false result.
                    Jad stream = new Jad(fileNames[0]);
                    stream.QN();
                }
                catch (System.IO.IOException exc)
                {
                    E("Unable to write file: " + Jqo.B(exc), 112, index, fileNames[0]);
                    return false;
                }
            }

            return retVal;
        }
        /// <summary>
        /// Prepares a run. It clears the byte count and abort flag. With no archive path it only
        /// checks that some destination exists (mui or r), else error 119. With a path, it runs the
        /// overwrite check and creates the parent directory.
        /// </summary>
        protected internal virtual bool Nm()
        {
            if (this.F()) X(125, "Component is busy.");
            mus = 0;
            this.v = false;
            if (muu.Equals(""))
            {
                if (mui == null)
                {
                    if (!this.r)
                    {
                        X(119, "No output would be produced. Specify an archive or enable streaming.");
                    }
                }

                return true;
            }
            else
            {
                try
                {
                    string[] args = new string[1];
                    args[0] = muu;
                    bool retVal = B(args, 0, false);
                    // Stores back the name the forwarder may have changed.
                    muu = args[0];

                    if (retVal)
                    {
                        q(muu);
                    }

                    return retVal;
                }
                catch (IOException exc)
                {
                    // t always throws, so IOException leaves here as Jqo.
                    this.t(exc);
                    return false;
                }
            }
        }

        /// <summary>
        /// Creates the parent folder of fileName when Jox(path).j() is false. A name without a
        /// separator gives an empty path and nothing is done. Failure raises error 113.
        /// </summary>
        protected internal void q(string fileName)
        {
            string path = this.tt(fileName);
            if (path == null || path.Length == 0) return;
            Jox dirf = new Jox(path);
            if (!dirf.j()) //directory doesn't exist so create it
            {
                bool ok = CreateDirectories(path);
                if (!ok) X(113, "Failed to create necessary directories.");
            }
        }

        /// <summary>
        /// Directory.CreateDirectory builds every missing level. Any exception becomes false.
        /// </summary>
        private bool CreateDirectories(string path)
        {
            try
            {
                Jox dir = new Jox(path);
                string full = dir.fv();
                Directory.CreateDirectory(Path.GetFullPath(full));
            }
            catch (Exception) { return false; }
            return true;
        }

        /// <summary>
        /// Copies one entry from input to a file or stream and returns false when the entry was
        /// skipped. A file is opened only when G is set, fileName is non-empty and no output stream
        /// was given. Only then does this method own and close outputStr.
        /// </summary>
        internal bool U(string fileName, string entryName, JaJ input, long modifiedTime, int index, bool append, JaJ output)
        {
            // With no file name, the entry is useful only when streaming through r.
            if (fileName.Equals("") && !this.r) return false;
            JaJ outputStr = output;

            if (!fileName.Equals("") && G && output == null)
            {
                // Refuses to write over the archive being read by comparing the fv() of both
                // paths.
                if (!muu.Equals(""))
                    if (new Jox(fileName).fv().Equals(new Jox(muu).fv()))
                        throw new System.IO.IOException("Archive may not be overwritten when decompressing.");

                string[] args = new string[1];
                args[0] = fileName;
                // A false overwrite decision skips the entry without error.
                if (!B(args, index, append)) return false;
                fileName = args[0];
                outputStr = new JoY(new Jad(fileName, append));
            }

            try
            {
                byte[] b = new byte[mun];
                int trans;
                int curTransfer = 0;
                int amountToRead = 0;

                if (muk) amountToRead = input.Qe();

                while ((trans = input.T(b, 0, b.Length)) > 0)
                {
                    // After abort, the loop keeps reading until input returns 0 but skips
                    // progress, listeners and output.
                    if (v)
                    {
                        continue;
                    }

                    // For JfS input (unless Np says otherwise), the count comes from input.Nl()
                    // instead of a running sum.
                    if (input is JfS && !Np())
                        mus = ((JfS)input).Nl();
                    else
                        mus += trans;

                    // Without r, P gets a null buffer and length 0, so listeners only see
                    // progress.
                    if (this.r)
                        P(b, trans, entryName, mus);
                    else
                        P(null, 0, entryName, mus);

                    curTransfer += trans;
                    if (outputStr != null) outputStr.O(b, 0, trans);
                    D(0);

                }
                // With mut unknown (0), listeners get one report at 100 percent with JY.bil.
                if (mut == 0)
                {
                    br(JY.bil, entryName, 0, 100);
                }

                //EOF reached and expecting more?
                if (muk && curTransfer != amountToRead && !v)
                {
                    // Example: with muk set, Qe() 5000 and 4096 + 600 bytes copied, 4696 is not
                    // 5000, so error 156 goes to handlers. It throws unless one sets the ignore
                    // flag.
                    bool[] cancel = new bool[1];
                    string msg = "Unexpected EOF in archive.";
                    g(msg, 156, index, fileName, cancel);
                    if (!cancel[0])
                    {
                        X(156, msg);
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Closes only a stream this method opened, ignoring close errors, then rethrows as
                // Jqo.
                try
                {
                    if (outputStr != null && output == null) outputStr.QN();
                }
                catch (System.Exception)
                {
                } // unable to close filestream
                this.t(ex);
            }

            try
            {
                // Closes input except for JfL and JuN instances. A Jqo from that close with code
                // 127 is reported as a checksum error (skipped after abort). Other codes are
                // rethrown.
                if (!(input is JfL) && !(input is JuN)) input.QN();
            }
            catch (Jqo e3)
            {
                try
                {
                    if (outputStr != null && output == null) outputStr.QN();
                }
                catch (System.Exception)
                {
                } // unable to close filestream
                if (e3.n() == 127)
                {
                    //Checksum error
                    if (!v) E("The CRC checksum is incorrect.", 127, index, fileName);
                }
                else
                {
                    throw e3;
                }
            }

            //file must be opened if we are extracting
            if (!fileName.Equals("") && G && output == null)
            {
                outputStr.QN();
                // After abort with muf set, it calls M on the target and ignores failures.
                // Otherwise, with p set, it applies modifiedTime through Jox.B, and a false result
                // or an exception gives error 128.
                if (v && muf)
                {
                    try
                    {
                        new Jox(fileName).M();
                    }
                    catch (System.Exception) { } // can't delete file 
                }
                else if (p)
                {
                    try
                    {
                        bool set = new Jox(fileName).B(modifiedTime);
                        if (!set) E("Unable to set file date.", 128, index, fileName); //can't set file date
                    }
                    catch (System.Exception)
                    {
                        E("Unable to set file date.", 128, index, fileName); //can't set file date
                    }
                }
            }

            return true;
        }
        /// <summary>
        /// Async form of U with the same steps and rules. It reads through input.k, writes through
        /// Al and awaits cT between chunks.
        /// </summary>
        internal async Task<bool> O(string fileName, string entryName, JaJ input, long modifiedTime, int index, bool append, JaJ output)
        {
            if (fileName.Equals("") && !this.r) return false;
            JaJ outputStr = output;

            if (!fileName.Equals("") && G && output == null)
            {
                if (!muu.Equals(""))
                    if (new Jox(fileName).fv().Equals(new Jox(muu).fv()))
                        throw new System.IO.IOException("Archive may not be overwritten when decompressing.");

                string[] args = new string[1];
                args[0] = fileName;
                if (!B(args, index, append)) return false;
                fileName = args[0];
                outputStr = new JoY(new Jad(fileName, append));
            }

            try
            {
                byte[] b = new byte[mun];
                int trans;
                int curTransfer = 0;
                int amountToRead = 0;

                if (muk) amountToRead = input.Qe();

                // As in U, after abort the loop still drains input without processing it.
                while ((trans = await input.k(b, 0, b.Length)) > 0)
                {
                    if (v)
                    {
                        continue;
                    }

                    if (input is JfS && !Np())
                        mus = ((JfS)input).Nl();
                    else
                        mus += trans;

                    if (this.r)
                        P(b, trans, entryName, mus);
                    else
                        P(null, 0, entryName, mus);

                    curTransfer += trans;
                    if (outputStr != null) await outputStr.Al(b, 0, trans);
                    await cT(0);

                }
                if (mut == 0)
                {
                    br(JY.bil, entryName, 0, 100);
                }

                //EOF reached and expecting more?
                if (muk && curTransfer != amountToRead && !v)
                {
                    bool[] cancel = new bool[1];
                    string msg = "Unexpected EOF in archive.";
                    g(msg, 156, index, fileName, cancel);
                    if (!cancel[0])
                    {
                        X(156, msg);
                    }
                }

                b = null;
            }
            catch (System.Exception ex)
            {
                try
                {
                    if (outputStr != null && output == null) outputStr.QN();
                }
                catch (System.Exception)
                {
                } // unable to close filestream
                this.t(ex);
            }

            try
            {
                if (!(input is JfL) && !(input is JuN)) input.QN();
            }
            catch (Jqo e3)
            {
                try
                {
                    if (outputStr != null && output == null) outputStr.QN();
                }
                catch (System.Exception)
                {
                } // unable to close filestream
                if (e3.n() == 127)
                {
                    //Checksum error
                    if (!v) E("The CRC checksum is incorrect.", 127, index, fileName);
                }
                else
                {
                    throw e3;
                }
            }

            //file must be opened if we are extracting
            if (!fileName.Equals("") && G && output == null)
            {
                outputStr.QN();
                if (v && muf)
                {
                    try
                    {
                        new Jox(fileName).M();
                    }
                    catch (System.Exception) { } // can't delete file 
                }
                else if (p)
                {
                    try
                    {
                        bool set = new Jox(fileName).B(modifiedTime);
                        if (!set) E("Unable to set file date.", 128, index, fileName); //can't set file date
                    }
                    catch (System.Exception)
                    {
                        E("Unable to set file date.", 128, index, fileName); //can't set file date
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Reads or writes one named setting. When config.mx() is true it returns the current
        /// value, bools as "True" or "False". Otherwise it stores config.mh() (bools) or the string
        /// value and returns "". Names not matched here go to base.U.
        /// </summary>
        protected internal override async Task<string> U(Jqu config)
        {
            if (config.mQ("encoding"))
            {
                if (config.mx())
                {
                    return mue;
                }

                // Goes through k(string), which stores mue.
                k(config.mJ());

                return "";
            }

            if (config.mQ("overwritereadonlyfiles"))
            {
                if (config.mx())
                {
                    return d.ToString() ?? "";
                }

                d = config.mh();

                return "";
            }

            if (config.mQ("DeleteOnAbort"))
            {
                if (config.mx())
                {
                    return muf.ToString() ?? "";
                }

                muf = config.mh();
                return "";
            }

            if (config.mQ("CloseStreamAfterCompress"))
            {
                if (config.mx())
                {
                    return mug.ToString() ?? "";
                }

                mug = config.mh();
                return "";
            }

            if (config.mQ("CloseStreamAfterExtract"))
            {
                if (config.mx())
                {
                    return muh.ToString() ?? "";
                }

                muh = config.mh();
                return "";
            }

            if (config.mQ("WriteToFile"))
            {
                if (config.mx())
                {
                    return G.ToString() ?? "";
                }

                G = config.mh();
                return "";
            }

            if (config.mQ("PreserveModifiedTime"))
            {
                if (config.mx())
                {
                    return p.ToString() ?? "";
                }

                p = config.mh();
                return "";
            }

            if (config.mQ("fileHashAlgorithm"))
            {
                if (config.mx())
                {
                    return mul ?? "";
                }

                mul = config.mp();
                return "";
            }

            if (config.mQ("CheckForFileLocks"))
            {
                if (config.mx())
                {
                    return mum.ToString() ?? "";
                }

                mum = config.mh();
                return "";
            }

            return await base.U(config);
        }

        /// <summary>
        /// Forwards a chunk and percent to br. Percent is integer division: 512 of mut 2048 gives
        /// 25, and mut 0 gives 0.
        /// </summary>
        public void P(byte[] data, int length, string name, long transferred)
        {
            long percent = 0;
            if (mut != 0) percent = (100 * transferred) / mut;
            // A partial chunk is copied to an exact-length array. Example: 1000 bytes read into
            // the 4096 buffer give a 1000-byte array. A full chunk passes the same buffer that U
            // refills on its next read.
            if (length != 0 && length < data.Length)
            {
                byte[] bytes = new byte[length];
                Array.Copy(data, 0, bytes, 0, length);
                br(bytes, name, transferred, (int)percent);
            }
            else br(data, name, transferred, (int)percent);
        }

        protected internal virtual void br(byte[] data, string name, long transferred, int percent)
        {
            if (muo != null) muo.AQ(data, name, transferred, percent);
        }

        /// <summary>
        /// Overwrite query. With no forwarder, fileNames and overwrite stay as passed.
        /// </summary>
        public void B(string[] fileNames, bool[] overwrite)
        {
            // notify forwarders
            if (muo != null) muo.QQ(fileNames, overwrite);
        }

        /// <summary>
        /// Error query. With no forwarder, ignore keeps the value set by the caller, so k's default
        /// from s decides.
        /// </summary>
        public void g(string message, int code, int index, string fileName, bool[] ignore)
        {
            if (muo != null) muo.cy(message, code, index, fileName, ignore);

        }

        public void a(int index, bool[] cancel)
        {
            if (muo != null) muo.QK(index, cancel);
        }

        public void i(int index)
        {
            if (muo != null) muo.Nd(index);
        }

        /// <summary>
        /// Turns '/' into the mup character.
        /// </summary>
        protected internal string z(string filename)
        {
            return filename.Replace('/', mup);
        }

        /// <summary>
        /// Passes the text after the last ':' to JqY.KW with index i+1 when a colon exists, then
        /// turns mup into '/'.
        /// </summary>
        protected internal string tv(string filename)
        {
            int i = filename.LastIndexOf(':');
            if (!(i == -1))
                filename = JqY.KW(filename, i + 1);
            return filename.Replace(mup, '/');
        }

        /// <summary>
        /// Directory part for q, chosen by the last separator index i from tG. Example: "C:\x.txt"
        /// gives i = 2 with ':' before it, so JqY.UO gets (filename, 0, 3). No separator gives "".
        /// </summary>
        protected internal string tt(string filename)
        {
            int i = tG(filename);
            if (i == 0) return JqY.UO(filename, 0, 1);
            else if (i == -1) return "";
            else if (i > 1 && filename[i - 1] == ':') return JqY.UO(filename, 0, i + 1);
            else return JqY.UO(filename, 0, i);
        }

        /// <summary>
        /// Unescapes brackets, so "a\[1\].txt" becomes "a[1].txt".
        /// </summary>
        protected internal string tx(string filename)
        {
            return filename.Replace("\\[", "[").Replace("\\]", "]");
        }

        /// <summary>
        /// Returns filename unchanged when it has no separator. Otherwise it passes i+1 to JqY.KW.
        /// </summary>
        protected internal string tw(string filename)
        {
            int i = tG(filename);
            if (i == -1)
            {
                return filename;
            }
            else
            {
                return JqY.KW(filename, i + 1);
            }

        }

        /// <summary>
        /// Index of the last '\' or '/', whichever is later, or -1. Example: "a/b\c" gives 3.
        /// </summary>
        protected internal int tG(string filename)
        {
            int backslash = filename.LastIndexOf('\\');
            int l = filename.LastIndexOf('/');
            if (backslash > l) l = backslash;
            return l;
        }

        /// <summary>
        /// Returning true makes U and O count bytes themselves instead of asking JfS input.
        /// </summary>
        protected internal virtual bool Np()
        {
            return false;
        }
    }
}
