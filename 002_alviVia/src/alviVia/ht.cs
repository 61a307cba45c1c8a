/*
 * Turns HTML into a MIME message: HTML is read in 4096-character chunks from a source string or
 * stream, and then from a file. Each chunk is either copied as it is into an HTML buffer or fed to
 * a parser that calls back into the handler methods here. Those handlers rebuild the HTML, derive
 * a plain-text version, and record referenced images and links under content IDs so the HTML can
 * point at them with "cid:". H() then lays out the parts: the text or multipart/alternative part
 * first, then inline images, attachments and linked files, written to a temporary file or to
 * memory. RunActionAsync(1) parses again if needed, builds the message once, hands off to
 * base.D(3), and then resets its state and deletes the temporary file. Settings are read or
 * written by name through U(Jqu), and transfer and error events go to the owner when one is set.
 */
namespace alviVia {
  using System;
  using System.IO;
  using System.Threading.Tasks;

  /// <summary>
  ///   Converts HTML content into a MIME message with plain text, HTML, embedded resources and attachments.
  /// </summary>
  internal sealed class ht : qJ, ag {

    // fields
    private int m_CurrentAction = 0;
    /// <summary>
    /// When true, H() writes the message through a file created from m_TempFilePath; when false, it
    /// writes to an in-memory Jae stream.
    /// </summary>
    private bool m_UseTempFile = true;
    private bool m_OverrideFilename = false;
    /// <summary>
    /// When false, the characters read are sent to the HTML buffer unchanged and the parser
    /// callbacks never run, so no plain text, images or links are derived.
    /// </summary>
    private bool m_ParseHtml = false;
    /// <summary>
    /// Set by PRE and Style start tags in G and cleared by the matching end tags in r. m_InPre
    /// keeps whitespace as it is in the plain text, and m_InStyle, together with
    /// m_RemoveStyleContent, drops text inside style.
    /// </summary>
    private bool m_InPre = false;
    private bool m_InStyle = false;
    /// <summary>
    /// Set at the end of H() and cleared in the finally block of RunActionAsync, so a message built
    /// ahead of time is sent once and the next action builds it again.
    /// </summary>
    private bool m_Prepared = false;
    private bool m_SkipEmptyPlaintextPart = false;
    /// <summary>
    /// Value of the last BASE HREF seen. CombinePath puts it in front of relative image and link
    /// references, and each parse resets it.
    /// </summary>
    private string m_BaseHref = "";
    private bool m_ConvertImgDataToCid = false;
    private bool m_RemoveStyleContent = false;
    /// <summary>
    /// Tag names taken from the "ExcludeTags" setting. m_ExcludedTag holds the one currently open;
    /// while it is set, Qx drops text, but tags are still written to the HTML.
    /// </summary>
    private string[] m_ExcludeTags = new string[0];
    private string m_ExcludedTag = "";
    /// <summary>
    /// Images and links collected while parsing get their own parts after the text part;
    /// attachments come between them. Images and links are cleared by parses that pass true, and
    /// attachments are cleared by Kl.
    /// </summary>
    private Joi m_Images = new Joi();
    private Joi m_Links = new Joi();
    private Joi m_Attachments = new Joi();
    /// <summary>
    /// Temporary file object created in H() and deleted, with a 304 error reported if that fails,
    /// when RunActionAsync finishes.
    /// </summary>
    protected internal Jox Y = null;
    private JaP m_PlainText = null;
    private JaP m_HtmlText = null;
    /// <summary>
    /// Headers of the last MIME structure written by H(); Ke() appends them to the base headers and
    /// Kl clears them.
    /// </summary>
    private string m_MimeHeaders = "";
    private string m_CurrentDirectory = "";
    private string m_HtmlFile = "";
    private string m_HtmlSource = "";
    private string m_TempFilePath = "";
    /// <summary>
    /// Passed as the encoding argument of the text/plain and text/html parts; the
    /// "MessageTextEncoding" setting reads and writes it.
    /// </summary>
    private int m_MessageTextEncoding = 1;
    /// <summary>
    /// Set when the HTML source or file changes, so D() parses again before the next send.
    /// </summary>
    private bool m_NeedsParse = false;
    /// <summary>
    /// Set by Qr and cleared by every parse and by changes to the source, file or stream. D() uses
    /// it to restore plain text that was set explicitly after parsing again.
    /// </summary>
    private bool m_PlainTextOverridden = false;
    /// <summary>
    /// When not empty, replaces the multipart/related or multipart/mixed type that H() would
    /// otherwise choose for the outer message.
    /// </summary>
    private string m_OuterContentType = "";
    /// <summary>
    /// Read only when m_HtmlSource is empty.
    /// </summary>
    private JaJ m_HtmlStream = null;
    private oB m_Parser = null;
    /// <summary>
    /// Target for the forwarded events; it stays null unless the sender or the G(object) argument
    /// is an oh.
    /// </summary>
    private oh m_Owner = null;

    /// <summary>
    /// The owner is captured only when the sender is an oh. The initialization task is passed to
    /// Jor.B rather than awaited inside the constructor.
    /// </summary>
    public ht(object sender, object e) : base(sender, e) {
      if (sender is oh) {
        m_Owner = (oh)sender;
      }
      Jor.B(InitializeAsync());
    }

    /// <summary>
    /// Resets the state to defaults and creates new text buffers and a new parser bound to this
    /// instance, with HTML comments reported and less-than signs not validated.
    /// m_ConvertImgDataToCid is not reset here and keeps its value across calls to U().
    /// </summary>
    private async Task InitializeAsync() {
      m_CurrentAction = 0;
      m_UseTempFile = true;
      m_OverrideFilename = false;
      m_ParseHtml = false;
      m_InPre = false;
      m_InStyle = false;
      m_Prepared = false;
      m_SkipEmptyPlaintextPart = false;
      m_BaseHref = "";
      m_Images = new Joi();
      m_Links = new Joi();
      m_Attachments = new Joi();
      Y = null;
      m_PlainText = null;
      m_HtmlText = null;
      m_MimeHeaders = "";
      m_CurrentDirectory = "";
      m_HtmlFile = "";
      m_HtmlSource = "";
      m_TempFilePath = "";
      m_MessageTextEncoding = 1;
      m_RemoveStyleContent = false;
      m_ExcludeTags = new string[0];
      m_ExcludedTag = "";
      m_OuterContentType = "";
      m_HtmlStream = null;
      m_Parser = null;
      m_NeedsParse = false;
      m_PlainTextOverridden = false;
      m_PlainText = new JaP();
      m_HtmlText = new JaP();
      m_Parser = new oB(this, biz);

      // Set Htmlcomments to be true
      await m_Parser.U("HTMLComments=true");

      // Do not escape lessthan signs.
      await m_Parser.U("ValidateLessThanSign=false");
    }

