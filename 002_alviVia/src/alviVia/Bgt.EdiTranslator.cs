/*
 * Translates documents between EDI text and an XML or JSON form, and also writes an XSD schema or
 * a sample XML document built from the loaded schemas. A translation runs through oa:
 * PrepareTranslation resets reader and writer, ConfigureTranslation chooses both sides' formats
 * from componentType, inputFormat and outputFormat, and the input is then fed to reader one
 * character at a time. The segment callbacks (xO, xU, xG, xx, xf, JT, xr, xd, xv) record which
 * structures are open in openStructures, raise events on owner and hand each segment to writer.
 * Writer output returns through FireOutput into outputStream or outputData, and CheckComplete
 * rejects input that ends with text or structures still open. Settings arrive by name through TO,
 * and the renaming rules in renameFrom and renameTo change names both during translation and in
 * the generated schema.
 */
using System;
using System.Collections;
using System.Text;
using nsoftware.IPWorksEDI;

namespace alviVia {
  /// <summary>
  /// Holds one translator's settings and per-run state. The reader and writer are created once in
  /// the constructor and reused; ResetState and PrepareTranslation reset them rather than building
  /// new ones.
  /// </summary>
  internal class Bgt : BdL, BiB, Biu {
    private bool overwrite;
    private int inputFormat;
    private int outputFormat;
    private bool includeFooters;
    private bool closeStreamAfterTranslate;
    private bool crossFieldValidation;
    private bool fieldDatatypeValidation;
    private bool expandQualifierValues;
    private int renamingRuleIndex;
    private int componentType;
    private int writerMode;
    /// <summary>
    /// Bit set of the open structures: 1 is the interchange, 2 the functional group and 4 the
    /// transaction set. Start callbacks set a bit and end callbacks clear it, and CheckComplete
    /// reports any bit that is still set once the input ends.
    /// </summary>
    private int openStructures;
    private string isaDelimiter;
    /// <summary>
    /// Set only when TO assigns one of the delimiter settings, and cleared by ResetDelimiters.
    /// While it is set, the cached delimiters are pushed to the reader side in xI and to the writer
    /// in ConfigureTranslation, and HandleStartInterchange no longer copies the source delimiters.
    /// </summary>
    private bool delimitersChanged;
    private bool useSchemaId;
    private bool preserveWhitespace;
    private bool allowShortIsa;
    private bool alwaysOutputFunctionalGroup;
    private bool outputDelimitersAttr;
    private bool includeMetaInSample;
    private bool includeNullAttrInSample;
    /// <summary>
    /// Guards oa, fO and fr against re-entry; CheckBusy throws error 1100 while it is set, and each
    /// of those methods clears it in a finally block.
    /// </summary>
    private bool busy;
    private BiN reader;
    private Bgi writer;
    /// <summary>
    /// The segment most recently passed to a start, end or segment callback; GetFieldValue reads
    /// from it.
    /// </summary>
    private Bgd currentSegment;
    private BiJ owner;
    /// <summary>
    /// When true, the public format numbers used by k, t, u and u(int) differ from the stored ones:
    /// 0 and 1 map to stored 1 and 2, and 2 through 6 map to stored 0 with componentType 0 through
    /// 4. When false, values are stored as given. It also makes oa reject an input format equal to
    /// the output format.
    /// </summary>
    protected internal bool v;
    private string inputData = "";
    private string inputFile = "";
    /// <summary>
    /// Collects translated output through FireOutput when no output stream is set; oa clears it
    /// before each run.
    /// </summary>
    private edM outputData = new edM();
    private string outputFile = "";
    private Bxa delimiters = null;
    private string renamingRulesData = "";
    private string encoding = "ASCII";
    private string outputEncoding = "";
    private string ixMetaXml = "";
    private string gsMetaXml = "";
    private string txMetaXml = "";
    private string xmlNamespace = "http://www.nsoftware.com";
    /// <summary>
    /// Names of the loops currently open, pushed by xx and popped by JT; BuildLoopPath joins them
    /// to form segment paths.
    /// </summary>
    private Bha loopPath = new Bha();
    /// <summary>
    /// renameFrom and renameTo are parallel lists: the entry at index i in one always pairs with
    /// the entry at index i in the other, because every add, replace and clear acts on both.
    /// </summary>
    private Bha renameFrom = new Bha();
    private Bha renameTo = new Bha();
    /// <summary>
    /// simpleTypes, declaredTypes and typeDefinitions hold working state for BuildSchema.
    /// BuildSchema clears all three at its start, so a second schema build does not repeat earlier
    /// definitions.
    /// </summary>
    private Bha simpleTypes = new Bha();
    private Bha declaredTypes = new Bha();
    private edM typeDefinitions = new edM();
    private BSi inputStream = null;
    private BSi outputStream = null;

    /// <summary>
    /// Sets the defaults that ResetState leaves alone (footers, validation, stream closing,
    /// encoding, sample flags, v), then calls ResetState for the rest. A listener that is not a BiJ
    /// is ignored, so events are then dropped.
    /// </summary>
    public Bgt(object listener, object settings) : base(settings) {
      if (listener != null && listener is BiJ) {
        owner = (BiJ)listener;
      }
      reader = new BiN(this);
      reader.M(this);
      writer = new Bgi(this, new object());
      currentSegment = null;
      closeStreamAfterTranslate = true;
      crossFieldValidation = false;
      fieldDatatypeValidation = false;
      includeFooters = true;
      encoding = "ASCII";
      xmlNamespace = "http://www.nsoftware.com";
      v = true;
      outputDelimitersAttr = true;
      includeMetaInSample = true;
      includeNullAttrInSample = true;
      expandQualifierValues = false;
      // Clears any cached delimiters before the first translation; ResetState calls
      // ResetDelimiters as well.
      ResetDelimiters();
      ResetState();
    }

    /// <summary>
    /// Returns the per-document settings and state to their defaults. It does not touch
    /// closeStreamAfterTranslate, the validation flags, includeFooters, encoding, outputEncoding,
    /// the sample flags or v, so those settings survive JW.
    /// </summary>
    private void ResetState() {
      overwrite = false;
      inputFormat = 0;
      outputFormat = 1;
      inputData = "";
      inputFile = "";
      outputData.k();
      outputFile = "";
      inputStream = null;
      outputStream = null;
      renamingRuleIndex = -1;
      componentType = 1;
      writerMode = 3;
      openStructures = 0;
      ResetDelimiters();
      useSchemaId = false;
      preserveWhitespace = false;
      allowShortIsa = false;
      isaDelimiter = "";
      alwaysOutputFunctionalGroup = false;
      busy = false;
      currentSegment = null;
      loopPath.Clear();
      renameFrom.Clear();
      renameTo.Clear();
      declaredTypes.Clear();

      // reader and writer are reset here and again in PrepareTranslation, so each translation
      // starts from a fresh reader and writer state.
      reader.ci();
      writer.u();

      // Clears the schema-building scratch collections; declaredTypes was already cleared above.
      simpleTypes.Clear();
      typeDefinitions.k();
    }

    public string o() {
      return inputData;
    }

    public void X(string value) {
      inputData = value;
    }

    public string w() {
      return inputFile;
    }

    public void w(string value) {
      inputFile = value;
    }

    /// <summary>
    /// Returns the collected output text; it stays empty when output went to a stream.
    /// </summary>
    public string n() {
      return outputData.j();
    }

    public void n(string value) {
      outputData.E(value);
    }

    public string S() {
      return outputFile;
    }

    public void C(string value) {
      outputFile = value;
    }

    public string B() {
      return encoding;
    }

    public void j(string value) {
      encoding = value;
    }

    public string Y() {
      return outputEncoding;
    }

    public void M(string value) {
      outputEncoding = value;
    }

    public int R() {
      return componentType;
    }

    /// <summary>
    /// Setting the same value keeps any custom delimiters. Changing the component type discards
    /// them through ResetDelimiters, because GetDelimiters builds its defaults from componentType.
    /// </summary>
    public void S(int value) {
      if (componentType != value) {
        componentType = value;
        ResetDelimiters();
      }
    }

    /// <summary>
    /// Maps the stored input format back to the public number when v is set. Stored 1 gives 0 and
    /// stored 2 gives 1. Stored 0 gives componentType + 2, so componentType 3 gives 5. A stored 0
    /// with a componentType outside 0 to 4, such as 5, falls through to 3.
    /// </summary>
    public int k() {
      if (v) {
        if (inputFormat == 1) {
          return 0;
        } else if (inputFormat == 2) {
          return 1;
        } else {
          if (inputFormat == 0) {
            if (componentType == 0) return 2;
            if (componentType == 1) return 3;
            if (componentType == 2) return 4;
            if (componentType == 3) return 5;
            if (componentType == 4) return 6;
          }
          return 3;
        }
      }
      return inputFormat;
    }

    /// <summary>
    /// Inverse of k. For example t(4) calls S(2) and stores inputFormat 0, after which k returns 4.
    /// t(0) stores 1. Any other value, including 1, 7 or -1, stores 2. Because S is called,
    /// choosing an EDI variant can drop custom delimiters.
    /// </summary>
    public void t(int value) {
      if (v) {
        if (value == 2) {
          S(0);
          inputFormat = 0;
        } else if (value == 3) {
          S(1);
          inputFormat = 0;
        } else if (value == 4) {
          S(2);
          inputFormat = 0;
        } else if (value == 5) {
          S(3);
          inputFormat = 0;
        } else if (value == 6) {
          S(4);
          inputFormat = 0;
        } else if (value == 0) {
          inputFormat = 1;
        } else {
          inputFormat = 2;
        }
      } else {
        inputFormat = value;
      }
    }

    /// <summary>
    /// Same mapping as k, but for outputFormat. A stored 0 with an unmatched componentType falls
    /// through to 0 instead of 3.
    /// </summary>
    public int u() {
      if (v) {
        if (outputFormat == 1) {
          return 0;
        } else if (outputFormat == 2) {
          return 1;
        } else {
          if (outputFormat == 0) {
            if (componentType == 0) return 2;
            if (componentType == 1) return 3;
            if (componentType == 2) return 4;
            if (componentType == 3) return 5;
            if (componentType == 4) return 6;
          }
          return 0;
        }
      }
      return outputFormat;
    }

    /// <summary>
    /// Inverse of u, with the same value mapping as t; values other than 0 and 2 to 6 store
    /// outputFormat 2.
    /// </summary>
    public void u(int value) {
      if (v) {
        if (value == 2) {
          S(0);
          outputFormat = 0;
        } else if (value == 3) {
          S(1);
          outputFormat = 0;
        } else if (value == 4) {
          S(2);
          outputFormat = 0;
        } else if (value == 5) {
          S(3);
          outputFormat = 0;
        } else if (value == 6) {
          S(4);
          outputFormat = 0;
        } else if (value == 0) {
          outputFormat = 1;
        } else {
          outputFormat = 2;
        }
      } else {
        outputFormat = value;
      }
    }

    public int E() {
      return renameFrom.Count;
    }

