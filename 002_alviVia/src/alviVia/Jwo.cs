/*
 * Handles the envelope of UN/EDIFACT interchanges for the base dialect Jwz: default delimiters,
 * UNA service string advice, and field schemas for the UNB, UNG, UNE and UNZ segments. Each of
 * those tags has two schemas: a legacy one and one for syntax version 4 and later. yf picks
 * between them from syntaxVersion, which is read from the UNB header. On input, be sends UNA text
 * to the delimiter parser and any other text to the UNB header parser. On output, eK writes the
 * UNA string and cZ fills the UNH header. eI and eW reset the shared state; es rebuilds the
 * schemas whenever the S() flag changes.
 */
using System;
using System.Text;

namespace alviVia
{
    internal sealed class Jwo : Jwz
    {
        /// <summary>
        /// Starts at 1 and is overwritten from each UNB read; any value of 4 or more makes yf
        /// return the V4 schemas.
        /// </summary>
        private int syntaxVersion;
        private string controllingAgency;
        /// <summary>
        /// A single parser instance reused for every UNB header; ReadInterchangeHeaderAsync resets
        /// it with R() before each use.
        /// </summary>
        private JxK headerParser = new JxK();
        /// <summary>
        /// Eight schema instances are created once; BuildEnvelopeSchemas fills them in the
        /// constructor and refills them whenever es changes the flag.
        /// </summary>
        private JxN unbSchema = new JxN();
        private JxN ungSchema = new JxN();
        private JxN uneSchema = new JxN();
        private JxN unzSchema = new JxN();
        private JxN unbSchemaV4 = new JxN();
        private JxN ungSchemaV4 = new JxN();
        private JxN uneSchemaV4 = new JxN();
        private JxN unzSchemaV4 = new JxN();

        public Jwo()
        {
            this.syntaxVersion = 1;
            this.controllingAgency = "UN";
            this.headerParser.a(null);
            // The tag list is set before the schemas are built, and the schemas are built after
            // the fields above are initialised.
            this.InitializeEnvelopeTags();
            this.BuildEnvelopeSchemas();
            return;
        }

        /// <summary>
        /// Resets the syntax version, unlike eW, which also restores controllingAgency to "UN".
        /// </summary>
        public override void eI()
        {
            this.syntaxVersion = 1;
            base.eI();
            this.headerParser.a(null);
            return;
        }

        public override int eA()
        {
            return Jwy.DS;
        }

        public int Y()
        {
            return this.syntaxVersion;
        }

        public void S(int version)
        {
            this.syntaxVersion = version;
            return;
        }

        public string R()
        {
            return this.controllingAgency;
        }

        public void C(string agency)
        {
            this.controllingAgency = agency;
            return;
        }

        /// <summary>
        /// Normalises the repetition separator before the base applies it: a space in C() means
        /// "none" and is stored as '\0'.
        /// </summary>
        protected internal override void yZ(Jwf delimiters)
        {
            Jwo.SetRepetition(delimiters, delimiters.C());
            base.yZ(delimiters);
            return;
        }

        /// <summary>
        /// Returns early when the flag already equals S(). Otherwise, after the base update, the
        /// schemas are rebuilt, because AddElement and AddComponent check S() while they define
        /// fields.
        /// </summary>
        public override void es(bool enabled)
        {
            if (enabled == this.S())
            {
                return;
            }
            base.es(enabled);
            this.BuildEnvelopeSchemas();
            return;
        }

        /// <summary>
        /// Default delimiter set. Matched against the UNA layout parsed in t: X takes the component
        /// separator ':', a the element separator '+', Y the release character '?', R the
        /// repetition '*', and w the segment terminator '\''.
        /// </summary>
        public override void yv(Jwf delimiters)
        {
            delimiters.a('+');
            delimiters.w('\'');
            delimiters.X(':');
            delimiters.R('*');
            delimiters.Y('?');
            return;
        }

        /// <summary>
        /// Zero-based element 4, which the UNB and UNG schemas define as UNB5 (interchange control
        /// reference) and UNG5 (group reference number).
        /// </summary>
        public override string yU(JBe segment)
        {
            return (segment.R(4));
        }

        public override string yd(JBe segment)
        {
            return (segment.R(4));
        }

        public override string yG(JBe segment)
        {
            return (segment.R(0));
        }