    /// <summary>
    /// Runs the same reset as construction, discarding collected images, links, attachments and
    /// both text buffers.
    /// </summary>
    public override async Task U() {
      await InitializeAsync();
    }

    /// <summary>
    /// The parser is disposed before the base cleanup; a null parser is skipped.
    /// </summary>
    public override void m(bool disposing) {
      if (m_Parser != null) {
        m_Parser.Dispose();
      }
      base.m(disposing);
    }

    public override void G(object owner) {
      if (owner is oh) {
        m_Owner = (oh)owner;
      }
      base.G(owner);
    }

    /// <summary>
    /// Action 1 prepares and sends the message; see RunActionAsync.
    /// </summary>
    public override async Task KI() {
      await RunActionAsync(1);
    }

    /// <summary>
    /// Action 0 only calls cd(), without parsing or building.
    /// </summary>
    public override async Task bv() {
      await RunActionAsync(0);
    }

    /// <summary>
    /// Returns 0 when idle and 1 while RunActionAsync(1) is between its busy check and its finally
    /// block.
    /// </summary>
    public override int Ky() {

      return m_CurrentAction;

    }

    /// <summary>
    /// m_MimeHeaders is empty until H() has written a multipart structure, so before that only the
    /// base headers are returned.
    /// </summary>
    public override string Ke() {

      return base.Ke() + m_MimeHeaders;

    }

    /// <summary>
    ///   The path of the temporary file that holds the generated message.
    /// </summary>
    public string i() {
      return m_TempFilePath;
    }

    /// <summary>
    /// The path is passed through JqY.C before it is stored; H() uses it when m_UseTempFile is
    /// true.
    /// </summary>
    public void k(string value) {
      m_TempFilePath = JqY.C(value);
    }

    /// <summary>
    ///   The content type of the outer MIME message.
    /// </summary>
    public string B() {
      return m_OuterContentType;
    }

    public void P(string value) {
      m_OuterContentType = value;
    }

    /// <summary>
    ///   Whether to use a temporary file to store the outgoing message.
    /// </summary>
    public bool V() {
      return m_UseTempFile;
    }

    public void a(bool value) {
      m_UseTempFile = value;
    }

    /// <summary>
    /// Reads the same flag as V(); H() and its callers use it to choose between the file and the
    /// memory stream.
    /// </summary>
    protected internal bool F() {

      return m_UseTempFile;

    }

