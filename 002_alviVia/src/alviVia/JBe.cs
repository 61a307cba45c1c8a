/*
 * Holds one segment as an ordered list of JeL elements, along with a tag, an optional JxN schema,
 * a start line and column, and a flag for data type checks. Setters that take an index create
 * missing elements through GetOrCreateElement, so element positions stay aligned with schema
 * positions. Parsing-style calls (Y, Jf, Jv, JJ, JE) act only on the last element. P writes the
 * segment back out with delimiters. w, M and Jv, plus the static X and Y, check the segment
 * against a schema and report each problem through the validator's c method, using 1-based
 * positions and the line and column given by q and o.
 */
using System;
using System.Text;

namespace alviVia {
    internal sealed class JBe : Jei {
        /// <summary>
        /// Returned by L and passed as the first position argument in every validator report.
        /// </summary>
        private int segmentIndex;
        private String tag;
        private JxN schema;
        private String userData;
        private Jqo context;
        private int startLine;
        private int startColumn;
        /// <summary>
        /// Element n in reports and in q and o is stored at index n-1 here.
        /// </summary>
        private Joi elements = new Joi();
        /// <summary>
        /// Off by default, and only X(bool) changes it. When it is off, Y skips the numeric, date
        /// and time checks.
        /// </summary>
        private bool validateDataTypes = false;

        public JBe() {
            this.schema = null;
            this.segmentIndex = 0;
            startLine = 0;
            startColumn = 0;
            context = null;
        }

        public JBe(int line, int column) : 
                this() {
            startLine = line;
            startColumn = column;
        }

        /// <summary>
        /// Resets the segment as well as attaching the schema: the tag is taken from the schema,
        /// and the elements, user data and context are cleared. To keep existing content and rebind
        /// it, use t instead.
        /// </summary>
        public void E(JxN value) {
            this.schema = value;
            this.segmentIndex = 0;
            if (this.schema != null) {
                this.tag = this.schema.es();
            }
            else {
                this.tag = null;
            }
            this.elements.Clear();
            this.userData = null;
            this.context = null;
        }

        public Joi g() {
            return this.elements;
        }

        public int L() {
            return this.segmentIndex;
        }

        public void H(int index) {
            this.segmentIndex = index;
        }

        public JxN H() {
            return this.schema;
        }

        /// <summary>
        /// Rebinds existing elements without clearing them. Element i gets schema entry i, and the
        /// loop stops at whichever ends first, the element count or the schema's B(). Elements
        /// beyond the schema keep their earlier binding. A null schema returns early and leaves the
        /// elements untouched.
        /// </summary>
        public void t(JxN value) {
            this.schema = value;
            if (this.schema == null) {
                return;
            }
            if (this.a() > 0) {
                for (int i = 0; i < this.a(); i++) {
                    if (i >= this.schema.B()) {
                        break;
                    }
                    this.Y(i).w(this.schema.lW(i));
                }
            }
        }

        /// <summary>
        /// Returns the string from the schema's H() only when its n() is 2. With no schema, or when
        /// H() returns null, the result is empty.
        /// </summary>
        public String M() {
            if (this.schema == null) {
                return "";
            }
            Jth info = this.schema.H();
            if (info != null && info.n() == 2) {
                return info.S();
            }
            return "";
        }

        /// <summary>
        /// Prefers the schema's S() over the stored tag. Exception messages and ToString both use
        /// this value.
        /// </summary>
        public String w() {
            if (this.schema != null) {
                return this.schema.S();
            }
            return this.E();
        }

        public String E() {
            return this.tag;
        }

        public void i(String value) {
            this.tag = value;
        }

        public String C() {
            return this.userData;
        }

        public void C(String value) {
            this.userData = value;
        }

        public Jqo t() {
            return this.context;
        }

        public void w(Jqo value) {
            this.context = value;
        }

        public bool X() {
            return this.validateDataTypes;
        }

