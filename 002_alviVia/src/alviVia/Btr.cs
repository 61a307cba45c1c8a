/*
 * Represents one MIME attachment: its header fields, and its body held in temporary buffers
 * created under the path given to j. Body bytes can also come from an input stream, which is read
 * into the content buffer when needed. Signing goes through i, which can canonicalize XML bodies
 * and can prefix the serialized headers to the hash. Encryption moves content into
 * encryptedContent, and decryption (C) restores content from it. Output goes through Fq or the
 * byte reader n, both of which build the cached header block first and then serve the encoded body
 * from encodedContent.
 */
namespace alviVia
{
  using System;

  internal sealed class Btr : ede
  {
    /// <summary>
    /// A string containing a description of the MIME entity
    /// </summary>
    private edM description = new edM();

    /// <summary>
    /// Identifies presentation information for a message body part.
    /// </summary>
    private edM disposition = new edM();

    /// <summary>
    /// Specifies an optional unique ID for a MIME entity.
    /// </summary>
    private edM contentId = new edM();

    /// <summary>
    /// Specifies an optional (absolute or relative) URI that refers to the content of the body part.
    /// </summary>
    private edM contentLocation = new edM();

    private edM contentType = new edM();

    private edM attachmentName = new edM();
    private edM fileName = new edM();
    private edM contentTransferEncoding = new edM();
    /// <summary>
    /// Starts at -1 until z or FF sets it. Only the value 2 selects Base64 in EncodeContent, V()
    /// and BuildHeaders; any other value takes the raw copy path, and the header then says binary.
    /// </summary>
    private int transferEncodingKind = -1;
    private edM digestAlgorithm = new edM();
    private edM signatureTransform = new edM();
    private edM encryptionType = new edM();
    private bool flagged = false;
    private edM tempPath = new edM();
    private BxJ content = null;
    private BxJ encryptedContent = null;
    private BxJ encodedContent = null;
    private BSi inputStream = null;
    /// <summary>
    /// When FR sets this to false, uJ returns at once and leaves inputStream open and referenced.
    /// </summary>
    private bool closeInputStream = true;

    private BSi tempStream = null;

    private bool signEnabled = false;
    private bool encryptEnabled = true;
    private bool overrideFlag = false;
    private edM contentFile = new edM();
    /// <summary>
    /// Cached header block written by BuildHeaders, which fills it only while its n() is zero.
    /// M(string) calls its k() each time the content type is set.
    /// </summary>
    private edM headerBytes = new edM();
    /// <summary>
    /// Cursor for the byte reader n(). Positions below the header length index headerBytes, and
    /// later positions come from bodyStream.
    /// </summary>
    private long readPosition = 0;
    private BSi bodyStream = null;
    private edM spare = new edM();
    /// <summary>
    /// Lets j run its setup once, so repeated calls keep the first temp path and content.
    /// </summary>
    private bool initialized = false;
    private bool quoteParameters = true;

    /// <summary>
    /// Defaults: n(0) picks the content-only signature transform, encryption type is content-only,
    /// and the digest is sha256.
    /// </summary>
    public Btr()
    {

      n(0);

      encryptionType.E("http://docs.oasis-open.org/wss/oasis-wss-SwAProfile-1.1#Attachment-Content-Only");

      digestAlgorithm.E("sha256");

    }

    public Btr(string file)
      : this()
    {
      contentFile.E(file);
    }

    /// <summary>
    /// If the constructor was given a file, content is built from that file name and then B is
    /// called with the temp path. Otherwise an empty buffer is created at the temp path. Later
    /// calls do nothing, even with a different path.
    /// </summary>
    public void j(string path)
    {
      if (initialized)
        return;

      initialized = true;

      tempPath.E(path);

      if (contentFile.n() > 0)
      {
        content = new BxJ(contentFile.ToString());
        content.B(tempPath.j());
      }
      else
      {
        content = new BxJ(tempPath.j(), "");
      }
    }

    public void F(bool value)
    {
      quoteParameters = value;
    }

    public void w(edM target)
    {
      target.ag(description);
    }

    public void q(edM target)
    {
      target.ag(disposition);
    }

    public void X(edM target)
    {
      target.ag(contentLocation);
    }

