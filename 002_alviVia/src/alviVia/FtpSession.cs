using alviVia;
using System;

namespace alviVia
{
    internal sealed partial class AsyncFtpSession : Sz
    {
        #region Fields

        /// <summary>
        /// Only P reads this flag; the constructor and ResetState set it to false.
        /// </summary>
        private bool statusFlag;

        private bool flagA;

        private bool flagB;

        private bool flagC;

        private bool flagD;

        private bool flagE;

        private bool flagF;

        private bool flagG;

        private string textA;

        /// <summary>
        /// Helper built in Initialize from this session and biz; cv, bl and bN pass their values to
        /// it, and m disposes it.
        /// </summary>
        private hB Y;

        private int dlg;

        internal int J;

        private string dlh;

        private string[] dli;

        private string[] itemsB;

        private bool dlk;

        private bool dll;

        private string dlm;

        private string dln;

        private string dlo;

        private int y;

        private string p;

        private string dlp;

        private bool flagJ;

        private string dlr;

        private string remoteFile;

        private string textE;

        private bool dlt;

        private bool flagL;

        private bool flagM;

        private bool flagN;

        private bool dlv;

        private bool dlw;

        private bool dlx;

        private bool dly;

        private bool flagS;

        private string s;

        private int dlz;

        private string d;

        private string dma;

        private hM h;

        /// <summary>
        /// Custom listing pattern that hb builds from the text after '|'; null while no custom
        /// format is set.
        /// </summary>
        private Jqa dmb;

        /// <summary>
        /// The raw string last given to hb, returned unchanged by Et.
        /// </summary>
        private string customListingFormat;

        /// <summary>
        /// dmc, dmd, dme and dmf hold the four integers parsed by hb and stay -1 until a custom
        /// format is set.
        /// </summary>
        private int dmc;

        private int dmd;

        private int dme;

        private int dmf;

        /// <summary>
        /// Text after '=' in the fourth hb field, or "" when that field has no '='.
        /// </summary>
        private string dmg;

        private Jqa dmh;

        private Jqa dmi;

        private Jqa I;

        private oK dmj;

        private he dmk;

        private bool iR;

        private Joi dml;

        private bool dmm;

        private bool flagV;

        private bool dmo;

        private int dmp;

        private bool flagX;

        private bool flagY;

        private bool flagZ;

        private string textH;

        private string textI;

        private bool flagExtra;

        private int dmt;

        public byte[] b;

        #endregion

