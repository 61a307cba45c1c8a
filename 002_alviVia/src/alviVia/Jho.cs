/*
 * Decrypts an S/MIME enveloped message as a stream. S takes the raw input: it strips PEM armour,
 * or checks the first 512 bytes for Base64, decodes as needed and feeds the result to the parser
 * rP, keeping any unconsumed bytes for the next call. Encrypted content arrives through cK. Its
 * first call runs InitDecryptor, which picks the matching recipient entry, unwraps the content key
 * with the certificate's RSA private key and builds a symmetric decryptor. CBC-style data is
 * decrypted in chunks with the last block held back, while AES-GCM data is buffered whole and
 * checked at the end. Nl, or its async form NN, must run last to flush everything and write the
 * final plaintext.
 */
using System;
namespace alviVia {
internal sealed class Jho : oN {
  
  /// <summary>
  /// Content-encryption OID read from the message in InitDecryptor; stays null until cK has run
  /// once.
  /// </summary>
  private string contentAlgorithm;
  
  private string recipientCertData;
  
  /// <summary>
  /// Name that av.S gives for the key-encryption OID of the matched recipient, set in
  /// InitDecryptor.
  /// </summary>
  private string keyAlgorithm;
  
  private JSf events;

  private JSC logger;

  /// <summary>
  /// Candidate certificates. The constructor's certificate comes first and Y appends more;
  /// InitDecryptor reads the list on the first cK call, so Y must be called before then.
  /// </summary>
  private Joi certificates = new Joi();
  
  private JSS output = null;
  
  private rP parser = null;
  
  /// <summary>
  /// Created lazily by InitDecryptor. Its being null is what marks the first cK call.
  /// </summary>
  private System.Security.Cryptography.ICryptoTransform decryptor = null;
  
  /// <summary>
  /// Maps directory attribute OIDs (emailAddress, commonName, country and so on) to short names,
  /// filled by the constructor.
  /// </summary>
  protected internal System.Collections.Hashtable v = new System.Collections.Hashtable();
  
  /// <summary>
  /// Number of valid bytes in pendingBlock. It lies between 1 and InputBlockSize after the first
  /// DecryptBlocks call, and is 0 before that.
  /// </summary>
  private int pendingCount = 0;
  
  /// <summary>
  /// Ciphertext held back from TransformBlock so that TransformFinalBlock can remove PKCS7 padding
  /// at the end; sized to InputBlockSize in InitDecryptor.
  /// </summary>
  private byte[] pendingBlock = null;
  
  /// <summary>
  /// Parser input left unconsumed by the previous S call; it is prefixed to the next input.
  /// </summary>
  private byte[] unparsed = new byte[0];
  
  /// <summary>
  /// Bytes held in buffer that have not yet been decrypted.
  /// </summary>
  private int bufferedCount = 0;

  /// <summary>
  /// Collects small non-GCM inputs in cK until 64 KiB accumulates, so decryption runs on larger
  /// chunks.
  /// </summary>
  private byte[] buffer = new byte[65536];

  /// <summary>
  /// True until S has decided whether the input is Base64, which it does once per instance.
  /// </summary>
  private bool detectEncoding = true;

  /// <summary>
  /// Holds input until 512 bytes are available for Base64 detection; set to null once used.
  /// </summary>
  private Jqz detectBuffer = new Jqz();

  private Jhz base64Decoder = null;

  private JSP pemReader = new JSP();

  private string recipientCertText = "";


  /// <summary>
  /// When set, a failed PKCS#1 v1.5 key unwrap is replaced by a generated key instead of throwing
  /// (see InitDecryptor).
  /// </summary>
  private bool randomKeyOnFailure = true;

  /// <summary>
  /// Set when that replacement key was used; Nl and NN then ignore final-block errors.
  /// </summary>
  private bool usedRandomKey = false;

  /// <summary>
  /// When set, InitDecryptor rejects recipients whose key was not wrapped with RSAES-OAEP.
  /// </summary>
  private bool requireOaep = false;

  private Jqz blockBuffer = new Jqz();

  /// <summary>
  /// Content key size in bits, e.g. a 32-byte key gives 256; set after the key is unwrapped.
  /// </summary>
  private int keyBits = 0;

  private bool isGcm = false;

  /// <summary>
  /// Created only for GCM; collects all ciphertext, because authentication and decryption happen in
  /// one final call.
  /// </summary>
  private Jqz gcmBuffer = null;

