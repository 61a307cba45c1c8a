/*
 * Canonicalizes XML text event by event, chains such canonicalizers into a pipe, and encrypts or
 * decrypts data with AES, DES or triple DES. SyncXmlCanonicalizer gets parsed events through be,
 * rewrites start tags, end tags, text, comments, processing instructions and CDATA into canonical
 * form, and hands each piece to IQ, which adds newlines around top-level items. In the exclusive
 * methods each document runs twice: the first pass records per-element namespace wells of prefixes
 * to render, and fI restarts the input for a second pass that writes output. BBv feeds input to
 * the first canonicalizer, passes each one's output to the next through IK, and gathers the last
 * one's output in xvv. BMJ takes an IV off the front of its decoded input before decrypting, and
 * BMe places its IV in front of the ciphertext and encodes the result in chunks.
 */
using System;
using nsoftware.SynoVel; using BBo = alviVia.XmlFilterProcessor; using BBq = alviVia.XmlStreamProcessor; using BBY = alviVia.XmlHelperBase;
namespace alviVia {
/// <summary>
/// Holds per-document canonicalization state; the setters below must be called before events
/// arrive, since the constructor only installs defaults.
/// </summary>
internal sealed class SyncXmlCanonicalizer : BBo {	
  // Canonicalization state
  private int method;
  /// <summary>
  /// Set after a top-level comment or processing instruction so the next non-empty piece of output
  /// starts on a new line.
  /// </summary>
  private bool pendingNewline;
  /// <summary>
  /// Becomes true with the first non-empty output and decides whether a top-level comment or
  /// instruction needs a leading newline.
  /// </summary>
  private bool hasOutput;
  private bool keepWhitespace;
  private bool normalizeLineBreaks;
  private bool keepCData;
  /// <summary>
  /// 0 during the collecting pass of an exclusive method, 1 during its rendering pass;
  /// non-exclusive methods stay at 0.
  /// </summary>
  private int exclusivePass;
  /// <summary>
  /// Numbers start tags in document order from 1; it is reset before each pass so both passes give
  /// an element the same number, which is how a well built in pass one is found again in pass two.
  /// </summary>
  private int elementCounter;
  /// <summary>
  /// Prefixes of the inclusive list, with "#default" standing for the default namespace; entries
  /// are removed once an element has rendered them.
  /// </summary>
  private edd inclusivePrefixes = new edd();
  /// <summary>
  /// Wells of type BBS, kept ordered by the element number each was created for.
  /// </summary>
  private Bha namespaceWells = new Bha();

  /// <summary>
  /// Reset leaves line-break normalization on and every other option off until the setters run.
  /// </summary>
  public SyncXmlCanonicalizer(object owner, object sync) : base(owner, sync) {
    Reset();
  }
  public void P(int value) {
    method = value;
    // The base is told whether the chosen method is exclusive each time the method changes.
    a(IsExclusive());
  }
  public void u(string value) {
    this.w(value);
  }
  /// <summary>
  /// Replaces the inclusive list with the space-separated entries of prefixList, so "ds xenc" gives
  /// two entries; null or an empty string leaves the list empty.
  /// </summary>
  public void n(string prefixList) {
    inclusivePrefixes.C();
    if (prefixList == null || this.L(prefixList) == 0) return;
    o(prefixList, " ", inclusivePrefixes);
  }
  public void o(bool value) {
    keepWhitespace = value;
  }
  public void X(bool value) {
    normalizeLineBreaks = value;
  }
  public void g(bool value) {
    keepCData = value;
  }