    /// <summary>
    /// Clamps the stored index into range and writes it back before returning it. For example, with
    /// 3 rules an index of 7 becomes 2 and -1 becomes 0. With no rules it becomes -1.
    /// </summary>
    public int L() {
      if (E() == 0) {
        renamingRuleIndex = -1;
      } else if (renamingRuleIndex >= E()) {
        renamingRuleIndex = E() - 1;
      } else if (renamingRuleIndex < 0) {
        renamingRuleIndex = 0;
      }
      return renamingRuleIndex;
    }

    public void g(int value) {
      renamingRuleIndex = value;
    }

    /// <summary>
    /// Returns the current rule as "from:to", using the clamped index from L().
    /// </summary>
    public string i() {
      if (E() == 0) return "";
      int index = L();
      return (string)renameFrom[index] + ":" + (string)renameTo[index];
    }

    /// <summary>
    /// Replaces the halves of the current rule with the parsed text. The call is ignored when there
    /// are no rules, when the value is empty by BLw.n, or when parsing yields two empty halves.
    /// </summary>
    public void L(string value) {
      if (E() == 0 || BLw.n(value)) return;
      int index = L();
      string[] from = new string[1];
      string[] to = new string[1];
      if (ParseRenamingRule(value, from, to)) {
        renameFrom.o(from[0], index);
        renameTo.o(to[0], index);
      }
    }

    public bool C() {
      return overwrite;
    }

    public void fI(bool value) {
      overwrite = value;
    }

    public bool D() {
      return useSchemaId;
    }

    public void ff(bool value) {
      useSchemaId = value;
    }

    /// <summary>
    /// Maps an EDI format code to componentType: 0 gives 1, 1 gives 0, 3 gives 2, 4 gives 3 and 5
    /// gives 4. Other codes, such as 2, 6 or 7, keep the current type. S resets delimiters only if
    /// the type actually changes.
    /// </summary>
    public override void xI(int format) {
      int type = componentType;
      switch (format) {
        case 0:
          type = 1;
          break;
        case 1:
          type = 0;
          break;
        case 3:
          type = 2;
          break;
        case 4:
          type = 3;
          break;
        case 5:
          type = 4;
          break;
      }
      S(type);
      base.xI(format);

      // Once the base has switched formats, the new active side gets this object's settings. A
      // side reporting Jd() == 2 receives the three meta XML strings, base.n() and the whitespace
      // flag. The reader is then pointed at the side, so it must run after base.xI.
      BLe active = JL();
      if (active.Jd() == 2) {
        BLM xmlSide = (BLM)active;
        xmlSide.t(ixMetaXml);
        xmlSide.q(gsMetaXml);
        xmlSide.g(txMetaXml);
        xmlSide.j(base.n());
        xmlSide.P(preserveWhitespace);
      }
      // Custom delimiters set through TO are applied to every newly selected side, not only to the
      // first one.
      if (delimitersChanged) {
        active.fy(GetDelimiters());
      }
      reader.L(active);
    }

    public int j() {
      return writerMode;
    }

    /// <summary>
    /// Stored here and also pushed to writer at once; ConfigureTranslation pushes it again before
    /// each run.
    /// </summary>
    public void fe(int value) {
      writerMode = value;
      writer.a(value);
    }

    public bool P() {
      return expandQualifierValues;
    }

    public void fv(bool value) {
      expandQualifierValues = value;
    }

    /// <summary>
    /// Runs one translation using the inputs and outputs set earlier. The XML and JSON pair check
    /// applies whatever the value of v is, while the same-format check applies only when v is set.
    /// </summary>
    public void oa() {
      CheckBusy();
      if ((inputFormat == 1 && outputFormat == 2) || (inputFormat == 2 && outputFormat == 1)) {
        throw new ewr(1105, "Translation between JSON and XML is not supported.");
      }

      if (v && inputFormat == outputFormat) {
        throw new ewr(1105, "InputFormat and OutputFormat must be different.");
      }

      // Prepare must come first: it resets reader and writer, and Configure then sets their
      // formats and options on that clean state.
      PrepareTranslation();
      ConfigureTranslation();

      outputData.k();
      busy = true;

      // A caller-supplied output stream is closed only when closeStreamAfterTranslate is true. A
      // stream opened here from outputFile is always closed.
      bool closeOutput = closeStreamAfterTranslate;

      try {
        if (outputStream == null && !BLw.n(outputFile)) {
          closeOutput = true;
          outputStream = CreateOutputStream(outputFile);
        }

        // Input precedence: a stream set with fQ wins over inputFile, which wins over the
        // inputData string, which is used even when empty.
        if (inputStream != null) {
          ParseStream(inputStream);
        } else if (!BLw.n(inputFile)) {
          ParseFile(inputFile);
        } else {
          ParseString(inputData);
        }

        // Runs only after the whole input is parsed; any exception from parsing skips it and goes
        // straight to the cleanup below.
        CheckComplete();
      } finally {
        // Cleanup clears busy and, when closing, also sets outputStream to null, so a stream given
        // through fd must be set again before the next run. An IOException while closing is
        // ignored.
        busy = false;
        if (closeOutput && outputStream != null) {
          try {
            outputStream.vQ();
            outputStream = null;
          } catch (System.IO.IOException) {
          }
        }
      }
    }

    /// <summary>
    /// Writes an XSD for the loaded schemas to fileName. The output stream is created first, so a
    /// missing schema still leaves the created file behind. It throws 1005 when no schemas are
    /// loaded and 304 when the write fails.
    /// </summary>
    public void fO(string fileName) {
      CheckBusy();
      busy = true;
      BSi stream = null;

      try {
        stream = CreateOutputStream(fileName);
        PrepareTranslation();
        ConfigureTranslation();

        BNu schemas = Jx();
        Bha schemaList = schemas.n();
        if (schemaList.Count == 0) {
          throw new ewr(1005, "No schema.");
        }

        // The whole schema is built in memory and written in one call, so a failure in BuildSchema
        // writes nothing.
        StringBuilder schemaText = new StringBuilder();
        BuildSchema(schemaText, schemaList);

        try {
          stream.vK(ewa.BU(schemaText.ToString()));
          stream.Uv();
        } catch (Exception ex) {
          throw new ewr(304, "Failed to write bytes to output stream (" + ewr.n(ex) + ").");
        }
      } finally {
        busy = false;
        if (stream != null) {
          try {
            stream.vQ();
            stream = null;
          } catch (System.IO.IOException) {
          }
        }
      }
    }

    /// <summary>
    /// Full reset: clears the meta XML strings and the namespace, then everything ResetState
    /// covers.
    /// </summary>
    public virtual void JW() {
      ixMetaXml = "";
      gsMetaXml = "";
      txMetaXml = "";
      xmlNamespace = "http://www.nsoftware.com";
      ResetState();
    }

    /// <summary>
    /// Appends one rule. Text without a colon yields two empty halves and is dropped, and a rule
    /// whose from part repeats an earlier one is still added, though ApplyRenaming only ever uses
    /// the first match.
    /// </summary>
    public void fX(string rule) {
      string[] from = new string[1];
      string[] to = new string[1];
      if (ParseRenamingRule(rule, from, to)) {
        renameFrom.Add(from[0]);
        renameTo.Add(to[0]);
      }
    }

    /// <summary>
    /// Lets the base handle the value first, then hands writer the base's H() result and the same
    /// value, so both sides hold the same setting.
    /// </summary>
    public override void xe(string value) {
      base.xe(value);
      writer.S(H());
      writer.xe(value);
    }

    /// <summary>
    /// The writer receives the same schema collection as this object.
    /// </summary>
    public override void xy(BNu schemas) {
      base.xy(schemas);
      writer.xy(schemas);
    }

    /// <summary>
    /// Loads rules, replacing all existing ones. The lists are cleared before reading, so a read
    /// failure leaves them empty or partly filled. An empty fileName with non-empty
    /// renamingRulesData reads from that text instead of a file.
    /// </summary>
    public void fh(string fileName) {
      renameFrom.Clear();
      renameTo.Clear();

      int lineStart = 0;
      int position = 0;

      BSi stream = null;

      try {
        byte[] data = new byte[0];
        if (BLw.n(fileName) && renamingRulesData.Length > 0) {
          data = ewa.Bh(renamingRulesData);
        } else {
          stream = new BSS(fileName);
          data = new byte[stream.vA()];
          stream.Af(data, 0, data.Length);
        }

        // Splits on CR (13) or LF (10) and skips zero-length runs. For example, "A:B\r\nC:D"
        // yields "A:B" at the CR, skips the empty run at the LF, and yields "C:D" after the loop.
        while (position < data.Length) {
          if (data[position] == 13 || data[position] == 10) {
            if (position - lineStart > 0) {
              string line = ewa.Bj(data, lineStart, position - lineStart);
              fX(line);
              position++;
              lineStart = position;
            } else {
              position++;
              lineStart = position;
            }
          } else {
            position++;
          }
        }

        // A last line with no line ending is still added.
        if (position - lineStart > 0) {
          string lastLine = ewa.Bj(data, lineStart, position - lineStart);
          fX(lastLine);
        }
      } catch (Exception ex) {
        // Every failure, including a missing file, is reported as error 305.
        throw new ewr(305, "Failed to read renaming rules (" + ewr.n(ex) + ").");
      } finally {
        if (stream != null) {
          try {
            stream.vQ();
            stream = null;
          } catch (System.IO.IOException) {
          }
        }
      }
    }

    /// <summary>
    /// Saves the rules as "from:to" lines ending in CRLF, the format fh reads back. With an empty
    /// fileName they go to an in-memory stream and end up in renamingRulesData, so fr("") followed
    /// by fh("") round-trips through memory.
    /// </summary>
    public void fr(string fileName) {
      CheckBusy();
      busy = true;
      BSi stream = null;

      try {
        if (BLw.n(fileName)) {
          stream = new BSN();
        } else {
          stream = CreateOutputStream(fileName);
        }
      } catch (Exception ex) {
        busy = false;
        if (stream != null) {
          try {
            stream.vQ();
            stream = null;
          } catch (System.IO.IOException) {
          }
        }
        // A failure to create the stream clears busy and closes anything opened before rethrowing,
        // because the finally block below is not reached.
        throw new ewr(ex);
      }

      try {
        try {
          for (int count = renameFrom.Count, index = 0; index < count; index++) {
            string from = (string)renameFrom[index];
            string to = (string)renameTo[index];
            stream.vK(ewa.Bh(from + ":" + to + "\r\n"));
            stream.Uv();
          }
        } catch (Exception ex) {
          throw new ewr(304, "Failed to save renaming rules (" + ewr.n(ex) + ").");
        }
      } finally {
        busy = false;
        // Runs even after a failed write, so renamingRulesData then holds the rules written before
        // the failure.
        if (BLw.n(fileName)) {
          renamingRulesData = ewa.Bg(((BSN)stream).B());
        }

        if (stream != null) {
          try {
            stream.vQ();
            stream = null;
          } catch (System.IO.IOException) {
          }
        }
      }
    }