  /// <summary>
  /// Requires a certificate for which Yb() is true, plus at least one way to identify the
  /// recipient: certData, certText or a non-empty serial. Otherwise it throws code 10222 or 10201.
  /// </summary>
  internal Jho(JSf owner, JSS target, No cert, string certData, string certText) {
    events = owner;
    output = target;
    certificates.Clear();
    certificates.Add(cert);
    // The parser is given this instance.
    parser = new rP(this);

    recipientCertData = certData;

    recipientCertText = certText;

    randomKeyOnFailure = true;
    this.usedRandomKey = false;

    Jq.l(this.v, "1.2.840.113549.1.9.1", "E");
    Jq.l(this.v, "2.5.4.3", "CN");
    Jq.l(this.v, "2.5.4.6", "C");
    Jq.l(this.v, "2.5.4.7", "L");
    Jq.l(this.v, "2.5.4.8", "S");
    Jq.l(this.v, "2.5.4.9", "STREET");
    Jq.l(this.v, "2.5.4.10", "O");
    Jq.l(this.v, "2.5.4.11", "OU");
    Jq.l(this.v, "2.5.4.12", "T");
    Jq.l(this.v, "2.5.4.17", "PostalCode");


    if (cert == null || !cert.Yb()) {
      throw new Jqo(10222, "No digital id was specified.");
    }
    string serial = cert.oc();



    if ((certData == null || certData.Length == 0) && (certText == null || certText.Length == 0) && (serial == null || serial.Length == 0)) {
      throw new Jqo(10201, "No recipient info could be matched with this certificate.  Please select another certificate or set the RecipientCert configuration.");
    }
  }

  /// <summary>
  /// Adds another candidate certificate for recipient matching.
  /// </summary>
  public void Y(No cert) {
    certificates.Add(cert);
  }

  public string NA() {
    return contentAlgorithm;
  }

  public string NW() {
    return keyAlgorithm;
  }

  /// <summary>
  /// Changing the setting also clears usedRandomKey.
  /// </summary>
  public void R(bool enable) {
    randomKeyOnFailure = enable;
    usedRandomKey = false;
  }

  public bool NQ() {
    return usedRandomKey;
  }

  public void X(bool require) {
    requireOaep = require;
  }

  public void B(JSC log) {
    logger = log;
  }

  public int NK() {
    return keyBits;
  }

  /// <summary>
  /// Returns how many bytes the caller may treat as consumed. While input is still being gathered
  /// for Base64 detection this is 0, even though the bytes are kept internally.
  /// </summary>
  public int S(byte[] data, int offset, int count) {
    // If the PEM reader handles the chunk, its decoded output replaces data, offset and count.
    if (pemReader.j(data, offset, count)) {

      data = pemReader.R();
      offset = pemReader.i();
      count = pemReader.H();
      
      if (count == 0)

        return 0;

      if (pemReader.D()) Log(logger, 1, "INFO", "Input message PEM encoded");



      // PEM-encoded input skips Base64 detection and goes straight to a Base64 decoder, created
      // once.
      if (base64Decoder == null && pemReader.D()) {
        detectEncoding = false;
        base64Decoder = new Jhz();
      }
    }

    if (detectEncoding) {
      if (detectBuffer != null) {
        detectBuffer.k(data, offset, offset + count);
        
        // Below 512 bytes the check is put off. Nl and NN later force a decision on shorter input
        // by setting detectBuffer to null first.
        if (detectBuffer.D() < 512)
          return 0;

        data = detectBuffer.H();
        
        offset = 0;
        
        count = data.Length;
        detectBuffer = null;
      }

      if (Jhr.a(data, offset, count)) {

        Log(logger, 1, "INFO", "Input message Base64 encoded");
        base64Decoder = new Jhz();
      }
      detectEncoding = false;
    }

    if (base64Decoder != null) {

      data = base64Decoder.E(data, offset, count);
      offset = 0;
      count = data.Length;
    }

    // Joins the leftover bytes with the new data. For example, 10 leftover bytes plus 100 new ones
    // give 110; if parser.x consumes 90, then 20 are kept for the next call.
    byte[] combined = new byte[unparsed.Length + count];
    
    System.Array.Copy(unparsed, 0, combined, 0, unparsed.Length);
    
    System.Array.Copy(data, offset, combined, unparsed.Length, count);
    
    int consumed = parser.x(combined, 0);
    
    unparsed = new byte[combined.Length - consumed];
    
    System.Array.Copy(combined, consumed, unparsed, 0, combined.Length - consumed);
    
    return consumed;
  }

  /// <summary>
  /// Takes encrypted content bytes. On the first call it sets up the decryptor, and GCM is chosen
  /// when that decryptor is a tt.
  /// </summary>
  public async System.Threading.Tasks.Task cK(byte[] data, int offset, int count) {
    if (decryptor == null) {
      InitDecryptor();
      isGcm = decryptor is tt;
      if (isGcm) gcmBuffer = new Jqz();
    }

    if (isGcm) {
      BufferGcm(data, offset, count);
    }
    else {
      // Example: with 65000 bytes buffered and 600 arriving, 65600 >= 65536, so all 65600 bytes
      // are decrypted now and the buffer is emptied. With 600 buffered, the new bytes are simply
      // appended.
      if (bufferedCount + count >= buffer.Length) {
        byte[] joined = new byte[bufferedCount + count];
        
        System.Array.Copy(buffer, 0, joined, 0, bufferedCount);
        
        System.Array.Copy(data, offset, joined, bufferedCount, count);
        
        await DecryptBlocksAsync(joined, 0, joined.Length);
        
        bufferedCount = 0;
        
        joined = null;
      }
      else {
        System.Array.Copy(data, offset, buffer, bufferedCount, count);
        bufferedCount = bufferedCount + count;
      }
    }
  }

