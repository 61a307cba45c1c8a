/*
 * Holds one trust entry of a certificate exchange message: a certificate identified by issuer name
 * and serial number, plus its content id, requested usages, response deadline and URL, and an
 * accept or reject status. gg writes the entry as a TrustRequest fragment and gp as a
 * TrustResponse, after filling issuer and serial from the configured store. gV and gX read the
 * same fields back from such fragments. X takes a received P7B payload, finds the certificate
 * whose serial and issuer match the ones already held, and saves it to a path. The four store
 * fields are passed together to every No construction, so changing any of them changes which
 * certificate later calls read.
 */
using System;
using System.Globalization;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace alviVia
{
  internal sealed class JJa : Jqr
  {
    private JoP issuerName = new JoP();
    private JoP serialNumber = new JoP();
    private byte[] certificateData = new byte[0];
    private JoP contentId = new JoP();
    private JoP respondByDate = new JoP();
    private JoP responseUrl = new JoP();
    /// <summary>
    /// Bit set of requested usages, as BuildCertUsage and ReadCertUsage encode it: 1 tlsClient, 2
    /// tlsServer, 4 keyEncipherment, 8 digitalSignature. The default 15 = 1|2|4|8 requests all
    /// four.
    /// </summary>
    private int certUsage = 15;
    /// <summary>
    /// 0 means no status, 1 Accepted and 2 Rejected; BuildCertStatus writes nothing for any other
    /// value.
    /// </summary>
    private int certStatus = 0;
    private JoP rejectionReason = new JoP();
    /// <summary>
    /// certStoreType, certStore, certStorePassword and certSubject are always passed together to
    /// the No constructor, and X rewrites all four while matching a P7B.
    /// </summary>
    private int certStoreType = 0;
    private byte[] certStore = JqY.Ux("MY");
    private string certStorePassword = "";
    private string certSubject = "";

    public JJa()
      : this(true)
    {
    }

    public JJa(bool initialize)
    {
      // Only a new outgoing entry gets a generated content id with a .p7b suffix. JJv builds
      // parsed entries with false, so their id comes from the XML instead.
      if (initialize) contentId.M(JJv.u() + ".p7b");
    }

    public string B()
    {
      return issuerName.F();
    }

    public string o()
    {
      return serialNumber.F();
    }

    public byte[] V()
    {
      return certificateData;
    }

    public string j()
    {
      return contentId.F();
    }


    public string F()
    {
      return respondByDate.F();
    }


    public string P()
    {
      return responseUrl.F();
    }


    public int t()
    {
      return certUsage;
    }


    public int q()
    {
      return certStatus;
    }


    public string g()
    {
      return rejectionReason.F();
    }


    /// <summary>
    /// True only for status 1, which a(true) or a parsed Accepted status sets.
    /// </summary>
    public bool BA()
    {
      return q() == 1;
    }


    public int BB()
    {
      return certStoreType;
    }


    public byte[] Bl()
    {
      return certStore;
    }


    public string Bo()
    {
      return certStorePassword;
    }

    public string BV()
    {
      return certSubject;
    }


    public void g(string value)
    {
      issuerName.M(value);
    }


    public void V(string value)
    {
      serialNumber.M(value);
    }


    /// <summary>
    /// Precondition: issuer and serial must already be set, by g and V or by gV, because each
    /// certificate in the P7B is matched against B() and o(). The payload is opened as store type
    /// 12 with subject "*". The listing of inspected certificates is used only for the error
    /// message.
    /// </summary>
    public async Task X(byte[] p7bData, string certificatePath)
    {
      certificateData = p7bData;
      certSubject = "*";
      certStore = certificateData;
      certStoreType = 12;
      certStorePassword = "";

      No store = new No(certStoreType, certStore, certStorePassword, certSubject);
      No[] certificates = store.n();
      bool found = false;
      string listing = "";
      for (int index = 0; index < certificates.Length; index++) {
        // gn turns the certificate's hex serial into decimal text, the same form
        // LoadCertificateInfo writes into serialNumber, so SerialsMatch compares values of the
        // same kind.
        string serial = gn(certificates[index].oc());
        string issuer = certificates[index].YQ();
        listing = listing + " Cert " + index + " (Serial=\"" + serial + "\" Issuer=\"" + issuer + "\").";
        if (SerialsMatch(serial, o()) && IssuersMatch(issuer, B())) {
          found = true;
          // The first match wins: its YE() value becomes the subject, and the store is rebuilt
          // with that subject before YU() supplies the bytes to save.
          certSubject = certificates[index].YE();
          store = new No(certStoreType, certStore, certStorePassword, certSubject);

          bool saved = await SaveCertificateAsync(certificatePath, store.YU());
          // Only a successful write switches the entry to store type 8 at the saved path. If
          // saving fails, the entry keeps the P7B bytes and the matched subject, and no error is
          // raised.
          if (saved) {
            certStoreType = 8;
            certStore = JqY.Ux(certificatePath);
            certSubject = "*";
          }

          break;
        }
      }

      // With no match, the exception lists every certificate seen, e.g. Cert 0 (Serial="123"
      // Issuer="CN=Root").
      if (!found) {

        string message =
          "CEM Error: Cannot find the certificate (Serial=\"" + o() +
          "\" Issuer=\"" + B() + "\") in P7B file. P7B contains certificates: " + listing;
        throw new Jqo(508, message);
      }

    }


    public void X(string value)
    {
      contentId.M(value);
    }


    public void R(string value)
    {
      respondByDate.M(value);
    }


    public void q(string value)
    {
      responseUrl.M(value);
    }


    public void n(int value)
    {
      certUsage = value;
    }


    public void L(int value)
    {
      certStatus = value;
    }


    public void S(string value)
    {
      rejectionReason.M(value);
    }


    /// <summary>
    /// Maps the flag onto the status codes: true gives 1 (Accepted) and false gives 2 (Rejected).
    /// Status 0 can only come from L or from parsing.
    /// </summary>
    public void a(bool accepted)
    {
      if (accepted) {
        L(1);
      }
      else {
        L(2);
      }
    }


    public void Y(int value)
    {
      certStoreType = value;
    }


    public void i(byte[] value)
    {
      certStore = value;
    }


    public void t(byte[] data, int offset, int length)
    {

      certStore = JqY.S(data, offset, length);
    }


    public void t(string value)
    {
      certStorePassword = value;
    }


    public void gh(string value)
    {
      certSubject = value;
    }


    /// <summary>
    /// LoadCertificateInfo runs first and overwrites issuer, serial and certificateData from the
    /// store, so values set through g or V do not survive. A store failure throws Jqo 508 before
    /// any XML is built.
    /// </summary>
    public string gg(bool normalizeIssuer)
    {
      LoadCertificateInfo(normalizeIssuer);

      JaP builder = new JaP();

      builder.mQ("  <TrustRequest>\r\n");
      builder.mQ(BuildCertUsage());
      // Only the issuer and serial pass through SecurityElement.Escape; the date, URL and content
      // id are written as stored.
      builder.mQ("    <RespondByDate>" + respondByDate.F() + "</RespondByDate>\r\n");
      builder.mQ("    <ResponseURL>" + responseUrl.F() + "</ResponseURL>\r\n");
      builder.mQ("    <EndEntity>\r\n");
      builder.mQ("      <CertificateIdentifier>\r\n");
      builder.mQ("        <ds:X509IssuerName>" + System.Security.SecurityElement.Escape(issuerName.F()) + "</ds:X509IssuerName>\r\n");
      builder.mQ("        <ds:X509SerialNumber>" + System.Security.SecurityElement.Escape(serialNumber.F()) + "</ds:X509SerialNumber>\r\n");
      builder.mQ("      </CertificateIdentifier>\r\n");
      builder.mQ("      <CertificateContentID>\r\n");
      builder.mQ("        " + contentId.F() + "\r\n");
      builder.mQ("      </CertificateContentID>\r\n");
      builder.mQ("    </EndEntity>\r\n");
      builder.mQ("  </TrustRequest>\r\n");

      return builder.V();
    }


    /// <summary>
    /// Unlike gg, EnsureCertificateInfo fills issuer and serial only when they are empty. An entry
    /// parsed from a request therefore echoes the received identifiers without needing a readable
    /// certificate.
    /// </summary>
    public string gp(bool normalizeIssuer)
    {
      JaP builder = new JaP();
      EnsureCertificateInfo(normalizeIssuer);

      builder.mQ("  <TrustResponse>\r\n");
      builder.mQ(BuildCertStatus());
      builder.mQ("    <CertificateReference>\r\n");
      builder.mQ("      <ds:X509IssuerName>" + System.Security.SecurityElement.Escape(issuerName.F()) + "</ds:X509IssuerName>\r\n");
      builder.mQ("      <ds:X509SerialNumber>" + System.Security.SecurityElement.Escape(serialNumber.F()) + "</ds:X509SerialNumber>\r\n");
      builder.mQ("    </CertificateReference>\r\n");
      builder.mQ("  </TrustResponse>\r\n");

      return builder.V();
    }


    /// <summary>
    /// Reads one TrustRequest fragment, as JJv.ReadRequest passes it. certUsage is rebuilt from the
    /// CertUsage elements alone, so the default 15 is lost even when none are present.
    /// </summary>
    public void gV(string xml)
    {
      oB reader = new oB(null, new object());
      reader.ik(true);

      reader.Ib(xml);
      ReadCertUsage(reader);

      reader.t("/TrustRequest/RespondByDate", respondByDate);
      reader.t("/TrustRequest/ResponseURL", responseUrl);
      reader.t("/TrustRequest/EndEntity/CertificateIdentifier/X509IssuerName", issuerName);
      reader.t("/TrustRequest/EndEntity/CertificateIdentifier/X509SerialNumber", serialNumber);
      reader.t("/TrustRequest/EndEntity/CertificateContentID", contentId);
    }


    /// <summary>
    /// Reads one TrustResponse fragment: CertStatus becomes 0, 1 or 2, and ReasonForRejection is
    /// stored whatever the status.
    /// </summary>
    public void gX(string xml)
    {
      oB reader = new oB(null, new object());
      reader.ik(true);

      reader.Ib(xml);
      ReadCertStatus(reader);

      reader.t("/TrustResponse/CertificateReference/X509IssuerName", issuerName);
      reader.t("/TrustResponse/CertificateReference/X509SerialNumber", serialNumber);
      reader.t("/TrustResponse/ReasonForRejection", rejectionReason);
    }


    /// <summary>
    /// Each set bit emits one CertUsage line in a fixed order. For example, certUsage 10 (2|8)
    /// yields tlsServer then digitalSignature, and 0 yields an empty string.
    /// </summary>
    private string BuildCertUsage()
    {

      JaP builder = new JaP();

      if ((certUsage & 1) == 1) builder.mQ("    <CertUsage>tlsClient</CertUsage>\r\n");
      if ((certUsage & 2) == 2) builder.mQ("    <CertUsage>tlsServer</CertUsage>\r\n");
      if ((certUsage & 4) == 4) builder.mQ("    <CertUsage>keyEncipherment</CertUsage>\r\n");
      if ((certUsage & 8) == 8) builder.mQ("    <CertUsage>digitalSignature</CertUsage>\r\n");

      return builder.V();
    }


    private string BuildCertStatus()
    {
      JaP builder = new JaP();

      // Status 0 still writes an empty CertStatus element, while values above 2 write nothing.
      if (certStatus == 0) builder.mQ("    <CertStatus></CertStatus>\r\n");

      if (certStatus == 1) builder.mQ("    <CertStatus>Accepted</CertStatus>\r\n");

      if (certStatus == 2) {
        builder.mQ("    <CertStatus>Rejected</CertStatus>\r\n");

        // The reason is written only for a rejection, and only when the reason is non-empty.
        if (rejectionReason.L() > 0) {
          builder.mQ("    <ReasonForRejection>" + rejectionReason.F() + "</ReasonForRejection>\r\n");
        }
      }

      return builder.V();
    }


    /// <summary>
    /// Resets the bits, walks the children of /TrustRequest and ORs in the bit for each recognised
    /// CertUsage value. Unknown values are skipped, so tlsServer plus digitalSignature reads back
    /// as 2|8 = 10, and a missing root leaves 0.
    /// </summary>
    private void ReadCertUsage(oB reader)
    {

      string path = "/TrustRequest";

      certUsage = 0;
      if (reader.iz(path)) {
        reader.Bi(path);
        for (int count = reader.yr(), index = 0; index < count; index++) {
          oJ element = (oJ) reader.yK()[index];
          string name = element.L();

          if (JqY.KQ(name, "CertUsage")) {
            string usage = element.fT();
            if (JqY.KQ(usage, "tlsClient")) {
              certUsage = certUsage | 1;
            }
            else if (JqY.KQ(usage, "tlsServer")) {
              certUsage = certUsage | 2;
            }
            else if (JqY.KQ(usage, "keyEncipherment")) {
              certUsage = certUsage | 4;
            }
            else if (JqY.KQ(usage, "digitalSignature")) {
              certUsage = certUsage | 8;
            }
          }
        }
      }
    }


    private void ReadCertStatus(oB reader)
    {

      JoP status = new JoP();
      reader.t("/TrustResponse/CertStatus", status);

      // Any other text, including a missing element, leaves status 0.
      certStatus = 0;
      if (status.wj("Accepted")) certStatus = 1;
      else if (status.wj("Rejected")) certStatus = 2;
    }


    /// <summary>
    /// Always reopens the store and replaces certificateData, issuer and serial. Any failure while
    /// opening or reading is rethrown as Jqo 508, with the inner message taken from Jqo.B.
    /// </summary>
    private void LoadCertificateInfo(bool normalizeIssuer)
    {

      try {
        No certificate = new No(certStoreType, certStore, certStorePassword, certSubject);

        certificateData = certificate.YY();
        // With normalizeIssuer set, the short attribute names E, S and T become EMAIL, ST and
        // TITLE before the issuer is stored.
        issuerName.M((normalizeIssuer) ? NormalizeIssuer(certificate.YQ()) : certificate.YQ());
        serialNumber.M(gn(certificate.oc()));
      }
      catch (Exception e) {

        throw new Jqo(508, "Failed to initialize certificate information: " + Jqo.B(e));
      }

      // Fallback id for entries built with false that received none; unlike the constructor's id,
      // it has no .p7b suffix.
      if (contentId.L() == 0) {
        contentId.M(JJv.u());
      }
    }


    /// <summary>
    /// Opens the store lazily and at most once, and only for identifiers that are still empty. When
    /// both are already set the store is never touched, so an unreadable store raises nothing here.
    /// </summary>
    private void EnsureCertificateInfo(bool normalizeIssuer)
    {
      try {
        No certificate = null;

        if (issuerName.L() == 0) {
          certificate = new No(certStoreType, certStore, certStorePassword, certSubject);
          issuerName.M((normalizeIssuer) ? NormalizeIssuer(certificate.YQ()) : certificate.YQ());
        }

        if (serialNumber.L() == 0) {
          if (certificate == null) certificate = new No(certStoreType, certStore, certStorePassword, certSubject);
          serialNumber.M(gn(certificate.oc()));
        }
      }
      catch (Exception e) {

        throw new Jqo(508, "Failed to initialize certificate information: " + Jqo.B(e));
      }

      if (contentId.L() == 0) {
        contentId.M(JJv.u());
      }
    }


    // Splits a distinguished name at the commas between its parts; a comma escaped with a
    // backslash or inside a quoted value belongs to that value.
    private static readonly System.Text.RegularExpressions.Regex NameSeparator = new System.Text.RegularExpressions.Regex("(?<!\\\\),(?=(?:[^\"]*\"[^\"]*\")*[^\"]*$)");

    /// <summary>
    /// Rebuilds the name part by part. Recognised short keys are replaced by their long form; other
    /// keys and all values are copied as written. Example: "E=a@b,CN=Root" becomes
    /// "EMAIL=a@b,CN=Root". A part that does not split into exactly two pieces is dropped, but its
    /// separating comma is still written.
    /// </summary>
    private string NormalizeIssuer(string issuer)
    {

      string[] parts = NameSeparator.Split(issuer);

      JaP builder = new JaP();
      for (int i = 0; i < parts.Length; i++) {
        if (i > 0) builder.mQ(",");
        string[] pair = JqY.k(parts[i], "=", true, false);
        if (pair.Length == 2) {
          string key = pair[0].Trim().ToUpper(CultureInfo.InvariantCulture);
          if (key.Equals("E")) {
            builder.mQ("EMAIL");
          }
          else if (key.Equals("S")) {
            builder.mQ("ST");
          }
          else if (key.Equals("T")) {
            builder.mQ("TITLE");
          }
          else {
            builder.mQ(pair[0]);
          }
          builder.mQ("=");
          builder.mQ(pair[1]);
        }
      }

      return builder.V();
    }

    /// <summary>
    /// Converts a hex serial number to decimal text. Inputs under 16 characters go through JqY.bS.
    /// Longer ones are padded to an even length and read two characters at a time from the end into
    /// buffer. The bytes are then copied back in reverse behind a leading zero byte, and the result
    /// is L(octets).ToString(). Any failure, including a null input, becomes Jqo 508 naming the hex
    /// as it stood when the failure occurred.
    /// </summary>
    public static string gn(string hex)
    {
      try {
        if (hex.Length < 16)
          return JqY.bS(hex).ToString() ?? "";

        // An odd length gets a leading 0 so every pair is complete; 17 characters become 18,
        // giving 9 bytes.
        if (hex.Length % 2 != 0) {
          hex = "0" + hex;
        }

        Jqz buffer = new Jqz();

        byte[] octets = new byte[1];
        while (hex.Length > 0) {
          string pair = JqY.KW(hex, hex.Length - 2);
          hex = JqY.UO(hex, 0, hex.Length - 2);

          octets[0] = (byte) JqY.UZ(pair);
          buffer.R(octets);
        }

        // One extra slot holds the leading zero. With 9 buffered bytes, octets has length 10, and
        // octets[1] takes buffer position 8: the last byte appended, which came from the front of
        // the hex.
        octets = new byte[buffer.D() + 1];
        octets[0] = 0;
        for (int i = 1; i < octets.Length; i++) octets[i] = buffer.nn(buffer.D() - i);

        return new L(octets).ToString();
      }
      catch (Exception) {

        throw new Jqo(508, "Failed to convert hex string to decimal string (hex=" + hex + ").");
      }
    }


    /// <summary>
    /// Trims both values and left-pads the shorter with zeros before comparing with JqY.KQ, so
    /// "0123" and "123" match.
    /// </summary>
    private bool SerialsMatch(string first, string second)
    {

      first = first.Trim();
      second = second.Trim();

      while (first.Length < second.Length) {
        first = "0" + first;
      }

      while (second.Length < first.Length) {
        second = "0" + second;
      }

      return JqY.KQ(first, second);
    }


    /// <summary>
    /// Splits both names at commas that are not escaped or quoted, and requires equal part counts.
    /// Each part of first must then find a part of second with an identical value and an equivalent
    /// attribute name, in any order. Example: "CN=Root,E=a@b" matches "EMAIL=a@b,CN=Root". Values
    /// are compared exactly, without trimming or case folding.
    /// </summary>
    private bool IssuersMatch(string first, string second)
    {
      string[] firstParts = NameSeparator.Split(first);
      string[] secondParts = NameSeparator.Split(second);

      if (firstParts.Length != secondParts.Length) return false;

      string[] firstKeys = new string[firstParts.Length];
      string[] firstValues = new string[firstParts.Length];

      string[] secondKeys = new string[secondParts.Length];
      string[] secondValues = new string[secondParts.Length];

      for (int i = 0; i < firstParts.Length; i++) {
        string[] pair = JqY.k(firstParts[i], "=", true, false);
        firstKeys[i] = pair[0];
        firstValues[i] = pair[1];
      }

      for (int i = 0; i < secondParts.Length; i++) {
        string[] pair = JqY.k(secondParts[i], "=", true, false);
        secondKeys[i] = pair[0];
        secondValues[i] = pair[1];
      }

      for (int i = 0; i < firstParts.Length; i++) {
        bool matched = false;
        for (int j = 0; j < secondParts.Length; j++) {
          if (firstValues[i].Equals(secondValues[j]) && AttributeNamesMatch(firstKeys[i], secondKeys[j])) {
            matched = true;
            break;
          }
        }
        if (!matched) return false;
      }

      return true;
    }


    /// <summary>
    /// Both names are trimmed and upper-cased with the invariant culture. They count as equal when
    /// identical, or when one is the short and the other the long form of E/EMAIL, S/ST or T/TITLE.
    /// </summary>
    private static bool AttributeNamesMatch(string first, string second)
    {
      first = first.Trim().ToUpper(CultureInfo.InvariantCulture);
      second = second.Trim().ToUpper(CultureInfo.InvariantCulture);

      if (first.Equals(second)) return true;
      else if (first.Equals("EMAIL") && second.Equals("E")) return true;
      else if (first.Equals("E") && second.Equals("EMAIL")) return true;
      else if (first.Equals("S") && second.Equals("ST")) return true;
      else if (first.Equals("ST") && second.Equals("S")) return true;
      else if (first.Equals("T") && second.Equals("TITLE")) return true;
      else if (first.Equals("TITLE") && second.Equals("T")) return true;
      else return false;
    }


    /// <summary>
    /// Returns true only when Wr, t() and QN all complete. On any exception after the object was
    /// created, it calls QN once more, ignores any error from that call, and returns false instead
    /// of throwing.
    /// </summary>
    private async Task<bool> SaveCertificateAsync(string path, byte[] data)
    {
      Jad file = null;
      try {
        file = new Jad(path);

        file.Wr(data);
        await file.t();
        file.QN();
        file = null;
        return true;
      }
      catch (Exception) {

        if (file != null) {
          try {
            file.QN();
            file = null;
          }
          catch (Exception) {
          }
        }
      }
      return false;
    }


    /// <summary>
    /// True when the configured store can be opened and yields non-empty certificate bytes; any
    /// exception counts as false.
    /// </summary>
    public bool BF()
    {
      try {
        No certificate = new No(certStoreType, certStore, certStorePassword, certSubject);
        return certificate.YY().Length != 0;
      }
      catch (Exception) {
        return false;
      }
    }


    /// <summary>
    /// An entry is usable if its certificate is readable or, failing that, if both issuer and
    /// serial are known, as after parsing a request.
    /// </summary>
    public bool Bc()
    {
      if (BF()) return true;

      return issuerName.L() > 0 && serialNumber.L() > 0;
    }


    /// <summary>
    /// Copies every field except certificateData, which stays empty in the copy until
    /// LoadCertificateInfo fills it; the content id generated by new JJa() is overwritten. If any
    /// step throws, base.Clone() is returned instead.
    /// </summary>
    public override object Clone()
    {
      try {
        JJa copy;
        copy = new JJa();

        copy.issuerName.M(issuerName.F());
        copy.serialNumber.M(serialNumber.F());
        copy.contentId.M(contentId.F());
        copy.respondByDate.M(respondByDate.F());
        copy.responseUrl.M(responseUrl.F());
        copy.rejectionReason.M(rejectionReason.F());
        copy.certUsage = certUsage;
        copy.certStatus = certStatus;
        copy.certStoreType = certStoreType;

        copy.certStore = JqY.w(certStore);
        copy.certStorePassword = certStorePassword;
        copy.certSubject = certSubject;
        return copy;
      }
      catch (Exception) {
      }

      return base.Clone();
    }

  }

}