        public void X(bool value) {
            this.validateDataTypes = value;
        }

        /// <summary>
        /// Returns the first element that matches the name through Jwq.P by either k() or R(), or
        /// null when none does.
        /// </summary>
        public JeL n(String name) {
            for (int i = 0; i < this.elements.Count; i++) {
                JeL element = (JeL) this.elements[i];
                if (Jwq.P(name, element.k()) || Jwq.P(name, element.R())) {
                    return element;
                }
            }
            return null;
        }

        public JeL Y(int i) {
            return (JeL) this.elements[i];
        }

        public int a() {
            return this.elements.Count;
        }

        /// <summary>
        /// Counts elements while leaving out the trailing run of entries that are null or have gg()
        /// true with n() at most 0. For example, with four elements where the last two have gg()
        /// true and n() 0, the result is 2. P uses this count when trailing entries are to be left
        /// out.
        /// </summary>
        public int D() {
            int count = this.a();
            while (count > 0) {
                JeL element = this.Y(count - 1);
                if (element != null && (!element.gg() || element.n() > 0)) {
                    break;
                }
                count--;
            }
            return count;
        }

        public JeL z() {
            if (this.elements.Count > 0) {
                return (JeL) this.elements[this.elements.Count - 1];
            }
            return null;
        }

        /// <summary>
        /// Out-of-range indexes give false here, while R throws for them.
        /// </summary>
        public bool S(int index) {
            if (index < 0 || index >= this.a()) {
                return false;
            }
            return !Jwq.j(this.Y(index).i());
        }

        public String R(int index) {
            if (index < 0 || index >= this.a()) {
                throw Jwq.C(this.w(), index);
            }
            return this.Y(index).i();
        }

        public void S(int index, int value) {
            this.C(index, Convert.ToString(value));
        }

        /// <summary>
        /// Creates the element and any gap before it if needed. When w() is false on the element,
        /// the value is stored. When w() is true, the value is accepted only if JqY.bL(value) and
        /// gg() both hold; anything else throws.
        /// </summary>
        public void C(int index, String value) {
            JeL element = this.GetOrCreateElement(index);
            if (element == null) {
                throw Jwq.C(this.w(), index);
            }
            if (!element.w()) {
                element.F(value);
                return;
            }
            if (JqY.bL(value) && element.gg()) {
                element.F(value);
                return;
            }
            throw Jwq.a(this.w(), index);
        }

        /// <summary>
        /// Sets one component. This is refused when the element has an a() value while w() is
        /// false.
        /// </summary>
        public void k(int index, int component, String value) {
            JeL element = this.GetOrCreateElement(index);
            if (element != null) {
                if (element.a() != null && !element.w()) {
                    throw Jwq.B(this.w(), index);
                }
                element.S(component, value);
                return;
            }
            throw Jwq.C(this.w(), index);
        }

        /// <summary>
        /// Same rule as the three-argument k, but it also selects a repetition.
        /// </summary>
        public void k(int index, int repetition, int component, String value) {
            JeL element = this.GetOrCreateElement(index);
            if (element != null) {
                if (element.a() != null && !element.w()) {
                    throw Jwq.B(this.w(), index);
                }
                element.o(repetition, component, value);
                return;
            }
            throw Jwq.C(this.w(), index);
        }

        /// <summary>
        /// Positions are 1-based. Position 0, or an empty segment, gives the segment's start line.
        /// A position past the end uses the last element's line, so with 3 elements q(5) reads
        /// elements[2].gv().
        /// </summary>
        public int q(int position) {
            if (position == 0 || this.elements.Count == 0) {
                return this.startLine;
            }
            position--;
            if (this.elements.Count > position) {
                return ((JeL) this.elements[position]).gv();
            }
            return ((JeL) this.elements[this.elements.Count - 1]).gv();
        }