    public void fQ(BSi stream) {
      inputStream = stream;
    }

    public void fd(BSi stream) {
      outputStream = stream;
    }

    /// <summary>
    /// After the base loads schemas from the stream, writer receives the base's H() result and its
    /// schema collection.
    /// </summary>
    public override void xl(BSi stream) {
      base.xl(stream);
      writer.S(H());
      writer.xy(Jx());
    }

    public string oo() {
      throw new ewr(702, "This functionality is not yet implemented.");
    }

    /// <summary>
    /// Handles get and set for named settings. When setting.Or() is true the method returns the
    /// current value as text; otherwise it assigns from setting.Of, Op or Oh. Names this class does
    /// not handle go to base.TO. A set returns "".
    /// </summary>
    protected internal override string TO(ewq setting) {
      // This test stands apart from the else-if chain below, so a set of Encoding also reaches the
      // final else and is passed to base.TO.
      if (setting.S("Encoding")) {
        if (setting.Or()) {
          return B();
        }

        j(setting.Of());
      }

      // The output encoding takes effect only when non-empty; ConfigureTranslation otherwise uses
      // Encoding for the writer.
      if (setting.S("OutputEncoding")) {
        if (setting.Or()) {
          return Y();
        }

        M(setting.Of());
      } else if (setting.S("CrossFieldValidationEnabled")) {
        if (setting.Or()) {
          return crossFieldValidation.ToString();
        }

        crossFieldValidation = setting.Op();
      } else if (setting.S("FieldDatatypeValidationEnabled")) {
        if (setting.Or()) {
          return fieldDatatypeValidation.ToString();
        }

        fieldDatatypeValidation = setting.Op();
      } else if (setting.S("RenamingRulesData")) {
        if (setting.Or()) {
          return renamingRulesData;
        }

        renamingRulesData = setting.Of();
      } else if (setting.S("CloseStreamAfterTranslate")) {
        if (setting.Or()) {
          return closeStreamAfterTranslate.ToString();
        }

        closeStreamAfterTranslate = setting.Op();
      } else if (setting.S("ComponentType")) {
        if (setting.Or()) {
          return R().ToString();
        }
        S(setting.Oh());
      } else if (setting.S("IXMetaXML")) {
        if (setting.Or()) {
          return ixMetaXml;
        }

        ixMetaXml = setting.Of();
      } else if (setting.S("GSMetaXML")) {
        if (setting.Or()) {
          return gsMetaXml;
        }

        gsMetaXml = setting.Of();
      } else if (setting.S("TXMetaXML")) {
        if (setting.Or()) {
          return txMetaXml;
        }

        txMetaXml = setting.Of();
      } else if (!(!setting.S("XsdLoopIdentifier") && !setting.S("XsdRootElement") && !setting.S("SchemaDictionaryFile")) || setting.S("UseXMLComments")) {
        writer.TO(setting);
        return base.TO(setting);
      } else if (setting.S("IncludeFooters")) {
        if (setting.Or()) {
          return includeFooters.ToString();
        }

        includeFooters = setting.Op();
      } else if (setting.S("AllowShortISA")) {
        if (setting.Or()) {
          return allowShortIsa.ToString();
        }

        allowShortIsa = setting.Op();
      } else if (setting.S("ISADelimiter")) {
        if (setting.Or()) {
          return isaDelimiter ?? "";
        }

        isaDelimiter = setting.Of();
      } else if (setting.S("AllowTrailingSeparator")) {
        if (setting.Or()) {
          return reader.M().ToString();
        }

        reader.X(setting.Op());
      } else if (setting.Or() && setting.S("EDIStandardVersion")) {
        return base.L();
      } else if (setting.S("ElementDelimiter")) {
        if (setting.Or()) {
          return GetDelimiters().t().ToString();
        }

        delimiters = GetDelimiters();
        delimiters.S(C(setting));
        delimitersChanged = true;
      } else if (setting.S("SegmentDelimiter")) {
        if (setting.Or()) {
          return GetDelimiters().V().ToString();
        }

        delimiters = GetDelimiters();
        delimiters.B(i(setting, true));
        delimitersChanged = true;
      } else if (setting.S("ComponentDelimiter")) {
        if (setting.Or()) {
          return GetDelimiters().g().ToString();
        }

        delimiters = GetDelimiters();
        delimiters.w(C(setting));
        delimitersChanged = true;
      } else if (setting.S("ReleaseChar")) {
        if (setting.Or()) {
          return GetDelimiters().n().ToString();
        }

        delimiters = GetDelimiters();
        delimiters.a(C(setting));
        delimitersChanged = true;
      } else if (setting.S("RepetitionChar")) {
        if (setting.Or()) {
          return GetDelimiters().S().ToString();
        }

        delimiters = GetDelimiters();
        delimiters.o(i(setting, true));
        delimitersChanged = true;
      } else if (setting.S("ExpandQualifierValues")) {
        if (setting.Or()) {
          return P().ToString();
        }

        // Also pushed straight to writer, so the writer's option matches without waiting for the
        // next run.
        fv(setting.Op());
        writer.R(P());
      } else if (setting.S("IncludeUNA") || setting.S("IncludeEmptyElements")) {
        return writer.TO(setting);
      } else if (setting.S("Namespace")) {
        if (setting.Or()) {
          return xmlNamespace;
        }

        xmlNamespace = setting.Of();
      } else if (setting.S("UseSchemaId")) {
        if (setting.Or()) {
          return useSchemaId.ToString();
        }

        useSchemaId = setting.Op();
      } else if (setting.S("PreserveWhitespace")) {
        if (setting.Or()) {
          return preserveWhitespace.ToString();
        }

        preserveWhitespace = setting.Op();
      } else if (setting.S("GenerateXMLEDI") && setting.Or()) {
        return GenerateXmlEdi();
      } else if (setting.S("GenerateXMLEDIIncludeMeta")) {
        if (setting.Or()) return includeMetaInSample.ToString();
        includeMetaInSample = setting.Op();
      } else if (setting.S("GenerateXMLEDIIncludeNullAttr")) {
        if (setting.Or()) return includeNullAttrInSample.ToString();
        includeNullAttrInSample = setting.Op();
      } else if (setting.S("GetFieldValue") && setting.Or()) {
        return GetFieldValue(setting.OG());
      } else if (setting.S("AlwaysOutputFunctionalGroup")) {
        if (setting.Or()) return alwaysOutputFunctionalGroup.ToString();
        alwaysOutputFunctionalGroup = setting.Op();
      } else if (setting.S("OutputDelimitersAttrInXML")) {
        if (setting.Or()) return outputDelimitersAttr.ToString();
        outputDelimitersAttr = setting.Op();
      } else if (setting.S("LastIXControlNumber")) {
        if (setting.Or()) {
          return reader.n() ?? "";
        }
      } else if (setting.S("LastTransactionControlNumber")) {
        if (setting.Or()) {
          return reader.i() ?? "";
        }
      } else {
        return base.TO(setting);
      }
      // Returned by every set handled above and by the read-only names on a set.
      return "";
    }

    /// <summary>
    /// Splits a rule at its first colon, so "A:B:C" gives "A" and "B:C". The single-element arrays
    /// act as out parameters. Returns false when both halves are empty, which happens for any text
    /// without a colon.
    /// </summary>
    private bool ParseRenamingRule(string rule, string[] from, string[] to) {
      int separator = rule.IndexOf(":", StringComparison.Ordinal);
      if (separator >= 0) {
        from[0] = ewa.Bl(rule, 0, separator);
        to[0] = ewa.UM(rule, separator + 1);
      } else {
        from[0] = "";
        to[0] = "";
      }

      // A rule with only one side, such as "A:", is still accepted.
      return from[0].Length > 0 || to[0].Length > 0;
    }

    /// <summary>
    /// Dropping the cache makes the next GetDelimiters return defaults for the current
    /// componentType.
    /// </summary>
    private void ResetDelimiters() {
      delimitersChanged = false;
      delimiters = null;
    }

    /// <summary>
    /// Returns the cached set if one exists; otherwise it fills a new set from the handler for
    /// componentType without caching it, so a default read never sets delimitersChanged. For a
    /// componentType with no handler, such as 5, the new set is returned unfilled.
    /// </summary>
    private Bxa GetDelimiters() {
      if (delimiters == null) {
        Bxa result = new Bxa();

        if (componentType == 0) {
          Bxr handler = new Bxr();
          handler.xh(result);
        } else if (componentType == 1) {
          BKo handler = new BKo();
          handler.xh(result);
        } else if (componentType == 2) {
          BKf handler = new BKf();
          handler.xh(result);
        } else if (componentType == 3) {
          BKq handler = new BKq();
          handler.xh(result);
        } else if (componentType == 4) {
          BLt handler = new BLt();
          handler.xh(result);
        }

        return result;
      } else return delimiters;
    }

    /// <summary>
    /// The count is read from the first element of the trailer segment; a segment with no elements
    /// gives 0.
    /// </summary>
    private int GetTrailerCount(Bgd segment) {
      if (segment.k() <= 0) return 0; else {
        Bdh first = segment.q(0);
        return BLw.g(first.q());
      }
    }

    private void CheckBusy() {
      if (busy) {
        throw new ewr(1100, "Component is busy.");
      }
    }

    /// <summary>
    /// cE and cS bracket the character feed and must wrap every parse, including an empty string.
    /// </summary>
    private void ParseString(string data) {
      reader.cE();
      for (int index = 0; index < data.Length; index++) {
        reader.D(data[index]);
      }

      reader.cS();
    }

    /// <summary>
    /// Decodes the caller's stream with the Encoding setting. The StreamReader is never closed
    /// here, because closing it would close the caller's stream.
    /// </summary>
    private void ParseStream(BSi stream) {
      System.IO.StreamReader textReader = null;
      try {
        // An unknown encoding name makes Encoding.GetEncoding throw ArgumentException, which the
        // IOException handler below does not catch.
        textReader = new System.IO.StreamReader((System.IO.Stream)stream, Encoding.GetEncoding(encoding));
        char[] buffer = new char[10000];
        int read = 0;
        reader.cE();
        while ((read = textReader.Read(buffer, 0, buffer.Length)) > 0) {
          for (int index = 0; index < read; index++) {
            reader.D(buffer[index]);
          }

          // Called after each buffer of up to 10000 characters, so it runs once per read and not
          // once per character.
          Tf(0);
        }

        reader.cS();
      } catch (System.IO.IOException ex) {
        // Only IOException is wrapped, as error 303.
        throw new ewr(ex, 303, ewr.n(ex));
      }
    }