        /// <summary>
        /// Returns the second element. If it has no components, the whole value is returned;
        /// otherwise only its first component. For example, UNH+1+ORDERS:D:96A:UN gives "ORDERS".
        /// </summary>
        public override string yr(JBe segment)
        {
            JeL element = segment.Y(1);
            if (element.L() <= 0)
            {
                return (element.i());
            }
            else
            {
                return (element.o(0).a());
            }
        }

        /// <summary>
        /// A full reset: restores both the syntax version and the agency, then clears the header
        /// parser with X().
        /// </summary>
        public override void eW()
        {
            this.syntaxVersion = 1;
            this.controllingAgency = "UN";
            base.eW();
            this.headerParser.X();
            return;
        }

        /// <summary>
        /// Only UNH segments are used. The version passed to ec joins components 1 and 2 of the
        /// message identifier: ORDERS:D:96A gives "D" + "96A" = "D96A", ORDERS:D gives "D", and a
        /// bare ORDERS leaves the version unchanged.
        /// </summary>
        public override void yx(JBe segment)
        {
            if ("UNH".Equals(segment.E()))
            {
                JeL messageIdentifier = segment.Y(1);
                int count = messageIdentifier.L();
                if (count >= 2)
                {
                    Jeg component = messageIdentifier.o(1);
                    string version = component.a();
                    if (count >= 3)
                    {
                        component = messageIdentifier.o(2);
                        version = version + component.a();
                    }
                    this.ec(version);
                }
            }
            return;
        }

        /// <summary>
        /// Returns null for any tag other than the four envelope tags, for example UNH or UNT.
        /// </summary>
        public override JxN yf(string tag)
        {
            if ("UNB".Equals(tag))
            {
                return (this.syntaxVersion >= 4 ? this.unbSchemaV4 : this.unbSchema);
            }
            else if ("UNG".Equals(tag))
            {
                return (this.syntaxVersion >= 4 ? this.ungSchemaV4 : this.ungSchema);
            }
            else if ("UNE".Equals(tag))
            {
                return (this.syntaxVersion >= 4 ? this.uneSchemaV4 : this.uneSchema);
            }
            else if ("UNZ".Equals(tag))
            {
                return (this.syntaxVersion >= 4 ? this.unzSchemaV4 : this.unzSchema);
            }
            else
            {
                return (null);
            }
        }

        /// <summary>
        /// A UNA advice yields no segment (null) and only updates the delimiters; all other text
        /// must be a UNB header.
        /// </summary>
        public override async System.Threading.Tasks.Task<JBe> be(JdP reader, string text)
        {
            if (text.StartsWith("UNA", StringComparison.Ordinal))
            {
                return this.ReadServiceStringAdvice(reader, text);
            }
            else
            {
                return await this.ReadInterchangeHeaderAsync(reader, text);
            }
        }

        /// <summary>
        /// Writes the delimiters in UNA order: component, element, a fixed '.' decimal mark,
        /// release, repetition, terminator. With the yv defaults this gives "UNA:+.?*'". A missing
        /// repetition is written as a space, and a '\0' terminator is left off.
        /// </summary>
        public override string eK()
        {
            Jwf delimiters = this.i();
            string advice = "UNA" + delimiters.Y().ToString() + delimiters.M().ToString() + "." + delimiters.S().ToString() + Jwo.GetRepetitionOrSpace(delimiters).ToString();
            char terminator = delimiters.L();
            if (terminator != '\0')
            {
                advice = advice + terminator.ToString();
            }
            return (advice);
        }

        public override void yJ(JBe segment)
        {
            segment.E(this.yf("UNB"));
            return;
        }

        public override void yp(JBe segment)
        {
            segment.E(this.yf("UNG"));
            return;
        }

        /// <summary>
        /// The tag comes from the schema's first segment, or "UNH" when there is no schema. The
        /// version from ey() is split as the reverse of yx: "D96A" gives component 1 "D" and
        /// component 2 "96A". A version of 1 to 3 characters fills only component 1, and characters
        /// after the fourth are dropped. Component 3 gets the controlling agency.
        /// </summary>
        public override void cZ(JxS schema, string messageType, JBe header)
        {
            if (schema != null)
            {
                header.E(schema.z(0));
            }
            else
            {
                header.i("UNH");
            }
            header.k(1, 0, messageType);
            string version = ey();
            if (version != null && (version.Length >= 1))
            {
                header.k(1, 1, JqY.UO(version, 0, 1));
            }
            if (version != null && (version.Length >= 4))
            {
                header.k(1, 2, JqY.UO(version, 1, 4));
            }
            header.k(1, 3, this.R());
            return;
        }

