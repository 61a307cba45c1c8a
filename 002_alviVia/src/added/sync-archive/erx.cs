using System;
using System.IO;

namespace alviVia
{
    /// <summary>
    /// Base of the sync archive components (erg, and the tar component eru under it); twin of the
    /// async JuS. G is the archive file, xmp / xmq the output / input stream used instead of it,
    /// xmo the encoding of names, I the state (2 and 3 busy), s the abort flag, m the
    /// write-to-progress-event (streaming) flag, W WriteToFile, Q PreserveModifiedTime, xmv / xmw the
    /// bytes done / in all, l the listener that gets the data, overwrite, error and file callbacks.
    /// </summary>
    internal abstract class erx : egJ
    {
        protected internal abstract void xT();

        public erx(object owner) : base(owner)
        {
            Tr(0);
        }

        protected internal int I = 0;
        protected internal BSi xmp = null;
        protected internal BSi xmq = null;
        protected internal bool K = false;
        protected internal string mul = "";
        protected internal bool xmr = false;
        internal eze l = null;
        protected internal bool e = true;
        protected internal string G = "";
        protected internal static int f = 4096;
        /// <summary>The platform separator. y is true on systems that use '/'.</summary>
        protected internal static char xms = Bhq.hU();
        protected internal static bool y = ('/' == xms);
        protected internal string xmo = "";
        protected internal bool s = false;
        protected internal bool muf = true;
        protected internal bool b = true;
        protected internal bool muh = true;
        protected internal bool W = true;
        protected internal bool Q = true;
        protected internal bool m = false;
        protected internal bool d = false;
        protected internal bool ignoreErrors = false;
        protected internal long xmv = 0;
        protected internal long xmw = 0;
        private int level = 4;

        protected internal bool t()
        {
            // States 2 and 3 count as busy. The setters that check this refuse changes while an
            // operation runs.
            return I == 2 || I == 3;
        }

        /// <summary>
        /// DOS-style attribute bits: 1 read-only, 2 hidden, 4 system, 16 directory, 32 archive.
        /// </summary>
        protected internal int B(Bhq file, bool isDirectory)
        {
            int attributes = isDirectory ? 16 : 0;
            FileAttributes fileAttrs = new FileInfo(file.he()).Attributes;
            if ((fileAttrs & FileAttributes.Hidden) == FileAttributes.Hidden) attributes |= 2;
            if ((fileAttrs & FileAttributes.ReadOnly) == FileAttributes.ReadOnly) attributes |= 1;
            if ((fileAttrs & FileAttributes.Archive) == FileAttributes.Archive) attributes |= 32;
            if ((fileAttrs & FileAttributes.System) == FileAttributes.System) attributes |= 4;
            return attributes;
        }

        protected internal void o(int code, string message)
        {
            throw new ewr(code, message);
        }

        protected internal void k(Exception ex)
        {
            if (ex is ewr) throw (ewr)ex;
            throw new ewr(ex);
        }

        protected internal void Y(string message, int code, int index, string fileName)
        {
            X(message, code, index, fileName, false);
        }

        /// <summary>
        /// Reports an error to the listener, which may cancel it; the answer starts true when errors
        /// are ignored or the error is immediate, and the exception is thrown only if it ends false.
        /// </summary>
        protected internal void X(string message, int code, int index, string fileName, bool immediate)
        {
            bool[] cancel = new bool[1];
            cancel[0] = ignoreErrors | immediate;
            if (l != null) l.bI(message, code, index, fileName, cancel);
            if (!cancel[0]) throw new ewr(code, message);
        }

        /// <summary>Sets the data of the archive to read from memory.</summary>
        protected internal void P(byte[] data)
        {
            if (t()) o(125, "Component is busy.");
            o();
            xmq = new BSK(data);
            G = "";
        }

        /// <summary>Runs the cleanup xT only when the state is not idle; the state goes back to 0.</summary>
        protected internal void o()
        {
            if (I != 0)
            {
                try
                {
                    xT();
                }
                catch (IOException)
                {
                }
            }
            I = 0;
        }

