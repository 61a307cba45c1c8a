/*
 * Builds and reads EDIINT certificate exchange XML in two forms, request and response, and also
 * models a composite element that holds child elements and conditions. BdJ holds one document's
 * request ID, AS2 partner name, origination stamp and a list of BdP trust items. Its w and M write
 * the document by asking each item for its own TrustRequest or TrustResponse fragment, and its n
 * parses either form, appending one BdP per fragment. Each BdP gets its issuer name and serial
 * number either from a certificate chosen by its store settings or from parsed XML. BdJ.S hands a
 * received P7B attachment to the item whose content ID matches, and BdP.B then picks the
 * certificate by serial and issuer. Bde stands apart: it owns ordered child Bxo elements and BNC
 * conditions, and derives its size, equality, node export and copy from them.
 */
namespace alviVia
{
    /// <summary>
    /// One certificate entry of an exchange document. The four store fields (storeType, store,
    /// storePassword, subject) are what every etP here is built from, so changing them changes
    /// which certificate cj, ca, rw and B work with.
    /// </summary>
    internal sealed class BdP : ede
    {
        /// <summary>
        /// The parameterless form generates a content ID; BdJ's parsers use BdP(false) instead,
        /// because there the ID comes from the XML.
        /// </summary>
        public BdP() : this(true)
        {
        }
        private edM issuerName = new edM();
        private edM serialNumber = new edM();
        /// <summary>
        /// Starts empty; LoadRequestCertificate fills it from the store, and B sets it to the
        /// received P7B bytes.
        /// </summary>
        private byte[] certificateData = new byte[0];
        private edM contentId = new edM();
        private edM respondByDate = new edM();
        private edM responseUrl = new edM();
        /// <summary>
        /// Bit mask of usages: 1 tlsClient, 2 tlsServer, 4 keyEncipherment, 8 digitalSignature. The
        /// default 15 sets all four, so a new item lists every usage in its request.
        /// </summary>
        private int certUsage = 15;
        /// <summary>
        /// 0 means no status, 1 Accepted and 2 Rejected; BuildCertStatus, ReadCertStatus, F() and z
        /// all rely on this mapping.
        /// </summary>
        private int certStatus = 0;
        private edM rejectionReason = new edM();
        /// <summary>
        /// B switches this between 12, where store holds P7B bytes, and 8, where store holds the
        /// bytes of a file path.
        /// </summary>
        private int storeType = 0;
        private byte[] store = ewa.BU("MY");
        private string storePassword = "";
        private string subject = "";
        public BdP(bool generateContentId)
        {
            // A generated ID is a fresh BdJ.j() value followed by ".p7b".
            if (generateContentId)
                contentId.E(BdJ.j() + ".p7b");
        }
        public string S()
        {
            return issuerName.j();
        }
        public string D()
        {
            return serialNumber.j();
        }
        public byte[] o()
        {
            return certificateData;
        }
        public string w()
        {
            return contentId.j();
        }
        public string j()
        {
            return respondByDate.j();
        }
        public string E()
        {
            return responseUrl.j();
        }
        public int a()
        {
            return certUsage;
        }
        public int L()
        {
            return certStatus;
        }
        public string n()
        {
            return rejectionReason.j();
        }
        /// <summary>
        /// True only for status 1; both 0 and 2 give false.
        /// </summary>
        public bool F()
        {
            return L() == 1;
        }
        public int H()
        {
            return storeType;
        }
        public byte[] q()
        {
            return store;
        }
        public string t()
        {
            return storePassword;
        }
        public string rS()
        {
            return subject;
        }
        public void n(string value)
        {
            issuerName.E(value);
        }
        public void i(string value)
        {
            serialNumber.E(value);
        }
        /// <summary>
        /// Finds the certificate this item refers to inside a received P7B bundle and keeps it as
        /// the item's store. The bundle itself becomes the store (type 12, subject "*"). The first
        /// certificate whose serial, converted by hb and compared by SerialsMatch, and whose
        /// issuer, compared by NamesMatch, both agree with D() and S() is taken, and its Ul value
        /// becomes the subject that selects it.
        /// </summary>
        public void B(byte[] p7bData, string outputPath)
        {
            certificateData = p7bData;
            subject = "*";
            store = certificateData;
            storeType = 12;
            storePassword = "";
            etP certificate = new etP(storeType, store, storePassword, subject);
            etP[] certificates = certificate.vr();
            bool found = false;
            // Lists each certificate checked, with its serial and issuer, so the error message can
            // show what the bundle held.
            string contents = "";
            for (int index = 0; index < certificates.Length; index++)
            {
                string serial = hb(certificates[index].UZ());
                string issuer = certificates[index].Um();
                contents = contents + " Cert " + index + " (Serial=\"" + serial + "\" Issuer=\"" + issuer + "\").";
                // NamesMatch ignores the order of name parts, so an issuer with the same
                // attributes in another order still matches.
                if (SerialsMatch(serial, D()) && NamesMatch(issuer, S()))
                {
                    found = true;
                    subject = certificates[index].Ul();
                    certificate = new etP(storeType, store, storePassword, subject);
                    // If the vh bytes can be written to outputPath, the item switches to that file
                    // (type 8, subject "*"). If not, it keeps type 12, the P7B bytes and the
                    // matched subject, and no error is raised.
                    if (TryWriteFile(outputPath, certificate.vh()))
                    {
                        storeType = 8;
                        store = ewa.BU(outputPath);
                        subject = "*";
                    }
                    // Stops at the first match; later certificates are not examined.
                    break;
                }
            }
            if (!found)
            {
                string message = "CEM Error: Cannot find the certificate (Serial=\"" + D() + "\" Issuer=\"" + S() + "\") in P7B file. P7B contains certificates: " + contents;
                // Error code 508 is used for every certificate failure in this class.
                throw new ewr(508, message);
            }
        }
        public void E(string value)
        {
            contentId.E(value);
        }
        public void S(string value)
        {
            respondByDate.E(value);
        }
        public void j(string value)
        {
            responseUrl.E(value);
        }
        public void a(int value)
        {
            certUsage = value;
        }
        public void F(int value)
        {
            certStatus = value;
        }
        public void M(string value)
        {
            rejectionReason.E(value);
        }
        /// <summary>
        /// true gives status 1 and false gives status 2; this method never sets status 0.
        /// </summary>
        public void z(bool accepted)
        {
            if (accepted)
            {
                F(1);
            }
            else
            {
                F(2);
            }
        }
        public void cn(int value)
        {
            storeType = value;
        }
        public void ci(byte[] value)
        {
            store = value;
        }
        public void S(byte[] buffer, int offset, int length)
        {
            store = ewa.B(buffer, offset, length);
        }
        public void cE(string value)
        {
            storePassword = value;
        }
        public void cS(string value)
        {
            subject = value;
        }
        /// <summary>
        /// Writes one TrustRequest fragment, indented to sit inside BdJ.w. LoadRequestCertificate
        /// runs first and always reloads issuer, serial and certificate data from the store. A
        /// request therefore needs a loadable certificate, any issuer or serial set by hand is
        /// replaced, and a load failure throws ewr 508 before any XML is built. Issuer and serial
        /// go through SecurityElement.Escape, so "A&amp;B" is written as "A&amp;amp;B".
        /// </summary>
        public string cj(bool normalizeNames)
        {
            LoadRequestCertificate(normalizeNames);
            BSL builder = new BSL();
            builder.fx("  <TrustRequest>\r\n");
            builder.fx(BuildCertUsage());
            builder.fx("    <RespondByDate>" + respondByDate.j() + "</RespondByDate>\r\n");
            builder.fx("    <ResponseURL>" + responseUrl.j() + "</ResponseURL>\r\n");
            builder.fx("    <EndEntity>\r\n");
            builder.fx("      <CertificateIdentifier>\r\n");
            builder.fx("        <ds:X509IssuerName>" + System.Security.SecurityElement.Escape(issuerName.j()) + "</ds:X509IssuerName>\r\n");
            builder.fx("        <ds:X509SerialNumber>" + System.Security.SecurityElement.Escape(serialNumber.j()) + "</ds:X509SerialNumber>\r\n");
            builder.fx("      </CertificateIdentifier>\r\n");
            builder.fx("      <CertificateContentID>\r\n");
            builder.fx("        " + contentId.j() + "\r\n");
            builder.fx("      </CertificateContentID>\r\n");
            builder.fx("    </EndEntity>\r\n");
            builder.fx("  </TrustRequest>\r\n");
            return builder.n();
        }
        /// <summary>
        /// Writes one TrustResponse fragment. LoadResponseCertificate only reads the store when
        /// issuer or serial is still empty. A response built from a parsed request therefore
        /// repeats that request's identifiers even when no certificate is present.
        /// </summary>
        public string ca(bool normalizeNames)
        {
            BSL builder = new BSL();
            LoadResponseCertificate(normalizeNames);
            builder.fx("  <TrustResponse>\r\n");
            builder.fx(BuildCertStatus());
            builder.fx("    <CertificateReference>\r\n");
            builder.fx("      <ds:X509IssuerName>" + System.Security.SecurityElement.Escape(issuerName.j()) + "</ds:X509IssuerName>\r\n");
            builder.fx("      <ds:X509SerialNumber>" + System.Security.SecurityElement.Escape(serialNumber.j()) + "</ds:X509SerialNumber>\r\n");
            builder.fx("    </CertificateReference>\r\n");
            builder.fx("  </TrustResponse>\r\n");
            return builder.n();
        }
        /// <summary>
        /// Fills this item from one TrustRequest fragment cut out by BdJ.ReadRequest. Paths start
        /// at /TrustRequest because that element is the fragment's root.
        /// </summary>
        public void cF(string xml)
        {
            eix reader = new eix(null, new object());
            reader.Gl(true);
            reader.vd(xml);
            ReadCertUsage(reader);
            reader.k("/TrustRequest/RespondByDate", respondByDate);
            reader.k("/TrustRequest/ResponseURL", responseUrl);
            reader.k("/TrustRequest/EndEntity/CertificateIdentifier/X509IssuerName", issuerName);
            reader.k("/TrustRequest/EndEntity/CertificateIdentifier/X509SerialNumber", serialNumber);
            reader.k("/TrustRequest/EndEntity/CertificateContentID", contentId);
        }
        /// <summary>
        /// Fills this item from one TrustResponse fragment: the status first, then the certificate
        /// reference and the rejection reason.
        /// </summary>
        public void cM(string xml)
        {
            eix reader = new eix(null, new object());
            reader.Gl(true);
            reader.vd(xml);
            ReadCertStatus(reader);
            reader.k("/TrustResponse/CertificateReference/X509IssuerName", issuerName);
            reader.k("/TrustResponse/CertificateReference/X509SerialNumber", serialNumber);
            reader.k("/TrustResponse/ReasonForRejection", rejectionReason);
        }
        /// <summary>
        /// Emits one CertUsage line per set bit, lowest bit first. For example, certUsage 5 (1 | 4)
        /// yields tlsClient then keyEncipherment, and 0 yields no lines. Bits above 8 produce
        /// nothing.
        /// </summary>
        private string BuildCertUsage()
        {
            BSL builder = new BSL();
            if ((certUsage & 1) == 1)
                builder.fx("    <CertUsage>tlsClient</CertUsage>\r\n");
            if ((certUsage & 2) == 2)
                builder.fx("    <CertUsage>tlsServer</CertUsage>\r\n");
            if ((certUsage & 4) == 4)
                builder.fx("    <CertUsage>keyEncipherment</CertUsage>\r\n");
            if ((certUsage & 8) == 8)
                builder.fx("    <CertUsage>digitalSignature</CertUsage>\r\n");
            return builder.n();
        }
        /// <summary>
        /// Status 0 writes an empty CertStatus element, and any value other than 0, 1 or 2 writes
        /// nothing. ReasonForRejection appears only for status 2, and only when rejectionReason.n()
        /// is positive.
        /// </summary>
        private string BuildCertStatus()
        {
            BSL builder = new BSL();
            if (certStatus == 0)
                builder.fx("    <CertStatus></CertStatus>\r\n");
            if (certStatus == 1)
                builder.fx("    <CertStatus>Accepted</CertStatus>\r\n");
            if (certStatus == 2)
            {
                builder.fx("    <CertStatus>Rejected</CertStatus>\r\n");
                if (rejectionReason.n() > 0)
                {
                    builder.fx("    <ReasonForRejection>" + rejectionReason.j() + "</ReasonForRejection>\r\n");
                }
            }
            return builder.n();
        }
        /// <summary>
        /// Rebuilds the mask from 0, ORing in one bit per recognised CertUsage child of
        /// /TrustRequest. A request with no CertUsage elements leaves 0 rather than the default 15.
        /// Unknown usage names add nothing, and a repeated name sets the same bit again without
        /// effect.
        /// </summary>
        private void ReadCertUsage(eix reader)
        {
            string path = "/TrustRequest";
            certUsage = 0;
            if (reader.Gx(path))
            {
                reader.Gz(path);
                for (int count = reader.hT(), index = 0; index < count; index++)
                {
                    eig child = (eig)reader.cz()[index];
                    string name = child.S();
                    if (ewa.UT(name, "CertUsage"))
                    {
                        string usage = child.fr();
                        if (ewa.UT(usage, "tlsClient"))
                        {
                            certUsage |= 1;
                        }
                        else
                        if (ewa.UT(usage, "tlsServer"))
                        {
                            certUsage |= 2;
                        }
                        else
                        if (ewa.UT(usage, "keyEncipherment"))
                        {
                            certUsage |= 4;
                        }
                        else
                        if (ewa.UT(usage, "digitalSignature"))
                        {
                            certUsage |= 8;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Any status text other than Accepted or Rejected, including a missing element, leaves
        /// status 0.
        /// </summary>
        private void ReadCertStatus(eix reader)
        {
            edM status = new edM();
            reader.k("/TrustResponse/CertStatus", status);
            certStatus = 0;
            if (status.aT("Accepted"))
                certStatus = 1;
            else
            if (status.aT("Rejected"))
                certStatus = 2;
        }
        /// <summary>
        /// Always rebuilds certificateData, issuerName and serialNumber from the store. The serial
        /// is converted with hb, and the issuer goes through NormalizeNames when normalizeNames is
        /// true. Any exception here, including one from hb, is rethrown as ewr 508 carrying the
        /// cause's text.
        /// </summary>
        private void LoadRequestCertificate(bool normalizeNames)
        {
            try
            {
                etP certificate = new etP(storeType, store, storePassword, subject);
                certificateData = certificate.vJ();
                issuerName.E(normalizeNames ? NormalizeNames(certificate.Um()) : certificate.Um());
                serialNumber.E(hb(certificate.UZ()));
            }
            catch (System.Exception ex)
            {
                throw new ewr(508, "Failed to initialize certificate information: " + ewr.n(ex));
            }
            // The ID generated here has no ".p7b" suffix, unlike the one from BdP(true); an ID
            // that is already set is kept.
            if (contentId.n() == 0)
            {
                contentId.E(BdJ.j());
            }
        }
        /// <summary>
        /// Lazy counterpart of LoadRequestCertificate. The etP is built at most once, and only when
        /// issuer or serial is missing. Values already set stay untouched, and certificateData is
        /// not refreshed.
        /// </summary>
        private void LoadResponseCertificate(bool normalizeNames)
        {
            try
            {
                etP certificate = null;
                if (issuerName.n() == 0)
                {
                    certificate = new etP(storeType, store, storePassword, subject);
                    issuerName.E(normalizeNames ? NormalizeNames(certificate.Um()) : certificate.Um());
                }
                if (serialNumber.n() == 0)
                {
                    if (certificate == null)
                        certificate = new etP(storeType, store, storePassword, subject);
                    serialNumber.E(hb(certificate.UZ()));
                }
            }
            catch (System.Exception ex)
            {
                throw new ewr(508, "Failed to initialize certificate information: " + ewr.n(ex));
            }
            if (contentId.n() == 0)
            {
                contentId.E(BdJ.j());
            }
        }
        // Splits a distinguished name at the commas between its parts; a comma escaped with a
        // backslash or inside a quoted value belongs to that value.
        private static readonly System.Text.RegularExpressions.Regex NameSeparator = new System.Text.RegularExpressions.Regex("(?<!\\\\),(?=(?:[^\"]*\"[^\"]*\")*[^\"]*$)");
        /// <summary>
        /// Rewrites a distinguished name so that the keys E, S and T are spelled EMAIL, ST and
        /// TITLE. Keys are compared after trimming and upper-casing, so "e" and " E" both become
        /// EMAIL, while any other key is written exactly as it appeared. Values are copied
        /// unchanged. A part that does not split into exactly two pieces is left out, but the comma
        /// before it is still written.
        /// </summary>
        private string NormalizeNames(string distinguishedName)
        {
            string[] parts = NameSeparator.Split(distinguishedName);
            BSL builder = new BSL();
            for (int index = 0; index < parts.Length; index++)
            {
                if (index > 0)
                    builder.fx(",");
                string[] pair = ewa.M(parts[index], "=", true, false);
                if (pair.Length == 2)
                {
                    string key = pair[0].Trim().ToUpper(System.Globalization.CultureInfo.InvariantCulture);
                    if (key.Equals("E"))
                    {
                        builder.fx("EMAIL");
                    }
                    else
                    if (key.Equals("S"))
                    {
                        builder.fx("ST");
                    }
                    else
                    if (key.Equals("T"))
                    {
                        builder.fx("TITLE");
                    }
                    else
                    {
                        builder.fx(pair[0]);
                    }
                    builder.fx("=");
                    builder.fx(pair[1]);
                }
            }
            return builder.n();
        }
        /// <summary>
        /// Converts a hex serial to a decimal string. Strings under 16 characters go through
        /// ewa.lB. Longer ones get a leading "0" if their length is odd, so that the right-to-left
        /// cut into pairs cannot leave a single digit, then become a byte array that JaY turns into
        /// text. For example, "0A0B0C0D0E0F1011" is read as the pairs 11, 10, 0F … 0A and ends up
        /// as the array 00 0A 0B … 11. Any exception, including a null input, becomes ewr 508
        /// naming the input.
        /// </summary>
        public static string hb(string hex)
        {
            try
            {
                if (hex.Length < 16)
                    return ewa.lB(hex).ToString();
                if (hex.Length % 2 != 0)
                {
                    hex = "0" + hex;
                }
                edB buffer = new edB();
                byte[] bytes = new byte[1];
                while (hex.Length > 0)
                {
                    string pair = ewa.UM(hex, hex.Length - 2);
                    hex = ewa.Bl(hex, 0, hex.Length - 2);
                    bytes[0] = (byte)ewa.BZ(pair);
                    buffer.Tp(bytes);
                }
                // One extra leading slot holds a zero byte. The loop fills slots 1 onward from the
                // buffer's last entry back to its first, which reverses the right-to-left order in
                // which the pairs were collected.
                bytes = new byte[buffer.j() + 1];
                bytes[0] = 0;
                for (int index = 1; index < bytes.Length; index++)
                    bytes[index] = buffer.OK(buffer.j() - index);
                return new JaY(bytes).ToString();
            }
            catch (System.Exception)
            {
                throw new ewr(508, "Failed to convert hex string to decimal string (hex=" + hex + ").");
            }
        }
        /// <summary>
        /// Serials count as equal when they differ only in surrounding whitespace or in leading
        /// zeros on the shorter one. For example, "00FF" and " FF" both become "00FF" before ewa.UT
        /// compares them.
        /// </summary>
        private bool SerialsMatch(string first, string second)
        {
            first = first.Trim();
            second = second.Trim();
            for (; first.Length < second.Length; first = "0" + first)
            {
            }
            for (; second.Length < first.Length; second = "0" + second)
            {
            }
            return ewa.UT(first, second);
        }
        /// <summary>
        /// Names match when both split into the same number of parts and each part of the first has
        /// a part in the second with an equal value and an equivalent key, in any order. Values are
        /// compared with string.Equals, so case matters. Matched parts are not marked, so one part
        /// of the second name can satisfy several parts of the first.
        /// </summary>
        private bool NamesMatch(string first, string second)
        {
            string[] firstParts = NameSeparator.Split(first);
            string[] secondParts = NameSeparator.Split(second);
            if (!(firstParts.Length == secondParts.Length))
                return false;
            else
            {
                string[] firstKeys = new string[firstParts.Length];
                string[] firstValues = new string[firstParts.Length];
                string[] secondKeys = new string[secondParts.Length];
                string[] secondValues = new string[secondParts.Length];
                for (int index = 0; index < firstParts.Length; index++)
                {
                    string[] pair = ewa.M(firstParts[index], "=", true, false);
                    firstKeys[index] = pair[0];
                    firstValues[index] = pair[1];
                }
                for (int index = 0; index < secondParts.Length; index++)
                {
                    string[] pair = ewa.M(secondParts[index], "=", true, false);
                    secondKeys[index] = pair[0];
                    secondValues[index] = pair[1];
                }
                for (int outer = 0; outer < firstParts.Length; outer++)
                {
                    bool matched = false;
                    for (int inner = 0; inner < secondParts.Length; inner++)
                    {
                        if (firstValues[outer].Equals(secondValues[inner]) && AttributesMatch(firstKeys[outer], secondKeys[inner]))
                        {
                            matched = true;
                            break;
                        }
                    }
                    if (!matched)
                        return false;
                }
                return true;
            }
        }
        /// <summary>
        /// Both keys are trimmed and upper-cased with the invariant culture. Equal keys match, and
        /// so do E/EMAIL, S/ST and T/TITLE in either direction; for example, " e" and "Email"
        /// match.
        /// </summary>
        private static bool AttributesMatch(string first, string second)
        {
            first = first.Trim().ToUpper(System.Globalization.CultureInfo.InvariantCulture);
            second = second.Trim().ToUpper(System.Globalization.CultureInfo.InvariantCulture);
            if (first.Equals(second))
                return true;
            else
            if (first.Equals("EMAIL") && second.Equals("E"))
                return true;
            else
            if (first.Equals("E") && second.Equals("EMAIL"))
                return true;
            else
            if (first.Equals("S") && second.Equals("ST"))
                return true;
            else
            if (first.Equals("ST") && second.Equals("S"))
                return true;
            else
            if (first.Equals("T") && second.Equals("TITLE"))
                return true;
            else
            if (first.Equals("TITLE") && second.Equals("T"))
                return true;
            else
                return false;
        }
        /// <summary>
        /// Returns true once the data is written. On any exception it makes one more vQ call on the
        /// file object, ignores any error from that call, and returns false, so B keeps the
        /// in-memory store instead of failing.
        /// </summary>
        private bool TryWriteFile(string path, byte[] data)
        {
            BSC file = null;
            try
            {
                file = new BSC(path);
                file.vK(data);
                file.Uv();
                file.vQ();
                file = null;
                return true;
            }
            catch (System.Exception)
            {
                if (file != null)
                {
                    try
                    {
                        file.vQ();
                        file = null;
                    }
                    catch (System.Exception)
                    {
                    }
                }
                return false;
            }
        }
        /// <summary>
        /// True when an etP built from the current store settings returns a non-empty vJ array. Any
        /// exception, such as a store that cannot be opened, gives false rather than propagating.
        /// </summary>
        public bool rw()
        {
            try
            {
                etP certificate = new etP(storeType, store, storePassword, subject);
                return certificate.vJ().Length != 0;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// An item is usable either with a loadable certificate or with both issuerName.n() and
        /// serialNumber.n() above zero, as after parsing a request.
        /// </summary>
        public bool rj()
        {
            if (rw())
                return true;
            else
                return issuerName.n() > 0 && serialNumber.n() > 0;
        }
        /// <summary>
        /// Copies every field except certificateData into a new item, overwriting the content ID
        /// its constructor generated. If any step throws, base.Clone is returned instead.
        /// </summary>
        public override object Clone()
        {
            try
            {
                BdP copy = new BdP();
                copy.issuerName.E(issuerName.j());
                copy.serialNumber.E(serialNumber.j());
                copy.contentId.E(contentId.j());
                copy.respondByDate.E(respondByDate.j());
                copy.responseUrl.E(responseUrl.j());
                copy.rejectionReason.E(rejectionReason.j());
                copy.certUsage = certUsage;
                copy.certStatus = certStatus;
                copy.storeType = storeType;
                copy.store = ewa.j(store);
                copy.storePassword = storePassword;
                copy.subject = subject;
                return copy;
            }
            catch (System.Exception)
            {
                return base.Clone();
            }
        }
    }

    /// <summary>
    /// One certificate exchange document: header values plus a list of BdP trust items, written as
    /// a request by w or a response by M and read back by n. The request ID and origination stamp
    /// are created on first use and then reused, so writing the same object twice gives the same
    /// header.
    /// </summary>
    internal sealed class BdJ
    {
        private edM requestId = new edM();
        private edM partnerName = new edM();
        private edM messageOriginated = new edM();
        private Bha trustItems = new Bha();
        /// <summary>
        /// Passed to every item's cj or ca; when true, issuer names loaded from certificates go
        /// through NormalizeNames.
        /// </summary>
        private bool normalizeNames = true;
        /// <summary>
        /// Creates and stores an ID with j() when none is set, so both document forms and later
        /// calls share the same value.
        /// </summary>
        public string S()
        {
            if (requestId.n() == 0)
            {
                requestId.E(j());
            }
            return requestId.j();
        }
        public Bha C()
        {
            return trustItems;
        }
        public bool Y()
        {
            return normalizeNames;
        }
        public void j(string value)
        {
            requestId.E(value);
        }
        public void w(string value)
        {
            partnerName.E(value);
        }
        public void L(bool value)
        {
            normalizeNames = value;
        }
        /// <summary>
        /// Writes the request: the XML declaration, the root element with its namespace and
        /// requestId, the partner info, then one TrustRequest per item in list order. An item whose
        /// certificate cannot be loaded throws ewr 508 from cj, and that aborts the whole document.
        /// Every entry of trustItems is cast to BdP.
        /// </summary>
        public string w()
        {
            BSL builder = new BSL();
            builder.fx("<?xml version=\"1.0\" standalone=\"yes\"?>\r\n");
            builder.fx("<EDIINTCertificateExchangeRequest\r\n");
            builder.fx("   xmlns=\"urn:ietf:params:xml:ns:ediintcertificateexchange\"\r\n");
            builder.fx("\r\n");
            builder.fx("   xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"\r\n");
            builder.fx("   requestId=\"" + S() + "\">\r\n");
            builder.fx("  <TradingPartnerInfo>\r\n");
            builder.fx("    <Name qualifier=\"AS2\">" + partnerName.j() + "</Name>\r\n");
            builder.fx("    <MessageOriginated>\r\n");
            builder.fx("      " + GetMessageOriginated() + "\r\n");
            builder.fx("    </MessageOriginated>\r\n");
            builder.fx("  </TradingPartnerInfo>\r\n");
            for (int index = 0; index < trustItems.Count; index++)
            {
                builder.fx(((BdP)trustItems[index]).cj(normalizeNames));
            }
            builder.fx("</EDIINTCertificateExchangeRequest>");
            return builder.n();
        }
        /// <summary>
        /// Built like w, but with TrustResponse fragments from ca and no standalone attribute;
        /// items need a store only when their issuer or serial is missing.
        /// </summary>
        public string M()
        {
            BSL builder = new BSL();
            builder.fx("<?xml version=\"1.0\"?>\r\n");
            builder.fx("<EDIINTCertificateExchangeResponse\r\n");
            builder.fx("   xmlns=\"urn:ietf:params:xml:ns:ediintcertificateexchange\"\r\n");
            builder.fx("\r\n");
            builder.fx("   xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"\r\n");
            builder.fx("   requestId=\"" + S() + "\">\r\n");
            builder.fx("  <TradingPartnerInfo>\r\n");
            builder.fx("    <Name qualifier=\"AS2\">" + partnerName.j() + "</Name>\r\n");
            builder.fx("    <MessageOriginated>\r\n");
            builder.fx("      " + GetMessageOriginated() + "\r\n");
            builder.fx("    </MessageOriginated>\r\n");
            builder.fx("  </TradingPartnerInfo>\r\n");
            for (int index = 0; index < trustItems.Count; index++)
            {
                builder.fx(((BdP)trustItems[index]).ca(normalizeNames));
            }
            builder.fx("</EDIINTCertificateExchangeResponse>\r\n");
            return builder.n();
        }
        /// <summary>
        /// Returns 1 for a request, 2 for a response, and 0 when neither root element is found, in
        /// which case nothing is read. Parsed items are appended to the existing trustItems list
        /// rather than replacing it.
        /// </summary>
        public int n(string xml)
        {
            eix reader = new eix(null, new object());
            reader.Gl(true);
            reader.vd(xml);
            if (reader.Gx("/EDIINTCertificateExchangeRequest"))
            {
                ReadRequest(reader);
                return 1;
            }
            else
            if (reader.Gx("/EDIINTCertificateExchangeResponse"))
            {
                ReadResponse(reader);
                return 2;
            }
            else
                return 0;
        }
        public void S(string contentIdValue, byte[] p7bData, string outputPath)
        {
            // Angle brackets around the ID are removed, so "<abc.p7b>" is looked up as "abc.p7b";
            // item IDs are trimmed before comparison.
            if (contentIdValue.StartsWith("<", System.StringComparison.Ordinal))
                contentIdValue = ewa.UM(contentIdValue, 1);
            if (contentIdValue.EndsWith(">", System.StringComparison.Ordinal))
                contentIdValue = ewa.Bl(contentIdValue, 0, contentIdValue.Length - 1);
            // Only the first item with a matching ID receives the P7B; if none matches, an ewr 508
            // names the ID.
            for (int index = 0; index < trustItems.Count; index++)
            {
                BdP item = (BdP)trustItems[index];
                if (ewa.UT(contentIdValue, item.w().Trim()))
                {
                    item.B(p7bData, outputPath);
                    return;
                }
            }
            throw new ewr(508, "CEM Error: The certificate's ContentId cannot be found in the CEM XML. ContentId=" + contentIdValue);
        }
        /// <summary>
        /// Reads the header values, then each direct TrustRequest child of the root in document
        /// order. The fragment reader.Y returns for that child's vyz and B goes to a new
        /// BdP(false), whose cF parses it with paths rooted at /TrustRequest.
        /// </summary>
        private void ReadRequest(eix reader)
        {
            reader.a("/EDIINTCertificateExchangeRequest", "requestId", requestId);
            reader.k("/EDIINTCertificateExchangeRequest/TradingPartnerInfo/Name", partnerName);
            reader.k("/EDIINTCertificateExchangeRequest/TradingPartnerInfo/MessageOriginated", messageOriginated);
            string path = "/EDIINTCertificateExchangeRequest";
            if (reader.Gx(path))
            {
                reader.Gz(path);
                for (int count = reader.hT(), index = 0; index < count; index++)
                {
                    eig child = (eig)reader.cz()[index];
                    string name = child.S();
                    if (ewa.UT(name, "TrustRequest"))
                    {
                        string fragment = reader.Y(child.vyz, child.B);
                        trustItems.Add(new BdP(false));
                        BdP item = (BdP)trustItems[trustItems.Count - 1];
                        item.cF(fragment);
                    }
                }
            }
        }
        /// <summary>
        /// Mirrors ReadRequest for the response root, with TrustResponse children handled by cM.
        /// </summary>
        private void ReadResponse(eix reader)
        {
            reader.a("/EDIINTCertificateExchangeResponse", "requestId", requestId);
            reader.k("/EDIINTCertificateExchangeResponse/TradingPartnerInfo/Name", partnerName);
            reader.k("/EDIINTCertificateExchangeResponse/TradingPartnerInfo/MessageOriginated", messageOriginated);
            string path = "/EDIINTCertificateExchangeResponse";
            if (reader.Gx(path))
            {
                reader.Gz(path);
                for (int count = reader.hT(), index = 0; index < count; index++)
                {
                    eig child = (eig)reader.cz()[index];
                    string name = child.S();
                    if (ewa.UT(name, "TrustResponse"))
                    {
                        string fragment = reader.Y(child.vyz, child.B);
                        trustItems.Add(new BdP(false));
                        BdP item = (BdP)trustItems[trustItems.Count - 1];
                        item.cM(fragment);
                    }
                }
            }
        }
        /// <summary>
        /// Builds the stamp once from edz and keeps it in messageOriginated, so a request and a
        /// response written from one object carry the same value; a parsed value is reused as it
        /// is.
        /// </summary>
        private string GetMessageOriginated()
        {
            if (messageOriginated.n() == 0)
            {
                edz clock = new edz();
                string stamp = clock.P("") + clock.i();
                messageOriginated.E(stamp);
                return messageOriginated.j();
            }
            else
                return messageOriginated.j();
        }
        /// <summary>
        /// Single source for request IDs and generated content IDs.
        /// </summary>
        public static string j()
        {
            return ewa.q();
        }
        public BdJ()
        {
        }
    }

    /// <summary>
    /// A composite element, kind code 2 from fZ, that owns ordered child elements and a list of BNC
    /// conditions. Size, equality and node export are all derived from the children.
    /// </summary>
    internal sealed class Bde : Bxo
    {
        public override int fZ()
        {
            return 2;
        }
        /// <summary>
        /// Sum of the children's Js values; 0 when there are no children.
        /// </summary>
        public override int Js()
        {
            int total = 0;
            for (int index = 0; index < children.Count; index++)
            {
                Bxo child = (Bxo)children[index];
                total += child.Js();
            }
            return total;
        }
        public int a()
        {
            return children.Count;
        }
        public Bxo F(int index)
        {
            // An index at or beyond the child count returns null instead of throwing.
            return index < children.Count ? (Bxo)children[index] : null;
        }
        public void t(Bxo child)
        {
            children.Add(child);
        }
        public void k(int type, int minLength, int maxLength, bool optional)
        {
            n(type, minLength, maxLength, optional, "");
        }
        /// <summary>
        /// Appends a new BNo whose name is k() followed by "." and the one-based position it will
        /// take; for example, the third child added gets the suffix ".3". The name is computed
        /// before t adds the element, because a() counts the children present at that moment.
        /// Optional elements also get w(0).
        /// </summary>
        public void n(int type, int minLength, int maxLength, bool optional, string description)
        {
            BNo element = new BNo();
            element.H(k() + "." + (a() + 1).ToString());
            element.a(type);
            element.P(minLength);
            element.k(maxLength);
            element.C(description);
            if (optional)
            {
                element.w(0);
            }
            this.t(element);
        }
        public void H(BNC condition)
        {
            conditions.Add(condition);
        }
        /// <summary>
        /// Keeps the given list object itself, so later H calls add to that shared list.
        /// </summary>
        public void L(Bha value)
        {
            conditions = value;
        }
        /// <summary>
        /// Passes the same arguments to each condition's t in list order; with no conditions
        /// nothing happens.
        /// </summary>
        public void v(BdS source, int position, string name, int line, int column, int offset, BNJ handler)
        {
            for (int index = 0; index < conditions.Count; index++)
            {
                BNC condition = (BNC)conditions[index];
                condition.t(source, position, name, line, column, offset, handler);
            }
        }
        /// <summary>
        /// Equal only to another composite that also passes base.xK and has the same number of
        /// children, each pair in the same position having the same fZ and being equal by xK. A
        /// null child list is treated as empty.
        /// </summary>
        public override bool xK(Bxo other)
        {
            if (!(other.fZ() == 2))
                return false;
            else
            if (!base.xK(other))
                return false;
            else
            {
                Bde composite = (Bde)other;
                Bha mine = children;
                Bha theirs = composite.children;
                if (mine == null)
                    mine = new Bha();
                if (theirs == null)
                    theirs = new Bha();
                if (!(mine.Count == theirs.Count))
                    return false;
                else
                {
                    for (int index = 0; index < mine.Count; index++)
                    {
                        Bxo left = (Bxo)mine[index];
                        Bxo right = (Bxo)theirs[index];
                        if (left.fZ() != right.fZ() || !left.xK(right))
                        {
                            return false;
                        }
                    }
                    return true;
                }
            }
        }
        /// <summary>
        /// Exports a "cde" node carrying name, minOccurs and maxOccurs attributes, followed by each
        /// child's node and then each condition's node. maxOccurs uses base.a() because this
        /// class's own a() returns the child count.
        /// </summary>
        public override eig Jc()
        {
            Bha attributes = new Bha();
            attributes.Add(BMS.k("name", k()));
            attributes.Add(BMS.g("minOccurs", S()));
            attributes.Add(BMS.g("maxOccurs", base.a()));
            eig node = BMS.QW("cde", attributes, "");
            for (int index = 0; index < a(); index++)
            {
                Bxo child = F(index);
                node.q(child.Jc());
            }
            for (int index = 0; index < conditions.Count; index++)
            {
                BNC condition = (BNC)conditions[index];
                node.q(condition.B());
            }
            return node;
        }
        /// <summary>
        /// Copies the base state, then refills both lists with the source's entries; the entries
        /// are shared with the source, not duplicated.
        /// </summary>
        public void TU(Bde source)
        {
            base.TU(source);
            children.Clear();
            conditions.Clear();
            for (int index = 0; index < source.children.Count; index++)
            {
                children.Add(source.children[index]);
            }
            for (int index = 0; index < source.conditions.Count; index++)
            {
                conditions.Add(source.conditions[index]);
            }
        }
        /// <summary>
        /// Declared last, but initialised with each new object, so every member sees both lists
        /// from the start.
        /// </summary>
        private Bha children = new Bha();
        private Bha conditions = new Bha();
    }
}