  ////////////////////////////////////////////////////////////////////////////
  private void Reset() {
    // Clears counters, flags and wells; normalizeLineBreaks defaults to true and the other options
    // to false.
    method = 0;
    pendingNewline = false;
    hasOutput = false;
    exclusivePass = 0;
    elementCounter = 0;
    namespaceWells.Clear();
    keepWhitespace = false;
    normalizeLineBreaks = true;
    keepCData = false;
  }
  private string NormalizeText(string text) {
    // Text goes through three stages: line breaks are normalized when normalizeLineBreaks is set,
    // character references are expanded, then CR and '>' are escaped; "a\r\nb>" becomes
    // "a\nb&gt;".
    edM buffer = new edM();
    int length;

    if (normalizeLineBreaks) {
      length = this.L(text);
      for (int pos = 0; pos < length; pos++) {
        char c = text[pos];
        if (c == '\r') {
          // A CR directly before an LF is dropped so the pair yields one LF, and a lone CR turns
          // into an LF.
          if (pos+1 < length && text[pos+1] == '\n') continue;
          else c = '\n';
        }
        buffer.aM(c);
      }
      text = buffer.j();
    }

    edM expanded = new edM();
    ExpandReferences(text, expanded);
    text = expanded.j();
    // When base.F() returns zero, leading characters accepted by wG are stripped, and text made
    // only of them becomes an empty string.
    if (base.F() == 0) {
      int start = 0;
      length = this.L(text);
      for (start = 0; start < length; start++) {
        if (!wG(text[start]))  {
          break;
        }
      }
      if (start < length) text = ewa.UM(text, start);
      else return "";
    }
    edM result = new edM();
    length = this.L(text);
    for (int pos = 0; pos < length; pos++) {
      char c = text[pos];
      // A CR can still reach here when normalization is off or when an expanded reference such as
      // &#13; produced it, so it is written as a reference.
      if (c == '\r') {
        result.M("&#xD;");
      }
      else if (c == '>') {
        result.M("&gt;");
      }
      else result.aM(c);
    }
    J.E(result.j());
    return J.j();
  }
  private string NormalizeProcessingInstruction(string text) { // COLLAPSE WHITESPACE BETWEEN THE TARGET AND THE DATA
    edM buffer = new edM();
    // State machine: 0 waits for '<', 1 for '?', 2 skips whitespace before the target, 3 copies
    // the target, 5 skips whitespace after it, 4 copies data, 6 follows a '?', 7 ignores
    // everything after "?>"; "<?pi   data?>" becomes "<?pi data?>" and "<?pi   ?>" becomes
    // "<?pi?>".
    int state = 0;
    int length = this.L(text);
    for (int pos = 0; pos < length; pos++) {
      char c = text[pos];
      switch (state) {
      case 0:
        if (c == '<') {
          buffer.aM(c);
          state = 1;
        }
        break;
      case 1:
        if (c == '?') {
          buffer.aM(c);
          state = 2;
        }
        break;
      case 2:
        if (wG(c)) {
          break;
        }
        buffer.aM(c);
        if (c == '?') state = 6;
        else state = 3;
        break;
      case 3:
        // A line break right after the target moves into the data without adding a space; a CRLF
        // pair becomes one LF, or stays CRLF when normalization is off, and pos++ skips its LF.
        if (c == '\r') {
          if (length > pos+1 && text[pos+1] == '\n') {
            if (normalizeLineBreaks) {
              buffer.aM('\n');
            }
            else {
              buffer.M("\r\n");
            }
            pos++;
          }
          else {
            buffer.aM(normalizeLineBreaks ? '\n' : c);
          }
          state = 4;
        }
        else if (c == '\n') {
          buffer.aM(c);
          state = 4;
        }
        else if (wG(c)) {
          state = 5;
        }
        else {
          buffer.aM(c);
        }
        break;
      case 4:
        buffer.aM(c);
        if (c == '?') state = 6;
        break;
      case 6:
        buffer.aM(c);
        if (c == '>') state = 7;
        else state = 4;
        break;
      case 7:
        break;
      case 5:
        if (wG(c)) {
          break;
        }
        if (c == '?') {
          buffer.aM(c);
          state = 6;
        }
        else {
          // Whitespace between target and data collapses to one space, written only once the data
          // proves non-empty.
          buffer.aM(' ');
          buffer.aM(c);
          state = 4;
        }
        break;
      }
    }
    J.E(buffer.j());
    return J.j();
  }
  private string RenderCData(string type, string text, string rawText) {
    edM buffer = new edM();
    buffer.E(text);
    // Only a "CDATA" section with keepCData off is turned into escaped text; & is replaced first
    // so the entities added for < and > are not escaped twice, giving "a<b&c" as "a&lt;b&amp;c".
    if (this.t(type, "CDATA") && !keepCData) {
      buffer.w("&", "&amp;");
      buffer.w("<", "&lt;");
      buffer.w(">", "&gt;");
    }
    else {
      // In every other case rawText replaces the text already in the buffer.
      buffer.E(rawText);
    }
    J.E(buffer.j());
    return J.j();
  }
  private void BuildAttributes(edd namespaceNames, edd attributeNames, edd namespaceValues, edd attributeValues) {
    // Reads the current element from base.n(), fills both name lists, filters and sorts them, and
    // then builds escaped values in the same order so index i of a value list belongs to index i
    // of its name list.
    edM escaped = new edM();
    BBh element = base.n();
    element.n(namespaceNames);
    element.B(attributeNames);
    // Filtering runs before sorting; declarations it blanks stay as empty names and get empty
    // values so indexes stay aligned for AppendStartTag, which skips them.
    FilterNamespaces(namespaceNames);
    SortNamespaces(namespaceNames);
    SortAttributes(attributeNames);
    for (int i = 0; i < namespaceNames.S(); i++) {
      if (BBY.TextEquals(namespaceNames.Td(i), "")) {
        namespaceValues.Tr("");
        continue;
      }
      // The declaration value comes from E(name, true); attribute values below come from g(name).
      this.EscapeAttributeValue(E(namespaceNames.Td(i),true), escaped);
      namespaceValues.Tr(escaped.j());
    }
    for (int i = 0; i < attributeNames.S(); i++) {
      this.EscapeAttributeValue(g(attributeNames.Td(i)), escaped);
      attributeValues.Tr(escaped.j());
    }
  }

  private void AppendEndTag(string name, edM output) {
    output.M("</");
    output.M(name);
    output.M(">");
  }

  private void SortNamespaces(edd names) {
    // Bubble sort by edM.it: adjacent names swap only when the first compares greater, so n names
    // take at most n-1 passes and equal names keep their order.
    edM first = new edM();
    edM second = new edM();
    for (int pass = 0; pass < names.S()-1; pass++) {
      for (int i = 0; i < names.S()-pass-1; i++) {
        first.E(names.Td(i));
        second.E(names.Td(i+1));
        if (edM.it(first.j(), second.j()) > 0) {
          names.B(i, second.j());
          names.B(i+1, first.j());
        }
      }
    }
  }
  private void SortAttributes(edd names) {
    // Orders attributes with unprefixed ones first, unprefixed ones by local name, and prefixed
    // ones by the value E returns for their xmlns declaration and then by local name; "b", "x:c",
    // "a" sorts to "a", "b", "x:c". B splits each name into prefix and local part.
    edM firstPrefix = new edM();
    edM firstLocal = new edM();
    edM secondPrefix = new edM();
    edM secondLocal = new edM();
    edM first = new edM();
    edM second = new edM();
    for (int pass = 0; pass < names.S()-1; pass++) {
      for (int i = 0; i < names.S()-pass-1; i++) {
        first.E(names.Td(i));
        second.E(names.Td(i+1));
        B(first.j(), firstPrefix, firstLocal);
        B(second.j(), secondPrefix, secondLocal);
        if ( (!firstPrefix.aW("") && secondPrefix.aW(""))
             || (firstPrefix.aW("") && secondPrefix.aW("") && edM.it(firstLocal.j(), secondLocal.j()) > 0) ) {
          names.B(i, second.j());
          names.B(i+1, first.j());
        }
        if (!firstPrefix.aW("") && !secondPrefix.aW("")) {
          // The prefix buffers are overwritten with the declaration values, so two different
          // prefixes bound to the same value are ordered by local name.
          firstPrefix.E(E(D("xmlns:", firstPrefix.j()), true));
          secondPrefix.E(E(D("xmlns:", secondPrefix.j()), true));
          if (edM.it(firstPrefix.j(), secondPrefix.j()) > 0
              || (edM.it(firstPrefix.j(), secondPrefix.j()) == 0
                  && edM.it(firstLocal.j(), secondLocal.j()) > 0) ) {
            names.B(i, second.j());
            names.B(i+1, first.j());
          }
        }
      }
    }
  }

