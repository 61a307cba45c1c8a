/*
 * Supplies the EDIFACT rules to the BLe base: default delimiters, reading of the UNA and UNB
 * service segments, building UNA and UNH text, and choosing and checking control-number elements.
 * It keeps two families of syntax sets for UNB, UNG, UNE and UNZ, built by initElementRules. fW
 * picks a family by the syntax version that readUnb parses from the UNB, so a UNB must be read
 * before lookups see the version 4 rules. A UNA, when present, is read first by Il and only
 * updates the delimiters used to split the UNB that follows.
 */
using alviVia;
using System;
using System.Text;

namespace alviVia {
    /// <summary>
    /// Handles the rules for an EDIFACT interchange.
    /// Holds &lt;UNB&gt;.
    /// </summary>
    internal sealed class Bxr : BLe {
        /// <summary>
        /// Syntax version number taken from the UNB segment.
        /// </summary>
        private int syntaxVersion;
        /// <summary>
        /// Controlling agency.
        /// </summary>
        private string agency;
        /// <summary>
        /// Holds the UNB tag
        /// </summary>
        private BKu unbSegment = new BKu();
        /// <summary>
        /// Holds the UNB syntax set
        /// </summary>
        private BKC unbSyntax = new BKC();
        /// <summary>
        /// Holds the UNG syntax set
        /// </summary>
        private BKC ungSyntax = new BKC();
        /// <summary>
        /// Holds the UNE syntax set
        /// </summary>
        private BKC uneSyntax = new BKC();
        /// <summary>
        /// Holds the UNZ syntax set
        /// </summary>
        private BKC unzSyntax = new BKC();
        /// <summary>
        /// Holds the UNB syntax set for syntax version 4 and above
        /// </summary>
        private BKC unbSyntaxV4 = new BKC();
        /// <summary>
        /// Holds the UNG syntax set for syntax version 4 and above
        /// </summary>
        private BKC ungSyntaxV4 = new BKC();
        /// <summary>
        /// Holds the UNE syntax set for syntax version 4 and above
        /// </summary>
        private BKC uneSyntaxV4 = new BKC();
        /// <summary>
        /// Holds the UNZ syntax set for syntax version 4 and above
        /// </summary>
        private BKC unzSyntaxV4 = new BKC();



        // default constructor
        public Bxr() {
            // Version stays 1 until a UNB is read, so fW returns the pre-version-4 sets by
            // default.
            syntaxVersion = 1;
            agency = "UN";
            unbSegment.R(null);
            initIdSegments();
            initElementRules();
        }
        /// <summary>
        /// Resets only the version and unbSegment; agency keeps its value, unlike JG.
        /// </summary>
        public override void Jf() {
            syntaxVersion = 1;
            base.Jf();
            unbSegment.R(null);
        }

        // return the ordinal of this standard, for replacement processing
        public override int Jd() { return 1; }

        public int R() { return syntaxVersion; }
        public void n(int av) { syntaxVersion = av; }

        public String i() { return agency; }
        public void j(String av) { agency = av; }

        /// <summary>
        /// A space read as repetition separator is turned into '\0' before the base applies the
        /// delimiters, so a blank in that UNA slot means there is no repetition separator.
        /// </summary>
        protected internal override void fy(Bxa delims) {
            setRepetitionSeparator(delims, delims.S());
            base.fy(delims);
        }

        public override void fe(bool av) {
            // Rebuilds the rules only when the flag really changes, because addElement and
            // addComponent register with BLJ only while w() is true. Passing the current value
            // does nothing.
            if (!(av==w())) {
                base.fe(av);
                initElementRules();
            }
        }

        /// <summary>
        /// EDIFACT defaults: '+' for elements, apostrophe for segments, ':' for components, '*' for
        /// repetitions and '?' for release. The extra and alternate separators are left as they
        /// are.
        /// </summary>
        public override void xh(Bxa delims) {
            delims.S('+');
            delims.B('\'');
            delims.w(':');
            delims.o('*');
            delims.a('?');
        }
        /// <summary>
        /// xZ and fs both read element 4; for a UNB that is UNB5 in the rules below, the
        /// interchange control reference.
        /// </summary>
        public override string xZ(Bgd idSeg) {
            // element 4
            return idSeg.F(4);
        }
        public override string fs(Bgd idSeg) {
            // element 4
            return idSeg.F(4);
        }