        public override void Te(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    xT();
                }
                catch (Exception)
                {
                }
            }
            base.Te(disposing);
        }

        public int C()
        {
            return level;
        }

        /// <summary>Clamps the level to 0..6.</summary>
        public virtual void D(int value)
        {
            level = Math.Max(0, Math.Min(6, value));
        }

        public void V(bool value)
        {
            ignoreErrors = value;
        }

        public bool M()
        {
            return m;
        }

        public void S(bool value)
        {
            if (t()) o(125, "Component is busy.");
            m = value;
        }

        protected internal void j(string encoding)
        {
            xmo = encoding;
        }

        public virtual void rl(string archive)
        {
            if (t()) o(125, "Component is busy.");
            G = archive;
        }

        public string B()
        {
            return G;
        }

        public virtual void xO()
        {
            s = true;
        }

        /// <summary>
        /// Decides whether fileNames[0] may be written: a missing file always; an existing one when
        /// the listener (asked with e as the default answer) agrees or renames the target.
        /// </summary>
        internal bool B(string[] fileNames, int index, bool append)
        {
            bool result;
            string original = fileNames[0];
            if (!new Bhq(fileNames[0]).pp()) result = true;
            else
            {
                bool[] overwrite = { e };
                if (l != null) l.KZ(fileNames, overwrite);
                result = !original.Equals(fileNames[0]) || overwrite[0];
            }
            string target = fileNames[0];
            if (File.Exists(target) && result && (File.GetAttributes(target) & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
            {
                if (d)
                {
                    File.SetAttributes(target, File.GetAttributes(target) & ~FileAttributes.ReadOnly);
                    new Bhq(target).ph();
                }
                else
                {
                    result = false;
                    Y("File " + target + " exists and is readonly.", 112, index, target);
                }
            }
            // Unless appending, the target is opened and closed at once, which tests that it can be
            // written.
            if (result && !append)
            {
                try
                {
                    new BSC(target).vQ();
                }
                catch (IOException ex)
                {
                    Y("Unable to write file: " + ewr.n(ex), 112, index, target);
                    return false;
                }
            }
            return result;
        }

        /// <summary>
        /// Prepares an output archive: resets the progress count and the abort flag. With no archive
        /// path it needs an output stream or streaming mode (else 119).
        /// </summary>
        protected internal virtual bool xK()
        {
            if (t()) o(125, "Component is busy.");
            xmv = 0;
            s = false;
            if (G.Equals(""))
            {
                if (xmp == null && !m) o(119, "No output would be produced. Specify an archive or enable streaming.");
                return true;
            }
            try
            {
                string[] names = { G };
                bool result = B(names, 0, false);
                G = names[0];
                if (result) i(G);
                return result;
            }
            catch (IOException ex)
            {
                k(ex);
                return false;
            }
        }

        /// <summary>Creates the folder of fileName when it does not exist (else 113).</summary>
        protected internal void i(string fileName)
        {
            string path = w(fileName);
            if (path == null || path.Length == 0) return;
            if (!new Bhq(path).pp())
            {
                try
                {
                    Directory.CreateDirectory(Path.GetFullPath(path));
                }
                catch (Exception)
                {
                    o(113, "Failed to create necessary directories.");
                }
            }
        }

        /// <summary>
        /// Copies one entry's data from input to the file fileName (when W is on and no output stream
        /// is given) or to output, reporting progress; closes the input, then the file, and deletes
        /// it after an abort or sets its date.
        /// </summary>
        internal bool Y(string fileName, string entryName, BSi input, long modifiedTime, int index, bool append, BSi output)
        {
            if (fileName.Equals("") && !m) return false;
            BSi target = output;
            if (!fileName.Equals("") && W && output == null)
            {
                // Writing over the archive being read would destroy the source mid-read.
                if (!G.Equals("") && new Bhq(fileName).he().Equals(new Bhq(G).he()))
                    throw new IOException("Archive may not be overwritten when decompressing.");
                string[] names = { fileName };
                if (!B(names, index, append)) return false;
                fileName = names[0];
                target = new BSC(fileName, append);
            }
            try
            {
                byte[] buffer = new byte[f];
                int read;
                long copied = 0;
                long expected = K ? input.vA() : 0;
                while ((read = input.Af(buffer, 0, buffer.Length)) > 0)
                {
                    // After an abort the input is still drained, but nothing else is done.
                    if (s) continue;
                    xmv += read;
                    if (m) o(buffer, read, entryName, xmv);
                    else o(null, 0, entryName, xmv);
                    copied += read;
                    if (target != null) target.WQ(buffer, 0, read);
                    Tf(0);
                }
                // With an unknown total no percentage can be computed: one report at 100.
                if (xmw == 0) WN(ewY.h, entryName, 0, 100);
                if (K && copied != expected && !s)
                {
                    bool[] cancel = new bool[1];
                    string message = "Unexpected EOF in archive.";
                    if (l != null) l.bI(message, 156, index, fileName, cancel);
                    if (!cancel[0]) o(156, message);
                }
            }
            catch (Exception ex)
            {
                try
                {
                    if (target != null && output == null) target.vQ();
                }
                catch (Exception)
                {
                }
                k(ex);
            }
            try
            {
                input.vQ();
            }
            catch (ewr ex)
            {
                try
                {
                    if (target != null && output == null) target.vQ();
                }
                catch (Exception)
                {
                }
                if (ex.E() != 127) throw;
                if (!s) Y("The CRC checksum is incorrect.", 127, index, fileName);
            }
            if (!fileName.Equals("") && W && output == null)
            {
                target.vQ();
                if (s && muf)
                {
                    new Bhq(fileName).ph();
                }
                else if (Q)
                {
                    try
                    {
                        new Bhq(fileName).X(modifiedTime);
                    }
                    catch (Exception)
                    {
                        Y("Unable to set file date.", 128, index, fileName);
                    }
                }
            }
            return true;
        }

        protected internal override string TO(ewq setting)
        {
            if (setting.S("encoding"))
            {
                if (setting.Or()) return xmo;
                j(setting.OJ());
                return "";
            }
            if (setting.S("overwritereadonlyfiles"))
            {
                if (setting.Or()) return d.ToString();
                d = setting.Op();
                return "";
            }
            if (setting.S("DeleteOnAbort"))
            {
                if (setting.Or()) return muf.ToString();
                muf = setting.Op();
                return "";
            }
            if (setting.S("CloseStreamAfterCompress"))
            {
                if (setting.Or()) return b.ToString();
                b = setting.Op();
                return "";
            }
            if (setting.S("CloseStreamAfterExtract"))
            {
                if (setting.Or()) return muh.ToString();
                muh = setting.Op();
                return "";
            }
            if (setting.S("WriteToFile"))
            {
                if (setting.Or()) return W.ToString();
                W = setting.Op();
                return "";
            }
            if (setting.S("PreserveModifiedTime"))
            {
                if (setting.Or()) return Q.ToString();
                Q = setting.Op();
                return "";
            }
            if (setting.S("fileHashAlgorithm"))
            {
                if (setting.Or()) return mul;
                mul = setting.OJ();
                return "";
            }
            if (setting.S("CheckForFileLocks"))
            {
                if (setting.Or()) return xmr.ToString();
                xmr = setting.Op();
                return "";
            }
            return base.TO(setting);
        }

        /// <summary>Reports progress: the data (only length bytes of it), the entry name, the bytes done.</summary>
        public void o(byte[] data, int length, string name, long transferred)
        {
            long percent = xmw != 0 ? 100 * transferred / xmw : 0;
            if (length != 0 && length < data.Length)
            {
                byte[] bytes = new byte[length];
                Array.Copy(data, 0, bytes, 0, length);
                data = bytes;
            }
            WN(data, name, transferred, (int)percent);
        }

        protected internal virtual void WN(byte[] data, string name, long transferred, int percent)
        {
            if (l != null) l.Wm(data, name, transferred, percent);
        }

        public void j(int index, bool[] skip)
        {
            if (l != null) l.Is(index, skip);
        }

        public void M(int index)
        {
            if (l != null) l.rT(index);
        }

        /// <summary>The name with '/' turned into the platform separator.</summary>
        protected internal string L(string name)
        {
            return name.Replace('/', xms);
        }

        /// <summary>The name as stored in an archive: no drive, '/' separators.</summary>
        protected internal string t(string name)
        {
            int colon = name.LastIndexOf(':');
            if (colon != -1) name = name.Substring(colon + 1);
            return name.Replace(xms, '/');
        }

        /// <summary>The folder part of a path ("" when there is none).</summary>
        protected internal string w(string path)
        {
            int i = LastSeparator(path);
            if (i == 0) return path.Substring(0, 1);
            if (i == -1) return "";
            if (i > 1 && path[i - 1] == ':') return path.Substring(0, i + 1);
            return path.Substring(0, i);
        }

        /// <summary>The path with escaped brackets ("\[" and "\]") unescaped.</summary>
        protected internal string X(string path)
        {
            return path.Replace("\\[", "[").Replace("\\]", "]");
        }

        /// <summary>The name part of a path.</summary>
        protected internal string q(string path)
        {
            int i = LastSeparator(path);
            return i == -1 ? path : path.Substring(i + 1);
        }

        private static int LastSeparator(string path)
        {
            return Math.Max(path.LastIndexOf('\\'), path.LastIndexOf('/'));
        }

        protected internal virtual bool xm()
        {
            return false;
        }
    }
}