        /// <summary>
        /// Defaults are assigned first, because Initialize and ResetState read or replace several
        /// of them.
        /// </summary>
        public AsyncFtpSession(object container, object proxy) : base(container, proxy)
        {
            statusFlag = false;
            flagA = false;
            flagB = false;
            flagC = true;
            flagD = false;
            flagE = false;
            flagF = true;
            flagG = true;
            textA = "";
            Y = null;
            dlg = 0;
            J = 0;
            dlh = "0";
            dli = new string[0];
            itemsB = new string[0];
            dlk = false;
            dll = false;
            dlm = "";
            dln = "";
            dlo = "";
            y = 0;
            p = "";
            dlp = "";
            flagJ = false;
            dlr = "";
            remoteFile = "";
            textE = "";
            dlt = false;
            flagL = false;
            flagM = true;
            flagN = false;
            dlv = false;
            dlw = false;
            dlx = false;
            dly = false;
            flagS = true;
            s = "";
            dlz = -1;
            // .NET custom format: month and day without a leading zero, four-digit year, and a
            // 12-hour clock with an AM/PM designator.
            d = "M/d/yyyy hh:mm:ss tt";
            dma = "";
            h = null;
            dmb = null;
            customListingFormat = "";
            dmc = -1;
            dmd = -1;
            dme = -1;
            dmf = -1;
            dmg = "";
            // Matches lines that start with d, l or -, followed by three rwx-style permission
            // triples. It captures the type character, a size, a date that ends in a year or a
            // time, and the rest of the line as the name.
            dmh = new Jqa(@"([dl\-])(?:(?:[r\-][w\-][xst\-]){3})\s+\d*\s+(?:\S+\s+){0,2}\S+\s+(\d+)\s+((?:(?:[ \d]\d\s+[A-Z\u00C0-\u00ff][a-z\u00C0-\u00ff][a-z\u00C0-\u00ff])|(?:[A-Z\u00C0-\u00ff][a-z\u00C0-\u00ff][a-z\u00C0-\u00ff]\s+[ \d]\d)|(?:\d?\d\w\s+[ \d]\d\w))\s+(?:(?:\d\d\d\d\w?)|(?:\d{1,2}:\d\d(?:\s+(?:AM|PM))?)))\s+(.*)", 5);
            // Matches a date like dd-dd-dd or dd-dd-dddd with an hh:mm time and optional AM/PM. It
            // then captures either <DIR> or a size, and the rest of the line as the name.
            dmi = new Jqa(@"(\d\d-\d\d-\d\d(?:\d\d)?\s+\d\d:\d\d(?:AM|PM)?)\s+(<DIR>|\d+)\s+(.*)", 5);
            // Matches a nine-position flag field followed by -TCP or -FTP and a literal A. It
            // captures a size, a three-letter-month date with a time, and the name.
            I = new Jqa(@"[I-][AC-][R-][T-][E-][M-][U-][N-][P-]-(?:TCP|FTP)\s+[A]\s+[^\s]+\s+\d+\s+(\d+)\s+([A-Z][a-z][a-z]\s?\d\d\s+\d\d:\d\d)\s+(.*)", 5);
            this.dmj = null;
            dmk = null;
            iR = true;
            dml = new Joi();
            dmm = true;
            flagV = false;
            dmo = false;
            dmp = 7;
            flagX = false;
            flagY = false;
            flagZ = true;
            textH = "";
            textI = "";
            flagExtra = false;
            dmt = 0;
            b = JY.bil;
            // G runs before Initialize, so dmj already holds the container when the helpers are
            // built.
            G(container);
            Initialize();
        }

        public override void G(object obj)
        {
            // Only an oK container is kept in dmj, but every object is still passed on to base.G.
            if (obj is oK) dmj = (oK)obj;

            base.G(obj);
        }

        private void Initialize()
        {
            dmk = new he(this, biz);
            // Any earlier hB is closed through m(true) before it is replaced; in the constructor Y
            // is still null, so this is skipped.
            if (Y != null)
            {
                Y.m(true);
                Y = null;
            }
            Y = new hB(this, biz);
            // Dz receives the port, as setURL also shows; 21 stays unless a URL names another
            // port.
            Dz(21);
            JD(JY.bin);
            QK(true);
            dlg = 0;
            J = 0;
            dll = false;
            flagM = true;
            flagB = false;
            flagC = true;
            dlv = dlw = false;
            dlx = false;
            flagS = true;
            dly = false;
            flagJ = false;
            dlt = false;
            ResetState();
            by("");
        }

        public override void m(bool disposing)
        {
            if (Y != null)
            {
                Y.Dispose();
            }
            base.m(disposing);
        }

        #region Methods