        /// <summary>
        /// For a UNB, index 0 is the UNB1 syntax identifier composite.
        /// </summary>
        public override String fc(Bgd idSeg) {
            return idSeg.F(0);
        }
        /// <summary>
        /// Returns the first component of element 1 when it has components, otherwise the element's
        /// whole value; for a UNB this is the UNB2 sender id without its qualifier.
        /// </summary>
        public override String fb(Bgd idSeg) {
            // element 1, subelement 0
            Bdh hSegE = idSeg.q(1);
            if (hSegE.BV() > 0) {
                return hSegE.B(0).n();
            }
            else {
                return hSegE.q();
            }
        }

        /// <summary>
        /// Version and agency go back to their constructor values before the base reset, unlike Jf,
        /// which leaves agency alone; unbSegment is cleared afterwards.
        /// </summary>
        public override void JG() {
            //Need to reset these when we reinit the history stack
            syntaxVersion = 1;
            agency = "UN";
            base.JG();
            unbSegment.B();
        }
        /// <summary>
        /// Only UNH is handled. The message version is the component at index 1 of element 1, with
        /// index 2 appended when present: for UNH+1+ORDERS:D:96A:UN the string passed to fl is
        /// D96A. With fewer than two components fl is not called.
        /// </summary>
        public override void fA(Bgd idSeg) {
            if ("UNH".Equals(idSeg.S())) {
                Bdh e = idSeg.q(1);
                int FHEsize = e.BV();
                if (FHEsize >= 2) {
                    Bdi se0 = e.B(1);
                    String std = se0.n();
                    if (FHEsize >= 3) {
                        se0 = e.B(2);
                        std += se0.n();
                    }

                    fl(std);
                }
            }
        }

        /// <summary>
        /// Returns null for any other tag, including UNH and UNT, which have no syntax set here; a
        /// version of 4 or above selects the V4 sets.
        /// </summary>
        public override BKC fW(string xsid) {
            if ("UNB".Equals(xsid)) {
                return syntaxVersion < 4 ? unbSyntax : unbSyntaxV4;
            } else if ("UNG".Equals(xsid)) {
                return syntaxVersion < 4 ? ungSyntax : ungSyntaxV4;
            } else if ("UNE".Equals(xsid)) {
                return syntaxVersion < 4 ? uneSyntax : uneSyntaxV4;
            } else if ("UNZ".Equals(xsid)) {
                return syntaxVersion < 4 ? unzSyntax : unzSyntaxV4;
            } else return null;
        }

        // read the segment and return a Segment object;
        // the Segment is the transfer mechanism back to the Segment class.
        public override Bgd Il(BLB dlp, String data) {
            // A UNA yields no segment, since readUna returns null; any other text is handled as
            // the UNB.
            if (data.StartsWith("UNA", StringComparison.Ordinal)) {
                return readUna(dlp, data);
            } else {
                return readUnb(dlp, data);
            }
        }
        /// <summary>
        /// Rebuilds UNA text from the current delimiters, with '.' as decimal mark; with the xh
        /// defaults it reads UNA:+.?*' ending in the apostrophe terminator. An unset repetition
        /// separator is written as a space, and an unset terminator is left off, which gives 8
        /// characters instead of 9.
        /// </summary>
        public override String Jx() {
            Bxa delims = B();
            String groupSeg = "UNA" +
                (new StringBuilder(6)).Append(delims.g()).Append(delims.t()).Append('.').Append(delims.n()).Append(repetitionSeparatorOrSpace(delims)).
                 ToString();
            char rChar = delims.V();
            if( rChar != '\0' ) {
                groupSeg += rChar;
            }
            return groupSeg;
        }