    public void k(edM target)
    {
      target.ag(contentId);
    }

    public void D(string value)
    {
      contentId.E(value);
    }

    public void a(edM target)
    {
      target.ag(contentType);
    }

    public void M(string value)
    {

      contentType.E(value);

      headerBytes.k();

    }

    /// <summary>
    /// Uses inputStream when one is set, so stored content is ignored in that case. Only the
    /// stored-content branch wraps IOException in ewr.
    /// </summary>
    public void Y(edB target)
    {
      if (inputStream != null)
      {
        BxP.t(inputStream, target);
      }
      else
      {
        try
        {
          D().R(target);
        }
        catch (System.IO.IOException exc)
        {
          throw new ewr(exc);
        }
      }
    }

    public void S(byte[] buffer, int offset, int count)
    {

      // Passing false skips EncodeContent, so these bytes go straight into the encoded buffer; V()
      // can later decode them back into content.
      BxJ encoded = GetEncodedContent(false);
      encoded.M().WQ(buffer, offset, count);

    }

    /// <summary>
    /// If ewa.lP(id) holds, this reports a match without looking at contentId. Both sides get angle
    /// brackets only when they lack a leading "&lt;". For example, own "part1" and id
    /// "&lt;part1&gt;" both become "&lt;part1&gt;" and are compared.
    /// </summary>
    public bool R(string id)
    {
      if (ewa.lP(id))
      {
        return true;
      }

      string own = contentId.j();

      if (!own.StartsWith("<", StringComparison.Ordinal))
      {
        own = "<" + own + ">";
      }

      if (!id.StartsWith("<", StringComparison.Ordinal))
      {
        id = "<" + id + ">";
      }

      // This is a case-insensitive compare, which is what the IETF specifications mandate.
      return ewa.UT(own, id);

    }

    /// <summary>
    /// Writes each header only when its value is non-empty, in the order Description, Disposition,
    /// ID, Location, Type, each ending with ewo.ved. Description and Location pass through eLh.t
    /// first. BuildHeaders and the complete-transform digest in i both use this output.
    /// </summary>
    public void V(edM target)
    {
      edM desc = new edM();
      this.w(desc);
      desc.E(eLh.t(desc.j()));

      if (desc.n() > 0)
      {
        target.M("Content-Description: ");
        target.a(desc.Y());
        target.a(ewo.ved);
      }

      edM disp = new edM();
      this.q(disp);

      if (disp.n() > 0)
      {
        target.M("Content-Disposition: ");
        target.a(disp.Y());
        target.a(ewo.ved);
      }

      edM id = new edM();
      k(id);
      edM location, type;
      if (id.n() > 0)
      {
        // Specs say that cids must be in <>'s.  Force that to be true.
        if (!id.aS("<") && !id.ax(">"))
        {
          edM wrapped = new edM();
          wrapped.M("<");
          wrapped.M(id.j());
          wrapped.M(">");
          id.ag(wrapped);
        }

        target.M("Content-ID: ");
        target.a(id.Y());
        target.a(ewo.ved);
      }

      location = new edM();
      X(location);

      if (location.n() > 0)
      {
        location.E(eLh.t(location.j()));
        target.M("Content-Location: ");
        target.a(location.Y());
        target.a(ewo.ved);
      }

      type = new edM();
      a(type);

      if (type.n() > 0)
      {
        target.M("Content-Type: ");
        target.a(type.Y());
        target.a(ewo.ved);
      }

    }

    public bool u()
    {
      return flagged;
    }

    public void E(bool value)
    {
      flagged = value;
    }

    public void u(string algorithm)
    {
      digestAlgorithm.E(algorithm);
    }

    public void o(string transform)
    {
      signatureTransform.E(transform);
    }

    public string Y()
    {
      return signatureTransform.j();
    }

    /// <summary>
    /// Only kind 1 selects the complete transform, which makes i hash the header block before the
    /// body. Kind 0 and every other value select the content-only transform.
    /// </summary>
    public void n(int kind)
    {
      switch (kind)
      {
        case 0:
          signatureTransform.E("http://docs.oasis-open.org/wss/oasis-wss-SwAProfile-1.1#Attachment-Content-Signature-Transform");
          break;
        case 1:
          signatureTransform.E("http://docs.oasis-open.org/wss/oasis-wss-SwAProfile-1.1#Attachment-Complete-Signature-Transform");
          break;
        default:
          signatureTransform.E("http://docs.oasis-open.org/wss/oasis-wss-SwAProfile-1.1#Attachment-Content-Signature-Transform");
          break;
      }
    }