        /// <summary>
        /// Requires the control number to be present: element 4 for segments that match P or j,
        /// element 0 for segments that match D. Any other segment is not checked.
        /// </summary>
        public override void yh(JBe segment)
        {
            if (this.P(segment.E()))
            {
                if (!segment.S(4))
                {
                    throw Jwq.S(segment.w(), "Control Number");
                }
            }
            else if (this.j(segment.E()))
            {
                if (!segment.S(4))
                {
                    throw Jwq.S(segment.w(), "Control Number");
                }
            }
            else if (this.D(segment.E()))
            {
                if (!(segment.S(0)))
                {
                    throw Jwq.S(segment.w(), "Control Number");
                }
            }
            return;
        }

        /// <summary>
        /// Parses the UNA text into the current delimiter set, then passes it through yZ so the
        /// repetition is normalised and the base applies it.
        /// </summary>
        private JBe ReadServiceStringAdvice(JdP reader, string text)
        {
            Jwf delimiters = this.i();
            Jwo.t(text, delimiters);
            this.yZ(delimiters);
            return (null);
        }

        /// <summary>
        /// The syntax version is the single character after the first component separator.
        /// "UNB+UNOC:3+..." gives "3", and "UNOC:4" selects the V4 schemas. It must be set before
        /// yf("UNB") is called below, because yf uses it to choose the schema.
        /// </summary>
        private async System.Threading.Tasks.Task<JBe> ReadInterchangeHeaderAsync(JdP reader, string text)
        {
            if (!text.StartsWith("UNB", StringComparison.Ordinal))
            {
                throw new Jqo(1099, "Could not locate UNB segment. Make sure the Encoding set matches the document encoding.");
            }
            char separator = this.i().Y();
            int position = text.IndexOf(separator);
            this.syntaxVersion = Jwq.w(JqY.UO(text, position + 1, position + 2));
            this.headerParser.R();
            this.headerParser.o(this.i());
            this.headerParser.eW(this.yf("UNB"));
            await this.headerParser.Y(reader, text);
            
            await this.headerParser.eU();
            return (this.headerParser.Y());
        }

        /// <summary>
        /// Builds on the base definition. For UNB, the syntax identifier, sender and recipient
        /// composites gain extra components. For UNB and UNG, the date component, defined as 6..6
        /// in the base, gets 8 through lA and lW. UNE and UNZ are left as in the base.
        /// </summary>
        private void DefineVersion4Segment(string tag, JxN schema)
        {
            this.DefineBaseSegment(tag, schema);
            if ("UNB".Equals(tag))
            {
                JJr composite = schema.lQ(0);
                this.AddComponent(composite, 1, 1, 6, true, "Service code list directory version number");
                this.AddComponent(composite, 3, 1, 3, true, "Character encoding, coded");
                composite = schema.lQ(1);
                this.AddComponent(composite, 3, 1, 35, true, "Interchange sender internal identification");
                this.AddComponent(composite, 3, 1, 35, true, "Interchange sender internal sub-identification");
                composite = schema.lQ(2);
                this.AddComponent(composite, 3, 1, 35, true, "Interchange recipient internal identification");
                this.AddComponent(composite, 3, 1, 35, true, "Interchange recipient internal sub-identification");
                composite = schema.lQ(3);
                Jtu date = (Jtu)(composite.X(0));
                date.lA(8);
                date.lW(8);
            }
            else
            {
                if ("UNG".Equals(tag))
                {
                    JJr composite = schema.lQ(3);
                    Jtu date = (Jtu)(composite.X(0));
                    date.lA(8);
                    date.lW(8);
                }
            }
            return;
        }

        /// <summary>
        /// Adds a third component to the UNB sender and recipient composites: the routing addresses
        /// used before version 4.
        /// </summary>
        private void DefineLegacySegment(string tag, JxN schema)
        {
            this.DefineBaseSegment(tag, schema);
            if ("UNB".Equals(tag))
            {
                JJr composite = schema.lQ(1);
                this.AddComponent(composite, 3, 1, 14, true, "Address for reverse routing");
                composite = schema.lQ(2);
                this.AddComponent(composite, 3, 1, 14, true, "Routing address");
            }
            return;
        }

