using System.Text;
// Joined: ElementValue is Bdi and ElementContainer is BdN, the names their callers use.
using ElementValue = alviVia.Bdi;
using ElementContainer = alviVia.BdN;

namespace alviVia {
/// <summary>
/// Keeps a party as a role string plus two lists indexed in step: the id at position i pairs with
/// the type at position i, as AddId and the three-argument constructor add one of each.
/// </summary>
internal sealed class PartyInfo : ede {
    private Bha partyIds = new Bha();
    private Bha partyIdTypes = new Bha();
    private string role = "";
    public PartyInfo() {
    }
    /// <summary>
    /// The role becomes a fixed namespace prefix followed by initiator or responder. The id lists
    /// stay empty, so GetId and GetIdType return empty strings until an id is added.
    /// </summary>
    public PartyInfo(bool initiator) {
        this.role = "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/";
        this.role += initiator ? "initiator" : "responder";
    }
    public PartyInfo(string id, string role): this(id, role, "") {
    }
    public PartyInfo(string id, string role, string idType) {
        // The lists are new and empty here, so each ends up holding exactly one entry. When the
        // two-argument constructor delegates, that type entry is "".
        this.partyIds.Clear();
        this.partyIds.Add(id);
        this.role = role;
        this.partyIdTypes.Clear();
        this.partyIdTypes.Add(idType);
    }
    public string GetId() {
        if (this.partyIds.Count > 0) {
            return (string)(this.partyIds[0]);
        }
        return "";
    }
    /// <summary>
    /// Replaces the whole id list with this single id, but the type list is left as it is, so a
    /// type stored earlier at position 0 still pairs with it.
    /// </summary>
    public void SetId(string id) {
        this.partyIds.Clear();
        this.partyIds.Add(id);
    }
    public void AddId(string id, string idType) {
        this.partyIds.Add(id);
        this.partyIdTypes.Add(idType);
    }
    public string GetIdType() {
        if (this.partyIdTypes.Count > 0) {
            return (string)(this.partyIdTypes[0]);
        }
        return "";
    }
    /// <summary>
    /// Mirror of SetId for types: only the type list is reset to one entry, and the ids keep their
    /// current contents.
    /// </summary>
    public void SetIdType(string idType) {
        this.partyIdTypes.Clear();
        this.partyIdTypes.Add(idType);
    }
    public string GetRole() {
        return this.role;
    }
    public void SetRole(string role) {
        this.role = role;
    }
    public int GetIdCount() {
        return this.partyIds.Count;
    }
    /// <summary>
    /// Applies j with the same index to both lists, matching how AddId appends to both. Unlike the
    /// getters and setters below, this passes the index on without a range check.
    /// </summary>
    public void RemoveId(int index) {
        this.partyIds.j(index);
        this.partyIdTypes.j(index);
    }
    /// <summary>
    /// An out-of-range index, negative ones included, yields an empty string rather than an
    /// exception. The At setters likewise ignore such indexes, so they can only overwrite entries,
    /// never append them.
    /// </summary>
    public string GetIdAt(int index) {
        if (index >= 0 && index < this.partyIds.Count) {
            return (string)(this.partyIds[index]);
        }
        return "";
    }
    public void SetIdAt(int index, string id) {
        if (index >= 0 && index < this.partyIds.Count) {
            this.partyIds.o(id, index);
        }
    }
    public string GetIdTypeAt(int index) {
        if (index >= 0 && index < this.partyIdTypes.Count) {
            return (string)(this.partyIdTypes[index]);
        }
        return "";
    }
    public void SetIdTypeAt(int index, string idType) {
        if (index >= 0 && index < this.partyIdTypes.Count) {
            this.partyIdTypes.o(idType, index);
        }
    }
    /// <summary>
    /// Leaves an empty role, as the default constructor does, not the initiator or responder prefix
    /// set by the bool constructor.
    /// </summary>
    public void Reset() {
        this.partyIds.Clear();
        this.partyIdTypes.Clear();
        this.role = "";
    }
}
internal sealed class MessageProperty : ede {
    private string name = "";
    private string value = "";
    private string type = "";
    public MessageProperty() {
    }
    public MessageProperty(string name, string value): this(name, value, "") {
    }
    public MessageProperty(string name, string value, string type) {
        this.name = name;
        this.value = value;
        this.type = type;
    }
    public string GetName() {
        return this.name;
    }
    public void SetName(string name) {
        this.name = name;
    }
    public string GetPropertyType() {
        return this.type;
    }
    public void SetPropertyType(string type) {
        this.type = type;
    }
    public string GetValue() {
        return this.value;
    }
    public void SetValue(string value) {
        this.value = value;
    }
    /// <summary>
    /// Example: type T, name N and value V give {[T]N=V}; with an empty type the result is {[]N=V}.
    /// </summary>
    public override string ToString() {
        return "{[" + this.type + "]" + this.name + "=" + this.value + "}";
    }
}
internal sealed class NamedValue : ede {
    private string value = "";
    private string name = "";
    public NamedValue() {
    }
    public NamedValue(string name, string value) {
        this.name = name;
        this.value = value;
    }
    public string GetValue() {
        return this.value;
    }
    public string GetName() {
        return this.name;
    }
    public void SetValue(string value) {
        this.value = value;
    }
    public void SetName(string name) {
        this.name = name;
    }
    public void Clear() {
        this.value = "";
        this.name = "";
    }
    /// <summary>
    /// Both fields must pass ewa.lP for the pair to count as empty, so a name without a value is
    /// not empty.
    /// </summary>
    public bool IsEmpty() {
        return ewa.lP(this.value) && ewa.lP(this.name);
    }
}
/// <summary>
/// Exposes members of the base class exv under readable names; each accessor below forwards to
/// exactly one base call.
/// </summary>
internal sealed class MimePart : exv {
    public MimePart(bool flag, exY owner): base(flag, owner) {
    }
    public MimePart(): this("", "", "") {
    }
    public MimePart(string data): this(data, "", "") {
    }
    public MimePart(string data, string contentType): this(data, contentType, "") {
    }
    /// <summary>
    /// Data always goes through vQ and the file name through L. The content type goes to i only
    /// when it is non-empty, so the shorter constructors, which pass "", leave the base class's
    /// content type untouched.
    /// </summary>
    public MimePart(string data, string contentType, string fileName) {
        this.vQ(data);
        if (contentType.Length > 0) {
            this.i(contentType);
        }
        this.L(fileName);
    }
    public byte[] GetData() {
        return this.ca();
    }
    public BSi GetInputStream() {
        return this.hh();
    }
    public BSi GetOutputStream() {
        return this.hn();
    }
    public void SetData(byte[] data) {
        this.gg(data);
    }
    public void SetData(byte[] data, int offset, int length) {
        this.Y(data, offset, length);
    }
    public void SetInputStream(BSi stream) {
        this.gb(stream);
    }
    public void SetOutputStream(BSi stream) {
        this.gd(stream);
    }
}
internal class EdiTranslatorBase : egJ, BNJ {
    private int ediStandard = 0;
    private int schemaFormat = 0;
    private int strictSchemaValidation = 1;
    private string xsdLoopIdentifier = "Loop";
    private string xsdRootElement = "";
    private string schemaVersion = "";
    private string schemaType = "";
    private string schemaDictionaryFile = "";
    private bool isa11IsRepetitionSeparator = true;
    private bool allowSpaceComponentDelimiter = true;
    private bool checkIsaQualifiers = true;
    private bool allowGs6DigitsDate = false;
    private bool outputCommentsToJson = true;
    private string jsonElementPrefix = "";
    private int useXmlComments = 0;
    private BNu schemas = new BNu();
    /// <summary>
    /// Starts as a BKo built with its default constructor, so the flag fields below are not applied
    /// to it until SetEdiStandard runs.
    /// </summary>
    private BLe parser = new BKo();
    public EdiTranslatorBase(object owner): base(owner) {
    }
    public string GetParserDescription() {
        return this.parser.JJ();
    }