        public override void fQ(Bgd group) {
            group.j(fW("UNB"));
        }
        public override void fK(Bgd group) {
            group.j(fW("UNG"));
        }
        /// <summary>
        /// Fills a UNH: the tag comes from doc.P(0) or is 'UNH', the document type dt goes to
        /// element 1 component 0, the JJ group version fills components 1 and 2, and agency i()
        /// goes to component 3. A version such as D96A is split into its first character and the
        /// part from index 1 to 4; a version of one to three characters fills only component 1.
        /// </summary>
        public override void QQ(BKY doc, String dt, Bgd st) {
            if (doc != null) {
                st.j(doc.P(0));
            } else {
                st.n("UNH");
            }
            st.S(1, 0, dt);

            String docGrpVersion = this.JJ();
            if (docGrpVersion != null) {
                if (docGrpVersion.Length >= 1) {
                    st.S(1, 1, ewa.Bl(docGrpVersion,0,1));
                    if (docGrpVersion.Length >= 4)
                        st.S(1, 2, ewa.Bl(docGrpVersion,1,4));
                }
            }
            st.S(1, 3, i());
        }
        // validate segment
        public override void fI(Bgd segment) {
            // Tags matched by C or Y must pass segment.S(4), and tags matched by this.w must pass
            // segment.S(0); a failure throws the BLw.w error built from segment.t() and 'Control
            // Number'. Other tags are not checked.
            if (C(segment.S())) {
                if (!segment.S(4)) {
                    throw BLw.w(segment.t(), "Control Number");
                }
            } else if (Y(segment.S())) {
                if (!segment.S(4)) {
                    throw BLw.w(segment.t(), "Control Number");
                }
            } else if (this.w(segment.S())) {
                if (!segment.S(0)) {
                    throw BLw.w(segment.t(), "Control Number");
                }
            }
            // ignore otherwise
        }
        /// <summary>
        /// Loads the UNA delimiters into the shared B() object and reapplies them through fy, so
        /// the UNB that follows is split with them.
        /// </summary>
        private Bgd readUna(BLB dlp, String data) {
            Bxa delims = B();
            g(data, delims);

            fy(delims);
            return null;
        }

        private Bgd readUnb(BLB dlp, String data) {
            // A text that does not start with the tag, for example because it was decoded with the
            // wrong encoding, is rejected with 1099.
            if (!data.StartsWith("UNB", StringComparison.Ordinal)) {
                throw new ewr(1099, "Could not locate UNB segment. Make sure the Encoding set matches the document encoding.");
            }
            // Despite the variable name, this is the component separator, because the version
            // follows the syntax identifier inside element 1.
            char elemSep = B().g();
            int poe = data.IndexOf(elemSep);
            // Takes the single character after the first component separator: in UNB+UNOC:3+...
            // with ':' that character is 3.
            this.syntaxVersion = BLw.g( ewa.Bl(data,poe+1,poe+2));
            unbSegment.w();
            unbSegment.D(B());
            // Must come after the version is set, so that the matching rule family is attached to
            // the segment before P parses it.
            unbSegment.fT(fW("UNB"));
            unbSegment.P(dlp, data);
            unbSegment.pW();
            // The one UNB holder is reset with w() and reused on every call, so the segment
            // returned comes from that shared holder.
            return unbSegment.M();
        }

