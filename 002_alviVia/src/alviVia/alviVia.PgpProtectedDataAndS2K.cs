/*
 * Implements three OpenPGP pieces: the version 1 symmetrically encrypted integrity protected data
 * packet (tag 18) with its modification detection code (MDC), the version 4 symmetric key
 * encrypted session key packet (tag 3), and the string-to-key (S2K) specifier that turns a
 * passphrase into key bytes. JhB holds a JhM specifier, and its D method derives key bytes from a
 * passphrase. Key bytes like these are what Jhe's setup methods take. Jhe keeps one cipher and one
 * running hash (mdcHash) across its calls, so a setup method (B or o to decrypt, V to encrypt) has
 * to run before the streaming or one-shot steps. Output is held back so that the final 22 bytes,
 * the MDC packet, can be checked by w() rather than released as data.
 */
namespace alviVia {

/// <summary>
/// Packet whose body is a version byte followed by data. The data starts with a blockSize+2 byte
/// check header and ends with a 22-byte MDC packet, and both directions pass through the same
/// cipher and hash state.
/// </summary>
internal sealed class Jhe : JNK {
            
            
  private int version;
            
  /// <summary>
  /// Cipher block size in bytes, from the algorithm's bit size divided by 8; a 128-bit block gives
  /// 16.
  /// </summary>
  private int blockSize;
            
  /// <summary>
  /// Chooses between the cipher.S and cipher.P branches in every streaming and finishing method.
  /// </summary>
  private bool decrypting;
            
  private xe cipher;
            
  /// <summary>
  /// Count of bytes at the front of pending that have not yet gone through the cipher.
  /// </summary>
  private int pendingLength;
            
  internal xe mdcHash;
            
  private JoP content = new JoP();
            
  /// <summary>
  /// After decrypt setup, holds decrypted bytes that lie past the check header. After encrypt
  /// setup, holds the header that must be emitted first.
  /// </summary>
  private JoP prefix = new JoP();
            
  /// <summary>
  /// Cipher output not yet released. Its last 22 bytes are always kept back as the possible MDC
  /// packet.
  /// </summary>
  private JoP trailer = new JoP();
            
  /// <summary>
  /// Twice the 131072-byte read size, so one full read fits beside a leftover partial block.
  /// </summary>
  private byte[] pending = new byte[262144];
  