    /// <summary>
    ///   Builds the MIME message from the plain text, HTML, embedded resources and attachments.
    /// </summary>
    protected internal async Task H() {

      // Builds the message into output, a file-backed stream when F() is true and otherwise a
      // memory stream. An IOException while creating the file becomes error 306, and the finally
      // block closes output and ignores IOExceptions while doing so.
      JaJ output = null;

      try {
        if (F()) {
          Y = Jox.H(m_TempFilePath);
          try {
            output = (JaJ)(Stream)new JoY(new Jad(Y));
          } catch (IOException) {
            throw new Jqo(306, "Error creating temporary file.");
          }
        } else {
          output = new Jae();
        }

        Cr body = null;
        Cr mimeMessage = new Cr(null, biz);

        // One slot for the text part plus one per image, attachment and link. For example, 2
        // images, 1 attachment and no links give 4.
        int totalParts = 1 + m_Images.Count + m_Attachments.Count + m_Links.Count;
        // With no extra parts and B() of the HTML buffer at 0, the plain text becomes the base
        // body as it is and no MIME structure is built.
        if (totalParts == 1 && m_HtmlText.B() == 0) {
          base.Qr(m_PlainText.V());
          oR(Ke());
        } else if (m_SkipEmptyPlaintextPart && totalParts == 1 && m_HtmlText.B() > 0 && m_PlainText.B() == 0) {
          base.Qr(m_HtmlText.V());
          oR(Ke());
        } else {

          // The outer part list is rebuilt with exactly totalParts fresh ue entries. Slot 0 is for
          // the text and later slots are filled in order: images, then attachments, then links.
          await mimeMessage.U("MaxParts=" + totalParts.ToString() + 3);
          mimeMessage.nV().Clear();

          for (int iii = 0; iii < totalParts; iii++) {
            mimeMessage.nV().Add(new ue());
          }

          // With HTML present, body is a two-part multipart/alternative, with the plain text in
          // slot 0 and the HTML in slot 1. Both parts use m_MessageTextEncoding and get the
          // charset from bit.mJ() when that is not empty.
          if (m_HtmlText.B() > 0) {
            body = new Cr(null, biz);
            body.nV().Add(new ue());
            body.nV().Add(new ue());

            body.v(this.w());
            body.nn("multipart/alternative");

            body.S(0, bit.k(m_PlainText.V()));
            body.L(0, "text/plain");
            body.X(0, m_MessageTextEncoding);
            body.S(1, bit.k(m_HtmlText.V()));
            body.X(1, m_MessageTextEncoding);
            body.L(1, "text/html");

            string characterSet = bit.mJ();
            if (characterSet.Length > 0) {
              body.n(0, "charset=\"" + characterSet + "\"");
              body.n(1, "charset=\"" + characterSet + "\"");
            }

            // With extra parts, slot 0 of the outer message gets either the HTML alone
            // (SkipEmptyPlaintextPart set and plain text at 0) or the rendered alternative body
            // with its headers.
            if (totalParts > 1) {
              if (m_SkipEmptyPlaintextPart && m_PlainText.B() == 0 && m_HtmlText.B() > 0) {
                if (bit.mJ().Length != 0) {
                  mimeMessage.n(0, "charset=\"" + bit.mJ() + "\"");
                }
                mimeMessage.S(0, m_HtmlText == null ? JY.bil : bit.k(m_HtmlText.V()));
                mimeMessage.L(0, "text/html");
                mimeMessage.X(0, m_MessageTextEncoding);

              } else {
                await body.nn();
                mimeMessage.S(0, body.nO());
                mimeMessage.X(0, 4);
                mimeMessage.F(0, body.nJ());
              }
            } else {
              // With only text and HTML, the alternative body itself is the whole message. It is
              // written to output, its headers become m_MimeHeaders, and the base body is replaced
              // by the MIME preamble line.
              await body.Y(output);
              m_MimeHeaders = body.nJ();
              base.Qr("\r\nThis is a message encoded in MIME format.\r\n\r\n");
              if (F()) ((Sz)this).o(Y.fX());
            }
          } else {

            // Without HTML but with extra parts, slot 0 is a text/plain part holding the plain
            // text.
            string characterSet1 = bit.mJ();
            if (characterSet1.Length != 0) {
              mimeMessage.n(0, "charset=\"" + bit.mJ() + "\"");
            }
            mimeMessage.S(0, m_PlainText == null ? JY.bil : bit.k(m_PlainText.V()));
            mimeMessage.L(0, "text/plain");
            mimeMessage.X(0, m_MessageTextEncoding);
          }

          // move attachments
          if (totalParts > 1) {
            // An explicit outer type wins. Otherwise, any inline image makes the message
            // multipart/related, and without images it is multipart/mixed.
            if (m_OuterContentType.Length > 0) {
              mimeMessage.nn(m_OuterContentType);
            } else if (m_Images.Count > 0) {
              mimeMessage.nn("multipart/related");
            } else {
              mimeMessage.nn("multipart/mixed");
            }

            // Then Attachments
            int i1 = 1;
            for (int im = 0; im < m_Images.Count; im++, i1++) {
              string fileName = w(im).E();
              fileName = ResolvePath(fileName);

              // Images that carry data, such as converted data URIs, are embedded from memory with
              // their stored content type. Other images need a resolved file that exists, or error
              // 303 is thrown. Each image gets its cid in angle brackets and the inline value.
              byte[] data = w(im).j();
              if (data != null && data.Length != 0) {
                mimeMessage.S(i1, ((hg)m_Images[im]).j());
                mimeMessage.L(i1, w(im).n());
              } else {
                CheckFileExists(fileName);
                mimeMessage.q(i1, fileName);
              }
              string cid = w(im).u();
              mimeMessage.w(i1, "<" + cid + ">");
              mimeMessage.k(i1, "inline");
            }
            // The loop runs up to S(), the attachment count. When OverrideFilename is set, KO
            // receives the attachment's own u() value, and the Kz object is then placed into the
            // outer part list at slot i1.
            for (int ik = 0; ik < S(); ik++, i1++) {
              Joi attachments = mimeMessage.nV();
              Kz attachment = (Kz)m_Attachments[ik];
              if (m_OverrideFilename) {
                attachment.KO(attachment.u());
              }
              attachments.k(attachment, i1);
            }
            for (int ii = 0; ii < m_Links.Count; ii++, i1++) {

              // Passing the valid index ii makes GetLinkCid return the cid already stored for this
              // entry instead of searching by file name.
              string file = GetLinkFile(ii);
              string cid = GetLinkCid(ii, file);
              string ext;

              file = ResolvePath(file);
              CheckFileExists(file);

              mimeMessage.q(i1, file);

              mimeMessage.w(i1, "<" + cid + ">");
              mimeMessage.X(i1, 2);

              ext = "";

              // ext is computed by JqY.KW from the position of the last dot. The comparison with
              // ".css" below is case-sensitive, so a name ending in ".CSS" takes the other branch
              // and uses the link's stored content type.
              if (file.LastIndexOf(".", StringComparison.Ordinal) >= 0)
                ext = JqY.KW(file, file.LastIndexOf(".", StringComparison.Ordinal));

              if (ext.Equals(".css")) {
                mimeMessage.X(i1, 1);
                mimeMessage.L(i1, "text/css");
              } else {
                // otherwise we don't know the type
                mimeMessage.X(i1, 2);
                mimeMessage.L(i1, GetLinkContentType(ii));
              }
            }

            // The outer message is written to output, its headers are kept for Ke(), and the base
            // body is replaced by the MIME preamble line.
            await mimeMessage.Y(output);
            m_MimeHeaders = mimeMessage.nJ();
            base.Qr("\r\nThis is a message encoded in MIME format.\r\n\r\n");
            if (F()) ((Sz)this).o(Y.fX());
          }
        }

        // Without a temp file, the in-memory output is passed through JqY.UQ, added after
        // base.KN(), and stored with base.Qr. This applies to the single-part cases too.
        if (!F()) {
          base.Qr(base.KN() + JqY.UQ(((Jae)output).i()));
        }

        // Marks the message as built so RunActionAsync skips H() for this send.
        m_Prepared = true;

        body = null;
        mimeMessage = null;
      } finally {
        if (output != null) {
          try {
            output.QN();
          } catch (IOException) {
          }
        }
      }

    }

    /// <summary>
    ///   Parses the HTML again if its source changed, keeping plain text that was set explicitly.
    /// </summary>
    protected internal async Task D() {
      // Parses only when the source changed, with false so existing images and links are kept and
      // matched by name again. Parsing resets the plain text, so explicitly set text is saved and
      // put back. For example, after q("<p>x</p>") and Qr("hello"), D() parses again and restores
      // "hello".
      if (m_NeedsParse) {
        string plainText = "";
        bool keepPlainText = m_PlainTextOverridden;
        if (keepPlainText) {
          plainText = m_PlainText.V();
        }
        await ParseHtmlAsync(false);
        if (keepPlainText) {
          m_PlainText.Y(0);
          m_PlainText.mQ(plainText);
        }
      }
    }

    private async Task RunActionAsync(int action) {
      // Action 0 only calls cd(). Any value other than 0 or 1 does nothing.
      if (action == 0) {
        await cd();
        return;
      }
      if (action != 1) {
        return;
      }

      await D();
      // Only one action may run at a time; a second call while one is running throws 166.
      if (m_CurrentAction != 0) {
        throw new Jqo(166, "Busy performing current action.");
      }
      bO();
      m_CurrentAction = action;
      // The finally block runs whether the build or the send throws. Deleting the temp file is
      // reported through d as error 304 instead of being thrown, and the state is reset so the
      // next action can start.
      try {
        if (!m_Prepared) {
          await H();
        }
        await base.D(3);
      } finally {
        m_Prepared = false;
        if (Y != null) {
          try {
            Y.M();
          } catch (Exception) {
            d(new Jqo(304, "Could not delete temporary file \"" + Y.C() + "\"."));
          }
          Y = null;
        }
        m_CurrentAction = 0;
        ((Md)this).D();
        ((JY)this).V();
      }
    }