    public int GetEdiStandard() {
        return this.ediStandard;
    }

    /// <summary>
    /// Replaces the parser outright, so delimiters and any other state held by the old parser are
    /// dropped; each case seeds the new parser from the current flag fields. A value with no case
    /// updates ediStandard but keeps the previous parser.
    /// </summary>
    public virtual void SetEdiStandard(int standard) {
        this.ediStandard = standard;
        switch (this.ediStandard) {
            case 0:
                {
                    // Standard 0 is the only case that receives allowGs6DigitsDate. Standards 0, 2
                    // and 6 all take the repetition and space-delimiter flags.
                    this.parser = new BKo(this.isa11IsRepetitionSeparator);
                    ((BKo)this.parser).o(this.allowSpaceComponentDelimiter);
                    this.parser.fe(this.checkIsaQualifiers);
                    ((BKo)this.parser).a(this.allowGs6DigitsDate);
                    break;
                }
            case 7:
                {
                    this.parser = new Bxv();
                    break;
                }
            case 1:
                {
                    this.parser = new Bxr();
                    this.parser.fe(this.checkIsaQualifiers);
                    break;
                }
            case 2:
                {
                    this.parser = new BLM(this.isa11IsRepetitionSeparator);
                    ((BLM)this.parser).V(this.allowSpaceComponentDelimiter);
                    this.parser.fe(this.checkIsaQualifiers);
                    break;
                }
            case 3:
                {
                    this.parser = new BKf();
                    break;
                }
            case 4:
                {
                    this.parser = new BKq();
                    break;
                }
            case 5:
                {
                    this.parser = new BLt();
                    break;
                }
            case 6:
                {
                    // jsonElementPrefix and outputCommentsToJson reach the parser only here. Their
                    // setters store the field without touching a live parser, so a change takes
                    // effect on the next SetEdiStandard(6).
                    this.parser = new Bxz();
                    ((Bxz)this.parser).E(this.isa11IsRepetitionSeparator);
                    ((Bxz)this.parser).S(this.allowSpaceComponentDelimiter);
                    ((Bxz)this.parser).n(this.jsonElementPrefix);
                    ((Bxz)this.parser).a(this.outputCommentsToJson);
                    this.parser.fe(this.checkIsaQualifiers);
                    break;
                }
        }
    }

    public int GetSchemaFormat() {
        return this.schemaFormat;
    }

    public void SetSchemaFormat(int format) {
        this.schemaFormat = format;
    }

    public int GetStrictSchemaValidation() {
        return this.strictSchemaValidation;
    }

    public void SetStrictSchemaValidation(int mode) {
        this.strictSchemaValidation = mode;
    }

    public bool GetIsa11IsRepetitionSeparator() {
        return this.isa11IsRepetitionSeparator;
    }