  public Jhe() {
    // 18 is the OpenPGP packet tag for this packet type.
    j(18);
    version = 1;
    decrypting = false;
    blockSize = 0;
    pendingLength = 0;
  }
  public int S() { // returns the version number of the symmetrically encrypted integrity protected
// data packet.
    P();
    return version;
  }
  public byte[] C() { // returns the partial encrypted data content.
    P();
    return content.t();
  }
  public int Y() { // returns the length (in bytes) of the partial encrypted data content.
    P();
    return content.L();
  }
  public override int lr() {
    return 1;
  }
  /// <summary>
  /// Sets up decryption and reads up to 2*blockSize bytes to verify the key. For a 16-byte block,
  /// 32 bytes are read, and the first 18 form the check header.
  /// </summary>
  public void B(byte[] key, int keyLength, int algorithm) { // sets the relevant fields as well as the encryption primitives required to 
// decrypt data from this class.
    try {
      decrypting = true;
      blockSize = Jiu.a(algorithm) / 8;
      cipher = Jiu.v(algorithm, key, new byte[blockSize], true, System.Security.Cryptography.CipherMode.CFB, System.Security.Cryptography.PaddingMode.None);
      JoP header = new JoP();
      int headerLength = blockSize + 2;
      int available = blockSize * 2;
      byte[] data = new byte[available];
      byte[] decrypted;
      // In stream mode the bytes come from E. Otherwise they are copied from the stored content.
      if (base.w()) {
        int read = 0;
        read = E(data, available);
        // A short first read is topped up with further reads until 2*blockSize bytes are gathered
        // or a read returns nothing.
        if (read < available && base.Y()) {
          int total = read;
          byte[] chunk = new byte[available];
          while (total < available && base.Y() && read > 0) {
            read = E(chunk, available - total);
            if (!(read > 0)) {
              break;
            }
            Jiu.Y(chunk, 0, data, total, read);
            total += read;
          }
          read = total;
        }
        available = Jiu.JU(available, read);
      } else {
        available = Jiu.JU(available, Y());
        Jiu.Y(C(), 0, data, 0, available);
      }
      // Without blockSize+2 bytes the check header cannot be tested.
      if (available < headerLength) throw new Jqo(130, "Not enough data.");
      decrypted = cipher.S(data, 0, available, false);
      header.E(decrypted);
      // The header's last two bytes must repeat the two before them. With headerLength 18, byte 15
      // must equal byte 17 and byte 14 must equal byte 16; otherwise the key is rejected.
      if (header.wM(headerLength - 3) != header.wM(headerLength - 1) || !(header.wM(headerLength - 4) == header.wM(headerLength - 2))) {
        throw new Jqo(130, "The key is invalid.");
      }
      // The MDC digest starts with the decrypted header, the same order that V and the
      // five-argument B use when encrypting.
      mdcHash = Jiu.P(2);
      Jiu.F(mdcHash, header.t(), headerLength);
      // prefix keeps only the bytes decrypted past the header, which is why g computes its offset
      // as prefix length plus blockSize+2.
      prefix.wb(header);
      prefix.wp(headerLength);
      // In stream mode those leftover bytes are moved into trailer so lx releases them ahead of
      // later output, and prefix is cleared so lJ does not prepend them.
      if (base.w()) {
        trailer.wb(prefix);
        prefix.H();
      }
    } catch (System.Exception ex) {
      throw new Jqo(ex, 130, Jiu.YP(130));
    }
  }
  /// <summary>
  /// Async form of B with identical steps, except that reads are awaited through P.
  /// </summary>
  public async System.Threading.Tasks.Task o(byte[] key, int keyLength, int algorithm) { // sets the relevant fields as well as the encryption primitives required to 
// decrypt data from this class.
    try {
      decrypting = true;
      blockSize = Jiu.a(algorithm) / 8;
      cipher = Jiu.v(algorithm, key, new byte[blockSize], true, System.Security.Cryptography.CipherMode.CFB, System.Security.Cryptography.PaddingMode.None);
      JoP header = new JoP();
      int headerLength = blockSize + 2;
      int available = blockSize * 2;
      byte[] data = new byte[available];
      byte[] decrypted;
      if (base.w()) {
        int read = 0;
        read = await P(data, available);
        if (read < available && base.Y()) {
          int total = read;
          byte[] chunk = new byte[available];
          while (total < available && base.Y() && read > 0) {
            read = await P(chunk, available - total);
            if (!(read > 0)) {
              break;
            }
            Jiu.Y(chunk, 0, data, total, read);
            total += read;
          }
          read = total;
        }
        available = Jiu.JU(available, read);
      } else {
        available = Jiu.JU(available, Y());
        Jiu.Y(C(), 0, data, 0, available);
      }
      if (available < headerLength) throw new Jqo(130, "Not enough data.");
      decrypted = cipher.S(data, 0, available, false);
      header.E(decrypted);
      if (header.wM(headerLength - 3) != header.wM(headerLength - 1) || !(header.wM(headerLength - 4) == header.wM(headerLength - 2))) {
        throw new Jqo(130, "The key is invalid.");
      }
      mdcHash = Jiu.P(2);
      Jiu.F(mdcHash, header.t(), headerLength);
      prefix.wb(header);
      prefix.wp(headerLength);
      if (base.w()) {
        trailer.wb(prefix);
        prefix.H();
      }
    } catch (System.Exception ex) {
      throw new Jqo(ex, 130, Jiu.YP(130));
    }
  }
  /// <summary>
  /// One-shot decryption of stored content into output. With a 16-byte block and 100 content bytes,
  /// B consumes 32 bytes and prefix keeps 14. The offset is 14+16+2=32, so 68 more bytes are
  /// decrypted and output holds 82 bytes before the trailer is split off.
  /// </summary>
  public void g(byte[] key, int keyLength, int algorithm, JoP output) {
    try {
      B(key, keyLength, algorithm);
      int offset = prefix.L() + blockSize + 2;
      output.wb(prefix);
      output.w(cipher.S(C(), offset, Y() - offset, true));
      // Everything except the last 22 bytes is hashed. Those 22 bytes move to trailer and are cut
      // from output, so w() must be called afterwards to verify them.
      Jiu.F(mdcHash, output.t(), output.L() - 22);
      trailer.V(output.wI(output.L() - 22), 22);
      output.wv(output.L() - 22);
    } catch (System.Exception ex) {
      throw new Jqo(ex, 130, Jiu.YP(130));
    }
  }
  /// <summary>
  /// Async form of g, using o for setup.
  /// </summary>
  public async System.Threading.Tasks.Task L(byte[] key, int keyLength, int algorithm, JoP output) {
    try {
      await o(key, keyLength, algorithm);
      int offset = prefix.L() + blockSize + 2;
      output.wb(prefix);
      output.w(cipher.S(C(), offset, Y() - offset, true));
      Jiu.F(mdcHash, output.t(), output.L() - 22);
      trailer.V(output.wI(output.L() - 22), 22);
      output.wv(output.L() - 22);
    } catch (System.Exception ex) {
      throw new Jqo(ex, 130, Jiu.YP(130));
    }
  }
  /// <summary>
  /// Sets up encryption by building a blockSize+2 byte header. No data is read or written here.
  /// </summary>
  public void V(byte[] key, int keyLength, int algorithm) {
    decrypting = false;
    blockSize = Jiu.a(algorithm) / 8;
    JoP header = new JoP();
    Jiu.R(header, blockSize + 2);
    // The last two header bytes are overwritten with copies of the two before them, forming the
    // repeat that B checks on decryption.
    header.X(header.L() - 1, header.wM(header.L() - 3));
    header.X(header.L() - 2, header.wM(header.L() - 4));
    prefix.wb(header);
    cipher = Jiu.v(algorithm, key, new byte[blockSize], false, System.Security.Cryptography.CipherMode.CFB, System.Security.Cryptography.PaddingMode.None);
    mdcHash = Jiu.P(2);
  }
  /// <summary>
  /// One-shot encryption into content. The plaintext is prefix, then data, then the bytes 211 and
  /// 20, then a digest of everything before the digest.
  /// </summary>
  public void B(byte[] key, int keyLength, int algorithm, byte[] data, int length) {
    try {
      V(key, keyLength, algorithm);
      Jiu.F(mdcHash, prefix.t(), prefix.L());
      Jiu.F(mdcHash, data, length);
      byte[] mdcHeader = new byte[2];
      // 211 and 20 are the MDC packet header: new-format tag 19 and a body length of 20.
      mdcHeader[0] = 211;
      mdcHeader[1] = 20;
      Jiu.t(mdcHash, mdcHeader, 2);
      JoJ plain = new JoJ();
      plain.Qy(prefix.t(), prefix.L());
      plain.Qy(data, length);
      plain.Qy(mdcHeader, 2);
      Jiu.M(mdcHash, plain);
      content.E(cipher.P(plain.i(), 0, plain.F(), true));
    } catch (System.Exception ex) {
      throw new Jqo(ex, 130, Jiu.YP(130));
    }
  }
  /// <summary>
  /// Throws unless trailer is exactly 22 bytes, starts with 211 and 20, and its last 20 bytes equal
  /// the digest once those two header bytes are hashed. trailer is cleared only when the check
  /// passes.
  /// </summary>
  public void w() { // validates the hash and MDC packet of the original data.
    bool modified = true;
    if (trailer.L() == 22) {
      if (trailer.wM(0) == 211 && trailer.wM(1) == 20) {
        JoJ digest;
        try {
          // trailer.L() - 20 is 2 here, so only the MDC header bytes are added to the running
          // hash.
          Jiu.t(mdcHash, trailer.t(), trailer.L() - 20);
        } catch (System.Exception ex) {
          throw new Jqo(ex, 130, Jiu.YP(130));
        }
        trailer.wp(2);
        digest = new JoJ();
        Jiu.M(mdcHash, digest);
        modified = !digest.QN(trailer.t(), trailer.L());
      }
    }
    if (modified) {
      throw new Jqo(123, "The decrypted data was modified.");
    }
    trailer.H();
  }
  protected internal override void lZ(JoP output) {
    // Writes the version byte, then content. Empty content is refused unless this.t() holds.
    JNN.E(output, version, 1);
    if (!this.t() && !(content.L() > 0)) {
      throw new Jqo(113, Jiu.YP(113));
    }
    output.B(content.t(), content.L());
  }
  protected internal override void Ns() {
    // Only version 1 is parsed. Any other version throws error 108 with the number in the message.
    version = this.w(1);
    if (version == 1) {
      content.H();
      H(content, -1);
    } else {
      JoP message = new JoP();
      message.M("Do not support version ");
      message.L(version);
      message.j(" symmetrically encrypted integrity protected data packet.");
      throw new Jqo(108, message.F());
    }
  }
  protected internal override void lx() {
    c = 0;
    b = 0;
    byte[] chunk = new byte[131072];
    bool lastChunk = !base.Y();
    int read = 0;
    bool more;
    do {
      read = E(chunk, 131072);
      // A zero from j() is treated as the end of input as well.
      if (!lastChunk && j() == 0) lastChunk = true;
      if (read > 0) {
        Jiu.Y(chunk, 0, pending, pendingLength, read);
        pendingLength += read;
      }
      if (pendingLength > 0) {
        try {
          // Rounds down to whole blocks. With blockSize 16 and 100 pending bytes, 96 are processed
          // and 4 are carried over.
          int whole = pendingLength / blockSize * blockSize;
          if (lastChunk && whole + b < 131072) {
            if (decrypting) {
              trailer.w(cipher.S(pending, 0, pendingLength, true));
            } else {
              trailer.w(cipher.P(pending, 0, pendingLength, true));
            }
            pendingLength = 0;
          } else {
            if (decrypting) {
              trailer.w(cipher.S(pending, 0, whole, false));
            } else {
              trailer.w(cipher.P(pending, 0, whole, false));
            }
            // The partial block left over is moved to the front of pending for the next round.
            if (whole < pendingLength) {
              Jiu.Y(pending, whole, pending, 0, pendingLength - whole);
              pendingLength -= whole;
            } else {
              pendingLength = 0;
            }
          }
        } catch (System.Exception ex) {
          throw new Jqo(ex, 130, Jiu.YP(130));
        }
      }
      // The loop also ends after a zero-length read or once trailer holds more than 22 bytes.
      more = !lastChunk && trailer.L() <= 22 && read > 0;
    } while (more);
    // The 22 bytes held back are neither hashed nor copied, so the MDC packet never reaches the
    // output.
    if (trailer.L() > 22) {
      Jiu.Y(trailer.t(), 0, I, b, trailer.L() - 22);
      b += trailer.L() - 22;
      try {
        Jiu.F(mdcHash, trailer.t(), trailer.L() - 22);
      } catch (System.Security.Cryptography.CryptographicException ex) {
        throw new Jqo(ex, 130, Jiu.YP(130));
      }
      trailer.wp(trailer.L() - 22);
    }
  }
  /// <summary>
  /// Async form of lx, reading through an awaited P.
  /// </summary>
  protected internal override async System.Threading.Tasks.Task lf() {
    c = 0;
    b = 0;
    byte[] chunk = new byte[131072];
    bool lastChunk = !base.Y();
    int read = 0;
    bool more;
    do {
      read = await P(chunk, 131072);
      if (!lastChunk && j() == 0) lastChunk = true;
      if (read > 0) {
        Jiu.Y(chunk, 0, pending, pendingLength, read);
        pendingLength += read;
      }
      if (pendingLength > 0) {
        try {
          int whole = pendingLength / blockSize * blockSize;
          if (lastChunk && whole + b < 131072) {
            if (decrypting) {
              trailer.w(cipher.S(pending, 0, pendingLength, true));
            } else {
              trailer.w(cipher.P(pending, 0, pendingLength, true));
            }
            pendingLength = 0;
          } else {
            if (decrypting) {
              trailer.w(cipher.S(pending, 0, whole, false));
            } else {
              trailer.w(cipher.P(pending, 0, whole, false));
            }
            if (whole < pendingLength) {
              Jiu.Y(pending, whole, pending, 0, pendingLength - whole);
              pendingLength -= whole;
            } else {
              pendingLength = 0;
            }
          }
        } catch (System.Exception ex) {
          throw new Jqo(ex, 130, Jiu.YP(130));
        }
      }
      more = !lastChunk && trailer.L() <= 22 && read > 0;
    } while (more);
    if (trailer.L() > 22) {
      Jiu.Y(trailer.t(), 0, I, b, trailer.L() - 22);
      b += trailer.L() - 22;
      try {
        Jiu.F(mdcHash, trailer.t(), trailer.L() - 22);
      } catch (System.Security.Cryptography.CryptographicException ex) {
        throw new Jqo(ex, 130, Jiu.YP(130));
      }
      trailer.wp(trailer.L() - 22);
    }
  }
  /// <summary>
  /// Joins any remaining prefix with the b bytes in I, then hashes and transforms only the
  /// whole-block part before emitting it. With prefix 14 and b 50, length 64 is processed in full
  /// and b becomes 0.
  /// </summary>
  protected internal override void lJ() {
    JoP joined = new JoP();
    byte[] data = I;
    int length = b;
    if (prefix.L() > 0) {
      joined.B(prefix.t(), prefix.L());
      // prefix is cleared so it is emitted only once.
      prefix.H();
      joined.B(I, b);
      data = joined.t();
      length = joined.L();
    }
    int whole = length / blockSize * blockSize;
    if (whole > 0) {
      byte[] output;
      try {
        Jiu.F(mdcHash, data, whole);
        if (decrypting) {
          output = cipher.S(data, 0, whole, false);
        } else {
          output = cipher.P(data, 0, whole, false);
        }
      } catch (System.Exception ex) {
        throw new Jqo(ex, 123, Jiu.YP(123));
      }
      j(output, whole);
    }
    b = length - whole;
    Jiu.Y(data, whole, I, 0, b);
  }
  /// <summary>
  /// Async form of lJ, emitting through D.
  /// </summary>
  protected internal override async System.Threading.Tasks.Task lp() {
    JoP joined = new JoP();
    byte[] data = I;
    int length = b;
    if (prefix.L() > 0) {
      joined.B(prefix.t(), prefix.L());
      prefix.H();
      joined.B(I, b);
      data = joined.t();
      length = joined.L();
    }
    int whole = length / blockSize * blockSize;
    if (whole > 0) {
      byte[] output;
      try {
        Jiu.F(mdcHash, data, whole);
        if (decrypting) {
          output = cipher.S(data, 0, whole, false);
        } else {
          output = cipher.P(data, 0, whole, false);
        }
      } catch (System.Exception ex) {
        throw new Jqo(ex, 123, Jiu.YP(123));
      }
      await D(output, whole);
    }
    b = length - whole;
    Jiu.Y(data, whole, I, 0, b);
  }
  protected internal override void lh() {
    JoP output = new JoP();
    try {
      JoJ block = new JoJ();
      if (b > 0) {
        block.Qy(I, b);
        Jiu.F(mdcHash, I, b);
      }
      byte[] mdcHeader = new byte[2];
      mdcHeader[0] = 211;
      mdcHeader[1] = 20;
      Jiu.t(mdcHash, mdcHeader, 2);
      block.Qy(mdcHeader, 2);
      Jiu.M(mdcHash, block);
      if (decrypting) {
        output.E(cipher.S(block.i(), 0, block.F(), true));
      } else {
        output.E(cipher.P(block.i(), 0, block.F(), true));
      }
    } catch (System.Exception ex) {
      throw new Jqo(ex, 123, Jiu.YP(123));
    }
    j(output.t(), output.L());
  }
  /// <summary>
  /// Async form of lh.
  /// </summary>
  protected internal override async System.Threading.Tasks.Task lZ() {
    JoP output = new JoP();
    try {
      JoJ block = new JoJ();
      if (b > 0) {
        block.Qy(I, b);
        Jiu.F(mdcHash, I, b);
      }
      byte[] mdcHeader = new byte[2];
      mdcHeader[0] = 211;
      mdcHeader[1] = 20;
      Jiu.t(mdcHash, mdcHeader, 2);
      block.Qy(mdcHeader, 2);
      Jiu.M(mdcHash, block);
      if (decrypting) {
        output.E(cipher.S(block.i(), 0, block.F(), true));
      } else {
        output.E(cipher.P(block.i(), 0, block.F(), true));
      }
    } catch (System.Exception ex) {
      throw new Jqo(ex, 123, Jiu.YP(123));
    }
    await D(output.t(), output.L());
  }
  public override string ToString() {
    base.ToString();
    ((JNN)this).b.j("\r\n\tVersion: ");
    ((JNN)this).b.L(S());
    ((JNN)this).b.j("\r\n\tEncrypted Data: ");
    // Streamed or otherwise unstored data is shown as a placeholder instead of bytes.
    if (base.w() || this.t()) {
      ((JNN)this).b.j("[Dynamic Data]");
      if (base.w()) {
        ((JNN)this).b.j(", len = ");
        ((JNN)this).b.L(j());
      }
    } else {
      Jiu.i(C(), Y(), ((JNN)this).b);
    }
    return ((JNN)this).b.F();
  }
}

/// <summary>
/// Packet holding an S2K specifier and an optional encrypted session key for one symmetric
/// algorithm.
/// </summary>
internal sealed class JhB : JNN {
            
            
  private int version;
            