    /// <summary>
    /// Same feed as ParseStream, but it opens the file itself and always closes the reader in
    /// finally.
    /// </summary>
    private void ParseFile(string fileName) {
      System.IO.TextReader textReader = null;
      try {
        textReader = ewz.k(new BSS(fileName), encoding);

        char[] buffer = new char[10000];
        int read = 0;

        reader.cE();
        while ((read = textReader.Read(buffer, 0, buffer.Length)) > 0) {
          for (int index = 0; index < read; index++) {
            reader.D(buffer[index]);
          }
        }

        reader.cS();
      } catch (System.IO.IOException ex) {
        throw new ewr(ex, 303, "Could not parse EDI file: " + ewr.n(ex));
      } finally {
        if (textReader != null) {
          try {
            textReader.Close();
            textReader = null;
          } catch (System.IO.IOException) {
          }
        }
      }
    }

    /// <summary>
    /// Runs after cS. Leftover reader text that is not only whitespace means a segment was never
    /// terminated. The open-structure checks go from the innermost structure outward, so
    /// openStructures 3 reports the open functional group rather than the interchange.
    /// </summary>
    private void CheckComplete() {
      string remaining = reader.z().Trim();
      if (remaining.Length > 0) {
        throw new ewr(1014, "Invalid input: Document contains incomplete segments.");
      }

      if ((openStructures & 4) != 0) {
        throw new ewr(1015, "Invalid input: Document contains an open transaction set.");
      }

      if ((openStructures & 2) != 0) {
        throw new ewr(1015, "Invalid input: Document contains an open functional group.");
      }

      if ((openStructures & 1) != 0) {
        throw new ewr(1015, "Invalid input: Document contains an open interchange.");
      }
    }

    /// <summary>
    /// Sets up both sides for a run. For each componentType, the EDI side gets one format code
    /// (type 0 gives 1, 1 gives 0, 2 gives 3, 3 gives 4, 4 gives 5, 5 gives 7). EDI input calls
    /// this object's xI with that code and the writer's xI with 2 or 6 as the output format. XML or
    /// JSON input calls xI with 2 or 6 and the writer's xI with the EDI code.
    /// </summary>
    private void ConfigureTranslation() {
      // The writer uses OutputEncoding when set and otherwise the input Encoding.
      writer.V(outputEncoding.Length > 0 ? Y() : B());
      writer.i(base.E());
      ((BdL)writer).g(base.o());

      // Because xI maps the format code back to componentType, each call here re-selects the same
      // type; S then sees no change and keeps custom delimiters.
      if (componentType == 0) {
        if (inputFormat == 0) {
          xI(1);
          if (outputFormat == 2) {
            writer.xI(6);
            Bxz jsonWriter = (Bxz)writer.JL();
            jsonWriter.M(1);
          } else if (outputFormat == 1) {
            writer.xI(2);
            BLM xmlWriter = (BLM)writer.JL();
            xmlWriter.Bo(1);
            xmlWriter.S(xmlNamespace);
            xmlWriter.Bl(outputDelimitersAttr);
          }
        } else if (inputFormat == 1) {
          xI(2);
          writer.xI(1);
        } else if (inputFormat == 2) {
          xI(6);
          Bxz jsonReader = (Bxz)JL();
          jsonReader.M(1);
          writer.xI(1);
        }
      } else if (componentType == 1) {
        if (inputFormat == 0) {
          xI(0);
          if (outputFormat == 2) {
            writer.xI(6);
            Bxz jsonWriter = (Bxz)writer.JL();
            jsonWriter.M(0);
          } else if (outputFormat == 1) {
            writer.xI(2);
            BLM xmlWriter = (BLM)writer.JL();
            xmlWriter.Bo(0);
            xmlWriter.S(xmlNamespace);
            xmlWriter.Bl(outputDelimitersAttr);
          }
        } else if (inputFormat == 1) {
          xI(2);
          writer.xI(0);
        } else if (inputFormat == 2) {
          xI(6);
          Bxz jsonReader = (Bxz)JL();
          jsonReader.M(0);
          writer.xI(0);
        }
      } else if (componentType == 5) {
        if (inputFormat == 0) {
          xI(7);
          if (outputFormat == 2) {
            writer.xI(6);
            Bxz jsonWriter = (Bxz)writer.JL();
            jsonWriter.M(7);
          } else if (outputFormat == 1) {
            writer.xI(2);
            BLM xmlWriter = (BLM)writer.JL();
            xmlWriter.Bo(7);
            xmlWriter.S(xmlNamespace);
            xmlWriter.Bl(outputDelimitersAttr);
          }
        } else if (inputFormat == 1) {
          xI(2);
          writer.xI(7);
        } else if (inputFormat == 2) {
          xI(6);
          Bxz jsonReader = (Bxz)JL();
          jsonReader.M(7);
          writer.xI(7);
        }
      } else if (componentType == 2) {
        if (inputFormat == 0) {
          xI(3);
          if (outputFormat == 2) {
            writer.xI(6);
            Bxz jsonWriter = (Bxz)writer.JL();
            jsonWriter.M(3);
          } else if (outputFormat == 1) {
            writer.xI(2);
            BLM xmlWriter = (BLM)writer.JL();
            xmlWriter.Bo(3);
            xmlWriter.S(xmlNamespace);
            xmlWriter.Bl(outputDelimitersAttr);
          }
        } else if (inputFormat == 1) {
          xI(2);
          writer.xI(3);
        } else if (inputFormat == 2) {
          xI(6);
          Bxz jsonReader = (Bxz)JL();
          jsonReader.M(3);
          writer.xI(3);
        }
      } else if (componentType == 3) {
        if (inputFormat == 0) {
          xI(4);
          if (outputFormat == 2) {
            writer.xI(6);
            Bxz jsonWriter = (Bxz)writer.JL();
            jsonWriter.M(4);
          } else if (outputFormat == 1) {
            writer.xI(2);
            BLM xmlWriter = (BLM)writer.JL();
            xmlWriter.Bo(4);
            xmlWriter.S(xmlNamespace);
            xmlWriter.Bl(outputDelimitersAttr);
          }
        } else if (inputFormat == 1) {
          xI(2);
          writer.xI(4);
          // Only for componentType 3 and 4 does an XML reader side also receive the EDI code
          // through Bo.
          BLM xmlReader = (BLM)JL();
          xmlReader.Bo(4);
        } else if (inputFormat == 2) {
          xI(6);
          Bxz jsonReader = (Bxz)JL();
          jsonReader.M(4);
          writer.xI(4);
        }
      } else if (componentType == 4) {
        if (inputFormat == 0) {
          xI(5);
          if (outputFormat == 2) {
            writer.xI(6);
            Bxz jsonWriter = (Bxz)writer.JL();
            jsonWriter.M(5);
          } else if (outputFormat == 1) {
            writer.xI(2);
            BLM xmlWriter = (BLM)writer.JL();
            xmlWriter.Bo(5);
            xmlWriter.S(xmlNamespace);
            xmlWriter.Bl(outputDelimitersAttr);
          }
        } else if (inputFormat == 1) {
          xI(2);
          writer.xI(5);
          BLM xmlReader = (BLM)JL();
          xmlReader.Bo(5);
        } else if (inputFormat == 2) {
          xI(6);
          Bxz jsonReader = (Bxz)JL();
          jsonReader.M(5);
          writer.xI(5);
        }
      }

      // Only explicitly set delimiters reach the writer; otherwise HandleStartInterchange copies
      // them from the source at the first interchange.
      if (delimitersChanged) {
        writer.D(delimiters);
      }

      // Writer options are re-applied on every run, because PrepareTranslation has just reset the
      // writer.
      writer.a(writerMode);
      writer.S(useSchemaId);
      writer.wd(true);
      writer.j(0);

      // Reader options are applied last, after xI has attached the active side to the reader.
      reader.a(base.R());
      reader.C(allowShortIsa);
      reader.t(isaDelimiter);
      reader.w(crossFieldValidation);
      reader.E(fieldDatatypeValidation);
    }

    /// <summary>
    /// Resets both sides and passes them the base's q() and JJ() values, then clears the run state.
    /// Must be called before ConfigureTranslation.
    /// </summary>
    private void PrepareTranslation() {
      reader.ci();
      writer.u();
      writer.o(q());
      writer.L(JJ());
      busy = false;
      openStructures = 0;
      loopPath.Clear();
    }

    /// <summary>
    /// Renames only when the input is EDI. The first rule whose from part exactly equals the name
    /// wins, case-sensitive; with rules "N1:Name" and "N1:Other", "N1" becomes "Name". A name that
    /// matches no rule is returned unchanged.
    /// </summary>
    private string ApplyRenaming(string name) {
      if (inputFormat == 0) {
        for (int count = renameFrom.Count, index = 0; index < count; index++) {
          if (name.Equals(renameFrom[index])) return (string)renameTo[index];
        }
      }

      return name;
    }

    /// <summary>
    /// Prefixes the name with the open loops, each followed by "/". With loopPath ["L1", "L2"] and
    /// name "SEG" the result is "L1/L2/SEG"; with no open loops it is just "SEG".
    /// </summary>
    private string BuildLoopPath(string name) {
      int count = loopPath.Count;
      if (count == 0) {
        return name;
      } else {
        string path = "";
        for (int index = 0; index < count; index++) {
          path = path + (string)loopPath[index] + "/";
        }

        path += name;
        return path;
      }
    }

    /// <summary>
    /// Error 1000 is thrown for an empty name, and error 304 is thrown when the file exists and
    /// overwrite is false, or when the stream cannot be created.
    /// </summary>
    private BSi CreateOutputStream(string fileName) {
      if (BLw.n(fileName)) {
        throw new ewr(1000, "The file name cannot be empty.");
      }

      // The overwrite check runs before the stream is created, so an existing file is never opened
      // when overwrite is false.
      if (!overwrite && BLw.nA(fileName)) {
        throw new ewr(304, "File exists and overwrite is set to false.");
      }

      BSi stream = null;
      try {
        stream = new BSC(fileName);
      } catch (Exception) {
        throw new ewr(304, "Failed to create output stream for the file '" + fileName + "'.");
      }

      return stream;
    }

    /// <summary>
    /// When both reader.E() and writer.k() are true, writer.B(true) is called and, unless
    /// delimiters were set explicitly, the source side's B() result is handed to the target through
    /// fy, the call xI uses for custom delimiters.
    /// </summary>
    private void HandleStartInterchange(Bgd segment) {
      BLe target = writer.JL();
      if (reader.E() && writer.k()) {
        writer.B(true);
        if (!delimitersChanged) {
          BLe source = JL();
          target.fy(source.B());
        }
      }

      // The header elements are written only when the target's JZ() is true.
      writer.ww("");
      if (target.JZ()) {
        WriteElements(segment);
      }
    }

    /// <summary>
    /// The trailer is written either when the active side's ps() is true, footers are enabled and
    /// the input is EDI, or when the schema source's fm accepts the segment. The schema source is
    /// the side's Jh() result when non-null, and otherwise the active side itself.
    /// </summary>
    private void HandleEndInterchange(Bgd segment) {
      if (reader.E()) {
        reader.g(false);
      }

      BLe active = JL();
      BLe schemaSource = active.Jh() != null ? active.Jh() : active;
      // The writer's interchange closes even when the trailer itself is not written.
      if ((active.ps() && includeFooters && inputFormat == 0) || schemaSource.fm(segment)) {
        WriteSegment(segment, true);
      }

      writer.iV();
      writer.k(false);
    }