  private void BufferGcm(byte[] data, int offset, int count) {
    gcmBuffer.k(data, offset, offset + count);
  }

  /// <summary>
  /// Async twin of FinishGcm; the two differ only in awaiting output.bf instead of calling
  /// output.bx.
  /// </summary>
  private async System.Threading.Tasks.Task FinishGcmAsync() {
    vv envelope = (vv)parser.gon.v;
    
    byte[] nonce = ((vL)envelope.U.j.R).W.s;
    
    byte[] tag = envelope.gom.s;

    Jqz authAttributes = new Jqz();

    if (envelope.y.j != null) {
      byte[] header = envelope.y.j;

      authAttributes.R(header);
      authAttributes.R(envelope.y.s);

      if (header.Length == 2 && header[1] == 128) {
        authAttributes.R(new byte[2]);
      }

      if (authAttributes.nn(0) == 161) authAttributes.w()[0] = 49;
    }


    try {
      if (JY.biq) {
        ((Ji.t)decryptor).A(nonce, authAttributes.H(), tag, tag.Length * 8);
      }
      else {
        ((wK.ee)decryptor).A(nonce, authAttributes.H(), tag, tag.Length * 8);
      }
    }
    catch (System.Exception exception) {
      throw new Jqo(10284, "Failed to decrypt AES-GCM encrypted data: " + Jqo.B(exception));
    }

    byte[] plain = JY.bil;

    try {
      plain = decryptor.TransformFinalBlock(gcmBuffer.w(), 0, gcmBuffer.D());
    }
    catch (System.Exception exception2) {
      throw new JSi(10220, "Unknown AES-GCM crypto error: " + Jqo.B(exception2));
    }

    await output.bf(plain, 0, plain.Length, true);
  }

  /// <summary>
  /// Completes AES-GCM by authenticating and decrypting the whole buffered ciphertext at once. The
  /// nonce comes from the GCM parameters and the tag from the parsed message, and the final
  /// plaintext goes to output with the final flag set.
  /// </summary>
  private void FinishGcm() {
    vv envelope = (vv)parser.gon.v;
    
    byte[] nonce = ((vL)envelope.U.j.R).W.s;
    
    byte[] tag = envelope.gom.s;

    Jqz authAttributes = new Jqz();

    // When authenticated attributes are present, their header and contents together form the
    // additional authenticated data.
    if (envelope.y.j != null) {
      byte[] header = envelope.y.j;

      authAttributes.R(header);
      authAttributes.R(envelope.y.s);

      // A two-byte header whose length byte is 0x80 uses BER indefinite length, so two zero bytes
      // are appended as the end-of-contents marker.
      if (header.Length == 2 && header[1] == 128) {
        authAttributes.R(new byte[2]);
      }

      // The leading tag byte 0xA1 (context tag [1]) is rewritten to 0x31 (SET), the form that CMS
      // authenticated-enveloped data authenticates.
      if (authAttributes.nn(0) == 161) authAttributes.w()[0] = 49;
    }


    try {
      // The tag length is passed in bits, e.g. a 16-byte tag gives 128. JY.biq chooses which
      // decryptor type receives these parameters.
      if (JY.biq) {
        ((Ji.t)decryptor).A(nonce, authAttributes.H(), tag, tag.Length * 8);
      }
      else {
        ((wK.ee)decryptor).A(nonce, authAttributes.H(), tag, tag.Length * 8);
      }
    }
    catch (System.Exception exception) {
      throw new Jqo(10284, "Failed to decrypt AES-GCM encrypted data: " + Jqo.B(exception));
    }

    byte[] plain = JY.bil;

    try {
      // Tag verification failures may surface here as well, and are reported as error 10220.
      plain = decryptor.TransformFinalBlock(gcmBuffer.w(), 0, gcmBuffer.D());
    }
    catch (System.Exception exception2) {
      throw new JSi(10220, "Unknown AES-GCM crypto error: " + Jqo.B(exception2));
    }

    output.bx(plain, 0, plain.Length, true);
  }

  /// <summary>
  /// Renders the issuer name held in id, normalizes both names with Na.YF, and compares them by
  /// exact string equality.
  /// </summary>
  private static bool IssuerMatches(string issuer, vt id) {
    string expected = Na.YF(Na.V(id.v.P));
    
    string actual = Na.YF(issuer);
    
    return expected.Equals(actual);
  }