  private byte algorithm;
            
  private JhM s2k = new JhM();
            
  private JoP encryptedKey = new JoP();
  
  public JhB() {
    // 3 is the OpenPGP packet tag for this packet type.
    j(3);
    this.version = 4;
    algorithm = 3;
  }
  public int E() { // returns the packet version number.
    base.P();
    return this.version;
  }
  public byte P() { // returns the symmetric encryption algorithm.
    return algorithm;
  }
  /// <summary>
  /// B() runs only when the algorithm actually changes.
  /// </summary>
  public void w(byte value) {
    if (!(algorithm == value)) {
      algorithm = value;
      this.B();
    }
  }
  public JhM j() { // returns the S2K specifier.
    base.P();
    return s2k;
  }
  public byte[] D() { // returns the encrypted session key value.
    base.P();
    return encryptedKey.t();
  }
  public int t() { // returns the length in bytes of the encrypted session key
// value.
    base.P();
    return encryptedKey.L();
  }
  /// <summary>
  /// Writes into key the bytes derived from the passphrase, sized for the algorithm.
  /// </summary>
  public void D(string passphrase, JoJ key) {
    try {
      j().a(key, passphrase, Jiu.YB(algorithm));
      // When an encrypted session key is present, it goes through a CFB cipher keyed with the
      // derived bytes and a zero-filled one-block IV, and the result goes to key.M.
      if (D() != null && this.t() > 0) {
        xe cipher = Jiu.v(algorithm, key.i(), new byte[Jiu.a(algorithm) / 8], true, System.Security.Cryptography.CipherMode.CFB, System.Security.Cryptography.PaddingMode.None);
        key.M(cipher.S(D(), 0, this.t(), true));
      }
    } catch (System.Exception ex) {
      throw new Jqo(ex, 130, Jiu.YP(130));
    }
  }
  protected internal override void lZ(JoP output) {
    JNN.E(output, this.version, 1);
    JNN.E(output, algorithm & 255, 1);
    JNN.S(output, s2k);
    // A length is never negative, so the key bytes are always written, possibly zero of them.
    if (!(encryptedKey.L() < 0)) {
      output.B(encryptedKey.t(), encryptedKey.L());
    }
  }
  protected internal override void Ns() {
    this.version = base.w(1);
    algorithm = (byte)base.w(1);
    D(s2k);
    encryptedKey.H();
    H(encryptedKey, -1);
    // The version is checked only after the whole body has been read.
    if (!(this.version == 4)) {
      JoP message = new JoP();
      message.M("Do not support version ");
      message.L(this.version);
      message.j(" symmetric key encrypted session key packet.");
      throw new Jqo(108, message.F());
    }
  }
  public override string ToString() {
    base.ToString();
    b.j("\r\n\tVersion: ");
    b.L(E());
    b.j("\r\n\tSymmetric Algorithm: ");
    b.j(Jiu.mW(P()));
    b.j("\r\n\tS2K: ");
    b.j(s2k.ToString());
    b.j("\r\n\tEncrypted Session Key: ");
    Jiu.i(D(), this.t(), b);
    return b.F();
  }
}

/// <summary>
/// S2K specifier. Type 0 uses a hash only, type 1 adds an 8-byte salt, and type 3 also repeats the
/// input up to an encoded byte count.
/// </summary>
internal sealed class JhM : Jqr {