        public int o(int position) {
            if (position == 0 || this.elements.Count == 0) {
                return this.startColumn;
            }
            position--;
            if (this.elements.Count > position) {
                return ((JeL) this.elements[position]).gS();
            }
            // Past the end, the length of the last element's text is added to its start column, so
            // the column points just after that text.
            return ((JeL) this.elements[this.elements.Count - 1]).gS() + this.z().i().Length;
        }

        public Jwu B(int index) {
            if (this.schema == null) {
                return null;
            }
            return this.schema.lW(index);
        }

        /// <summary>
        /// An element added without a k() name gets one from the tag and its 1-based position. a()
        /// is read before the add, so the third element added gets position 3.
        /// </summary>
        public void z(JeL element) {
            if (Jwq.j(element.k())) {
                element.j(Jwq.M(this.E(), this.a() + 1));
            }
            this.elements.Add(element);
        }

        /// <summary>
        /// Does nothing on an empty segment. With skipEmpty set, the component is dropped when the
        /// last element has gg() true and L() 0 and JqY.bL holds for the component's value.
        /// </summary>
        public void Y(Jeg component, bool skipEmpty) {
            if (this.elements.Count > 0) {
                JeL element = (JeL) this.elements[this.elements.Count - 1];
                if (element.gg() && element.L() == 0 && skipEmpty && JqY.bL(component.a())) {
                    return;
                }
                element.u(component);
            }
        }

        /// <summary>
        /// Nests the component under the last component of the last element's composite. Nothing
        /// happens when that element has no composite or the composite has no components.
        /// </summary>
        public void Jf(Jeg component) {
            if (this.elements.Count > 0) {
                JeL element = (JeL) this.elements[this.elements.Count - 1];
                Jet composite = element.q();
                if (composite != null && composite.i() > 0) {
                    Jeg last = composite.u(composite.i() - 1);
                    last.V(component);
                }
            }
        }

        public void Jv() {
            if (this.elements.Count > 0) {
                JeL element = (JeL) this.elements[this.elements.Count - 1];
                element.gi();
            }
        }

        /// <summary>
        /// Rebuilds the last element's text from its own contents (written with includeAll true)
        /// and stores it back through F.
        /// </summary>
        public void JJ(Jwf delimiters) {
            if (this.elements.Count > 0) {
                JeL element = (JeL) this.elements[this.elements.Count - 1];
                StringBuilder stringBuilder = new StringBuilder();
                element.B(delimiters, true, stringBuilder);
                element.F(Convert.ToString(stringBuilder));
            }
        }

        /// <summary>
        /// Does the same rebuild as JJ(Jwf), but for the last component of the last element's
        /// composite.
        /// </summary>
        public void JE(Jwf delimiters) {
            if (this.elements.Count > 0) {
                JeL element = (JeL) this.elements[this.elements.Count - 1];
                Jet composite = element.q();
                if (composite != null && composite.i() > 0) {
                    Jeg last = composite.u(composite.i() - 1);
                    StringBuilder stringBuilder = new StringBuilder();
                    last.n(delimiters, true, stringBuilder);
                    last.j(Convert.ToString(stringBuilder));
                }
            }
        }

        /// <summary>
        /// Calls t(0) on every element. P makes the same call with each repetition index before
        /// writing that repetition.
        /// </summary>
        public void JJ() {
            for (int i = 0; i < this.a(); i++) {
                this.Y(i).t(0);
            }
        }

        /// <summary>
        /// Makes sure an element exists at the index, filling any gap before it. It throws only if
        /// no element can be had there.
        /// </summary>
        public void JU(int index) {
            if (this.GetOrCreateElement(index) == null) {
                throw Jwq.C(this.w(), index);
            }
        }

        /// <summary>
        /// Only the first element whose g() matches is used. The result is the negation of its
        /// gp(), and false when no element matches.
        /// </summary>
        public override bool Ih(String name) {
            for (int i = 0; i < this.elements.Count; i++) {
                JeL element = (JeL) this.elements[i];
                if (Jwq.P(name, element.g())) {
                    return !element.gp();
                }
            }
            return false;
        }