    private void HandleStartGroup(Bgd segment) {
      writer.it();
      WriteElements(segment);
    }

    /// <summary>
    /// Same rule as for the interchange trailer, but without the ps() test.
    /// </summary>
    private void HandleEndGroup(Bgd segment) {
      BLe active = JL();
      BLe schemaSource = active.Jh() != null ? active.Jh() : active;
      if ((includeFooters && inputFormat == 0) || schemaSource.fm(segment)) {
        WriteSegment(segment, true);
      }

      writer.ic();
    }

    /// <summary>
    /// The transaction code comes from the source side, and the target receives the source's JJ()
    /// before the writer starts the transaction.
    /// </summary>
    private void HandleStartTransaction(Bgd segment) {
      BLe source = JL();
      BLe target = writer.JL();
      string code = source.fb(segment);
      target.fl(source.JJ());
      writer.wg(code);
      if (target.pc()) {
        WriteElements(segment);
      }
    }

    /// <summary>
    /// A transaction trailer is written only for EDI input with footers enabled and pb() true;
    /// unlike the group and interchange trailers there is no fm test.
    /// </summary>
    private void HandleEndTransaction(Bgd segment) {
      BLe active = JL();
      if (active.pb() && includeFooters && inputFormat == 0) {
        WriteSegment(segment, true);
      }

      writer.iB();
    }

    private void HandleStartLoop(string name) {
      writer.wP(name);
    }

    private void HandleEndLoop() {
      writer.iF();
    }

    private void HandleSegment(Bgd segment) {
      WriteSegment(segment, false);
    }

    /// <summary>
    /// Writes one segment and its elements. isEnvelope marks trailer segments written by the end
    /// handlers.
    /// </summary>
    private void WriteSegment(Bgd segment, bool isEnvelope) {
      // A segment with no j() value but a stored V() exception rethrows that exception here,
      // stopping the translation.
      if (segment.j() == null && segment.V() != null) {
        throw segment.V();
      }

      string name = ApplyRenaming(segment.t());
      // A zero from the L lookup through ewY on the renamed name skips the whole segment,
      // including its elements.
      if (name != null && ((ewY)this).L(name) == 0) return;
      // For EDI input the path is built from the original tag. The renamed name and the original
      // tag are passed on only when k(name, tag) is non-zero.
      if (inputFormat == 0) {
        string path = BuildLoopPath(segment.t());
        if (k(name, segment.t()) == 0) {
          writer.E(path, null, null, isEnvelope);
        } else {
          writer.E(path, name, segment.t(), isEnvelope);
        }
      } else {
        // For XML or JSON input, ApplyRenaming returns the name unchanged, so the path uses the
        // segment's own name.
        string path = BuildLoopPath(name);
        writer.E(path, null, null, isEnvelope);
      }

      // ii() closes the segment after its elements, so the order of these two calls matters.
      WriteElements(segment);
      writer.ii();
    }

    /// <summary>
    /// Any exception while writing elements is passed on to the caller, so a failing element stops
    /// the translation.
    /// </summary>
    private void WriteElements(Bgd segment) {
      try {
        int count = segment.k();
        int index = 0;
        while (index < count) {
          Bdh element = segment.q(index);
          string name = ApplyRenaming(element.B());
          // Elements whose renamed name gives zero from the L lookup are left out; the others are
          // written under the renamed name.
          if (name != null && ((ewY)this).L(name) == 0) {
          } else writer.C(element, name);
          index++;
        }
      } catch (Exception) {
        throw;
      }
    }

    /// <summary>
    /// Builds the whole XSD text. The interchange and group Meta blocks come from the header
    /// definitions, then come the optional trailers, then the transaction types. The type
    /// definitions collected on the way are appended last, so the scratch collections must be empty
    /// on entry.
    /// </summary>
    private void BuildSchema(StringBuilder sb, Bha schemas) {
      bool isX12 = componentType == 1;
      declaredTypes.Clear();
      typeDefinitions.k();
      simpleTypes.Clear();
      sb.Append("<?xml version=\"1.0\"?>\r\n<xs:schema attributeFormDefault=\"unqualified\" \r\n  elementFormDefault=\"qualified\"\r\n  xmlns:xs=\"http://www.w3.org/2001/XMLSchema\"\r\n  targetNamespace=\"" + xmlNamespace + "\"\r\n  xmlns=\"" + xmlNamespace + "\">\r\n");
      sb.Append("  <xs:element name=\"Interchange\">\r\n    <xs:complexType>\r\n      <xs:sequence>\r\n        <xs:element name=\"Meta\">\r\n          <xs:complexType>\r\n            <xs:sequence>\r\n");

      string indent = "              ";
      BKC interchangeHeader;
      BKC groupHeader;
      // componentType 1 uses the ISA and GS header definitions, which also receive base.o(). Every
      // other type uses UNB and UNG.
      if (isX12) {
        BKo x12 = new BKo();
        x12.fe(P());
        x12.a(base.o());
        interchangeHeader = x12.fW("ISA");
        groupHeader = x12.fW("GS");
      } else {
        Bxr edifact = new Bxr();
        edifact.fe(P());
        interchangeHeader = edifact.fW("UNB");
        groupHeader = edifact.fW("UNG");
      }

      // Header elements of kind 1 are simple and kind 2 are composite; other kinds are skipped.
      // The null passed as the last argument means no name is reported back.
      for (int index = 0; index < interchangeHeader.n(); index++) {
        Bxo element = interchangeHeader.u(index);
        if (element.fZ() == 1) {
          AppendSimpleElement(sb, indent, (BNo)element, null);
        } else if (element.fZ() == 2) {
          AppendCompositeElement(sb, indent, (Bde)element, null);
        }
      }

      sb.Append("            </xs:sequence>\r\n          </xs:complexType>\r\n        </xs:element>\r\n        <xs:choice>\r\n          <xs:element name=\"FunctionalGroup\" type=\"functionalgroup\" minOccurs=\"0\" maxOccurs =\"unbounded\"></xs:element>\r\n          <xs:element name=\"TransactionSet\" type=\"transactionset\" minOccurs=\"0\" maxOccurs =\"unbounded\"></xs:element>\r\n        </xs:choice>\r\n");
      BLe target = writer.JL();

      // With EDI input the writer side is cast to BLM and replaced by its Jh() result, from which
      // the trailer definitions are taken. A null result leaves the trailers out.
      if (inputFormat == 0) {
        BLM xmlSide = (BLM)target;
        target = xmlSide.Jh();
      }

      if (target != null) {
        // A trailer is emitted only when footers are enabled and the side knows its trailer
        // definition; Y(0) and F(1) are applied to it before it is written.
        BKC interchangeTrailer = target.fW(target.C());
        if (interchangeTrailer != null && includeFooters) {
          indent = "        ";
          interchangeTrailer.Y(0);
          interchangeTrailer.F(1);
          AppendSegmentElement(sb, indent, interchangeTrailer);
        }
      }

      sb.Append("      </xs:sequence> \r\n      <xs:attribute name=\"Delimiters\" type=\"xs:string\"/>\r\n    </xs:complexType>\r\n  </xs:element>\r\n  <xs:complexType name=\"functionalgroup\">\r\n    <xs:sequence>\r\n      <xs:element name=\"Meta\">\r\n        <xs:complexType>\r\n          <xs:sequence>\r\n");
      indent = "            ";
      for (int index = 0; index < groupHeader.n(); index++) {
        Bxo element = groupHeader.u(index);
        if (element.fZ() == 1) {
          AppendSimpleElement(sb, indent, (BNo)element, null);
        } else if (element.fZ() == 2) {
          AppendCompositeElement(sb, indent, (Bde)element, null);
        }
      }

      sb.Append("          </xs:sequence>\r\n        </xs:complexType>\r\n      </xs:element>\r\n      <xs:element name=\"TransactionSet\" type=\"transactionset\" minOccurs=\"0\" maxOccurs =\"unbounded\"></xs:element>\r\n");
      if (target != null) {
        BKC groupTrailer = target.fW(target.S());
        if (groupTrailer != null && includeFooters) {
          indent = "      ";
          groupTrailer.Y(0);
          groupTrailer.F(1);
          AppendSegmentElement(sb, indent, groupTrailer);
        }
      }

      sb.Append("    </xs:sequence>\r\n  </xs:complexType>\r\n");
      indent = "  ";
      // Must run before typeDefinitions is appended, because it adds the segment, element and
      // composite types to that buffer as it goes.
      AppendTransactionSetType(sb, indent, schemas);
      sb.Append(typeDefinitions.j());
      for (int index = 0; index < simpleTypes.Count; index ++) {
        Bgg simpleType = (Bgg)simpleTypes[index];
        simpleType.E(sb, indent);
      }
      sb.Append("</xs:schema>");
    }

    /// <summary>
    /// Declares the transaction set type that refers to one named type per schema.
    /// </summary>
    private void AppendTransactionSetType(StringBuilder sb, string indent, Bha schemas) {
      Bha typeNames = new Bha();
      sb.Append(indent + "<xs:complexType name=\"transactionset\">\r\n");

      // Several schemas become alternatives in a choice, and one schema a sequence. For two
      // schemas named A and B the choice lists elements A and B with types A-Type and B-Type.
      if (schemas.Count > 1) {
        sb.Append(indent + "  <xs:choice>\r\n");
      } else {
        sb.Append(indent + "  <xs:sequence>\r\n");
      }

      // typeNames keeps each generated name at the same index as its schema, so the loop below can
      // pair them.
      for (int index = 0; index < schemas.Count; index++) {
        string name = BLM.Bm((BKY)schemas[index]);
        string typeName = name + "-Type";
        sb.Append(indent + "    <xs:element name=\"" + name + "\" type=\"" + typeName + "\"/>\r\n");
        typeNames.Add(typeName);
      }

      if (schemas.Count > 1) {
        sb.Append(indent + "  </xs:choice>\r\n");
      } else {
        sb.Append(indent + "  </xs:sequence>\r\n");
      }

      sb.Append(indent + "</xs:complexType>\r\n");

      for (int index = 0; index < schemas.Count; index++) {
        AppendTransactionType(sb, indent, (BKY)schemas[index], (string)typeNames[index]);
      }
    }