  /// <summary>
  /// Runs once, on the first cK call, after the parser has produced the message object. Any failure
  /// inside is rethrown as JSi 10192, with the inner Jqo code added when there is one.
  /// </summary>
  private void InitDecryptor() {
    Log(logger, 1, "DECRYPT", "Initializing decryptor");
    
    string issuer = "";
    
    byte[] serial = null;
    
    byte[] keyId = null;

    try {
      // An explicit recipient certificate, given as data or else as text, supplies the issuer,
      // serial and key identifier to match. Otherwise at least one candidate certificate must have
      // a serial or a subject key identifier.
      if (recipientCertData != null && recipientCertData.Length > 0) {
        No recipient = new No(7, recipientCertData, "", "*");
        issuer = recipient.YQ();
        serial = JqY.UM(recipient.oc());
        keyId = recipient.Yx();
      }
      else if (recipientCertText != null && recipientCertText.Length > 0) {
        No recipient = new No(6, recipientCertText, "", "*");
        issuer = recipient.YQ();
        serial = JqY.UM(recipient.oc());
        keyId = recipient.Yx();
      }
      else {
        bool noSerial = true;
        bool noKeyId = true;
        
        for (int i = 0; i < certificates.Count; i++) {
          No candidate = (No)certificates[i];
          if (noSerial) {
            
            noSerial = JqY.bL(candidate.oc());
          }
          if (noKeyId) {
            
            noKeyId = (candidate.Yx() == null || candidate.Yx().Length == 0);
          }
        }
        
        if ((noSerial && noKeyId)) {
          
          throw new Jqo(10201, "No recipient info could be matched with this certificate.  Please select another certificate or set the RecipientCert configuration.");
        }
      }
      

      if (!(parser.gon.v is va)) {
        throw new Jqo(10193, "Data is not encrypted data!");
      }
      va envelope = (va)parser.gon.v;
      
      Y(logger, envelope, "DECRYPT");

      // Only the id-data inner content type is accepted.
      if (!envelope.U.R.t.Equals("1.2.840.113549.1.7.1")) {
        throw new Jqo(10193, "Unrecognized encrypted content type.");
      }

      contentAlgorithm = envelope.U.j.I.t;
      // Accepted content ciphers are 3DES-CBC, RC2-CBC, RC4, DES-CBC, AES-128/192/256-CBC and
      // AES-128/192/256-GCM.
      if (!contentAlgorithm.Equals("1.2.840.113549.3.7") && !contentAlgorithm.Equals("1.2.840.113549.3.2") && !contentAlgorithm.Equals("1.2.840.113549.3.4") && !contentAlgorithm.Equals("1.3.14.3.2.7") && !contentAlgorithm.Equals("2.16.840.1.101.3.4.1.2") && !contentAlgorithm.Equals("2.16.840.1.101.3.4.1.22") && !contentAlgorithm.Equals("2.16.840.1.101.3.4.1.42") && !contentAlgorithm.Equals("2.16.840.1.101.3.4.1.6") && !contentAlgorithm.Equals("2.16.840.1.101.3.4.1.26") && !contentAlgorithm.Equals("2.16.840.1.101.3.4.1.46")) {
        throw new Jqo(10194, "Unrecognized encryption algorithm.");
      }

      NJ parameters = envelope.U.j.R;

      byte[] iv = null;
      int effectiveBits = 0;

      // CBC ciphers take the IV straight from the parameters, GCM takes its nonce, and RC2 decodes
      // its parameter structure to get both the IV and the effective key bits. RC4 sets no IV.
      if (contentAlgorithm.Equals("1.2.840.113549.3.7") || contentAlgorithm.Equals("1.3.14.3.2.7") || contentAlgorithm.Equals("2.16.840.1.101.3.4.1.2") || contentAlgorithm.Equals("2.16.840.1.101.3.4.1.22") || contentAlgorithm.Equals("2.16.840.1.101.3.4.1.42")) {
        iv = parameters.s;
      }
      else if (contentAlgorithm.Equals("2.16.840.1.101.3.4.1.6") || contentAlgorithm.Equals("2.16.840.1.101.3.4.1.26") || contentAlgorithm.Equals("2.16.840.1.101.3.4.1.46")) {
        vL gcmParameters = (vL)parameters;
        iv = gcmParameters.W.s;
      }
      else if (contentAlgorithm.Equals("1.2.840.113549.3.2")) {
        byte[] encoded = parameters.L();
        vx rc2Parameters = new vx();
        rc2Parameters.F(encoded);
        iv = rc2Parameters.h.s;
        effectiveBits = rc2Parameters.a();
      }

      if ((contentAlgorithm.Equals("2.16.840.1.101.3.4.1.2") || contentAlgorithm.Equals("2.16.840.1.101.3.4.1.22") || contentAlgorithm.Equals("2.16.840.1.101.3.4.1.42")) && iv.Length != 16) {
        throw new Jqo(10192, "Length of initialization vector must be 16.");
      }

      if ((contentAlgorithm.Equals("2.16.840.1.101.3.4.1.6") || contentAlgorithm.Equals("2.16.840.1.101.3.4.1.26") || contentAlgorithm.Equals("2.16.840.1.101.3.4.1.46")) && iv.Length != 12) {
        throw new Jqo(10192, "Length of initialization vector for AES-GCM must be 12.");
      }

      // This catches the 3DES, DES and RC2 cases, which need 8-byte IVs. RC4 and every AES OID are
      // exempt from this check.
      if (!contentAlgorithm.Equals("1.2.840.113549.3.4") && !contentAlgorithm.StartsWith("2.16.840.1.101.3.4.1", System.StringComparison.Ordinal) && iv.Length != 8) {
        throw new Jqo(10192, "Length of initialization vector must be 8.");
      }

      if (envelope.n.n() == 0) {
        throw new Jqo(10192, "No RecipientInfos specified!");
      }
      vf matched = null;
      int matchedIndex = -1;
      int certIndex = -1;
      string available = "";
      // Each recipient entry is tried in order. First comes the explicit serial (the issuer is
      // checked but not required yet), then the explicit key identifier, then a search of all
      // candidate certificates. The loop stops at the first entry matched by serial with issuer,
      // by key identifier, or by certificate.
      for (int i = 0; i < envelope.n.n(); i++) {
        vf info = (vf)envelope.n.Y(i);
        
        byte[] rawSerial = info.P.W.s;
        
        byte[] subjectKeyId = info.x.s;
        
        byte[] infoSerial = new L(1, rawSerial).V();
        
        string serialText = JqY.Uh(infoSerial).ToUpper(System.Globalization.CultureInfo.InvariantCulture);
        
        string infoIssuer = Na.V(info.P.v.P);
        string[] foundIssuer = { "" };
        bool serialMatched = false;
        bool issuerMatched = false;
        bool keyIdMatched = false;
        bool certMatched = false;
        
        if (serial != null && Na.pg(infoSerial, serial)) {
          
          serialMatched = true;
          
          issuerMatched = IssuerMatches(issuer, ((vf)envelope.n.Y(i)).P);
          matchedIndex = i;
          // Serial and key-identifier matches use the last certificate in the list for the private
          // key.
          certIndex = certificates.Count - 1;

          if (issuerMatched)
            foundIssuer[0] = issuer;
        }
        else if (keyId != null && keyId.Length != 0 && o(subjectKeyId, keyId)) {

          keyIdMatched = true;
          matchedIndex = i;
          certIndex = certificates.Count - 1;
        }
        else {
          int found = FindCertificate(((vf)envelope.n.Y(i)).P, subjectKeyId, certificates, foundIssuer);
          if (!(found < 0)) {
            
            certIndex = found;
            certMatched = true;
            matchedIndex = i;
            issuer = ((No)certificates[found]).YQ();
            // The matched certificate's issuer and serial replace the explicit ones, both for
            // logging and for later iterations.
            serial = JqY.UM(((No)certificates[found]).oc());
          }
        }

        // The event fires for every entry examined, including the one that ends up matched.
        if (events != null) {
          events.cb((foundIssuer[0].Length > 0 ? foundIssuer[0] : infoIssuer), serialText, JqY.Uh(subjectKeyId).ToUpper(System.Globalization.CultureInfo.InvariantCulture), contentAlgorithm);
        }

        if (!certMatched && !serialMatched && !keyIdMatched) {
          int found = FindCertificate(((vf)envelope.n.Y(i)).P, subjectKeyId, certificates, foundIssuer);
          if (!(found < 0)) {
            
            certIndex = found;
            certMatched = true;
            matchedIndex = i;
            issuer = ((No)certificates[found]).YQ();
            serial = JqY.UM(((No)certificates[found]).oc());
          }
        }

        if (JqY.bL(foundIssuer[0])) {
          
          issuerMatched = IssuerMatches(issuer, ((vf)envelope.n.Y(i)).P);
          if (issuerMatched) foundIssuer[0] = issuer;
        }

        if (((serialMatched && issuerMatched) || keyIdMatched || certMatched)) {
          matched = (vf)envelope.n.Y(i);
          break;
        }

        // Entries that do not match are listed in the error text raised later when no entry
        // matches.
        available += ("\r\nRecipient SerialNumber: " + serialText + ";  ");
        available += ("Recipient Issuer: " + (foundIssuer[0].Length > 0 ? foundIssuer[0] : infoIssuer));
      }



      // Falls back to the last entry whose serial matched even though its issuer did not.
      if (matched == null && ((matchedIndex == -1) == false)) {
        matched = (vf)envelope.n.Y(matchedIndex);
      }

      if (matched == null) {
        string details = "This certificate cannot be used to decrypt this message. The message can be decrypted with one of the following certificates:" + available;

        if (events != null) {
          events.FireError(10201, details);
        }

        throw new Jqo(10201, "This certificate cannot be used to decrypt this message. Check the error event for more detailed information.");
      }
      Log(logger, 1, "DECRYPT", "RecipientInfo " + matchedIndex.ToString() + " Matched");
      Log(logger, 1, "DECRYPT", "Matched Issuer      : " + Na.YF(issuer));
      Log(logger, 1, "DECRYPT", "Matched SerialNumber: " + JqY.Uh(serial));
      Log(logger, 1, "DECRYPT", "Encryption algorithm: " + contentAlgorithm + " (" + Na.YR(contentAlgorithm) + ")");
      Log(logger, 3, "DECRYPT", "EncryptedKey        : (" + matched.b.s.Length.ToString() + " bytes) " + JqY.Uh(matched.b.s));

      byte[] encryptedKey = matched.b.s;

      No keyCert = (No)certificates[certIndex];
      byte[] contentKey = null;

      keyAlgorithm = av.S(matched.X.I.t);
      bool oaep;
      // rsaEncryption means PKCS#1 v1.5 padding and RSAES-OAEP means OAEP. Any other
      // key-encryption OID is rejected.
      if (matched.X.I.t.Equals("1.2.840.113549.1.1.1")) {
        oaep = false;
      }
      else if (matched.X.I.t.Equals("1.2.840.113549.1.1.7")) {
        oaep = true;
      }
      else {
        throw new Jqo(10194, "Unrecognized secret key encryption algorithm (OID: " + matched.X.I.t + "). Please use RSA.");
      }
      object privateKey = null;
      // The source of the private key depends on oY(). Outside value 3, Na.R is tried first and
      // Na.q is the fallback if it throws.
      if (keyCert.oY() == 3) {
        
        privateKey = Na.j(keyCert);
      }
      else {
        try {
          
          privateKey = Na.R(keyCert);
        }
        catch (System.Exception) {
          
          privateKey = Na.q(keyCert, true);
        }
      }

      byte[] label = null;
      string hashAlgorithm = null;
      string mgfHashAlgorithm = null;

      // OAEP hash, mask-generation hash and label are used only when present in the parameters;
      // otherwise they stay null.
      if (oaep) {
        vi oaepParameters = (vi)matched.X.R;
        if (oaepParameters != null) {
          if (oaepParameters.h != null) {
            hashAlgorithm = av.i(oaepParameters.h.I.t);
          }

          if (oaepParameters.W != null) {
            mgfHashAlgorithm = av.i(oaepParameters.W.s.I.t);
          }

          if (oaepParameters.Y != null && oaepParameters.Y.R != null && oaepParameters.Y.R.s != null) {
            label = oaepParameters.Y.R.s;
          }
        }
      }
      else if (requireOaep) {
        throw new Jqo(10192, "S/MIME message was not encrypted with RSAES-OAEP.");
      }

      try {
        xe cryptoApi = null;
        // When the RSA parameters have no private exponent, unwrapping goes through the
        // certificate's native handle via xe. This is possible only when JY.H() holds and the
        // handle is non-zero.
        if (keyCert.oY() == 1 && (((System.Security.Cryptography.RSAParameters)privateKey).D == null || ((System.Security.Cryptography.RSAParameters)privateKey).D.Length == 0)) {
          if (JY.H() && keyCert.ok() != System.IntPtr.Zero) {
            IntPtr handle = keyCert.ok();
            cryptoApi = new xe();
            cryptoApi.B(handle);
            contentKey = cryptoApi.d(encryptedKey, oaep, label, hashAlgorithm, hashAlgorithm);
          } else {
            throw new Jqo(10192, "Unable to decrypt data (No private keys)");
          }
        } else {
          contentKey = dL.o(privateKey, encryptedKey, oaep, label, hashAlgorithm, mgfHashAlgorithm);
        }

        keyBits = contentKey.Length * 8;
        Log(logger, 3, "DECRYPT", "Decrypted secret key: (" + contentKey.Length.ToString() + " bytes)");
      }
      catch (System.Exception exception) {
        // For PKCS#1 v1.5 with the option on, the unwrap error is swallowed. A key of the cipher's
        // size is filled by dL.rr instead, e.g. 128 bits gives 16 bytes, and usedRandomKey is set.
        // A negative size from av.a rethrows.
        if (!oaep && randomKeyOnFailure) {
          int keySize = av.a(contentAlgorithm);
          if (keySize < 0)
            throw exception;
          contentKey = new byte[keySize / 8];
          dL.rr(contentKey);
          usedRandomKey = true;
        }
        else {
          throw exception;
        }
      }

      System.Security.Cryptography.SymmetricAlgorithm algorithm = null;
      bool gcm = false;

      if (contentAlgorithm.Equals("1.2.840.113549.3.7")) {
        algorithm = dL.n("3des");
      }
      else if (contentAlgorithm.Equals("1.2.840.113549.3.2")) {
        algorithm = dL.n("rc2");
      }
      else if (contentAlgorithm.Equals("1.3.14.3.2.7")) {
        algorithm = dL.n("des");
      }
      else if (contentAlgorithm.Equals("1.2.840.113549.3.4")) {
        algorithm = dL.n("rc4");
      }
      else if (contentAlgorithm.Equals("2.16.840.1.101.3.4.1.2") || contentAlgorithm.Equals("2.16.840.1.101.3.4.1.22") || contentAlgorithm.Equals("2.16.840.1.101.3.4.1.42")) {
        algorithm = dL.n("aes");
      }
      else if (contentAlgorithm.Equals("2.16.840.1.101.3.4.1.6") || contentAlgorithm.Equals("2.16.840.1.101.3.4.1.26") || contentAlgorithm.Equals("2.16.840.1.101.3.4.1.46")) {
        algorithm = dL.n("aes-gcm");
        gcm = true;
      }

      // CBC and stream ciphers use PKCS7 padding, so the last block must be held back. GCM uses no
      // padding.
      if (!gcm) {
        dL.Y(algorithm, System.Security.Cryptography.PaddingMode.PKCS7);
        decryptor = algorithm.CreateDecryptor(contentKey, iv);
      }
      else {
        dL.Y(algorithm, System.Security.Cryptography.PaddingMode.None);

        decryptor = ((wu)algorithm).b(contentKey, iv, null, null);
      }

      pendingBlock = new byte[decryptor.InputBlockSize];
    }
    catch (System.Exception exception) {
      string message = "Unable to decrypt message: " + Jqo.B(exception);
      if (exception is Jqo) {
        message = message + " (Code " + ((Jqo)exception).n().ToString() + ")";
      }
      throw new JSi(exception, 10192, message);
    }
  }

