using System;
using System.IO;
using System.Threading.Tasks;
using System.Text;
using System.Security.Cryptography;
using alviVia;
namespace alviVia{
internal sealed class AsyncZipWriter : Jfg, JfC {
  internal long Y = 0;
  internal long nhw = 0;
  internal string nhx = "";
  public AsyncZipWriter(JqK s, JfM fs, string encoding) : base(s, fs) {
    nhx = encoding;
    if (fs is Jfu){
      ((Jfu)fs).NG(this);
    }
  }
  public void S(JqP[] tmpVars) { for(int i0=0;i0<tmpVars.Length;i0++){
    entries.Add(tmpVars[i0]);
  }}
  public void k(long offset) {
    nhw = offset;
  }
  public void q(JqP entry) {
    if (entries == null) {
      throw new Jqo(199, "Can't put another zip entry -- stream was finished!");
    }
    int entryMethod = entry.R();
    if (entryMethod == 0) {
      entry.UI(entry.a());
    }
    if (currentEntry != null) {
      V();
    }
    entry.Ur(nhw);
    entry.Y(entryMethod);
    X(0x04034b50);
    // Offsets in the local header after the signature: version 4, flags 6, method 8, time 10, crc
    // 14, sizes 18 and 22, name length 26, extra length 28, so the fixed part is 30 bytes.
    R(entry.go());
    R(GetFlags(entry));
    R(entry.C());
    X(entry.gi());
    // Marks the crc and size slots so F or P can seek back and patch them once the data has been
    // written.
    s.mA("descriptor");
    X(0);
    X(0);
    X(0);
    var name = EncodeString(entry.g());
    if(entry.F()) {
      entry.gS();
    }
    var extralen = entry.gq().Length;
    // Reserves 20 bytes for a zip64 extra field (4-byte header and two 8-byte sizes) whose
    // contents are patched later at the "zip64header" mark.
    var cext = entry.k() ? 20 : 0;
    R(name.Length);
    R(extralen + cext);
    s.AN(name, 0, name.Length);
    if (entry.k()) {
      s.mA("zip64header");
      X(0);
      B((long)0);
      B((long)0);
    }
    s.AN(entry.gq(), 0, extralen);
    Y = 0;
    currentEntry = entry;
    checksum.S ();
    
    // Methods 8, 98 and 12 go through the compressor, which has to be reset before each entry so
    // no state carries over from the previous one.
    if ((entryMethod == 8) || (entryMethod == 98) || (entryMethod == 12)) {
      base.P.mc();
    }
    if (entry.n()) {
      if (entry.F()) {//writing length in descriptor
        if (encryptionSettings == null) {
          encryptionSettings = new JuM();
          encryptionSettings.S(!entry.gb());
        }
        if(entry.gd() != null && entry.gd().Length > 0) {
          encryptionSettings.f = entry.gd();
          encryptionSettings.S(true);
        }
        // The AES path wraps the output stream, and V or j unwraps it later, so every entry using
        // this path must be closed through those methods to restore s.
        s = new Jqg(s, entry.gp(), entry.gR(), encryptionSettings);
        base.v = null;
      } else {
        // The 12-byte header is written before any data. Its last byte, or last two, holds the
        // check value: the high byte of the time when i() is set, otherwise the top two crc bytes,
        // so the crc must already be known in that case.
        CreateEncryptionHeader(entry.gR(), entry.S(), entry.gi(), entry.i());
        s.AN(v, 0, v.Length);
      }
    } else {
      base.v = null;
    }
  }
  private void CreateEncryptionHeader(byte[] pwdBytes, long crc, int modifTime, bool useTime) {
    base.v = new JYz(pwdBytes);
    var encryption = new byte[12];
    using (var rnd = new RNGCryptoServiceProvider()) {
      rnd.GetBytes(encryption);
    }
    if (useTime) {
      encryption[11] = (byte)(modifTime >> 8);
    } else {
      encryption[10] = (byte)(crc >> 16);
      encryption[11] = (byte)(crc >> 24);
    }
    // Each header byte is encrypted with the current key stream byte and then fed back into the
    // keys as plaintext, the same order the entry data uses in Ay.
    for(int i0=0;i0<12;i0++){
      byte i1 = (byte)(encryption[i0] ^ base.v.o());
      base.v.j(encryption[i0]);
      encryption[i0] = i1;
    }
    v = encryption;
  }
  bool zip64 = false;
  public void a(bool b) {
    zip64 = b;
  }
  public async Task E(JqP entry) {
    if (entries == null) {
    throw new Jqo(199,"Can't put another zip entry -- stream was finished!");
    }
    int entryMethod = entry.R();
    if(entryMethod == 0) {
      entry.UI(entry.a());
    }
    if (currentEntry != null) {
      await j();
    }
    entry.Ur (nhw);
    entry.Y(entryMethod);
    X(0x04034b50); //write the local header signature
    R(entry.go()); //write the min extract version
    R(GetFlags(entry)); //write the flags
    R(entry.C()); //write the compression method
    X(entry.gi()); //write the time
    s.mA("descriptor");
    X(0); //write a zero crc, which will be updated later in the output buffer
    X(0); //write a zero for length 1, which will update
    X(0); //write a zero for length 2, which will update
    var name = EncodeString(entry.g());
    if(entry.F()) {
      entry.gS();
    }
    var extralen = entry.gq().Length;
    var cext = entry.k() ? 20 : 0;
    R(name.Length);//write the file name length
    R(extralen + cext);//write the file extra field length
    await s.Am(name, 0, name.Length); //write the file name
    if (entry.k()) {
      s.mA("zip64header");
      //write zip64 extra field header
      X(0);
      B((long)0);
      B((long)0);
    }
    await s.Am(entry.gq(), 0, extralen); //write the file extra field
    Y = 0;
    currentEntry = entry;
    checksum.S ();
    
    if ((entryMethod == 8) || (entryMethod == 98) || (entryMethod == 12)) {
      base.P.mc();
    }
    if (entry.n()) {
      if (entry.F()) {//writing length in descriptor
        if (encryptionSettings == null) {
          encryptionSettings = new JuM();
          encryptionSettings.S(!entry.gb());
        }
        if(entry.gd() != null && entry.gd().Length > 0) {
          encryptionSettings.f = entry.gd();
          encryptionSettings.S(true);
        }
        s = new Jqg(s, entry.gp(), entry.gR(), encryptionSettings);
        base.v = null;
      } else {
        CreateEncryptionHeader(entry.gR(), entry.S(), entry.gi(), entry.i());
        await s.Am(v, 0, v.Length);
      }
    } else {
      base.v = null;
    }
  }
  private int GetFlags(JqP entry) {
    if (entry.gJ() != -1) {
      return entry.gJ();
    }
    var flags = 0;
    if (entry.n()) {
      flags |= 1;
    }
    if (s.md()) {
      flags |= 8;
    }
    // Bit 11 is set only when the encoding name is UTF8 or UTF-8, compared without regard to case.
    if(!JqY.bL(nhx) &&
      (nhx.ToUpper(System.Globalization.CultureInfo.InvariantCulture).Equals("UTF8") ||
       nhx.ToUpper(System.Globalization.CultureInfo.InvariantCulture).Equals("UTF-8"))) {
      flags |= (1 << 11);
    }
    // For methods 8 and 9, q() sets the two option bits: 1 sets both bits 1 and 2, 2 sets bit 2
    // only, 6 sets bit 1 only, and any other value sets neither.
    if (entry.R() == 8 || entry.R() == 9)
    {
      if (entry.q() == 1)
      {
        flags |= (1 << 1) | (1 << 2);
      }
      else if (entry.q() == 2)
      {
        flags |= (1 << 2);
      }
      else if (entry.q() == 6)
      {
        flags |= (1 << 1);
      }
    }
    return flags;
  }
  public void V() {
    if (currentEntry == null) {
      throw new Jqo(199, "current entry is null");
    }
    // The compressor must be finished before its output count is read, or the trailing bytes would
    // not be counted.
    if (currentEntry.R() == 8 || currentEntry.R() == 98 || currentEntry.R() == 12) {
      base.mb();
    }
    var written = (currentEntry.R() == 8 || currentEntry.R() == 98 || currentEntry.R() == 12) ? base.P.t () : Y;
    // With a password, an entry not using AES adds its 12-byte encryption header to the compressed
    // size, while an AES entry adds the wrapper's own overhead and records a crc of 0.
    if (currentEntry.gR().Length > 0 && currentEntry.n ()) {
      if (!currentEntry.F()) {
        if (currentEntry.i()) {
          currentEntry.L(checksum.IA());
        }
        written += v.Length;
      } else {
        var buffOut = (Jqg)s;
        s = buffOut.o();
        written += buffOut.a();
        currentEntry.L(0); //AES doesn't calculate a CRC32
      }
    } else {
      currentEntry.L(checksum.IA());
    }
    // Y is the uncompressed byte count collected in Ay or Ae. It becomes the entry's size before F
    // or P rewrites the header.
    currentEntry.F(Y);
    currentEntry.UI(written);
    nhw += written;
    // Advances the running offset past this entry's local header: 30 fixed bytes, the encoded
    // name, the extra field and 20 more when a zip64 field was reserved. For a 10-byte name, no
    // extra and zip64 that is 30+10+0+20 = 60.
    nhw += 30 + EncodeString(currentEntry.g()).Length + currentEntry.gq().Length + (currentEntry.k() ? 20 : 0);
    F();
    entries.Add(currentEntry);
    currentEntry = null;
  }
  public async Task j() {
    if (currentEntry == null) {
      throw new Jqo(199, "current entry is null");
    }
    if (currentEntry.R() == 8 || currentEntry.R() == 98 || currentEntry.R() == 12) {
      await base.mA();
    }
    var written = (currentEntry.R() == 8 || currentEntry.R() == 98 || currentEntry.R() == 12) ? base.P.t () : Y;
    if (currentEntry.gR().Length > 0 && currentEntry.n ()) {
      if (!currentEntry.F()) {
        if (currentEntry.i()) {
          currentEntry.L(checksum.IA());
        }
        written += v.Length;
      } else {
        var buffOut = (Jqg)s;
        s = await buffOut.w();
        written += buffOut.a();
        currentEntry.L(0); //AES doesn't calculate a CRC32
      }
    } else {
      currentEntry.L(checksum.IA());
    }
    currentEntry.F(Y);
    currentEntry.UI(written);
    nhw += written;
    nhw += 30 + EncodeString(currentEntry.g()).Length + currentEntry.gq().Length + (currentEntry.k() ? 20 : 0);
    await P();
    entries.Add(currentEntry);
    currentEntry = null;
  }
  public void F() {
    var descriptor = s.mW("descriptor");
    var crc = currentEntry.u ();
    Y = currentEntry.a();
    // A separate data descriptor is written when i() is set or when the descriptor mark cannot be
    // sought back to. Otherwise the zeroed header slots are patched in place.
    if (currentEntry.i() || !descriptor) {
      X(0x08074b50); //write the ext header signature
      X((int)currentEntry.S()); //write in the original crc
      if (zip64) {//Zip64 format
        B(crc);
        B(Y);
      } else {
        X((int)crc);
        X((int)Y);
      }
      // Counts the descriptor in the running offset: 16 bytes, or 24 in zip64 form where both
      // sizes take 8 bytes.
      nhw += 16;
      if (zip64) {
        nhw += 8;
      }
      s.mT();
      currentEntry.UL(zip64 ? 24 : 16); //size of compressed data
    } else {
      if (descriptor) {//the descriptor was created by moving back the header
        X((int)currentEntry.S());//set the crc
        if (!currentEntry.k()) { //and the sizes
          X((int)crc);
          X((int)Y);
        } else {
          // In zip64 the header size slots hold 0xFFFFFFFF and the real 8-byte sizes go into the
          // reserved zip64 extra field.
          X(-1);
          X(-1);
          s.mU();//go past the size fields
          s.mW("zip64header");//go back to zip64 header
          R(1);//zip64 header type
          R(16);
          B(Y);
          B(crc);
        }
        s.mU();
      }
    }
  }
  public async Task P() {
    var descriptor = s.mW("descriptor");
    var crc = currentEntry.u ();
    Y = currentEntry.a();
    if (currentEntry.i() || !descriptor) {
      X(0x08074b50); //write the ext header signature
      X((int)currentEntry.S()); //write in the original crc
      if (zip64) {//Zip64 format
        B(crc);
        B(Y);
      } else {
        X((int)crc);
        X((int)Y);
      }
      nhw += 16;
      if (zip64) {
        nhw += 8;
      }
      await s.mO();
      currentEntry.UL(zip64 ? 24 : 16); //size of compressed data
    } else {
      if (descriptor) {//the descriptor was created by moving back the header
        X((int)currentEntry.S());//set the crc
        if (!currentEntry.k()) { //and the sizes
          X((int)crc);
          X((int)Y);
        } else {
          X(-1);
          X(-1);
          s.mU();//go past the size fields
          s.mW("zip64header");//go back to zip64 header
          R(1);//zip64 header type
          R(16);
          B(Y);
          B(crc);
        }
        s.mU();
      }
    }
  }
  /// <summary>
  /// Any exception thrown by QI is swallowed here, so callers are never told when it fails.
  /// </summary>
  public void AQ(byte[] buf, int off, int len) {
    try {
      QI(buf, len);
    } catch(Exception) {}
  }
  public void M(string _com) {
    archiveComment = _com;
  }
  private byte[] EncodeString(string value) {
    try {
      if (nhx.Equals("")) {
        return JqY.Ux(value);
      }
      return JqY.KN(value, nhx);
    } catch (Jqo) {
      throw new IOException("Invalid encoding " + nhx + ".");
    }
  }
  private void CheckZip64(JqP entry) {
    if (!entry.k()) {
      throw new IOException("Expected to be writing Zip64 format archive.");
    }
    if (!zip64) {
      throw new IOException("Expected to be writing Zip64 format archive.");
    }
  }
  public override void mb() { //finishes writing the archive, no new entries can be added
    if (entries == null) {
      return;
    }
    if (currentEntry != null) {
      V();
    }
    var encoded = EncodeString(archiveComment);
    var cdsize = 0;
    for (var index = 0; index < entries.Count; index++) {
      var entry = (JqP)(entries[index]) ;
      var ext = 0;
      var comlen = entry.C();
      X(0x02014b50);//write the signature for each central directory entry
      R(entry.go());//write the min extract version
      // The same value is written both as the version made by and as the version needed to
      // extract.
      R(entry.go());//write the min extract version
      R(GetFlags(entry));//write flags
      R((short)comlen);//write the compression
      X(entry.gi());//write the modification time
      X((int)entry.S());//write the crc
      var size = entry.u();

      // Values above 0xFFFFFFFE go into the zip64 extra field and the 32-bit slot holds -1. Each
      // such value adds 8 bytes to ext, and the 4-byte extra header is added once any of them is
      // present.
      if (size > 4294967294L) {
        CheckZip64(entry);
        X(-1);
        ext += 8;
      } else {
        X((int)size);
      }

      var compressed = entry.a();

      if (compressed > 4294967294L) {
        CheckZip64(entry);
        X(-1);
        ext += 8;
      } else {
        X((int)compressed);
      }
      var localOffsetSize = entry.gC ();
      if (localOffsetSize > 4294967294L) {
        CheckZip64(entry);
        ext += 8;
      }
      if (ext > 0) {
        ext += 4;
      }
      var name = EncodeString(entry.g());
      R(name.Length);//write the length of the file name
      var extra = entry.gq();
      R(extra.Length + ext);//write the extra length
      var entryCom = EncodeString(entry.gy());
      R(entryCom.Length);//write the file comment length
      R(0);//write the disk number start
      R(entry.ge() ? 1 : 0);// write the internal attribute.  0 = apparently binary, 1 = apparently text
      // A name ending in "/" must carry the DOS directory attribute (16), or the archive is
      // rejected.
      if (entry.g().EndsWith("/", StringComparison.Ordinal) && (entry.gm() & 16) == 0)
      {
        throw new IOException("Mismatch in directory attribute.");
      }
      X(entry.gm());//write the external attributes.  MSDOS directory bit, others depend on OS that created it
      if (localOffsetSize > 4294967294L) {
        X(-1);
      } else {
        X((int)localOffsetSize);
      }
      s.AN(name, 0, name.Length);

      // The zip64 extra field written here stores compressed size before size, then the offset.
      if (ext > 0) {
        R(1);
        R(ext - 4);
        if (compressed > 4294967294L) {
          B(compressed);
        }
        if (size > 4294967294L) {
          B(size);
        }
        if (localOffsetSize > 4294967294L) {
          B(localOffsetSize);
        }
      }

      s.AN(extra, 0, extra.Length);
      s.AN(entryCom, 0, entryCom.Length);
      // 46 is the fixed central directory record size. For a 10-byte name with no extras or
      // comment a record adds 56 bytes.
      cdsize += 46 + name.Length + ext + extra.Length + entryCom.Length;
      entry = null;
      name = null;
      extra = null;
      entryCom = null;
    }
    if(zip64) {
      M(entries.Count, cdsize);
    }

    X(0x06054b50);
    R(0); //# of this disk
    R(0); //# start of central directory 
    // At 65534 or more entries, the count written is 0xFFFF as a 16-bit value.
    int numEntries = (entries.Count >= 65534) ? -1 : entries.Count;
    R((short)numEntries);
    R((short)numEntries);
    X(cdsize);
    // The directory offset becomes -1 (0xFFFFFFFF) once nhw passes 4,200,000,000, a cutoff below
    // the 4,294,967,294 used for the per-entry fields.
    var offset = nhw > 4200000000L ? -1 : (int)nhw;
    X(offset);
    R(encoded.Length); //length of comment
    s.AN(encoded, 0, encoded.Length);
    s.mT ();
    // Once entries is null the archive is closed: a further q or E throws, and a further mb or mA
    // does nothing.
    entries = null;
  }
  /// <summary>
  /// Writes the zip64 end record (44 bytes after its size field, version 45) and then its locator.
  /// The locator points at nhw + count, which is where this record starts, because the central
  /// directory begins at nhw.
  /// </summary>
  public void M(int num, int count) {
    X((int)0x06064b50L);
    B((long)44);
    R(45);
    R(45);
    B((long)0);
    B(num);
    B(num);
    B(count);
    B(nhw);
    X((int)0x07064b50L);
    X(0);
    B(nhw + count);
    X(1);
  }