  private void EscapeAttributeValue(string value, edM output) {
    edM source = new edM();
    edM expanded = new edM();

    // The output buffer is cleared first, so it holds only this value afterwards.
    output.k();
    source.E(value);
    ExpandReferences(source.j(), expanded);
    value = expanded.j();
    // After references are expanded, '"' becomes &quot; and control characters become hex
    // references, so a tab becomes "&#x9;" and DEL becomes "&#x7F;".
    for (int length = this.L(value), pos = 0; pos < length; pos++) {
      char c = value[pos];
      if (c == '"') {
        output.M("&quot;");
      }
      else if (this.IsControlChar(c)) {
        AppendHexReference(output, c);
      }
      else {
        output.aM(c);
      }
    }
  }
  private void FilterNamespaces(edd names) {
    BBh element = base.n();
    if (IsExclusive()) {// LOOK AT THE NAMESPACE WELL
      // In exclusive mode the well built during the first pass for this element number decides
      // which declarations appear; without one, the element renders none of its own and gets a new
      // well inserted at its place in element order.
      BBS well = FindWell(elementCounter);
      if (well == null) {
        // REMOVE ALL, AND GIVE THE ELEMENT A WELL (IN DOCUMENT ORDER) FOR THE INCLUSIVE PREFIXES IT RENDERS
        names.C();
        well = new BBS();
        well.n(elementCounter);
        well.S(element);
        int at = 0;
        while (at < namespaceWells.Count && ((BBS)namespaceWells[at]).w() < elementCounter) at++;
        namespaceWells.Insert(at, well);
      }
      else {
        // Otherwise names is filled from the well's recorded entries.
        well.E(names);
      }
      // Each inclusive prefix is looked up on the element as "xmlns:p", or "xmlns" for "#default";
      // when the element lacks it but P lists it, the value comes from E(name, false). A prefix
      // with a value is added once, noted as used, stored in the well and cleared from later
      // wells.
      if (inclusivePrefixes.S() > 0) {
        edM value = new edM();
        edM name = new edM();
        edd declared = new edd();
        P(declared);
        edd used = new edd();
        for (int i = 0; i < inclusivePrefixes.S(); i++) {
          name.E("xmlns:"); name.M(inclusivePrefixes.Td(i));
          value.k();
          if (name.aW("xmlns:#default")) name.E("xmlns");
          element.w(name.j(), value);
          if (value.n() > 0 == false) {
            if (declared.Tp(name.j()) != -1) {
              value.E(E(name.j(),false));
            }
          }
          if (value.n() > 0) {
            if (names.Tp(name.j()) < 0) {
              names.Tr(name.j());
            }
            used.TG(i);
            if (IsExclusive()) {
              well.q(name.j());
              this.ClearRenderedPrefix(name.j(), value.j());
            }
          }
        }
        // Rendered prefixes leave the inclusive list, so no later element adds them again from it.
        if (used.S() > 0) {
          edd remaining = new edd();
          for (int i = 0; i < inclusivePrefixes.S(); i++) {
            bool isUsed = false;
            for (int u = 0; u < used.S(); u++) {
              int index = used.Tf(u);
              if (index == i) {
                isUsed = true;
                break;
              }
            }
            if (isUsed == false) {
              remaining.Tr(inclusivePrefixes.Td(i));
            }
          }
          inclusivePrefixes.C();
          for (int i = 0; i < remaining.S(); i++) {
            inclusivePrefixes.Tr(remaining.Td(i));
          }
        }
      }
    }
    else {
      // Non-exclusive: when element.V() is true, each name from P(declared) that the element lacks
      // is added to it with the value E(name, false).
      if (element.V()) {
        edd declared = new edd();
        P(declared);
        for (int i = 0; i < declared.S(); i++) {
          string name = declared.Td(i);
          edM value = new edM();
          if (element.w(name, value) == false) {
            element.a(name, E(name, false));
            names.Tr(name);
          }
        }
      }
      edM current = new edM();
      // A declaration is blanked when the element has no value for it or when an ancestor already
      // declares it with the same value.
      for (int i = 0; i < names.S(); i++) {
        string name = names.Td(i);
        if (element.w(name, current) == false) {
          names.B(i, "");
          continue;
        }
        if (IsNamespaceInherited(name, current.j())) {
          names.B(i, "");
          continue;
        }
      }
    }
  }
  private int DecodeReference(string text,int start,edM decoded) {
    // Recognizes &apos;, &quot;, &#xHH; and &#DDD; at start and returns the index just past the
    // reference, or -1; "&#x41;" at 0 gives "A" and returns 6, while "&#256;", an empty digit list
    // with a non-digit, or a missing ';' gives -1.
    if (start+5 < this.L(text) && BBY.TextEquals(j(text, start, start+6),"&apos;")) {
      decoded.E("'");
      return start+6;
    }
    if (start+5 < this.L(text) && BBY.TextEquals(j(text,start,start+6),"&quot;")) {
      decoded.E("\"");
      return start+6;
    }
    if (!(start+3 < this.L(text))) return -1;
    if (BBY.TextEquals(j(text,start,start+3),"&#x")) {
      int end = F(text, ";", start+3);
      if (end < 0) return -1;
      int code = 0;
      for (int pos = start+3; pos < end; pos++) {
        char c = text[pos];
        if (c >= '0' && c <= '9') {
          code = code*16 + (c - '0');
        }
        else if (c >= 'a' && c <= 'f') {
          code = code*16 + (c - 'a' + 10);
        }
        else if (c >= 'A' && c <= 'F') {
          code = code*16 + (c - 'A' + 10);
        }
        else {
          return -1;
        }
      }
      // Codes above 0xFF are rejected, so the caller keeps such a reference as literal text.
      if (code > 0x00ff) return -1;
      decoded.k();
      decoded.aM((char)code);
      return end+1;
    }
    else if (BBY.TextEquals(j(text,start,start+2),"&#")) {
      int end = F(text, ";", start+2);
      if (end < 0) return -1;
      int code = 0;
      for (int pos = start+2; pos < end; pos++) {
        char c = text[pos];
        if (c >= '0' && c <= '9') {
          code = code*10 + (c - '0');
        }
        else {
          return -1;
        }
      }
      if (code <= 0x00ff) {
        decoded.k();
        decoded.aM((char)code);
        return end+1;
      }
      else {
        return -1;
      }
    }
    else return -1;
  }
  private void ExpandReferences(string text, edM output) {
    edM decoded = new edM();

    for (;;) {
      // Copies the text up to each '&', replaces a recognized reference with its character and
      // resumes after it, or copies a lone '&' and resumes one character later; "a&#x41;&b"
      // becomes "aA&b".
      int ampersand = F(text, "&", 0);
      if (ampersand < 0) {
        output.M(text);
        return;
      }
      output.M(j(text, 0, ampersand));
      int next = DecodeReference(text, ampersand, decoded);
      if (next < 0) {
        output.M("&");
        text = z(text, ampersand+1);
      }
      else {
        // Decoded '&' and '<' are escaped again as &amp; and &lt; so the expansion cannot create
        // markup.
        output.M(decoded.aW("&") ? "&amp;" : decoded.aW("<") ? "&lt;" : decoded.j());
        text = z(text, next);
      }
    }
  }
  private void AppendHexReference(edM output, char c) {
    output.M("&#x");
    edd digits = new edd();
    string[] hexDigits = new string[]{"0","1","2","3","4","5","6","7","8",
                               "9","A","B","C","D","E","F"};
    // Only the low 8 bits are used; digits are collected least significant first and written in
    // reverse in upper case, so 13 gives "&#xD;" and 127 gives "&#x7F;".
    int value = c & 0xff;
    while (value > 0) {
      int digit = value%16;
      value = value/16;
      digits.Tr(hexDigits[digit]);
    }
    for (int i = digits.S()-1; i >= 0; i--) {
      output.M(digits.Td(i));
    }
    output.M(";");
  }
  private void AppendStartTag(string name, edd namespaceNames, edd attributeNames, edd namespaceValues, edd attributeValues, edM output) {
    // Declarations are written before attributes, values are already escaped, and blanked
    // declarations are skipped.
    output.M("<");
    output.M(name);
    for (int i = 0; i < namespaceNames.S(); i++) {
      if (BBY.TextEquals(namespaceNames.Td(i), "")) {
        continue;
      }
      output.M(" ");
      output.M(namespaceNames.Td(i));
      output.M("=\"");
      output.M(namespaceValues.Td(i));
      output.M("\"");
    }
    for (int i = 0; i < attributeNames.S(); i++) {
      output.M(" ");
      output.M(attributeNames.Td(i));
      output.M("=\"");
      output.M(attributeValues.Td(i));
      output.M("\"");
    }
    output.M(">");
  }
  private bool IsControlChar(char c) {
    int code = c;
    // True for codes 0 to 31 and for 127.
    return code == 127 || code >= 0 && code <= 31;
  }