    public void SetIsa11IsRepetitionSeparator(bool enabled) {
        // The casts rely on the parser type that SetEdiStandard installs for each standard.
        // Standards other than 0, 2 and 6 only record the flag for a later rebuild.
        this.isa11IsRepetitionSeparator = enabled;
        if (this.ediStandard == 0) {
            BKo x12Parser = (BKo)this.parser;
            x12Parser.u(enabled);
        }
        if (this.ediStandard == 2) {
            BLM otherParser = (BLM)this.parser;
            otherParser.o(enabled);
        }
        if (this.ediStandard == 6) {
            Bxz jsonParser = (Bxz)this.parser;
            jsonParser.E(enabled);
        }
    }

    public bool GetAllowSpaceComponentDelimiter() {
        return this.allowSpaceComponentDelimiter;
    }

    /// <summary>
    /// Same pattern as SetIsa11IsRepetitionSeparator, but the method name differs per parser class:
    /// o for BKo, V for BLM and S for Bxz.
    /// </summary>
    public void SetAllowSpaceComponentDelimiter(bool enabled) {
        this.allowSpaceComponentDelimiter = enabled;
        if (this.ediStandard == 0) {
            BKo x12Parser = (BKo)this.parser;
            x12Parser.o(enabled);
        }
        if (this.ediStandard == 2) {
            BLM otherParser = (BLM)this.parser;
            otherParser.V(enabled);
        }
        if (this.ediStandard == 6) {
            Bxz jsonParser = (Bxz)this.parser;
            jsonParser.S(enabled);
        }
    }

    public string GetJsonElementPrefix() {
        return this.jsonElementPrefix;
    }

    public void SetJsonElementPrefix(string prefix) {
        this.jsonElementPrefix = prefix;
    }

    public bool GetCheckIsaQualifiers() {
        return this.checkIsaQualifiers;
    }

    public virtual void SetCheckIsaQualifiers(bool enabled) {
        this.checkIsaQualifiers = enabled;
        // fe is called only when the parser's w() differs from the new flag, which skips redundant
        // updates; the null check covers a missing parser.
        if (this.parser != null && !(this.parser.w() == this.checkIsaQualifiers)) {
            this.parser.fe(this.checkIsaQualifiers);
        }
    }

    public bool GetAllowGs6DigitsDate() {
        return this.allowGs6DigitsDate;
    }

    public void SetAllowGs6DigitsDate(bool enabled) {
        this.allowGs6DigitsDate = enabled;
        // Only standard 0 receives this flag, matching what SetEdiStandard does.
        if (this.ediStandard == 0 && this.parser != null) {
            ((BKo)this.parser).a(this.allowGs6DigitsDate);
        }
    }

    public int GetUseXmlComments() {
        return this.useXmlComments;
    }

    public void SetUseXmlComments(int mode) {
        this.useXmlComments = mode;
    }

    public bool GetOutputCommentsToJson() {
        return this.outputCommentsToJson;
    }

    public void SetOutputCommentsToJson(bool enabled) {
        this.outputCommentsToJson = enabled;
    }

    public BNu GetSchemas() {
        return this.schemas;
    }

    public virtual void SetSchemas(BNu schemas) {
        this.schemas = schemas;
    }

    /// <summary>
    /// Delimiters live in the parser, so building a new one in SetEdiStandard discards any
    /// delimiters set here. Call SetDelimiters after choosing the standard.
    /// </summary>
    protected internal Bxa GetDelimiters() {
        return this.parser.B();
    }

    protected internal void SetDelimiters(Bxa delimiters) {
        this.parser.fy(delimiters);
    }

    protected internal BLe GetParser() {
        return this.parser;
    }

    /// <summary>
    /// The five schema settings are pushed into schemas right before the load. A setting therefore
    /// has to be in place, for example through TO, before LoadSchema for this load to use it.
    /// </summary>
    public virtual void LoadSchema(string fileName) {
        this.schemas.S(this.xsdLoopIdentifier);
        this.schemas.j(this.xsdRootElement);
        this.schemas.Y(this.schemaVersion);
        this.schemas.F(this.schemaType);
        this.schemas.o(this.schemaDictionaryFile);
        this.schemas.j(fileName, this.schemaFormat);
    }

    /// <summary>
    /// Uses a fresh BMv that carries only the loop identifier and root element, not the version,
    /// type or dictionary settings, and leaves the loaded schemas untouched. The writer of the
    /// converted schema saves it to outputFile.
    /// </summary>
    public void ConvertSchema(string fileName, string outputFile) {
        BMv converter = new BMv();
        converter.D(this.xsdLoopIdentifier);
        converter.w(this.xsdRootElement);
        BKY schema = converter.F(fileName);
        eix writer = schema.k();
        writer.GQ(outputFile);
    }

    public string PrintSchemas() {
        return this.DescribeSchemas();
    }

    /// <summary>
    /// Stream version of LoadSchema(string): it pushes the same settings in the same order, then
    /// loads through k instead of j.
    /// </summary>
    public virtual void LoadSchema(BSi stream) {
        this.schemas.S(this.xsdLoopIdentifier);
        this.schemas.j(this.xsdRootElement);
        this.schemas.Y(this.schemaVersion);
        this.schemas.F(this.schemaType);
        this.schemas.o(this.schemaDictionaryFile);
        this.schemas.k(stream, this.schemaFormat);
    }