    /// <summary>
    /// Attachments are cleared before the base reset and the stored MIME headers after it.
    /// </summary>
    protected internal override void Kl() {
      if (m_Attachments != null) m_Attachments.Clear();
      base.Kl();
      m_MimeHeaders = "";
    }

    /// <summary>
    /// Each recognized name returns the current value when setting.mx() is true; otherwise it
    /// applies the new value and returns "". Attachment settings use setting.mG() directly as the
    /// index into m_Attachments. "HTMLComments" goes to the parser, and unknown names go to the
    /// base class.
    /// </summary>
    protected internal override async Task<string> U(Jqu setting) {
      if (setting.mQ("CurrentDirectory")) {
        if (setting.mx()) return z();
        B(setting.mJ());
        return "";
      }
      if (setting.mQ("TempFilePath")) {
        if (setting.mx()) return i();
        k(setting.mJ());
        return "";
      }
      if (setting.mQ("OuterMimeContentType")) {
        if (setting.mx()) return B();
        P(setting.mJ());
        return "";
      }
      if (setting.mQ("OverrideFilename")) {
        if (setting.mx()) return a().ToString();
        M(setting.mh());
        return "";
      }
      if (setting.mQ("AttachmentType")) {
        int index = setting.mG();
        if (setting.mx()) return ((Kz)m_Attachments[index]).B();
        ((Kz)m_Attachments[index]).w(setting.mJ());
        return "";
      }
      if (setting.mQ("MessageTextEncoding")) {
        if (setting.mx()) return m_MessageTextEncoding.ToString();
        m_MessageTextEncoding = setting.mZ();
        return "";
      }
      if (setting.mQ("HTMLComments")) {
        return await m_Parser.U(setting);
      }
      if (setting.mQ("UseTempFile")) {
        if (setting.mx()) return V().ToString();
        a(setting.mh());
        return "";
      }
      if (setting.mQ("AttachmentEncoding")) {
        int index = setting.mG();
        if (setting.mx()) return ((Kz)m_Attachments[index]).L().ToString();
        ((Kz)m_Attachments[index]).D(setting.mZ());
        return "";
      }
      if (setting.mQ("ConvertImgData2CID")) {
        if (setting.mx()) return m_ConvertImgDataToCid.ToString();
        m_ConvertImgDataToCid = setting.mh();
        return "";
      }
      if (setting.mQ("RemoveStyleContent")) {
        if (setting.mx()) return m_RemoveStyleContent.ToString();
        m_RemoveStyleContent = setting.mh();
        return "";
      }
      if (setting.mQ("ExcludeTags")) {
        if (setting.mx()) return JqY.Kv(m_ExcludeTags, ",");
        // The comma-separated list is split by JqY.k, and reading it joins the names with commas
        // again.
        m_ExcludeTags = JqY.k(setting.mJ(), ",", true, false);
        return "";
      }
      if (setting.mQ("SkipEmptyPlaintextPart")) {
        if (setting.mx()) return m_SkipEmptyPlaintextPart.ToString();
        m_SkipEmptyPlaintextPart = setting.mh();
        return "";
      }
      return await base.U(setting);
    }

    /// <summary>
    ///   Reads the HTML from the given stream.
    /// </summary>
    public async Task V(JaJ stream) {
      // Parses right away and clears images and links. The stream is read only while m_HtmlSource
      // is empty.
      m_HtmlStream = stream;
      m_PlainTextOverridden = false;
      await ParseHtmlAsync(true);
    }

    private void CheckFileExists(string file) {
      // Error 303 names the file that is missing.
      if (!new Jox(file).j()) throw new Jqo(303, "File '" + file + "' does not exist.");
    }

    public Joi M() {
      return m_Attachments;
    }

    /// <summary>
    /// Validates the index and fills an empty slot with a new Kz before returning it.
    /// </summary>
    public Kz j(int index) {
      i(index);
      return (Kz)m_Attachments[index];
    }

    internal void i(int index) {
      // Indexes outside 0..S()-1 throw 202, and a null slot in range is filled lazily with a new
      // Kz.
      if (index < 0 || index >= m_Attachments.Count) {
        throw new Jqo(202, "Invalid AttachmentIndex.");
      }
      if (m_Attachments[index] == null) {
        m_Attachments.k(new Kz(), index);
      }
    }

    public int S() {
      return m_Attachments.Count;
    }

    private void SetAttachmentCount(int count) {
      // Negative counts are ignored; any other count goes to m_Attachments.n.
      if (count >= 0) {
        m_Attachments.n(count);
      }
    }

    /// <summary>
    ///   Whether the attachment file names are overridden when the message is built.
    /// </summary>
    public bool a() {
      return m_OverrideFilename;
    }

    public void M(bool value) {
      m_OverrideFilename = value;
    }

    /// <summary>
    ///   Parses the HTML again, clearing the collected images and links.
    /// </summary>
    public async Task k() {
      await ParseHtmlAsync(true);
    }

    /// <summary>
    ///   Adds an attachment.
    /// </summary>
    public async Task L(string file) {
      // Adds one slot and gives the file to it through o. With S() at 2, the count becomes 3 and
      // slot 2 is created by i(2) if it is null.
      SetAttachmentCount(S() + 1);
      j(S() - 1).o(file);
    }

    private void ClearResources() {
      m_Images.Clear();
      m_Links.Clear();
    }