        private string decodeItem(string item)
        {
            // Empty input returns "" without creating a JoP.
            if (JqY.bL(item)) return "";

            // The item is loaded with M, processed with n, and the result is read back with F.
            JoP urlDecodeUtf = new JoP();
            urlDecodeUtf.M(item);
            urlDecodeUtf.n();
            return urlDecodeUtf.F();
        }
        private bool setURL(string url)
        {
            // These defaults are used for any part the URL leaves out; for example, a URL with no
            // path leaves path and filename as "".
            bool isImplicit = false;
            bool bracketHost = false;
            string host = "";
            string user = "";
            string password = "";
            int port = 21;
            string path = "";
            string filename = "";
            string typeSpecification = "";

            try
            {
                // Parse out URL
                url = url.Trim();
                if (url.StartsWith("ftp://", System.StringComparison.Ordinal))
                {
                    url = JqY.KW(url, "ftp://".Length);
                    port = 21;
                }
                else if (url.StartsWith("ftps://", System.StringComparison.Ordinal))
                {
                    url = JqY.KW(url, "ftps://".Length);
                    isImplicit = true;
                    port = 990;
                }
                else
                {
                    // For any other scheme, false is returned before any setter runs.
                    return false;
                }

                // considers: user:password@host:port/path/filename

                int i;
                // The split is at the first '@' before the first '/', so an '@' inside the password
                // ends the user part early.
                int slash = url.IndexOf("/", System.StringComparison.Ordinal);
                i = url.IndexOf("@", System.StringComparison.Ordinal);
                // An '@' that appears only after the first '/' belongs to the path, so it is not
                // treated as a login.
                if (i >= 0 && (slash < 0 || i < slash))
                {
                    string s = JqY.UO(url, 0, i);
                    url = JqY.KW(url, i + 1).Trim();
                    string[] info = JqY.Qp(s, ":");
                    // If Qp yields neither one nor two parts, the whole URL is rejected and no
                    // setting is applied.
                    if (info.Length != 2 && info.Length != 1) return false;
                    user = info[0];
                    password = info.Length > 1 ? info[1] : "";
                }

                // The host part ends at the first '/', or at the end of the string; url keeps the
                // leading '/' for the path step below.
                i = url.IndexOf("/", System.StringComparison.Ordinal);
                if (i < 0) i = url.Length;
                string hp = JqY.UO(url, 0, i);
                url = JqY.KW(url, i);

                i = hp.LastIndexOf(":", System.StringComparison.Ordinal);
                int last = hp.LastIndexOf("]", System.StringComparison.Ordinal);
                // The port colon must come after any ']'. "[::1]:2121" gives port 2121, while
                // "[::1]" has its last ':' inside the brackets and keeps the default. A leading
                // ':' (i == 0) is not treated as a port.
                if (i > 0 && i > last)
                {
                    string p = JqY.KW(hp, i + 1);
                    hp = JqY.UO(hp, 0, i);
                    // A non-numeric port throws here, and the catch below turns that into false.
                    port = int.Parse(p);
                }
                hp = hp.Trim();
                if (hp.StartsWith("[", System.StringComparison.Ordinal) && hp.EndsWith("]", System.StringComparison.Ordinal))
                {
                    // The brackets are removed from the host, and QI is later told the host was
                    // bracketed.
                    host = JqY.UO(hp, 1, hp.Length - 1);
                    bracketHost = true;
                }
                else
                {
                    host = hp;
                }


                // considers: ;type=a for ex.
                if (url.Contains(";"))
                {
                    // Only the last ';' starts the type part; for example, "/d/f.txt;type=I"
                    // leaves url "/d/f.txt" and typeSpecification "I".
                    i = url.LastIndexOf(";", System.StringComparison.Ordinal);
                    typeSpecification = JqY.KW(url, i + 1).Trim();
                    url = JqY.UO(url, 0, i).Trim();

                    // The suffix must begin with "type" and then "="; anything else rejects the
                    // URL. Text from '+' onward is dropped, so "type=A+x" becomes "a".
                    if (typeSpecification.StartsWith("type", System.StringComparison.Ordinal)) typeSpecification = JqY.KW(typeSpecification, 4).Trim(); else return false;
                    if (typeSpecification.StartsWith("=", System.StringComparison.Ordinal)) typeSpecification = JqY.KW(typeSpecification, 1).Trim(); else return false;
                    i = typeSpecification.IndexOf("+", System.StringComparison.Ordinal);
                    if (i >= 0) typeSpecification = JqY.UO(typeSpecification, 0, i);
                    typeSpecification = typeSpecification.ToLower(System.Globalization.CultureInfo.InvariantCulture);

                }

                // For "/dir/sub/file.txt", the last '/' is at index 8, which gives path "/dir/sub"
                // and filename "file.txt".
                i = url.LastIndexOf("/", System.StringComparison.Ordinal);
                if (i == 0)
                {  // url = "/remote.txt"
                    path = "/";
                    filename = JqY.KW(url, 1);
                }
                else if (i > 0)
                {
                    path = JqY.UO(url, 0, i);
                    filename = JqY.KW(url, i + 1);
                }
            }
            catch (Exception)
            {
                return false;
            }

            QI(bracketHost);
            DD(isImplicit);
            // An empty user or password after decoding leaves the earlier login in place instead
            // of clearing it.
            if (!JqY.bL(decodeItem(user))) hW(decodeItem(user));
            if (!JqY.bL(decodeItem(password))) hG(decodeItem(password));
            // base.by is used instead of this.by, because the override would call setURL again
            // with the bare host.
            base.by(decodeItem(host));
            Dz(port);
            Jor.B(hU(decodeItem(path)));
            hd(decodeItem(filename));
            // Only type "i" changes anything, through ha(2); "a" and every other value are
            // ignored.
            if (typeSpecification.Equals("i")) Jor.B(ha(2));
            return true;
        }