    /// <summary>
    /// Dispatches named settings. For each recognised name, setting.Or() selects a read that
    /// returns the current value as text; otherwise the value carried by setting is stored and ""
    /// is returned. Booleans read back as True or False, and names not matched here go to base.TO.
    /// </summary>
    protected internal override string TO(ewq setting) {
        if (setting.S("XsdLoopIdentifier")) {
            if (setting.Or()) {
                return this.xsdLoopIdentifier;
            }
            this.xsdLoopIdentifier = setting.Of();
        }
        else
        if (setting.S("XsdRootElement")) {
            if (setting.Or()) {
                return this.xsdRootElement;
            }
            this.xsdRootElement = setting.Of();
        }
        else
        if (setting.S("ISA11IsRepetitionSeparator")) {
            if (setting.Or()) {
                return this.GetIsa11IsRepetitionSeparator().ToString() ?? "";
            }
            this.SetIsa11IsRepetitionSeparator(setting.Op());
        }
        else
        if (setting.S("AllowSpaceCharAsComponentDelimiter")) {
            if (setting.Or()) {
                return this.GetAllowSpaceComponentDelimiter().ToString() ?? "";
            }
            this.SetAllowSpaceComponentDelimiter(setting.Op());
        }
        else
        if (setting.S("CheckISAQualifiers")) {
            if (setting.Or()) {
                return this.GetCheckIsaQualifiers().ToString() ?? "";
            }
            this.SetCheckIsaQualifiers(setting.Op());
        }
        else
        if (setting.S("X12AllowGS6DigitsDate")) {
            if (setting.Or()) {
                return this.GetAllowGs6DigitsDate().ToString() ?? "";
            }
            this.SetAllowGs6DigitsDate(setting.Op());
        }
        else {
            // printSchemas only answers reads. A write of it matches nothing in the chain below
            // and ends in base.TO, as does a read of AddSchemaFilename.
            if (setting.S("printSchemas") && setting.Or()) {
                return this.DescribeSchemas();
            }
            if (setting.S("SchemaVersion")) {
                if (setting.Or()) {
                    return this.schemaVersion;
                }
                this.schemaVersion = setting.Of();
            }
            else
            if (setting.S("SchemaType")) {
                if (setting.Or()) {
                    return this.schemaType;
                }
                this.schemaType = setting.Of();
            }
            else
            if (setting.S("SchemaDictionaryFile")) {
                if (setting.Or()) {
                    return this.schemaDictionaryFile;
                }
                this.schemaDictionaryFile = setting.Of();
            }
            else
            if (setting.S("AddSchemaFilename") && !setting.Or()) {
                // Write-only: each call adds one schema file name through schemas.V, so repeated
                // writes accumulate names.
                this.schemas.V(setting.Of());
            }
            else
            if (setting.S("UseXMLComments")) {
                if (setting.Or()) {
                    // Mode 2 also reads back as False, because only 1 maps to True.
                    return this.GetUseXmlComments() == 1 ? "True" : "False";
                }
                // The literal 2 is taken as an integer mode through Oh. Any other text is read as
                // a boolean, so true stores 1 and false stores 0.
                if (setting.Of().Trim().Equals(2.ToString() ?? "")) {
                    this.SetUseXmlComments(setting.Oh());
                }
                else {
                    this.SetUseXmlComments(setting.Op() ? 1 : 0);
                }
            }
            else
            if (setting.S("OutputCommentsToJSON")) {
                if (setting.Or()) {
                    return this.GetOutputCommentsToJson().ToString() ?? "";
                }
                this.SetOutputCommentsToJson(setting.Op());
            }
            else
            if (setting.S("StrictSchemaValidation")) {
                if (setting.Or()) {
                    return this.GetStrictSchemaValidation().ToString() ?? "";
                }
                // The text goes through ParseStrictSchemaValidation rather than Oh, so both words
                // and digits are accepted.
                this.ParseStrictSchemaValidation(setting.Of());
            }
            else
            if (setting.S("EDIStandard")) {
                if (setting.Or()) {
                    return this.GetEdiStandard().ToString() ?? "";
                }
                this.SetEdiStandard(setting.Oh());
            }
            else
            if (setting.S("CacheJSONSchemas")) {
                if (setting.Or()) {
                    // BNt.I is static, so this flag is shared by every translator instance rather
                    // than held per object.
                    return BNt.I.ToString() ?? "";
                }
                BNt.I = setting.Op();
                // Turning caching off also empties the existing cache through BNt.t.
                if (!setting.Op()) {
                    BNt.t();
                }
            }
            else
            if (setting.S("ClearSchemaCache")) {
                // Clears the cache on both reads and writes, and returns "" either way.
                BNt.t();
            }
            else
            if (setting.S("JSONElementPrefix")) {
                if (setting.Or()) {
                    return this.GetJsonElementPrefix() ?? "";
                }
                this.SetJsonElementPrefix(setting.Of());
            }
            else {
                return base.TO(setting);
            }
        }
        return "";
    }

    /// <summary>
    /// Error callback from BNJ, invoked during Bdi validation. Mode 1 forwards every argument to
    /// FireWarning, mode 2 throws ewr with code 1099 carrying only the message, and mode 0 drops
    /// the error.
    /// </summary>
    public void I(int code, string message, int segmentIndex, string segmentTag, string loopCode, string errorType, string level, int elementPosition, int componentPosition, int repetition) {
        if (this.GetStrictSchemaValidation() == 1) {
            this.FireWarning(code, message, segmentIndex, segmentTag, loopCode, errorType, level, elementPosition, componentPosition, repetition);
        }
        else
        if (this.GetStrictSchemaValidation() == 2) {
            throw new ewr(1099, message);
        }
    }