        // element rules for syntax version 4 and above
        private void loadV4ElementSet(string xsid, BKC xs) {
            // Starts from the base set and adds the version 4 extras; UNE and UNZ stay unchanged
            // and UNG only changes element 3.
            loadBaseElementSet(xsid, xs);
            Bde xe; // element set
            if ("UNB".Equals(xsid)) {
                // Element 0 gains two optional components after syntax identifier and version, and
                // elements 1 and 2 each gain two optional internal identification components.
                xe = xs.n(0);
                addComponent(xe, 1, 1, 6, true, "Service code list directory version number");
                addComponent(xe, 3, 1, 3, true, "Character encoding, coded");
                xe = xs.n(1);
                addComponent(xe, 3, 1, 35, true, "Interchange sender internal identification");
                addComponent(xe, 3, 1, 35, true, "Interchange sender internal sub-identification");
                xe = xs.n(2);
                addComponent(xe, 3, 1, 35, true, "Interchange recipient internal identification");
                addComponent(xe, 3, 1, 35, true, "Interchange recipient internal sub-identification");
                xe = xs.n(3);
                // Element 3's first component, added by the base as Date with limits 6 and 6, has
                // the values given to k and P both changed to 8.
                BNo ed0 = (BNo)xe.F(0);
                ed0.k(8);
                ed0.P(8);
            } else if ("UNG".Equals(xsid)) {
                xe = xs.n(3);
                BNo ed1 = (BNo)xe.F(0);
                ed1.k(8);
                ed1.P(8);
            }
        }
        /// <summary>
        /// Pre-version-4 set: the base rules plus a third, optional routing component on UNB
        /// elements 1 and 2.
        /// </summary>
        private void loadElementSet(string xsid, BKC xs) {
            loadBaseElementSet(xsid, xs);
            if ("UNB".Equals(xsid)) {
                Bde xe = xs.n(1);
                addComponent(xe, 3, 1, 14, true , "Address for reverse routing");
                xe = xs.n(2);
                addComponent(xe, 3, 1, 14, true , "Routing address");
            }
        }
        /// <summary>
        /// Composites are declared with xs.P(id, optional, description) and then fetched by
        /// position with xs.n(index), so each index must equal the count of elements declared
        /// before it: UNB6 is fetched as 5 because UNB5 was added by addElement. Arguments after
        /// the id follow addElement's order: iTyp, iMin, iMax, then the optional flag.
        /// </summary>
        private void loadBaseElementSet(string xsid, BKC xs) {
            //Loads one element set for procedural use, and registers it with this object so that validation can be done

            // ID
            xs.j(xsid);
            xs.P(xsid);

            Bde xe;
            if ("UNB".Equals(xsid)) {
                xs.P("UNB1", false, "SYNTAX IDENTIFIER");
                xe = xs.n(0);
                addComponent(xe, 1, 4, 4, false, "Syntax identifier");
                addComponent(xe, 3, 1, 1, false, "Syntax version number");
                xs.P("UNB2", false, "INTERCHANGE SENDER");
                xe = xs.n(1);
                addComponent(xe, 3, 1, 35,
                    false, "Interchange sender identification");
                addComponent(xe, 3, 1, 4, true, "Identification code qualifier");
                xs.P("UNB3", false, "INTERCHANGE RECIPIENT");
                xe = xs.n(2);
                addComponent(xe, 3, 1, 35,
                    false, "Interchange recipient identification");
                addComponent(xe, 3, 1, 4, true, "Identification code qualifier");
                xs.P("UNB4", false, "DATE AND TIME OF PREPARATION");
                xe = xs.n(3);
                addComponent(xe, 5, 6, 6, false, "Date");
                addComponent(xe, 6, 4, 4, false, "Time");
                addElement(xs, "UNB5", 3, 1, 35, false, "Interchange control reference");
                xs.P("UNB6", true, "RECIPIENT'S REFERENCE/PASSWORD DETAILS");
                xe = xs.n(5);
                addComponent(xe, 3, 1, 14, true, "Recipient reference/password");
                addComponent(xe, 3, 2, 2, true, "Recipient reference/password qualifier");
                addElement(xs, "UNB7", 3, 1, 14, true, "Application reference");
                addElement(xs, "UNB8", 3, 0, 1, true, "Processing priority code");
                addElement(xs, "UNB9", 4, 0, 1, true, "Acknowledgement request");
                addElement(xs, "UNB10", 3, 0, 35, true, "Interchange agreement identifier");
                addElement(xs, "UNB11", 4, 0, 1, true, "Test indicator");
            } else if ("UNG".Equals(xsid)) {
                addElement(xs, "UNG1", 3, 1, 6, false, "Message group identification");
               xs.P("UNG2", false, "APPLICATION SENDER IDENTIFICATION");
                xe = xs.n(1);
                addComponent(xe, 3, 1, 35, false, "Application sender identification");
                addComponent(xe, 3, 1, 4, true, "Identification code qualifier");
                xs.P("UNG3", false, "APPLICATION RECIPIENT IDENTIFICATION");
                xe = xs.n(2);
                addComponent(xe, 3, 1, 35, false, "Application recipient identification");
                addComponent(xe, 3, 1, 4, true, "Identification code qualifier");
                xs.P("UNG4", false, "DATE AND TIME OF PREPARATION");
                xe = xs.n(3);
                addComponent(xe, 5, 6, 6, false, "Date");
                addComponent(xe, 6, 4, 4, false, "Time");
                addElement(xs, "UNG5", 3, 1, 14, false, "Group reference number");
                addElement(xs, "UNG6", 3, 1, 3, true, "Controlling agency, coded");
                xs.P("UNG7", true, "MESSAGE VERSION");
                xe = xs.n(6);
                addComponent(xe, 3, 1, 3, false, "Message version number");
                addComponent(xe, 3, 1, 3, false, "Message release number");
                addComponent(xe, 3, 1, 6, true, "Association assigned code");
                addElement(xs, "UNG8", 3, 1, 14, true, "Application password");
            } else if ("UNE".Equals(xsid)) {
                addElement(xs, "UNE1", 4, 1, 6, false, "Group control count");
                addElement(xs, "UNE2", 3, 1, 14, false, "Group reference number");
            } else if ("UNZ".Equals(xsid)) {
                addElement(xs, "UNZ1", 4, 1, 6, false, "Interchange control count");
                addElement(xs, "UNZ2", 3, 1, 14, false, "Interchange control reference");
            }
        }
        // Element helper
        private void addElement(BKC xs, string varSid, int iTyp, int iMin, int iMax, bool oi, string varDesc) {
            // The new element is the last one, at xs.n() - 1, so registration with BLJ has to
            // follow S directly.
            xs.S(varSid, iTyp, iMin, iMax, oi, varDesc);
            if (this.w()) {
                BLJ.E(1, (BNo)xs.u(xs.n() - 1), varDesc);
            }
        }
        // Subelement helper
        private void addComponent(Bde xe, int iTyp, int iMin, int iMax, bool oi, string varDesc) {
            // Same pattern for components, where the new one sits at xe.a() - 1.
            xe.n(iTyp, iMin, iMax, oi, varDesc);
            if (this.w()) {
                BLJ.E(1, (BNo)xe.F(xe.a() - 1), varDesc);
            }
        }