        public override void by(string value)
        {
            base.by(value);
            // The raw value is stored on the base first. The parse result is ignored, so an
            // unparsable value is still kept there.
            setURL(value);
        }

        public bool P() => statusFlag;

        public void S(bool value)
        {
            flagA = value;
        }
        public bool j() => flagA;

        public void j(bool value)
        {
            flagB = value;
        }
        public bool D() => flagB;

        public bool t() => flagE;
        public void a(bool value)
        {
            flagE = value;
        }

        public bool S() => flagF;
        public void F(bool value)
        {
            flagF = value;
        }

        public bool M() => flagG;
        public void M(bool value)
        {
            flagG = value;
        }

        public override void QO(string value)
        {
            base.QO(value);

            // Once base.i is non-empty, base.v is cleared.
            if (base.i.Length != 0)
            {
                base.v = null;
            }
        }

        public bool Ey() => dmm;

        public void hv(bool value)
        {
            dmm = value;
        }

        public bool EP() => flagV;

        public void hc(bool value)
        {
            flagV = value;
        }

        private bool isFlagQ() => dlx;

        private void setFlagQ(bool value)
        {
            dlx = value;
        }

        public override void cv(int value)
        {
            if (Y != null)
            {
                // Y is checked for null here, but bl and bN below call it directly and depend on
                // Initialize having created it.
                Y.cv(value);
            }
            base.cv(value);
        }

        public override void bl(int value)
        {
            // Here the base is updated before Y, which is the reverse of the order in cv.
            base.bl(value);
            Y.bl(value);
        }

        public override void bN(int value)
        {
            base.bN(value);
            Y.bN(value);
        }