    /// <summary>
    /// Does nothing in this class, so mode 1 has a visible effect only where an override exists.
    /// </summary>
    public virtual void FireWarning(int code, string message, int segmentIndex, string segmentTag, string loopCode, string errorType, string level, int elementPosition, int componentPosition, int repetition) {
    }

    /// <summary>
    /// Builds the text for PrintSchemas and the printSchemas read. Each BKY gets its u() heading
    /// followed by its BNf nodes at indent 2, with a dashed line between schemas. Example: heading
    /// H with node A holding child B gives H, then two spaces and A[...], then four spaces and
    /// B[...], each ending in CRLF.
    /// </summary>
    private string DescribeSchemas() {
        StringBuilder output = new StringBuilder();
        Bha loaded = this.schemas.n();
        for (int schemaIndex = 0; schemaIndex < loaded.Count; schemaIndex++) {
            object item = loaded[schemaIndex];
            if (item is BKY) {
                BKY schema = (BKY)item;
                int indent = 0;
                // The separator test uses the list position, so the dashed line is also written
                // before the first BKY whenever a non-BKY item precedes it.
                if (schemaIndex > 0) {
                    output.Append("\r\n" + "------------------------------------------" + "\r\n");
                }
                output.Append(schema.u());
                output.Append("\r\n");
                indent += 2;
                for (int nodeIndex = 0; nodeIndex < schema.E(); nodeIndex++) {
                    object node = schema.D(nodeIndex);
                    if (node is BNf) {
                        this.AppendSchemaNode(indent, (BNf)(node), output);
                    }
                }
            }
        }
        return output.ToString();
    }

    /// <summary>
    /// Recursive: the indent grows by two per level. The +2 changes only a local copy, so sibling
    /// nodes keep the caller's indent.
    /// </summary>
    private void AppendSchemaNode(int indent, BNf node, StringBuilder output) {
        for (int space = 0; space < indent; space++) {
            output.Append(" ");
        }
        output.Append(node.u());
        // A node for which g() is true shows [NOT USED] instead of its n() and o() values.
        if (node.g()) {
            output.Append("[NOT USED]");
        }
        else {
            output.Append("[");
            output.Append(node.n());
            output.Append(",");
            output.Append(node.o());
            output.Append("]");
        }
        output.Append("\r\n");
        indent += 2;
        for (int childIndex = 0; childIndex < node.E(); childIndex++) {
            object child = node.D(childIndex);
            if (child is BNf) {
                this.AppendSchemaNode(indent, (BNf)(child), output);
            }
        }
    }

    /// <summary>
    /// Example: Fail or 2 gives 2, Warn or 1 gives 1, and anything else, such as 0 or Ignore, gives
    /// 0. Word matching is done by ewa.UT.
    /// </summary>
    private void ParseStrictSchemaValidation(string mode) {
        if (ewa.UT(mode, "Fail") || mode.Equals("2")) {
            this.strictSchemaValidation = 2;
        }
        else
        if (ewa.UT(mode, "Warn") || mode.Equals("1")) {
            this.strictSchemaValidation = 1;
        }
        else {
            this.strictSchemaValidation = 0;
        }
    }

    /// <summary>
    /// Passes the current parser to the schema collection along with the name.
    /// </summary>
    internal BKY FindSchema(string name) {
        return this.schemas.Y(this.GetParser(), name);
    }

    internal char GetCharValue(ewq setting) {
        return this.GetCharValue(setting, false);
    }

    /// <summary>
    /// Exactly one character is required. With allowEmpty an empty string maps to '\0'; any other
    /// length, for example "ab", throws ewr with code 0 and the setting named via Ox().
    /// </summary>
    internal char GetCharValue(ewq setting, bool allowEmpty) {
        string text = setting.Of();
        if (text.Length == 1) {
            return text[0];
        }
        else
        if (allowEmpty && text.Length == 0) {
            return '\0';
        }
        else {
            throw new ewr(0, "Invalid value for property: " + setting.Ox());
        }
    }
}
/// <summary>
/// One element value in a tree. A simple element keeps its text in value, and a composite keeps its
/// components as BdN children. When schemaElement is set, it decides which kind this is, whether it
/// is optional, and the schema each new component receives.
/// </summary>
internal sealed class Bdi : ElementContainer {
    private string value;
    private string name;
    private string description;
    private Bxo schemaElement;
    private bool useDescription;
    private int position;
    public Bdi() {
        this.value = "";
        this.schemaElement = null;
        this.useDescription = false;
        this.position = 0;
        this.description = "";
        this.name = "";
    }

    public void SetSchema(Bxo schema) {
        this.SetSchema(schema, "");
    }

    /// <summary>
    /// Rebinds and resets: children are cleared and value replaced, with null becoming "". Compare
    /// ApplySchema, which keeps both.
    /// </summary>
    public void SetSchema(Bxo schema, string newValue) {
        this.schemaElement = schema;
        this.value = newValue == null ? "" : newValue;
        this.position = 0;
        base.ClearChildren();
        if (this.schemaElement != null) {
            this.name = this.schemaElement.k();
            this.description = this.schemaElement.g();
        }
        else {
            this.name = "";
            this.description = "";
        }
    }

    public string GetDisplayName() {
        // The description is used only when enabled and non-empty; otherwise the name is returned.
        return this.useDescription && this.description.Length > 0 ? this.description : this.name;
    }

