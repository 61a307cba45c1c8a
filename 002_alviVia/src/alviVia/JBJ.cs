/*
 * Receives structure callbacks from a parser (start and end of interchange, group, transaction and
 * loop, plus each segment), tracks which envelope levels are open, and forwards every event to an
 * owner when one was given. Bm picks a source (stream, then file, then string); each parse path
 * resets per-parse state, sets busy, feeds the parser one character at a time and, when a tree is
 * being built, selects "/" at the end. While parsing, buildParent is a cursor into a node tree:
 * start handlers add a node and descend into it, and end handlers climb back up. After parsing,
 * XPath selection sets currentNode, and the property getters read from that node or, when no tree
 * is built, from the last segment seen. Named settings are read or written through U; names it
 * does not know go to the base class.
 */
using System;
using System.Text;

namespace alviVia {
    /// <summary>
    /// One instance runs one parse at a time; the busy flag makes a second parse throw 1100 until
    /// the first one finishes.
    /// </summary>
    internal class JBJ : Jed, JgK {
        private string encoding;
        /// <summary>
        /// Kept in 0..3 by P; the value 3 means no tree is built (see IsBuildingDom), and 0..2
        /// select the insert modes used when nodes are added.
        /// </summary>
        private int domMode;
        /// <summary>
        /// Counts characters passed to the parser, one per char after decoding, so for multibyte
        /// encodings it can differ from the byte length of the input.
        /// </summary>
        private long bytesParsed;
        /// <summary>
        /// Bit mask of open envelopes: 1 interchange, 2 functional group, 4 transaction. Start
        /// handlers set a bit and end handlers clear it; Bc and the delimiter setters read it.
        /// </summary>
        private int openStructures;
        private bool resolveXPathOnSet;
        /// <summary>
        /// True only while k, i or g runs; cleared in their finally blocks, so it is also cleared
        /// when a parse throws.
        /// </summary>
        private bool busy;
        private string inputData;
        private string inputFile;
        private string currentXPath;
        private Jgt parser;
        /// <summary>
        /// The last segment handed to any callback; getters fall back to it only when no tree is
        /// built.
        /// </summary>
        private JBe currentSegment;
        /// <summary>
        /// Stays null until the first interchange start creates it, and every XPath lookup needs
        /// it.
        /// </summary>
        private Jef rootNode;
        /// <summary>
        /// Set only by a successful SelectXPath; while it is null, relative paths start from
        /// rootNode.
        /// </summary>
        private Jef currentNode;
        /// <summary>
        /// The node that receives new children during tree building; start handlers move it down
        /// and end handlers move it up.
        /// </summary>
        private Jef buildParent;
        private JBP nodeFactory = new JBP();
        private bool useSchemaId;
        private bool preserveWhitespace;
        private bool allowShortIsa;
        private string isaDelimiter;
        private bool changeDelimiterCheck;
        private JaJ inputStream = null;
        /// <summary>
        /// Shared by all instances and returned by BF when the selected segment has no attributes.
        /// </summary>
        private static Joi emptyAttributes = new Joi();
        /// <summary>
        /// Set only when the event sink is a Jda; otherwise every Fire method and warning forward
        /// does nothing.
        /// </summary>
        private Jda owner;
        public JBJ(object eventSink, object context) : base(context) {
            if (eventSink != null && eventSink is Jda) {
                owner = (Jda)eventSink;
            }
            // The parser must exist before Reset, because ResetParseState calls into it.
            parser = new Jgt(this);
            parser.q(this);
            Reset();
            Ir(0);
        }
        /// <summary>
        /// Restores every setting to its default, including any stored stream, file name and data,
        /// and then clears the per-parse state.
        /// </summary>
        private void Reset() {
            this.domMode = 0;
            useSchemaId = false;
            preserveWhitespace = false;
            allowShortIsa = false;
            isaDelimiter = "";
            inputStream = null;
            inputData = "";
            inputFile = "";
            // This encoding name is used by the file reader and the stream reader in i and g.
            encoding = "ASCII";
            changeDelimiterCheck = true;
            ResetParseState();
        }
        /// <summary>
        /// Clears everything from the previous parse but keeps the settings; CheckNotBusy runs
        /// before it in each parse path, so a running parse is never wiped.
        /// </summary>
        private void ResetParseState() {
            bytesParsed = 0;
            busy = false;
            openStructures = 0;
            currentSegment = null;
            currentNode = null;
            rootNode = null;
            buildParent = null;
            parser.u();
            currentXPath = "";
            // These two values are passed to the parser again on every reset, so the parser always
            // holds the values stored in these fields.
            parser.S(allowShortIsa);
            parser.i(isaDelimiter);
        }
        /// <summary>
        /// Runs in the constructor and whenever the format changes. The whitespace flag reaches the
        /// handler only here, so setting PreserveWhitespace through U takes effect on the next call
        /// to Ir.
        /// </summary>
        public override void Ir(int format) {
            base.Ir(format);
            Jwz handler = X();
            if (handler.eA() == Jwy.TAG) {
                JdJ xmlHandler = (JdJ)(object)handler;
                xmlHandler.t(preserveWhitespace);
            }
            // Hands the current handler to the parser again, so the parser follows a format
            // change.
            parser.g(X());
        }
        public string V() {
            return encoding;
        }
        public void E(string value) {
            encoding = value;
        }
        public int j() {
            return this.domMode;
        }
        /// <summary>
        /// Out-of-range values fall back to 3, so P(7) and P(-1) both turn tree building off.
        /// </summary>
        public void P(int value) {
            this.domMode = value;
            if (this.domMode < 0 || this.domMode > 3) {
                this.domMode = 3;
            }
        }
        public long F() {
            return bytesParsed;
        }
        public string P() {
            return inputData;
        }
        public void j(string value) {
            inputData = value;
        }
        public string t() {
            return inputFile;
        }
        public void D(string value) {
            inputFile = value;
        }
        private bool IsResolveXPathOnSet() {
            return resolveXPathOnSet;
        }
        public void t(bool value) {
            resolveXPathOnSet = value;
        }
        /// <summary>
        /// This same parser text is passed as extraData with each event, is returned for the
        /// ExtraData setting, and must be blank for Bc to pass.
        /// </summary>
        public string g() {
            return parser.L();
        }
        /// <summary>
        /// Walks from the selected node up through its ancestors to the nearest node of kind 5 and
        /// returns the handler's yr value for that node's segment. Returns "" when nothing is
        /// selected or no such ancestor exists.
        /// </summary>
        public string BA() {
            if (currentNode != null) {
                Jef node = currentNode;
                Jwz handler = X();
                for (; node != null; node = node.k()) {
                    if (node.yx() == 5) {
                        return handler.yr(node.yf());
                    }
                }
            }
            return "";
        }
        /// <summary>
        /// When a tree is built but no node is selected, this returns "" rather than reading the
        /// last segment.
        /// </summary>
        public string BB() {
            if (currentNode != null) {
                return currentNode.yG();
            } else if (!IsBuildingDom() && currentSegment != null) {
                return currentSegment.w();
            } else {
                return "";
            }
        }
        /// <summary>
        /// Returns 0 when the selected node has no segment, or when there is neither a selected
        /// node nor a last segment to read.
        /// </summary>
        public int Bl() {
            if (currentNode != null) {
                JBe segment = currentNode.yf();
                if (segment != null) {
                    return segment.L();
                }
            } else if (!IsBuildingDom() && currentSegment != null) {
                return currentSegment.L();
            }
            return 0;
        }
        public string Bo() {
            if (currentNode != null) {
                return currentNode.yr();
            } else if (!IsBuildingDom() && currentSegment != null) {
                return currentSegment.E();
            } else {
                return "";
            }
        }
        /// <summary>
        /// Unlike its neighbours, this reads only the selected node and has no fallback to the last
        /// segment, so it returns 0 whenever no tree is built.
        /// </summary>
        public int BV() {
            if (currentNode != null) {
                return currentNode.yv();
            } else {
                return 0;
            }
        }
        /// <summary>
        /// A node is mapped by its kind and a bare segment by its tag (see GetNodeElementType and
        /// GetSegmentElementType); both mappings share the same code space.
        /// </summary>
        public int Bj() {
            if (currentNode != null) {
                return GetNodeElementType(currentNode);
            } else if (!IsBuildingDom() && currentSegment != null) {
                return GetSegmentElementType(currentSegment);
            } else {
                return 0;
            }
        }
        public string BN() {
            return currentXPath;
        }
        /// <summary>
        /// Null, empty and "." are ignored silently. A path that matches no node throws 1012, and
        /// SelectXPath itself throws 1013 when no tree exists.
        /// </summary>
        public void S(string path) {
            if (path == null || path.Length == 0 || path.Equals(".")) {
                return;
            }
            if (!SelectXPath(path)) {
                throw new Jqo(1012, "Invalid XPath.");
            }
        }
        /// <summary>
        /// Attributes come from the same segment BW returns. The useSchemaId flag is applied to
        /// every element on each call, so a change to UseSchemaId shows on the next read.
        /// </summary>
        public Joi BF() {
            Joi attributes = null;
            if (BW() != null) {
                attributes = BW().g();
            } else if (!IsBuildingDom() && currentSegment != null) {
                attributes = currentSegment.g();
            }
            if (attributes == null) {
                attributes = emptyAttributes;
            }
            for (int index = 0; index < attributes.Count; index++) {
                ((JeL)attributes[index]).g(useSchemaId);
            }
            return attributes;
        }
        /// <summary>
        /// Checks for leftovers after a parse. Non-blank unparsed text throws 1014; the open bits
        /// are then tested innermost first, so with openStructures = 6 the open-transaction message
        /// is the one thrown. It also throws 1100 during a parse.
        /// </summary>
        public async System.Threading.Tasks.Task Bc() {
            CheckNotBusy();
            string remaining = parser.L().Trim();
            if (remaining.Length > 0) {
                throw new Jqo(1014, "Invalid input: Document contains incomplete segments.");
            }
            if ((openStructures & 4) != 0) {
                throw new Jqo(1015, "Invalid input: Document contains an open transaction set.");
            }
            if ((openStructures & 2) != 0) {
                throw new Jqo(1015, "Invalid input: Document contains an open functional group.");
            }
            if ((openStructures & 1) != 0) {
                throw new Jqo(1015, "Invalid input: Document contains an open interchange.");
            }
        }
        /// <summary>
        /// Only stores the stream; nothing is read until Bm runs, and a stored stream takes
        /// priority over a file name and over string data.
        /// </summary>
        public async System.Threading.Tasks.Task M(JaJ stream) {
            inputStream = stream;
            return;
        }
        /// <summary>
        /// Source priority is stream, then a non-empty file name, then inputData. When inputData is
        /// "", the loop in k runs zero times.
        /// </summary>
        public async System.Threading.Tasks.Task Bm() {
            if (inputStream != null) {
                await g(inputStream);
            } else if (!string.IsNullOrEmpty(inputFile)) {
                await i(inputFile);
            } else {
                await k(inputData);
            }
        }
        /// <summary>
        /// Unlike ResetParseState, this also drops the stored stream, file name, data and every
        /// option.
        /// </summary>
        public async System.Threading.Tasks.Task Bd() {
            this.Reset();
        }
        /// <summary>
        /// Returns false instead of throwing when no tree exists. When the path matches nothing,
        /// the selection stays as it was.
        /// </summary>
        public async System.Threading.Tasks.Task<bool> V(string path) {
            if (path == null || path.Length == 0 || path.Equals(".")) {
                return false;
            }
            if (rootNode == null) {
                return false;
            }
            return SelectXPath(path);
        }
        /// <summary>
        /// Unlike V, this throws 1013 when no tree exists, because XPathExists does not check
        /// rootNode first.
        /// </summary>
        public async System.Threading.Tasks.Task<bool> H(string path) {
            return XPathExists(path);
        }
        /// <summary>
        /// The root node itself is not printed: each top-level child is printed in sibling order
        /// with its subtree. The result is "" when no tree exists.
        /// </summary>
        public async System.Threading.Tasks.Task<string> BP() {
            string output = "";
            if (rootNode != null) {
                Jef node = rootNode.yU();
                while (node != null) {
                    output += PrintNode(node, 0);
                    node = node.g();
                }
            }
            return output;
        }
        public async System.Threading.Tasks.Task<string> BK() {
            throw new Jqo(702, "This functionality is not yet implemented.");
        }
        /// <summary>
        /// Matches the setting by name. When setting.mx() is true, a branch returns the current
        /// value; otherwise it applies the new value and falls through to return "". A name that is
        /// not matched here, or a matching name on a path that has no branch, goes to base.U.
        /// </summary>
        protected internal override async System.Threading.Tasks.Task<string> U(Jqu setting) {
            if (setting.mQ("Encoding")) {
                if (setting.mx()) {
                    return V();
                }
                E(setting.mJ());
            } else if (setting.mQ("CrossFieldValidationEnabled")) {
                if (setting.mx()) {
                    return Br().ToString() ?? "";
                }
                q(setting.mh());
            } else if (setting.mQ("FieldDatatypeValidationEnabled")) {
                if (setting.mx()) {
                    return IsFieldDatatypeValidationEnabled().ToString() ?? "";
                }
                EW(setting.mh());
            } else if (setting.mQ("ResolveXPathOnSet")) {
                if (setting.mx()) {
                    return IsResolveXPathOnSet().ToString() ?? "";
                }
                t(setting.mh());
            } else if (setting.mQ("ElementDelimiter")) {
                if (setting.mx()) {
                    return GetElementDelimiter().ToString() ?? "";
                }
                // Like the other delimiter setters, this throws 1100 unless an interchange is open
                // or ChangeDelimiterCheck is off.
                SetElementDelimiter(o(setting));
            } else if (setting.mQ("SegmentDelimiter")) {
                if (setting.mx()) {
                    return GetSegmentDelimiter().ToString() ?? "";
                }
                SetSegmentDelimiter(o(setting));
            } else if (setting.mQ("ComponentDelimiter")) {
                if (setting.mx()) {
                    return GetComponentDelimiter().ToString() ?? "";
                }
                SetComponentDelimiter(o(setting));
            } else if (setting.mQ("ChangeDelimiterCheck")) {
                if (setting.mx()) {
                    return changeDelimiterCheck.ToString() ?? "";
                }
                // Turning this off lets the delimiter setters work before StartInterchange and
                // after EndInterchange.
                changeDelimiterCheck = setting.mh();
            } else if (setting.mQ("ReleaseChar")) {
                if (setting.mx()) {
                    return GetReleaseChar().ToString() ?? "";
                }
                SetReleaseChar(o(setting));
            } else if (setting.mQ("ConvertToXML")) {
                if (setting.mx()) {
                    return "";
                }
                // Runs a separate converter on the given data; the value-returning path gives only
                // "".
                return await ConvertToXml(setting.mp());
            } else if (setting.mQ("HasXPath") && !setting.mx()) {
                // Only the path where mx() is false is handled here, and it throws 1013 when no
                // tree exists.
                return XPathExists(setting.mJ()).ToString() ?? "";
            } else if ((setting.mQ("PrintXElements") || setting.mQ("PrintXML")) && setting.mx()) {
                return await BP();
            } else if (setting.mQ("AllowShortISA")) {
                if (setting.mx()) {
                    return IsAllowShortIsa().ToString() ?? "";
                }
                // EO stores the value here as well as in the parser, so it survives the next
                // ResetParseState.
                EO(setting.mh());
            } else if (setting.mQ("ISADelimiter")) {
                if (setting.mx()) {
                    return GetIsaDelimiter() ?? "";
                }
                SetIsaDelimiter(setting.mJ());
            } else if (setting.mQ("AllowTrailingSeparator")) {
                if (setting.mx()) {
                    return IsAllowTrailingSeparator().ToString() ?? "";
                }
                EE(setting.mh());
            } else if (setting.mQ("UseSchemaId")) {
                if (setting.mx()) {
                    return useSchemaId.ToString() ?? "";
                }
                useSchemaId = setting.mh();
            } else if (setting.mQ("PreserveWhitespace")) {
                if (setting.mx()) {
                    return preserveWhitespace.ToString() ?? "";
                }
                preserveWhitespace = setting.mh();
            } else if (setting.mQ("ExtraData") && setting.mx()) {
                return g();
            } else {
                return await base.U(setting);
            }
            return "";
        }
        /// <summary>
        /// All four delimiters live in the object returned by base.B(); the getters read it
        /// directly and ignore the open-interchange check.
        /// </summary>
        private char GetComponentDelimiter() {
            return base.B().Y();
        }
        private void SetComponentDelimiter(char value) {
            // With the check on, a change is allowed only while bit 1 is set, that is between
            // StartInterchange and EndInterchange.
            if (changeDelimiterCheck && (openStructures & 1) == 0) throw new Jqo(1100, "Cannot change delimiter before the 'StartInterchange' event is fired.");
            base.B().X(value);
        }
        private char GetElementDelimiter() {
            return base.B().M();
        }
        private void SetElementDelimiter(char value) {
            if (changeDelimiterCheck && (openStructures & 1) == 0) throw new Jqo(1100, "Cannot change delimiter before the 'StartInterchange' event is fired.");
            base.B().a(value);
        }
        private char GetSegmentDelimiter() {
            return base.B().L();
        }
        private void SetSegmentDelimiter(char value) {
            if (changeDelimiterCheck && (openStructures & 1) == 0) throw new Jqo(1100, "Cannot change delimiter before the 'StartInterchange' event is fired.");
            base.B().w(value);
        }
        private char GetReleaseChar() {
            return base.B().S();
        }
        private void SetReleaseChar(char value) {
            if (changeDelimiterCheck && (openStructures & 1) == 0) throw new Jqo(1100, "Cannot change delimiter before the 'StartInterchange' event is fired.");
            base.B().Y(value);
        }
        /// <summary>
        /// The segment of the selected node, or the last segment when no tree is built; otherwise
        /// null, and BF then uses the empty attribute set.
        /// </summary>
        protected internal JBe BW() {
            if (currentNode != null) {
                return currentNode.yf();
            } else if (!IsBuildingDom() && currentSegment != null) {
                return currentSegment;
            } else {
                return null;
            }
        }
        /// <summary>
        /// The validation and trailing-separator flags are kept only in the parser, so they are not
        /// stored here and a reset does not resend them.
        /// </summary>
        public bool Br() {
            return parser.D();
        }
        public void q(bool value) {
            parser.C(value);
        }
        private bool IsFieldDatatypeValidationEnabled() {
            return parser.F();
        }
        protected internal void EW(bool value) {
            parser.o(value);
        }
        private bool IsAllowTrailingSeparator() {
            return parser.X();
        }
        protected internal void EE(bool value) {
            parser.a(value);
        }
        private bool IsAllowShortIsa() {
            return parser.t();
        }
        /// <summary>
        /// Mirrored in allowShortIsa so that ResetParseState can pass it to the parser again on
        /// every parse.
        /// </summary>
        protected internal void EO(bool value) {
            allowShortIsa = value;
            parser.S(value);
        }
        private string GetIsaDelimiter() {
            return parser.B();
        }
        /// <summary>
        /// Mirrored for the same reason as EO.
        /// </summary>
        private void SetIsaDelimiter(string value) {
            isaDelimiter = value;
            parser.i(value);
        }
        /// <summary>
        /// On success this moves currentNode, calls JJ on its segment, and stores the path, or
        /// node.R() when resolveXPathOnSet is on. On a miss nothing changes and the result is
        /// false.
        /// </summary>
        private bool SelectXPath(string path) {
            if (path == null || path.Length == 0 || path.Equals(".")) {
                return false;
            } else {
                if (rootNode == null) {
                    throw new Jqo(1013, "DOM tree unavailable (set BuildDOM and reparse).");
                }
                Jef node = FindNode(path);
                if (node != null) {
                    currentNode = node;
                    JBe segment = currentNode.yf();
                    if (segment != null) {
                        segment.JJ();
                    }
                    currentXPath = path;
                    if (resolveXPathOnSet) {
                        currentXPath = node.R();
                    }
                }
                return node != null;
            }
        }
        private bool XPathExists(string path) {
            if (path == null || path.Length == 0 || path.Equals(".")) {
                return false;
            } else {
                if (rootNode == null) {
                    throw new Jqo(1013, "DOM tree unavailable (set BuildDOM and reparse).");
                }
                return FindNode(path) != null;
            }
        }
        /// <summary>
        /// Insert mode for group and transaction nodes: only DOM mode 2 gives 1; modes 0, 1 and 3
        /// give 0.
        /// </summary>
        private int GetChildInsertMode() {
            switch (j()) {
            case 0: {
                return 0;
            }

            case 1: {
                return 0;
            }

            case 2: {
                return 1;
            }

            default: {
                return 0;
            }
            }
        }
        /// <summary>
        /// Insert mode for interchange nodes under the root: DOM modes 1 and 2 give 1; 0 and 3 give
        /// 0.
        /// </summary>
        private int GetInterchangeInsertMode() {
            switch (j()) {
            case 0: {
                return 0;
            }

            case 1:
            case 2: {
                return 1;
            }

            default: {
                return 0;
            }
            }
        }
        /// <summary>
        /// DOM modes 0, 1 and 2 build a tree; only 3 skips it.
        /// </summary>
        private bool IsBuildingDom() {
            return !(j() == 3);
        }
        /// <summary>
        /// Climbs from buildParent to the nearest node of kind 3, stopping at buildParent itself if
        /// it already matches. If no such node is found, buildParent ends as null.
        /// </summary>
        private void MoveToInterchangeNode() {
            while (buildParent != null) {
                if (buildParent.yx() == 3) return;
                buildParent = buildParent.k();
            }
        }
        private void MoveToTransactionNode() {
            while (buildParent != null) {
                if (buildParent.yx() == 5) return;
                buildParent = buildParent.k();
            }
        }
        private void MoveToGroupNode() {
            while (buildParent != null) {
                if (buildParent.yx() == 4) return;
                buildParent = buildParent.k();
            }
        }
        /// <summary>
        /// Reads the count from the first element through Jwq.w; a segment with no elements gives
        /// 0.
        /// </summary>
        private int GetEndCount(JBe segment) {
            if (!(segment.a() > 0)) return 0; else {
                JeL element = segment.Y(0);
                return Jwq.w(element.i());
            }
        }
        /// <summary>
        /// An absolute path gets "root" put in front, so "/a/b" becomes "root/a/b" and the search
        /// starts at rootNode. A relative path starts at the selected node, or at the root when
        /// nothing is selected. When tokens.j() is false, the start node itself is returned.
        /// </summary>
        private Jef FindNode(string path) {
            bool absolute = false;
            if (path.StartsWith("/", System.StringComparison.Ordinal)) {
                absolute = true;
                path = "root" + path;
            }
            Jef start = null;
            if (absolute || currentNode == null) {
                start = rootNode;
            } else {
                start = currentNode;
            }
            Jow tokens = new Jow(path, "/");
            tokens.M(true);
            if (tokens.j() && start != null) {
                start = start.B(tokens, absolute);
            }
            return start;
        }
        private void CheckNotBusy() {
            if (busy) {
                throw new Jqo(1100, "Component is busy.");
            }
        }
        /// <summary>
        /// Like the file and stream paths: a new parse, bracketed by the parser's start and finish
        /// steps (VDA's implied envelope, HL7's implied trailers).
        /// </summary>
        protected internal async System.Threading.Tasks.Task k(string data) {
            // The busy check comes before the reset so that a call made during a running parse
            // cannot wipe its state.
            CheckNotBusy();
            ResetParseState();
            busy = true;
            try {
                await parser.j();
                for (int index = 0; index < data.Length; index++) {
                    await parser.F(data[index]);
                    // The count goes up after each character is accepted, so if the parser throws,
                    // bytesParsed holds the number of characters handled before the failing one.
                    bytesParsed++;
                }
                await parser.a();
                // Selects the root so navigation starts there. If no interchange start was seen,
                // rootNode is still null and this throws 1013.
                if (IsBuildingDom()) {
                    S("/");
                }
            } finally {
                busy = false;
            }
        }
        protected internal async System.Threading.Tasks.Task i(string fileName) {
            JaJ fileStream = null;
            System.IO.TextReader reader = null;
            CheckNotBusy();
            ResetParseState();
            busy = true;
            try {
                fileStream = new Jaw(fileName);
                // The reader decodes with the current encoding setting, so it must be set before
                // the parse starts.
                reader = Jq.d(fileStream, encoding);
                char[] buffer = new char[10000];
                int count = 0;
                await parser.j();
                while ((count = await reader.ReadAsync(buffer, 0, 10000)) > 0) {
                    for (int index = 0; index < count; index++) {
                        bytesParsed = bytesParsed + 1L;
                        await parser.F(buffer[index]);
                    }
                    // Called once per chunk of up to 10000 characters, not once per character.
                    await cT(0);
                }
                await parser.a();
                if (IsBuildingDom()) {
                    S("/");
                }
            } catch (System.IO.IOException ex) {
                // Only I/O errors are wrapped, as code 303 with the file prefix; parser errors
                // pass through unchanged.
                throw new Jqo(ex, 303, "Could not parse EDI file: " + Jqo.B(ex));
            } finally {
                busy = false;
                // Errors from closing the reader are swallowed so that they cannot hide the
                // original exception.
                if (reader != null) {
                    try {
                        reader.Close();
                    } catch (System.IO.IOException) {
                    }
                }
            }
        }
        public async System.Threading.Tasks.Task g(JaJ stream) {
            CheckNotBusy();
            ResetParseState();
            busy = true;
            try {
                // Encoding.GetEncoding throws for an unknown name, and that error is not an
                // IOException, so it passes through unwrapped. The reader is never closed here, so
                // the caller's stream stays open.
                System.IO.StreamReader reader = new System.IO.StreamReader((System.IO.Stream)stream, System.Text.Encoding.GetEncoding(encoding));
                char[] buffer = new char[10000];
                await parser.j();
                int count = 0;
                while ((count = await reader.ReadAsync(buffer, 0, buffer.Length)) > 0) {
                    for (int index = 0; index < count; index++) {
                        bytesParsed = bytesParsed + 1L;
                        await parser.F(buffer[index]);
                    }
                    await cT(0);
                }
                await parser.a();
                if (IsBuildingDom()) {
                    S("/");
                }
            } catch (System.IO.IOException ex) {
                throw new Jqo(ex, 303, Jqo.B(ex));
            } finally {
                busy = false;
            }
        }
        /// <summary>
        /// Uses a separate converter that has no event sink, so it fires no events here, and passes
        /// it the base value from g. base.P() is mapped as 0→1, 1→0, 3→2, 4→3 and 5→4; any other
        /// value, such as 2, leaves the converter's default in place.
        /// </summary>
        private async System.Threading.Tasks.Task<string> ConvertToXml(string data) {
            JBM converter = new JBM(null, new object());
            converter.Ix(base.g());
            converter.a(data);
            if (base.P() == 0) {
                converter.E(1);
                converter.B(0);
            } else if (base.P() == 1) {
                converter.E(0);
                converter.B(0);
            } else if (base.P() == 3) {
                converter.E(2);
                converter.B(0);
            } else if (base.P() == 4) {
                converter.E(3);
                converter.B(0);
            } else if (base.P() == 5) {
                converter.E(4);
                converter.B(0);
            }
            await converter.ic();
            return converter.F();
        }
        /// <summary>
        /// Node kinds 3, 4 and 5 (interchange, group, transaction) map to 1, 2 and 3; segment nodes
        /// (kind 1) map to 7 and loop nodes (kind 2) to 8. Any other kind, including the root
        /// created with 6, gives 0.
        /// </summary>
        private int GetNodeElementType(Jef node) {
            if (node.yx() == 1) {
                return 7;
            } else if (node.yx() == 3) {
                return 1;
            } else if (node.yx() == 4) {
                return 2;
            } else if (node.yx() == 5) {
                return 3;
            } else if (node.yx() == 2) {
                return 8;
            } else {
                return 0;
            }
        }
        /// <summary>
        /// The handler checks run in this order and the first match wins. With no handler, or no
        /// match, the result is 7, the same code a segment node gets.
        /// </summary>
        private int GetSegmentElementType(JBe segment) {
            string tag = segment.E();
            Jwz handler = X();
            if (handler == null) return 7; else if (handler.P(tag)) {
                return 4;
            } else if (handler.M(tag)) {
                return 11;
            } else if (handler.j(tag)) {
                return 5;
            } else if (handler.S(tag)) {
                return 10;
            } else if (handler.D(tag)) {
                return 6;
            } else if (handler.t(tag)) {
                return 9;
            } else {
                return 7;
            }
        }
        /// <summary>
        /// Indents two spaces per depth level, so depth 2 gives four spaces. A tag attribute is
        /// written unless Jwq.j(node.yr()) is true, each element is written as name="value" with
        /// the value passed through JdJ.w, and a node with no children closes itself. Lines end in
        /// CRLF.
        /// </summary>
        private string PrintNode(Jef node, int depth) {
            StringBuilder output = new StringBuilder();
            string indent = "";
            for (int level = 0; level < depth; level++) {
                indent += "  ";
            }
            output.Append(indent);
            output.Append("<");
            output.Append(node.yG());
            if (!Jwq.j(node.yr())) {
                output.Append(" tag=\"");
                output.Append(node.yr());
                output.Append("\"");
            }
            JBe segment = node.yf();
            if (segment != null) {
                for (int index = 0; index < segment.a(); index++) {
                    JeL element = segment.Y(index);
                    output.Append(" ");
                    output.Append(element.k());
                    output.Append("=\"");
                    JdJ.w(element.C(), output);
                    output.Append("\"");
                }
            }
            Jef child = node.yU();
            if (child == null) {
                output.Append("/>\r\n");
            } else {
                output.Append(">\r\n");
                for (; child != null; child = child.g()) {
                    output.Append(PrintNode(child, depth + 1));
                }
                output.Append(indent);
                output.Append("</");
                output.Append(node.yG());
                output.Append(">\r\n");
            }
            return output.ToString();
        }
        /// <summary>
        /// The interchange node becomes buildParent, and the root (kind 6) is created on the first
        /// interchange only, so later interchanges are added under the same root.
        /// </summary>
        public async System.Threading.Tasks.Task yc(JBe segment) {
            currentSegment = segment;
            openStructures = openStructures | 1;
            if (IsBuildingDom()) {
                buildParent = nodeFactory.B(3, segment);
                if (rootNode == null) {
                    rootNode = nodeFactory.E(6);
                }
                rootNode.bA(buildParent, GetInterchangeInsertMode());
            }
            string controlNumber = "";
            Jwz handler = X();
            try {
                // Any exception from the handler is caught here, while the end handlers catch only
                // Jqo. In either case the event still fires, with an empty control number.
                controlNumber = handler.yU(segment);
            } catch (Exception) {
                // Passes code 10, the segment's number and tag, and a position one past its last
                // element to c; with 3 elements the position is 4.
                c(10, "IX Control Number is missing.", segment.L(), segment.E(), "000", "8", "1", segment.a() + 1, segment.q(segment.a() + 1), segment.o(segment.a() + 1));
            }
            FireStartInterchange(segment.E(), controlNumber, parser.L());
        }
        public async System.Threading.Tasks.Task yb(JBe segment) {
            currentSegment = segment;
            // The bit is cleared before the event fires, so delimiter changes made from inside
            // EndInterchange throw 1100 while the check is on.
            openStructures = openStructures & ~1;
            if (IsBuildingDom()) {
                MoveToInterchangeNode();
                // Moves up from the interchange node to its parent, the root.
                buildParent = buildParent.k();
            }
            string controlNumber = "";
            Jwz handler = X();
            try {
                controlNumber = handler.eb(segment);
            } catch (Jqo) {
                c(10, "IX End Control Number is missing.", segment.L(), segment.E(), "000", "8", "1", segment.a() + 1, segment.q(segment.a() + 1), segment.o(segment.a() + 1));
            }
            FireEndInterchange(segment.E(), controlNumber, parser.L());
        }
        public async System.Threading.Tasks.Task yA(JBe segment) {
            currentSegment = segment;
            openStructures = openStructures | 2;
            if (IsBuildingDom()) {
                Jef groupNode = nodeFactory.B(4, segment);
                // The group node is added under the current parent and becomes the new parent, so
                // the transactions and segments that follow nest inside it.
                buildParent.bA(groupNode, GetChildInsertMode());
                buildParent = groupNode;
            }
            string controlNumber = "";
            Jwz handler = X();
            try {
                controlNumber = handler.yd(segment);
            } catch (Jqo ex) {
                // Only a Jqo with code 1011 becomes a warning; any other Jqo is thrown on and
                // stops the parse.
                if (ex.n() == 1011) {
                    c(10, Jqo.B(ex), segment.L(), segment.E(), "024", "8", "1", segment.a() + 1, segment.q(segment.a() + 1), segment.o(segment.a() + 1));
                } else {
                    throw ex;
                }
            }
            FireStartFunctionalGroup(segment.E(), controlNumber, parser.L());
        }
        public async System.Threading.Tasks.Task yW(JBe segment) {
            currentSegment = segment;
            openStructures = openStructures & ~2;
            if (IsBuildingDom()) {
                MoveToGroupNode();
                buildParent = buildParent.k();
            }
            string controlNumber = "";
            Jwz handler = X();
            try {
                controlNumber = handler.eb(segment);
            } catch (Jqo) {
                c(10, "GS End Control Number is missing.", segment.L(), segment.E(), "000", "8", "1", segment.a() + 1, segment.q(segment.a() + 1), segment.o(segment.a() + 1));
            }
            // The count passed with the event comes from the first element of the trailer segment.
            FireEndFunctionalGroup(segment.E(), controlNumber, GetEndCount(segment), parser.L());
        }
        public async System.Threading.Tasks.Task yQ(JBe segment) {
            currentSegment = segment;
            openStructures = openStructures | 4;
            if (IsBuildingDom()) {
                Jef transactionNode = nodeFactory.B(5, segment);
                buildParent.bA(transactionNode, GetChildInsertMode());
                buildParent = transactionNode;
            }
            Jwz handler = X();
            // Neither handler call is guarded here, so a failure in either one propagates out of
            // the parse.
            string controlNumber = handler.yG(segment);
            string code = handler.yr(segment);
            FireStartTransaction(segment.E(), controlNumber, code, parser.L());
        }
        public async System.Threading.Tasks.Task yK(JBe segment) {
            currentSegment = segment;
            openStructures = openStructures & ~4;
            if (IsBuildingDom()) {
                MoveToTransactionNode();
                buildParent = buildParent.k();
            }
            string controlNumber = "";
            Jwz handler = X();
            try {
                controlNumber = handler.eb(segment);
            } catch (Jqo) {
                c(10, "TX End Control Number is missing.", segment.L(), segment.E(), "000", "8", "1", segment.a() + 1, segment.q(segment.a() + 1), segment.o(segment.a() + 1));
            }
            FireEndTransaction(segment.E(), controlNumber, GetEndCount(segment), parser.L());
        }
        /// <summary>
        /// Loop nodes are appended with IZ and no insert mode, and become the parent. yp moves up
        /// exactly one level, so every loop start must be matched by one loop end.
        /// </summary>
        public async System.Threading.Tasks.Task yI(string loopName) {
            if (IsBuildingDom()) {
                Jef loopNode = nodeFactory.P(2, loopName);
                buildParent.IZ(loopNode);
                buildParent = loopNode;
            }
            FireStartLoop(loopName);
        }
        public async System.Threading.Tasks.Task yp() {
            if (IsBuildingDom()) {
                buildParent = buildParent.k();
            }
            FireEndLoop();
        }
        public async System.Threading.Tasks.Task yy(JBe segment) {
            currentSegment = segment;
            if (IsBuildingDom()) {
                // The segment node is appended as a leaf and does not become the parent.
                Jef segmentNode = nodeFactory.B(1, segment);
                buildParent.IZ(segmentNode);
            }
            FireSegment(segment.E(), segment.w(), segment.M(), parser.L());
        }
        public async System.Threading.Tasks.Task ye(string value) {
        }
        public async System.Threading.Tasks.Task yl(JBe segment) {
        }
        /// <summary>
        /// Looks up the schema, asks the owner to supply it if it is missing and then looks again.
        /// If it is still missing, error 1005 is fired but the parse goes on, and the lookup result
        /// is still passed to parser.R.
        /// </summary>
        public async System.Threading.Tasks.Task FireResolveSchema(Jwz handler, string transactionSet) {
            JxS schema = base.S(transactionSet);
            if (schema == null) {
                FireResolveSchema(transactionSet, E());
                schema = base.S(transactionSet);
            }
            if (schema == null) {
                string message = "Could not find schema for transaction set " + transactionSet;
                FireError(1005, message);
            }
            parser.R(schema);
        }
        /// <summary>
        /// Without an owner the error is dropped and no exception is raised.
        /// </summary>
        public override void FireError(int code, string message) {
            if (owner != null) {
                owner.FireError(code, message);
            }
        }
        public virtual void FireResolveSchema(string transactionSet, string version) {
            if (owner != null) {
                owner.FireResolveSchema(transactionSet, version);
            }
        }
        /// <summary>
        /// Forwards the first eight arguments to the owner's warning event; extra1 and extra2 are
        /// not passed on.
        /// </summary>
        public override void b(int code, string message, int segmentNumber, string segmentTag, string technicalErrorCode, string segmentErrorCode, string elementErrorCode, int elementPosition, int extra1, int extra2) {
            if (owner != null) {
                owner.FireWarning(code, message, segmentNumber, segmentTag, technicalErrorCode, segmentErrorCode, elementErrorCode, elementPosition);
            }
        }
        /// <summary>
        /// Each Fire method below forwards its arguments to the owner unchanged and does nothing
        /// when no owner was given.
        /// </summary>
        public virtual void FireStartInterchange(string tag, string controlNumber, string extraData) {
            if (owner != null) {
                owner.FireStartInterchange(tag, controlNumber, extraData);
            }
        }
        public virtual void FireStartFunctionalGroup(string tag, string controlNumber, string extraData) {
            if (owner != null) {
                owner.FireStartFunctionalGroup(tag, controlNumber, extraData);
            }
        }
        public virtual void FireStartTransaction(string tag, string controlNumber, string code, string extraData) {
            if (owner != null) {
                owner.FireStartTransaction(tag, controlNumber, code, extraData);
            }
        }
        public virtual void FireStartLoop(string name) {
            if (owner != null) {
                owner.FireStartLoop(name);
            }
        }
        public virtual void FireEndLoop() {
            if (owner != null) {
                owner.FireEndLoop();
            }
        }
        public virtual void FireEndTransaction(string tag, string controlNumber, int count, string extraData) {
            if (owner != null) {
                owner.FireEndTransaction(tag, controlNumber, count, extraData);
            }
        }
        public virtual void FireEndFunctionalGroup(string tag, string controlNumber, int count, string extraData) {
            if (owner != null) {
                owner.FireEndFunctionalGroup(tag, controlNumber, count, extraData);
            }
        }
        public virtual void FireEndInterchange(string tag, string controlNumber, string extraData) {
            if (owner != null) {
                owner.FireEndInterchange(tag, controlNumber, extraData);
            }
        }
        public virtual void FireSegment(string tag, string name, string detail, string extraData) {
            if (owner != null) {
                owner.FireSegment(tag, name, detail, extraData);
            }
        }
    }
}