    public void S(string type)
    {
      encryptionType.E(type);
    }

    /// <summary>
    /// Gets the content of the attachment as a stream.  XML content is replaced
    /// by its exclusive canonical form.
    /// </summary>
    /// <param name="reload">If true, content held in the input stream is loaded first when needed</param>
    /// <param name="canonicalTarget">Holds the canonical content when <paramref name="separate"/> is true</param>
    /// <param name="xmlBuffer">Receives the original XML content</param>
    /// <param name="separate">If true, the canonical content is kept apart from the stored content</param>
    /// <returns>The content of the attachment</returns>
    public BSi S(bool reload, BxJ canonicalTarget, edB xmlBuffer, bool separate)
    {

      BSi result = null;

      // D() creates the content buffer if it is missing, so the reload check below can call
      // content.S() on it.
      BxJ stored = D();

      if (reload)
      {
        if (uG() != null && content.S())
        {
          LoadContentFromInput();
        }
      }

      result = stored.z();
      stored.n();

      // XML bodies are read fully into xmlBuffer and converted to exclusive canonical form.
      // Without separate, the canonical bytes replace stored content, so later reads and
      // encryption see the canonical form. With separate, they go into canonicalTarget and stored
      // content is left as it was.
      if (Fp(contentType.j()))
      {
        BxP.t(result, xmlBuffer);
        string canonical = BxP.E(xmlBuffer.t(), "", "http://www.w3.org/2001/10/xml-exc-c14n#", "");
        if (separate)
        {
          stored.n();
          canonicalTarget.i(ewa.BU(canonical));
          canonicalTarget.n();
          result = canonicalTarget.z();
        }
        else
        {
          stored.i(ewa.BU(canonical));
          stored.n();
          result = stored.z();
        }
      }

      return result;

    }

    /// <summary>
    /// Returns false if the hash cannot be created or fed, or if hashing fails; digest is set only
    /// on success. includeHeaders both builds the header cache and asks S to load input-stream
    /// content first. xmlDigest receives a second hash, taken over the original XML bytes, only for
    /// XML content.
    /// </summary>
    public bool i(edM digest, bool includeHeaders, edM xmlDigest, bool separateCanonical)
    {

      if (includeHeaders)
      {
        this.BuildHeaders();
      }

      BxJ canonicalContent = new BxJ(tempPath.j(), "");
      edB xmlBuffer = new edB();

      BSi input = S(includeHeaders, canonicalContent, xmlBuffer, separateCanonical);
      System.Security.Cryptography.HashAlgorithm hash = null;
      System.Security.Cryptography.HashAlgorithm xmlHash = null;

      try
      {
        hash = JzP.F(digestAlgorithm.j());
        if (xmlBuffer.j() > 0)
        {
          xmlHash = JzP.F(digestAlgorithm.j());
        }

        // For the complete transform, the header text plus ewY.c is fed into both hashes before
        // the body. ComputeHash below then continues from that state and finishes the hash.
        if (signatureTransform.aW("http://docs.oasis-open.org/wss/oasis-wss-SwAProfile-1.1#Attachment-Complete-Signature-Transform"))
        {
          edM headers = new edM();

          V(headers);

          byte[] headerData = headers.Y();
          hash.TransformBlock(headerData, 0, headerData.Length, null, 0);
          hash.TransformBlock(ewY.c, 0, ewY.c.Length, null, 0);

          if (xmlHash != null)
          {
            xmlHash.TransformBlock(headerData, 0, headerData.Length, null, 0);
            xmlHash.TransformBlock(ewY.c, 0, ewY.c.Length, null, 0);
          }
        }
      }
      catch (System.Security.Cryptography.CryptographicException)
      {
        return false;
      }

      byte[] hashValue;
      byte[] xmlHashValue = null;
      try
      {
        hashValue = hash.ComputeHash(input);

        if (xmlHash != null)
        {
          xmlHashValue = xmlHash.ComputeHash(xmlBuffer.V());
        }

      }
      catch (Exception)
      {
        return false;
      }
      digest.B(hashValue);

      if (xmlHash != null && xmlDigest != null)
      {
        xmlDigest.B(xmlHashValue);
      }

      return true;

    }