  private bool IsNamespaceInherited(string name, string uri) {
    // Walks ancestors from the parent, base.F()-2, toward depth 0; the first one declaring name
    // decides, and the declaration counts as inherited only when that ancestor's value equals uri.
    BBh element = base.n();

    if (element.V()) return false;
    edM value = new edM();
    int start = base.F()-2;
    bool stop = false;
    for (int depth = start; depth >= 0; depth--) {
      if (stop) {
        // STOP WHEN A DEFAULT NAMESPACE IS ENCOUNTERED
        break;
      }
      BBh ancestor = j(depth);
      if (ancestor.V()) {
        stop = true;
      }
      if (ancestor.w(name,value)) {
        return value.aW(uri);
      }
    }
    // With no declaring ancestor, an empty value counts as inherited, so xmlns="" is blanked when
    // no default namespace is in scope above it.
    if (this.L(uri) == 0) return true;
    return false;
  }

  private bool IsExclusive() {
    // Methods 2 and 3 are the exclusive ones.
    return method == 3 || method == 2;
  }
  private BBS FindWell(int id) {
    // Searches from the end and returns the last well with this element number, or null when none
    // exists.
    for (int i = namespaceWells.Count-1; i >= 0; i--) {
      BBS well = (BBS)namespaceWells[i];
      if (well.w() == id) return well;
    }
    return null;
  }
  private void ClearRenderedPrefix(string prefix, string uri) {
    // The first well that holds prefix keeps it; every later well drops it when its own stored
    // value is empty or equals uri, so descendants do not declare it again. Wells left empty by
    // this are then removed.
    bool found = false;
    for (int i = 0; i < namespaceWells.Count; i++) {
      BBS well = (BBS)namespaceWells[i];
      if (!found) {
        if (well.g(prefix)) {
          found = true;
        }
        else {
          continue;
        }
      }
      else {
        edM value = new edM();
        well.IQ(prefix, value);
        if (value.n() <= 0 || value.aW(uri)) {
          well.a(prefix);
        }
      }
    }
    for (int i = namespaceWells.Count-1; i >= 0; i--) {
      BBS well = (BBS)namespaceWells[i];
      if (well.H() == 0) {
        namespaceWells.RemoveAt(i);
      }
    }
  }
  private void RemoveWell(BBS target) {
    // Removes the given well by reference, at most once.
    for (int i = namespaceWells.Count-1; i >= 0; i--) {
      BBS well = (BBS)namespaceWells[i];
      if (well == target) {
        namespaceWells.RemoveAt(i);
        return;
      }
    }
  }

