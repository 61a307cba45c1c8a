/*
 * Describes an XML Schema string type with optional minimum and maximum length limits. It builds a
 * type name from those limits and writes the type as an xs:simpleType element. Two instances with
 * equal limits and base type get the same name and compare equal through S.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace alviVia {
    internal sealed class JBB : Jqr {
        private int minLength = 0;
        private int maxLength = -1;
        private String baseType = "xs:string";

        /// <summary>
        /// A minimum is kept only when positive, otherwise 0. A maximum is kept only when positive
        /// and not below the raw minimum, otherwise -1 means no upper limit. For example, JBB(5, 3)
        /// keeps min 5 and max -1.
        /// </summary>
        public JBB(int min, int max) {
            this.minLength = 0;
            this.maxLength = -1;
            if (min > 0) {
                this.minLength = min;
            }
            if (max >= min && max > 0) {
                this.maxLength = max;
            }
        }

        /// <summary>
        /// True only for the unrestricted case: base xs:string with minimum 0 and maximum -1.
        /// </summary>
        public bool yZ() {
            return this.baseType.Equals("xs:string") && this.minLength == 0 && this.maxLength == -1;
        }

        /// <summary>
        /// The name is built from both limits, so JBB(2, 10) gives "String_2_10_Type" and an
        /// unlimited type gives "String_0_-1_Type".
        /// </summary>
        public String es() {
            return "String_" + this.minLength.ToString() + "_" + this.maxLength.ToString() + "_Type";
        }

        public void w(StringBuilder builder, String indent) {
            builder.Append(indent + "<xs:simpleType name=\"" + this.es() + "\">\r\n");
            builder.Append(indent + "  <xs:restriction base=\"" + this.baseType + "\">\r\n");
            // Length facets are written only when a positive minimum or a maximum was kept, so a
            // type with no limit is a plain restriction.
            if (this.minLength > 0 || (this.maxLength >= this.minLength && this.maxLength > 0)) {
                builder.Append(indent + "    <xs:minLength value=\"" + this.minLength.ToString() + "\"/>\r\n");
                if (this.maxLength >= this.minLength && this.maxLength > 0)
                    builder.Append(indent + "    <xs:maxLength value=\"" + this.maxLength.ToString() + "\"/>\r\n");
            }
            builder.Append(indent + "  </xs:restriction>\r\n");
            builder.Append(indent + "</xs:simpleType>\r\n");
        }

        public bool S(JBB other) {
            return this.minLength == other.minLength && this.maxLength == other.maxLength && this.baseType.Equals(other.baseType);
        }
    }

}