    /// <summary>
    /// Copies fields from a parsed entity. Location and Description are matched by exact,
    /// case-sensitive header name. If a name repeats, the last occurrence wins.
    /// </summary>
    public void z(exv entity)
    {
      contentType.E(entity.F());
      contentId.E(entity.a());
      disposition.E(entity.S());
      int index = 0;
      while (index < entity.n().Count)
      {
        etz header = (etz)entity.n()[index];
        if (header.j().Equals("Content-Location"))
        {
          contentLocation.E(header.Y());
        }
        else if (header.j().Equals("Content-Description"))
        {
          description.E(header.Y());
        }
        index++;
      }
      contentTransferEncoding.E(entity.M());
      transferEncodingKind = entity.z();
      attachmentName.E(entity.ci());
      this.fileName.E(entity.UO());
    }

    public void Fj(edM target)
    {
      target.ag(contentTransferEncoding);
    }

    public void FF(int kind)
    {
      transferEncodingKind = kind;
    }

    public BxJ D()
    {

      if (content == null)
      {
        content = new BxJ(tempPath.j(), "");
      }

      return content;

    }

    /// <summary>
    /// Assigns the entire contents of one <see cref="alviVia.BxJ">BxJ object</see> to this attachment.
    /// Any previously held content that is a different object is closed and destroyed.
    /// </summary>
    /// <param name="newContent">A <see cref="alviVia.BxJ">BxJ object</see> containing the new
    /// attachment content</param>
    public void Fw(BxJ newContent)
    {

      // Reassigning the same object does not close it, so callers may pass back the current
      // buffer.
      if (content != null && !(content == newContent))
      {

        // content is no longer referenced - close and destroy it.
        content.E();
      }

      content = newContent;

    }

    /// <summary>
    /// Reads the whole input stream into memory before handing it to content, so memory use grows
    /// with the size of the attachment.
    /// </summary>
    private void LoadContentFromInput()
    {

      edB buffer = new edB();
      BxP.t(uG(), buffer);
      content.i(buffer.V());

    }

    private BxJ GetEncryptedContent()
    {

      if (encryptedContent == null)
      {
        encryptedContent = new BxJ(tempPath.j(), "");
      }

      return encryptedContent;

    }

    /// <summary>
    /// Prefers encryptedContent when its S() is false and plain content otherwise, loading the
    /// input stream first if content still reports S(). The Base64 path hands streams to the coder
    /// and calls UG. Any other kind copies the source in 4096-byte chunks.
    /// </summary>
    private void EncodeContent()
    {

      BSi source = null;
      BxJ encrypted = GetEncryptedContent();

      if (!encrypted.S())
      {
        encrypted.n();
        source = encrypted.z();
      }

      if (source == null)
      {
        if (uG() != null && D().S())
        {
          LoadContentFromInput();
        }
        content.n();
        source = content.z();
      }

      BSi output = this.encodedContent.M();
      this.encodedContent.i();

      eLw coder = new eLw(null, new object());
      if (transferEncodingKind == 2)
      { // Base64

        coder.o(source);
        coder.C(output);
        coder.M(1);
        coder.UG();

      }
      else
      {

        coder.o(source);
        coder.C(output);

        byte[] buffer = new byte[4096];
        int read;
        while ((read = source.TJ(buffer)) > 0)
        {
          output.WQ(buffer, 0, read);
        }
      }

    }

    /// <summary>
    /// The reverse of EncodeContent: reads encodedContent back into content, using Ud for Base64
    /// and a raw chunked copy otherwise. The output stream is taken before content.i() is called.
    /// </summary>
    public void V()
    {

      this.encodedContent.n();
      BSi source = this.encodedContent.z();
      BSi output = D().M();
      content.i();

      eLw coder = new eLw(null, new object());
      if (transferEncodingKind == 2)
      { // Base64

        coder.o(source);
        coder.C(output);
        coder.M(1);
        coder.Ud();

      }
      else
      {
        coder.o(source);
        coder.C(output);

        byte[] buffer = new byte[4096];
        int read;
        while ((read = source.TJ(buffer)) > 0)
        {
          output.WQ(buffer, 0, read);
        }
      }
    }

