/*
 * Converts segments to XML text and back, and hands standard-specific work to a translator object
 * chosen from the interchange header tag. R writes one segment at a time: header segments get an
 * opening element and a Meta block of their elements, and ordinary segments get an element typed
 * Segment. j parses an XML fragment with a reused oB parser that is given this object, and G and r
 * step through a three-value parseState to build headers, body segments and trailers. The Start
 * methods reset the group, transaction and segment counters, and r passes these counters to the
 * translator when a trailer closes. Options read by q, such as x12Flag and x12Option, must be set
 * before the interchange header is read, because q reads them only when it creates the translator.
 */
namespace alviVia
{
    using System;
    using System.Text;
    using System.Threading.Tasks;
    /// <summary>
    /// Both directions share one set of fields. The writer R uses only openTransactionTag and the
    /// configuration fields. The reader keeps headers, counters, pendingTrailer and parseState from
    /// one call of j to the next.
    /// </summary>
    sealed class JdJ : Jwz, ag
    {
        /// <summary>
        /// Standard-specific delegate, set only by q, which StartInterchange calls once the header
        /// tag is known. While it is null, most overrides fall back to an empty string, null or the
        /// base class.
        /// </summary>
        private Jwz translator; 
        /// <summary>
        /// Counts body segments seen in the current transaction. Header and trailer are not
        /// counted, which is why r adds two when it closes a transaction.
        /// </summary>
        private int segmentCount;
        /// <summary>
        /// transactionCount counts transactions since the last group or interchange start, and
        /// groupCount counts groups since the interchange start. Both feed the trailer calls in r.
        /// </summary>
        private int transactionCount, groupCount;
        /// <summary>
        /// delimitersRead records that the Interchange element carried a Delimiters attribute long
        /// enough to use. x12Flag and x12Option are read only by q when it creates a Jxu, so they
        /// must be set before the interchange header is reached.
        /// </summary>
        private bool delimitersRead = false, x12Flag = true, x12Option = true;
        /// <summary>
        /// Mode 1 writes descriptions as XML comments before elements, mode 0 writes them as desc
        /// attributes, and any other value writes neither.
        /// </summary>
        private int descriptionMode = 0;
        /// <summary>
        /// The three headers are built by the Start methods. pendingTrailer holds a trailer that r
        /// kept until TakeTrailer pairs it with a closing Interchange, FunctionalGroup or
        /// TransactionSet element.
        /// </summary>
        private JBe interchangeHeader, groupHeader, transactionHeader, pendingTrailer;
        /// <summary>
        /// Passed to element.g and component.P before the writers read tags.
        /// </summary>
        private bool nameOption = false;
        /// <summary>
        /// Forwarded to the V option of both the main parser and the template parsers.
        /// </summary>
        private bool parserOption = false;
        /// <summary>
        /// Result slot of j. r sets it when a header, segment or trailer is completed, and j clears
        /// it at the start of each call.
        /// </summary>
        private JBe currentSegment = null;
        /// <summary>
        /// G sets this when a type attribute is neither Loop nor Segment. j turns a non-null value
        /// into a null result.
        /// </summary>
        private string parseError;

        /// <summary>
        /// Name of the transaction wrapper element that R has opened and not yet closed; empty when
        /// none is open.
        /// </summary>
        private string openTransactionTag = "";
        /// <summary>
        /// These XML fragments supply the header node when G reads the matching start tag. This
        /// lets headers come from configuration instead of from a Meta block.
        /// </summary>
        private string interchangeTemplate = "";
        private string groupTemplate = "";
        private string transactionTemplate = "";
        /// <summary>
        /// Created on first use by Parse and reused after that.
        /// </summary>
        private oB xmlParser = null;
        /// <summary>
        /// 0 means outside transaction bodies, 1 means inside a transaction set between segments,
        /// and 2 means inside a segment element.
        /// </summary>
        private int parseState = 0;
        /// <summary>
        /// Depth of elements nested inside the segment element being read while parseState is 2.
        /// </summary>
        private int skipDepth = 0;

        /// <summary>
        /// Controls whether R adds the Delimiters attribute to the interchange opening tag. Neither
        /// P nor eW resets it.
        /// </summary>
        private bool writeDelimiters = true;

        /// <summary>
        /// P(false) runs first and sets x12Flag to false, but the assignment below sets it back to
        /// true. This constructor therefore ends with x12Flag true.
        /// </summary>
        public JdJ() : base()
        {
            InitTags();
            P(false); this.segmentCount = 0; transactionCount = 0; groupCount = 0;
            delimitersRead = false; x12Flag = true; this.x12Option = true; descriptionMode = 0; nameOption = false; parserOption = false;
            writeDelimiters = true;
        }
        /// <summary>
        /// Same as the parameterless constructor, except that x12Flag keeps the passed flag, which
        /// q later hands to Jxu.
        /// </summary>
        public JdJ(bool flag) : base()
        {
            InitTags();
            P(flag); this.segmentCount = 0; transactionCount = 0; groupCount = 0;
            delimitersRead = false; x12Flag = flag; this.x12Option = true; descriptionMode = 0; nameOption = false; parserOption = false;
            writeDelimiters = true;
        }

        /// <summary>
        /// Full reset. eW must run before x12Flag is assigned, because eW itself sets x12Flag to
        /// true. Unlike eW alone, this also drops the translator and any half-built headers and
        /// trailer.
        /// </summary>
        public void P(bool flag) { base.eI(); eW(); translator = null; interchangeHeader = null; groupHeader = null; transactionHeader = null; this.pendingTrailer = null; x12Flag = flag; this.x12Option = true; descriptionMode = 0; nameOption = false; parserOption = false; currentSegment = null; parseError = null; xmlParser = null; parseState = 0; skipDepth = 0; }