        public override String ToString() {
            return this.w();
        }

        /// <summary>
        /// The first element written uses the j() separator when j() is non-zero; every other
        /// element, and the first one when j() is zero, uses M() if M() is non-zero. Without
        /// includeAll, the trailing entries found by D are left out.
        /// </summary>
        public void P(Jwf delimiters, int startIndex, bool includeAll, StringBuilder builder) {
            builder.Append(this.E());
            int end = includeAll ? this.a() : this.D();
            for (int i = startIndex; i < end; i++) {
                if (i == startIndex && delimiters.j() != '\0') {
                    builder.Append(delimiters.j());
                }
                else if (delimiters.M() != '\0') {
                    builder.Append(delimiters.M());
                }
                JeL element = this.Y(i);
                if (element != null) {
                    // With includeAll the count comes from u(), otherwise from n(). When the count
                    // is zero, the element is written once with no repetition selected.
                    int repeats = includeAll ? element.u() : element.n();
                    if (repeats > 0) {
                        for (int j = 0; j < repeats; j++) {
                            element.t(j);
                            element.B(delimiters, includeAll, builder);
                            if (j < repeats - 1) {
                                // The repetition separator goes only between repetitions, never
                                // after the last one.
                                builder.Append(delimiters.C());
                            }
                        }
                    }
                    else {
                        element.B(delimiters, includeAll, builder);
                    }
                }
            }
            // A zero terminator means the segment is written with no closing character.
            char terminator = delimiters.L();
            if (terminator != '\0') {
                builder.Append(terminator);
            }
        }

        /// <summary>
        /// Each element checks itself against this segment with its 1-based position. When
        /// ignoreTrailing is false, a trailing delimiter report (code 14) is raised once, for the
        /// last element, when both gp() and gg() hold.
        /// </summary>
        public void w(Jgv validator, bool ignoreTrailing) {
            if (this.schema == null || validator == null) {
                return;
            }
            int count = this.a();
            for (int i = 0; i < count; i++) {
                JeL element = this.Y(i);
                element.n(this, i + 1, validator);
                if (!ignoreTrailing && i + 1 == count && element.gp() && element.gg()) {
                    String message = "Segment has trailing delimiter.";
                    validator.c(14, message, this.L(), this.E(), "000", "8", "6", count, this.q(count), this.o(count));
                }
            }
            // Only the schema entry just after the last present element is checked. Any later
            // required entries are not reported here.
            if (this.schema.B() > this.a()) {
                Jwu missing = this.schema.lW(this.a());
                if (!missing.C()) {
                    String message = "Data Element " + missing.M() + " is required, but it's missing.";
                    validator.c(10, message, this.L(), this.E(), "000", "8", "1", this.a() + 1, this.q(this.a() + 1), this.o(this.a() + 1));
                }
            }
        }

        /// <summary>
        /// Checks against the schema passed in rather than the attached one. In addition to the
        /// missing-element check, every element beyond the schema's B() is reported with code 14,
        /// at its own position.
        /// </summary>
        public void M(JxN segmentSchema, Jgv validator) {
            if (segmentSchema == null || validator == null) {
                return;
            }
            for (int i = 0; i < this.a(); i++) {
                JeL element = this.Y(i);
                element.F(segmentSchema.lW(i), i + 1, this, validator);
            }
            if (segmentSchema.B() > this.a()) {
                Jwu missing = segmentSchema.lW(this.a());
                if (!missing.C()) {
                    String message = "Data Element " + missing.M() + " is required, but it's missing.";
                    validator.c(10, message, this.L(), this.E(), "000", "8", "1", this.a() + 1, this.q(this.a() + 1), this.o(this.a() + 1));
                }
                return;
            }
            if (segmentSchema.B() < this.a()) {
                for (int j = segmentSchema.B(); j < this.a(); j++) {
                    JeL element = this.Y(j);
                    String message = "Element " + element.k() + " is not defined in the schema, but is present.";
                    validator.c(14, message, this.L(), this.E(), "000", "8", "13", j + 1, this.q(j + 1), this.o(j + 1));
                }
            }
        }