    public string GetElementName() {
        // With useDescription and a schema, this returns the schema's k(), even if SetName changed
        // the field. Otherwise it returns the name field, falling back to description when ewa.lP
        // holds for the name.
        if (useDescription && GetSchemaElement() != null) return GetSchemaElement().k(); else if (!ewa.lP(name)) return name; else return this.description;
    }

    public void SetName(string name) {
        this.name = name;
    }

    /// <summary>
    /// Reaches only components that already exist; components added later keep their own setting
    /// unless this is called again.
    /// </summary>
    public void SetUseDescription(bool enabled) {
        this.useDescription = enabled;
        for (int index = 0; index < this.GetChildCount(); index++) {
            this.GetChild(index).SetUseDescription(this.useDescription);
        }
    }

    public string GetValue() {
        return this.value;
    }

    public void SetValue(string newValue) {
        this.value = newValue;
        if (this.value == null) this.value = "";
    }

    /// <summary>
    /// Only the upper bound is checked for BLw.t. A negative index reaches the List&lt;T&gt;
    /// indexer, which throws ArgumentOutOfRangeException.
    /// </summary>
    public string GetComponentValue(int index) {
        if (!(index < this.GetChildCount())) {
            throw BLw.t(this.GetDisplayName(), index);
        }
        return this.GetChild(index).GetValue();
    }

    public void SetComponentValue(int index, string newValue) {
        // The bound comes from the composite schema's a(); without a schema any index below
        // 999999999 is accepted. A missing component is created on demand.
        if (index < 0 || !(index < this.GetMaxComponents())) {
            throw BLw.t(this.GetDisplayName(), index);
        }
        this.GetOrCreateComponent(index).SetValue(newValue);
    }

    public Bxo GetSchemaElement() {
        return this.schemaElement;
    }

    /// <summary>
    /// Recurses into existing components by position, so each one gets composite.F(index); value
    /// and children are kept. A null schema stores null but keeps the previous name and
    /// description.
    /// </summary>
    public void ApplySchema(Bxo schema) {
        this.schemaElement = schema;
        if (this.schemaElement != null) {
            this.name = this.schemaElement.k();
            this.description = this.schemaElement.g();
            if (this.schemaElement.aM()) {
                Bde composite = (Bde)this.schemaElement;
                for (int index = 0; index < this.GetChildCount(); index++) {
                    this.GetChild(index).ApplySchema(composite.F(index));
                }
            }
        }
    }

    /// <summary>
    /// The schema takes precedence; without one, an element counts as composite once it has
    /// components.
    /// </summary>
    public bool IsComposite() {
        if (this.schemaElement != null) {
            return this.schemaElement.aM();
        }
        return this.GetChildCount() > 0;
    }

    public ElementValue GetComponent(int index) {
        if (!(this.GetChildCount() > index)) {
            return null;
        }
        return this.GetChild(index);
    }

    public int GetComponentCount() {
        return this.GetChildCount();
    }

    /// <summary>
    /// Trims trailing empty components that may be left out. Working back from the end, the loop
    /// stops at the first non-empty component, or at an empty one when both this element and that
    /// component are required. Example: A, "", "" all optional give 1; with a required parent and a
    /// required last component the count stays 3.
    /// </summary>
    public int GetUsedComponentCount() {
        int count = this.GetChildCount();
        while (count > 0) {
            ElementValue last = this.GetChild(count - 1);
            if (!last.IsEmpty() || (!this.IsOptional() && !last.IsOptional())) {
                break;
            }
            count--;
        }
        return count;
    }

    /// <summary>
    /// An element without a schema counts as optional.
    /// </summary>
    public bool IsOptional() {
        return this.schemaElement == null || this.schemaElement.E();
    }

    public bool IsEmpty() {
        return this.value == null || this.value.Length == 0;
    }

    /// <summary>
    /// Returns 0 without a schema, 9 for a composite, and otherwise the simple schema's a(). The
    /// cast relies on a non-composite schema being a BNo.
    /// </summary>
    public int GetDataType() {
        if (this.schemaElement == null) {
            return 0;
        }
        else
        if (this.IsComposite()) {
            return 9;
        }
        else {
            BNo simple = (BNo)this.schemaElement;
            return simple.a();
        }
    }

    /// <summary>
    /// A component without its own schema gets the composite's entry for the slot it is about to
    /// fill, since index equals the current count. A simple schema rejects components with ewr
    /// 1099.
    /// </summary>
    public void AddComponent(ElementValue component) {
        int index = this.GetChildCount();
        if (component.GetSchemaElement() == null && this.schemaElement != null) {
            if (this.schemaElement.aM()) {
                Bde composite = (Bde)this.schemaElement;
                component.ApplySchema(composite.F(index));
            }
            else {
                string message = "Schema says component " + this.GetDisplayName() + " is simple, but document contains composites.";
                throw new ewr(1099, message);
            }
        }
        this.AddChild(component);
    }

    /// <summary>
    /// A simple value is skipped when it is optional and empty; BLe.E receives the schema cast to
    /// BNo, which is null when no schema is set. A composite joins its components with
    /// delimiters.M(), and writeAll keeps trailing empties. Example: optional components A, "", ""
    /// write A alone, or A plus two separators with writeAll.
    /// </summary>
    public void WriteTo(Bxa delimiters, bool writeAll, StringBuilder output) {
        if (!this.IsComposite()) {
            if (!this.IsOptional() || !this.IsEmpty()) {
                BLe.E((BNo)this.schemaElement, this.GetValue(), delimiters, output);
            }
        }
        else {
            for (int count = writeAll ? this.GetComponentCount() : this.GetUsedComponentCount(), index = 0; index < count; index++) {
                this.GetChild(index).WriteTo(delimiters, writeAll, output);
                if (index < count - 1) {
                    output.Append(delimiters.M());
                }
            }
        }
    }

