/*
 * Holds the seven single-character delimiters of a tokenised document, each '\0' while unset, and
 * answers which role a given character plays. The role tests read the fields through the
 * accessors, so C() falls back to the element separator and E(c) falls back to CR or LF when their
 * own field is unset. M uses the same tests to escape text for output, and TU copies a full set
 * from another instance after the base copy.
 */
using alviVia;
using System;
using System.Text;

namespace alviVia {
    /// <summary>
    /// Holds the delimiter characters to be used by InParse.
    /// When we want to change the delimiters, we just reassign the
    /// member variables to the corresponding characters of the new object.
    /// </summary>
    internal sealed class Bxa : ede {
        /// <summary>
        /// Each field stays '\0' until a setter assigns it, and '\0' means that delimiter is
        /// absent.
        /// </summary>
        private char segmentTerminator;
        private char elementSeparator;
        private char componentSeparator;
        private char extraSeparator;
        private char repetitionSeparator;
        private char releaseCharacter;
        private char alternateElementSeparator;

        public Bxa() {
            segmentTerminator = '\0';
            elementSeparator = '\0';
            componentSeparator = '\0';
            extraSeparator = '\0';
            repetitionSeparator = '\0';
            releaseCharacter = '\0';
            alternateElementSeparator = '\0';
        }

        public char n() { return releaseCharacter; }
        public void a(char c) { releaseCharacter = c; }
        public char S() { return repetitionSeparator; }
        public void o(char c) { repetitionSeparator = c; }
        public char g() { return componentSeparator; }
        public void w(char c) { componentSeparator = c; }
        public char M() { return extraSeparator; }
        public void n(char c) { extraSeparator = c; }
        public char t() { return elementSeparator; }
        public void S(char c) { elementSeparator = c; }
        public char V() { return segmentTerminator; }
        public void B(char c) { segmentTerminator = c; }
        /// <summary>
        /// An unset alternate makes every test that uses C() match the element separator instead.
        /// </summary>
        public char C() { return alternateElementSeparator==0?t():alternateElementSeparator; }
        public void Y(char c) { alternateElementSeparator = c; }

        /// <summary>
        /// Tests whether c is an external delimiter: segment terminator, element separator,
        /// repetition separator or alternate element separator.
        /// </summary>
        /// <param name="c">character to be tested</param>
        public bool R(char c) {
            // External here means breaking segments or elements; component and extra separators
            // are only added by the wider tests k and u.
            return ((E(c) || (c == t()) || (c == S())) || (c == C()));
        }

        public bool L() {
            // True only while all seven fields are still '\0', as they are right after the
            // constructor.
            return (((((((segmentTerminator == '\0') && (elementSeparator == '\0')) && (componentSeparator == '\0')) && (extraSeparator == '\0')) && (repetitionSeparator == '\0')) && (releaseCharacter == '\0')) && (alternateElementSeparator == '\0'));
        }

        /// <summary>
        /// Tests whether the given character is a valid delimiter.
        /// </summary>
        /// <param name="c">character to be tested</param>
        public bool k(char c) {
            // Widens R by the component separator.
            return (i(c) || R(c));
        }

        /// <summary>
        /// Widest of the nested tests, R within k within u, adding the extra separator.
        /// </summary>
        public bool u(char c) { return (C(c) || k(c)); }
        public bool E(char c) {
            // With no terminator set, either CR or LF counts as a segment end, so line-based input
            // still splits into segments.
            return (c == V()) || ((V() == '\0') && ((c == '\r') || (c == '\n')));
        }
        public bool L(char c) { return c == n(); }
        public bool i(char c) { return (c == g()); }
        public bool C(char c) { return c == M(); }
        /// <summary>
        /// Includes the release character itself, so M escapes a literal release character as well.
        /// </summary>
        public bool D(char c) {
            return ((c == V()) || (c == t()) || (c == S())) || (c == n()) || (c == g()) || (c == M()) || (c == C());
        }

        /// <summary>
        /// Appends text to output with the release character placed before each delimiter: with '+'
        /// as element separator and '?' as release, 'A+B?' becomes 'A?+B??'. On the first delimiter
        /// found with no release character set, it throws 1099 and leaves output partly appended.
        /// Null text appends nothing.
        /// </summary>
        public void M(String text, StringBuilder output) {
            if (text == null) return;
            int length = text.Length;
            for (int j = 0; j < length; j++) {
                char ch = text[j];
                if (D(ch) == true) {
                    if( n() == '\0' ) {
                        String errString = "A delimiter is present in the document (" + ch  + "), but no release character has been set, or this standard does not support it. If the standard allows for a release character, define it, or remove the delimiter (" + ch + ") from the values to translate this document.";
                        throw new ewr(1099, errString);
                    }
                    output.Append(this.n()); //have release char, append it
                }
                output.Append(ch);
            }
        }

        /// <summary>
        /// Runs the base copy first, then copies all seven raw fields, so an unset alternate stays
        /// unset instead of taking its C() fallback.
        /// </summary>
        public void TU(Bxa other) {
            base.TU(other);
            segmentTerminator = other.segmentTerminator;
            elementSeparator = other.elementSeparator;
            componentSeparator = other.componentSeparator;
            extraSeparator = other.extraSeparator;
            repetitionSeparator = other.repetitionSeparator;
            releaseCharacter = other.releaseCharacter;
            alternateElementSeparator = other.alternateElementSeparator;
        }
    }
}