  private void HandleExclusiveEvent(int kind) {
    // First exclusive pass only. On a start tag a new well is appended and tagged with the
    // element's number, which is also stored on the element; it collects the prefixes the
    // element's names use that no ancestor renders, plus its own declarations whose prefix is in
    // the inclusive list.
    if (kind == 1) {
      edd prefixes = new edd();
      BBS created = new BBS();
      namespaceWells.Add(created);
      BBS well = (BBS) BSw.fx(namespaceWells);
      BBh element = base.n();
      element.w(elementCounter);
      well.n(elementCounter);
      CollectUsedPrefixes(element, prefixes);
      for (int i = 0; i < prefixes.S(); i++) {
        if (IsPrefixRendered(prefixes.Td(i)) == false) {
          well.q(prefixes.Td(i));
        }
      }
      if (inclusivePrefixes.S() > 0) {
        edd declared = new edd();
        element.n(declared);
        for (int i = 0; i < declared.S(); i++) {
          edM prefix = new edM();
          prefix.E(declared.Td(i));
          // Strips "xmlns" and then ':' so "xmlns:ds" becomes "ds" and "xmlns" becomes an empty
          // prefix before comparing with the inclusive list.
          if (prefix.aS("xmlns")) {
            prefix.E(z(prefix.j(), 5));
            if (prefix.aS(":")) {
              prefix.E(z(prefix.j(), 1));
            }
          }
          if (inclusivePrefixes.Tp(prefix.j()) != -1) {
            well.q(declared.Td(i));
          }
        }
      }
      well.S(element);
    }
    else if (kind == 2) {
      BBh element = base.n();
      // Every start tag added a well, so the element's stored number finds one here; a well left
      // empty is dropped so no later pass looks at it.
      BBS well = FindWell(element.F());
      if (well.H() == 0) {
        // NO MORE ATTRIBUTES OR ITEMS IN THIS NAMESPACE WELL
        RemoveWell(well);
      }
    }
  }
  private void CollectUsedPrefixes(BBh element, edd prefixes) {
    // Collects "xmlns:p" for each attribute and for the element name whose prefix p precedes a
    // colon, skipping duplicates; an element name without a prefix adds "xmlns", so "ds:Sig" with
    // attribute "Id" yields only "xmlns:ds".
    edM name = new edM();
    edM prefix = new edM();
    edd attributeNames = new edd();
    prefixes.C();
    int colon = -1;
    element.B(attributeNames);
    for (int i = 0; i < attributeNames.S(); i++) {
      prefix.E("xmlns");
      name.E(attributeNames.Td(i));
      colon = name.ak(":");
      // colon > 0 ignores names that begin with ':', which count as unprefixed.
      if (colon > 0) {
        name.S(0, colon);
        prefix.M(":");
        prefix.M(name.j());
        if (prefixes.Tp(prefix.j()) < 0) {
          prefixes.Tr(prefix.j());
        }
      }
    }
    prefix.E("xmlns");
    name.E(element.o());
    colon = name.ak(":");
    if (colon > 0) {
      name.S(0, colon);
      prefix.M(":");
      prefix.M(name.j());
    }
    if (prefixes.Tp(prefix.j()) < 0) {
      prefixes.Tr(prefix.j());
    }
  }
  private bool IsPrefixRendered(string prefix) {
    // Checks ancestors nearest first; the first one whose well holds the prefix decides, and it
    // counts as rendered only when P(prefix, depth) equals E(prefix, true).
    for (int depth = base.F()-2; depth >= 0; depth--) {
      BBh ancestor = j(depth);
      BBS well = FindWell(ancestor.F());
      if (well != null) {
        if (well.g(prefix)) {
          edM rendered = new edM();
          rendered.E(P(prefix,depth));
          return rendered.aW(E(prefix, true));
        }
      }
    }
    // With no ancestor well holding it, the prefix counts as rendered only when this.t matches
    // E(prefix, true) against the empty string.
    if (this.t("", E(prefix,true))) return true;
    return false;
  }

  protected internal override void be(int kind, string text, string type, string name, string endName) {
    // Start tags are counted in both passes before dispatch, so the first element is number 1.
    if (kind == 1) elementCounter++;
    // The first exclusive pass only builds wells and writes nothing.
    if (IsExclusive() && exclusivePass == 0) {
      HandleExclusiveEvent(kind);
    }
    else {
      // kind 1 writes a start tag, 2 an end tag, 5 a processing instruction, 3 a comment, 0 text,
      // 6 a CDATA section, and 4 text kept only when keepWhitespace is set.
      if (kind == 1) {
        edd namespaceNames = new edd();
        edd attributeNames = new edd();
        edd namespaceValues = new edd();
        edd attributeValues = new edd();
        edM tag = new edM();
        this.BuildAttributes(namespaceNames, attributeNames, namespaceValues, attributeValues);
        this.AppendStartTag(name, namespaceNames, attributeNames, namespaceValues, attributeValues, tag);
        IQ(kind, tag.j());
      }
      else if (kind == 2) {
        edM tag = new edM();
        AppendEndTag(endName, tag);
        IQ(kind, tag.j());
      }
      else if (kind == 5) {
        edM instruction = new edM();
        instruction.E(this.NormalizeProcessingInstruction(text));
        // Instructions for which ad("xml version") is true are dropped, and so are instructions
        // that normalize to nothing.
        if (instruction.ad("xml version")) return;
        if (instruction.n() == 0) return;
        IQ(kind, instruction.j());
      }
      else if (kind == 3) {
        // Comments survive only for the methods with comments, codes 1, 3 and 5.
        if (method == 1 || method == 3 || method == 5) {
          IQ(kind, text);
        }
      }
      else if (kind == 0) {
        IQ(kind, NormalizeText(text));
      }
      else if (kind == 6) {
        IQ(kind, RenderCData(type, name, text));
      }
      else if (kind == 4) {
        if (keepWhitespace) {
          IQ(kind, NormalizeText(text));
        }
      }
    }
  }