    /// <summary>
    /// Resets both buffers, the PRE, style, base and exclusion state, and the parser before
    /// reading. The source string (or the stream) and then the file are read in turn, so when both
    /// are set their contents join in that order. An IOException from either becomes error 305.
    /// </summary>
    private async Task ParseHtmlAsync(bool clearResources) {
      if (clearResources) {
        ClearResources();
      }
      m_PlainText.Y(0);
      m_HtmlText.Y(0);
      m_InPre = false;
      m_InStyle = false;
      m_BaseHref = "";
      m_ExcludedTag = "";
      m_Parser.IO();
      m_Parser.R(((JY)this).j());
      char[] buffer = new char[4096];
      int count;
      TextReader reader;

      try {
        if (m_HtmlSource.Length > 0 || m_HtmlStream != null) {
          if (m_HtmlSource.Length > 0) {
            reader = new StringReader(m_HtmlSource);
          } else {
            reader = Jq.d(m_HtmlStream, bit.mJ());
          }
          while ((count = await reader.ReadAsync(buffer, 0, buffer.Length)) > 0) {
            if (m_ParseHtml) {
              await m_Parser.X(buffer, 0, count);
            } else {
              m_HtmlText.AT(buffer, 0, count);
            }
          }
        }

        if (m_HtmlFile.Length > 0) {
          JaJ fileStream = null;
          try {
            fileStream = (JaJ)(Stream)new Jof(new Jaw(m_HtmlFile));
            reader = Jq.d(fileStream, bit.mJ());
            while ((count = await reader.ReadAsync(buffer, 0, buffer.Length)) > 0) {
              if (m_ParseHtml) {
                await m_Parser.X(buffer, 0, count);
              } else {
                m_HtmlText.AT(buffer, 0, count);
              }
            }
          } finally {
            try {
              // Errors while closing the file stream are ignored so they cannot hide the result of
              // the read.
              if (fileStream != null) fileStream.QN();
            } catch (Exception) {
            }
          }
        }
      } catch (IOException) {
        throw new Jqo(305, "Cannot read file.");
      }

      // Both flags are cleared, so D() will not parse again and will not restore an earlier plain
      // text until the source changes or Qr is called.
      m_Parser.iu(false);
      m_NeedsParse = false;
      m_PlainTextOverridden = false;
    }

    /// <summary>
    /// Same checks as j(int): index out of range throws 202, and a null slot is filled with a new
    /// hg.
    /// </summary>
    public hg w(int index) {
      X(index);
      return (hg)m_Images[index];
    }

    internal void X(int index) {
      if (index < 0 || index >= m_Images.Count) {
        throw new Jqo(202, "Inavlid ImageIndex.");
      }
      if (m_Images[index] == null) {
        m_Images.k(new hg(), index);
      }
    }

    public Joi j() {
      return m_Images;
    }

    /// <summary>
    ///   The converted HTML text.
    /// </summary>
    public string u() {
      return m_HtmlText.V();
    }

    /// <summary>
    ///   Sets the HTML source text.
    /// </summary>
    public void q(string value) {
      // Marks the HTML for parsing again and drops any override, so D() will not restore plain
      // text set before this source.
      m_HtmlSource = value;
      m_NeedsParse = true;
      m_PlainTextOverridden = false;
    }

    /// <summary>
    ///   The directory to use for resolving relative links.
    /// </summary>
    public string z() {
      return m_CurrentDirectory;
    }

    public void B(string value) {
      // An empty directory becomes ".", so ResolvePath still combines relative names with a
      // directory.
      if (value.Equals("")) {
        value = ".";
      }
      m_CurrentDirectory = value;
    }

    private string ResolvePath(string file) {
      // Names are trimmed first. Rooted paths are returned as they are; relative ones are combined
      // with m_CurrentDirectory.
      file = file.Trim();
      if (Path.IsPathRooted(file)) return file;
      else return (new Jox(m_CurrentDirectory, file)).fX();
    }

    /// <summary>
    ///   The HTML file to read the message from.
    /// </summary>
    public string it() {
      return m_HtmlFile;
    }

    /// <summary>
    /// Besides marking the HTML for parsing, the current directory becomes the value up to and
    /// including its last Jox.ff() separator; for "mail\\msg.htm" with "\\" that is "mail\\". With
    /// no separator, the third argument to JqY.UO is 0.
    /// </summary>
    public void PP(string value) {
      m_HtmlFile = JqY.C(value);
      m_NeedsParse = true;
      m_PlainTextOverridden = false;

      if (value.Length > 0) {
        B(JqY.UO(value, 0, value.LastIndexOf(Jox.ff(), StringComparison.Ordinal) + 1));
      }
    }

    private string ToCid(string fileName) {

      JaP fileNameBuffer = new JaP();

      // Letters and digits go to mQ as characters, and every other character goes as its int code,
      // for example 46 for '.'.
      for (int iii = 0; iii < fileName.Length; iii++) {
        char c = fileName[iii];
        if (char.IsLetterOrDigit(c))
          fileNameBuffer.mQ(c);
        else
          fileNameBuffer.mQ((int)c);
      }

      return fileNameBuffer.V();
    }

    private int FindResource(string cidOrIC, Joi resources) {
      // Linear search that compares P() of each entry to the key with case-sensitive Equals;
      // returns -1 when nothing matches.
      for (int iii = 0; iii < resources.Count; iii++) {
        if (((hx)resources[iii]).P().Equals(cidOrIC))
          return iii;
      }
      return -1;
    }

    private string GetResourceCid(int index, Joi resources, string src) {
      // The reference is normalized by JqY.Qe(3, …) before lookup. An index of -1 or past the end
      // falls back to a search by name, and only a name not yet seen adds an entry.
      src = JqY.Qe(3, src);

      if (index == -1 || index >= resources.Count) {
        index = FindResource(src, resources);
      }
      if (index == -1) {

        // ext is computed by JqY.KW from the first dot rather than the last. The content type
        // comes from GIF, JPG, JPEG, PNG or BMP, and any other ext gives application/binary.
        string ext = src.IndexOf(".", StringComparison.Ordinal) >= 0 ? JqY.KW(src, src.IndexOf(".", StringComparison.Ordinal)) : "";

        if (JqY.KQ(ext, ".GIF"))
          resources.Add(new hg(src, ToCid(src), "image/gif"));
        else if (JqY.KQ(ext, ".JPG") || JqY.KQ(ext, ".JPEG"))
          resources.Add(new hg(src, ToCid(src), "image/jpeg"));
        else if (JqY.KQ(ext, ".PNG"))
          resources.Add(new hg(src, ToCid(src), "image/png"));
        else if (JqY.KQ(ext, ".BMP"))
          resources.Add(new hg(src, ToCid(src), "image/bmp"));
        else
          resources.Add(new hg(src, ToCid(src), "application/binary"));

        index = resources.Count - 1;
      }

      // An entry without a cid gets one from ToCid and keeps it, so later references reuse the
      // same value.
      string cid = ((hg)resources[index]).u();
      if (cid == null) ((hg)resources[index]).w(cid = ToCid(src));
      return cid;
    }