  public void B() {
    if(s is JqL){
      ((JqL)s).mA("restore");
    }
  }
  /// <summary>
  /// Clears the current entry, seeks back to the "restore" mark and then finishes the archive from
  /// that point through mA.
  /// </summary>
  public async Task o() {
    currentEntry = null;
    if (s is JqL){ 
      if (!((JqL)s).mW("restore")){
        throw new Jqo (199, "Unable to restore file.");
      }
      ((JqL)s).a();
      await mA (); 
    } else { throw new Jqo(199, "No restore point marked."); }
  }
  JqP currentEntry = null;
  Joi entries = new Joi();
  Yq checksum = new Yq();
  string archiveComment = "";
  JuM encryptionSettings = null;
  public override async Task mA() {
    if (entries == null) {
      return;
    }
    if (currentEntry != null) {
      await j();
    }
    var encoded = EncodeString(archiveComment);
    int cdsize = 0;
    for (var index = 0; index < entries.Count; ++index) {
      var entry = (JqP)(entries[index]);
      var ext = 0;
      var comlen = entry.C();
      X(0x02014b50);//write the signature for each central directory entry
      R(entry.go());//write the min extract version
      R(entry.go());//write the min extract version
      R(GetFlags(entry));//write flags
      R((short)comlen);//write the compression
      X(entry.gi());//write the modification time
      X((int)entry.S());//write the crc
      var size = entry.u();

      if (size > 4294967294L) {
        CheckZip64(entry);
        X(-1);
        ext += 8;
      } else {
        X((int)size);
      }

      var compressed = entry.a();

      if (compressed > 4294967294L) {
        CheckZip64(entry);
        X(-1);
        ext += 8;
      } else {
        X((int)compressed);
      }
      var localOffsetSize = entry.gC ();
      if (localOffsetSize > 4294967294L) {
        CheckZip64(entry);
        ext += 8;
      }
      if (ext > 0) {
        ext += 4;
      }
      var name = EncodeString(entry.g());
      R(name.Length);//write the length of the file name
      var extra = entry.gq();
      R(extra.Length + ext);//write the extra length
      var entryCom = EncodeString(entry.gy());
      R(entryCom.Length);//write the file comment length
      R(0);//write the disk number start
      R(entry.ge() ? 1 : 0);// write the internal attribute.  0 = apparently binary, 1 = apparently text
      if (entry.g().EndsWith("/", StringComparison.Ordinal) && (entry.gm() & 16) == 0)
      {
        throw new IOException("Mismatch in directory attribute.");
      }
      X(entry.gm());//write the external attributes.  MSDOS directory bit, others depend on OS that created it
      if (localOffsetSize > 4294967294L) {
        X(-1);
      } else {
        X((int)localOffsetSize);
      }
      await s.Am(name, 0, name.Length);

      if (ext > 0) {
        R(1);
        R(ext - 4);
        if (compressed > 4294967294L) {
          B(compressed);
        }
        if (size > 4294967294L) {
          B(size);
        }
        if (localOffsetSize > 4294967294L) {
          B(localOffsetSize);
        }
      }

      await s.Am(extra, 0, extra.Length);
      await s.Am(entryCom, 0, entryCom.Length);
      cdsize += 46 + name.Length + ext + extra.Length + entryCom.Length;
      entry = null;
      name = null;
      extra = null;
      entryCom = null;
    }
    if(zip64) {
      M(entries.Count, cdsize);
    }

    X(0x06054b50);
    R(0); //# of this disk
    R(0); //# start of central directory 
    int numEntries = (entries.Count >= 65534) ? -1 : entries.Count;
    R((short)numEntries);
    R((short)numEntries);
    X(cdsize);
    var offset = nhw > 4200000000L ? -1 : (int)nhw;
    X(offset);
    R(encoded.Length); //length of comment
    await s.Am(encoded, 0, encoded.Length);
    await s.mO ();
    entries = null;
  }
  /// <summary>
  /// The stream's mv() runs even when finishing the archive fails.
  /// </summary>
  public override async Task mW() {
    try {
      await mA();
    } finally {
      s.mv();
    }
  }
  internal byte[] v = null;
  public override void Ay(byte[] b, int o, int len) {
    if (currentEntry == null) {
    throw new Jqo(199, "current entry is null");
    }
    if (currentEntry.gR().Length == 0 || currentEntry.i()) {
      checksum.cW(b, o, len);
    }
    // Stored entries with L() set are encrypted byte by byte here. The caller's buffer is
    // overwritten with the encrypted bytes.
    if (currentEntry.R () == 0) {
      if(currentEntry.L()) {
        for(int index=o;index<o+len;index++){
          var encByte = (byte)(b[index] ^ base.v.o());
          base.v.j(b[index]);
          b[index] = encByte;
        }
      }
      s.AN(b, o, len);
    } else if (currentEntry.R () == 12) {//bzip2
      WriteBzip2(b, o, len);
    } else {
      base.Ay(b, o, len);
    }
    Y += len;
  }
  public override async Task Ae(byte[] b, int o, int len) {
    if (currentEntry == null) {
      throw new Jqo(199, "current entry is null");
    }
    if (currentEntry.gR().Length == 0 || currentEntry.i()) {
      checksum.cW(b, o, len);
    }
    // Here the buffer is encrypted before the method is chosen, but only stored entries (method 0)
    // are handled this way.
    if ((currentEntry.R() == 0) && (currentEntry.L())) {
      for(int index=o;index<o+len;index++){
        var encByte = (byte)(b[index] ^ base.v.o());
        base.v.j(b[index]);
        b[index] = encByte;
      }
    }
    if (currentEntry.R () == 0) {
      await s.Am(b, o, len);
    } else if (currentEntry.R () == 12) {//bzip2
      await WriteBzip2Async(b, o, len);
    } else {
      await base.Ae(b, o, len);
    }
    Y += len;
  }
  /// <summary>
  /// Bzip2 input is fed in chunks of at most 1000 bytes, each followed by a flush call, so 2500
  /// bytes go in as 1000, 1000 and 500.
  /// </summary>
  void WriteBzip2(byte[] buf, int off, int len) {
    while (len > 0) {
      var chunk = (len < 1000 ? len : 1000);
      base.P.H(buf, off, chunk);
      base.P.AK(null, 0, 0);
      off += chunk;
      len -= chunk;
    }
  }
  async Task WriteBzip2Async(byte[] buf, int off, int len) {
    while (len > 0) {
      var chunk = (len < 1000 ? len : 1000);
      base.P.H(buf, off, chunk);
      await base.P.AI(null, 0, 0);
      off += chunk;
      len -= chunk;
    }
  }

}
}