  protected internal override void fI() {
    // In an exclusive method the first end of input switches to the rendering pass, resets the
    // element counter and calls t and j; the second end clears all wells, returns to the first
    // pass and lets the base finish.
    if (IsExclusive()) {
      if (exclusivePass == 0) {
        exclusivePass = 1;
        elementCounter = 0;
        this.t();
        this.j();
      }
      else {
        exclusivePass = 0;
        elementCounter = 0;
        namespaceWells.Clear();
        base.fI();
      }
    }
    else {
      base.fI();
    }
  }

  protected internal override void IQ(int kind, string text) {
    // When base.F() is zero, comments and instructions get a leading newline if output already
    // exists and leave a newline pending for the next non-empty piece, so "<?pi?>" followed by
    // "<root>" is written as "<?pi?>\n<root>".
    if ((kind == 5 || kind == 3) && base.F() == 0) {
      if (hasOutput) P("\n");
      P(text);
      pendingNewline = true;
    }
    else {
      if (pendingNewline && this.L(text) > 0) {
        P("\n");
        pendingNewline = false;
      }
      P(text);
    }
    // Empty pieces never count as output, so an empty first text does not trigger a newline before
    // a later comment.
    if (hasOutput == false && this.L(text) > 0) hasOutput = true;
  }
}

/// <summary>
/// Runs canonicalizers as a pipe in the order they were added, owning the list and the last
/// processor's output.
/// </summary>
internal sealed class BBv : BBY, BBr {
  /// <summary>
  /// Canonicalizers in pipe order; each knows its own index, which it passes back to IK and xb.
  /// </summary>
  protected internal Bha kFd = new Bha();
  /// <summary>
  /// Collects what the last processor emits; g returns it.
  /// </summary>
  protected internal edM xvv = new edM();

  internal BBv() {
    ds();
  }

  public int w() {
    return kFd.Count;
  }
  public void n(string method, string source, bool keepWhitespace, bool normalizeLineBreaks, string inclusivePrefixes, bool keepCData) {
    // Creates a canonicalizer owned by this pipe, tells it its index, and configures it;
    // ParseMethod throws ewr for an unknown method name.
    SyncXmlCanonicalizer processor = new SyncXmlCanonicalizer(this, new object());
    kFd.Add(processor);
    SyncXmlCanonicalizer added = (SyncXmlCanonicalizer)kFd[kFd.Count-1];
    added.w(this);
    added.S(k());
    added.X(kFd.Count-1);
    added.B(false);
    added.u(source);
    added.P(ParseMethod(method));
    added.o(keepWhitespace);
    added.X(normalizeLineBreaks);
    added.n(inclusivePrefixes);
    added.g(keepCData);
    if (added.k() != null) {
      added.a(true);
    }
  }
  public override void dc() {
    kFd.Clear();
    xvv.k();
  }
  public void n(string data, bool last) {
    // Input always goes to the first processor; with last set, the pipe's log is written
    // afterwards.
    if (kFd.Count > 0) {
      BBo first = (BBo)kFd[0];
      first.w(data, last);
    }
    if (last) {
      this.P();
    }
  }
  public string g() {
    return xvv.j();
  }
  public void IK(int index, string data) {
    // Called with the index of the producing processor: output moves to the next one, and the last
    // processor's output is appended to xvv; with three processors, index 0 feeds kFd[1] and index
    // 2 appends.
    if (index < this.w()-1) {
      BBo next = (BBo)kFd[index+1];
      next.w(data, false);
    }
    else {
      xvv.M(data);
    }
  }
  public void xb(int index) {
    // The end of input is passed on as an empty final chunk; the last processor's end needs no
    // forwarding.
    if (index < this.w()-1) {
      BBo next = (BBo)kFd[index+1];
      next.w("", true);
    }
  }
  private int ParseMethod(string name) {
    // Maps a method name to the codes SyncXmlCanonicalizer uses; any other name raises ewr with
    // code 602 and the name in the message.
    int method = -1;
    edM value = new edM();
    value.E(name);
    if (value.aT("EXC_C14N")) method = 2;
    else if (value.aT("EXC_C14N_COMMENTS")) method = 3;
    else if (value.aT("C14N")) method = 0;
    else if (value.aT("C14N_COMMENTS")) method = 1;
    else if (value.aT("C14N11")) method = 4;
    else if (value.aT("C14N11_COMMENTS")) method = 5;
    else {
      edM message = new edM();
      message.E("The transform method '{0}' is not supported.");
      message.w("{0}", name);
      throw new ewr(602, message.j());
    }
    return method;
  }

  protected internal void P() {
    // Logs only when k() is set: the processor count, each processor's input from E() after which
    // R("") is called on it, and the final output.
    if (k() == null) return;
    B(this.Jv("The pipe contains {0} XML processors.",kFd.Count));
    for (int i = 0;i < kFd.Count;i++) {
      BBo processor = (BBo)kFd[i];
      B(this.Jv("Input for processor {0}:",i));
      B(processor.E());
      processor.R("");
    }
    B("Output for the last processor:");
    B(xvv.j());
  }
}

internal class BMP : BBY {
  protected internal edM I = new edM();

  public BMP(object owner, object sync) : base(owner, sync) {
  }
  protected internal bool k() {
    return BBY.TextEquals(I.j(), "AES128")
        || BBY.TextEquals(I.j(), "AES192")
        || BBY.TextEquals(I.j(), "AES256")
        || P();
  }
  protected internal bool P() {
    return BBY.TextEquals(I.j(), "AES128GCM")
        || BBY.TextEquals(I.j(), "AES192GCM")
        || BBY.TextEquals(I.j(), "AES256GCM");
  }

}

/// <summary>
/// Decrypts encoded input, first collecting the IV from the start of the decoded bytes and then
/// passing decrypted bytes to the target or into output.
/// </summary>
internal sealed class BMJ : BMP {
  private BBo target;
  private BBt desCipher;
  private BBg aesCipher;
  private BBK tripleDesCipher;
  private int ivLength;
  /// <summary>
  /// 0 while IV bytes are still being gathered, 1 once the IV is set and data is being decrypted.
  /// </summary>
  private int state;
  private edw pending = new edw();
  private edw ivBuffer = new edw();
  private edM logBuffer = new edM();
  private edB output = new edB();