  /// <summary>
  /// Returns the index of the first candidate whose serial and issuer both match id, or whose
  /// non-empty subject key identifier equals subjectKeyId; otherwise -1. On a serial match the
  /// issuer is passed back through foundIssuer[0].
  /// </summary>
  private int FindCertificate(vt id, byte[] subjectKeyId, Joi candidates, string[] foundIssuer) {

    int result = -1;

    if (candidates == null || candidates.Count == 0) return -1;

    byte[] idSerial = new L(1, id.W.s).V();



    for (int i = 0; i < candidates.Count; i++) {
      No candidate = (No)candidates[i];
      string serialText = candidate.oc();
      // An odd-length hex serial gets a leading zero, so "ABC" becomes "0ABC" and decodes to two
      // bytes.
      serialText = serialText.Length % 2 == 1 ? "0" + serialText : serialText;

      if (!JqY.bL(serialText)) {
        byte[] candidateSerial = JqY.UM(serialText);

        if (Na.pg(idSerial, candidateSerial) && IssuerMatches(candidate.YQ(), id)) {
          result = i;
          foundIssuer[0] = candidate.YQ();
          break;
        }
      }

      byte[] candidateKeyId = candidate.Yx();
      if (candidateKeyId != null && candidateKeyId.Length != 0) {
        if (o(subjectKeyId, candidateKeyId)) {
          result = i;
          break;
        }
      }
    }




    return result;
  }

