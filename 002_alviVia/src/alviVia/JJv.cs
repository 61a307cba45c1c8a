/*
 * Holds one certificate exchange message: request id, trading partner name, origination stamp and
 * a list of JJa trust entries. B serializes a request and a serializes a response, each passing
 * every entry to gg or gp with the shared normalizeIssuer flag. q parses either kind into these
 * fields. S then hands a received P7B payload to the entry whose content id matches it.
 */
using System;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace alviVia
{
  internal sealed class JJv
  {

    private JoP requestId = new JoP();
    private JoP partnerName = new JoP();
    private JoP messageOriginated = new JoP();
    private Joi trustItems = new Joi();
    private bool normalizeIssuer = true;

    /// <summary>
    /// Generates the id on first read and keeps it, so B and a called on the same object emit the
    /// same requestId.
    /// </summary>
    public string Y()
    {
      if (requestId.L() == 0) {
        requestId.M(u());
      }
      return requestId.F();
    }



    public Joi R()
    {
      return trustItems;
    }


    public bool X()
    {
      return normalizeIssuer;
    }


    public void k(string value)
    {
      requestId.M(value);
    }


    public void g(string value)
    {
      partnerName.M(value);
    }


    public void R(bool value)
    {

      normalizeIssuer = value;
    }


    public string B()
    {


      JaP builder = new JaP();

      builder.mQ("<?xml version=\"1.0\" standalone=\"yes\"?>\r\n");
      builder.mQ("<EDIINTCertificateExchangeRequest\r\n");
      builder.mQ("   xmlns=\"urn:ietf:params:xml:ns:ediintcertificateexchange\"\r\n");
      builder.mQ("");
      builder.mQ("   xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"\r\n");
      builder.mQ("   requestId=\"" + Y() + "\">\r\n");
      builder.mQ("  <TradingPartnerInfo>\r\n");
      builder.mQ("    <Name qualifier=\"AS2\">" + partnerName.F() + "</Name>\r\n");
      builder.mQ("    <MessageOriginated>\r\n");
      builder.mQ("      " + GetMessageOriginated() + "\r\n");
      builder.mQ("    </MessageOriginated>\r\n");
      builder.mQ("  </TradingPartnerInfo>\r\n");


      // Each entry's gg reloads its certificate and throws Jqo 508 if it cannot, which aborts the
      // whole message.
      for (int i = 0; i < trustItems.Count; i++) {
        builder.mQ(((JJa) trustItems[i]).gg(normalizeIssuer));
      }

      builder.mQ("</EDIINTCertificateExchangeRequest>");

      return builder.V();
    }


    public string a()
    {


      JaP builder = new JaP();

      builder.mQ("<?xml version=\"1.0\"?>\r\n");
      builder.mQ("<EDIINTCertificateExchangeResponse\r\n");
      builder.mQ("   xmlns=\"urn:ietf:params:xml:ns:ediintcertificateexchange\"\r\n");
      builder.mQ("");
      builder.mQ("   xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"\r\n");
      builder.mQ("   requestId=\"" + Y() + "\">\r\n");
      builder.mQ("  <TradingPartnerInfo>\r\n");
      builder.mQ("    <Name qualifier=\"AS2\">" + partnerName.F() + "</Name>\r\n");
      builder.mQ("    <MessageOriginated>\r\n");
      builder.mQ("      " + GetMessageOriginated() + "\r\n");
      builder.mQ("    </MessageOriginated>\r\n");
      builder.mQ("  </TradingPartnerInfo>\r\n");


      for (int i = 0; i < trustItems.Count; i++) {
        builder.mQ(((JJa) trustItems[i]).gp(normalizeIssuer));
      }

      builder.mQ("</EDIINTCertificateExchangeResponse>\r\n");

      return builder.V();
    }


    /// <summary>
    /// Returns 1 for a request, 2 for a response and 0 when neither root element is present. Parsed
    /// entries are appended to trustItems without clearing earlier ones.
    /// </summary>
    public int q(string xml)
    {


      oB reader = new oB(null, new object());
      reader.ik(true);

      reader.Ib(xml);

      if (reader.iz("/EDIINTCertificateExchangeRequest")) {
        ReadRequest(reader);
        return 1;
      }

      else if (reader.iz("/EDIINTCertificateExchangeResponse")) {
        ReadResponse(reader);
        return 2;
      }
      else return 0;
    }


    /// <summary>
    /// Strips one pair of angle brackets, so "&lt;abc.p7b&gt;" becomes "abc.p7b", then compares the
    /// value with each entry's trimmed content id. Only the first matching entry receives the
    /// payload, and no match throws Jqo 508.
    /// </summary>
    public async Task S(string contentIdValue, byte[] p7bData, string certificatePath)
    {

      if (contentIdValue.StartsWith("<", StringComparison.Ordinal)) contentIdValue = JqY.KW(contentIdValue, 1);
      if (contentIdValue.EndsWith(">", StringComparison.Ordinal)) contentIdValue = JqY.UO(contentIdValue, 0, contentIdValue.Length - 1);

      for (int i = 0; i < trustItems.Count; i++) {
        JJa item = (JJa) trustItems[i];

        if (JqY.KQ(contentIdValue, item.j().Trim())) {

          await item.X(p7bData, certificatePath);
          return;
        }
      }

      throw new Jqo(508, "CEM Error: The certificate's ContentId cannot be found in the CEM XML. ContentId=" + contentIdValue);
    }


    private void ReadRequest(oB reader)
    {


      reader.a("/EDIINTCertificateExchangeRequest", "requestId", requestId);
      reader.t("/EDIINTCertificateExchangeRequest/TradingPartnerInfo/Name", partnerName);
      reader.t("/EDIINTCertificateExchangeRequest/TradingPartnerInfo/MessageOriginated", messageOriginated);

      string path = "/EDIINTCertificateExchangeRequest";
      if (reader.iz(path)) {
        reader.Bi(path);
        for (int count = reader.yr(), index = 0; index < count; index++) {
          oJ element = (oJ) reader.yK()[index];
          string name = element.L();

          if (JqY.KQ(name, "TrustRequest")) {
            // The element's giv and giw positions select its raw text from the reader, and the new
            // entry parses that text on its own. Passing false keeps the constructor from
            // generating a content id.
            string content = reader.D(element.giv, element.giw);
            trustItems.Add(new JJa(false));
            JJa item = (JJa) trustItems[trustItems.Count - 1];
            item.gV(content);
          }
        }
      }
    }


    private void ReadResponse(oB reader)
    {


      reader.a("/EDIINTCertificateExchangeResponse", "requestId", requestId);
      reader.t("/EDIINTCertificateExchangeResponse/TradingPartnerInfo/Name", partnerName);
      reader.t("/EDIINTCertificateExchangeResponse/TradingPartnerInfo/MessageOriginated", messageOriginated);

      string path = "/EDIINTCertificateExchangeResponse";
      if (reader.iz(path)) {
        reader.Bi(path);
        for (int count = reader.yr(), index = 0; index < count; index++) {
          oJ element = (oJ) reader.yK()[index];
          string name = element.L();

          if (JqY.KQ(name, "TrustResponse")) {
            // Same as for requests, except that each fragment is parsed as a TrustResponse.
            string content = reader.D(element.giv, element.giw);
            trustItems.Add(new JJa(false));
            JJa item = (JJa) trustItems[trustItems.Count - 1];
            item.gX(content);
          }
        }
      }
    }


    /// <summary>
    /// The stamp is built from clock.M("") and clock.R() on first use and then reused, so repeated
    /// serialization keeps the same value; a parsed value is never replaced.
    /// </summary>
    private string GetMessageOriginated()
    {

      if (messageOriginated.L() == 0) {
        NC clock = new NC();
        string timestamp = clock.M("") + clock.R();
        messageOriginated.M(timestamp);
        return messageOriginated.F();
      }
      else return messageOriginated.F();
    }


    /// <summary>
    /// Shared id source: JJa uses it for content ids and Y uses it for request ids.
    /// </summary>
    public static string u()
    {
      return JqY.w();
    }
  }
}
