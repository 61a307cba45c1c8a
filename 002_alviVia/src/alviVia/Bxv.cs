using alviVia;
using System;

namespace alviVia {
    /// <summary>
    /// Handles the rules for a DXS/DXE interchange.
    /// </summary>
    internal sealed class Bxv : BLe {
        /// <summary>
        /// Holds the DXS tag
        /// </summary>
        private BKu dxsSegment = new BKu();
        /// <summary>
        /// Holds the DXS syntax set
        /// </summary>
        private BKC dxsSyntax = new BKC();
        /// <summary>
        /// Holds the DXE syntax set
        /// </summary>
        private BKC dxeSyntax = new BKC();


        // default constructor
        public Bxv() {
            initIdSegments();
            initElementRules();
        }

        // return the ordinal of this standard, for replacement processing
        public override int Jd() { return 7; }

        public override void xh(Bxa delims) {
            // Fixed DX delimiters: '*' between elements, '~' after segments, '>' between
            // components, '^' between repetitions, and no release character.
            delims.S('*');
            delims.B('~');
            delims.w('>');
            delims.o('^');
            delims.a('\0');
        }
        public override void JG() {
            base.JG();
            dxsSegment.B();
        }
        /// <summary>
        /// The value is taken from DXS element index 3, the transmission control number.
        /// </summary>
        public override String xZ(Bgd idSeg) {
            // element 3
            return idSeg.F(3);
        }

        /// <summary>
        /// DX has no group level, so this value is always empty.
        /// </summary>
        public override String fs(Bgd idSeg) {
            return "";
        }
        public override String fc(Bgd idSeg) {
            return idSeg.F(1);
        }
        public override String fb(Bgd idSeg) {
            return idSeg.F(0);
        }

        public override void fA(Bgd idSeg) {
            // Only DXS is checked. It needs at least 6 elements, and each value must be no longer
            // than its rule's maximum. Minimum lengths are not checked here.
            if ("DXS".Equals(idSeg.S())) {
                // validate DXS for max field lengths
                if (idSeg.k() < 6)
                    throw new ewr(1102, "Invalid segment: Missing elements in DXS or DXS too short.");

                for (int i = 0; i < idSeg.k(); i++) {
                    Bdh element = idSeg.q(i);
                    BNo rule = (BNo) element.g();
                    if (rule != null) {
                        String elemVal = element.F();
                        if (elemVal.Length > rule.Js()) {
                            String infoMsg = "Value for field " + rule.k() + " has length (" + elemVal.Length + ") outside of range [" + rule.M() +"," + rule.Js() +"].";
                            throw new ewr(1099, infoMsg);
                        }
                    }
                }


                String dxs02 = idSeg.q(1).F();
                // Exact and case-sensitive: only "DX" is accepted.
                if (!(dxs02.Equals("DX"))) {
                    throw new ewr(1106, "DXS02 should be 'DX'.");
                }

                String dxs06 = idSeg.q(5).F();
                if (!(dxs06.Equals("P")) && !(dxs06.Equals("T"))) {
                    throw new ewr(1107, "DXS06 should be 'P' or 'T'.");
                }
            }
        }

        /// <summary>
        /// True when the document version is numeric and at least 402. For example, "00401" gives
        /// false and "00402" gives true.
        /// </summary>
        public override bool Jr() {
            String ST02valStr = this.JJ();
            if(BLw.n(ST02valStr)) return false;
            int vers = BLw.g(ST02valStr);
            return (vers >= 402);
        }

        // read the segment and return a Segment object;
        // the Segment is the transfer mechanism back to the Segment class.
        public override Bgd Il(BLB dlp, String data) {
            // A DXS segment is the only accepted envelope start.
            if (!data.StartsWith("DXS", StringComparison.Ordinal)) {
                throw new ewr(1003, "Did not find DXS segment");
            }

            // The character right after "DXS" is taken as the element separator and the last
            // character as the terminator. The data therefore has to include its terminator.
            char elemSep = data[3];
            Bxa rules = new Bxa();
            char segTerm = data[data.Length - 1];

            // Starts from the current delimiters, then turns off component and repetition
            // separators while parsing DXS.
            rules.TU(B());
            rules.S(elemSep); //use element separator following the segment tag
            rules.B(segTerm); //use terminator from the end of the DXS
            rules.w((char)0);
            rules.o((char)0);

            BKC ldSet = fW("DXS");
            dxsSegment.w();
            dxsSegment.D(rules);
            dxsSegment.fT(ldSet);
            dxsSegment.P(dlp, data);
            dxsSegment.pW();

            Bgd idSeg = dxsSegment.M();

            //Update standard based on syntax version
            if (idSeg.k() >= 2) {
                String syntaxID = idSeg.q(2).F();
                // Derives the standard from a DXS03 value ending in "UCS". For example,
                // "004010UCS" becomes "004010", then "00401".
                if (syntaxID.EndsWith("UCS", StringComparison.Ordinal)) {
                    syntaxID = ewa.Bl(syntaxID, 0, syntaxID.Length-3);
                    if (syntaxID.EndsWith("0", StringComparison.Ordinal)) syntaxID = ewa.Bl(syntaxID, 0, syntaxID.Length-1);
                    fl(syntaxID);
                }
            }

            // The derived delimiters become active only after DXS has been parsed successfully.
            fy(rules);

            return idSeg;
        }