        /// <summary>
        /// Returns login, file names and listing patterns to their constructor defaults. flagB,
        /// flagC, dll, flagJ, dlt, flagM, dlv through flagS, J and dlg are not touched
        /// here; Initialize sets those itself.
        /// </summary>
        private void ResetState()
        {
            // A chained assignment clears the login name, password, dlp, base.i, dlr and
            // remoteFile together.
            dlm = p = dlp = base.i = dlr = remoteFile = "";
            dmm = true;
            flagV = false;
            statusFlag = false;
            flagA = false;
            flagD = false;
            flagE = false;
            flagF = true;
            flagG = true;
            textA = "";
            dlh = "0";
            dli = new string[0];
            itemsB = new string[0];
            dlk = false;
            dln = "";
            dlo = "";
            y = 0;
            textE = "";
            flagL = false;
            flagN = false;
            s = "";
            dlz = -1;
            d = "M/d/yyyy hh:mm:ss tt";
            dma = "";
            h = null;
            dmb = null;
            customListingFormat = "";
            dmc = -1;
            dmd = -1;
            dme = -1;
            dmf = -1;
            dmg = "";
            // The listing patterns are rebuilt as new Jqa objects rather than kept from before.
            dmh = new Jqa(@"([dl\-])(?:(?:[r\-][w\-][xst\-]){3})\s+\d*\s+(?:\S+\s+){0,2}\S+\s+(\d+)\s+((?:(?:[ \d]\d\s+[A-Z\u00C0-\u00ff][a-z\u00C0-\u00ff][a-z\u00C0-\u00ff])|(?:[A-Z\u00C0-\u00ff][a-z\u00C0-\u00ff][a-z\u00C0-\u00ff]\s+[ \d]\d)|(?:\d?\d\w\s+[ \d]\d\w))\s+(?:(?:\d\d\d\d\w?)|(?:\d{1,2}:\d\d(?:\s+(?:AM|PM))?)))\s+(.*)", 5);
            dmi = new Jqa(@"(\d\d-\d\d-\d\d(?:\d\d)?\s+\d\d:\d\d(?:AM|PM)?)\s+(<DIR>|\d+)\s+(.*)", 5);
            I = new Jqa(@"[I-][AC-][R-][T-][E-][M-][U-][N-][P-]-(?:TCP|FTP)\s+[A]\s+[^\s]+\s+\d+\s+(\d+)\s+([A-Z][a-z][a-z]\s?\d\d\s+\d\d:\d\d)\s+(.*)", 5);
            iR = true;
            dml = new Joi();
            dmo = false;
            dmp = 7;
            flagX = false;
            flagY = false;
            flagZ = true;
            textH = "";
            textI = "";
            dmt = 0;
            flagExtra = false;
        }

        public void hn(bool value)
        {
            flagM = value;
        }
        public bool ED() => flagM;

        public string Et() => customListingFormat;

        /// <summary>
        /// The format is "i0,i1,i2,i3[=value]|pattern". For example, "4,1,2,0=d|..." gives
        /// dme 4, dmc 1, dmd 2, dmf 0 and dmg "d".
        /// The split is at the first '|', so the pattern itself may contain '|'.
        /// </summary>
        public void hb(string value)
        {
            // Null or empty removes only the custom pattern; dmc to dmg keep their last values,
            // and customListingFormat becomes the given value.
            if (value == null || value.Length == 0)
            {
                dmb = null;
            }
            else
            {
                // The text before '|' must split on ',' into at least four fields, each of which
                // int.Parse must accept.
                int separator = value.IndexOf("|", System.StringComparison.Ordinal);
                string[] indexes = JqY.F(JqY.UO(value, 0, separator), ",", true);
                dme = int.Parse(indexes[0]);
                dmc = int.Parse(indexes[1]);
                dmd = int.Parse(indexes[2]);
                string[] typeParts = JqY.F(indexes[3], "=", true);
                dmf = int.Parse(typeParts[0]);
                dmg = "";
                if (typeParts.Length > 1)
                {
                    dmg = typeParts[1];
                }
                // The custom pattern is compiled with the same option value 5 as the built-in
                // patterns.
                dmb = new Jqa(JqY.KW(value, separator + 1), 5);
            }
            customListingFormat = value;
        }

        protected internal override string r(byte[] data, int offset, int length)
        {
            // Turning bytes into text is handed entirely to bit.P.
            return bit.P(data, offset, length);
        }

        public void hW(string value)
        {
            // A null value is stored as "", so EM never returns null; hG, hT and hd follow the
            // same rule.
            dlm = value != null ? value : "";
        }
        public string EM() => dlm;

        public void hG(string value)
        {
            p = value != null ? value : "";
        }
        public string EV() => p;

        public void hT(string value)
        {
            dlp = value != null ? value : "";
        }
        public string EH() => dlp;

        public void hd(string value)
        {
            remoteFile = value != null ? value : "";
        }
        public string Ek() => remoteFile;

        #endregion
    }
}