    /// <summary>
    /// position is the 1-based slot used in error reports. Components are validated through
    /// ValidateComponents, and simple values through Bgd.B with component position 0.
    /// </summary>
    public void Validate(Bgd segment, int position, BNJ handler) {
        if (this.IsComposite()) {
            this.ValidateComponents(segment, position, handler);
        }
        else {
            Bgd.B(segment, handler, (BNo)this.schemaElement, this.GetValue(), position, 0);
        }
    }

    /// <summary>
    /// Deep copy: composite components are cloned and added through AddComponent, so a cloned
    /// component without a schema receives the slot's schema. A composite's own value and the
    /// position field are not copied.
    /// </summary>
    public override object Clone() {
        ElementValue copy = new ElementValue();
        copy.schemaElement = this.schemaElement;
        copy.name = this.name;
        copy.description = this.description;
        copy.SetUseDescription(this.useDescription);
        if (IsComposite()) {
            for (int index = 0; index < GetChildCount(); index++) {
                copy.AddComponent((ElementValue)GetChild(index).Clone());
            }
        }
        else {
            copy.value = this.value;
        }
        return copy;
    }

    /// <summary>
    /// Returns the component at index, creating it with the composite's slot schema when absent,
    /// and replacing a null stored at an in-range index. Past the end, fillers with their own slot
    /// schemas are added first. Example: 1 component and index 3 give fillers at 1 and 2, then the
    /// new one at 3, for 4 in total.
    /// </summary>
    private ElementValue GetOrCreateComponent(int index) {
        Bde composite = (Bde)this.schemaElement;
        int count = this.GetChildCount();
        ElementValue component = null;
        if (index < count) {
            component = this.GetChild(index);
        }
        if (component == null) {
            component = new ElementValue();
            this.AssignComponentSchema(component, composite, index);
            if (index < count) {
                this.SetChild(component, index);
            }
            else
            if (!(index < count)) {
                for (int fillIndex = count; fillIndex < index; fillIndex++) {
                    ElementValue filler = new ElementValue();
                    this.AssignComponentSchema(filler, composite, fillIndex);
                    this.AddChild(filler);
                }
                this.AddChild(component);
            }
            component = this.GetChild(index);
        }
        return component;
    }

    /// <summary>
    /// 999999999 serves as the bound when no schema is set.
    /// </summary>
    private int GetMaxComponents() {
        if (this.schemaElement == null) {
            return 999999999;
        }
        else {
            return ((Bde)this.schemaElement).a();
        }
    }

    private void AssignComponentSchema(ElementValue component, Bde composite, int index) {
        if (composite != null) {
            component.SetSchema(composite.F(index));
        }
    }

    private void ReportError(BNJ handler, int code, string message, Bgd segment, string level, int elementPosition, int componentPosition, int repetition) {
        handler.I(code, message, segment.P(), segment.S(), "000", "8", level, elementPosition, componentPosition, repetition);
    }

    /// <summary>
    /// A null handler skips validation. An optional composite is skipped when it has no components
    /// or its first component is empty, so later non-empty components go unchecked in that case.
    /// Components are validated with 1-based positions.
    /// </summary>
    private void ValidateComponents(Bgd segment, int position, BNJ handler) {
        if (handler == null) {
        }
        else {
            ElementValue component = null;
            if (this.IsOptional()) {
                if (!(this.GetChildCount() > 0)) {
                    return;
                }
                component = this.GetChild(0);
                if (component.IsEmpty()) {
                    return;
                }
            }
            for (int index = 0; index < this.GetChildCount(); index++) {
                component = this.GetChild(index);
                component.Validate(segment, index + 1, handler);
            }
            // Only the first slot past the present components is checked. If it is required, error
            // 13 is reported through ReportError at level 1, with this element's position and the
            // segment's z and wj values for it.
            if (this.schemaElement != null) {
                Bde composite = (Bde)this.schemaElement;
                if (composite.a() > this.GetChildCount()) {
                    Bxo missing = composite.F(this.GetChildCount());
                    if (!missing.E()) {
                        string message = "Sub component " + missing.k() + " is required, but it's missing.";
                        this.ReportError(handler, 13, message, segment, "1", position, segment.z(position), segment.wj(position));
                    }
                }
            }
        }
    }
    // The names Bdi's callers use.
    public void j(Bxo schema) { SetSchema(schema); }
    public string X() { return GetDisplayName(); }
    public string w() { return GetElementName(); }
    public void w(string name) { SetName(name); }
    public void L(bool enabled) { SetUseDescription(enabled); }
    public string n() { return GetValue(); }
    public void n(string newValue) { SetValue(newValue); }
    public string k(int index) { return GetComponentValue(index); }
    public void C(int index, string newValue) { SetComponentValue(index, newValue); }
    public Bxo C() { return GetSchemaElement(); }
    /// <summary>
    /// X reapplies a schema and keeps the value and components, while j goes through SetSchema and
    /// clears them.
    /// </summary>
    public void X(Bxo schema) { ApplySchema(schema); }
    public bool j() { return IsComposite(); }
    public Bdi M(int index) { return GetComponent(index); }
    public int M() { return GetComponentCount(); }
    public int S() { return GetUsedComponentCount(); }
    public bool t() { return IsOptional(); }
    public bool u() { return IsEmpty(); }
    public int g() { return GetDataType(); }
    public void E(Bdi component) { AddComponent(component); }
    public void S(Bxa delimiters, bool writeAll, StringBuilder output) { WriteTo(delimiters, writeAll, output); }
    public void D(Bgd segment, int position, BNJ handler) { Validate(segment, position, handler); }
}
/// <summary>
/// Ordered component list behind Bdi. Indexing follows List&lt;T&gt; rules, so GetChild and
/// SetChild throw for an out-of-range index, and AddChild always appends.
/// </summary>
internal class BdN : ede {
    private System.Collections.Generic.IList<ElementValue> children = new System.Collections.Generic.List<ElementValue>();
    public BdN() {
    }
    public void ClearChildren() {
        this.children.Clear();
    }