    private string ConvertDataUriToCid(string base64) {

      // Expects "data:<mime>;<encoding>,<payload>", for example "data:image/png;base64,…". A
      // missing prefix, ';' or ',', or an encoding other than base64, returns "".
      if (!base64.StartsWith("data:", StringComparison.Ordinal)) return "";

      base64 = JqY.KW(base64, "data:".Length);
      int pos = base64.IndexOf(";", StringComparison.Ordinal);
      if (pos < 0) return "";
      string mime = JqY.UO(base64, 0, pos);
      base64 = JqY.KW(base64, pos + 1).Trim();

      pos = base64.IndexOf(",", StringComparison.Ordinal);
      if (pos < 0) return "";
      string encode = JqY.UO(base64, 0, pos).Trim();
      base64 = JqY.KW(base64, pos + 1).Trim();

      if (!JqY.KQ(encode, "base64")) return "";

      byte[] data = JqY.j(base64);
      // The cid is made from the MIME type and ox.B of the decoded bytes. An image entry with the
      // same cid is reused, so the same data URI repeated yields one part.
      string cid = "data-" + ToCid(mime) + "-sha1-" + JqY.Uh(alviVia.ox.B(data));

      int i = FindResource(cid, m_Images);
      if (i >= 0)
        return ((hg)m_Images[i]).u();

      m_Images.Add(new hg(data, cid, mime));
      return cid;
    }

    private string GetImageCid(int imgIndex, string src) {
      return GetResourceCid(imgIndex, m_Images, src);
    }

    private string GetLinkCid(int attachIndex, string href) {
      return GetResourceCid(attachIndex, m_Links, href);
    }

    private string GetLinkFile(int attachIndex) {
      return ((hx)m_Links[attachIndex]).P();
    }

    private string GetLinkContentType(int attachIndex) {
      return ((hx)m_Links[attachIndex]).n();
    }

    // Methods
    /// <summary>
    ///   The plain text part of the message.
    /// </summary>
    public override string KN() {
      return m_PlainText.V();
    }

    /// <summary>
    /// Replaces the plain text, or only clears it when given null, and marks it as overridden so
    /// D() keeps it across a new parse. H() calls base.Qr, not this method.
    /// </summary>
    public override void Qr(string newValue) {

      m_PlainText.Y(0);
      if (newValue != null)
        m_PlainText.mQ(newValue);
      m_PlainTextOverridden = true;

    }

    /// <summary>
    ///   Whether the HTML is parsed; otherwise it is copied as it is.
    /// </summary>
    public bool ii() {
      // Reads the flag that chooses, per chunk read, between the parser and copying the text as it
      // is.
      return m_ParseHtml;
    }

    public void PD(bool value) {
      m_ParseHtml = value;
    }

    private static string CombinePath(string s1, string s2) {

      // Returns s2 or s1 when JqY.bL holds for the other. A second character ':' in s2 means a
      // drive path, and s2 is returned as it is.
      if (JqY.bL(s1))
        return s2;
      if (JqY.bL(s2))
        return s1;
      if ((s2.Length > 1) && (s2[1] == ':'))
        return s2;
      // For s2 with a leading slash or backslash, s1 is cut after its first '/' (or first '\\'
      // when there is no '/'), and s2 loses its first character before the two are joined.
      if (s2.StartsWith("/", StringComparison.Ordinal) || s2.StartsWith("\\", StringComparison.Ordinal)) {
        int index = s1.IndexOf("/", StringComparison.Ordinal);
        if (index < 0)
          index = s1.IndexOf("\\", StringComparison.Ordinal);

        if (index >= 0) s1 = JqY.UO(s1, 0, index + 1);
        s2 = JqY.KW(s2, 1);
      }
      // A separator is added only when s1 lacks one; if neither JqY.bL check returns, "images" and
      // "logo.png" give "images/logo.png".
      if (!s1.EndsWith("/", StringComparison.Ordinal) && !s1.EndsWith("\\", StringComparison.Ordinal))
        s1 += "/";

      return s1 + s2;
    }

    /// <summary>
    /// Forwards the status to the owner and drops extra; all these event methods do nothing when
    /// there is no owner.
    /// </summary>
    public override void W(string connEvent, int status, string description, string extra) {
      if (m_Owner != null) m_Owner.FireConnectionStatus(connEvent, status, description);
    }

    public override void FirePITrail(int direction, string message) {
      if (m_Owner != null) m_Owner.FirePITrail(direction, message);
    }

    public override void FireStartTransfer(int direction) {
      if (m_Owner != null) m_Owner.FireStartTransfer(direction);
    }

    public override void x(int direction, long bytesTransferred, byte[] chunk) {
      // The chunk is kept in fvy before forwarding, and the owner also receives eph[direction].n
      // of the byte count.
      fvy = chunk;
      if (m_Owner != null) m_Owner.FireTransfer(direction, bytesTransferred, eph[direction].n(bytesTransferred), chunk);
    }

    public override void FireEndTransfer(int direction) {
      if (m_Owner != null) m_Owner.FireEndTransfer(direction);
    }

    public override void FireError(int errorCode, string description) {
      if (m_Owner != null) m_Owner.FireError(errorCode, description);
    }

    /// <summary>
    ///   Used for receiving HTML text.
    /// </summary>
    public void Qx(string s) {

      // Starts as true when the plain text already ends in a space or newline, so text following
      // such a character does not add another space.
      bool didLastCharacterEscapeAlreadyEmitSpace = false;
      if (m_PlainText.B() > 0) {
        char lastCharacter = JqY.Kb(m_PlainText, m_PlainText.B() - 1);
        if ((lastCharacter == ' ') || (lastCharacter == '\n')) {
          didLastCharacterEscapeAlreadyEmitSpace = true;
        }
      }

      // Text inside style, when RemoveStyleContent is set, and text inside an excluded tag reach
      // neither buffer.
      if (m_RemoveStyleContent && m_InStyle) {
        return;
      }
      if (m_ExcludedTag.Length > 0) {
        return;
      }

      string s2 = s;
      for (int xI = 0; xI < s2.Length; xI++) {
        char ch = s2[xI];
        switch (ch) {
        // Outside PRE, a run of whitespace becomes one space in the plain text while the HTML
        // keeps every character. For example, "a  b" gives plain "a b" and HTML "a  b". Inside
        // PRE, each character is kept in both.
        case '\t':
        case '\n':
        case '\r':
        case ' ':
          m_HtmlText.mQ(ch);
          if (m_InPre) {
            m_PlainText.mQ(ch);
          } else {
            if (didLastCharacterEscapeAlreadyEmitSpace) {
              break;
            }
            m_PlainText.mQ(' ');
          }
          didLastCharacterEscapeAlreadyEmitSpace = true;
          break;

        case '\u0001':
          m_PlainText.mQ('<');
          didLastCharacterEscapeAlreadyEmitSpace = false;
          m_HtmlText.mQ("&lt;");
          break;

        case '\u0002':
          m_PlainText.mQ('>');
          didLastCharacterEscapeAlreadyEmitSpace = false;
          m_HtmlText.mQ("&gt;");
          break;

        case '\u0003':
          m_PlainText.mQ('&');
          didLastCharacterEscapeAlreadyEmitSpace = false;
          m_HtmlText.mQ("&amp;");
          break;

        // A non-breaking space counts as a space for collapsing, so a plain space after it is
        // dropped.
        case '\u0004':
          m_PlainText.mQ(' ');
          didLastCharacterEscapeAlreadyEmitSpace = true;
          m_HtmlText.mQ("&nbsp;");
          break;

        case '\u0005':
          m_PlainText.mQ('"');
          didLastCharacterEscapeAlreadyEmitSpace = false;
          m_HtmlText.mQ("&quot;");
          break;

        default:
          m_PlainText.mQ(ch);
          didLastCharacterEscapeAlreadyEmitSpace = false;
          m_HtmlText.mQ(ch);
          break;

        }
      }

    }