        /// <summary>
        /// Takes effect only for a translator that q creates later.
        /// </summary>
        public void B(bool flag) { x12Flag = flag; }
        public void M(bool value)
        {
            this.x12Option = value;
        }
        /// <summary>
        /// Forwards the value to the current translator only when it differs from S(), so repeated
        /// calls with the same value do nothing. q copies S() into new translators for codes 0 and
        /// 1.
        /// </summary>
        public override void es(bool value)
        {
            if (value != this.S())
            {
                base.es(value);

                if (translator != null)
                {
                    translator.es(value);
                }
            }
        }
        public void w(int mode)
        {
            descriptionMode = mode;
        }
        public void g(bool value)
        {
            nameOption = value;
        }
        public void t(bool value)
        {
            parserOption = value;
        }
        public void L(String template)
        {
            this.interchangeTemplate = template;
        }
        public void i(String template)
        {
            groupTemplate = template;
        }
        public void S(String template)
        {
            transactionTemplate = template;
        }
        /// <summary>
        /// True only after an Interchange element with a Delimiters attribute of at least five
        /// characters was read. G clears it at every Interchange start.
        /// </summary>
        public bool X()
        {
            return delimitersRead;
        }
        /// <summary>
        /// C, w() and u act only when the translator's eA() equals Jwy.DS, and then cast it to Jwo.
        /// Otherwise C and u do nothing and w() returns 1.
        /// </summary>
        public void C(int value)
        {
            if (translator != null && translator.eA() == Jwy.DS)
            {
                Jwo edifact = (Jwo)translator;
                edifact.S(value);
            }
        }
        public int w()
        {
            if (translator != null && translator.eA() == Jwy.DS)
            {
                Jwo edifact = (Jwo)translator;
                return edifact.Y();
            }
            else
                return 1;
        }
        public void u(String value)
        {
            if (translator != null && translator.eA() == Jwy.DS)
            {
                Jwo edifact = (Jwo)translator;
                edifact.C(value);
            }
        }
        public void Y(bool value)
        {
            writeDelimiters = value;
        }

        /// <summary>
        /// Reports Jwy.TAG whatever translator is set, unlike the delegating members that follow.
        /// </summary>
        public override int eA()
        {
            return Jwy.TAG;
        }

        /// <summary>
        /// Sets all five delimiter slots to '\0' instead of delegating.
        /// </summary>
        public override void yv(Jwf delimiters)
        {
            delimiters.a('\0'); delimiters.w('\0'); delimiters.X('\0'); delimiters.R('\0'); delimiters.Y('\0');
        }
        /// <summary>
        /// This member and the next three return the translator's answer, or an empty string when
        /// no translator is set.
        /// </summary>
        public override String yU(JBe segment)
        {
            if (translator != null)
            {
                return translator.yU(segment);
            }
            return "";
        }
        public override String yd(JBe segment)
        {
            if (translator != null)
            {
                return translator.yd(segment);
            }
            return "";
        }
        public override String yG(JBe segment)
        {
            if (translator != null)
            {
                return translator.yG(segment);
            }
            return "";
        }
        public override String yr(JBe segment)
        {
            if (translator != null)
            {
                return translator.yr(segment);
            }
            return "";
        }
        /// <summary>
        /// ey and eb fall back to the base class rather than to an empty string.
        /// </summary>
        public override String ey()
        {
            if (translator != null)
            {
                return translator.ey();
            }
            return base.ey();
        }
        /// <summary>
        /// Both the translator and the base class receive the value, the translator first.
        /// </summary>
        protected internal override void ec(String value)
        {
            if (translator != null)
            {
                translator.ec(value);
            }
            base.ec(value);
        }
        public override JxN yf(String name)
        {
            if (translator != null)
                return translator.yf(name);
            else
                return null;
        }
        public override String eb(JBe segment)
        {
            if (translator != null)
                return translator.eb(segment);
            else
                return base.eb(segment);
        }
        public override bool ee()
        {
            return translator != null ? translator.ee() : base.ee();
        }
        /// <summary>
        /// Returns the delegate itself, which is null until q sets it.
        /// </summary>
        public override Jwz el()
        {
            return translator;
        }
        public override void yx(JBe segment)
        {
            if (translator != null)
            {
                translator.yx(segment);
            }
        }
        /// <summary>
        /// Ignores source and returns j's result without awaiting anything. No error array is
        /// passed, so a parse error shows only as a null result.
        /// </summary>
        public override async Task<JBe> be(JdP source, String text)
        {
            return j(text, null);
        }
        public override String eK()
        {
            return "";
        }
        /// <summary>
        /// yJ, yp and cZ let the translator handle the segment first. They then always call
        /// segment.i with this class's j(), a() and F() respectively, even when no translator is
        /// set.
        /// </summary>
        public override void yJ(JBe segment)
        {
            if (translator != null)
            {
                translator.yJ(segment);
            }
            segment.i(this.j());
        }
        public override void yp(JBe segment)
        {
            if (translator != null)
            {
                translator.yp(segment);
            }
            segment.i(this.a());
        }
        public override void cZ(JxS schema, String name, JBe segment)
        {
            if (translator != null)
            {
                translator.cZ(schema, name, segment);
            }
            segment.i(this.F());
        }
        /// <summary>
        /// Left empty, unlike its neighbours, so nothing is delegated.
        /// </summary>
        public override void yh(JBe segment)
        {
        }
        /// <summary>
        /// ch, bs and cr follow the same pattern on the trailer, calling trailer.i with cn(), z()
        /// and M(). r calls the translator's versions directly, not these.
        /// </summary>
        public override void ch(JBe header, JBe trailer, int count)
        {
            if (translator != null)
            {
                translator.ch(header, trailer, count);
            }
            trailer.i(this.cn());
        }
        public override void bs(JBe header, JBe trailer, int count)
        {
            if (translator != null)
            {
                translator.bs(header, trailer, count);
            }
            trailer.i(this.z());
        }
        public override void cr(JxS schema, JBe header, JBe trailer, int count)
        {
            if (translator != null)
            {
                translator.cr(schema, header, trailer, count);
            }
            trailer.i(this.M());
        }

        /// <summary>
        /// Resets parse state, counters, templates and options but keeps the translator and the
        /// headers; P clears those as well.
        /// </summary>
        public override void eW()
        { 
            base.eW(); openTransactionTag = ""; this.interchangeTemplate = ""; transactionTemplate = ""; groupTemplate = ""; this.segmentCount = 0; transactionCount = 0; groupCount = 0;
            delimitersRead = false; x12Flag = true; this.x12Option = true; descriptionMode = 0; nameOption = false; parserOption = false; currentSegment = null; parseError = null; xmlParser = null; parseState = 0; skipDepth = 0;
        }

        /// <summary>
        /// Each call creates a fresh translator, so settings made on the previous one are lost.
        /// Codes 0 and 1 also copy S() into it. Code 0 also passes x12Flag to the constructor,
        /// calls i(false) and applies x12Option. Any code not listed, such as the -1 used by
        /// StartInterchange, leaves the translator null.
        /// </summary>
        public void q(int standard)
        {
            if (standard == 0)
            {
                translator = new Jxu(x12Flag);
                translator.es(this.S());
                Jxu x12 = (Jxu)translator; x12.i(false); x12.L(this.x12Option);
            }
            else if (standard == 7)
            {
                translator = new JwY();
            }
            else if (standard == 1)
            {
                translator = new Jwo();
                translator.es(this.S());
            }
            else if (standard == 3)
            {
                translator = new Jxh();
            }
            else if (standard == 4)
            {
                translator = new JxC();
            }
            else if (standard == 5)
            {
                translator = new JdM();
            }
            else
            {
                translator = null;
            }
        }