        /// <summary>
        /// lQ(i) looks up a composite by element position, so the order of the n and AddElement
        /// calls sets the indices. For UNB these are UNB1=0 through UNB4=3, UNB5=4 and UNB6=5.
        /// Reordering these calls would break the lQ lookups here and in the two Define methods.
        /// </summary>
        private void DefineBaseSegment(string tag, JxN schema)
        {
            schema.S(tag);
            schema.lA(tag);
            if ("UNB".Equals(tag))
            {
                schema.n("UNB1", false, "SYNTAX IDENTIFIER");
                JJr composite = schema.lQ(0);
                this.AddComponent(composite, 1, 4, 4, false, "Syntax identifier");
                this.AddComponent(composite, 3, 1, 1, false, "Syntax version number");
                schema.n("UNB2", false, "INTERCHANGE SENDER");
                composite = schema.lQ(1);
                this.AddComponent(composite, 3, 1, 35, false, "Interchange sender identification");
                this.AddComponent(composite, 3, 1, 4, true, "Identification code qualifier");
                schema.n("UNB3", false, "INTERCHANGE RECIPIENT");
                composite = schema.lQ(2);
                this.AddComponent(composite, 3, 1, 35, false, "Interchange recipient identification");
                this.AddComponent(composite, 3, 1, 4, true, "Identification code qualifier");
                schema.n("UNB4", false, "DATE AND TIME OF PREPARATION");
                composite = schema.lQ(3);
                this.AddComponent(composite, 5, 6, 6, false, "Date");
                this.AddComponent(composite, 6, 4, 4, false, "Time");
                this.AddElement(schema, "UNB5", 3, 1, 35, false, "Interchange control reference");
                schema.n("UNB6", true, "RECIPIENT\u0027S REFERENCE/PASSWORD DETAILS");
                composite = schema.lQ(5);
                this.AddComponent(composite, 3, 1, 14, true, "Recipient reference/password");
                this.AddComponent(composite, 3, 2, 2, true, "Recipient reference/password qualifier");
                this.AddElement(schema, "UNB7", 3, 1, 14, true, "Application reference");
                this.AddElement(schema, "UNB8", 3, 0, 1, true, "Processing priority code");
                this.AddElement(schema, "UNB9", 4, 0, 1, true, "Acknowledgement request");
                this.AddElement(schema, "UNB10", 3, 0, 35, true, "Interchange agreement identifier");
                this.AddElement(schema, "UNB11", 4, 0, 1, true, "Test indicator");
            }
            else
            {
                if ("UNG".Equals(tag))
                {
                    this.AddElement(schema, "UNG1", 3, 1, 6, false, "Message group identification");
                    schema.n("UNG2", false, "APPLICATION SENDER IDENTIFICATION");
                    JJr composite = schema.lQ(1);
                    this.AddComponent(composite, 3, 1, 35, false, "Application sender identification");
                    this.AddComponent(composite, 3, 1, 4, true, "Identification code qualifier");
                    schema.n("UNG3", false, "APPLICATION RECIPIENT IDENTIFICATION");
                    composite = schema.lQ(2);
                    this.AddComponent(composite, 3, 1, 35, false, "Application recipient identification");
                    this.AddComponent(composite, 3, 1, 4, true, "Identification code qualifier");
                    schema.n("UNG4", false, "DATE AND TIME OF PREPARATION");
                    composite = schema.lQ(3);
                    this.AddComponent(composite, 5, 6, 6, false, "Date");
                    this.AddComponent(composite, 6, 4, 4, false, "Time");
                    this.AddElement(schema, "UNG5", 3, 1, 14, false, "Group reference number");
                    this.AddElement(schema, "UNG6", 3, 1, 3, true, "Controlling agency, coded");
                    schema.n("UNG7", true, "MESSAGE VERSION");
                    composite = schema.lQ(6);
                    this.AddComponent(composite, 3, 1, 3, false, "Message version number");
                    this.AddComponent(composite, 3, 1, 3, false, "Message release number");
                    this.AddComponent(composite, 3, 1, 6, true, "Association assigned code");
                    this.AddElement(schema, "UNG8", 3, 1, 14, true, "Application password");
                }
                else
                {
                    if ("UNE".Equals(tag))
                    {
                        this.AddElement(schema, "UNE1", 4, 1, 6, false, "Group control count");
                        this.AddElement(schema, "UNE2", 3, 1, 14, false, "Group reference number");
                    }
                    else
                    {
                        if ("UNZ".Equals(tag))
                        {
                            this.AddElement(schema, "UNZ1", 4, 1, 6, false, "Interchange control count");
                            this.AddElement(schema, "UNZ2", 3, 1, 14, false, "Interchange control reference");
                        }
                    }
                }
            }
            return;
        }

