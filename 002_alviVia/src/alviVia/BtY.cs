/*
 * Base for header parts that exist both as XML text and as parsed fields, with the text cached in
 * yug and rebuilt on demand. Subclass setters go through j, which marks the cache stale through I,
 * and n then has the subclass rebuild the text with Jb. Parsing runs the other way: S(text, reset)
 * loads the text into the inherited reader and calls JA, so the subclass can pull its fields out
 * with i, u and X. The remaining methods write indented XML elements into an edM, and the shared
 * state is guarded by the inherited lock object vdz.
 */
namespace alviVia {
    using System;
    internal abstract class BtY : eix {
        protected internal abstract string Jb();
        protected internal abstract void JA();
        protected internal string yug = "";
        /// <summary>
        /// Set whenever a field changes through j. It starts false, so n returns the empty yug
        /// until a setter runs or S loads text.
        /// </summary>
        protected internal bool I = false;
        private string headerName = "";
        /// <summary>
        /// Selects the message layout; only 0 and 1 pass CheckVersion.
        /// </summary>
        private Int32 rnifVersion = 1;

        public BtY(Object owner,
                            string name) : base(null, owner) {
            this.headerName = name;
        }

        protected internal virtual void JU() {}

        /// <summary>
        /// Calls the JU hook first so a subclass can refresh its fields, then rebuilds only if
        /// something changed. Repeated calls with no edits in between return the same cached string
        /// without running Jb.
        /// </summary>
        public string n() {
            lock(vdz) {
                this.JU();
                if (this.I) {
                    this.yug = this.Jb();
                    this.I = false;
                }
                return this.yug;
            }
        }
        public byte[] S() {
            return ewa.Bh(this.n());
        }
        protected internal Int32 g() {
            this.CheckVersion();
            return this.rnifVersion;
        }
        /// <summary>
        /// The value is stored before it is checked. A rejected version therefore stays in place,
        /// and g throws on every later call until 0 or 1 is set.
        /// </summary>
        public void j(int version) {
            this.rnifVersion = version;
            this.CheckVersion();
        }
        private void CheckVersion() {
            if (this.rnifVersion < 0 || !(this.rnifVersion < 2)) {
                throw new ewr(3004, "Invalid RNIF version value.");
            }
        }
        public void S(string text, bool reset) {
            lock(vdz) {
                this.ds();
                this.Gl(true);
                this.yug =
                text;
                this.Gu(text);
                this.JA();
                if (reset) {
                    base.dc();
                }
                this.I = false;
            }
        }
        /// <summary>
        /// When Gx finds the field, Gz is called on it and the method returns true. An absent
        /// optional field returns false. An absent required field throws error 3007 naming the
        /// header and the field, for example: Preamble header is missing the required field
        /// "/Preamble/DateTimeStamp".
        /// </summary>
        protected internal bool i(string field, bool required) {
            lock(vdz) {
                if (Gx(field)) {
                    Gz(field);
                    return true;
                }
                if (!required) {
                    return false;
                }
                string message = this.headerName +
                " header is missing the required field \"" +
                field +
                "\".";
                throw new ewr(3007, message);
            }
        }
        /// <summary>
        /// Always overwrites target: it gets the field's text, or an empty string when an optional
        /// field is absent.
        /// </summary>
        protected internal void u(edM target,
                                                      string field, bool required) {
            target.E(this.i(field, required) ? this.hd() : ""
                                                  );
        }
        protected internal void X(edM target, string field,
                                                 string nextField, bool required) {
            this.u(target,
                                 field,
                                 required
                                 );
            this.i(nextField,
                                 true
                                 );
        }
        /// <summary>
        /// An empty value returns false before aW is consulted. Any other text is judged by aW
        /// against "Yes", the same word Y(target, bool) writes for true.
        /// </summary>
        protected internal bool Y(edM value){
            if (value.n() == 0) {
                return false;
            }
            return value.aW("Yes");
        }
        protected internal void j(edM target,
                                                   string value)
        {
            target.E(value
                                                  );
            this.I = true;
        }
        protected internal void Y(edM target,
                                               bool value) {
            this.j(target,
                                    value ? "Yes" : "No"
                                    );
        }
        protected internal void P(edM xml,
                                                     string tag,
                                                     Int32 indent,
                                                     bool newLine)
        {
            this.n(xml,
                                             tag,
                                             "",
                                             indent,
                                             newLine
                                             );
        }
        /// <summary>
        /// Writes two spaces per indent level, then the opening tag, then the attributes after one
        /// space when L reports them non-empty, then "&gt;", plus CRLF when newLine is set. Indent
        /// 2 with tag "A" gives "    &lt;A&gt;".
        /// </summary>
        protected internal void n(edM xml,
                                                 string tag,
                                                 string attributes,
                                                 Int32 indent,
                                                 bool newLine)
        {
            for (Int32 level = 0; level < indent; level++) {
                xml.M("  ");
            }
            xml.M("<" +
                                                  tag
                                                  );
            if (this.L(attributes) > 0) {
                xml.M(" " +
                                                      attributes
                                                      );
            }
            xml.M(">" +
                                                  (newLine ? "\r\n" : "")
                                                  );
        }
        /// <summary>
        /// The line break follows only when indent is above zero, so a root element closed at
        /// indent 0 ends the text with no trailing CRLF.
        /// </summary>
        protected internal void Y(edM xml,
                                               string tag,
                                               Int32 indent) {
            this.j(xml,
                                                tag,
                                                indent,
                                                indent > 0
                                                );
        }