    /// <summary>
    ///   Used for processing HTML unknown elements.
    /// </summary>
    public void Z(string unknownXML, string dtd) {
    }

    /// <summary>
    ///   Used for receiving HTML declarations.
    /// </summary>
    public void Qf(string declarationName) {
    }

    /// <summary>
    ///   Used for receiving HTML whitespace.
    /// </summary>
    public void QJ(string text) {
      // Adds at most one space to the plain text and none when it is empty or already ends in a
      // space or newline; the HTML gets the whitespace as it is.
      if (m_PlainText.B() > 0) {
        char lastCharacter = JqY.Kb(m_PlainText, m_PlainText.B() - 1);
        if (lastCharacter != ' ' && lastCharacter != '\n') m_PlainText.mQ(' ');
      }
      m_HtmlText.mQ(text);
    }

    /// <summary>
    ///   Used for receiving HTML Entity references.
    /// </summary>
    public void cs(string refName, string[] newRef) {
      // Only lt, gt, amp, nbsp and quot are mapped to markers; other names leave newRef untouched,
      // so the parser's own result stands.
      if (JqY.KQ(refName, "lt")) {
        newRef[0] = "\u0001";
      } else if (JqY.KQ(refName, "gt")) {
        newRef[0] = "\u0002";
      } else if (JqY.KQ(refName, "amp")) {
        newRef[0] = "\u0003";
      } else if (JqY.KQ(refName, "nbsp")) {
        newRef[0] = "\u0004";
      } else if (JqY.KQ(refName, "quot")) {
        newRef[0] = "\u0005";
      }
    }

