namespace alviVia
{
    /// <summary>
    /// Base of the sync EDI readers (Bgw), writers (Bgi) and translators (Bgt), under the names
    /// they call it by. The work is EdiTranslatorBase's (first commit, alviVia.EdiTranslatorBaseAndMessageParts.cs: the same class
    /// under descriptive names): the EDI standard and its parser, the schema set and format, schema
    /// validation, and the X12/JSON options. The virtual steps the derived engines override (xI,
    /// xe, xl, xy, y) are the ones EdiTranslatorBase's own calls go through, so an override sees
    /// every change, whether it comes from a component or from a configuration setting.
    /// </summary>
    internal class BdL : EdiTranslatorBase
    {
        /// <summary>
        /// The format codes of M() and xI (BLe.Jd()) that the writer tests. EdiX12 is the code of the XML format
        /// (BLM, 2): the writer casts the format to BLM and writes the XML tags under it. X12 itself is 0.
        /// </summary>
        protected internal static class peerType
        {
            public const int EdiEdifact = 1;
            public const int EdiX12 = 2;
            public const int EdiHl7 = 5;
            public const int EdiJson = 6;
        }

        public BdL(object context) : base(context)
        {
        }

        // ---- the steps derived engines override ----

        public override void SetEdiStandard(int standard)
        {
            xI(standard);
        }

        /// <summary>Selects the EDI standard (see peerType) and makes a new parser for it.</summary>
        public virtual void xI(int standard)
        {
            base.SetEdiStandard(standard);
        }

        public override void SetSchemas(BNu schemas)
        {
            xy(schemas);
        }

        /// <summary>Replaces the schema set.</summary>
        public virtual void xy(BNu schemas)
        {
            base.SetSchemas(schemas);
        }

        public override void LoadSchema(string fileName)
        {
            xe(fileName);
        }

        /// <summary>Loads a schema file in the schema format (H).</summary>
        public virtual void xe(string fileName)
        {
            base.LoadSchema(fileName);
        }

        public override void LoadSchema(BSi stream)
        {
            xl(stream);
        }

        /// <summary>Loads a schema from a stream in the schema format (H).</summary>
        public virtual void xl(BSi stream)
        {
            base.LoadSchema(stream);
        }

        public override void FireWarning(int code, string message, int segmentIndex, string segmentTag, string loopCode, string errorType, string level, int elementPosition, int componentPosition, int repetition)
        {
            y(code, message, segmentIndex, segmentTag, loopCode, errorType, level, elementPosition, componentPosition, repetition);
        }

        /// <summary>A schema validation warning (StrictSchemaValidation Warn); engines with an owner report it.</summary>
        public virtual void y(int code, string message, int segmentIndex, string segmentTag, string loopCode, string errorType, string level, int elementPosition, int componentPosition, int repetition)
        {
        }

        // ---- the names the engines and components read and set ----

        /// <summary>The EDI standard (see peerType).</summary>
        public int M() { return GetEdiStandard(); }

        /// <summary>The schema format (the components' SchemaFormat).</summary>
        public int H() { return GetSchemaFormat(); }

        public void S(int format) { SetSchemaFormat(format); }

        /// <summary>The schema validation mode: 0 none, 1 warn, 2 fail.</summary>
        public int R() { return GetStrictSchemaValidation(); }

        public void j(int mode) { SetStrictSchemaValidation(mode); }

        /// <summary>The version of the EDI standard the parser holds (the components' EDIStandardVersion).</summary>
        public string L() { return GetParserDescription(); }

        /// <summary>The XML comments mode (UseXMLComments).</summary>
        public int n() { return GetUseXmlComments(); }

        /// <summary>Whether ISA11 is the repetition separator (X12).</summary>
        public bool E() { return GetIsa11IsRepetitionSeparator(); }

        public void i(bool enabled) { SetIsa11IsRepetitionSeparator(enabled); }

        /// <summary>Whether a 6-digit GS date is allowed (X12).</summary>
        public bool o() { return GetAllowGs6DigitsDate(); }

        public void g(bool enabled) { SetAllowGs6DigitsDate(enabled); }

        /// <summary>The JSON element prefix.</summary>
        public string JJ() { return GetJsonElementPrefix(); }

        public void L(string prefix) { SetJsonElementPrefix(prefix); }

        /// <summary>Whether comments are written to JSON.</summary>
        public bool q() { return GetOutputCommentsToJson(); }

        public void o(bool enabled) { SetOutputCommentsToJson(enabled); }

        /// <summary>The parser of the current standard.</summary>
        public BLe JL() { return GetParser(); }

        /// <summary>The parser's delimiters.</summary>
        public Bxa JU() { return GetDelimiters(); }

        public void D(Bxa delimiters) { SetDelimiters(delimiters); }

        /// <summary>The schema set.</summary>
        public BNu Jx() { return GetSchemas(); }

        /// <summary>The loaded schema for a transaction (null when none is loaded).</summary>
        public BKY k(string transaction) { return FindSchema(transaction); }

        /// <summary>Compiles an XSD schema into a binary schema file (the components' CompileSchema).</summary>
        public void n(string xsd, string bin) { ConvertSchema(xsd, bin); }

        /// <summary>The loaded schemas, described (the components' DisplaySchemaInfo).</summary>
        public string JM() { return PrintSchemas(); }

        /// <summary>A setting's one-character value.</summary>
        internal char C(ewq setting) { return GetCharValue(setting); }

        /// <summary>A setting's one-character value; '\0' for an empty value when allowEmpty.</summary>
        internal char i(ewq setting, bool allowEmpty) { return GetCharValue(setting, allowEmpty); }
    }
}