  /// <summary>
  /// Writes each recipient entry to the log, but only at level 2 or above with logging enabled. The
  /// key identifier is shown when present, otherwise issuer and serial; encrypted keys appear only
  /// at level 3.
  /// </summary>
  public static void Y(JSC log, va envelope, string category) {
    if (!(log != null && log.yO() >= 2) || !log.yT()) return;

    Log(log, 2, category, "RecipientInfo count: " + envelope.n.n().ToString());

    for (int i = 0; i < envelope.n.n(); i++) {
      vf info = (vf)envelope.n.Y(i);
      Log(log, 2, category, "-----BEGIN RecipientInfo " + i.ToString() + "-----");

      Log(log, 2, category, "CMSVersion      : " + info.M.e.ToString());

      if (info.x.s.Length != 0) {
        Log(log, 2, category, "SubjectKeyIdentifier   : " + JqY.Uh(info.x.s));
      }
      else {
        Log(log, 2, category, "Issuer          : " + Na.V(info.P.v.P));
        Log(log, 2, category, "SerialNumber    : " + JqY.Uh(info.P.W.s));
      }

      Log(log, 2, category, "KeyEncryptionAlg: " + info.X.I.t + " (" + Na.YR(info.X.I.t) + ")");
      Log(log, 3, category, "EncryptedKey    : (" + info.b.s.Length.ToString() + " bytes) " + JqY.Uh(info.b.s));
      Log(log, 2, category, "-----END RecipientInfo " + i.ToString() + "-----");
    }


    Log(log, 2, category, "ContentEncryptionAlg: " + envelope.U.j.I.t + " (" + Na.YR(envelope.U.j.I.t) + ") ");
  }

