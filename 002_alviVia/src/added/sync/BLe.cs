using System;
using System.Text;

namespace alviVia
{
    /// <summary>
    /// Rules of one EDI standard (X12, EDIFACT, XML, TRADACOMS, TagSet, HL7, JSON, DX): its delimiters,
    /// the six envelope tags, the version read from the envelope, and the envelope segments it builds.
    /// The derived classes supply the standard-specific parts.
    /// </summary>
    internal abstract class BLe : ede
    {
        /// <summary>
        /// Envelope tags by slot: 0 interchange header, 1 group header, 2 transaction header,
        /// 3 transaction trailer, 4 group trailer, 5 interchange trailer. An empty slot is a level the
        /// standard lacks.
        /// </summary>
        protected internal string[] k = new string[] { "", "", "", "", "", "" };
        private Bxa delimiters = new Bxa();
        private string version = "";
        private string xmlNamespace = "";
        private bool qualifierCodes;

        protected BLe()
        {
            xh(delimiters);
        }

        /// <summary>The standard's ordinal (0 X12, 1 EDIFACT, 2 XML, 3 TRADACOMS, 4 TagSet, 5 HL7, 6 JSON, 7 DX).</summary>
        public abstract int Jd();
        /// <summary>Sets the standard's default delimiters.</summary>
        public abstract void xh(Bxa delimiters);
        /// <summary>Interchange control number of an interchange header.</summary>
        public abstract string xZ(Bgd segment);
        /// <summary>Group control number of a group header.</summary>
        public abstract string fs(Bgd segment);
        /// <summary>Transaction control number of a transaction header.</summary>
        public abstract string fc(Bgd segment);
        /// <summary>Sender or syntax identification of an interchange header.</summary>
        public abstract string fb(Bgd segment);
        /// <summary>Checks an envelope segment and takes the version from it.</summary>
        public abstract void fA(Bgd segment);
        /// <summary>The built-in schema of an envelope segment, or null.</summary>
        public abstract BKC fW(string tag);
        /// <summary>Reads the interchange header that starts a document.</summary>
        public abstract Bgd Il(BLB reader, string data);
        /// <summary>Text written before the interchange header (EDIFACT's UNA), or "".</summary>
        public abstract string Jx();
        public abstract void fQ(Bgd segment);
        public abstract void fK(Bgd segment);
        public abstract void QQ(BKY schema, string messageType, Bgd segment);
        /// <summary>Checks the control number of an envelope segment before it is written.</summary>
        public abstract void fI(Bgd segment);

        /// <summary>Clears the document state: default delimiters, no version.</summary>
        public virtual void Jf()
        {
            delimiters = new Bxa();
            xh(delimiters);
            version = "";
        }

        /// <summary>Resets what an interchange set: the version.</summary>
        public virtual void JG()
        {
            version = "";
        }

        /// <summary>Turns on or off the code lists that BLJ attaches to the envelope elements.</summary>
        public virtual void fe(bool value)
        {
            qualifierCodes = value;
        }

        public bool w()
        {
            return qualifierCodes;
        }

        public Bxa B()
        {
            return delimiters;
        }

        /// <summary>Takes over the given delimiters.</summary>
        protected internal virtual void fy(Bxa value)
        {
            if (value != null && value != delimiters) delimiters.TU(value);
        }

        public virtual string JJ()
        {
            return version;
        }

        protected internal virtual void fl(string value)
        {
            version = value == null ? "" : value;
        }

        /// <summary>Control number in a trailer: its second element.</summary>
        public virtual string fN(Bgd segment)
        {
            return segment.F(1);
        }

        /// <summary>The wrapped standard of the XML and JSON forms; null for the others.</summary>
        public virtual BLe Jh()
        {
            return null;
        }

        /// <summary>Whether elements may repeat.</summary>
        public virtual bool Jr()
        {
            return false;
        }

        /// <summary>Whether the standard has an interchange envelope.</summary>
        public virtual bool JZ()
        {
            return true;
        }

        /// <summary>Whether an interchange is closed by a trailer.</summary>
        public virtual bool ps()
        {
            return true;
        }

        /// <summary>Whether the transaction header is counted in the segment count.</summary>
        public virtual bool pc()
        {
            return true;
        }

        /// <summary>Whether a transaction is closed by a trailer that counts its segments.</summary>
        public virtual bool pb()
        {
            return true;
        }

        /// <summary>Whether control numbers in trailers are checked.</summary>
        public virtual bool Jp()
        {
            return true;
        }

        /// <summary>Number of elements in a fixed-form segment; 0 where segments are delimited.</summary>
        public virtual int pA()
        {
            return 0;
        }

        /// <summary>Whether a segment is written even where footers are left out.</summary>
        public virtual bool fm(Bgd segment)
        {
            return false;
        }