        /// <summary>
        /// Jwr.j is given the element just added, found as the last index B()-1. This only works
        /// because schema.k appends.
        /// </summary>
        private void AddElement(JxN schema, string name, int type, int minLength, int maxLength, bool optional, string description)
        {
            schema.k(name, type, minLength, maxLength, optional, description);
            if (this.S())
            {
                Jwr.j(1, (Jtu)(schema.lW(schema.B() - 1)), description);
            }
            return;
        }

        /// <summary>
        /// The component counterpart of AddElement: the new component is taken at index t()-1 and
        /// passed to Jwr.j only when S() is set.
        /// </summary>
        private void AddComponent(JJr composite, int type, int minLength, int maxLength, bool optional, string description)
        {
            composite.P(type, minLength, maxLength, optional, description);
            if (this.S())
            {
                Jwr.j(1, (Jtu)(composite.X(composite.t() - 1)), description);
            }
            return;
        }

        /// <summary>
        /// Fills the inherited tag list with the six envelope and message header/trailer tags.
        /// </summary>
        private void InitializeEnvelopeTags()
        {
            this.I = new string[] {"UNB", "UNG", "UNH", "UNT", "UNE", "UNZ"};
            return;
        }

        /// <summary>
        /// P() is called on every schema before it is redefined, because es rebuilds these same
        /// instances. Each schema is built only through the fields defined inside
        /// DefineLegacySegment or DefineVersion4Segment.
        /// </summary>
        private void BuildEnvelopeSchemas()
        {
            this.unbSchema.P();
            this.ungSchema.P();
            this.uneSchema.P();
            this.unzSchema.P();
            this.unbSchemaV4.P();
            this.ungSchemaV4.P();
            this.uneSchemaV4.P();
            this.unzSchemaV4.P();
            this.DefineLegacySegment("UNB", this.unbSchema);
            this.DefineLegacySegment("UNG", this.ungSchema);
            this.DefineLegacySegment("UNE", this.uneSchema);
            this.DefineLegacySegment("UNZ", this.unzSchema);
            this.DefineVersion4Segment("UNB", this.unbSchemaV4);
            this.DefineVersion4Segment("UNG", this.ungSchemaV4);
            this.DefineVersion4Segment("UNE", this.uneSchemaV4);
            this.DefineVersion4Segment("UNZ", this.unzSchemaV4);
            return;
        }

        /// <summary>
        /// UNA needs a character at the repetition position, so a '\0' repetition is written as a
        /// space; SetRepetition performs the reverse mapping.
        /// </summary>
        private static char GetRepetitionOrSpace(Jwf delimiters)
        {
            return (delimiters.C() == 0 ? ' ' : delimiters.C());
        }

        private static void SetRepetition(Jwf delimiters, char value)
        {
            if (value != ' ')
            {
                delimiters.R(value);
            }
            else
            {
                delimiters.R('\0');
            }
            return;
        }

        /// <summary>
        /// Reads the fixed UNA layout: index 3 component, 4 element, 5 decimal mark (skipped, not
        /// stored), 6 release, 7 repetition, and 8 the optional terminator. Text shorter than 8
        /// characters will throw on indexing. A CR or LF at index 8 counts as no terminator. For
        /// example, "UNA:+.? '" gives ':', '+', '?', repetition '\0' and terminator '\''.
        /// </summary>
        public static void t(string text, Jwf delimiters)
        {
            int position = 3;
            delimiters.X(text[position++]);
            delimiters.a(text[position++]);
            position = position + 1;
            delimiters.Y(text[position++]);
            Jwo.SetRepetition(delimiters, text[position++]);
            char terminator = '\0';
            if (text.Length > position)
            {
                terminator = text[position];
                if (((terminator == 13) || (terminator == 10)))
                {
                    terminator = '\0';
                }
            }
            delimiters.w(terminator);
        }
    }
}