  /// <summary>
  /// Ends a synchronous decryption. It flushes the PEM reader and any short detection buffer
  /// through S, then either finishes GCM or decrypts what remains and the held-back final block.
  /// Throws 447 unless parser.q is set.
  /// </summary>
  public void Nl() {
    byte[] rest = pemReader.w();
    if (rest != null) S(rest, 0, rest.Length);

    if (detectEncoding && detectBuffer != null && detectBuffer.D() > 0) {
      byte[] pending = detectBuffer.H();

      // Clearing detectBuffer before calling S makes S decide on this short input instead of
      // waiting for 512 bytes again.
      detectBuffer = null;

      S(pending, 0, pending.Length);
    }

    if (isGcm) {

      if (!parser.q) {
        throw new JSi(447, "No more data.");
      }

      FinishGcm();
    }
    else {
      if (bufferedCount > 0) {
        DecryptBlocks(buffer, 0, bufferedCount);
      }


      if (!parser.q) {
        throw new JSi(447, "No more data.");
      }

      byte[] plain = JY.bil;

      try {
        // TransformFinalBlock removes the padding. If that fails after a generated key was used,
        // the preset JY.bil is written instead of an error.
        plain = decryptor.TransformFinalBlock(pendingBlock, 0, pendingCount);
      }
      catch (System.Exception) {
        if (!usedRandomKey)

          throw new JSi(10192, "Could not decode message.");
      }


      output.bx(plain, 0, plain.Length, true);
    }
  }