    /// <summary>
    /// Item 0 of the schema is its header segment and goes into Meta; items from 1 on are loops or
    /// segments.
    /// </summary>
    private void AppendTransactionType(StringBuilder sb, string indent, BKY schema, string typeName) {
      sb.Append(indent + "<xs:complexType name=\"" + typeName + "\">\r\n");
      sb.Append(indent + "  <xs:sequence>\r\n");
      sb.Append(indent + "    <xs:element name=\"Meta\" minOccurs=\"1\" maxOccurs=\"1\">\r\n");
      sb.Append(indent + "      <xs:complexType>\r\n");
      sb.Append(indent + "        <xs:sequence>\r\n");

      string childIndent = indent + "          ";
      BKC header = (BKC)schema.D(0);
      BLe target;
      int count;

      for (int index = 0; index < header.n(); index++) {
        Bxo element = header.u(index);
        if (element.fZ() == 1) {
          AppendSimpleElement(sb, childIndent, (BNo)element, null);
        } else if (element.fZ() == 2) {
          AppendCompositeElement(sb, childIndent, (Bde)element, null);
        }
      }

      sb.Append(indent + "        </xs:sequence>\r\n");
      sb.Append(indent + "      </xs:complexType>\r\n");
      sb.Append(indent + "    </xs:element>\r\n");
      childIndent = indent + "    ";
      target = writer.JL();
      if (inputFormat == 0) {
        BLM xmlSide = (BLM)target;
        target = xmlSide.Jh();
      }

      count = schema.E();
      // With footers disabled, the last item is left out when its tag equals the target side's i()
      // value.
      if (!includeFooters && target != null && target.i().Equals(schema.D(count - 1).JO())) count--;

      // Kind 2 is a loop and kind 1 a segment; items of other kinds are not written in the schema.
      for (int index = 1; index < count; index ++) {
        BNf item = schema.D(index);
        if (item.P() == 2) {
          AppendLoopElement(sb, childIndent, (BNS)item);
        } else if (item.P() == 1) {
          AppendSegmentElement(sb, childIndent, (BKC)item);
        }
      }

      sb.Append(indent + "  </xs:sequence>\r\n");
      sb.Append(indent + "  <xs:attribute name=\"type\" type=\"xs:string\" fixed=\"TransactionSet\"/>\r\n");
      sb.Append(indent + "</xs:complexType>\r\n");
    }

    /// <summary>
    /// Loops whose g() is true are skipped; nested loops recurse with a deeper indent.
    /// </summary>
    private void AppendLoopElement(StringBuilder sb, string indent, BNS loop) {
      if (loop.g()) return;
      sb.Append(indent + "<xs:element name=\"" + loop.u() + "\" minOccurs=\"" + loop.n().ToString() + "\" maxOccurs=\"" + MaxOccursText(loop) + "\">\r\n");
      sb.Append(indent + "  <xs:complexType>\r\n");
      sb.Append(indent + "    <xs:sequence>\r\n");

      string childIndent = indent + "      ";

      for (int index = 0; index < loop.E(); index++) {
        BNf item = loop.D(index);
        if (item.P() == 2) {
          AppendLoopElement(sb, childIndent, (BNS)item);
        } else if (item.P() == 1) {
          AppendSegmentElement(sb, childIndent, (BKC)item);
        }
      }

      sb.Append(indent + "    </xs:sequence>\r\n");
      sb.Append(indent + "    <xs:attribute name=\"type\" type=\"xs:string\" fixed=\"Loop\"/>\r\n");
      sb.Append(indent + "  </xs:complexType>\r\n");
      sb.Append(indent + "</xs:element>\r\n");
    }

    /// <summary>
    /// A maximum of -1 is written as "unbounded".
    /// </summary>
    private string MaxOccursText(BNf item) {
      if (item.o() == -1) {
        return "unbounded";
      } else {
        return item.o().ToString();
      }
    }

    private string ElementMaxOccursText(Bxo element) {
      if (element.a() == -1) {
        return "unbounded";
      } else {
        return element.a().ToString();
      }
    }

    /// <summary>
    /// Only elements with E() true and M() above zero are nillable.
    /// </summary>
    private string NillableAttribute(BNo element) {
      if (element.E() && element.M() > 0) {
        return "nillable=\"true\"";
      } else return "";
    }

    /// <summary>
    /// Writes a segment element with its elements in a sequence. Segments whose g() is true, and
    /// segments whose renamed name gives zero from the L lookup, are skipped.
    /// </summary>
    private void AppendSegmentElement(StringBuilder sb, string indent, BKC segment) {
      if (segment.g()) return;
      string name = ApplyRenaming(segment.JO());
      if (name != null && ((ewY)this).L(name) == 0) return;
      sb.Append(indent + "<xs:element name=\"" + name + "\" minOccurs=\"" + ((BNf)segment).n().ToString() + "\" maxOccurs=\"" + MaxOccursText(segment) + "\">\r\n");
      sb.Append(indent + "  <xs:complexType>\r\n");
      sb.Append(indent + "    <xs:sequence>\r\n");

      string childIndent = indent + "      ";
      StringBuilder elements = new StringBuilder();
      ArrayList seen = new ArrayList();
      string[] elementName = new string[1];

      // Element names are de-duplicated: an unnamed element adds its index to seen, a new name
      // adds the name and its XML, and a repeated name adds nothing. For names A, B, A, seen holds
      // two entries against three elements.
      for (int index = 0; index < segment.n(); index++) {
        Bxo element = segment.u(index);
        StringBuilder elementXml = new StringBuilder();
        
        if (element.fZ() == 1) {
          AppendSimpleElement(elementXml, childIndent, (BNo)element, elementName);
        } else if (element.fZ() == 2) {
          AppendCompositeElement(elementXml, childIndent, (Bde)element, elementName);
        }

        // elementName is reused on every pass; both append helpers set it before any early return,
        // so it never carries a name from an earlier element.
        if (elementName[0] == null || !(elementName[0].Length > 0)) {
          seen.Add(index);
        } else if (seen.IndexOf(elementName[0]) < 0) {
          elements.Append(elementXml);
          seen.Add(elementName[0]);
        }
      }

      // seen falls short of the element count only when a repeated name was dropped; the remaining
      // elements are then wrapped in an unbounded choice so the repeats stay valid.
      if (seen.Count < segment.n()) {
        sb.Append(indent + "      <xs:choice maxOccurs=\"unbounded\">\r\n");
      }

      sb.Append(elements);

      if (seen.Count < segment.n()) {
        sb.Append(indent + "      </xs:choice>\r\n");
      }

      sb.Append(indent + "    </xs:sequence>\r\n");
      sb.Append(indent + "    <xs:attribute name=\"type\" type=\"xs:string\" fixed=\"Segment\" use=\"required\"/>\r\n");
      // SegmentName records the original tag when k says the renamed name differs from it.
      if (k(name, segment.JO()) != 0) {
        sb.Append(indent + "    <xs:attribute name=\"SegmentName\" type=\"xs:string\" fixed=\"" + segment.JO() + "\" use=\"required\"/>\r\n");
      }

      sb.Append(indent + "    <xs:attribute name=\"desc\" type=\"xs:string\"/>\r\n");
      sb.Append(indent + "  </xs:complexType>\r\n");
      sb.Append(indent + "</xs:element>\r\n");
    }

    /// <summary>
    /// Writes the element reference and, the first time a name is seen, its complex type into
    /// typeDefinitions. The name is the schema id when useSchemaId is set and L gives a positive
    /// value for it, otherwise k(); it is renamed and passed through BLw.z.
    /// </summary>
    private void AppendSimpleElement(StringBuilder sb, string indent, BNo element, string[] nameOut) {
      string name = BLw.z(ApplyRenaming(useSchemaId && ((ewY)this).L(element.g()) > 0 ? element.g() : element.k()));
      if (nameOut != null && nameOut.Length != 0) nameOut[0] = name;
      if (!(name.Length > 0)) return;
      sb.Append(indent + "<xs:element name=\"" + name + "\" type=\"" + name + "\" minOccurs=\"" + ((Bxo)element).S().ToString() + "\" maxOccurs=\"" + ElementMaxOccursText(element) + "\" " + NillableAttribute(element) + "/>\r\n");
      // declaredTypes makes each named type defined once, even when many segments use the same
      // element.
      if (declaredTypes.IndexOf(name) < 0) {
        string definition;
        // With expanded qualifier values on, an element whose S() is true becomes mixed content
        // with Code and Value children; other elements extend their simple type with a desc
        // attribute.
        if (P() && element.S()) {
          definition = "  <xs:complexType name=\"" + name + "\" mixed=\"true\">\r\n    <xs:sequence>\r\n      <xs:element name=\"Code\" type=\"" + GetSimpleTypeName(element) + "\" minOccurs=\"0\" maxOccurs=\"1\" />\r\n      <xs:element name=\"Value\" type=\"xs:string\" minOccurs=\"0\" maxOccurs=\"1\" />\r\n    </xs:sequence>\r\n    <xs:attribute name=\"desc\" type=\"xs:string\"/>\r\n  </xs:complexType>\r\n";
        } else {
          definition = "  <xs:complexType name=\"" + name + "\">\r\n    <xs:simpleContent>\r\n      <xs:extension base=\"" + GetSimpleTypeName(element) + "\">\r\n        <xs:attribute name=\"desc\" type=\"xs:string\"/>\r\n      </xs:extension>\r\n    </xs:simpleContent>\r\n  </xs:complexType>\r\n";
        }
        declaredTypes.Add(name);
        typeDefinitions.M(definition);
      }
    }

    /// <summary>
    /// Like AppendSimpleElement, but the type definition lists the components. Nested composites
    /// append their own definitions while this loop runs, so in the output they come before the
    /// outer type.
    /// </summary>
    private void AppendCompositeElement(StringBuilder sb, string indent, Bde composite, string[] nameOut) {
      string name = BLw.z(ApplyRenaming(useSchemaId && ((ewY)this).L(composite.g()) > 0 ? composite.g() : composite.k()));
      if (nameOut != null && nameOut.Length != 0) nameOut[0] = name;
      if (!(name.Length > 0)) return;
      sb.Append(indent + "<xs:element name=\"" + name + "\" type=\"" + name + "\" minOccurs=\"" + composite.S().ToString() + "\" maxOccurs=\"" + ElementMaxOccursText(composite) + "\" />\r\n");
      if (declaredTypes.IndexOf(name) < 0) {
        StringBuilder components = new StringBuilder();
        ArrayList seen = new ArrayList();
        string[] componentName = new string[1];

        // Components use the same de-duplication and choice rule as segment elements, always at a
        // fixed six-space indent inside the type.
        for (int index = 0; index < composite.a(); index++) {
          Bxo component = composite.F(index);
          StringBuilder componentXml = new StringBuilder();
         
          if (component.aM()) {
            AppendCompositeElement(componentXml, "      ", (Bde)component, componentName);
          } else {
            AppendSimpleElement(componentXml, "      ", (BNo)component, componentName);
          }

          if (componentName[0] == null || !(componentName[0].Length > 0)) {
            seen.Add(index);
          } else if (seen.IndexOf(componentName[0]) < 0) {
            components.Append(componentXml);
            seen.Add(componentName[0]);
          }
        }

        // The type is written only after all components are walked, which places nested
        // definitions first.
        typeDefinitions.M("  <xs:complexType name=\"");
        typeDefinitions.M(name);
        typeDefinitions.M("\">\r\n");
        typeDefinitions.M("    <xs:sequence>\r\n");

        if (seen.Count < composite.a()) {
          typeDefinitions.M("      <xs:choice maxOccurs=\"unbounded\">\r\n");
        }

        typeDefinitions.M(components.ToString());

        if (seen.Count < composite.a()) {
          typeDefinitions.M("      </xs:choice>\r\n");
        }

        typeDefinitions.M("    </xs:sequence>\r\n");
        typeDefinitions.M("    <xs:attribute name=\"");
        typeDefinitions.M("type");
        typeDefinitions.M("\" type=\"xs:string\" fixed=\"");
        typeDefinitions.M("Composite");
        typeDefinitions.M("\"/>\r\n");
        typeDefinitions.M("    <xs:attribute name=\"");
        typeDefinitions.M("desc");
        typeDefinitions.M("\" type=\"xs:string\"/>\r\n");
        typeDefinitions.M("  </xs:complexType>\r\n");
        declaredTypes.Add(name);
      }
    }

