/*
 * Carries one ebMS-style error record: code, severity, descriptions, detail, category, origin and
 * the id of the message in error. Category starts as Communication and origin as ebms. ToString
 * formats the fields for display.
 */
namespace alviVia
{
    internal sealed class Bdw : ede
    {
        private string errorCode = "";
        private string description = "";
        private string shortDescription = "";
        private string errorDetail = "";
        private string category = "Communication";
        private string origin = "ebms";
        private string refToMessageInError = "";
        /// <summary>
        /// Defaults to 0. ToString turns it into text through Bwx.fD.
        /// </summary>
        private int severity = 0;
        private bool flag = true;
        public Bdw()
        {
        }
        /// <summary>
        /// Chains to the four-argument constructor with empty detail and short description.
        /// </summary>
        public Bdw(string code, int level) : this(code, level, "", "")
        {
        }
        public Bdw(string code, int level, string detail, string shortText)
        {
            errorCode = code;
            severity = level;
            errorDetail = detail;
            shortDescription = shortText;
        }
        public string S()
        {
            return category;
        }
        public void n(string value)
        {
            category = value;
        }
        public string C()
        {
            return errorCode;
        }
        public void P(string value)
        {
            errorCode = value;
        }
        public string Y()
        {
            return description;
        }
        public void S(string value)
        {
            description = value;
        }
        public string w()
        {
            return errorDetail;
        }
        public void Y(string value)
        {
            errorDetail = value;
        }
        public string M()
        {
            return origin;
        }
        public void E(string value)
        {
            origin = value;
        }
        public string L()
        {
            return refToMessageInError;
        }
        public void C(string value)
        {
            refToMessageInError = value;
        }
        public int j()
        {
            return severity;
        }
        public void R(int value)
        {
            severity = value;
        }
        public string F()
        {
            return shortDescription;
        }
        public void B(string value)
        {
            shortDescription = value;
        }
        public bool US()
        {
            return flag;
        }
        public void a(bool value)
        {
            flag = value;
        }
        public override string ToString()
        {
            string text = "errorCode: ";
            text += C();
            text += ", severity: ";
            // For code E1 and short text Short, with empty description, the result is "errorCode:
            // E1, severity: " plus the text from Bwx.fD, then ", ShortDescription: Short".
            text += Bwx.fD(j());
            // Each description part is appended only when ewa.lP reports false for it. Detail,
            // category, origin and reference never appear in the text.
            if (!ewa.lP(F()))
            {
                text += ", ShortDescription: ";
                text += F();
            }
            if (!ewa.lP(Y()))
            {
                text += ", Description: ";
                text += Y();
            }
            return text;
        }
    }
}