    /// <summary>
    /// Runs only when a name or filename exists; otherwise the disposition stays as it was. With
    /// name "a.txt", filename "b.txt" and quoting on, the result is: attachment; name="a.txt";
    /// filename="b.txt". With quoting off, the quotes are dropped.
    /// </summary>
    private void BuildDisposition()
    {
      if (attachmentName.n() > 0 || fileName.n() > 0)
      {
        disposition.E("attachment");
        if (attachmentName.n() > 0)
        {
          if (quoteParameters)
          {
            disposition.M("; name=\"" + attachmentName.j() + "\"");
          }
          else
          {
            disposition.M("; name=" + attachmentName.j());
          }
        }
        if (fileName.n() > 0)
        {
          if (quoteParameters)
          {
            disposition.M("; filename=\"" + fileName.j() + "\"");
          }
          else
          {
            disposition.M("; filename=" + fileName.j());
          }
        }
      }
    }

    /// <summary>
    /// Builds the block only while the cache is empty, so later changes to the fields are not seen
    /// until headerBytes is cleared. The two trailing ewo.ved values end the header section.
    /// </summary>
    private void BuildHeaders()
    {
      if (headerBytes.n() == 0)
      {
        BuildDisposition();
        V(headerBytes);
        headerBytes.a(ewa.BU("Content-Transfer-Encoding: "));

        if (transferEncodingKind == 2)
        { // Base64
          headerBytes.a(ewa.BU("base64"));
        }
        else
        { // Binary
          headerBytes.a(ewa.BU("binary"));
        }

        headerBytes.a(ewo.ved);
        headerBytes.a(ewo.ved);
      }
    }

    /// <summary>
    /// With encodeIfEmpty, encoding happens only when the encoded buffer reports S(). Bytes already
    /// written through S(byte[],int,int) are then served as they are.
    /// </summary>
    private BxJ GetEncodedContent(bool encodeIfEmpty)
    {

      if (encodedContent == null)
      {
        encodedContent = new BxJ(tempPath.j(), "");
      }

      if (encodeIfEmpty && encodedContent.S())
      {
        this.EncodeContent();
      }

      return encodedContent;

    }

    /// <summary>
    /// Writes the cached headers, then the encoded body in 4096-byte chunks. Afterwards it calls
    /// E() on the encoded buffer while the field still refers to it.
    /// </summary>
    public void Fq(BSi output)
    {

      BuildHeaders();
      output.vK(headerBytes.Y());

      BxJ encoded = GetEncodedContent(true);

      byte[] buffer = new byte[4096];
      encoded.n();
      BSi source = encoded.z();

      int read;
      while ((read = source.TJ(buffer)) > 0)
      {
        output.WQ(buffer, 0, read);
      }

      // Release our temporary file
      encoded.E();

    }

    /// <summary>
    /// Returns one value per call. Header bytes come first, as values from 0 to 255. For example,
    /// with a 40-byte header, calls at positions 0 to 39 return header bytes, and the call at
    /// position 40 opens the encoded body stream. After that, values come from bodyStream.vW(), or
    /// -1 if no body stream was opened.
    /// </summary>
    public int n()
    {

      BuildHeaders();

      if (readPosition >= 0 && readPosition < headerBytes.n())
      {
        int value = headerBytes.Y()[(int)readPosition];
        readPosition++;
        return value;
      }

      if (readPosition == headerBytes.n())
      {
        BxJ encoded = GetEncodedContent(true);
        encoded.n();
        bodyStream = encoded.z();
      }

      readPosition++;
      if (bodyStream != null)
        return bodyStream.vW();
      else
        return -1;

    }