        /// <summary>
        /// Each call clears the result and the error but not parseState, headers or counters, so an
        /// element left open by an earlier call is continued. It returns the segment completed last
        /// during this parse, or null when none was completed or an error was recorded. On error
        /// the message goes into errors[0] when an array with at least one slot is given.
        /// </summary>
        public JBe j(String xml, String[] errors)
        {
            currentSegment = null; parseError = null; Parse(xml);
            if (parseError != null)
            {
                if (errors != null && errors.Length != 0)
                {
                    errors[0] = parseError;
                }
                return null;
            }
            return currentSegment;
        }
        /// <summary>
        /// Writes one segment as XML, choosing the form by which base predicate matches its tag. M
        /// or S gives a bare opening tag. t closes the open transaction wrapper and then opens the
        /// tag. P, j and D give an opening tag plus a Meta block. Header forms close only the Meta
        /// block and leave the outer element open; ordinary segments close their own element.
        /// </summary>
        public void R(JBe segment, String newLine, bool allElements, bool codeValueMode, StringBuilder output)
        {
            // Set for header forms so that the closing tag written at the end is </Meta> rather
            // than the segment's element.
            bool inMeta = false;
            String tag = segment.E();
            String elementTag = tag;
            if (this.M(tag) || ((Jwz)this).S(tag))
            {
                output.Append('<'); output.Append(tag); output.Append('>');
            }
            else if (this.t(tag))
            {
                // Closes the wrapper that the D branch opened before the element passing t is
                // written.
                if (openTransactionTag.Length > 0)
                {
                    output.Append("</"); output.Append(openTransactionTag); output.Append('>'); output.Append(newLine);
                }
                openTransactionTag = ""; output.Append('<'); output.Append(tag); output.Append('>');
            }
            else
            {
                // On this form the Delimiters and namespace attributes go on the element itself,
                // before any Meta block.
                if (this.P(tag))
                {
                    output.Append('<'); output.Append(tag); AppendDelimiters(output);
                    if (!Jwq.j(this.E()))
                    {
                        output.Append(" xmlns=\""); output.Append(this.E()); output.Append("\"");
                    }
                    output.Append(" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">");
                    // Under this test the method stops after the opening tag and writes no Meta
                    // block. G uses the same test to resume without a header node.
                    if (translator != null && !translator.eN())
                    {
                        return;
                    }
                    output.Append(newLine);
                    output.Append('<'); output.Append("Meta"); output.Append('>'); output.Append(newLine);
                    inMeta = true;
                }
                else if (this.j(tag))
                {
                    output.Append('<'); output.Append(tag); output.Append('>'); output.Append(newLine);
                    output.Append('<'); output.Append("Meta"); output.Append('>'); output.Append(newLine);
                    inMeta = true;
                }
                else if (this.D(tag))
                {
                    output.Append('<'); output.Append(tag); output.Append('>'); output.Append(newLine);
                    // The wrapper name comes from GetTransactionTag: TX- followed by the schema's
                    // R() value, or TX-NoSchema. It stays in openTransactionTag until the t branch
                    // closes it.
                    openTransactionTag = GetTransactionTag(segment.H()); if (openTransactionTag.Length > 0)
                    {
                        output.Append('<'); output.Append(openTransactionTag); output.Append(" "); output.Append("type"); output.Append("=\"");
                        output.Append("TransactionSet"); output.Append("\">"); output.Append(newLine);
                    }
                    output.Append('<'); output.Append("Meta"); output.Append('>'); output.Append(newLine);
                    inMeta = true;
                }
                else
                {
                    // For an ordinary segment, the text from the info in segment.H() becomes a
                    // comment in mode 1 or a desc attribute in mode 0.
                    JxN info = segment.H();
                    if (info != null && (descriptionMode == 1))
                    {
                        AppendComment(info.L(), newLine, output);
                    }
                    // Suppose Jwq.n gives an element name different from the tag and Jwq.j holds
                    // for segment.C(). Then the tag is stored with C, and the check below writes
                    // C() as the SegmentName attribute. BuildSegment reads that attribute back and
                    // passes it to i.
                    elementTag = Jwq.n(tag, 'S');
                    if (Jwq.j(segment.C()) && !elementTag.Equals(tag))
                    {
                        segment.C(tag);
                    }
                    output.Append('<'); output.Append(elementTag); output.Append(" "); output.Append("type"); output.Append("=\""); output.Append("Segment"); output.Append("\"");
                    if (!Jwq.j(segment.C()))
                    {
                        output.Append(" "); output.Append("SegmentName"); output.Append("=\""); output.Append(segment.C()); output.Append("\"");
                    }
                    if (info != null && (descriptionMode == 0))
                    {
                        AppendDescription(info.L(), output);
                    }
                    output.Append('>'); output.Append(newLine);
                }
                // One-slot array shared by the writers across all elements of this segment. It
                // lets each writer see the previous element's tag and mark adjacent but distinct
                // elements with repeat="false".
                String[] lastName = new String [1];
                // When allElements is set, counts come from a() and u(); otherwise D() and n() are
                // used.
                int elementCount = allElements ? segment.a() : segment.D();
                for (int index = 0; index < elementCount; index++)
                {
                    JeL element = segment.Y(index);
                    int repeatCount = allElements ? element.u() : element.n();
                    // Each repetition is written as its own element. With a repeat count of zero,
                    // the writer is called once with -1, which skips selecting a repetition with
                    // t.
                    if (element.w())
                    {
                        if (repeatCount > 0)
                        {
                            for (int repeat = 0; repeat < repeatCount; repeat++)
                            {
                                WriteComposite(output, element, repeat, newLine, lastName, allElements, codeValueMode);
                            }
                        }
                        else
                        {
                            WriteComposite(output, element, -1, newLine, lastName, allElements, codeValueMode);
                        }
                    }
                    else
                    {
                        if (repeatCount > 0)
                        {
                            for (int repeat = 0; repeat < repeatCount; repeat++)
                            {
                                WriteElement(output, element, repeat, newLine, lastName, codeValueMode);
                            }
                        }
                        else
                        {
                            WriteElement(output, element, -1, newLine, lastName, codeValueMode);
                        }
                    }
                }
                // Header forms leave the outer element open and close only Meta.
                if (inMeta)
                {
                    output.Append("</"); output.Append("Meta"); output.Append('>');
                }
                else
                {
                    output.Append("</"); output.Append(elementTag); output.Append('>');
                }
            }
        }
        /// <summary>
        /// Returns the trailer r stored in pendingTrailer when its E() matches tag by Jwq.w;
        /// otherwise returns a new segment given tag through i. pendingTrailer is cleared either
        /// way, so a stored trailer never serves two closings.
        /// </summary>
        private JBe TakeTrailer(String tag)
        {
            JBe trailer = this.pendingTrailer;
            this.pendingTrailer = null;
            if (trailer == null || !Jwq.w(trailer.E(), tag))
            {
                trailer = new JBe();
                trailer.i(tag);
            }
            return trailer;
        }
        /// <summary>
        /// Initial tag list for base.I. StartInterchange replaces it with the translator's n() once
        /// the header tag is known.
        /// </summary>
        private void InitTags()
        {
            base.I = new String[] { "Interchange", "FunctionalGroup", "TransactionSet", "/TransactionSet", "/FunctionalGroup", "/Interchange" };
        }
        /// <summary>
        /// Escapes text with w. Null or empty text writes nothing, not even the newline.
        /// </summary>
        private void AppendComment(String text, String newLine, StringBuilder output)
        {
            if (text == null || text.Length <= 0)
            {
                return;
            }
            output.Append("<!--"); w(text, output); output.Append("-->"); output.Append(newLine);
        }
        /// <summary>
        /// In mode 1 the value text is also written as a comment, with no newline. With
        /// codeValueMode the pair becomes Code and Value children, and an empty one is self-closed;
        /// without it only the code is appended. The code is appended as given, since callers pass
        /// text already escaped by w, while the value is escaped here. For example, code 01 with
        /// value Cash gives &lt;Code&gt;01&lt;/Code&gt;&lt;Value&gt;Cash&lt;/Value&gt;.
        /// </summary>
        private void AppendCodeValue(String code, String value, bool codeValueMode, StringBuilder output)
        {
            if (descriptionMode == 1)
            {
                AppendComment(value, "", output);
            }
            if (codeValueMode)
            {
                if (code == null || code.Length == 0)
                {
                    output.Append("<"); output.Append("Code"); output.Append("/>");
                }
                else
                {
                    output.Append("<"); output.Append("Code"); output.Append(">"); output.Append(code); output.Append("</"); output.Append("Code"); output.Append(">");
                }
                if (value == null || value.Length == 0)
                {
                    output.Append("<"); output.Append("Value"); output.Append("/>");
                }
                else
                {
                    output.Append("<"); output.Append("Value"); output.Append(">"); w(value, output); output.Append("</"); output.Append("Value"); output.Append(">");
                }
            }
            else
            {
                output.Append(code);
            }
        }
        /// <summary>
        /// Writes a leading space, then desc with the escaped text; writes nothing for null or
        /// empty text.
        /// </summary>
        private void AppendDescription(String text, StringBuilder output)
        {
            if (text == null || text.Length <= 0)
            {
                return;
            }
            output.Append(" "); output.Append("desc"); output.Append("=\""); w(text, output); output.Append("\"");
        }
        /// <summary>
        /// Turns one element node into a segment. The segment takes the element name without its
        /// prefix, replaced by the SegmentName attribute when present, and gets one element per
        /// child. A child counts as composite when its type is Composite, or when it has children
        /// other than exactly a Code then a Value. A Code and Value child contributes only its
        /// first child's text, which undoes AppendCodeValue.
        /// </summary>
        private JBe BuildSegment(oJ node)
        {
            JBe segment = new JBe();
            segment.i(this.StripPrefix(node.L()));
            String segmentName = node.B("SegmentName");
            if (!Jwq.j(segmentName))
            {
                segment.i(segmentName);
            }
            JeL lastElement = null;
            String lastName = "";
            bool lastComposite = false;
            bool isNew = true;
            for (oJ child = node.z(); child != null; child = child.fk())
            {
                JeL element = null;
                String name = this.StripPrefix(child.L());
                bool isComposite = Jwq.P(child.B("type"), "Composite") || ((child.fJ() > 0) && (!((child.fJ() == 2) && "Code".Equals(child.Bl(0).L()) && "Value".Equals(child.Bl(1).L()))));
                bool noRepeat = Jwq.P(child.B("repeat"), "false");
                isNew = true;
                // A child with the same name and composite flag as the previous one is added to
                // the previous element after calling its gi, rather than creating a new element. A
                // child marked repeat="false" is the exception, which is why the writers emit that
                // attribute.
                if (!noRepeat && lastElement != null && lastName.Equals(name) && lastComposite == isComposite)
                {
                    element = lastElement;
                    element.gi();
                    isNew = false;
                }
                else
                {
                    element = new JeL();
                    element.j(name);
                    lastElement = element;
                    lastName = name;
                    lastComposite = isComposite;
                }
                // Components are read one level deep and subcomponents one level further. A
                // component holding a Code and Value pair takes the text of its first child.
                if (isComposite)
                {
                    for (int index = 0; index < child.fJ(); index++)
                    {
                        oJ componentNode = child.Bl(index);
                        Jeg component = new Jeg();
                        component.g(this.StripPrefix(componentNode.L()));
                        bool componentIsComposite = Jwq.P(componentNode.B("type"), "Composite") || ((componentNode.fJ() > 0) && (!((componentNode.fJ() == 2) && "Code".Equals(componentNode.Bl(0).L()) && "Value".Equals(componentNode.Bl(1).L()))));
                        if (componentIsComposite)
                        {
                            for (int subIndex = 0; subIndex < componentNode.fJ(); subIndex++)
                            {
                                oJ subNode = componentNode.Bl(subIndex);
                                Jeg subComponent = new Jeg();
                                subComponent.g(this.StripPrefix(subNode.L()));
                                subComponent.j(subNode.fT());
                                component.V(subComponent);
                            }
                        }
                        else if (componentNode.fJ() <= 0)
                        {
                            component.j(componentNode.fT());
                        }
                        else
                        {
                            component.j(componentNode.Bl(0).fT());
                        }
                        element.u(component);
                    }
                }
                else if (child.fJ() <= 0)
                {
                    element.F(child.fT());
                }
                else
                {
                    element.F(child.Bl(0).fT());
                }
                // Only new elements are added; merged children went into an element already in the
                // segment.
                if (isNew)
                {
                    segment.z(element);
                }
            }
            return segment;
        }
        /// <summary>
        /// Writes one repetition of a composite as an element typed Composite, with one child per
        /// component. A component whose info H() holds gets one grandchild per subcomponent. A
        /// repeat of -1 means t is not called before the components are read.
        /// </summary>
        private void WriteComposite(StringBuilder output, JeL element, int repeat, String newLine, String[] lastName, bool allElements, bool codeValueMode)
        { 
            Jwu info = element.a();
            element.g(nameOption);
            String tag = Jwq.C(element.k()); 
            if (info != null && (descriptionMode == 1))
            { 
                AppendComment(info.V(), newLine, output);
            }
            output.Append("<"); 
            output.Append(tag);
            output.Append(" "); 
            output.Append("type"); 
            output.Append("=\""); 
            output.Append("Composite"); 
            output.Append("\""); 
            // The first element with a given tag only records it. A later element with the same
            // tag at repeat -1 or 0 is a new element, not another repetition, so it gets
            // repeat="false" to keep BuildSegment from merging it. Repeats above zero omit the
            // attribute and merge back.
            if (!Jwq.w(lastName[0], tag))
            { 
                lastName[0] = tag;
            }
            else if ((repeat == -1) || (repeat == 0))
            { 
                output.Append(" "); 
                output.Append("repeat"); 
                output.Append("=\""); 
                output.Append("false"); 
                output.Append("\"");
            }
            if (info != null && (descriptionMode == 0))
            { 
                AppendDescription(info.V(), output);
            }
            output.Append(">");
            output.Append(newLine); 
            if (repeat != -1)
            { 
                element.t(repeat);
            }
            // When allElements is set, counts come from L() and, for subcomponents, S(); otherwise
            // gk() and j() are used.
            int count = allElements ? element.L() : element.gk(); 
            for (int index = 0; index < count; index++)
            { 
                Jeg component = element.o(index); 
                component.P(nameOption); 
                String componentTag = Jwq.C(component.k()); 
                // An unnamed component gets the composite tag plus its 1-based position, so the
                // third component of C040 becomes C040.3. Subcomponents extend the component tag
                // the same way.
                if (componentTag.Length <= 0)
                { 
                    componentTag = tag + ".";
                    componentTag = componentTag + (index + 1);
                }
                Jwu componentInfo = component.D(); 
                bool isComposite = (componentInfo != null && componentInfo.H()); 
                if (componentInfo != null && descriptionMode == 1)
                { 
                    AppendComment(componentInfo.V(), newLine, output);
                }
                output.Append("<"); 
                output.Append(componentTag); 
                if (componentInfo != null && descriptionMode == 0)
                { 
                    AppendDescription(componentInfo.V(), output);
                }
                if (isComposite)
                { 
                    output.Append(" "); 
                    output.Append("type"); 
                    output.Append("=\""); 
                    output.Append("Composite"); 
                    output.Append("\"");
                }
                output.Append(">");
                StringBuilder value = new StringBuilder(); 
                if (!isComposite)
                { 
                    w(component.a(), value);
                    // Operator precedence reads this as componentInfo != null && ((descriptionMode
                    // == 1) | codeValueMode). When the info's V() holds, the code-value form
                    // replaces the plain text, and value is nulled so the text is not written
                    // twice.
                    if (componentInfo != null && descriptionMode == 1 | codeValueMode)
                    { 
                        String description = ((Jtu)componentInfo).le(component.a());
                        if (((Jtu)componentInfo).V())
                        { 
                            AppendCodeValue(value.ToString(), description, codeValueMode, output);
                            value = null;
                        }
                    }
                }
                else
                { 
                    int subCount = allElements ? component.S() : component.j(); 
                    // A newline follows the opening tag only when subcomponents follow, so an
                    // empty composite component stays on one line.
                    if (subCount > 0)
                    {output.Append(newLine);} 
                    for (int subIndex = 0; subIndex < subCount; subIndex++)
                    { 
                        Jeg subComponent = component.n(subIndex); 
                        subComponent.P(nameOption); 
                        String subTag = Jwq.C(subComponent.k()); 
                        if (subTag.Length <= 0)
                        { 
                            subTag = componentTag + ".";
                            subTag = subTag + (subIndex + 1);
                        }
                        Jtu subInfo = (Jtu)subComponent.D(); 
                        if (subInfo != null && descriptionMode == 1)
                        { 
                            AppendComment(((Jwu)subInfo).V(), newLine, output);
                        }
                        output.Append("<"); 
                        output.Append(subTag); 
                        if (subInfo != null && descriptionMode == 0)
                        { 
                            AppendDescription(((Jwu)subInfo).V(), output);
                        }
                        output.Append(">");
                        StringBuilder subValue = new StringBuilder(); 
                        w(subComponent.a(), subValue);
                        if (subInfo != null && descriptionMode == 1 | codeValueMode)
                        { 
                            String subDescription = subInfo.le(subComponent.a()); 
                            if (subInfo.V())
                            { 
                                AppendCodeValue(subValue.ToString(), subDescription, codeValueMode, output);
                                subValue = null;
                            }
                        }
                        if (subValue != null)
                        output.Append(subValue.ToString()); 
                        output.Append("</"); 
                        output.Append(subTag); 
                        output.Append(">");
                        output.Append(newLine);
                    }
                }
                if (value != null)
                output.Append(value.ToString()); 
                output.Append("</"); 
                output.Append(componentTag); 
                output.Append(">");
                output.Append(newLine);
            }
            output.Append("</"); 
            output.Append(tag); 
            output.Append(">");
            output.Append(newLine);
        }
        /// <summary>
        /// Writes one repetition of a simple element. An empty value becomes a self-closing tag,
        /// with xsi:nil="true" when the info's C() holds and its Y() is above zero. When
        /// codeValueMode is on and V() holds, an empty value becomes an empty Code and Value pair
        /// instead.
        /// </summary>
        private void WriteElement(StringBuilder output, JeL element, int repeat, String newLine, String[] lastName, bool codeValueMode)
        { 
            if (repeat != -1)
            { 
                element.t(repeat);
            }
            Jtu info = (Jtu)element.a(); 
            if (info != null && (descriptionMode == 1))
            { 
                AppendComment(((Jwu)info).V(), newLine, output);
            }
            element.g(nameOption);
            String tag = Jwq.C(element.k()); 
            output.Append("<"); 
            output.Append(tag); 
            // Same repeat="false" rule as in WriteComposite.
            if (!tag.Equals(lastName[0]))
            { 
                lastName[0] = tag;
            }
            else if ((repeat == -1) || (repeat == 0))
            { 
                output.Append(" "); 
                output.Append("repeat"); 
                output.Append("=\""); 
                output.Append("false"); 
                output.Append("\"");
            }
            if (info != null && (descriptionMode == 0))
            { 
                AppendDescription(((Jwu)info).V(), output);
            }
            StringBuilder value = new StringBuilder(); 
            w(element.i(), value); 
            if (value.Length <= 0)
            { 
                if (codeValueMode && info != null && info.V())
                { 
                    output.Append(">"); 
                    AppendCodeValue("", "", codeValueMode, output); 
                    output.Append("</"); 
                    output.Append(tag); 
                    output.Append(">");
                }
                else
                { 
                    output.Append(info != null && info.C() && info.Y() > 0 ? " xsi:nil=\"true\"/>" : "/>");
                }
            }
            else
            { 
                output.Append(">"); 
                // Reads as info != null && ((descriptionMode == 1) | codeValueMode) && !info.H().
                // The code-value form is used only when V() also holds.
                if (info != null && (descriptionMode == 1) | codeValueMode && !info.H())
                { 
                    Jtu elementInfo = info; 
                    String description = elementInfo.le(element.i()); 
                    if (elementInfo.V())
                    { 
                        AppendCodeValue(value.ToString(), description, codeValueMode, output);
                        value = null;
                    }
                }
                if (value != null)
                output.Append(value.ToString()); 
                output.Append("</"); 
                output.Append(tag); 
                output.Append(">");
            }
            output.Append(newLine);
        }
        /// <summary>
        /// Writes a Delimiters attribute of five or six characters: Y(), M(), a literal dot, the
        /// repetition character and the release character, then the terminator from L() when it is
        /// not '\0'. For example, ':' '+' '^' '?' '~' gives ":+.^?~". The repetition becomes a
        /// space when the translator's eA() is BEGIN or COMPE, and a '\0' release also becomes a
        /// space, so each position is always filled. G accepts the attribute once it has five
        /// characters. Nothing is written when writeDelimiters is false or F() holds.
        /// </summary>
        private void AppendDelimiters(StringBuilder output)
        {
            if (!writeDelimiters) return;
            Jwf delimiters = this.i(); 
            if (delimiters != null && !delimiters.F())
            { 
                char repetition = (translator.eA() == Jwy.BEGIN || translator.eA() == Jwy.COMPE) ? ' ' : delimiters.S(); 
                char release = delimiters.C(); 
                if (release == '\0')
                { 
                    release = ' ';
                }
                String text = "";
                text = text + delimiters.Y();
                text = text + delimiters.M();
                text = text + ".";
                text = text + repetition;
                text = text + release;
                char terminator = delimiters.L(); 
                if (terminator != '\0')
                { 
                    text = text + terminator;
                }
                output.Append(" "); 
                output.Append("Delimiters"); 
                output.Append("=\""); 
                w(text, output); 
                output.Append("\"");
            }
        }
        /// <summary>
        /// Walks the chain through H() to the first entry whose n() is 0 and names the wrapper with
        /// Je. With no such entry, or a null start, it returns TX-NoSchema.
        /// </summary>
        private String GetTransactionTag(Jth info)
        {
            while (info != null)
            {
                if (info.n() == 0)
                {
                    return Je((JxS)info);
                }
                info = info.H();
            }
            return "TX-NoSchema";
        }
        /// <summary>
        /// Drops an XML namespace prefix: for ns:ISA, JqY.KW is called from the index after the
        /// colon. A name with no colon, or with the colon at index 0, is returned unchanged.
        /// </summary>
        private String StripPrefix(String name)
        {
            int index = name.IndexOf(':'); 
            if (index > 0)
            {
                return JqY.KW(name, index + 1);
            }
            else
                return name;
        }
        /// <summary>
        /// Escapes text for XML content and attribute values in one pass. Runs between escapes are
        /// copied with JqY.UO, the five markup characters become entities, and characters 0x00 to
        /// 0x1F, including tab and newline, become hexadecimal references built with JqY.UG. For
        /// example, a&lt;b&amp;c gives a&amp;lt;b&amp;amp;c. If start is still 0 after the loop,
        /// nothing was escaped and text is appended whole; otherwise the tail after the last escape
        /// is appended. text must not be null, since its Length is read first.
        /// </summary>
        public static void w(String text, StringBuilder output)
        {
            int start = 0; int index, length; index = 0; length = text.Length;
            for (; index < length; index++)
            {
                char ch = text[index];
                if (ch == '<')
                { if (index > start) output.Append(JqY.UO(text, start, index)); output.Append("&lt;"); start = index + 1; }
                else if (ch == '>')
                { if (index > start) output.Append(JqY.UO(text, start, index)); output.Append("&gt;"); start = index + 1; }
                else if (ch == '&')
                { if (index > start) output.Append(JqY.UO(text, start, index)); output.Append("&amp;"); start = index + 1; }
                else if (ch == '\'')
                { if (index > start) output.Append(JqY.UO(text, start, index)); output.Append("&apos;"); start = index + 1; }
                else if (ch == '\"')
                { if (index > start) output.Append(JqY.UO(text, start, index)); output.Append("&quot;"); start = index + 1; }
                else if (ch >= '\x0' && ch <= '\x1f')
                { if (index > start) output.Append(JqY.UO(text, start, index)); output.Append("&#x" + JqY.UG(ch) + ";"); start = index + 1; }
            }
            if (start == 0)
            {
                output.Append(text);
            }
            else if (index > start) output.Append(JqY.UO(text, start, index));
        }
        /// <summary>
        /// Puts TX- before the schema's R() value; R uses the result as the transaction wrapper
        /// name.
        /// </summary>
        public static String Je(JxS schema)
        {
            return "TX-" + schema.R(); 
        }
        /// <summary>
        /// The parser is created once, given this object, with its four options set, and is reused
        /// for every call.
        /// </summary>
        private void Parse(String xml)
        {
            if (xmlParser == null)
            {
                xmlParser = new oB(this, new object()); xmlParser.ik(true); xmlParser.iw(false); xmlParser.V(parserOption); xmlParser.ia(false);
            }
            xmlParser.Ib(xml);
        }
        /// <summary>
        /// Handles an element start. In state 2 it only counts nesting, so r can skip the matching
        /// ends. In state 0 it starts an interchange, group or transaction from a template when one
        /// is set; without a template, those starts wait for the Meta end in r. In state 1 it
        /// classifies the element by its type attribute.
        /// </summary>
        public void G(String uri, String name, String qualifiedName, bool isEmpty)
        {
            if (parseState == 2)
            {
                skipDepth++;
                return;
            }
            switch (parseState)
            {
                case 0:
                    name = this.StripPrefix(name);
                    if (name.Equals("Interchange"))
                    {
                        // The attribute needs 8 - 3 = 5 characters, the fixed part that
                        // AppendDelimiters writes. It is prefixed with UNA and parsed by Jwo.t
                        // into the current delimiters, and yZ then stores them.
                        delimitersRead = false;
                        String delimiterText = xmlParser.u("Delimiters");
                        if (delimiterText.Length >= 8 - "UNA".Length)
                        {
                            Jwf delimiters = this.i();
                            Jwo.t("UNA" + delimiterText, delimiters);
                            this.yZ(delimiters);
                            delimitersRead = true;
                        }
                        // resume holds when a translator exists and its eN() is false.
                        // StartInterchange then keeps that translator and starts from an empty
                        // header, matching R, which skips Meta under the same test.
                        bool resume = translator != null && !translator.eN();
                        if (resume || this.interchangeTemplate.Length > 0)
                        {
                            oJ headerNode = null;
                            if (!resume)
                            {
                                // A template's root element stands in for the Meta node and is
                                // handed to fP once the header is built.
                                headerNode = ParseTemplate(this.interchangeTemplate, parserOption);
                            }
                            StartInterchange(headerNode, resume);
                            if (headerNode != null)
                            {
                                headerNode.fP();
                            }
                        }
                    }
                    else if (groupTemplate.Length > 0 && name.Equals("FunctionalGroup"))
                    {
                        oJ groupNode = ParseTemplate(groupTemplate, parserOption);
                        StartGroup(groupNode);
                        groupNode.fP();
                    }
                    else if (transactionTemplate.Length > 0 && Jwq.P(xmlParser.u("type"), "TransactionSet"))
                    {
                        oJ transactionNode = ParseTemplate(transactionTemplate, parserOption);
                        StartTransaction(transactionNode, xmlParser.yp());
                        transactionNode.fP();
                        parseState = 1;
                    }
                    break;
                case 1:
                    String type = xmlParser.u("type");
                    // An element with no type whose name contains Loop counts as a loop. It is
                    // ignored and the state stays at 1, so its child segments are still read.
                    if (type.Length == 0 && name.Contains("Loop"))
                    {
                        type = "Loop";
                    }
                    if (Jwq.P(type, "Loop"))
                    {
                        break;
                    }
                    else if (type.Length > 0 && !Jwq.P(type, "Segment"))
                    {
                        // Any other non-empty type besides Segment records an error but leaves the
                        // state unchanged; an empty type is treated as a segment.
                        parseError = "Invalid type value (" + type + "), it must be TransactionSet, Loop, or Segment.";
                        break;
                    }
                    // On entering a segment, nesting is counted from zero.
                    parseState = 2; skipDepth = 0;
                    break;
            }
        }
        public void r(String uri, String name, String qualifiedName, bool isEmpty)
        {
            // Post-decrement lets nested ends inside a segment return while the count is positive.
            // The segment's own end finds 0, leaves -1 and falls through. For example, a segment
            // with two children moves the count 0, 1, 0, 1, 0 and is built at its own end.
            if (parseState == 2 && skipDepth-- > 0) return;
            JBe segment;
            switch (parseState)
            {
                case 0:
                    name = this.StripPrefix(name);
                    // The end of a Meta block completes a header's elements. Its parent decides
                    // which header it is, and a Meta block under anything else becomes an ordinary
                    // segment.
                    if (Jwq.P(name, "Meta"))
                    {
                        oJ parent = xmlParser.yp().ff();
                        if (parent != null)
                        {
                            name = StripPrefix(parent.L());
                            if (name.Equals("Interchange"))
                            {
                                StartInterchange(xmlParser.yp(), this.translator != null && !this.translator.eN());
                            }
                            else if (name.Equals("FunctionalGroup"))
                            {
                                StartGroup(xmlParser.yp());
                            }
                            else if (Jwq.P(parent.B("type"), "TransactionSet"))
                            {
                                StartTransaction(xmlParser.yp(), parent);
                                parseState = 1;
                            }
                            else
                            {
                                currentSegment = BuildSegment(xmlParser.yp());
                            }
                        }
                        else
                        {
                            currentSegment = BuildSegment(xmlParser.yp());
                        }
                        xmlParser.z(true); 
                        break;
                    }
                    else if (Jwq.P(xmlParser.yp().B("type"), "Segment"))
                    {
                        JBe built = BuildSegment(xmlParser.yp());
                        if (name.Equals(this.z()) || name.Equals(this.cn()))
                        {
                            pendingTrailer = built;
                        }
                        else if (this.translator != null && this.translator.eA() == Jwy.BEGIN && name.Equals("TA1"))
                        {
                            currentSegment = built;
                        }
                        else
                        {
                            throw new Jqo(1014, "Invalid input: Document contains incomplete segments.");
                        }
                    }
                    else if (name.Equals("TransactionSet"))
                    {
                        xmlParser.z(true);
                    }
                    else if (name.Equals("FunctionalGroup"))
                    {
                        // The closing group pairs the stored or new trailer with groupHeader and
                        // passes transactionCount.
                        currentSegment = TakeTrailer(this.z());
                        this.translator.bs(groupHeader, currentSegment, transactionCount);
                        xmlParser.z(true);
                        groupHeader = null;
                    }
                    else if (name.Equals("Interchange"))
                    {
                        currentSegment = TakeTrailer(this.cn());
                        // Passes groupCount when groups were seen and transactionCount otherwise.
                        // Two groups give 2; three transactions with no group give 3.
                        this.translator.ch(interchangeHeader, currentSegment, groupCount == 0 ? transactionCount : groupCount);
                        xmlParser.z(true);
                        interchangeHeader = null;
                    }
                    break;
                case 1:
                    if (Jwq.P(xmlParser.yp().B("type"), "TransactionSet"))
                    {
                        currentSegment = TakeTrailer(this.M());
                        // segmentCount holds body segments only, so two are added for header and
                        // trailer. Three body segments give 5.
                        this.translator.cr(null, transactionHeader, currentSegment, this.segmentCount + 2);
                        this.parseState = 0;
                        transactionHeader = null;
                    }
                    xmlParser.z(true);
                    break;
                case 2:
                    segment = BuildSegment(xmlParser.yp());
                    // A segment whose E() equals M(), z() or cn() is kept as the pending trailer
                    // and not counted. Any other segment becomes the result and adds one to
                    // segmentCount.
                    if (!segment.E().Equals(this.M()) && !segment.E().Equals(this.z()) && !segment.E().Equals(this.cn()))
                    {
                        currentSegment = segment;
                        this.segmentCount++;
                    }
                    else
                    {
                        this.pendingTrailer = segment;
                    }
                    parseState = 1;
                    xmlParser.z(true);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// This member and the ones after it, down to Z, have empty bodies, so calls to them change
        /// no state here. Segment values come only from the nodes BuildSegment reads.
        /// </summary>
        public void Qx(String text)
        {
        }
        public void Qh(String text)
        {
        }
        public void Qf(String text)
        {
        }
        public void FireError(int code, String description)
        {
        }
        public void cs(String name, String[] values)
        {
        }
        public void QJ(String text)
        {
        }
        public void QZ(String text)
        {
        }
        public void Qp(String text)
        {
        }
        public void cc(String name, String value)
        {
        }
        public void Z(string name, string value)
        {
        }

        /// <summary>
        /// Chooses the translator from the first child's tag prefix and builds the interchange
        /// header from node. A node with no children is accepted only when the current translator's
        /// eA() is ELEMENT, and is then treated as FHS; otherwise Jqo 1014 is thrown.
        /// </summary>
        private void StartInterchange(oJ node, bool resume)
        {
            String tag; 
            oJ first;
            if (!resume && node != null)
            { 
                tag = ""; 
                first = node.Bl(0);
                if (first == null)
                {
                    if (translator != null && translator.eA() == Jwy.ELEMENT)
                    {
                        tag = "FHS";
                    }
                    else
                    {
                        throw new Jqo(1014, "Invalid input: Document contains incomplete segments.");
                    }
                }
                else
                {
                    tag = StripPrefix(first.L());
                }
                // For ISA and DXS, a copy of the delimiters read from the attribute is stored with
                // Y set to '\0'. The other prefixes keep the delimiters as read.
                if (tag.StartsWith("ISA", StringComparison.Ordinal))
                {
                    q(0); 
                    base.I = translator.n();
                    if (delimitersRead)
                    { 
                        Jwf copy = new Jwf(); 
                        copy.IG(i()); 
                        copy.Y('\0'); 
                        yZ(copy);
                    }
                }
                else if (tag.StartsWith("DXS", StringComparison.Ordinal))
                {
                    q(7);
                    base.I = translator.n();
                    if (delimitersRead)
                    {
                        Jwf copy = new Jwf();
                        copy.IG(i());
                        copy.Y('\0');
                        yZ(copy);
                    }
                }
                else if (tag.StartsWith("UNB", StringComparison.Ordinal))
                { 
                    q(1);
                    base.I = translator.n();
                }
                else if (tag.StartsWith("STX", StringComparison.Ordinal))
                { 
                    q(3);
                    base.I = translator.n();
                }
                else if (tag.StartsWith("FHS", StringComparison.Ordinal))
                { 
                    q(5);
                    base.I = translator.n();
                }
                else
                { 
                    // An unknown prefix leaves no translator, so the return below skips the
                    // header.
                    q(-1);
                }
                // The header is built only when the tag starts with the translator's j().
                // Otherwise the method returns with counters and headers unchanged.
                if (translator == null || !tag.StartsWith(translator.j(), StringComparison.Ordinal))
                { 
                    return;
                }
            }
            else if (resume)
            { 
                base.I = translator.n();
            }
            else
            { 
                // With neither a node nor resume, there is nothing to build.
                return;
            } 
            // Without a node, as on the resume path from G, the header starts empty.
            interchangeHeader = node == null ? new JBe() : BuildSegment(node); 
            interchangeHeader.i(translator.j()); 
            pendingTrailer = null;
            // For a Jwo translator whose first header element is composite, the value of the
            // component at index 1 is checked with JqY.bL. When that check fails, Jwo.S receives
            // Jwq.w of the value.
            if (translator is Jwo)
            { 
                JeL element = interchangeHeader.Y(0); 
                if (element != null && element.w())
                { 
                    String value = element.o(1).a(); 
                    if (!JqY.bL(value))
                    { 
                        ((Jwo)translator).S(Jwq.w(value));
                    }
                }
            }
            // A new interchange restarts all three counters, and the header becomes j's result.
            this.segmentCount = transactionCount = groupCount = 0; 
            currentSegment = interchangeHeader;
        }
        /// <summary>
        /// Needs an interchange header and throws Jqo 1014 without one; it also throws when node
        /// has no children. A missing translator, or a first child whose tag does not start with
        /// the translator's a(), leaves everything unchanged.
        /// </summary>
        private void StartGroup(oJ node)
        {
            if (interchangeHeader == null)
            {
                throw new Jqo(1014, "Invalid input: Document contains incomplete segments.");
            }
            if (node != null)
            {
                oJ first = node.Bl(0);
                if (first == null)
                {
                    throw new Jqo(1014, "Invalid input: Document contains incomplete segments.");
                }
                String tag = StripPrefix(first.L());
                if (translator != null && tag.StartsWith(translator.a(), StringComparison.Ordinal))
                {

                    groupHeader = BuildSegment(node);
                    groupHeader.i(translator.a());
                    // A group resets the transaction and segment counts and adds one to
                    // groupCount.
                    pendingTrailer = null; groupCount++; transactionCount = this.segmentCount = 0;
                    currentSegment = groupHeader;
                }
            }
        }
        /// <summary>
        /// Requires an interchange header. When there is no group header, a FunctionalGroup element
        /// among parent and its ancestors reached through ff() throws Jqo 1014, because a
        /// transaction inside a group element cannot start without that group's header.
        /// </summary>
        private void StartTransaction(oJ node, oJ parent)
        {
            if (interchangeHeader == null)
            {
                throw new Jqo(1014, "Invalid input: Document contains incomplete segments.");
            }
            if (groupHeader == null && parent != null)
            {
                do
                {
                    if ("FunctionalGroup".Equals(StripPrefix(parent.L())))
                    {
                        throw new Jqo(1014, "Invalid input: Document contains incomplete segments.");
                    }
                    parent = parent.ff();
                }
                while (parent != null);
            }
            if (translator != null && node != null)
            {

                transactionHeader = BuildSegment(node);
                transactionHeader.i(translator.F());
                // Each transaction restarts segmentCount and adds one to transactionCount.
                pendingTrailer = null; transactionCount++; this.segmentCount = 0;
                currentSegment = transactionHeader;
            }
        }
        /// <summary>
        /// Parses a template with a separate parser given null instead of this object, so the main
        /// parser's state is untouched. It returns the node that Bt selects with /[1], and callers
        /// call fP on that node after use.
        /// </summary>
        private static oJ ParseTemplate(String xml, bool option)
        {
            oB parser = new oB(null, new object());
            parser.ik(true); 
            parser.iw(false); 
            parser.V(option); 
            parser.Ib(xml);
            return parser.Bt("/[1]");
        }
    }
}