  public BMJ() : base(null, new object()) {
  }

  /// <summary>
  /// Resets buffers and the state, then builds the cipher for the algorithm; the key size follows X
  /// matching "AES192" or "AES256", else 128, and DES raises ewr when ewY.vdr is set.
  /// </summary>
  public void QW(BBo next, edw key, string algorithm) {
    target = next;
    output.B();
    if (next != null) {
      S(next.k());
    }
    I.E(algorithm);
    ivBuffer.Ox();
    logBuffer.k();
    B("Starting to decrypt data.");
    B(a("Algorithm: {0}.", algorithm));
    state = 0;
    if (k()) {
      aesCipher = new BBg(null,new object());
      int keySize = 128;
      if (X(I.j(), "AES192")) {
        keySize = 192;
      }
      if (X(I.j(), "AES256")) {
        keySize = 256;
      }
      aesCipher.Y(4);
      aesCipher.C(keySize);
      aesCipher.P(key.Or());
      // IV length is 16 bytes for AES, 12 for the GCM names, and 8 for DES and triple DES.
      ivLength = 16;
      if (this.P()) {
        ivLength = 12;
        aesCipher.B(true);
        aesCipher.a(128);
        aesCipher.S(6);
      }
    }
    else if (BBY.TextEquals(I.j(), "DES")) {
      if (ewY.vdr) throw new ewr("DES is not supported in FIPS compliant mode.");
      desCipher = new BBt(null,new object());
      desCipher.Y(4);
      desCipher.P(key.Or());
      ivLength = 8;
    }
    else {
      tripleDesCipher = new BBK(null,new object());
      tripleDesCipher.Y(4);
      tripleDesCipher.P(key.Or());
      ivLength = 8;
    }
  }
  public override void vd(string data) {
    // The text is decoded by eLw, appended to pending, and processed without finishing the cipher.
    eLw decoder = new eLw(null,vdz);
    decoder.H(ewa.BU(data));
    decoder.M(1);
    decoder.Ud();
    this.pending.o(decoder.Ur());
    Process(false);
  }
  public void Y(BSi source, BSi destination) {
    // Stream variant: the first ivLength bytes of source are the IV, and a shorter read raises ewr
    // before any decryption.
    byte[] iv = new byte[ivLength];
    int read = source.TJ(iv);
    if (read != iv.Length) {
      throw new ewr("Cannot read IV");
    }
    if (k()) {
      aesCipher.n(iv);
      aesCipher.nS(source);
      aesCipher.nY(destination);
      aesCipher.BN();
    }
    else if (BBY.TextEquals(I.j(), "DES")) {
      if (ewY.vdr) throw new ewr("DES is not supported in FIPS compliant mode.");
      desCipher.n(iv);
      desCipher.nS(source);
      desCipher.nY(destination);
      desCipher.BN();
    }
    else {
      tripleDesCipher.n(iv);
      tripleDesCipher.nS(source);
      tripleDesCipher.nY(destination);
      tripleDesCipher.BN();
    }
  }

  public override void UZ() {
    // Flushes the cipher with a final call, then logs the collected result.
    Process(true);
    B("Decrypting finished.");
    E(a("Decrypt result: {0}",logBuffer.j()));
  }
  public byte[] M() {
    return output.V();
  }

  private void Process(bool final) {
    // All pending bytes move into chunk; Jy drops the moved bytes from pending.
    int available = this.pending.Of();
    edw chunk = new edw();
    chunk.Y(this.pending.Or(),available);
    Jy(this.pending, available);
    if (state == 0) {
      // Takes only as many bytes as the IV still lacks; with AES, a 10-byte first call fills 10 of
      // 16 IV bytes and decrypts nothing, and a 30-byte second call takes 6 more, sets the IV and
      // decrypts the remaining 24.
      int needed = chunk.Of() > (ivLength-ivBuffer.Of()) ? (ivLength-ivBuffer.Of()) : chunk.Of();
      if (needed > 0) {
        ivBuffer.C(chunk.Or(), needed);
        Jy(chunk, needed);
      }
      if (ivBuffer.Of() == ivLength) {
        this.SetIv(ivBuffer.Or());
        state = 1;
      }
    }
    if (state == 1) {
      // Runs even when chunk is empty, so the final call still reaches the cipher.
      DecryptBlock(chunk.Or(), final);
    }
  }
  private void SetIv(byte[] iv) {
    if (k()) {
      aesCipher.n(iv);
    }
    else if (BBY.TextEquals(I.j(), "DES")) {
      if (ewY.vdr) throw new ewr("DES is not supported in FIPS compliant mode.");
      desCipher.n(iv);
    }
    else {
      tripleDesCipher.n(iv);
    }
  }
  private void DecryptBlock(byte[] data, bool final) {
    byte[] decrypted = null;
    if (k()) {
      decrypted = aesCipher.w(data, final);
    }
    else if (BBY.TextEquals(I.j(), "DES")) {
      if (ewY.vdr) throw new ewr("DES is not supported in FIPS compliant mode.");
      decrypted = desCipher.w(data, final);
    }
    else {
      decrypted = tripleDesCipher.w(data, final);
    }
    // An empty result sends nothing on.
    if (decrypted.Length == 0) {
      return;
    }
    LogDecrypted(decrypted);
    // With a target, the decrypted bytes become a string via ewa.Br and go to its IQ as kind 0;
    // without one they collect for M.
    if (target != null) {
      target.IQ(0,ewa.Br(decrypted));
    }
    else {
      output.Tp(decrypted);
    }
  }
  private void LogDecrypted(byte[] data) {
    // Logs only when k() is set and its j() returns 3.
    if (((BBY)this).k() != null && ((BBY)this).k().j() == 3) {
      logBuffer.M(ewa.Br(data));
    }
  }
}

/// <summary>
/// Encrypts bytes after an IV it creates, encodes the IV and ciphertext in chunks, and passes them
/// to the target or into output.
/// </summary>
internal sealed class BMe : BMP {
  private BBo target;
  private BBt desCipher;
  private BBg aesCipher;
  private BBK tripleDesCipher;
  private edw pending = new edw();
  private edM logBuffer = new edM();
  private edM output = new edM();