  private int s2kType;

  private int hashAlgorithm;

  private int encodedCount;

  private JoP salt = new JoP();

  private JoP text = new JoP();

  /// <summary>
  /// Defaults to type 3, hash id 2 and encoded count 96, which decodes to 65536 bytes, with an
  /// 8-byte salt.
  /// </summary>
  public JhM() {
    s2kType = 3;
    this.hashAlgorithm = 2;
    encodedCount = 96;
    salt.H();
    Jiu.R(salt, 8);
  }
  /// <summary>
  /// Parses a specifier and returns the bytes consumed: 2 for type 0, 10 for type 1, 11 for type 3.
  /// Only the first byte is bounds-checked.
  /// </summary>
  public int t(byte[] data, int offset) {
    if (data == null || !(data.Length > offset)) throw new Jqo(105, Jiu.YP(105));
    int length = 1;
    s2kType = data[offset++] & 255;
    if (!(s2kType < 0)) {
      length++;
      this.hashAlgorithm = data[offset++] & 255;
    }
    if (!(s2kType < 1)) {
      length += 8;
      salt.V(JqY.S(data, offset, 8), 8);
      offset += 8;
    }
    if (s2kType == 3) {
      length++;
      encodedCount = data[offset] & 255;
    }
    return length;
  }
  /// <summary>
  /// Writes the same layout that t(byte[], int) reads.
  /// </summary>
  public void t(JoP output) {
    output.S((byte)(s2kType & 255));
    if (!(s2kType < 0)) {
      output.S((byte)(this.hashAlgorithm & 255));
    }
    if (!(s2kType < 1)) {
      output.B(salt.t(), salt.L());
    }
    if (s2kType == 3) {
      output.S((byte)(encodedCount & 255));
    }
  }
  public void a(int type, int hash, int count, byte[] saltBytes, int saltLength) {
    s2kType = type;
    this.hashAlgorithm = hash;
    encodedCount = count;
    salt.V(saltBytes, saltLength);
  }
  /// <summary>
  /// Builds salt followed by passphrase, then hashes it in passes until enough bits exist. Pass n
  /// first hashes n zero bytes, so each pass yields a different digest.
  /// </summary>
  public void a(JoJ key, string passphrase, int keyBits) {
    JoP input = new JoP();
    if (!(s2kType < 1)) {
      input.wb(salt);
    }
    Jiu.Jb(input, passphrase);
    JoJ digest = new JoJ();
    int pass = 0;
    // With a 20-byte digest and keyBits 256, pass 0 gives 160 bits and pass 1 brings the total to
    // 320, so two passes run.
    while (digest.F() * 8 < keyBits) {
      xe hash;
      byte[] zeros = new byte[pass];
      hash = Jiu.P(this.hashAlgorithm);
      Jiu.F(hash, zeros, pass);
      Jiu.F(hash, input.t(), input.L());
      if (s2kType == 3) {
        int remaining = this.t();
        remaining -= input.L();
        // For type 3, after the first copy, input is fed again until the decoded count is reached.
        // With count 65536 and 20 input bytes, the loop adds 65516 more, and its last piece is cut
        // short as needed.
        while (remaining > 0) {
          Jiu.o(hash, input.t(), 0, input.L() > remaining ? remaining : input.L());
          remaining -= input.L();
        }
      }
      Jiu.t(hash, Jqf.k, 0);
      Jiu.M(hash, digest);
      pass++;
    }
    // The digests are truncated to whole bytes. 256 bits gives 32 bytes, and 130 bits would give
    // 17.
    key.Qy(digest.i(), (keyBits + 7) / 8);
  }
  private int t() {
    if (!(encodedCount < 256)) {
      return encodedCount;
    }
    // The sum binds before the shift. For 96, (16 + 0) << (6 + 6) is 65536. Values of 256 or more
    // are returned unchanged.
    return 16 + (encodedCount & 15) << (encodedCount >> 4) + 6;
  }
  public override string ToString() {
    text.H();
    text.M("Type: ");
    if (s2kType == 0) {
      text.j("Simple S2K");
    } else if (s2kType == 1) {
      text.j("Salted S2K");
    } else if (s2kType == 3) {
      text.j("Iterated and Salted S2K");
    } else {
      // Types other than 0, 1 and 3 return a fixed text with no fields.
      return "Unknown S2K!!!";
    }
    if (!(s2kType < 0)) {
      text.j(", Hash: ");
      text.j(Jiu.mr(this.hashAlgorithm));
    }
    if (!(s2kType < 1)) {
      text.j(", Salt: ");
      Jiu.i(salt.t(), salt.L(), text);
    }
    if (s2kType == 3) {
      text.j(", Count: ");
      text.L(encodedCount);
      text.j(", real is: ");
      text.L(this.t());
    }
    return text.F();
  }
  /// <summary>
  /// Copies every field of other into this specifier.
  /// </summary>
  public void w(JhM other) {
    s2kType = other.s2kType;
    this.hashAlgorithm = other.hashAlgorithm;
    encodedCount = other.encodedCount;
    salt.wb(other.salt);
    text.wb(other.text);
  }
}

} // alviVia namespace