  /// <summary>
  /// Async twin of Nl; it uses DecryptBlocksAsync, FinishGcmAsync and output.bf.
  /// </summary>
  public async System.Threading.Tasks.Task NN() {
    byte[] rest = pemReader.w();
    if (rest != null) S(rest, 0, rest.Length);

    if (detectEncoding && detectBuffer != null && detectBuffer.D() > 0) {
      byte[] pending = detectBuffer.H();

      detectBuffer = null;

      S(pending, 0, pending.Length);
      pending = null;
    }

    if (isGcm) {

      if (!parser.q) {
        throw new JSi(447, "No more data.");
      }

      await FinishGcmAsync();
    }
    else {
      if (bufferedCount > 0)
        await DecryptBlocksAsync(this.buffer, 0, bufferedCount);

      if (!parser.q) {
        throw new JSi(447, "No more data.");
      }


      byte[] plain = JY.bil;

      try {
        plain = decryptor.TransformFinalBlock(pendingBlock, 0, pendingCount);
      }
      catch (System.Exception) {
        if (!usedRandomKey)

          throw new JSi(10192, "Could not decode message.");
      }

      await output.bf(plain, 0, plain.Length, true);
    }
  }

  /// <summary>
  /// Decrypts every complete block except the last one, which is kept in pendingBlock. With 16-byte
  /// blocks, 8 pending plus 48 new gives 56, so 8 are kept and 48 decrypted; 64 bytes in total
  /// keeps a full 16 and decrypts 48.
  /// </summary>
  private void DecryptBlocks(byte[] data, int offset, int count) {
    blockBuffer.R();
    
    blockBuffer.k(pendingBlock, 0, pendingCount);
    
    blockBuffer.k(data, offset, offset + count);

    pendingCount = blockBuffer.D() % decryptor.InputBlockSize;
    
    pendingCount = (pendingCount > 0) ? pendingCount : decryptor.InputBlockSize;
    
    int ready = blockBuffer.D() - pendingCount;
    
    System.Array.Copy(blockBuffer.H(), ready, pendingBlock, 0, pendingCount);

    if (ready > 0) {
      byte[] plain = new byte[ready];
      int written = 0;
      try {

        written = decryptor.TransformBlock(blockBuffer.H(), 0, ready, plain, 0);
      }
      catch (System.Exception ex) {
        throw new JSi(10220, "Unknown crypto error: " + Jqo.B(ex));
      }

      output.bx(plain, 0, written, false);
    }
  }

  /// <summary>
  /// Async twin of DecryptBlocks, called from cK; it writes through output.bf.
  /// </summary>
  private async System.Threading.Tasks.Task DecryptBlocksAsync(byte[] data, int offset, int count) {
    int ready = 0;

    blockBuffer.R();

    blockBuffer.k(pendingBlock, 0, pendingCount);
    blockBuffer.k(data, offset, offset + count);

    pendingCount = blockBuffer.D() % decryptor.InputBlockSize;
    pendingCount = (pendingCount > 0) ? pendingCount : decryptor.InputBlockSize;

    ready = blockBuffer.D() - pendingCount;

    System.Array.Copy(blockBuffer.H(), ready, pendingBlock, 0, pendingCount);

    if (ready > 0) {
      byte[] plain = new byte[ready];
      int written = 0;
      try {
        written = decryptor.TransformBlock(blockBuffer.H(), 0, ready, plain, 0);
      }
      catch (System.Exception ex) {
        throw new JSi(10220, "Unknown crypto error: " + Jqo.B(ex));
      }

      await output.bf(plain, 0, written, false);
    }
  }

  /// <summary>
  /// Byte-by-byte equality: two nulls count as equal, a single null or differing lengths do not.
  /// </summary>
  public static bool o(byte[] b, byte[] g) {
    if (b == null && g == null) return true;
    if (b == null || g == null) return false;
    if (b.Length != g.Length) return false;

    for (int i = 0; i < b.Length; i++)
      if (b[i] != g[i])
        return false;

    return true;
  }

  /// <summary>
  /// Writes only when a logger exists, its level yO() is at least the given level, and yT() is
  /// true.
  /// </summary>
  private static void Log(JSC log, int level, string category, string message) {
    if (log != null && log.yO() >= level && log.yT()) {
      log.cv(level, message, category);
    }

  }
}
}