    /// <summary>
    /// Builds a candidate type from M() and Js(), the same two values SampleValue uses for its
    /// minimum and total length. When n() is true on the candidate the result is xs:string.
    /// Otherwise the candidate is added to simpleTypes only if no registered type matches it, and
    /// its own i() name is returned either way.
    /// </summary>
    private string GetSimpleTypeName(BNo element) {
      Bgg simpleType = new Bgg(element.M(), element.Js());
      if (!simpleType.n()) {
        for (int index = 0; index < simpleTypes.Count; index ++) {
          if (simpleType.M((Bgg)simpleTypes[index])) {
            return simpleType.i();
          }
        }

        simpleTypes.Add(simpleType);
        return simpleType.i();
      } else {
        return "xs:string";
      }
    }

    /// <summary>
    /// Builds a sample XML document from the last schema loaded. The interchange Meta needs
    /// includeMetaInSample and JL().JZ(). With AlwaysOutputFunctionalGroup set, a FunctionalGroup
    /// wrapper with its own Meta is added.
    /// </summary>
    private string GenerateXmlEdi() {
      BNu schemas = Jx();
      Bha schemaList = schemas.n();
      if (schemaList.Count == 0) {
        throw new ewr(1005, "No schema.");
      }

      // Only the last schema in the list is used.
      BKY schema = (BKY)schemaList[schemaList.Count - 1];
      BLe active = JL();
      active.fe(expandQualifierValues);
      BKC interchangeHeader = active.fW(active.g());
      BKC groupHeader = active.fW(active.t());

      StringBuilder sb = new StringBuilder();
      string step = "  ";
      string newline = "\r\n";

      sb.Append("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
      sb.Append(newline);
      sb.Append("<Interchange Delimiters=\"Delimiters1\" xmlns=\"" + xmlNamespace + "\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">");
      sb.Append(newline);

      if (includeMetaInSample && active.JZ()) {
        sb.Append(step);
        sb.Append("<Meta>");
        sb.Append(newline);
        WriteSampleSegment(sb, step + step, step, newline, interchangeHeader, true);
        sb.Append(step);
        sb.Append("</Meta>");
        sb.Append(newline);
      }

      if (alwaysOutputFunctionalGroup) {
        sb.Append(step);
        sb.Append("<FunctionalGroup>");
        sb.Append(newline);

        if (includeMetaInSample) {
          sb.Append(step + step);
          sb.Append("<Meta>");
          sb.Append(newline);
          WriteSampleSegment(sb, step + step + step, step, newline, groupHeader, true);
          sb.Append(step + step);
          sb.Append("</Meta>");
          sb.Append(newline);
        }
      }

      // TransactionSet is always indented two steps, whether or not a FunctionalGroup wrapper is
      // written.
      sb.Append(step + step);
      sb.Append("<TransactionSet>");
      sb.Append(newline);
      WriteSampleTransaction(sb, step + step + step, step, newline, schema);
      sb.Append(step + step);
      sb.Append("</TransactionSet>");
      sb.Append(newline);

      if (alwaysOutputFunctionalGroup) {
        sb.Append(step);
        sb.Append("</FunctionalGroup>");
        sb.Append(newline);
      }

      sb.Append("</Interchange>");

      return sb.ToString();
    }

    /// <summary>
    /// Reads a value from currentSegment by a path of up to four comma-separated indexes: element,
    /// repetition, component and subcomponent. "2" returns element 2, and "2,0,1" selects
    /// repetition 0 and returns component 1. Any index out of range, or a path with zero or more
    /// than four parts, returns null.
    /// </summary>
    private string GetFieldValue(string path) {
      Bgd segment = currentSegment;
      if (segment == null || !(segment.k() > 0)) return null;
      // ewa.Bo parses each part, and a negative result is treated as invalid.
      string[] parts = ewa.q(path, ",", true);
      if (parts.Length == 0 || parts.Length > 4) return null;
      int index = ewa.Bo(parts[0]);
      if (index < 0 || !(index < segment.k())) return null;
      Bdh element = segment.q(index);
      if (parts.Length == 1) return element.q();
      index = ewa.Bo(parts[1]);
      // Repetition 0 is accepted without checking BA(); any other repetition must be below BA().
      if (index < 0 || (index > 0 && !(index < element.BA()))) return null;
      // E selects the repetition on the element itself, so later reads of this element see the new
      // selection.
      element.E(index);
      if (parts.Length == 2) return element.q();
      index = ewa.Bo(parts[2]);
      if (index < 0 || !(index < element.BV())) return null;
      Bdi component = element.B(index);
      if (parts.Length == 3) return component.n();
      index = ewa.Bo(parts[3]);
      if (index < 0 || !(index < component.M())) return null;
      return component.k(index);
    }

    /// <summary>
    /// Writes one transaction element with its header in Meta and then its loops and segments,
    /// using the same item numbering as AppendTransactionType.
    /// </summary>
    private void WriteSampleTransaction(StringBuilder sb, string indent, string step, string newline, BKY schema) {
      sb.Append(indent);
      sb.Append("<" + BLM.Bm(schema) + " " + TypeAttribute("TransactionSet") + ">");
      sb.Append(newline);

      BKC header = (BKC)schema.D(0);
      sb.Append(indent + step);
      sb.Append("<Meta>");
      sb.Append(newline);
      WriteSampleSegment(sb, indent + step + step, step, newline, header, true);
      sb.Append(indent + step);
      sb.Append("</Meta>");
      sb.Append(newline);
      for (int index = 1; index < schema.E(); index ++) {
        BNf item = schema.D(index);
        // An item of kind 3 with children is replaced by its first child, so the sample shows a
        // single option.
        if (item.P() == 3 && item.E() > 0) {
          item = item.D(0);
        }

        if (item.P() == 2) {
          WriteSampleLoop(sb, indent + step, step, newline, (BNS)item);
        } else if (item.P() == 1) {
          WriteSampleSegment(sb, indent + step, step, newline, (BKC)item, false);
        }
      }

      sb.Append(indent);
      sb.Append("</" + BLM.Bm(schema) + ">");
      sb.Append(newline);
    }

    private void WriteSampleLoop(StringBuilder sb, string indent, string step, string newline, BNS loop) {
      if (loop.g()) return;
      sb.Append(indent);
      sb.Append("<" + loop.u() + " " + TypeAttribute("Loop") + ">");
      sb.Append(newline);
      for (int index = 0; index < loop.E(); index ++) {
        BNf item = loop.D(index);
        if (item.P() == 3 && item.E() > 0) {
          item = item.D(0);
        }

        if (item.P() == 2) {
          WriteSampleLoop(sb, indent + step, step, newline, (BNS)item);
        } else if (item.P() == 1) {
          WriteSampleSegment(sb, indent + step, step, newline, (BKC)item, false);
        }
      }

      sb.Append(indent);
      sb.Append("</" + loop.u() + ">");
      sb.Append(newline);
    }

    /// <summary>
    /// Writes a segment's sample. elementsOnly leaves out the segment's own tags, as the Meta
    /// blocks need.
    /// </summary>
    private void WriteSampleSegment(StringBuilder sb, string indent, string step, string newline, BKC segment, bool elementsOnly) {
      // With footers off, a segment whose u() value is accepted by the active side's M is left
      // out.
      if (!includeFooters && JL().M(segment.u())) return;

      string elementIndent = elementsOnly ? indent : indent + step;

      if (!elementsOnly) {
        sb.Append(indent);
        sb.Append("<" + segment.JO() + " " + TypeAttribute("Segment") + ">");
        sb.Append(newline);
      }

      for (int index = 0; index < segment.n(); index ++) {
        Bxo element = segment.u(index);
        if (element.fZ() == 1) {
          WriteSampleElement(sb, elementIndent, step, newline, (BNo)element);
        } else if (element.fZ() == 2) {
          WriteSampleComposite(sb, elementIndent, step, newline, (Bde)element);
        }
      }

      if (!elementsOnly) {
        sb.Append(indent);
        sb.Append("</" + segment.JO() + ">");
        sb.Append(newline);
      }
    }

    /// <summary>
    /// Writes a sample element named by the same rule as AppendSimpleElement; an empty name writes
    /// nothing.
    /// </summary>
    private void WriteSampleElement(StringBuilder sb, string indent, string step, string newline, BNo element) {
      string name = BLw.z(ApplyRenaming(useSchemaId && ((ewY)this).L(element.g()) > 0 ? element.g() : element.k()));
      if (!(name.Length > 0)) return;

      string value = SampleValue(element);
      // xsi:nil="false" is added only for nillable elements with a value, and only when
      // IncludeNullAttr is set.
      bool markNotNull = includeNullAttrInSample && NillableAttribute(element).Length > 0;

      if (value.Length > 0) {
        sb.Append(indent);
        // An empty desc attribute is added only when base.n() is zero.
        sb.Append("<" + name + (base.n() == 0 ? " desc=\"\"" : "") + (markNotNull ? " xsi:nil=\"false\"" : "") + ">");
        sb.Append(value);
        sb.Append("</" + name + ">");
      } else {
        sb.Append(indent);
        sb.Append("<" + name + (base.n() == 0 ? " desc=\"\"" : "") + "/>");
      }

      sb.Append(newline);
    }

    /// <summary>
    /// Writes a composite and recurses into its components, each one step deeper.
    /// </summary>
    private void WriteSampleComposite(StringBuilder sb, string indent, string step, string newline, Bde composite) {
      string name = BLw.z(ApplyRenaming(useSchemaId && ((ewY)this).L(composite.g()) > 0 ? composite.g() : composite.k()));
      if (!(name.Length > 0)) return;

      sb.Append(indent);
      sb.Append("<" + name + " " + TypeAttribute("Composite") + (base.n() == 0 ? " desc=\"\"" : "") + ">");
      sb.Append(newline);

      for (int index = 0; index < composite.a(); index ++) {
        Bxo component = composite.F(index);
        if (component.aM()) {
          WriteSampleComposite(sb, indent + step, step, newline, (Bde)component);
        } else {
          WriteSampleElement(sb, indent + step, step, newline, (BNo)component);
        }
      }

      sb.Append(indent);
      sb.Append("</" + name + ">");
      sb.Append(newline);
    }

    private string TypeAttribute(string type) {
      return "type=\"" + type + "\"";
    }

    /// <summary>
    /// Builds a placeholder of M() lowercase x's followed by up to Js() total characters as
    /// uppercase X's. For M=2 and Js=5 the result is "xxXXX". A gap of 128 or more is shortened:
    /// M=1 and Js=300 give "x" followed by 16 X's and "....(299)".
    /// </summary>
    private string SampleValue(BNo element) {
      StringBuilder value = new StringBuilder();
      for (int index = 0; index < element.M(); index ++) value.Append("x");
      if (element.Js() - element.M() < 128) {
        for (int index = element.M(); index < element.Js(); index ++) value.Append("X");
      } else {
        value.Append("XXXXXXXXXXXXXXXX....(").Append(element.Js() - element.M()).Append(")");
      }

      // Expanded qualifier elements wrap the placeholder in Code and add an empty Value, matching
      // the mixed type in the schema.
      if (expandQualifierValues && element.S()) {
        return "<Code>" + value.ToString() + "</Code><Value/>";
      } else {
        return value.ToString();
      }
    }

    /// <summary>
    /// Interchange start: sets bit 1 and copies R() from an EDI side reporting Jd() 1 to an XML (2)
    /// or JSON (6) writer side. In the opposite direction it copies P() or ps() from the reader
    /// side to the EDI writer. Then it raises the start event and writes the header.
    /// </summary>
    public void xO(Bgd segment) {
      currentSegment = segment;
      openStructures |= 1;
      BLe target = writer.JL();
      BLe source = JL();
      string controlNumber;
      if (source.Jd() == 1) {
        Bxr edifact = (Bxr)source;
        if (target.Jd() == 2) {
          BLM xmlSide = (BLM)target;
          xmlSide.BA(edifact.R());
        } else if (target.Jd() == 6) {
          Bxz jsonSide = (Bxz)target;
          jsonSide.F(edifact.R());
        }
      } else if (target.Jd() == 1) {
        Bxr edifact = (Bxr)target;
        if (source.Jd() == 2) {
          BLM xmlSide = (BLM)source;
          edifact.n(xmlSide.P());
        } else if (source.Jd() == 6) {
          Bxz jsonSide = (Bxz)source;
          edifact.n(jsonSide.ps());
        }
      }

      // The control number comes from the reader side, and the event carries reader.z() as the
      // segment text.
      controlNumber = source.xZ(segment);
      M(segment.S(), controlNumber, reader.z());
      HandleStartInterchange(segment);
    }

    /// <summary>
    /// Interchange end. When AlwaysOutputFunctionalGroup opened a group that is still open, it is
    /// closed first with an empty control number and count 0, so the group ends before the
    /// interchange.
    /// </summary>
    public void xv(Bgd segment) {
      BLe active = JL();
      if (alwaysOutputFunctionalGroup && ((openStructures & 2) != 0)) {
        openStructures &= ~2;
        i(active.S(), "", 0, "");
        writer.wT(false);
      }

      currentSegment = segment;
      openStructures &= ~1;

      string controlNumber = "";
      try {
        controlNumber = active.fN(segment);
      } catch (ewr) {
        I(10, "IX End Control Number is missing.", segment.P(), segment.S(), "000", "8", "1", (segment.k() + 1), segment.z((segment.k() + 1)), segment.wj((segment.k() + 1)));
      }

      n(segment.S(), controlNumber, reader.z());
      HandleEndInterchange(segment);
    }

    /// <summary>
    /// Group start: sets bit 2, raises the start event with the control number from fs, and writes
    /// the header elements.
    /// </summary>
    public void xU(Bgd segment) {
      currentSegment = segment;
      openStructures |= 2;
      BLe active = JL();
      string controlNumber = active.fs(segment);
      R(segment.S(), controlNumber, reader.z());
      HandleStartGroup(segment);
    }

    /// <summary>
    /// Group end: clears bit 2 and raises the end event with the count read from the trailer's
    /// first element. A missing control number gives warning 10, as for the interchange.
    /// </summary>
    public void xd(Bgd segment) {
      currentSegment = segment;
      openStructures &= ~2;
      BLe active = JL();

      string controlNumber = "";
      try {
        controlNumber = active.fN(segment);
      } catch (ewr) {
        I(10, "GS End Control Number is missing.", segment.P(), segment.S(), "000", "8", "1", (segment.k() + 1), segment.z((segment.k() + 1)), segment.wj((segment.k() + 1)));
      }

      i(segment.S(), controlNumber, GetTrailerCount(segment), reader.z());
      HandleEndGroup(segment);
    }

    /// <summary>
    /// Transaction start. When AlwaysOutputFunctionalGroup is set and no group is open, a group is
    /// opened first with the side's t() tag and an empty control number, and writer.wT(true) is
    /// called; xv closes it later.
    /// </summary>
    public void xG(Bgd segment) {
      BLe active = JL();
      if (alwaysOutputFunctionalGroup && ((openStructures & 2) == 0)) {
        openStructures |= 2;
        R(active.t(), "", "");
        writer.wT(true);
      }

      currentSegment = segment;
      openStructures |= 4;

      string controlNumber;
      string code;
      // For UNH segments, writer.n receives component 3 of element 1 when that element has at
      // least four components, and otherwise "".
      if ("UNH".Equals(segment.S())) {
        writer.n("");
        if (segment.k() >= 2) {
          Bdh messageId = segment.q(1);
          if (messageId.BV() >= 4) {
            Bdi component = messageId.B(3);
            writer.n(component.n());
          }
        }
      }

      // The control number and code are read before the event, and the writer starts the
      // transaction only after the event is raised.
      controlNumber = active.fc(segment);
      code = active.fb(segment);
      D(segment.S(), controlNumber, code, reader.z());
      
      HandleStartTransaction(segment);
    }

    /// <summary>
    /// Transaction end: clears bit 4 and raises the end event with the trailer count, treating a
    /// missing control number the same way as the other end callbacks.
    /// </summary>
    public void xr(Bgd segment) {
      currentSegment = segment;
      openStructures &= ~4;

      BLe active = JL();

      string controlNumber = "";
      try {
        controlNumber = active.fN(segment);
      } catch (ewr) {
        I(10, "TX End Control Number is missing.", segment.P(), segment.S(), "000", "8", "1", (segment.k() + 1), segment.z((segment.k() + 1)), segment.wj((segment.k() + 1)));
      }

      k(segment.S(), controlNumber, GetTrailerCount(segment), reader.z());
      HandleEndTransaction(segment);
    }

    /// <summary>
    /// The name is pushed after the writer opens the loop, so segment paths inside the loop include
    /// it.
    /// </summary>
    public void xx(string name) {
      et(name);
      HandleStartLoop(name);
      loopPath.Add(name);
    }

    /// <summary>
    /// Pops the innermost loop name after the writer closes the loop, keeping loopPath in step with
    /// xx.
    /// </summary>
    public void JT() {
      oQ();
      HandleEndLoop();
      loopPath.RemoveAt(loopPath.Count - 1);
    }

    /// <summary>
    /// Raises the segment event with the tag, t(), D() and the reader's text, then writes the
    /// segment.
    /// </summary>
    public void xf(Bgd segment) {
      currentSegment = segment;
      n(segment.S(), segment.t(), segment.D(), reader.z());
      HandleSegment(segment);
    }

    public void xJ(string value) {
    }

    public void xp(Bgd segment) {
    }

    /// <summary>
    /// Looks up the schema by name; if it is missing, raises the resolve event with the name and
    /// base.L() so the owner can load it, then looks it up again. The reader receives the result
    /// even when it is still null.
    /// </summary>
    public void FireResolveSchema(BLe source, string name) {
      BKY schema = k(name);
      if (schema == null) {
        FireResolveSchema(name, base.L());
        schema = k(name);
      }

      reader.H(schema);
    }

    /// <summary>
    /// Writer output goes directly to outputStream when one is set; otherwise it is decoded with
    /// writer.M() and appended to outputData. A failed stream write becomes error 1000.
    /// </summary>
    public void FireOutput(byte[] data) {
      if (outputStream != null) {
        try {
          outputStream.vK(data);
        } catch (Exception) {
          throw new ewr(1000, "Failed to write output data to output stream.");
        }
      } else outputData.M(ewa.Uv(data, writer.M()));
    }

    /// <summary>
    /// Errors are forwarded only when an owner exists; otherwise they are dropped.
    /// </summary>
    public override void FireError(int code, string message) {
      if (owner != null) {
        owner.FireError(code, message);
      }
    }

    public virtual void FireResolveSchema(string name, string version) {
      if (owner != null) {
        owner.FireResolveSchema(name, version);
      }
    }

    /// <summary>
    /// Forwards warnings to owner, dropping the component position and offset.
    /// </summary>
    public override void y(int code, string message, int segmentNumber, string segmentTag, string technicalCode, string segmentCode, string elementCode, int elementPosition, int componentPosition, int offset) {
      if (owner != null) {
        owner.FireWarning(code, message, segmentNumber, segmentTag, technicalCode, segmentCode, elementCode, elementPosition);
      }
    }

    /// <summary>
    /// Forwards with "000" as the technical code.
    /// </summary>
    public virtual void FireWarning(int code, string message, int segmentNumber, string segmentTag, string segmentCode, string elementCode, int elementPosition) {
      if (owner != null) {
        owner.FireWarning(code, message, segmentNumber, segmentTag, "000", segmentCode, elementCode, elementPosition);
      }
    }

    /// <summary>
    /// M, R, D, et, oQ, k, i and n forward the structure and segment events to owner, and do
    /// nothing when there is no owner.
    /// </summary>
    public virtual void M(string tag, string controlNumber, string segment) {
      if (owner != null) {
        owner.FireStartInterchange(tag, controlNumber, segment);
      }
    }

    public virtual void R(string tag, string controlNumber, string segment) {
      if (owner != null) {
        owner.FireStartFunctionalGroup(tag, controlNumber, segment);
      }
    }

    public virtual void D(string tag, string controlNumber, string code, string segment) {
      if (owner != null) {
        owner.FireStartTransaction(tag, controlNumber, code, segment);
      }
    }

    public virtual void et(string name) {
      if (owner != null) {
        owner.FireStartLoop(name);
      }
    }

    public virtual void oQ() {
      if (owner != null) {
        owner.FireEndLoop();
      }
    }

    public virtual void k(string tag, string controlNumber, int count, string segment) {
      if (owner != null) {
        owner.FireEndTransaction(tag, controlNumber, count, segment);
      }
    }

    public virtual void i(string tag, string controlNumber, int count, string segment) {
      if (owner != null) {
        owner.FireEndFunctionalGroup(tag, controlNumber, count, segment);
      }
    }

    public virtual void n(string tag, string controlNumber, string segment) {
      if (owner != null) {
        owner.FireEndInterchange(tag, controlNumber, segment);
      }
    }

    public virtual void n(string tag, string name, string loopName, string segment) {
      if (owner != null) {
        owner.FireSegment(tag, name, loopName, segment);
      }
    }
  }
}