    /// <summary>
    /// Closes any previous encryptedContent, then treats the current content as encrypted data and
    /// decrypts it into a new buffer. If decryption fails, that buffer is closed and the error is
    /// wrapped in ewr.
    /// </summary>
    public void C(edw cipher, string algorithm, edM info)
    {

      if (encryptedContent != null)
      {

        // encryptedContent is no longer referenced - close and destroy it.
        encryptedContent.E();

      }


      encryptedContent = content;
      encryptedContent.n();

      // Extract new content from the input stream.
      BxJ decrypted = new BxJ(tempPath.j(), "");

      try
      {
        BxP.j(encryptedContent.z(), decrypted.M(), algorithm, cipher);
      }
      catch (Exception e)
      {
        decrypted.E();
        throw new ewr(e);
      }

      // Read in and parse the headers of extracted content.

      if (encryptionType.aW("http://docs.oasis-open.org/wss/oasis-wss-SwAProfile-1.1#Attachment-Complete"))
      {
        decrypted.n();

        try
        {

          exo reader = new exo(decrypted.z(), ewo.k);
          reader.k(false);
          reader.g(ewo.k);

          // Read this mime entity's full headers
          byte[] headers = reader.H();
          ewv parsed = new ewv(false);

          if (headers == null || !BxP.Bl(this, headers, parsed))
          {
            throw new ewr(1224, "Cannot parse the decrypted attachment heaaders.");
          }

          try
          {

            BxJ saved = this.encodedContent;
            this.encodedContent = new BxJ(tempPath.j(), "");

            BxM.Y(this, reader, info);

            content = this.encodedContent;
            this.encodedContent = saved;

          }
          catch (System.IO.IOException)
          {
            throw new ewr(1224, "Cannot parse the decrypted attachment content.");
          }

        }
        finally
        {
          decrypted.E();
        }

      }
      else
      {
        content = decrypted;
      }

    }

    /// <summary>
    /// Encrypts the current content, loading the input stream first when needed, and writes the
    /// result into encryptedContent; content itself is unchanged.
    /// </summary>
    public void S(edw cipher, string algorithm)
    {

      if (uG() != null && content.S())
      {
        LoadContentFromInput();
      }

      content.n();

      BSi source = content.z();

      BSi output = GetEncryptedContent().M();

      BxP.D(source, output, algorithm, cipher);

    }


    public bool uW()
    {
      return signEnabled;
    }

    public void FX(bool value)
    {
      signEnabled = value;
    }

    public bool uu()
    {
      return encryptEnabled;
    }

    public void Fh(bool value)
    {
      overrideFlag = value;
    }

    public BSi uG()
    {
      return inputStream;
    }

    public void Fk(BSi stream)
    {
      inputStream = stream;
    }

    public void FD(byte[] data)
    {
      D().i(data);
    }

    public void FG(edB data)
    {
      D().R(data);
    }

    /// <summary>
    /// Clears inputStream after trying to close it, even if vQ throws an IOException, so uG then
    /// returns null and Y falls back to stored content.
    /// </summary>
    public void uJ()
    {

      if (!closeInputStream)
        return;

      if (inputStream != null)
      {
        try
        {
          inputStream.vQ();
        }
        catch (System.IO.IOException)
        {
        }
        inputStream = null;
      }

    }

    public override string ToString()
    {
      return contentId.j() + ":" + contentType.j();
    }

    /// <summary>
    /// Calls E() on every buffer that exists, then releases the input stream through uJ, which
    /// respects closeInputStream.
    /// </summary>
    public void uf()
    {

      if (content != null)
      {
        content.E();
      }

      if (encryptedContent != null)
      {
        encryptedContent.E();
      }

      if (encodedContent != null)
      {
        encodedContent.E();
      }

      this.uJ();

    }

    public void Fa(edM target)
    {
      target.ag(attachmentName);
    }

    public void FM(string value)
    {
      attachmentName.E(value);
    }

    public void FY(edM target)
    {
      target.ag(fileName);
    }

    public void FT(string value)
    {
      fileName.E(value);
    }

    /// <summary>
    /// Uses the same ewa.UT comparison as the content-ID match, against exactly the two types
    /// "text/xml" and "application/xml".
    /// </summary>
    public static bool Fp(string type)
    {
      return (ewa.UT(type, "text/xml") || ewa.UT(type, "application/xml"));
    }

    public void FR(bool value)
    {
      closeInputStream = value;
    }


  }

}