        /// <summary>
        /// The schema's own check runs first, with position 0 and the segment's start line and
        /// column. Then each element is checked with its 1-based position.
        /// </summary>
        public void Jv(Jgv validator) {
            if (this.schema == null || validator == null) {
                return;
            }
            this.schema.k(this, this.L(), this.E(), 0, this.startLine, this.startColumn, validator);
            for (int i = 0; i < this.a(); i++) {
                this.Y(i).t(this.L(), this.E(), i + 1, validator);
            }
        }

        /// <summary>
        /// Checks one composite against its schema and calls itself for nested composites, using
        /// the component's 1-based index as the position. When compositeSchema.C() holds, an empty
        /// composite, or a first component with n() true, ends the check with no reports. Plain
        /// components go to Y with the composite's own position. A component with no schema entry
        /// is reported with code 0.
        /// </summary>
        public static void X(JBe segment, Jgv validator, JJr compositeSchema, int position, Jet composite) {
            if (compositeSchema == null || validator == null || composite == null || !compositeSchema.H()) {
                return;
            }
            Jeg component = null;
            if (compositeSchema.C()) {
                if (composite.i() <= 0) {
                    return;
                }
                component = composite.u(0);
                if (component.n()) {
                    return;
                }
            }
            for (int i = 0; i < composite.i(); i++) {
                component = composite.u(i);
                Jwu componentSchema = compositeSchema.X(i);
                if (componentSchema != null) {
                    if (componentSchema.H()) {
                        JBe.X(segment, validator, (JJr) componentSchema, i + 1, component);
                    }
                    else {
                        JBe.Y(segment, validator, (Jtu) componentSchema, component.a(), position, i + 1);
                    }
                }
                else {
                    String message = "Component at " + i + " is not required, but is present.";
                    validator.c(0, message, segment.L(), segment.E(), "000", "8", "13", position, segment.q(position), segment.o(position));
                }
            }
            // As in w, only the first schema entry past the last present component is checked for
            // being required.
            if (compositeSchema.t() > composite.i()) {
                Jwu missing = compositeSchema.X(composite.i());
                if (!missing.C()) {
                    String message = "Component " + missing.M() + " is required, but it's missing.";
                    validator.c(13, message, segment.L(), segment.E(), "000", "8", "1", position, segment.q(position), segment.o(position));
                }
            }
        }