        // init IDSegs
        private void initIdSegments() {
            // Six control tags in a fixed slot order; Bxv fills the same slots with DXS, ST, SE
            // and DXE and leaves blanks where UNG and UNE sit here.
            k = new string[]{"UNB",
                                 "UNG",
                                 "UNH", "UNT", "UNE",
                                 "UNZ"
                                };
        }
        // init element/component rules
        private void initElementRules() {
            // All eight sets pass through F() before loading, because fe calls this again after
            // construction.
            unbSyntax.F();
            ungSyntax.F();
            uneSyntax.F();
            unzSyntax.F();
            unbSyntaxV4.F();
            ungSyntaxV4.F();
            uneSyntaxV4.F();
            unzSyntaxV4.F();
            loadElementSet("UNB", unbSyntax);
            loadElementSet("UNG", ungSyntax);
            loadElementSet("UNE", uneSyntax);
            loadElementSet("UNZ", unzSyntax);
            loadV4ElementSet("UNB", unbSyntaxV4);
            loadV4ElementSet("UNG", ungSyntaxV4);
            loadV4ElementSet("UNE", uneSyntaxV4);
            loadV4ElementSet("UNZ", unzSyntaxV4);
        }

        /// <summary>
        /// Jx always writes a repetition slot in the UNA, so an unset separator goes out as a
        /// space; setRepetitionSeparator reverses this on input.
        /// </summary>
        private static char repetitionSeparatorOrSpace(Bxa delims) {
            return delims.S() == (char)0 ? ' ' : delims.S();
        }
        private static void setRepetitionSeparator(Bxa delims, char xi) {
            if (!(xi==' ')) {
                delims.o(xi);
            } else {
                delims.o('\0');
            }
        }
        /**
        * Load data from the UNA segment and initialize the delimiters object.
        */
        public static void g(string data, Bxa xi) {
            // Fixed UNA layout from index 3: component separator, element separator, decimal mark
            // (skipped), release character, repetition separator, then an optional terminator at
            // index 8. For UNA:+.? ' this gives ':', '+', '?', no repetition separator and an
            // apostrophe. The text needs at least 8 characters or indexing throws.
            int pos = 3; // 3 columns: "UNA"
            xi.w(data[pos++]);
            xi.S(data[pos++]);
            pos++; // skip over the decimal notation
            xi.a(data[pos++]);
            setRepetitionSeparator(xi, data[pos++]);
            // Depending on the input stream, the UNA may or may not be terminated with a
            // carriage-return/newline.  If we find a \r or \n, we ignore it.
            // Otherwise the \r and \n get set as delimiters, and we get strange errors later.
            char c2 = '\0';
            // A missing ninth character also leaves the terminator '\0', which Bxa.E then treats
            // as CR or LF.
            if (data.Length > pos) {
                c2 = data[pos];
                if (c2 == '\r' || c2 == '\n') c2  = '\0';
            }
            xi.B(c2);
        }
    }
}
