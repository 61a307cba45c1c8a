/*
 * Keeps one partner profile at a time as a table of string properties, backed by XML files under a
 * data directory. The local profile lives in me.cfg and each partner's profile in partner.cfg
 * inside a folder named by Id. LoadProfile reads a file or XML text into the table, typed getters
 * and setters edit it, and BuildXml writes it back through SaveSelf or SavePartner. All operations
 * share dataDir, partner, properties and createDirs, so IZ must set a data directory before any
 * select, save, delete, export or listing call, or that call throws 602. yr and nL load other
 * profiles and then reselect the previous partner in a finally block; events go to the owning Jdg
 * when there is one.
 */
using System;
using System.IO;

namespace alviVia {
    /// <summary>
    /// partner holds the current selection: "" when none, "self" for the local profile, otherwise a
    /// partner name. Of the event methods at the end, only FireError has a body, and it forwards to
    /// owner.
    /// </summary>
    internal sealed class JPa : JY, ag {
        /// <summary>
        /// Root for me.cfg and the partner folders; empty or null counts as unset and makes the
        /// operations that need it throw 602.
        /// </summary>
        private string dataDir = "";
        private string partner = "";
        private bool createDirs = true;
        /// <summary>
        /// Keys are XML element names read from or written to a profile, and values are strings,
        /// with flags stored as "true" or "false". Select, reset and delete replace this table with
        /// a new one rather than clearing it.
        /// </summary>
        private System.Collections.Hashtable properties = new System.Collections.Hashtable();
        /// <summary>
        /// Parser created with this instance as its first argument; nW and nH reset it, and
        /// LoadProfile reads through it.
        /// </summary>
        private oB xml = null;
        /// <summary>
        /// Receives partner, property, directory and error events; it stays null when the
        /// constructor's events argument is not a Jdg, and those events are then dropped.
        /// </summary>
        private Jdg owner = null;
        /// <summary>
        /// Written only by nL, so it reads zero until a listing runs; it counts only folders whose
        /// stored Organization matches their decoded name.
        /// </summary>
        private int partnerCount = 0;
        public JPa(object events, object context) : base(context) {
            if (events is Jdg) {
                owner = (Jdg)events;
            }
            xml = new oB(this, context);
            // nW uses xml, so it has to run after xml is created.
            nW();
        }
        /// <summary>
        /// Turns a partner name into a folder name: the name's bytes go through uB with settings 3
        /// and 2, and the text is then adjusted so that each '*' becomes "%2a", "%20" becomes a
        /// space, and a final '.' becomes "%2E". DecodeName undoes the first two substitutions
        /// before it decodes.
        /// </summary>
        public static string Id(string name) {
            uB encoder = new uB(null, new object());
            encoder.X(JqY.Ux(name));
            encoder.L(3);
            encoder.rJ(2);
            string encoded = JqY.UQ(encoder.Y());
            JaP result = new JaP();
            for (int i = 0; i < encoded.Length; i++) {
                char ch = encoded[i];
                if (ch == '*') {
                    result.mQ("%2a");
                } else if (i < encoded.Length - 3 && ch == '%' && encoded[i + 1] == '2' && encoded[i + 2] == '0') {
                    result.mQ(' ');
                    // Skips the "20"; the loop's own i++ then moves past the last of the three
                    // characters.
                    i += 2;
                } else if (i == encoded.Length - 1 && ch == '.') {
                    result.mQ("%2E");
                } else {
                    result.mQ(ch);
                }
            }
            return result.V();
        }
        /// <summary>
        /// Builds a No from stored certificate fields and returns null when store is null. A given
        /// storeType is parsed as an integer. Without one, the type is inferred: 2 or 3 when a
        /// password is present and 8 or 9 when not, taking the first of each pair when j() is true
        /// for the file. A missing subject becomes "*".
        /// </summary>
        private No CreateCertificate(string storeType, string store, string password, string subject) {
            if (store == null) {
                return null;
            } else {
                int type = 0;
                if (storeType == null) {
                    Jox file = new Jox(store);
                    // When store passes neither j() nor fQ() as given, it is retried relative to
                    // dataDir. If the retry passes j(), store is replaced by its fX() form; if
                    // not, the later j() checks run on the dataDir-relative Jox.
                    if (!file.j() && !file.fQ()) {
                        file = new Jox(string.Concat(dataDir, Jox.fp().ToString(), store));
                        if (file.j()) {
                            store = file.fX();
                        }
                    }
                    if (password != null) {
                        if (file.j()) {
                            type = 2;
                        } else {
                            type = 3;
                        }
                    } else {
                        if (file.j()) {
                            type = 8;
                        } else {
                            type = 9;
                        }
                    }
                } else {
                    // int.Parse throws FormatException on non-numeric text; yQ, yK and yI write
                    // this field as cert.w().ToString().
                    type = int.Parse(storeType);
                }
                if (subject == null) {
                    // "*" is used when no subject is stored.
                    subject = "*";
                }
                return new No(type, store, password, subject);
            }
        }
        /// <summary>
        /// Reverses Id's adjustments for folder names found on disk: spaces become "%20" and
        /// lowercase "%2a" becomes '*', using the same one-character-after bound as Id. The text is
        /// then decoded by uB with settings 3 and 1.
        /// </summary>
        private string DecodeName(string name) {
            JaP text = new JaP();
            uB decoder;
            string result;
            for (int i = 0; i < name.Length; i++) {
                char ch = name[i];
                if (ch == ' ') {
                    text.mQ("%20");
                } else if (i < name.Length - 3 && ch == '%' && name[i + 1] == '2' && name[i + 2] == 'a') {
                    text.mQ('*');
                    i += 2;
                } else {
                    text.mQ(ch);
                }
            }
            decoder = new uB(null, this);
            decoder.w(JqY.Ux(text.V()));
            decoder.L(3);
            decoder.rJ(1);
            result = JqY.UQ(decoder.w());
            return result;
        }
        /// <summary>
        /// Returns null for null input. A character above 127 becomes a numeric reference, and a
        /// valid surrogate pair counts as one code point: U+1F600, held as two chars, becomes
        /// "&amp;#128512;". Tab, LF and CR are appended directly. Every other ASCII character goes
        /// through the switch, where only the five markup characters are replaced and the rest,
        /// control characters included, are copied as they are.
        /// </summary>
        private string EscapeXml(string value) {
            if (value == null) {
                return null;
            } else {
                JaP text = new JaP(value.Length);
                for (int i = 0; i < value.Length; i++) {
                    char ch = value[i];
                    if (ch > 127) {
                        int code = ch;
                        // A lone surrogate fails this test and is written as its own char value.
                        if (char.IsHighSurrogate(ch) && i + 1 < value.Length && char.IsLowSurrogate(value[i + 1])) {
                            code = char.ConvertToUtf32(ch, value[i + 1]);
                            i++;
                        }
                        text.mQ("&#" + code.ToString() + ";");
                    } else {
                        bool keep;
                        if (ch < ' ') {
                            keep = ch == '\t' || ch == '\n' || ch == '\r';
                        } else keep = false;
                        if (keep) {
                            text.mQ(ch);
                        } else {
                            switch (ch) {
                            case '<':
                                text.mQ("&lt;");
                                break;
                            case '>':
                                text.mQ("&gt;");
                                break;
                            case '\'':
                                text.mQ("&apos;");
                                break;
                            case '"':
                                text.mQ("&quot;");
                                break;
                            case '&':
                                text.mQ("&amp;");
                                break;
                            default:
                                text.mQ(ch);
                                break;
                            }
                        }
                    }
                }
                return text.V();
            }
        }
        /// <summary>
        /// When fh() holds, recurses into each name from fK() before calling M() on file itself. An
        /// exception counts as failure, and the first failing entry returns false at once, without
        /// calling M() on the folder.
        /// </summary>
        private bool DeleteRecursive(Jox file) {
            if (file.fh()) {
                string[] entries = file.fK();
                for (int i = 0; i < entries.Length; i++) {
                    bool deleted = false;
                    try {
                        deleted = DeleteRecursive(new Jox(file.fv(), entries[i]));
                    } catch (System.Exception) {
                    }
                    if (!deleted) {
                        return false;
                    }
                }
            }
            return file.M();
        }
        /// <summary>
        /// Only a non-null value matching "true" under JqY.KQ gives true; null, "" and "1" all give
        /// false.
        /// </summary>
        private bool ParseBool(string value) {
            if (value != null && JqY.KQ(value, "true")) {
                return true;
            } else return false;
        }
        private string FormatBool(bool value) {
            if (value) {
                return "true";
            } else return "false";
        }
        /// <summary>
        /// Resets the parser, then reads source as a file path or as XML text, depending on
        /// fromFile. With a null root, the first element decides the root: MyInfo selects "self",
        /// PartnerInfo takes the partner from its Organization child, and anything else throws 607.
        /// Every child of the root is then merged into properties. This method does not clear the
        /// table, so keys missing from the source keep their current values.
        /// </summary>
        private async System.Threading.Tasks.Task LoadProfile(string source, string root, bool fromFile) {
            await xml.Im();
            xml.ik(true);
            if (fromFile) {
                await xml.iF(source);
            } else {
                await xml.Ic(source);
            }
            if (root == null) {
                xml.Bi("/[1]");
                string rootName = xml.yG();
                if (rootName.Equals("MyInfo")) {
                    root = "MyInfo";
                    partner = "self";
                } else if (rootName.Equals("PartnerInfo")) {
                    root = "PartnerInfo";
                    xml.Bi("/PartnerInfo/Organization");
                    partner = xml.yf();
                } else {
                    string message = "Invalid aggregate, the root element should either be MyInfo or PartnerInfo.";
                    throw new Jqo(607, message);
                }
            }
            xml.Bi(string.Concat("/", root));
            Joi elements = xml.yK();
            int count = elements.Count;
            int i = 0;
            while (i < count) {
                oJ element = (oJ)elements[i];
                string key = element.L();
                string value = element.fT();
                // A DataDir element goes through IZ, so loading a profile can change this
                // instance's data directory or throw 601.
                if (key.Equals("DataDir")) {
                    IZ(value);
                } else {
                    Jq.l(properties, key, value);
                }
                i++;
            }
        }
        /// <summary>
        /// When j() is false for me.cfg, nothing is loaded and no error is raised. Any failure
        /// while reading, parse errors included, is rewrapped as 604.
        /// </summary>
        private async System.Threading.Tasks.Task LoadSelf() {
            try {
                Jox file = new Jox(string.Concat(dataDir, Jox.ff(), "me.cfg"));
                if (file.j()) {
                    await LoadProfile(file.fv(), "MyInfo", true);
                }
            } catch (System.Exception ex) {
                string message = string.Concat("Cannot load self profile: ", Jqo.B(ex));
                throw new Jqo(604, message);
            }
        }
        /// <summary>
        /// Writes the table as a MyInfo document, without DataDir, to me.cfg under dataDir; write
        /// errors become 603. QN() runs in finally and an IOException from it is ignored, so the
        /// write's own outcome is what reaches the caller.
        /// </summary>
        private async System.Threading.Tasks.Task SaveSelf() {
            JaP content = BuildXml("MyInfo", false);
            byte[] data = JqY.Ux(content.V());
            string path = string.Concat(this.dataDir, Jox.ff(), "me.cfg");
            Jad stream = null;
            try {
                try {
                    stream = new Jad(path, false);
                    await stream.Al(data, 0, data.Length);
                } catch (System.Exception ex) {
                    string message = string.Concat("Cannot save self profile: ", Jqo.B(ex));
                    throw new Jqo(603, message);
                }
            } finally {
                if ((stream != null)) {
                    try {
                        stream.QN();
                    } catch (System.IO.IOException) {
                    }
                }
            }
        }
        /// <summary>
        /// Validates dataDir and name, then empties properties and sets partner before loading. A
        /// failed load therefore leaves partner set to name, with an empty or partly filled table.
        /// The "self" test uses JqY.KQ; notify only controls whether owner gets
        /// FirePartnerDirectory.
        /// </summary>
        private async System.Threading.Tasks.Task SelectPartner(string name, bool notify) {
            if ((this.dataDir == null || (this.dataDir.Length == 0))) {
                throw new Jqo(602, "This operation requires data directory to be set.");
            }
            if ((name == null || name.Equals(""))) {
                throw new Jqo(606, "Partner name not specified.");
            }
            properties = new System.Collections.Hashtable();
            partner = name;
            if (JqY.KQ(name, "self")) {
                await LoadSelf();
            } else {
                await LoadPartner(name, notify);
            }
        }
        /// <summary>
        /// Empties the table and writes it, so me.cfg ends up holding just an empty MyInfo element.
        /// </summary>
        private async System.Threading.Tasks.Task ResetSelf() {
            properties = new System.Collections.Hashtable();
            await SaveSelf();
        }
        /// <summary>
        /// The folder path is passed to owner.FirePartnerDirectory in a one-element array, and
        /// directory[0] is read again afterward, so the handler can change which folder is loaded.
        /// Every exception, including the "No such partner" one that shows both name and Id(name),
        /// is rewrapped as 606.
        /// </summary>
        private async System.Threading.Tasks.Task LoadPartner(string name, bool notify) {
            try {
                string[] directory = new string[1];
                directory[0] = string.Concat(dataDir, Jox.ff(), JPa.Id(name));
                if (notify && (owner != null)) {
                    owner.FirePartnerDirectory(name, directory);
                }
                Jox file = new Jox(string.Concat(directory[0], Jox.ff(), "partner.cfg"));
                if (file.j()) {
                    await LoadProfile(file.fv(), "PartnerInfo", true);
                } else {
                    string message = string.Concat(new string[]{"No such partner. [", name, "] Directory expected [", JPa.Id(name), "]"});
                    throw new Jqo(606, message);
                }
            } catch (System.Exception ex) {
                string message = string.Concat("Cannot load partner profile. ", Jqo.B(ex));
                throw new Jqo(606, message);
            }
        }
        /// <summary>
        /// Sets Organization to name, so saving under a new name copies the current profile there
        /// under that organization. It then adds defaults for flags that are absent:
        /// RequestMDNSigned and RequestMDNSynchronous default to "true", the others to "false". A
        /// key that holds "" is not null, so it keeps "" and BuildXml leaves it out.
        /// </summary>
        private async System.Threading.Tasks.Task SavePartner(string name) {
            string folder = JPa.Id(name);
            Jox dir = new Jox(string.Concat(dataDir, Jox.ff(), folder));
            Jq.l(properties, "Organization", name);
            if ((Jq.O(properties, "RequestMDNSigned") == null)) {
                Jq.l(properties, "RequestMDNSigned", "true");
            }
            if ((Jq.O(properties, "RequestMDNSynchronous") == null)) {
                Jq.l(properties, "RequestMDNSynchronous", "true");
            }
            if ((Jq.O(properties, "RequestMDN") == null)) {
                Jq.l(properties, "RequestMDN", "false");
            }
            if ((Jq.O(properties, "RequireSign") == null)) {
                Jq.l(properties, "RequireSign", "false");
            }
            if ((Jq.O(properties, "RequireEncrypt") == null)) {
                Jq.l(properties, "RequireEncrypt", "false");
            }
            if ((Jq.O(properties, "OptionSign") == null)) {
                Jq.l(properties, "OptionSign", "false");
            }
            if ((Jq.O(properties, "OptionEncrypt") == null)) {
                Jq.l(properties, "OptionEncrypt", "false");
            }
            if ((Jq.O(properties, "OptionCompress") == null)) {
                Jq.l(properties, "OptionCompress", "false");
            }
            // Subfolders are created only when fd() has just created the partner folder and
            // createDirs is set; an existing folder is used as it is. The partner.cfg write below
            // runs in both cases.
            if (!dir.j()) {
                if (!dir.fd()) {
                    string message = "Cannot save partner profile: cannot create the partner directory.";
                    throw new Jqo(605, message);
                } else {
                    if (createDirs) {
                        bool created = true;
                        dir = new Jox(string.Concat(new string[]{dataDir, Jox.ff(), folder, Jox.ff(), "Incoming"}));
                        if (!dir.j()) {
                            created = dir.fd();
                        }
                        dir = new Jox(string.Concat(new string[]{dataDir, Jox.ff(), folder, Jox.ff(), "Logs"}));
                        if (!dir.j()) {
                            created = dir.fd();
                        }
                        dir = new Jox(string.Concat(new string[]{dataDir, Jox.ff(), folder, Jox.ff(), "Outgoing"}));
                        if (!dir.j()) {
                            created = dir.fd();
                        }
                        dir = new Jox(string.Concat(new string[]{dataDir, Jox.ff(), folder, Jox.ff(), "Pending"}));
                        if (!dir.j()) {
                            created = dir.fd();
                        }
                        dir = new Jox(string.Concat(new string[]{dataDir, Jox.ff(), folder, Jox.ff(), "PendingInfo"}));
                        if (!dir.j()) {
                            created = dir.fd();
                        }
                        dir = new Jox(string.Concat(new string[]{dataDir, Jox.ff(), folder, Jox.ff(), "Sent"}));
                        if (!dir.j()) {
                            created = dir.fd();
                        }
                        if (!created) {
                            string message = "Could not create partner directory structure.";
                            throw new Jqo(605, message);
                        }
                    }
                }
            }
            // partner.cfg is written without DataDir; write errors become 605, and the stream is
            // closed as in SaveSelf.
            JaP content = BuildXml("PartnerInfo", false);
            byte[] data = JqY.Ux(content.V());
            string path = string.Concat(new string[]{dataDir, Jox.ff(), folder, Jox.ff(), "partner.cfg"});
            Jad stream = null;
            try {
                try {
                    stream = new Jad(path, false);
                    await stream.Al(data, 0, data.Length);
                } catch (System.Exception ex) {
                    string message = string.Concat("Cannot save partner profile: ", Jqo.B(ex));
                    throw new Jqo(605, message);
                }
            } finally {
                if ((stream != null)) {
                    try {
                        stream.QN();
                    } catch (System.IO.IOException) {
                    }
                }
            }
        }
        /// <summary>
        /// Clears the selection even if the partner does not exist. A partner folder without
        /// partner.cfg is not removed.
        /// </summary>
        private void DeletePartner(string name) {
            // The selection table is emptied before anything else. When j() holds for partner.cfg,
            // the whole partner folder goes through DeleteRecursive. Any failure, including the
            // IOException raised for a false result, comes out as 606.
            properties = new System.Collections.Hashtable();
            try {
                Jox file = new Jox(dataDir + Jox.ff() + Id(name) + Jox.ff() + "partner.cfg");
                if (file.j()) {
                    if (!DeleteRecursive(new Jox(dataDir + Jox.ff() + Id(name)))) {
                        throw new System.IO.IOException("Cannot delete the partner directory.");
                    }
                }
            } catch (System.Exception) {
                throw new Jqo(606, "Cannot load partner profile: no such partner.");
            }
        }
        /// <summary>
        /// Properties with an empty or null value are skipped. Keys are written without escaping,
        /// so each key must already be a valid element
        /// name.
        /// </summary>
        private JaP BuildXml(string root, bool includeDataDir) {
            // Elements follow Hashtable enumeration order, which need not match insertion or file
            // order. With includeDataDir, a DataDir element is added holding fv() of dataDir when
            // fh() holds, otherwise an empty one. That path is not escaped, and an exception while
            // building it also leaves it empty.
            JaP text = new JaP();
            text.mQ("<" + EscapeXml(root) + ">\n");
            System.Collections.IEnumerator keys = Jq.J(properties);
            while (keys.MoveNext()) {
                string key = (string)keys.Current;
                string value = (string)Jq.O(properties, key);
                if (value != null && !value.Equals("")) {
                    text.mQ("<" + key + ">" + EscapeXml(value) + "</" + key + ">\n");
                }
            }
            if (includeDataDir) {
                string path = "";
                try {
                    Jox dir = new Jox(dataDir);
                    if (dir.fh()) {
                        path = dir.fv();
                    }
                } catch (System.Exception) {
                }
                text.mQ("<DataDir>" + path + "</DataDir>\n");
            }
            text.mQ("</" + EscapeXml(root) + ">\n");
            return text;
        }
        public string M() {
            return this.partner;
        }
        public int t() {
            // Result of the last nL call; zero before any listing.
            return partnerCount;
        }
        /// <summary>
        /// A null or "" value is stored as is and unsets the directory. Any other value is kept
        /// only when fh() holds for it. Otherwise, or if Jox throws, the method throws 601 and
        /// dataDir keeps its old value.
        /// </summary>
        public void IZ(string value) {
            if ((value == null || value.Equals(""))) {
                dataDir = value;
            } else {
                try {
                    Jox dir = new Jox(value);
                    if (!dir.fh()) {
                        throw new Jqo(601, "Cannot access data directory.");
                    }
                    dataDir = value;
                } catch (System.Exception) {
                    throw new Jqo(601, "Cannot access data directory.");
                }
            }
        }
        public string V() {
            return dataDir;
        }
        public bool C() {
            return this.createDirs;
        }
        public void ys(bool value) {
            this.createDirs = value;
        }
        /// <summary>
        /// Returns fv() of the "Deleted" path in the selected partner's folder. It returns null
        /// when partner is "" or exactly "self", or when building the path throws. The path is
        /// computed, not checked, and H, Y, z, ne, nn and nU follow the same pattern.
        /// </summary>
        public string L() {
            try {
                if ((!this.partner.Equals("") && !this.partner.Equals("self"))) {
                    Jox dir = new Jox(dataDir + Jox.ff() + Id(this.partner) + Jox.ff() + "Deleted");
                    return dir.fv();
                }
            } catch (System.Exception) {
            }
            return null;
        }
        /// <summary>
        /// Same pattern for the "Incoming" folder, one of the six that SavePartner creates.
        /// </summary>
        public string H() {
            try {
                if ((!this.partner.Equals("") && !this.partner.Equals("self"))) {
                    Jox dir = new Jox(dataDir + Jox.ff() + Id(this.partner) + Jox.ff() + "Incoming");
                    return dir.fv();
                }
            } catch (System.Exception) {
            }
            return null;
        }
        /// <summary>
        /// Same pattern for "Logs".
        /// </summary>
        public string Y() {
            try {
                if ((!this.partner.Equals("") && !this.partner.Equals("self"))) {
                    Jox dir = new Jox(dataDir + Jox.ff() + Id(this.partner) + Jox.ff() + "Logs");
                    return dir.fv();
                }
            } catch (System.Exception) {
            }
            return null;
        }
        /// <summary>
        /// Same pattern for "Outgoing".
        /// </summary>
        public string z() {
            try {
                if ((!this.partner.Equals("") && !this.partner.Equals("self"))) {
                    Jox dir = new Jox(dataDir + Jox.ff() + Id(this.partner) + Jox.ff() + "Outgoing");
                    return dir.fv();
                }
            } catch (System.Exception) {
            }
            return null;
        }
        /// <summary>
        /// Same pattern for "Pending".
        /// </summary>
        public string ne() {
            try {
                if ((!this.partner.Equals("") && !this.partner.Equals("self"))) {
                    Jox dir = new Jox(dataDir + Jox.ff() + Id(this.partner) + Jox.ff() + "Pending");
                    return dir.fv();
                }
            } catch (System.Exception) {
            }
            return null;
        }
        /// <summary>
        /// Same pattern for "PendingInfo".
        /// </summary>
        public string nn() {
            try {
                if ((!this.partner.Equals("") && !this.partner.Equals("self"))) {
                    Jox dir = new Jox(dataDir + Jox.ff() + Id(this.partner) + Jox.ff() + "PendingInfo");
                    return dir.fv();
                }
            } catch (System.Exception) {
            }
            return null;
        }
        /// <summary>
        /// Same pattern for "Sent".
        /// </summary>
        public string nU() {
            try {
                if ((!this.partner.Equals("") && !this.partner.Equals("self"))) {
                    Jox dir = new Jox(dataDir + Jox.ff() + Id(this.partner) + Jox.ff() + "Sent");
                    return dir.fv();
                }
            } catch (System.Exception) {
            }
            return null;
        }
        /// <summary>
        /// Plain read of a stored key; null when absent. The simple getters and setters below work
        /// the same way on their own keys.
        /// </summary>
        public string nA() {
            return (string)Jq.O(properties, "Email");
        }
        public void yc(string value) {
            Jq.l(properties, "Email", value);
        }
        public string nS() {
            return (string)Jq.O(properties, "AsyncMDNUrl");
        }
        public void yb(string value) {
            Jq.l(properties, "AsyncMDNUrl", value);
        }
        /// <summary>
        /// The SSL password has no setter of its own; yI writes it along with the other SSL fields.
        /// </summary>
        public string np() {
            return (string)Jq.O(properties, "SSLCertPassword");
        }
        public string ng() {
            return (string)Jq.O(properties, "Url");
        }
        public void yA(string value) {
            Jq.l(properties, "Url", value);
        }
        public string nf() {
            return (string)Jq.O(properties, "Organization");
        }
        public void yW(string value) {
            Jq.l(properties, "Organization", value);
        }
        /// <summary>
        /// Returns null when no EncryptionCert is stored; otherwise it hands the stored type,
        /// store, password and subject to CreateCertificate. nM and nJ do the same for the signing
        /// and SSL keys.
        /// </summary>
        public No nO() {
            string storeType = (string)Jq.O(properties, "EncryptionCertStoreType");
            string subject = (string)Jq.O(properties, "EncryptionCertSubject");
            string store = (string)Jq.O(properties, "EncryptionCert");
            if ((store == null)) {
                return null;
            } else {
                string password = (string)Jq.O(properties, "EncryptionCertPassword");
                return CreateCertificate(storeType, store, password, subject);
            }
        }
        /// <summary>
        /// Stores all four fields from cert, with the store text taken from JqY.UQ(cert.k()); a
        /// null cert throws NullReferenceException on w(). yK and yI do the same for the signing
        /// and SSL keys.
        /// </summary>
        public void yQ(No cert) {
            Jq.l(properties, "EncryptionCertStoreType", cert.w().ToString() ?? "");
            Jq.l(properties, "EncryptionCert", JqY.UQ(cert.k()));
            Jq.l(properties, "EncryptionCertPassword", cert.E());
            Jq.l(properties, "EncryptionCertSubject", cert.YE());
        }
        public No nM() {
            string storeType = (string)Jq.O(properties, "SigningCertStoreType");
            string subject = (string)Jq.O(properties, "SigningCertSubject");
            string store = (string)Jq.O(properties, "SigningCert");
            if ((store == null)) {
                return null;
            } else {
                string password = (string)Jq.O(properties, "SigningCertPassword");
                return CreateCertificate(storeType, store, password, subject);
            }
        }
        public void yK(No cert) {
            Jq.l(properties, "SigningCertStoreType", cert.w().ToString() ?? "");
            Jq.l(properties, "SigningCert", JqY.UQ(cert.k()));
            Jq.l(properties, "SigningCertPassword", cert.E());
            Jq.l(properties, "SigningCertSubject", cert.YE());
        }
        public No nJ() {
            string storeType = (string)Jq.O(properties, "SSLCertStoreType");
            string subject = (string)Jq.O(properties, "SSLCertSubject");
            string store = (string)Jq.O(properties, "SSLCert");
            if ((store == null)) {
                return null;
            } else {
                string password = (string)Jq.O(properties, "SSLCertPassword");
                return CreateCertificate(storeType, store, password, subject);
            }
        }
        public void yI(No cert) {
            Jq.l(properties, "SSLCertStoreType", cert.w().ToString() ?? "");
            Jq.l(properties, "SSLCert", JqY.UQ(cert.k()));
            Jq.l(properties, "SSLCertPassword", cert.E());
            Jq.l(properties, "SSLCertSubject", cert.YE());
        }
        /// <summary>
        /// These flag getters give false unless "true" is stored, and their setters store "true" or
        /// "false".
        /// </summary>
        public bool nx() {
            return ParseBool((string)Jq.O(properties, "OptionSign"));
        }
        public void yy(bool value) {
            Jq.l(properties, "OptionSign", FormatBool(value));
        }
        public bool nt() {
            return ParseBool((string)Jq.O(properties, "OptionEncrypt"));
        }
        public void ye(bool value) {
            Jq.l(properties, "OptionEncrypt", FormatBool(value));
        }
        public bool nV() {
            return ParseBool((string)Jq.O(properties, "OptionCompress"));
        }
        public void yl(bool value) {
            Jq.l(properties, "OptionCompress", FormatBool(value));
        }
        public bool nb() {
            return ParseBool((string)Jq.O(properties, "RequireSign"));
        }
        public void yN(bool value) {
            Jq.l(properties, "RequireSign", FormatBool(value));
        }
        public bool nI() {
            return ParseBool((string)Jq.O(properties, "RequestMDN"));
        }
        public void ym(bool value) {
            Jq.l(properties, "RequestMDN", FormatBool(value));
        }
        public bool nr() {
            return ParseBool((string)Jq.O(properties, "RequireEncrypt"));
        }
        public void yT(bool value) {
            Jq.l(properties, "RequireEncrypt", FormatBool(value));
        }
        /// <summary>
        /// Unlike the other flags, this one is true when the key is absent or "", which matches the
        /// default SavePartner writes; nC treats RequestMDNSynchronous the same way.
        /// </summary>
        public bool nQ() {
            string value = (string)Jq.O(properties, "RequestMDNSigned");
            if ((value == null || value.Equals(""))) {
                return true;
            } else {
                return ParseBool((string)Jq.O(properties, "RequestMDNSigned"));
            }
        }
        public void yO(bool value) {
            Jq.l(properties, "RequestMDNSigned", FormatBool(value));
        }
        public bool nC() {
            string value = (string)Jq.O(properties, "RequestMDNSynchronous");
            if ((value == null || value.Equals(""))) {
                return true;
            } else {
                return ParseBool((string)Jq.O(properties, "RequestMDNSynchronous"));
            }
        }
        public void yv(bool value) {
            Jq.l(properties, "RequestMDNSynchronous", FormatBool(value));
        }
        /// <summary>
        /// Public select that notifies owner of the partner directory.
        /// </summary>
        public async System.Threading.Tasks.Task yU(string name) {
            await SelectPartner(name, true);
        }
        /// <summary>
        /// partner is changed before the dataDir check, so a 602 still leaves the new name
        /// selected. The current table is saved under name.
        /// </summary>
        public async System.Threading.Tasks.Task yd(string name) {
            this.partner = name;
            if ((this.dataDir == null || (this.dataDir.Length == 0))) {
                throw new Jqo(602, "This operation requires data directory to be set.");
            }
            if (JqY.KQ(name, "self")) {
                await SaveSelf();
            } else {
                await SavePartner(name);
            }
        }
        /// <summary>
        /// Clears the selection first. "self" is reset and rewritten rather than removed; other
        /// names go to DeletePartner.
        /// </summary>
        public async System.Threading.Tasks.Task yG(string name) {
            this.partner = "";
            if ((this.dataDir == null || (this.dataDir.Length == 0))) {
                throw new Jqo(602, "This operation requires data directory to be set.");
            }
            if (JqY.KQ(name, "self")) {
                await ResetSelf();
            } else {
                DeletePartner(name);
            }
        }
        /// <summary>
        /// Loads name, builds its XML with DataDir, then reselects the previous partner without
        /// notification, even when loading fails. The previous profile is reloaded from disk, so
        /// its unsaved edits do not survive this call. When nothing was selected before, name stays
        /// selected.
        /// </summary>
        public async System.Threading.Tasks.Task<string> yr(string name) {
            string previous = this.partner;
            if ((this.dataDir == null || (this.dataDir.Length == 0))) {
                throw new Jqo(602, "This operation requires data directory to be set.");
            }
            string result = "";
            try {
                await SelectPartner(name, true);
                if (name.Equals("self")) {
                    JaP content = BuildXml("MyInfo", true);
                    result = content.V();
                } else {
                    JaP content = BuildXml("PartnerInfo", true);
                    result = content.V();
                }
            } finally {
                if (((previous != null) && !previous.Equals(""))) {
                    await SelectPartner(previous, false);
                }
            }
            return result;
        }
        /// <summary>
        /// Merges XML text into the current table without clearing it, and the root element sets
        /// partner. Every Jqo, including the 607 for an unknown root, becomes 607 with an "Invalid
        /// aggregate: " prefix; other exceptions pass through unchanged.
        /// </summary>
        public async System.Threading.Tasks.Task yx(string aggregate) {
            try {
                await LoadProfile(aggregate, null, false);
            } catch (Jqo ex) {
                throw new Jqo(607, string.Concat("Invalid aggregate: ", Jqo.B(ex)));
            }
        }
        /// <summary>
        /// Silently selects each fh() entry under dataDir by its decoded name, and counts and
        /// reports those whose stored Organization matches that name under KQ. Per-entry exceptions
        /// are swallowed, so folders without a loadable partner.cfg are skipped. The 602 check runs
        /// before the try, so only the 601 path and the loop restore the previous selection, and
        /// that restore reloads it from disk.
        /// </summary>
        public async System.Threading.Tasks.Task nL() {
            string previous = this.partner;
            partnerCount = 0;
            if ((this.dataDir == null || (this.dataDir.Length == 0))) {
                throw new Jqo(602, "This operation requires data directory to be set.");
            }
            Jox dir = new Jox(this.dataDir);
            try {
                if (dir.fh()) {
                    string[] entries = dir.fK();
                    if ((entries != null)) {
                        int i = 0;
                        while ((i < entries.Length)) {
                            try {
                                Jox entry = new Jox(dir.fv(), entries[i]);
                                if (entry.fh()) {
                                    // LoadPartner looks the folder up again as Id of the decoded
                                    // name, not by the entry name; an entry that does not survive
                                    // that round trip fails to load and is skipped.
                                    await SelectPartner(DecodeName(entries[i]), false);
                                    string organization = nf();
                                    if (JqY.KQ(organization, DecodeName(entries[i]))) {
                                        partnerCount = (partnerCount + 1);
                                        if ((owner != null)) {
                                            // Reports the partner's Organization and Url to owner.
                                            owner.FirePartner(nf(), ng());
                                        }
                                    }
                                }
                            } catch (System.Exception) {
                            }
                            i = (i + 1);
                        }
                    }
                } else {
                    throw new Jqo(601, "Cannot access data directory.");
                }
            } finally {
                if (((previous != null) && !previous.Equals(""))) {
                    await SelectPartner(previous, false);
                }
            }
        }
        /// <summary>
        /// Has no await, so it completes synchronously and returns null for an absent key.
        /// </summary>
        public async System.Threading.Tasks.Task<string> yf(string key) {
            return (string)Jq.O(properties, key);
        }
        /// <summary>
        /// Any key can be set here; yd later writes it as an element, and a null or "" value is
        /// left out of the file.
        /// </summary>
        public async System.Threading.Tasks.Task o(string key, string value) {
            Jq.l(properties, key, value);
        }
        /// <summary>
        /// Sends each key and value to owner.FireProperty in table enumeration order; nothing
        /// happens when owner is null.
        /// </summary>
        public async System.Threading.Tasks.Task nd() {
            if (owner != null) {
                System.Collections.IEnumerator keys = Jq.J(properties);
                while (keys.MoveNext()) {
                    string key = (string)keys.Current;
                    string value = (string)Jq.O(properties, key);
                    owner.FireProperty(key, value);
                }
            }
        }
        /// <summary>
        /// Same reset as nW, except that it awaits xml.Im() instead of calling xml.IT(); the table
        /// is cleared in place rather than replaced.
        /// </summary>
        public async System.Threading.Tasks.Task nH() {
            await xml.Im();
            xml.ik(true);
            dataDir = "";
            partner = "";
            createDirs = true;
            properties.Clear();
        }
        public void nW() {
            xml.IT();
            xml.ik(true);
            dataDir = "";
            this.partner = "";
            this.createDirs = true;
            properties.Clear();
        }
        public void Qx(string b) {
        }
        public void Qh(string b) {
        }
        public void r(string b, string c, string x, bool ab) {
        }
        public void Qf(string b) {
        }
        /// <summary>
        /// The error is dropped when there is no owner; the other handler methods here have empty
        /// bodies.
        /// </summary>
        public override void FireError(int b, string c) {
            if (owner != null) {
                owner.FireError(b, c);
            }
        }
        public void cs(string b, string[] c) {
        }
        public void QJ(string b) {
        }
        public void QZ(string b) {
        }
        public void Qp(string b) {
        }
        public void cc(string b, string c) {
        }
        public void G(string b, string c, string x, bool ab) {
        }
        public void Z(string b, string c) {
        }
    }
}