        /// <summary>Fills a transaction trailer: segment count, then the header's control number.</summary>
        public virtual void WG(BKY schema, Bgd header, Bgd segment, int count)
        {
            BKC definition = null;
            if (schema != null && schema.E() > 0) definition = schema.D(schema.E() - 1) as object as BKC;
            FillTrailer(definition != null ? definition : fW(i()), i(), count, ControlNumber(header, 3), segment);
        }

        /// <summary>Fills a group trailer: transaction count, then the header's control number.</summary>
        public virtual void QK(Bgd header, Bgd segment, int count)
        {
            FillTrailer(fW(S()), S(), count, ControlNumber(header, 2), segment);
        }

        /// <summary>Fills an interchange trailer: group (or transaction) count, then the header's control number.</summary>
        public virtual void QW(Bgd header, Bgd segment, int count)
        {
            FillTrailer(fW(C()), C(), count, ControlNumber(header, 1), segment);
        }

        private string ControlNumber(Bgd header, int level)
        {
            // The header may be the blank trailer itself (an implied trailer); then there is none.
            try
            {
                return level == 1 ? xZ(header) : level == 2 ? fs(header) : fc(header);
            }
            catch (ewr)
            {
                return "";
            }
        }

        /// <summary>
        /// Sets the count and, where the standard's trailers carry one (those whose control numbers are
        /// checked, Jp), the control number: TRADACOMS's MTR, EOB and END hold the count alone.
        /// </summary>
        private void FillTrailer(BKC definition, string tag, int count, string controlNumber, Bgd segment)
        {
            segment.j(definition);
            if (segment.S() == null) segment.n(tag);
            segment.n(0, count);
            if (Jp()) segment.S(1, controlNumber);
        }

        /// <summary>The namespace of the XML form.</summary>
        public string M()
        {
            return xmlNamespace;
        }

        public void S(string value)
        {
            xmlNamespace = value == null ? "" : value;
        }

        public string[] P() { return k; }
        public string g() { return k[0]; }
        public string t() { return k[1]; }
        public string L() { return k[2]; }
        public string i() { return k[3]; }
        public string S() { return k[4]; }
        public string C() { return k[5]; }
        public bool C(string tag) { return IsTag(tag, 0); }
        public bool Y(string tag) { return IsTag(tag, 1); }
        public bool w(string tag) { return IsTag(tag, 2); }
        public bool M(string tag) { return IsTag(tag, 3); }
        public bool L(string tag) { return IsTag(tag, 4); }
        public bool j(string tag) { return IsTag(tag, 5); }

        private bool IsTag(string tag, int slot)
        {
            return !string.IsNullOrEmpty(tag) && tag.Equals(k[slot]);
        }

        /// <summary>
        /// Reads an EDIFACT service string advice ("UNA:+.? '"): component separator, element
        /// separator, decimal mark, release character (a space means none), repetition separator,
        /// then the segment terminator when the text holds one.
        /// </summary>
        public static void g(string una, Bxa value)
        {
            if (una == null || una.Length < 8) throw new ewr(1003, "Invalid UNA segment: " + una);
            value.w(una[3]);
            value.S(una[4]);
            value.a(una[6] == ' ' ? '\0' : una[6]);
            value.o(una[7]);
            if (una.Length > 8) value.B(una[8]);
        }

        /// <summary>
        /// Writes an element value, padded to the minimum length of its definition (numbers, type 4, with leading
        /// zeros; identifiers and text, types 1 and 3, with trailing spaces, as the async twin Jwz.k does), with the
        /// release character before each delimiter in it. A header element that
        /// declares the delimiters (fixed length and made only of them: X12's ISA11 and ISA16, HL7's encoding
        /// characters in FHS, BHS and MSH) is written as it is: the header is read by position.
        /// </summary>
        public static void E(BNo definition, string value, Bxa delimiters, StringBuilder output)
        {
            if (definition != null && (value ?? "").Length < definition.M())
                value = definition.a() == 4 ? (value ?? "").PadLeft(definition.M(), '0') : definition.a() == 1 || definition.a() == 3 ? (value ?? "").PadRight(definition.M()) : value;
            if (definition != null && value != null && value.Length > 0 && value.Length == definition.M() && value.Length == definition.Js() && DelimitersOnly(value, delimiters))
                output.Append(value);
            else delimiters.M(value, output);
        }

        private static bool DelimitersOnly(string value, Bxa delimiters)
        {
            foreach (char c in value)
                if (!delimiters.D(c)) return false;
            return true;
        }

        /// <summary>Appends count copies of a character (nothing when count is 0 or less).</summary>
        public static void a(int count, char c, StringBuilder output)
        {
            if (count > 0) output.Append(c, count);
        }
    }
}