  public BMe() : base(null, new object()) {
  }

  /// <summary>
  /// Creates the IV, resets buffers and builds the cipher with key and IV; key size follows the
  /// same X checks as decryption, GCM settings are applied after the IV, and DES raises ewr when
  /// ewY.vdr is set.
  /// </summary>
  public void S(BBo next, edw key, string algorithm) {
    edM iv = new edM();

    target = next;
    I.E(algorithm);
    CreateIv(algorithm, iv);
    output.k();
    logBuffer.k();
    if (next != null) {
      S(next.k());
    }
    B("Starting to encrypt data.");
    B(a("Algorithm: {0}.", algorithm));
    if (k()) {
      aesCipher = new BBg(null,new object());
      int keySize = 128;
      if (X(I.j(), "AES192")) {
        keySize = 192;
      }
      if (X(I.j(), "AES256")) {
        keySize = 256;
      }
      aesCipher.C(keySize);
      aesCipher.P(key.Or());
      aesCipher.n(iv.Y());
      if (this.P()) {
        aesCipher.B(true);
        aesCipher.a(128);
        aesCipher.S(6);
      }
    }
    else if (BBY.TextEquals(I.j(), "DES")) {
      if (ewY.vdr) throw new ewr("DES is not supported in FIPS compliant mode.");
      desCipher = new BBt(null,new object());
      desCipher.P(key.Or());
      desCipher.n(iv.Y());
    }
    else {
      tripleDesCipher = new BBK(null,new object());
      tripleDesCipher.P(key.Or());
      tripleDesCipher.n(iv.Y());
    }
    // The IV goes into pending first, so the first encoded chunk begins with it, which is where
    // BMJ reads it from.
    pending.Y(iv.Y(), iv.n());
  }
  public void xA(byte[] data) {
    EncryptBlock(data, false);
  }
  /// <summary>
  /// Stream variant: when writeIv is set, the cipher's IV from B() is written to destination before
  /// the ciphertext.
  /// </summary>
  public void C(BSi source, BSi destination, bool writeIv) {
    if (k()) {
      if (writeIv) destination.vK(aesCipher.B());
      aesCipher.nS(source);
      aesCipher.nY(destination);
      aesCipher.Bj();
    }
    else if (BBY.TextEquals(I.j(), "DES")) {
      if (ewY.vdr) throw new ewr("DES is not supported in FIPS compliant mode.");
      if (writeIv) destination.vK(desCipher.B());
      desCipher.nS(source);
      desCipher.nY(destination);
      desCipher.Bj();
    }
    else {
      if (writeIv) destination.vK(tripleDesCipher.B());
      tripleDesCipher.nS(source);
      tripleDesCipher.nY(destination);
      tripleDesCipher.Bj();
    }
  }
  public void fy() {
    // Finishes the cipher by encrypting ewY.h as the final block, then logs and clears the log.
    EncryptBlock(ewY.h, true);
    B("Encrypting finished.");
    this.E(a("Encrypt result: {0}",logBuffer.j()));
    logBuffer.k();
  }
  public String fe() {
    // The collected output is passed through eLw, and its result both replaces output and is
    // returned.
    eLw encoder = new eLw(null,vdz);
    encoder.M(1);
    encoder.H(output.Y());
    encoder.Ud();
    encoder.UG();
    output.B(encoder.Ux());
    return output.j();
  }

  private void EncryptBlock(byte[] data, bool final) {
    byte[] encrypted = null;
    if (k())
    {
      encrypted = aesCipher.j(data, final);
    }
    else if (BBY.TextEquals(I.j(), "DES")) {
      if (ewY.vdr) throw new ewr("DES is not supported in FIPS compliant mode.");
      encrypted = desCipher.j(data, final);
    }
    else {
      encrypted = tripleDesCipher.j(data, final);
    }
    if (encrypted.Length == 0) {
      return;
    }
    // New ciphertext joins any carried bytes; only a multiple of three bytes is encoded unless
    // final, when everything goes. With a 16-byte IV and 32 ciphertext bytes, 48 are encoded and
    // none carried; with 50, 48 are encoded and 2 wait.
    pending.o(encrypted);
    int count = pending.Of()/3*3;
    edM encoded = new edM();
    edw chunk = new edw();
    if (final) {
      count = pending.Of();
    }
    chunk.Y(pending.Or(), count);
    encoded.E(ewa.Bq(ewa.C(chunk.Or(), false)));
    // Jy drops the encoded bytes from pending, leaving only the carried remainder.
    Jy(pending, count);
    LogEncrypted(encoded.j());
    if (target != null) {
      target.IQ(0, encoded.j());
    }
    else {
      output.M(encoded.j());
    }
  }
  private void LogEncrypted(string text) {
    // Logs only when k() is set and its j() returns 3.
    if (((BBY)this).k() != null && ((BBY)this).k().j() == 3) {
      logBuffer.M(text);
    }
  }
  private void CreateIv(string algorithm, edM iv) {
    // Size starts in bits: 128 for AES, 64 for "DES" and "3DES", and 96 for GCM, which overrides
    // the AES value; AES256GCM thus gets 12 bytes after the division by 8, and BMB.n fills the
    // buffer to that size.
    int size = 0;
    if (k()) {
      size = 128;
    }
    if (BBY.TextEquals(algorithm, "DES") || BBY.TextEquals(algorithm, "3DES")) {
      size = 64;
    }
    if (this.P()) {
      size = 96;
    }
    size = size/8;
    iv.k();
    BMB.n(iv, size);
  }
}
}
