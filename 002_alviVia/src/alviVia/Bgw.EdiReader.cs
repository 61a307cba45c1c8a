/*
 * Turns segments from a character-level parser into envelope events and, unless tree building is
 * switched off, into a navigable node tree. Each parse path (stream, file or string) resets state,
 * passes every character to parser.D between parser.cE and parser.cS, and then selects "/" when a
 * tree exists. The parser calls back into the x-prefixed handlers. These set or clear bits in
 * openState, move buildNode through the tree and forward each event to the owning BiP. After
 * parsing, XPath selection sets currentNode, which query methods such as uW, uu and uG read; with
 * tree building off they fall back to the last segment seen. While busy is set, CheckBusy stops a
 * second parse from starting.
 */
using System;
using System.Text;
using System.IO;

namespace alviVia {
/// <summary>
/// Serves as the callback target for its own parser, since the constructor passes this to BiN, and
/// relays events, warnings and errors to an optional owner; with no owner they are dropped
/// silently.
/// </summary>
internal class Bgw : BdL, Biu {
/// <summary>
/// Encoding name handed to ewz.k for file input and to Encoding.GetEncoding for stream input; the
/// string input path in uK does not use it.
/// </summary>
private string encoding;
/// <summary>
/// Tree mode, kept in the range 0 to 3 by w. Value 3 turns tree building off (see IsDomEnabled),
/// and values 1 and 2 change the add modes passed to Ie when envelope nodes are attached.
/// </summary>
private int buildDom;
/// <summary>
/// Incremented once per character handed to the parser, after decoding, so for multibyte encodings
/// it counts characters rather than encoded bytes.
/// </summary>
private long bytesParsed;
/// <summary>
/// Bit set of open envelope levels: 1 interchange, 2 functional group, 4 transaction set. Start
/// handlers OR a bit in and end handlers mask it out; for example, 3 &amp; -3 leaves 1 after a
/// group closes inside an open interchange.
/// </summary>
private int openState;
/// <summary>
/// When true, SelectXPath stores the path resolved by node.L() in currentXPath instead of the
/// caller's text.
/// </summary>
private bool resolveXPathOnSet; //resolve on set
/// <summary>
/// Set for the duration of n, i and z and cleared in their finally blocks, so a parse that throws
/// does not leave the reader locked.
/// </summary>
private bool busy;
/// <summary>
/// Read by uK only when no stream and no file name are set.
/// </summary>
private string inputData;
private string inputFile;
/// <summary>
/// Text returned by uQ after the last successful selection; ResetParseState empties it at the start
/// of every parse.
/// </summary>
private string currentXPath;
/// <summary>
/// Created once in the constructor and reused for every parse; ResetParseState calls ci on it and
/// then reapplies the short-ISA flag and ISA delimiter from the fields below.
/// </summary>
private BiN parser;
/// <summary>
/// Last segment handed to any handler; the query methods read it only when tree building is off or
/// nothing is selected.
/// </summary>
private Bgd currentSegment;
/// <summary>
/// Created lazily with kind 6 by the first interchange start, so one root holds every interchange
/// of a parse. While it is null, SelectXPath and XPathExists throw 1013 and k returns false.
/// </summary>
private Bda domRoot;
/// <summary>
/// Set only by a successful XPath selection; relative paths in FindNode start from it.
/// </summary>
private Bda currentNode;
/// <summary>
/// Envelope and loop starts make their new node the insertion point, and their ends walk back
/// through j() links. Plain segments are attached without moving it.
/// </summary>
private Bda buildNode; //current element in tree
/// <summary>
/// Applied to each element by uY every time the element list is read, not when the elements are
/// parsed.
/// </summary>
private bool useSchemaId; //use schema ID
private bool preserveWhitespace; //preserve whitespace
/// <summary>
/// This flag and the ISA delimiter below are kept here as well as in the parser, so ResetParseState
/// can hand them back to the parser after ci on every parse.
/// </summary>
private bool allowShortIsa;
private string isaDelimiter;
/// <summary>
/// When true, the four delimiter setters throw 1100 unless bit 1 of openState shows an open
/// interchange.
/// </summary>
private bool changeDelimiterCheck;

/// <summary>
/// Set only when the constructor's component is a BiP; all Fire methods and y test it for null
/// before forwarding.
/// </summary>
private BiP owner;
private BgM nodeFactory = new BgM(); //element factory
/// <summary>
/// Takes precedence over inputFile and inputData in uK. It is not cleared after a parse, so later
/// uK calls use it again until B or uo replaces it.
/// </summary>
private BSi inputStream = null;
/// <summary>
/// Shared by every instance and returned by uY whenever there is no segment to read elements from.
/// </summary>
private static Bha emptyElements = new Bha();

/// <summary>
/// The order matters here: the parser must exist before InitializeDefaults runs, because
/// ResetParseState calls into it, and xI(0) runs last so it sees the defaulted preserveWhitespace
/// value.
/// </summary>
public Bgw(object component, object context) : base(context) {
                     if (component != null && component is BiP) {
                        owner = (BiP) component;
                     }

                     parser = new BiN(this);
                     parser.M(this);

                     this.InitializeDefaults();
                     this.xI(0);
}

/// <summary>
/// Restores every setting kept in this class and then clears parse state, so uo also drops any
/// stream, file name or string input. Settings held only in the parser, such as the validation
/// switches and trailing-separator flag, are not touched.
/// </summary>
private void InitializeDefaults() {
                buildDom = 0;
                useSchemaId = false;
                preserveWhitespace = false;
                allowShortIsa = false;
                isaDelimiter = "";
                inputStream = null;
                inputData = "";
                inputFile = "";
                encoding = "ASCII";
                changeDelimiterCheck = true;
                this.ResetParseState();
}

/// <summary>
/// Runs before every parse. parser.ci() is called before the short-ISA flag and ISA delimiter are
/// handed back to the parser, so those two settings survive every reset.
/// </summary>
private void ResetParseState() {
                bytesParsed = 0L;
                busy = false;
                openState = 0;
                currentSegment = null;
                currentNode = null;
                domRoot = null;
                buildNode = null;
                parser.ci();
                currentXPath = "";
                parser.C(allowShortIsa);
                parser.t(isaDelimiter);
}

/// <summary>
/// Pushes preserveWhitespace into the format only when Jd() returns 2, then gives JL() to the
/// parser. Changing PreserveWhitespace through TO takes effect only at the next xI call.
/// </summary>
public override void xI(int formatType) {
        base.xI(formatType);

        BLe format;
        BLM xmlFormat;

                format = this.JL();

                if (format.Jd() == 2) {
                        xmlFormat = (BLM) ((System.Object)format);
                        xmlFormat.P(preserveWhitespace);
                }
                parser.L(this.JL());
}

public string D() {
                return encoding;
}

public void t(string value) {
                encoding = value;
}

public int o() {
                return buildDom;
}

/// <summary>
/// Out-of-range values become 3 rather than raising an error: w(-1) and w(7) both store 3, which
/// turns tree building off, while w(2) is kept as given.
/// </summary>
public void w(int value) {
                buildDom = value;

                if (buildDom < 0 || buildDom > 3) {
                        buildDom = 3;
                }
}

/// <summary>
/// Count for the last or current parse; ResetParseState sets it back to zero, but n alone does not.
/// </summary>
public long a() {
                return bytesParsed;
}

public string M() {
                return inputData;
}

public void H(string value) {
                inputData = value;
}

public string V() {
                return inputFile;
}

public void o(string value) {
                inputFile = value;
}

private bool GetResolveXPathOnSet() {
                return resolveXPathOnSet;
}

/// <summary>
/// Affects only later selections; currentXPath keeps whatever text the previous selection stored.
/// </summary>
public void C(bool value) {
                resolveXPathOnSet = value;
}

/// <summary>
/// Returns parser.z(), the same value passed as fullSegment to every event; uD trims it and treats
/// any remaining text as incomplete input.
/// </summary>
public string t() {
                return parser.z();
}

/// <summary>
/// Follows j() links from the selected node until it reaches a node of kind 5, the kind xG creates
/// for each transaction set. It returns format.fb of that node's segment, the same call xG uses for
/// the transaction code. Returns empty when nothing is selected or the chain has no such node.
/// </summary>
public string n() {
                string result = "";
                Bda node;
                BLe format;

                if (currentNode != null) {
                        node = currentNode;
                        format = this.JL();

                        while (node != null) {
                                if (node.Jl() == 5) {
                                        return format.fb(node.JN());
                                }
                                node = node.j();
                        }
                }
                return result;
}

/// <summary>
/// When tree building is on but nothing is selected, this returns empty even though segments were
/// parsed; the fallback to currentSegment applies only with tree building off.
/// </summary>
public string uW() {
                if (currentNode != null) {
                        return currentNode.Jy();
                }
                else {
                        if (!this.IsDomEnabled() && currentSegment != null) {
                                return currentSegment.t();
                        }
                }
                return "";
}

/// <summary>
/// Returns 0 when the selected node's JN() is null, even if a last segment exists; the
/// currentSegment fallback is used only when there is no selection at all.
/// </summary>
public int uu() {
        Bda node;
        Bgd segment;

                if (currentNode != null) {
                        node = currentNode;
                        segment = node.JN();

                        if (segment != null) {
                                return segment.P();
                        }
                }
                else {
                        if (!this.IsDomEnabled() && currentSegment != null) {
                                return currentSegment.P();
                        }
                }
                return 0;
}

/// <summary>
/// Same selection-then-fallback order as uW, returning the segment tag S() in streaming mode.
/// </summary>
public string uG() {
                if (currentNode != null) {
                        return currentNode.Je();
                }
                else {
                        if (!this.IsDomEnabled() && currentSegment != null) {
                                return currentSegment.S();
                        }
                }
                return "";
}

/// <summary>
/// Only a selected node yields a value here; unlike its neighbours, there is no fallback to
/// currentSegment.
/// </summary>
public int uJ() {
                if (currentNode != null) {
                        return currentNode.JQ();
                }
                else {
                        return 0;
                }
}

/// <summary>
/// Selected nodes go through GetNodeType and streaming segments through GetSegmentType, whose
/// numbers differ for envelope segments; 0 means nothing is available.
/// </summary>
public int uf() {
                if (currentNode != null) {
                        return this.GetNodeType(currentNode);
                }
                else {
                        if (!this.IsDomEnabled() && currentSegment != null) {
                                return this.GetSegmentType(currentSegment);
                        }
                }
                return 0;
}

public string uQ() {
                return currentXPath;
}

/// <summary>
/// Null, empty and "." leave the selection as it is without error. Any other path that matches no
/// node throws 1012, and a parse without a tree throws 1013 from SelectXPath.
/// </summary>
public void M(string xpath) {
                if (xpath != null && xpath.Length != 0 && !xpath.Equals(".")) {
                        if (!this.SelectXPath(xpath)) {
                                throw new ewr(1012, "Invalid XPath.");
                        }
                }
}

/// <summary>
/// Reads elements from uH(): the selected node's segment, or the last segment in streaming mode.
/// </summary>
public Bha uY() {
                Bha elements;
                int i;

                elements = null;
                if (this.uH() != null) {
                        elements = this.uH().E();
                }
                else { 
                        if (!this.IsDomEnabled() && currentSegment != null) {
                                elements = currentSegment.E();
                        }
                }

                // Callers always get a list, never null; the shared empty list makes the loop
                // below do nothing.
                if (elements == null) {
                        elements = emptyElements;
                }

                // Runs on every call, so a change of UseSchemaId applies the next time the list is
                // read.
                for (i = 0; i < elements.Count; i++) {
                       ((Bdh) elements[i]).S(useSchemaId);
                }

                return elements;
}

/// <summary>
/// Checks leftover parser text first, then open levels from innermost to outermost. An input
/// missing all three trailers (openState 7) therefore reports the open transaction set, and
/// openState 3 reports the functional group. It only throws; on success nothing changes.
/// </summary>
public void uD() {
                string extraData;

                this.CheckBusy();
                extraData = parser.z().Trim();
                
                if (extraData.Length > 0) {
                        throw new ewr(1014, "Invalid input: Document contains incomplete segments.");
                }

                if ((openState & 4) != 0) {
                        throw new ewr(1015, "Invalid input: Document contains an open transaction set.");
                }

                if ((openState & 2) != 0) {
                        throw new ewr(1015, "Invalid input: Document contains an open functional group.");
                }

                if ((openState & 1) != 0) {
                        throw new ewr(1015, "Invalid input: Document contains an open interchange.");
                }
}

/// <summary>
/// Only stores the stream; parsing starts with uK.
/// </summary>
public void B(BSi stream) {
                inputStream = stream;
}

/// <summary>
/// Chooses the input in a fixed order: stream first, then a non-empty file name, then inputData.
/// The stream and file paths do their own busy check and reset inside z and i.
/// </summary>
public void uK() {
        if (inputStream != null) {
                this.z(inputStream);
        }
        else {
                if (inputFile != null && inputFile.Length > 0) {
                        this.i(inputFile);
                }
                else {
                        // Like the file and stream paths: a new parse, bracketed by the parser's
                        // start and end steps (VDA's implied envelope, HL7's implied trailers).
                        this.CheckBusy();
                        // The reset must happen here because n does not reset on its own; n then
                        // repeats the busy check and sets busy itself.
                        this.ResetParseState();
                        parser.cE();
                        n(inputData);
                        parser.cS();
                        // Selecting "/" right after the parse gives the query methods a current
                        // node without a separate M call; with tree building off no selection is
                        // made.
                        if (this.IsDomEnabled()) {
                                this.M("/");
                        }
                }
        }
}

/// <summary>
/// Puts all settings held in this class back to their defaults; parser-only settings keep their
/// values.
/// </summary>
public void uo() {
                this.InitializeDefaults();
}

/// <summary>
/// Unlike M, this reports failure as false instead of throwing: null, empty or "." paths return
/// false, and so does a missing tree, because domRoot is tested before SelectXPath can throw 1013.
/// </summary>
public bool k(string xpath) {
        if (xpath == null || (xpath.Length == 0 || BLw.k(xpath, "")) || BLw.k(xpath, ".")) { 
                return false;
        }
        else {
                if (domRoot == null) {
                        return false;
                }
                else {
                        return this.SelectXPath(xpath);
                }
        }
}

/// <summary>
/// Delegates to XPathExists, which does not change the selection and throws 1013 when no tree was
/// built.
/// </summary>
public bool q(string xpath) {
                return this.XPathExists(xpath);
}

/// <summary>
/// Concatenates FormatNode output for each node reached from domRoot.JK() through w() links, all at
/// depth 0, so the root node itself is not printed. Returns empty when no tree exists.
/// </summary>
public string uI() {
        string result;
        Bda node;
     
                result = "";
                if (domRoot != null) {
                        for (node = domRoot.JK(); node != null; node = node.w()) {
                                result = result + this.FormatNode(node, 0);
                        }
                }
                return result;
}

public string ur() {
                throw new ewr(702, "This functionality is not yet implemented.");
}

/// <summary>
/// Handles named configuration entries. For each name, config.Or() true returns the current value
/// as text, and false applies a new value and then falls through to return an empty string. Of
/// supplies text, Op supplies flags and C(config) supplies delimiter characters. Names not matched
/// here go to base.TO.
/// </summary>
protected internal override string TO(ewq config) {
        if (config.S("Encoding")) {
                if (config.Or()) {
                        return this.D();
                }

                this.t(config.Of());
        }
        else {
                if (config.S("CrossFieldValidationEnabled")) {
                        if (config.Or()) {
                                return this.ut().ToString();
                        }

                        // The validation switches live only in the parser, so neither uo nor
                        // ResetParseState changes them once set here.
                        this.tG(config.Op());
                } else  {
                        if (config.S("FieldDatatypeValidationEnabled")) {
                                if (config.Or()) {
                                        return this.GetFieldDatatypeValidation().ToString();
                                }

                                this.tp(config.Op());
                        }
                        else {
                                if (config.S("ResolveXPathOnSet")) {
                                        if (config.Or()) {
                                                return this.GetResolveXPathOnSet().ToString();
                                        }

                                        this.C(config.Op());
                                }
                                else {
                                        if (config.S("ElementDelimiter")) {
                                                if (config.Or()) {
                                                        return this.GetElementDelimiter().ToString();
                                                }

                                                // With ChangeDelimiterCheck on, this and the other
                                                // delimiter writes throw 1100 unless an interchange
                                                // is open, for example during a StartInterchange
                                                // handler.
                                                this.SetElementDelimiter(C(config));
                                        }
                                        else {
                                                if (config.S("SegmentDelimiter")) {
                                                        if (config.Or()) {
                                                                return this.GetSegmentDelimiter().ToString();
                                                        }

                                                        this.SetSegmentDelimiter(C(config));
                                                }
                                                else {
                                                        if (config.S("ComponentDelimiter")) {
                                                                if (config.Or()) {
                                                                        return this.GetComponentDelimiter().ToString();
                                                                }

                                                                this.SetComponentDelimiter(C(config));
                                                        }
                                                        else {
                                                                if (config.S("ChangeDelimiterCheck")) {
                                                                        if (config.Or()) {
                                                                                return changeDelimiterCheck.ToString();
                                                                        }

                                                                        // Turning this off removes the open-interchange
                                                                        // requirement for all four delimiter setters.
                                                                        changeDelimiterCheck = config.Op();
                                                                }
                                                                else {
                                                                        if (config.S("ReleaseChar")) {
                                                                                if (config.Or()) {
                                                                                        return this.GetReleaseChar().ToString();
                                                                                }

                                                                                this.SetReleaseChar(C(config));
                                                                        }
                                                                        else {
                                                                                // A read returns empty. A write converts the OJ()
                                                                                // text and returns the result rather than storing a
                                                                                // setting.
                                                                                if (config.S("ConvertToXML")) {
                                                                                        if (config.Or()) {
                                                                                                return "";
                                                                                        }

                                                                                        return this.ConvertToXml(config.OJ());
                                                                                }
                                                                                else {
                                                                                        // Only the write form is handled here: the value is
                                                                                        // the path to test, and the answer comes back as
                                                                                        // "True" or "False". A read of HasXPath falls
                                                                                        // through the later tests to base.TO.
                                                                                        if (config.S("HasXPath") && !config.Or()) {
                                                                                                return this.XPathExists(config.Of()).ToString();
                                                                                        }
                                                                                        else {
                                                                                                // Only reads are handled; a write of either name
                                                                                                // continues down the chain and ends in base.TO.
                                                                                                if ((config.S("PrintXElements") || config.S("PrintXML")) && config.Or()) {
                                                                                                        return this.uI();
                                                                                                }

                                                                                                if (config.S("AllowShortISA")) {
                                                                                                        if (config.Or()) {
                                                                                                                return this.GetAllowShortIsa().ToString();
                                                                                                        }

                                                                                                        this.tU(config.Op());
                                                                                                }
                                                                                                else {
                                                                                                        if (config.S("ISADelimiter")) {
                                                                                                                if (config.Or()) {
                                                                                                                        // The value comes from the parser through
                                                                                                                        // GetIsaDelimiter, not from the isaDelimiter field,
                                                                                                                        // and null is turned into an empty string.
                                                                                                                        return this.GetIsaDelimiter() ?? "";
                                                                                                                }

                                                                                                                this.SetIsaDelimiter(config.Of());
                                                                                                        }
                                                                                                        else {
                                                                                                                if (config.S("AllowTrailingSeparator")) {
                                                                                                                        if (config.Or()) {
                                                                                                                                return this.GetAllowTrailingSeparator().ToString();
                                                                                                                        }

                                                                                                                        this.tH(config.Op());
                                                                                                                }
                                                                                                                else {
                                                                                                                        if (config.S("UseSchemaId")) {
                                                                                                                                if (config.Or()) {
                                                                                                                                        return useSchemaId.ToString();
                                                                                                                                }
                                                                                                                                useSchemaId = config.Op();
                                                                                                                        }
                                                                                                                        else {
                                                                                                                                if (config.S("PreserveWhitespace")) {
                                                                                                                                        if (config.Or()) {
                                                                                                                                                return preserveWhitespace.ToString();
                                                                                                                                        }
                                                                                                                                        preserveWhitespace = config.Op();
                                                                                                                                }
                                                                                                                                else {
                                                                                                                                        // Read-only entry returning the same leftover text
                                                                                                                                        // as t(); a write falls to base.TO.
                                                                                                                                        if (config.S("ExtraData") && config.Or()) {
                                                                                                                                                return this.t();
                                                                                                                                        }
                                                                                                                                        else {
                                                                                                                                                return base.TO(config);
                                                                                                                                        }
                                                                                                                                }
                                                                                                                        }
                                                                                                                }
                                                                                                        }
                                                                                                }
                                                                                        }
                                                                                }
                                                                        }
                                                                }
                                                        }
                                                }
                                        }
                                }
                        }
                }
        }
        return "";
}

/// <summary>
/// Passes the characters of data one at a time to parser.D and counts them. It neither resets state
/// nor calls cE and cS, so a caller starting a new parse must do both around it, as uK does. A null
/// argument throws inside the try, and the finally block still clears busy.
/// </summary>
protected internal void n(string data) {
                this.CheckBusy();
                busy = true;
                try {
                        int length = data.Length;
                        int i=0;
                        while (i < length) {                                                        
                                parser.D(data[i]);
                                ++bytesParsed;
                                i++;  
                        }              
                }
                finally {
                        busy = false;
                }
}

/// <summary>
/// Reads the file in chunks of up to 10000 characters, passes each character to the parser and
/// calls Tf(0) after every chunk. An IOException is rethrown as ewr 303 with the file error text,
/// while other exceptions pass through unchanged. The reader is closed in the finally block, and an
/// IOException from closing is ignored.
/// </summary>
protected internal void i(string fileName) {
 BSi file = null;
                System.IO.TextReader reader = null;

                this.CheckBusy();

                this.ResetParseState();
                busy = true;

                try {
                        file = new BSS(fileName);

                        reader = ewz.k(file, encoding);

                        char[] buffer = new char[10000];
                        int len = 0;

                        parser.cE();
                        while ((len = reader.Read(buffer, 0, 10000)) > 0) {
                                int index = 0;

                                while (index < len) {
                                        ++bytesParsed;
                                        parser.D(buffer[index]);
                                        index++;
                                }
                                this.Tf(0);
                        }
                        // cS runs only after the last chunk was read, so an exception inside the
                        // loop skips it and the DOM selection.
                        parser.cS();

                        if (this.IsDomEnabled()) {
                                this.M("/");
                        }

                }
                catch (IOException _ex) {
                        throw new ewr(_ex, 303, "Could not parse EDI file: " + ewr.n(_ex));
                }
                finally {
                        busy = false;
                        if (reader != null) {
                                try {
                                        reader.Close();
                                }
                                catch (IOException) {}
                        }
                }
}

/// <summary>
/// Same chunked loop as i, but decodes with Encoding.GetEncoding(encoding). An unknown encoding
/// name raises ArgumentException, which is not caught and not wrapped as ewr 303.
/// </summary>
public void z(BSi stream) {
        StreamReader reader = null;

                this.CheckBusy();

                this.ResetParseState();
                busy = true;

                try {
                reader = new StreamReader(stream,System.Text.Encoding.GetEncoding(encoding));
                char[] buffer = new char[10000];
                int len = 0;
                parser.cE();
                while ((len = reader.Read(buffer, 0, buffer.Length)) > 0) {
                int index = 0;

                while (index < len) {
                        ++bytesParsed;
                        parser.D(buffer[index]);
                        index++;
                }
                this.Tf(0);
                }
                parser.cS();
                if (this.IsDomEnabled()) {
                this.M("/");
                        
                }
                }
                catch (IOException _ex) {
                throw new ewr(_ex, 303, ewr.n(_ex));
                }
                finally {
                        busy = false;
                }
}

/// <summary>
/// Delimiter getters read JU() directly without any check. The setters below test only bit 1 of
/// openState, so delimiters may change anywhere inside an open interchange, including within groups
/// and transaction sets.
/// </summary>
private char GetComponentDelimiter() {
                return this.JU().g();
}

private void SetComponentDelimiter(char delimiter) {
                if (changeDelimiterCheck && (openState & 1) == 0) throw new ewr(1100, "Cannot change delimiter before the 'StartInterchange' event is fired.");
                this.JU().w(delimiter);
}

private char GetElementDelimiter() {
                return this.JU().t();
}

private void SetElementDelimiter(char delimiter) {
                if (changeDelimiterCheck && (openState & 1) == 0) throw new ewr(1100, "Cannot change delimiter before the 'StartInterchange' event is fired.");
                this.JU().S(delimiter);
}

private char GetSegmentDelimiter() {
                return this.JU().V();
}

private void SetSegmentDelimiter(char delimiter) {
                if (changeDelimiterCheck && (openState & 1) == 0) throw new ewr(1100, "Cannot change delimiter before the 'StartInterchange' event is fired.");
                this.JU().B(delimiter);
}

private char GetReleaseChar() {
                return this.JU().n();
}

private void SetReleaseChar(char releaseChar) {
                if (changeDelimiterCheck && (openState & 1) == 0) throw new ewr(1100, "Cannot change delimiter before the 'StartInterchange' event is fired.");
                this.JU().a(releaseChar);
}

/// <summary>
/// Element source for uY. Returns the selected node's segment, or the last parsed segment when tree
/// building is off; otherwise null.
/// </summary>
protected internal Bgd uH() {
                if (currentNode != null) {
                        return currentNode.JN();
                }
                else {
                        if (!this.IsDomEnabled() && currentSegment != null) {
                                return currentSegment;
                        }
                }
                return null;
}

/// <summary>
/// These validation and trailing-separator accessors pass straight through to the parser and keep
/// no copy in this class.
/// </summary>
public bool ut() {
                return parser.S();
}

public void tG(bool value) {
                parser.w(value);
}

private bool GetFieldDatatypeValidation() {
                return parser.j();
}

protected internal void tp(bool value) {
                parser.E(value);
}

private bool GetAllowTrailingSeparator() {
                return parser.M();
}

protected internal void tH(bool value) {
                parser.X(value);
}

private bool GetAllowShortIsa() {
                return parser.a();
}

/// <summary>
/// Stores the flag as well as passing it on, so the next ResetParseState can reapply it after
/// parser.ci().
/// </summary>
protected internal void tU(bool value) {
                allowShortIsa = value;
                parser.C(value);
}

private string GetIsaDelimiter() {
                return parser.F();
}

/// <summary>
/// Kept in the field for the same reason as tU: ResetParseState hands it back to the parser on
/// every parse.
/// </summary>
private void SetIsaDelimiter(string value) {
                isaDelimiter = value;
                parser.t(value);
}

/// <summary>
/// Unlike M, this returns false for null, empty or "." paths, but it still throws 1013 when no tree
/// exists.
/// </summary>
private bool SelectXPath(string xpath) {
        Bda node;
        Bgd segment;

                if (xpath == null || xpath.Length == 0 || xpath.Equals(".")) {
                        return false;
                }

                if (domRoot == null) {
                        throw new ewr(1013, "DOM tree unavailable (set BuildDOM and reparse).");
                }

                // On a miss nothing changes: the previous currentNode and currentXPath stay as
                // they were.
                node = this.FindNode(xpath);
                if (node != null) {
                        currentNode = node;
                        segment = currentNode.JN();
                        if (segment != null) {
                                // Called on every successful selection, including a repeated
                                // selection of the same node.
                                segment.X();
                        }
                        currentXPath = xpath;
                        if (resolveXPathOnSet) {
                                currentXPath = node.L();
                        }
                }

                return node != null;
}

/// <summary>
/// Same input checks as SelectXPath, but it only tests for a match and leaves currentNode and
/// currentXPath untouched.
/// </summary>
private bool XPathExists(string xpath) {
                if (xpath == null || xpath.Length == 0 || xpath.Equals(".")) {
                        return false;
                }

                if (domRoot == null) {
                        throw new ewr(1013, "DOM tree unavailable (set BuildDOM and reparse).");
                }

                return this.FindNode(xpath) != null;
}

/// <summary>
/// Add mode passed to Ie when a group or transaction node is attached under its envelope: 1 only
/// for tree mode 2, otherwise 0.
/// </summary>
private int GetChildAddMode() {
                switch (this.o()) {
                case 2:     return 1;
                default:    return 0;
                }
}

/// <summary>
/// Add mode for attaching interchanges to the root: 1 for tree modes 1 and 2, 0 for mode 0. With
/// mode 1, interchanges use 1 while groups and transactions use 0.
/// </summary>
private int GetInterchangeAddMode() {
                switch (this.o()) {
                case 1:     
                case 2:     
                        return 1;
                default:    
                        return 0;
                }
}

/// <summary>
/// Tree building is on for modes 0, 1 and 2 and off only for 3; because w clamps out-of-range
/// values to 3, those values also turn it off.
/// </summary>
private bool IsDomEnabled() {
                return (this.o() == 3) == false;
}

/// <summary>
/// Follows j() links until buildNode holds an interchange node (kind 3), or becomes null if the
/// chain has none. The end handler then steps one more link past it.
/// </summary>
private void MoveToInterchange() {
                while (buildNode != null) {
                        if (buildNode.Jl() == 3) break;
                        buildNode = buildNode.j();
                }
}

/// <summary>
/// Same walk as MoveToInterchange, stopping at a transaction node (kind 5).
/// </summary>
private void MoveToTransaction() {
                while (buildNode != null) {
                        if (buildNode.Jl() == 5) break;
                        buildNode = buildNode.j();
                }
}

/// <summary>
/// Same walk, stopping at a group node (kind 4).
/// </summary>
private void MoveToGroup() {
                while (buildNode != null) {
                        if (buildNode.Jl() == 4) break;
                        buildNode = buildNode.j();
                }
}

/// <summary>
/// Parses the text of the first element with BLw.g; a segment without elements gives 0. The group
/// and transaction end handlers report this value as the count of their envelope.
/// </summary>
private int GetFirstElementValue(Bgd segment) {
        Bdh element;

                if (segment.k() > 0) {
                        element = segment.q(0);
                        return BLw.g(element.q());
                }
                else {
                        return 0;
                }
}

/// <summary>
/// A leading "/" is rewritten so the path starts with the root's name: "/A" becomes "root/A", and
/// the search starts at domRoot. A relative path starts at the selected node, or at domRoot when
/// nothing is selected.
/// </summary>
private Bda FindNode(string xpath) {
        bool fromRoot;
        Bda node;
        edx path;

                fromRoot = false;
                if (xpath.StartsWith("/", System.StringComparison.Ordinal)) {
                        fromRoot = true;
                        xpath = "root" + xpath;
                }

                node = null;
                if (fromRoot || (currentNode == null)) {
                        node = domRoot;
                }
                else {
                        node = currentNode;
                }

                path = new edx(xpath, "/");
                path.g(true);

                // When path.B() is false, the starting node is returned unchanged rather than
                // null, so the caller counts it as a match.
                if (path.B()) {
                        if (node != null) {
                                node = node.S(path, fromRoot);
                        }
                }

                return node;
}

/// <summary>
/// Shared guard for every parse entry point; the busy error uses code 1100, the same code as the
/// delimiter errors.
/// </summary>
private void CheckBusy() {
                if (busy) {
                        throw new ewr(1100, "Component is busy.");
                }
}

/// <summary>
/// Maps the node kinds the handlers create to type numbers: segment 1 gives 7, interchange 3 gives
/// 1, group 4 gives 2, transaction 5 gives 3 and loop 2 gives 8. Any other kind, such as the kind-6
/// root, gives 0.
/// </summary>
private int GetNodeType(Bda node) {
                if (node.Jl() == 1) {
                        return 7;
                }
                else {
                        if (node.Jl() == 3) {
                                return 1;
                        }
                        else {
                                if (node.Jl() == 4) {
                                        return 2;
                                }
                                else {
                                        if (node.Jl() == 5) {
                                                return 3;
                                        }
                                        else {
                                                if (node.Jl() == 2) {
                                                        return 8;
                                                }
                                                else {
                                                        return 0;
                                                }
                                        }
                                }
                        }
                }
}

/// <summary>
/// Used only for streaming segments. The format tests run in a fixed order and the first one that
/// accepts the tag decides. A tag that matches none, or a missing format, gives 7, the same number
/// GetNodeType gives ordinary segment nodes.
/// </summary>
private int GetSegmentType(Bgd segment) {
        string tag;
        int type;
        BLe format;

                tag = segment.S();
                
                format = this.JL();

                if (format == null) return 7;
                else if (format.C(tag)) {
                        type = 4;
                }
                else {
                        if (format.j(tag)) {
                                type = 11;
                        }
                        else {
                                if (format.Y(tag)) {
                                        type = 5;
                                }
                                else {
                                        if (format.L(tag)) {
                                                type = 10;
                                        }
                                        else {
                                                if (format.w(tag)) {
                                                        type = 6;
                                                }
                                                else {
                                                        if (format.M(tag)) {
                                                                type = 9;
                                                        }
                                                        else {
                                                                type = 7;
                                                        }
                                                }
                                        }
                                }
                        }
                }

                return type;
}

/// <summary>
/// Builds a fresh Bgt on every call and copies Jx() into it. It maps this reader's base.M() value
/// as follows: 0 to S(1), 1 to S(0), 3 to S(2), 4 to S(3) and 5 to S(4), each with t(0). Any other
/// value, including 2, leaves the converter's own settings in place before oa() runs.
/// </summary>
private string ConvertToXml(string data) {
                Bgt converter = new Bgt(null, new Object());
                converter.xy(this.Jx());
                converter.w(data);
                if (base.M() == 0) {
                        converter.S(1);
                        converter.t(0);
                }
                else {
                        if (base.M() == 1) {
                                converter.S(0);
                                converter.t(0);
                        }
                        else {
                                if (base.M() == 3) {
                                        converter.S(2);
                                        converter.t(0);
                                }
                                else {
                                        if (base.M() == 4) {
                                                converter.S(3);
                                                converter.t(0);
                                        }
                                        else {
                                                if (base.M() == 5) {
                                                        converter.S(4);
                                                        converter.t(0);
                                                }
                                        }
                                }
                        }
                }
                converter.oa();
                return converter.n();
}

/// <summary>
/// Writes one element per node, indented by two spaces per depth level, so depth 2 gives four
/// spaces, and ends each line with CRLF. A tag attribute is added only when BLw.n(Je()) is false.
/// Each segment element becomes an attribute named by B(), with its F() value written through
/// BLM.Y. A node without a JK() child is written self-closing; otherwise its children follow at
/// depth + 1 before the closing tag.
/// </summary>
private string FormatNode(Bda node, int depth) {
        StringBuilder builder;
        string indent;
        Bgd segment;
        Bda child;

                builder = new StringBuilder();
                indent = "";

                for (int level = 0; level < depth; level++) {
                        indent = indent + "  ";
                }

                builder.Append(indent);
                builder.Append("<");
                builder.Append(node.Jy());

                if (!BLw.n(node.Je())) {
                        builder.Append(" tag=\"");
                        builder.Append(node.Je());
                        builder.Append("\"");
                }

                segment = node.JN();
                if (segment != null) {
                        for (int i = 0; i < segment.k(); i++) {
                                Bdh element = segment.q(i);
                                builder.Append(" ");
                                builder.Append(element.B());
                                builder.Append("=\"");
                                BLM.Y(element.F(), builder);
                                builder.Append("\"");
                        }
                }

                child = node.JK();

                if (child == null) {
                        builder.Append("/>\r\n");
                }
                else {
                        builder.Append(">\r\n");

                        do {
                                builder.Append(this.FormatNode(child, depth + 1));
                                child = child.w();
                        } while (!(child == null));

                        builder.Append(indent);
                        builder.Append("</");
                        builder.Append(node.Jy());
                        builder.Append(">\r\n");
                }

                return builder.ToString();
}                                               

/// <summary>
/// Interchange start: sets bit 1. With a tree, it creates the interchange node and the root on
/// first use, attaches the node with GetInterchangeAddMode and makes it the insertion point.
/// </summary>
public void xO(Bgd segment) {
BLe format;
string controlNumber;
currentSegment = segment;

                openState = openState | 1;
                if (this.IsDomEnabled()) {
                        buildNode = nodeFactory.IN(3, segment);
                        if (domRoot == null) {
                                domRoot = nodeFactory.j(6);
                        }
                        domRoot.Ie(buildNode, this.GetInterchangeAddMode());
                }

                controlNumber = "";
                format = this.JL();

                // Any exception from reading the control number becomes a warning, with k() + 1 as
                // the element position, and the event still fires with an empty control number.
                try {
                        controlNumber = format.xZ(segment);
                }
                catch (Exception) {
                        I(10, "IX Control Number is missing.", segment.P(), segment.S(), "000", "8", "1", segment.k() + 1, segment.z(segment.k() + 1), segment.wj(segment.k() + 1));
                }
                this.FireStartInterchange(segment.S(), controlNumber, parser.z());
}

/// <summary>
/// Interchange end: clears bit 1 (openState &amp; -2), climbs to the interchange node and steps one
/// link past it. Only an ewr from fN becomes a warning; other exceptions propagate and skip the
/// event.
/// </summary>
public void xv(Bgd segment) {
BLe format;
string controlNumber;
currentSegment = segment;

                openState = openState & -2;

                if (this.IsDomEnabled()) {
                        this.MoveToInterchange();
                        buildNode = buildNode.j();
                }

                controlNumber = "";
                format = this.JL();

                try {
                        controlNumber = format.fN(segment);
                }
                catch (ewr) {
                        I(10, "IX End Control Number is missing.", segment.P(), segment.S(), "000", "8", "1", segment.k() + 1, segment.z(segment.k() + 1), segment.wj(segment.k() + 1));
                }
                this.FireEndInterchange(segment.S(), controlNumber, parser.z());
}

/// <summary>
/// Group start: sets bit 2 and attaches a kind-4 node under the current insertion point, normally
/// the interchange node, which then becomes the insertion point.
/// </summary>
public void xU(Bgd segment) {
BLe format;
string controlNumber;
currentSegment = segment;

                openState = openState | 2;

                if (this.IsDomEnabled()) {
                        Bda groupNode = nodeFactory.IN(4, segment);
                        buildNode.Ie(groupNode, this.GetChildAddMode());
                        buildNode = groupNode;
                }

                controlNumber = "";
                format = this.JL();

                // Only ewr code 1011 becomes a warning, with technical code "024". Any other ewr
                // is rethrown, so the start event is not fired.
                try {
                        controlNumber = format.fs(segment);
                }
                catch (ewr _ex) {
                        switch (_ex.E()) {
                        case 1011:
                                I(10, ewr.n(_ex), segment.P(), segment.S(), "024", "8", "1", segment.k() + 1, segment.z(segment.k() + 1), segment.wj(segment.k() + 1));
                                break;
                        default:
                                throw _ex;
                        }
                }
                this.FireStartFunctionalGroup(segment.S(), controlNumber, parser.z());
}

/// <summary>
/// Group end: clears bit 2 (&amp; -3), so openState 3 becomes 1. The count passed to the event is
/// the trailer's first element as read by GetFirstElementValue.
/// </summary>
public void xd(Bgd segment) {
BLe format;
string controlNumber;
currentSegment = segment;

                openState = openState & -3;

                if (this.IsDomEnabled()) {
                        this.MoveToGroup();
                        buildNode = buildNode.j();
                }

                controlNumber = "";
                format = this.JL();

                try {
                        controlNumber = format.fN(segment);
                }
                catch (ewr) {
                        I(10, "GS End Control Number is missing.", segment.P(), segment.S(), "000", "8", "1", segment.k() + 1, segment.z(segment.k() + 1), segment.wj(segment.k() + 1));
                }

                this.FireEndFunctionalGroup(segment.S(), controlNumber, this.GetFirstElementValue(segment), parser.z());
}

/// <summary>
/// Transaction start: sets bit 4 and attaches a kind-5 node, which n() later searches for. Unlike
/// the other handlers there is no try block, so an exception from fc or fb stops the event from
/// firing.
/// </summary>
public void xG(Bgd segment) {
BLe format;
string controlNumber;
string transactionCode;
currentSegment = segment;

                openState = openState | 4;

                if (this.IsDomEnabled()) {
                        Bda transactionNode = nodeFactory.IN(5,segment);
                        buildNode.Ie(transactionNode, GetChildAddMode());
                        buildNode = transactionNode;
                }

                format = this.JL();
                controlNumber = format.fc(segment);
                transactionCode = format.fb(segment);
                this.FireStartTransaction(segment.S(), controlNumber, transactionCode, parser.z());
}

/// <summary>
/// Transaction end: clears bit 4 (&amp; -5); for example, openState 7 becomes 3. The count passed
/// to the event comes from the trailer's first element.
/// </summary>
public void xr(Bgd segment) {
BLe format;
string controlNumber;
currentSegment = segment;

                openState = openState & -5;

                if (this.IsDomEnabled()) {
                        this.MoveToTransaction();
                        buildNode = buildNode.j();
                }

                controlNumber = "";
                format = this.JL();

                try {
                        controlNumber = format.fN(segment);
                }
                catch (ewr) {
                        I(10, "TX End Control Number is missing.", segment.P(), segment.S(), "000", "8", "1", segment.k() + 1, segment.z(segment.k() + 1), segment.wj(segment.k() + 1));
                }

                this.FireEndTransaction(segment.S(), controlNumber, this.GetFirstElementValue(segment), parser.z());
}

/// <summary>
/// Loop nodes are attached with xm rather than Ie and become the insertion point, so segments
/// inside the loop land under them until JT.
/// </summary>
public void xx(string loopName) {
        if (this.IsDomEnabled()) {
                Bda loopNode = nodeFactory.Il(2, loopName);
                buildNode.xm(loopNode);
                buildNode = loopNode;
        }
       	this.FireStartLoop(loopName);
}

/// <summary>
/// Each end moves exactly one link, so loop starts and ends must arrive in pairs to keep buildNode
/// at the right level.
/// </summary>
public void JT() {
        if (this.IsDomEnabled()) {      
                buildNode = buildNode.j();
        }
       	this.FireEndLoop();
}

/// <summary>
/// Segment nodes are attached as leaves and never become the insertion point. The event receives
/// the segment's S(), t() and D() as tag, name and loop name.
/// </summary>
public void xf(Bgd segment) {
        currentSegment = segment;
        if (this.IsDomEnabled()) {
                Bda segmentNode = nodeFactory.IN(1, segment);
                buildNode.xm(segmentNode);
        }
       	this.FireSegment(segment.S(), segment.t(), segment.D(), parser.z());
}

public void xJ(string value) {}

public void xp(Bgd segment) {}

/// <summary>
/// Looks the schema up through base.k. On a miss it raises the resolve event with L() and then
/// looks again, so anything the handler registered is found. A second miss is reported with
/// FireError code 1005, which here only forwards to the owner, and parser.H is then called with
/// whatever the lookup returned.
/// </summary>
public void FireResolveSchema(BLe format, string transactionCode) {
BKY schema = base.k(transactionCode);
if (schema == null) {
     this.FireResolveSchema(transactionCode, this.L());
schema = base.k(transactionCode);
}
if (schema == null) {
string message = "Could not find schema for transaction set " + transactionCode;
this.FireError(1005, message);
}
parser.H(schema);
}

/// <summary>
/// Errors are only forwarded; without an owner they are dropped and nothing is thrown.
/// </summary>
public override void FireError(int code, string description) {
        if (owner != null) {
                owner.FireError(code, description);
        }
}

public virtual void FireResolveSchema(string transactionCode, string standardVersion) {
        if (owner != null) {
                owner.FireResolveSchema(transactionCode, standardVersion);
        }
}

/// <summary>
/// Forwards warnings to the owner, passing neither dataPosition nor componentPosition on.
/// </summary>
public override void y(int code, string message, int segmentNumber, string segmentTag, string technicalErrorCode, string segmentErrorCode, string elementErrorCode, int elementPosition, int dataPosition, int componentPosition) {
        if (owner != null) {
       		owner.FireWarning(code, message, segmentNumber, segmentTag, technicalErrorCode, segmentErrorCode, elementErrorCode, elementPosition);
        }
}

/// <summary>
/// This and the Fire methods below forward to the owner when one exists and do nothing otherwise.
/// They are virtual, so a subclass can intercept any event.
/// </summary>
public virtual void FireStartInterchange(string tag, string controlNumber, string fullSegment) {
        if (owner != null) {
                owner.FireStartInterchange(tag, controlNumber, fullSegment);
        }
}

public virtual void FireStartFunctionalGroup(string tag, string controlNumber, string fullSegment) {
        if (owner != null) {
                owner.FireStartFunctionalGroup(tag, controlNumber, fullSegment);
        }
}

public virtual void FireStartTransaction(string tag, string controlNumber, string transactionCode, string fullSegment) {
        if (owner != null) {
                owner.FireStartTransaction(tag, controlNumber, transactionCode, fullSegment);
        }
}

public virtual void FireStartLoop(string loopName) {
        if (owner != null) {
                owner.FireStartLoop(loopName);
        }
}

public virtual void FireEndLoop() {            
        if (owner != null) {
                owner.FireEndLoop();
        }
}

/// <summary>
/// segmentCount is the value GetFirstElementValue read from the trailer, not a count taken by this
/// class.
/// </summary>
public virtual void FireEndTransaction(string tag, string controlNumber, int segmentCount, string fullSegment) {
        if (owner != null) {
                owner.FireEndTransaction(tag, controlNumber, segmentCount, fullSegment);
        }
}

public virtual void FireEndFunctionalGroup(string tag, string controlNumber, int count, string fullSegment) {
         if (owner != null) {
                owner.FireEndFunctionalGroup(tag, controlNumber, count, fullSegment);
        }
}

public virtual void FireEndInterchange(string tag, string controlNumber, string fullSegment) {
        if (owner != null) {
                owner.FireEndInterchange(tag, controlNumber, fullSegment);
        }
}

public virtual void FireSegment(string tag, string name, string loopName, string fullSegment) {
        if (owner != null) {
                owner.FireSegment(tag, name, loopName, fullSegment);
        }
}
}
}