        /// <summary>
        /// Runs up to three checks on one value: length (code 11), enumeration through lN (code
        /// 12), then data type (code 12), which runs only when the segment's X() flag is set, the
        /// value is non-empty and o() is above 3. A length failure passes "4" when the value is
        /// null or too short and "5" when it is too long.
        /// </summary>
        public static void Y(JBe segment, Jgv validator, Jtu fieldSchema, String value, int position, int componentPosition) {
            if (validator == null || fieldSchema == null) {
                return;
            }
            if (!JBe.HasValidLength(value, fieldSchema.Y(), fieldSchema.yy(), fieldSchema.C())) {
                String message = "Value for field " + fieldSchema.M() + " has length (" + Convert.ToString(value == null ? 0 : value.Length) + ") outside of range [" + Convert.ToString(fieldSchema.Y()) + "," + Convert.ToString(fieldSchema.yy()) + "].";
                validator.c(11, message, segment.L(), segment.E(), "000", "8", (value == null || value.Length < fieldSchema.Y()) ? "4" : "5", position, segment.q(position), segment.o(position));
            }
            if (!fieldSchema.lN(value)) {
                String message = "Value for field " + fieldSchema.M() + " has value (" + value + ") not included in enumeration.";
                validator.c(12, message, segment.L(), segment.E(), "000", "8", "7", position, segment.q(position), segment.o(position));
            }
            if (!(!segment.X() || value == null || value.Length <= 0 || fieldSchema.o() <= 3)) {
                switch (fieldSchema.o()) {
                case 4:
                case 7:
                    // A leading minus sign is skipped, so the digit check starts after it.
                    int start = (value[0] == '-') ? 1 : 0;
                    int dot = value.IndexOf('.');
                    if ((dot < 0 && !Jwq.P(JqY.KW(value, start))) || (dot >= 0 && (!(fieldSchema.o() != 4 && Jwq.P(JqY.UO(value, start, dot))) || !Jwq.P(JqY.KW(value, dot + 1))))) {
                        String message = "Value for field " + fieldSchema.M() + " is an invalid  decimal numeric.";
                        validator.c(12, message, segment.L(), segment.E(), "000", "8", "10", position, segment.q(position), segment.o(position));
                        break;
                    }
                    break;
                case 5:
                    // Six characters are read as yyMMdd and eight as yyyyMMdd; any other length is
                    // reported as an invalid date.
                    if ((value.Length != 6 && value.Length != 8) || !Jwq.V(value, (value.Length == 6) ? "yyMMdd" : "yyyyMMdd")) {
                        string message = "Value for field " + fieldSchema.M() + " is an invalid date.";
                        validator.c(12, message, segment.L(), segment.E(), "000", "8", "8", position, segment.q(position), segment.o(position));
                        break;
                    }
                    break;
                case 6:
                    // Accepts lengths 4, 6, 7 or 8. The first two characters are checked as an
                    // hour up to 23 and the next two as minutes up to 59.
                    if (!((value.Length == 4 || value.Length == 6 || value.Length == 7 || value.Length == 8) && Jwq.P(value) && Jwq.w(JqY.UO(value, 0, 2)) <= 23) || Jwq.w(JqY.UO(value, 2, 4)) > 59) {
                        string message = "Value for field " + fieldSchema.M() + " is an invalid time.";
                        validator.c(12, message, segment.L(), segment.E(), "000", "8", "9", position, segment.q(position), segment.o(position));
                        break;
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// A null value passes only when the field is optional, and an empty value passes when
        /// optional. A maxLength of 0 or less means no upper bound. With min 2 and max 5, "abc"
        /// passes and "abcdef" fails.
        /// </summary>
        private static bool HasValidLength(String value, int minLength, int maxLength, bool optional) {
            if (value == null) {
                return optional;
            }
            if (value.Length <= 0 && optional) {
                return true;
            }
            if (value.Length < minLength) {
                return false;
            }
            if (maxLength > 0 && value.Length > maxLength) {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns the existing element when there is one. An index past the end first appends
        /// schema-bound filler elements: with 2 elements and index 4, fillers go to 2 and 3 and the
        /// new element to 4. A null slot inside the list is replaced in place through k.
        /// </summary>
        private JeL GetOrCreateElement(int index) {
            int count = this.elements.Count;
            JeL element = null;
            if (index < count) {
                element = (JeL) this.elements[index];
            }
            if (element == null) {
                JeL created = new JeL();
                this.ApplySchema(index, created);
                if (index < count) {
                    this.elements.k(created, index);
                }
                else if (index >= count) {
                    for (int i = count; i < index; i++) {
                        JeL filler = new JeL();
                        this.ApplySchema(i, filler);
                        this.elements.Add(filler);
                    }
                    this.elements.Add(created);
                }
                element = (JeL) this.elements[index];
            }
            return element;
        }

        /// <summary>
        /// With no schema attached, the new element is left unbound.
        /// </summary>
        private void ApplySchema(int index, JeL element) {
            if (this.schema != null) {
                Jwu elementSchema = this.schema.lW(index);
                element.n(elementSchema);
            }
        }
    }

}