        protected internal void j(edM xml,
                                                   string tag,
                                                   Int32 indent,
                                                   bool newLine)
        {
            for (Int32 level = 0; level < indent; level++) {
                xml.M("  ");
            }
            xml.M("</" + tag + ">"
                                                  );
            if (newLine) {
                xml.M("\r\n");
            }
        }
        protected internal void u(edM xml,
                                               string tag,
                                               edM value,
                                               Int32 indent)
        {
            this.t(xml,
                                              tag,
                                              value.j(),
                                              indent
                                              );
        }
        protected internal void t(edM xml,
                                                  string tag,
                                                  string value,
                                                  Int32 indent)
        {
            this.P(xml,
                                           tag,
                                           "",
                                           value,
                                           indent
                                           );
        }

        /// <summary>
        /// Emits a one-line element: the opening tag at the given indent with no break, then the
        /// value, then the closing tag with no indent followed by CRLF. For example, t(xml, "A",
        /// "x", 1) produces "  &lt;A&gt;x&lt;/A&gt;" plus CRLF.
        /// </summary>
        protected internal void P(edM xml,
                                                    string tag,
                                                    string attributes,
                                                    string value,
                                                    Int32 indent)
        {
            this.n(xml,
                                             tag,
                                             attributes,
                                             indent,
                                             false
                                             );
            xml.M(value);
            this.j(xml,
                                            tag,
                                            0,
                                            true
                                            );
        }
        protected internal void S(edM xml,
                                                     string outerTag,
                                                     string innerTag,
                                                     edM value,
                                                     Int32 indent)
        {
            this.L(xml,
                                        outerTag,
                                        innerTag,
                                        "",
                                        value,
                                        indent
                                        );
        }
        /// <summary>
        /// Wraps a one-line inner element in an outer one: the outer opening tag on its own line at
        /// indent, the inner element at indent + 1, and the outer closing tag at indent. With
        /// indent 1 this gives three lines indented two, four and two spaces.
        /// </summary>
        protected internal void L(edM xml,
                                                    string outerTag,
                                                    string innerTag,
                                                    string attributes,
                                                    edM value,
                                                    Int32 indent)
        {
            this.P(xml,
                                            outerTag,
                                            indent,
                                            true
                                            );
            this.P(xml,
                                            innerTag,
                                            attributes,
                                            value.j(),
                                            indent + 1
                                            );
            this.Y(xml,
                                                outerTag,
                                                indent
                                                );
        }
    }
}
