namespace alviVia {
    using System;
    internal sealed class Bth : BtY {
        public Bth(Object owner) : base(owner, "Preamble") {
            // Field initializers run before the constructor body, so X can already write into the
            // three edM fields here.
            this.X();
        }

        /// <summary>
        /// Sets every field to its empty default and usage to 0, ignores any ewr raised along the
        /// way, and always calls dc at the end.
        /// </summary>
        protected internal void X() {
            try {
                this.X("");
                this.w("");
                this.V(0);
                this.o("");
            }
            catch(ewr) {}
            finally {
                base.dc();
            }
        }
        protected internal override string Jb() {
            edM xml = new edM();
            // With includeXmlDeclaration on, the XML declaration comes before the root, followed
            // by a DOCTYPE whose DTD name depends on the version. With it off, the text starts
            // directly at <Preamble>.
            if (this.includeXmlDeclaration) {
                xml.M("<?xml version=\"1.0\" encoding=\"UTF-8\" ?>\r\n");
                if (this.g() == 1) {
                    xml.M("<!DOCTYPE Preamble SYSTEM \"Preamble_MS_V02_00.dtd\">\r\n");
                }
                else if (this.g() == 0) {
                    xml.M("<!DOCTYPE Preamble SYSTEM \"PreamblePartMessageGuideline.dtd\">\r\n");
                }
            }
            P(xml,
                            "Preamble",
                            0,
                            true
                            );

            if (this.g() == 1) {
                this.S(xml,
                                     "standardName",
                                     "GlobalAdministeringAuthorityCode",
                                     this.authorityCode,
                                     1
                                     );
                this.S(xml,
                                     "standardVersion",
                                     "VersionIdentifier",
                                     this.versionIdentifier,
                                     1
                                     );
            }
            else if (this.g() == 0) {
                this.u(xml,
                                     "DateTimeStamp",
                                     this.dateTimeStamp,
                                     1
                                     );
                this.u(xml,
                                     "GlobalAdministeringAuthorityCode",
                                     this.authorityCode,
                                     1
                                     );
                // Only 0 and 1 produce a GlobalUsageCode element. Any other value set through V
                // leaves the element out, and JA would then reject the parsed text because that
                // required field is missing.
                switch (this.usageCode) {
                case 0:
                    this.t(xml,
                                             "GlobalUsageCode",
                                             "Test",
                                             1
                                             );
                    break;
                case 1:
                    this.t(xml,
                                             "GlobalUsageCode",
                                             "Production",
                                             1
                                             );
                    break;
                }
                this.u(xml,
                                     "VersionIdentifier",
                                     this.versionIdentifier,
                                     1
                                     );
            }
            Y(xml,
                            "Preamble",
                            0
                            );
            return xml.j();
            }
        protected internal override void JA() {
            if (this.g() == 1) {
                this.u(this.authorityCode,
                                       "/Preamble/standardName/GlobalAdministeringAuthorityCode",
                                       true
                                       );
                this.u(this.versionIdentifier,
                                       "/Preamble/standardVersion/VersionIdentifier",
                                       true
                                       );
            }
            else if (this.g() == 0) {
                this.u(this.versionIdentifier,
                                       "/Preamble/VersionIdentifier",
                                       true
                                       );
                this.u(this.dateTimeStamp,
                                       "/Preamble/DateTimeStamp",
                                       true
                                       );
                this.u(this.authorityCode,
                                       "/Preamble/GlobalAdministeringAuthorityCode",
                                       true
                                       );
                // The usage text is read into a temporary value and mapped to a code by aT against
                // "test" and "production". Anything else throws error 3008, so a parsed usage can
                // only be 0 or 1.
                edM usage = new edM();
                this.u(usage,
                                       "/Preamble/GlobalUsageCode",
                                       true
                                       );
                if (usage.aT("test")) {
                    this.usageCode = 0;
                }
                else if (usage.aT("production")) {
                    this.usageCode = 1;
                }
                else {
                    throw new ewr(3008, "Unknown value for GlobalUsageCode.");
                }
            }
        }

        public bool w() {
            return this.includeXmlDeclaration;
        }
        /// <summary>
        /// This n hides BtY.n. Called through a Bth reference it returns the authority code; called
        /// through a BtY reference, the same call returns the generated XML.
        /// </summary>
        public string n() {
            return this.authorityCode.j();
        }
        public string C() {
            return this.versionIdentifier.j();
        }
        public int j() {
            return this.usageCode;
        }
        public string M() {
            return this.dateTimeStamp.j();
        }
        public void E(bool value) {
            this.includeXmlDeclaration = value;
        }
        public void X(string value) {
            this.j(this.authorityCode,
                                                  value
                                                  );
        }
        public void w(string value) {
            this.j(this.versionIdentifier,
                                                  value
                                                  );
        }
        public void V(int value) {
            this.usageCode = value;
            this.I = true;
        }
        public void o(string value) {
            this.j(this.dateTimeStamp,
                                                  value
                                                  );
        }
        /// <summary>
        /// Defaults to 0, which Jb writes as Test.
        /// </summary>
        private Int32 usageCode = 0;
        /// <summary>
        /// Controls whether Jb emits the XML declaration and DOCTYPE; on by default.
        /// </summary>
        private Boolean includeXmlDeclaration = true;
        private edM authorityCode = new edM();
        private edM versionIdentifier = new edM();
        private edM dateTimeStamp = new edM();
    }
}
