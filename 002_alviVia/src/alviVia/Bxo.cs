using alviVia;
using System;

namespace alviVia {
    /// <summary>
    /// A data holder structure class for EDI tags.
    /// </summary>
    internal abstract class Bxo : ede {
        private int minOccurs;
        private int maxOccurs;

        private String ediTag = "";
        private String xdTag = "";
        private String description = "";

        /// <summary>
        /// Both occurrence bounds default to 1, so a fresh tag is required and non-repeating.
        /// </summary>
        public Bxo() {
            minOccurs = 1;
            maxOccurs = 1;
        }
        public virtual void M() {
            minOccurs = 1;
            maxOccurs = 1;

            description = "";
            ediTag = "";
            xdTag = "";
        }

        public int a() { return maxOccurs; }
        public void t(int value) { maxOccurs = value; }
        public int S() { return minOccurs; }
        public void w(int value) { minOccurs = value; }
        public String k() { return ediTag; }
        public void H(String value) { ediTag = value; }
        public String g() { return xdTag; }
        public void o(String value) { xdTag = value; }
        public String q() { return description; }
        public void C(String value) { description = value; }

        public abstract int fZ();
        public abstract int Js();


        /// <summary>
        /// A tag is optional when its minimum occurrence is 0 or below.
        /// </summary>
        public bool E() { return S() <= 0; }
        /// <summary>Convenience method to return the tag as used to look up a value.
        /// Uses the XDtag if we've got it, else uses the EDItag.</summary>
        /// <returns>String tag.</returns>
        public String B() {
            if (xdTag != null && xdTag.Length > 0) return xdTag;
            return ediTag;
        }

        public virtual bool xK(Bxo other) {
            // Compares by value. Tags and description use Equals, so a null field in this object
            // would throw rather than compare.
            return ediTag.Equals(other.ediTag) &&
                xdTag.Equals(other.xdTag) &&
                minOccurs == other.minOccurs &&
                maxOccurs == other.maxOccurs &&
                description.Equals(other.description);
        }

        /// <summary>Tests whether this is a subfield.</summary>
        /// <returns>True if this is a subfield, false if it's an element.</returns>
        public bool aM() { return fZ() == 2; }

        public virtual eig Jc() { return null; }

        /// <summary>
        /// Copies the tag values from another instance. minOccurs and maxOccurs are read through
        /// S() and a().
        /// </summary>
        public virtual void TU(Bxo other) {
            base.TU(other);

            ediTag = other.ediTag;
            xdTag = other.xdTag;
            description = other.description;

            minOccurs = other.S();
            maxOccurs = other.a();
        }
    }
}