        // return the appropriate syntax set based on the ID
        public override BKC fW(string xsid) {
            if ("DXS".Equals(xsid)) {
                return dxsSyntax;
            } else if ("DXE".Equals(xsid)) {
                return dxeSyntax;
            } else return null;
        }

        // return the group segment
        public override String Jx() {
            return "";
        }

        public override void fQ(Bgd group) {
            group.j(fW("DXS"));
        }
        public override void fK(Bgd group) {
        }
        public override void QW(Bgd fGSeg, Bgd fSTSeg, int fComponentCounter) {
            //calls super, and then swaps the first two elements of ST
            base.QW(fGSeg, fSTSeg, fComponentCounter);

            // Swaps ST elements 0 and 1 after the base builds them, which matches the argument
            // order QQ writes.
            var temp = fSTSeg.F(0);
            fSTSeg.S(0, fSTSeg.F(1));
            fSTSeg.S(1, temp);
        }
        public override void QQ(BKY doc, String dt, Bgd st) {
            if (doc != null) {
                st.j(doc.P(0));
            } else {
                st.n("ST");
            }


            // The document type goes into element 0 here, but QW later swaps it into position 1.
            st.S(0, dt);
        }
        // validate segment
        public override void fI(Bgd segment) {
            if (C(segment.S())) {
                // Control numbers sit in DXS element 3 and in element 1 of the segment matched by
                // w().
                if (!segment.S(3)) {
                    throw BLw.w(segment.t(), "Control Number");
                }
            } else if (this.w(segment.S())) {
                if (!segment.S(1)) {
                    throw BLw.w(segment.t(), "Control Number");
                }
            }
            // ignore otherwise
        }

        /// <summary>
        /// Loads one element set for procedural use, and registers it with this object so that
        /// valiation can be done.
        /// </summary>
        /// <param name="tag">   identifies the element set we're dealing with.</param>
        /// <param name="dles">  The DLE list</param>
        private void loadElementSet(string tag, BKC dles) {
            // The field rules are addElement(tag, type, min, max, optional, description). These
            // rules drive the length checks in fA.
            dles.j(tag);
            dles.P(tag);
            if (BLw.k(tag, "DXS")) {
                addElement(dles, "DXS01", 3, 1, 10, false, "Communications ID");
                addElement(dles, "DXS02", 1, 2, 2, false, "Functional Identifier Code");
                addElement(dles, "DXS03", 3, 1, 12, false, "Version/Release/Industry Identifier Code");
                addElement(dles, "DXS04", 0, 1, 5, false, "Transmission Control Number");
                addElement(dles, "DXS05", 3, 1, 10, true, "Communications ID");
                addElement(dles, "DXS06", 1, 1, 1, true, "Test Indicator");
            } else if (BLw.k(tag, "DXE")) {
                addElement(dles, "DXE01", 4, 1, 5, false, "Transmission Control Number");
                addElement(dles, "DXE02", 4, 1, 6, false, "Number of Transaction Sets Included");
            }
        }
        private void addElement(BKC xs, string sid, int iTyp, int iMin, int iMax, bool oi, string desc) {
            xs.S(sid, iTyp, iMin, iMax, oi, desc);
        }
        
        // init IDSegs
        private void initIdSegments() {
            // The empty strings mark levels that DX does not use.
            base.k = new string[]{"DXS",
                                 "",
                                 "ST", "SE",
                                 "",
                                 "DXE"
                                };
        }
        // init element/component rules
        private void initElementRules() {
            dxsSyntax.F();
            dxeSyntax.F();
            loadElementSet("DXS", dxsSyntax);
            loadElementSet("DXE", dxeSyntax);
        }
    }
}