    /// <summary>
    ///   Used for receiving HTML start tags.
    /// </summary>
    public void G(string tagNameLower, string tagNameFriendly, string tagNameAsSpecified, bool emptyElement) {

      // The tag is written with its name as given, and its attributes are rewritten one by one
      // before the closing '>'.
      m_HtmlText.mQ("<");
      m_HtmlText.mQ(tagNameAsSpecified);

      bool isImg = JqY.KQ(tagNameAsSpecified, "IMG");
      bool isLink = JqY.KQ(tagNameAsSpecified, "LINK");
      bool isBody = JqY.KQ(tagNameAsSpecified, "BODY");
      bool isBase = JqY.KQ(tagNameAsSpecified, "BASE");

      if (JqY.KQ(tagNameAsSpecified, "PRE")) {
        m_InPre = true;
      }

      if (JqY.KQ(tagNameAsSpecified, "Style")) {
        m_InStyle = true;
      }

      // The first matching exclude tag is recorded only when none is open, so a nested excluded
      // tag cannot replace the one whose end tag ends exclusion.
      if (m_ExcludeTags.Length != 0 && m_ExcludedTag.Length == 0) {
        // configure exclude tags
        for (int iii = 0; iii < m_ExcludeTags.Length; iii++) {
          if (JqY.KQ(tagNameAsSpecified, m_ExcludeTags[iii])) {
            m_ExcludedTag = m_ExcludeTags[iii];
            break;
          }
        }
      }

      for (int iii = 0; iii < m_Parser.gjo.Count; iii++) {
        qv attribute = (qv)m_Parser.gjo[iii];
        string name = attribute.j();
        string value = attribute.n();

        if (value.ToLower(System.Globalization.CultureInfo.InvariantCulture).StartsWith("file:///", StringComparison.Ordinal))
          value = JqY.KW(value, 8);

        m_HtmlText.mQ(" " + name);

        // Attributes with an empty value are written as a bare name with no '=' or quotes.
        if (value.Length > 0) {
          // A value counts as absolute if it contains "://", or, apart from data URIs, if it is
          // relative while the current base href contains "://". Absolute values are never turned
          // into cid references.
          bool isAbsolute = value.IndexOf("://", StringComparison.Ordinal) >= 0;
          if (!isAbsolute && !JqY.bL(m_BaseHref) &&
              !value.StartsWith("data:", StringComparison.Ordinal))
            isAbsolute = m_BaseHref.IndexOf("://", StringComparison.Ordinal) >= 0;

          // Single quotes are used when a double quote appears after the first character; a double
          // quote at position 0 keeps double quotes.
          char quoteType = value.IndexOf("\"", StringComparison.Ordinal) > 0 ? '\'' : '"';
          m_HtmlText.mQ("=" + quoteType.ToString());

          // Relative IMG SRC values get a cid from the combined base and value, and data URIs are
          // converted only when ConvertImgData2CID is set. When conversion fails, FireError
          // reports the value and the quotes are written with nothing between them.
          if (isImg && !isAbsolute && JqY.KQ(name, "SRC")) {
            if (value.StartsWith("data:", StringComparison.Ordinal)) {
              if (m_ConvertImgDataToCid) {
                // convert base64 img to CID
                string cid = ConvertDataUriToCid(value);
                if (JqY.bL(cid))
                  FireError(0, "Failed to convert IMG data to CID: " + value);
                else
                  m_HtmlText.mQ("cid:" + cid);
              } else {
                m_HtmlText.mQ(value);
              }
            } else {
              m_HtmlText.mQ("cid:" + GetImageCid(-1, CombinePath(m_BaseHref, value)));
            }
          } else if (isLink
                     && !isAbsolute && JqY.KQ(name, "HREF")
                     && (value[0] != '/')) {
            m_HtmlText.mQ("cid:" + GetLinkCid(-1, CombinePath(m_BaseHref, value)));
          } else if (isBody && !isAbsolute && JqY.KQ(name, "BACKGROUND")) {
            if (IsImageFile(value)) {
              m_HtmlText.mQ("cid:" + GetImageCid(-1, CombinePath(m_BaseHref, value)));
            } else {
              m_HtmlText.mQ("cid:" + GetLinkCid(-1, CombinePath(m_BaseHref, value)));
            }
          } else if (isBase && JqY.KQ(name, "HREF")) {
            // A BASE HREF changes m_BaseHref only for attributes read after it.
            m_BaseHref = value;
            m_HtmlText.mQ(value);
          } else {
            // Other values are copied with entity markers turned back into their entities.
            char[] s1 = value.ToCharArray();
            for (int iii2 = 0; iii2 < s1.Length; iii2++) {
              switch (s1[iii2]) {
              case '\u0001':
                m_HtmlText.mQ("&lt;");
                break;
              case '\u0002':
                m_HtmlText.mQ("&gt;");
                break;
              case '\u0003':
                m_HtmlText.mQ("&amp;");
                break;
              case '\u0004':
                m_HtmlText.mQ("&nbsp;");
                break;
              case '\u0005':
                m_HtmlText.mQ("&quot;");
                break;
              default:
                m_HtmlText.mQ(s1[iii2]);
                break;
              }
            }

          }

          m_HtmlText.mQ(quoteType);
        }
      }

      m_HtmlText.mQ(">");

      // The plain text gets a blank line for P, a line break for block and heading tags, and two
      // spaces of indent for cells and list items, so LI, DT and DD get both a break and an
      // indent.
      if (JqY.KQ(tagNameAsSpecified, "P")) {
        m_PlainText.mQ("\r\n\r\n");

      } else if (JqY.KQ(tagNameAsSpecified, "BR")
                 || JqY.KQ(tagNameAsSpecified, "LI")
                 || JqY.KQ(tagNameAsSpecified, "DT")
                 || JqY.KQ(tagNameAsSpecified, "DD")
                 || JqY.KQ(tagNameAsSpecified, "UL")
                 || JqY.KQ(tagNameAsSpecified, "H1")
                 || JqY.KQ(tagNameAsSpecified, "H2")
                 || JqY.KQ(tagNameAsSpecified, "H3")
                 || JqY.KQ(tagNameAsSpecified, "H4")
                 || JqY.KQ(tagNameAsSpecified, "H5")
                 || JqY.KQ(tagNameAsSpecified, "H6")
                 || JqY.KQ(tagNameAsSpecified, "H7")
                 || JqY.KQ(tagNameAsSpecified, "H8")
                 || JqY.KQ(tagNameAsSpecified, "H9")
                 || JqY.KQ(tagNameAsSpecified, "DIV")
                 || JqY.KQ(tagNameAsSpecified, "OL")
                 || JqY.KQ(tagNameAsSpecified, "TR")) {
        m_PlainText.mQ("\r\n");
      }

      if (JqY.KQ(tagNameAsSpecified, "TD")
          || JqY.KQ(tagNameAsSpecified, "TH")
          || JqY.KQ(tagNameAsSpecified, "LI")
          || JqY.KQ(tagNameAsSpecified, "DT")
          || JqY.KQ(tagNameAsSpecified, "DD")) {
        m_PlainText.mQ("  ");
      }
    }

    /// <summary>
    ///   Used for receving HTML end tags.
    /// </summary>
    public void r(string tagNameLower, string tagNameFriendly, string tagNameAsSpecified, bool emptyElement) {
      if (JqY.KQ(tagNameAsSpecified, "PRE")) {
        m_InPre = false;
      }

      if (JqY.KQ(tagNameAsSpecified, "Style")) {
        m_InStyle = false;
      }

      // Exclusion ends when the end tag's name matches the recorded one.
      if (JqY.KQ(tagNameAsSpecified, m_ExcludedTag)) {
        m_ExcludedTag = "";
      }

      // Empty elements get no separate close tag, since the start tag already stood for them.
      if (!emptyElement) {
        m_HtmlText.mQ("</" + tagNameAsSpecified + ">");
      }
    }

    /// <summary>
    ///   Used for receiving HTML processing instructions.
    /// </summary>
    public void Qp(string target) {
      m_HtmlText.mQ("<?" + target + ">");
    }

    /// <summary>
    ///   Used for receiving HTML comments.
    /// </summary>
    public void Qh(string comment) {
      m_HtmlText.mQ("<!--" + comment + "-->");
    }

    /// <summary>
    ///   Used for receiving HTML CDATA sections.
    /// </summary>
    public void cc(string cdataToken, string data) {
      // Tokens starting with "if" in any case, or matching "endif", are written back as
      // conditional-comment markers without data. Others are written as a bracketed section
      // holding their data.
      if (cdataToken.ToLower(System.Globalization.CultureInfo.InvariantCulture).StartsWith("if", StringComparison.Ordinal) || JqY.KQ(cdataToken, "endif")) {
        m_HtmlText.mQ("<![" + cdataToken + "]>");
      } else {
        m_HtmlText.mQ("<![ " + cdataToken + " [" + (data) + "]]>");
      }
    }

    /// <summary>
    ///   Used for receiving HTML unknown directives.
    /// </summary>
    public void QZ(string unknownXML) {
      m_HtmlText.mQ("<!" + unknownXML + ">");
    }

    /// <summary>
    ///   Returns whether a filename ends in a known image suffix.
    /// </summary>
    private bool IsImageFile(string file) {

      // Lowercased and trimmed first, so ".PNG " also counts as an image suffix.
      file = file.ToLower(System.Globalization.CultureInfo.InvariantCulture).Trim();
      if (file.EndsWith(".jpg", StringComparison.Ordinal) || file.EndsWith(".bmp", StringComparison.Ordinal) || file.EndsWith(".png", StringComparison.Ordinal) || file.EndsWith(".gif", StringComparison.Ordinal)
          || file.EndsWith(".jpeg", StringComparison.Ordinal))
        return true;
      else
        return false;
    }

  }
}