    public int GetChildCount() {
        return this.children.Count;
    }

    public void AddChild(ElementValue child) {
        this.children.Add(child);
    }

    public ElementValue GetChild(int index) {
        return this.children[index];
    }

    public void SetChild(ElementValue child, int index) {
        this.children[index] = child;
    }
    // The names BdN's callers use.
    public int i() { return GetChildCount(); }
    public Bdi o(int index) { return GetChild(index); }
    public void a(Bdi child) { AddChild(child); }
    public void M(Bdi child, int index) { SetChild(child, index); }
}
/// <summary>
/// EDI content with its metadata: bytes, an input file or streams, a content type whose charset
/// parameter is extracted, and a file name that has a default.
/// </summary>
internal class EdiPayload : ede {
    private byte[] data = ewo.j;
    private string contentType = "application/edi-x12";
    private string inputFile = "";
    private string fileName = "rfc1767.edi";
    private string tag = "";
    private string charset = null;
    private BSi inputStream = null;
    private BSi outputStream = null;
    public EdiPayload() {
    }
    public EdiPayload(byte[] data, string contentType) {
        this.SetData(data);
        this.SetContentType(contentType);
    }
    /// <summary>
    /// The file name is set after the two-argument constructor runs, so it replaces the default
    /// unless it is null or empty.
    /// </summary>
    public EdiPayload(byte[] data, string contentType, string fileName): this(data, contentType) {
        this.SetFileName(fileName);
    }
    public EdiPayload(string inputFile, string contentType) {
        this.SetInputFile(inputFile);
        this.SetContentType(contentType);
    }
    /// <summary>
    /// The explicit fileName is applied after SetInputFile, replacing the name derived from the
    /// path unless it is null or empty.
    /// </summary>
    public EdiPayload(string inputFile, string contentType, string fileName): this(inputFile, contentType) {
        this.SetFileName(fileName);
    }
    public byte[] GetData() {
        return this.data;
    }
    public void SetData(byte[] data) {
        // null is replaced by ewo.j, the same value the field starts with.
        this.data = data == null ? ewo.j : data;
    }
    public void SetData(byte[] data, int offset, int length) {
        this.data = ewa.B(data, offset, length);
    }
    public string GetContentType() {
        return this.contentType;
    }
    public void SetContentType(string contentType) {
        this.contentType = contentType;
        // Parameters come from exP.B. Each charset parameter found overwrites the field, so the
        // last one wins, and a type without a charset leaves an earlier one in place.
        Bha parameters = exP.B(contentType);
        for (int index = 0; index < parameters.Count; index++) {
            exP parameter = (exP)(parameters[index]);
            if (parameter.P("charset")) {
                this.charset = parameter.S();
            }
        }
    }
    public string GetInputFile() {
        return this.inputFile;
    }
    public void SetInputFile(string path) {
        this.inputFile = path;
        // Also derives the file name from the path through Bhq.pJ. SetInputFilePath stores the
        // path alone and keeps the current file name.
        this.SetFileName(new Bhq(path).pJ());
    }
    public void SetInputFilePath(string path) {
        this.inputFile = path;
    }
    public void SetTag(string tag) {
        this.tag = tag;
    }
    public BSi GetInputStream() {
        return this.inputStream;
    }
    public void SetInputStream(BSi stream) {
        this.inputStream = stream;
    }
    public BSi GetOutputStream() {
        return this.outputStream;
    }
    public void SetOutputStream(BSi stream) {
        this.outputStream = stream;
    }
    public string GetFileName() {
        return this.fileName;
    }
    public void SetFileName(string name) {
        // A null or empty name is ignored and the previous name kept. Leading and trailing double
        // quotes are stripped. Example: a quoted name of 11 characters gives start 1 and end 10,
        // keeping characters 1 through 9; a name made only of quotes ends with start equal to end,
        // an empty slice.
        if (name != null && !name.Equals("")) {
            int start = 0;
            int end = name.Length;
            while (start < name.Length && name[start] == '"') {
                start++;
            }
            while (end > start && name[end - 1] == '"') {
                end--;
            }
            this.fileName = ewa.Bl(name, start, end);
        }
    }
    public void SetCharset(string charset) {
        this.charset = charset;
    }
    /// <summary>
    /// Reports the charset to the base class. It stays null until a content type with a charset, or
    /// SetCharset, provides one.
    /// </summary>
    public override string Od() {
        return this.charset;
    }
}
}
