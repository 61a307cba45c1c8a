using System;
using System.Text;

namespace alviVia
{
    /// <summary>
    /// Core of every sync engine object a component holds: its context (the lock and sync root,
    /// vdz), the charset codec for its text (vdu), the error an event handler raised (vdv), the
    /// configuration entry point (TO), and the engine-wide constants and FIPS flag.
    /// </summary>
    internal class ewY
    {
        /// <summary>No bytes.</summary>
        public static readonly byte[] h = new byte[0];
        /// <summary>A line break, CR LF.</summary>
        public static readonly byte[] U = { 13, 10 };
        /// <summary>The end of a header block, CR LF CR LF.</summary>
        public static readonly byte[] c = { 13, 10, 13, 10 };
        /// <summary>A record terminator, CR LF.</summary>
        public static readonly byte[] Y = { 13, 10 };
        /// <summary>A line break as text.</summary>
        public static readonly string s = "\r\n";
        /// <summary>Whether only FIPS-compliant algorithms are used (the UseFIPSCompliantAPI setting).</summary>
        public static bool vdr;

        /// <summary>The context: the object that synchronises access and that waiting threads wait on.</summary>
        protected internal object vdz;
        /// <summary>The codec of the engine's text.</summary>
        protected internal Codec vdu = new Codec();
        /// <summary>The error an event handler raised, pending until i() throws it.</summary>
        protected internal ewr vdv;

        protected internal bool vea = true;
        private string product = "";
        private string build = "";

        public ewY(object context)
        {
            vdz = context ?? new object();
        }

        /// <summary>Compares two texts ignoring case: 0 when equal.</summary>
        public static int k(string a, string b)
        {
            return string.Compare(a, b, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>Releases the engine (Te(true)).</summary>
        public void Dispose()
        {
            Te(true);
        }

        /// <summary>
        /// Teardown; engines override it to close and release what they hold, then call this one,
        /// which drops a pending handler error.
        /// </summary>
        public virtual void Te(bool disposing)
        {
            vdv = null;
        }

        /// <summary>Whether the platform's own crypto API (Windows) is available.</summary>
        public static bool P()
        {
            return Environment.OSVersion.Platform == PlatformID.Win32NT;
        }

        /// <summary>Whether the managed (.NET) crypto classes are used rather than the platform's API.</summary>
        public bool D()
        {
            return vea;
        }

        /// <summary>Chooses the managed crypto classes (true) or the platform's API (false).</summary>
        public void P(bool managed)
        {
            vea = managed;
        }

        /// <summary>The context (sync root).</summary>
        public object M()
        {
            return vdz;
        }

        /// <summary>Sets the context (sync root).</summary>
        public void Tl(object context)
        {
            vdz = context ?? new object();
        }

        /// <summary>The codec of the engine's text.</summary>
        public Codec S()
        {
            return vdu;
        }

        /// <summary>The charset name of the engine's text ("" for the default, UTF-8).</summary>
        public string H()
        {
            return vdu.V();
        }

        /// <summary>The charset name of the engine's text, as H() (etS asks for it under this name).</summary>
        public string V()
        {
            return vdu.V();
        }

        /// <summary>The length of a name (0 for null).</summary>
        public int L(string name)
        {
            return name == null ? 0 : name.Length;
        }

        /// <summary>Sets the product name the component gives the engine.</summary>
        public void u(string productName)
        {
            product = productName ?? "";
        }

        /// <summary>Sets the build number the component gives the engine.</summary>
        public void E(string buildNumber)
        {
            build = buildNumber ?? "";
        }

        /// <summary>Keeps the error an event handler raised; i() throws it.</summary>
        public virtual void TT(Exception error)
        {
            if (error == null) return;
            vdv = error as ewr ?? new ewr(error);
        }

        /// <summary>Throws (and clears) the error an event handler raised, if any.</summary>
        public void i()
        {
            ewr pending = vdv;
            if (pending != null)
            {
                vdv = null;
                throw pending;
            }
        }

        /// <summary>Reports an error to the engine's listener; the root has none, derived engines override it.</summary>
        public virtual void FireError(int code, string description)
        {
            // The root engine has no listener to tell; engines with an owner override this.
        }

        /// <summary>Applies or reads a configuration setting ("Name" or "Name=Value").</summary>
        public string TO(string setting)
        {
            return TO(new ewq(setting));
        }

        /// <summary>
        /// The settings every engine knows; derived engines handle their own first and pass the
        /// rest here. A query returns the current value; a set returns "". Unknown names give "".
        /// </summary>
        protected internal virtual string TO(ewq setting)
        {
            if (setting.S("UseFIPSCompliantAPI"))
            {
                if (setting.Or()) return vdr.ToString();
                vdr = setting.Op();
            }
            return "";
        }

        /// <summary>Text to bytes and back in one charset (UTF-8 when none is named).</summary>
        internal sealed class Codec
        {
            private string name = "";
            private Encoding encoding = new UTF8Encoding(false);

            /// <summary>Sets the charset by name ("" for the default, UTF-8).</summary>
            public void g(string charset)
            {
                name = charset ?? "";
                encoding = name.Length == 0 ? new UTF8Encoding(false) : Encoding.GetEncoding(name);
            }

            /// <summary>The charset name ("" for the default).</summary>
            public string V()
            {
                return name;
            }

            /// <summary>The charset name ("" for the default).</summary>
            public string o()
            {
                return name;
            }

            /// <summary>The text data stands for.</summary>
            public string C(byte[] data)
            {
                return encoding.GetString(data);
            }

            /// <summary>The text count bytes of data from offset stand for.</summary>
            public string C(byte[] data, int offset, int count)
            {
                return encoding.GetString(data, offset, count);
            }

            /// <summary>text as bytes.</summary>
            public byte[] L(string text)
            {
                return encoding.GetBytes(text ?? "");
            }
        }
    }
}
