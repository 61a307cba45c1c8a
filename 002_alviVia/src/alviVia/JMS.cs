/*
 * Keeps a cached text form of a header, and rebuilds that text only when a field setter has marked
 * it stale. j() regenerates the text through the subclass's yl when the flag a is set; j(text,
 * notify) loads text and hands parsing to yN. Y, S and X read named fields during parsing. The
 * remaining helpers write indented tag markup into a JoP builder for yl to use, with two spaces
 * per indent level and CRLF line ends.
 */
using nsoftware.IPWorksEDI;

namespace alviVia
{
    internal abstract class JMS : oB
    {
        // method stubs
        protected internal abstract string yl();
        protected internal abstract void yN();

        // fields
        protected internal string ivw = "";
        /// <summary>
        /// Stale flag: k sets it, and both j overloads clear it.
        /// </summary>
        protected internal bool a = false;
        private string headerName = "";
        /// <summary>
        /// Accepted range is 0 to 1; L and n enforce it.
        /// </summary>
        private int version = 1;

        public JMS(object owner, string headerName) : base(null, owner)
        {
            this.headerName = headerName;
        }

        protected internal virtual void eb()
        {
        }

        public string j()
        {
            // eb runs before the flag check, so a subclass override can still change fields and
            // set a before the text is rebuilt.
            this.eb();
            if (this.a)
            {
                this.ivw = this.yl();
                this.a = false;
            }
            return this.ivw;
        }

        public byte[] w()
        {
            return JqY.Up(j());
        }

        protected internal int L()
        {
            // Validates on every read, so a value stored by a failed n call makes every later L
            // throw 3004 as well.
            this.ValidateVersion();
            return this.version;
        }

        public void n(int value)
        {
            // The value is stored before validation, so an out-of-range value stays in the field
            // after the exception.
            this.version = value;
            this.ValidateVersion();
        }

        private void ValidateVersion()
        {
            // Examples: -1 and 2 throw, while 0 and 1 pass.
            if (this.version < 0 || !(this.version < 2))
            {
                throw new Jqo(3004, "Invalid RNIF version value.");
            }
        }

        public void j(string text, bool notify)
        {
            this.IT();
            base.ik(true);
            this.ivw = text;
            base.iQ(text);
            // yN may set fields through k, which sets a, so a is cleared last and the loaded text
            // stays the cached form.
            this.yN();
            if (notify)
            {
                base.IO();
            }
            this.a = false;
        }

        /// <summary>
        /// Returns true after Bi when iz finds the field; returns false for an absent optional
        /// field; throws 3007 for an absent required field, e.g. "Foo header is missing the
        /// required field "Bar".".
        /// </summary>
        protected internal bool Y(string fieldName, bool required = true)
        {
            if (this.iz(fieldName))
            {
                this.Bi(fieldName);
                return true;
            }
            if (!required)
            {
                return false;
            }
            string message = this.headerName + " header is missing the required field \"" + fieldName + "\".";
            throw new Jqo(3007, message);
        }

        protected internal void S(JoP target, string fieldName, bool required)
        {
            // An absent optional field sets the target to "" rather than leaving its old value.
            target.M(this.Y(fieldName, required) ? this.yf() : "");
        }

        protected internal void X(JoP target, string fieldName, string closingField = "..", bool required = true)
        {
            this.S(target, fieldName, required);
            // The closing field, ".." by default, is always required, even when the field itself
            // is optional.
            this.Y(closingField, true);
        }

        protected internal bool P(JoP value)
        {
            // An empty value is false; otherwise the result comes from z compared with "Yes", the
            // text that n(JoP, bool) writes.
            if (value.L() == 0)
            {
                return false;
            }
            return value.z("Yes");
        }

        protected internal void k(JoP target, string value)
        {
            target.M(value);
            // Marks the text stale so the next j() call rebuilds it with yl.
            this.a = true;
        }

        protected internal void n(JoP target, bool value)
        {
            this.k(target, value ? "Yes" : "No");
        }

        protected internal void P(JoP builder, string tag, int indent, bool newLine)
        {
            this.u(builder, tag, "", indent, newLine);
        }

        protected internal void u(JoP builder, string tag, string attributes, int indent, bool newLine)
        {
            for (int i = 0; i < indent; i++)
            {
                builder.j("  ");
            }
            builder.j("<" + tag);
            // Attributes are added only when B gives a positive value for them; for tag "A",
            // attributes "x=1" and indent 2 the output is "    <A x=1>".
            if (this.B(attributes) > 0)
            {
                builder.j(" " + attributes);
            }
            builder.j(">" + (newLine ? "\r\n" : ""));
        }

        protected internal void i(JoP builder, string tag, int indent)
        {
            // CRLF follows only when indent > 0, so a closing tag at level 0 ends the output
            // without a line break.
            this.j(builder, tag, indent, indent > 0);
        }

        protected internal void j(JoP builder, string tag, int indent, bool newLine)
        {
            for (int i = 0; i < indent; i++)
            {
                builder.j("  ");
            }
            builder.j("</" + tag + ">");
            if (newLine)
            {
                builder.j("\r\n");
            }
        }

        protected internal void u(JoP builder, string tag, JoP value, int indent)
        {
            this.t(builder, tag, value.F(), indent);
        }

        protected internal void t(JoP builder, string tag, string value, int indent)
        {
            this.J(builder, tag, "", value, indent);
        }

        protected internal void J(JoP builder, string tag, string attributes, string value, int indent)
        {
            this.u(builder, tag, attributes, indent, false);
            builder.j(value);
            // The open tag has no newline, so the close uses indent 0 and stays on the same line,
            // e.g. "  <T>v</T>\r\n" at indent 1.
            this.j(builder, tag, 0, true);
        }

        protected internal void Y(JoP builder, string outerTag, string innerTag, JoP value, int indent)
        {
            this.f(builder, outerTag, innerTag, "", value, indent);
        }

        protected internal void f(JoP builder, string outerTag, string innerTag, string attributes, JoP value, int indent)
        {
            this.P(builder, outerTag, indent, true);
            this.J(builder, innerTag, attributes, value.F(), indent + 1);
            // At indent 0 the outer close gets no trailing CRLF, as i decides.
            this.i(builder, outerTag, indent);
        }

    }
}
