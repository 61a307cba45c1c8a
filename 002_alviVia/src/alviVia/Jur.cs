/*
 * Reads and writes tar archives, optionally wrapped in gzip or bzip2. Reading goes through
 * RetrieveEntries or its async twin: a compressed archive is first inflated into a temp file named
 * by mxw, then ReadEntry parses each 512-byte header into a Juv in Y, and a matching Juz is built
 * at the same index in the inherited list v. NO and NT write the archive: for each selected entry,
 * a header from BuildEntryHeader, the data, and zero padding to a 512-byte boundary, then
 * extraNullBytes of zeros. AppendFile and DeleteFiles edit uncompressed archives in place and then
 * re-read the index. The reader e, archiveReleased, archiveTimestamp and interruptPending
 * coordinate closing and reopening across interrupts.
 */
namespace alviVia {

  using System;

  /// <include file='ImplodeDocs.xml' path='docs/type[@name="Tar"]/*'/>
  internal class Jur : JuK, JfC, JfY, Jfh {
    /// <summary>
    /// Reader over the archive bytes. RetrieveEntries replaces it with a new instance, so code that
    /// opened the previous one must close it itself, as the finally blocks in Nd and NG do.
    /// </summary>
    internal JYr e;

    /// <summary>
    /// When either compression flag is set, the archive cannot be edited in place: DeleteFiles and
    /// AppendFile refuse, reading inflates to a temp file first, and writing skips the calls that
    /// hand raw tar bytes to P.
    /// </summary>
    private bool useGzip = false;
    private bool useBzip2 = false;
    /// <summary>
    /// Passed to Jut when writing bzip2; changed only through NZ, which refuses while busy.
    /// </summary>
    private int blockSize = 9;
    /// <summary>
    /// Set by Nr instead of releasing the reader when the archive is compressed. Nd, NG and
    /// IsIndexStale return early while it is set, and M clears it.
    /// </summary>
    private bool interruptPending = false;
    private bool storePermissions = false;
    private string invalidCharReplacement = "";
    /// <summary>
    /// Path of the temp file holding the inflated tar. ExtractToTempFile sets it, and Nd, NG and
    /// RetrieveEntries open it whenever a compression flag is set.
    /// </summary>
    internal string mxw = "";
    private string tempPath = "";
    /// <summary>
    /// True after Nr has already called e.S(). M then only clears the flag instead of calling e.S()
    /// a second time.
    /// </summary>
    private bool archiveReleased = false;
    /// <summary>
    /// Archive file time taken at the last interrupt. Nd and NG skip re-reading headers while the
    /// file still has this time, and M resets it to 0.
    /// </summary>
    private long archiveTimestamp = 0;
    /// <summary>
    /// Zero bytes written after the last entry. The default of 1024 is two 512-byte blocks, the
    /// end-of-archive marker in the tar format; it can be changed through the "extranullbytes"
    /// option.
    /// </summary>
    private int extraNullBytes = 1024;
    private int symlinkAction;
    /// <summary>
    /// Headers parsed by RetrieveEntries, in archive order. Index i here matches index i of v,
    /// which DeleteFiles and the extraction methods rely on.
    /// </summary>
    internal Joi Y;
    /// <summary>
    /// Temp files made by CreateTempFile; m hands each one to M() and empties the list.
    /// </summary>
    private System.Collections.ArrayList tempFiles = new System.Collections.ArrayList();
    /// <summary>
    /// Holds a Jqo raised by D(0) inside QA or QW so it is not thrown through the decompression
    /// helper; ExtractToTempFile rethrows it once the helper returns.
    /// </summary>
    internal Jqo S = null;

    /// <summary>
    /// The gzip or bzip2 helper is held here only while ExtractToTempFile runs, so NZ and ms() can
    /// forward to it; both fields are set back to null afterwards.
    /// </summary>
    internal JuY k = null;
    internal Juh h = null;

    /// <summary>Creates an instance of Tar.</summary>
    public Jur(object listener, object parent) : base(parent) {
      // A listener of any other type is ignored, and muo keeps its inherited value.
      if (listener is JYM) {
        muo = (JYM)listener;
      }

      muk = true;

      // With 0, the symlink report in Nm and NT passes true as its last argument.
      symlinkAction = 0;
    }

    public override void m(bool force) { // closeAllObjects
      // Errors from NN("") are swallowed so the temp-file handling below still runs.
      try {
        NN("");
      }
      catch (Exception) {
      }

      // Clearing the list after handing each file to M() keeps a later call from touching the same
      // files again.
      foreach (Jox tempFile in tempFiles) tempFile.M();
      tempFiles.Clear();
    }

    /// <include file='ImplodeDocs.xml' path='docs/method[@name="Tar.AddText"]/*'/>
    public void AQ(byte[] data, int offset, int length) { // AddText
      // write file data
      P(data, length, muu, mus);
    }

    // Reads null terminated string.
    private string ReadNulTerminatedString() { // readNulTerminatedString
      // Bytes are collected until the first value that is not positive. A 0 ends the string
      // normally, and -1 raises the IOException below.
      Jqz sb = new Jqz();
      int ch;

      while ((ch = e.a()) > 0) {
        sb.o((byte)(ch & 0xFF));
      }

      if (ch == -1) throw new System.IO.IOException("Expected null character not found.");

      // DecodeName makes the same choice on mue that EncodeName makes, so names are read back with
      // the rules used to write them.
      return DecodeName(sb.H());
    }

    /// <summary>
    /// Reads length bytes starting at entryPos + offset as one octal number. Digits 0 to 7
    /// accumulate, spaces and NULs are skipped wherever they occur, and any other byte raises Jqo
    /// 103. For example, spaces followed by "144" and a space give 1*64 + 4*8 + 4 = 100.
    /// </summary>
    private long ParseOctalField(long entryPos, long offset, int length) { // parseAsciiEncodedLong
      long value = 0;
      long tarpos = entryPos + offset;
      e.j(tarpos);

      for (int i = 0; i < length; i++) {
        byte b = (byte)e.a();
        if (b >= 48u && b <= 55u) value = value * 8 + (b - 48);
        else if (b != 32 && b != 0) throw new Jqo(103, "A numeric field in the header contains non-numeric data. The file entry starts at pos:" + entryPos + ", off=" + offset);
      }

      return value;
    }

    /// <summary>
    /// Builds the digits by repeated division by 8, putting each remainder in front. For 100:
    /// remainder 4 with ct 12, then 4 with ct 1, then 1, giving "144". Zero is handled first
    /// because the loop would otherwise return an empty string.
    /// </summary>
    private string LongToOctal(long value) { // longToOctal
      if (value == 0) return "0";

      string st = "";
      long ct;
      for (; value != 0; value = ct) {
        ct = value / 8;
        st = (value - ct * 8) + st;
      }

      return st;
    }

    /// <summary>
    /// Rounds headerPos + 512 + entrySize up to the next multiple of 512. With headerPos 0 and a
    /// 700-byte entry, end is 1212 and the remainder is 188, so the next header is at 1536. Returns
    /// -1 when that position is at or past e.V(), which ends the read loops. Called with entrySize
    /// 0, it yields the block right after the current header.
    /// </summary>
    private long NextHeaderPosition(long headerPos, long entrySize) { // nextTarHeaderPos
      long nextPos;
      long end = headerPos + 512 + entrySize;
      long remainder = end % 512;

      if (remainder == 0)
        nextPos = end;
      else
        nextPos = end + (512 - remainder);

      if (nextPos >= e.V()) return -1;

      return nextPos;
    }

    /// <summary>
    /// Fills the field with spaces, puts '0' two bytes before the end and a NUL last; for length 8
    /// that is five spaces, '0', a space and a NUL. BuildEntryHeader uses it for the uid and gid
    /// fields.
    /// </summary>
    private byte[] EmptyField(int length) { // emptyField
      byte[] field = new byte[length];
      for (int pos = 0; pos < length; pos++)
        field[pos] = (byte)(' ');

      field[length - 3] = (byte)('0');
      field[length - 1] = 0;

      return field;
    }

    /// <summary>
    /// Right-aligns the octal digits so they end one byte before the end of the field; every other
    /// byte is a space. With length 12, at most 11 digits fit, which means values below 2^33. That
    /// is why BuildEntryHeader switches to LongToBinaryField at 1L &lt;&lt; 33; a longer value
    /// raises an IOException here.
    /// </summary>
    private byte[] LongToBytes(long value, int length) { // longToBytes
      byte[] field = new byte[length];

      for (int pos = 0; pos < length - 1; pos++) field[pos] = (byte)(' ');

      field[length - 1] = (byte)(' ');
      string octal = LongToOctal(value);
      if (octal.Length > length - 1) throw new System.IO.IOException("Value too large");

      System.Array.Copy(JqY.Ux(octal), 0, field, length - 1 - octal.Length, octal.Length);

      return field;
    }

    /// <summary>
    /// Checksum layout: up to six octal digits right-aligned in bytes 0 to 5, a NUL at byte 6 and a
    /// space at byte 7.
    /// </summary>
    private byte[] ChecksumToBytes(long checksum) { // checksumToBytes
      byte[] field = new byte[8];

      for (int pos = 0; pos < 8; pos++) field[pos] = (byte)(' ');

      field[6] = 0;
      string octal = LongToOctal(checksum);
      if (octal.Length > 6) throw new System.IO.IOException("Checksum too large");

      System.Array.Copy(JqY.Ux(octal), 0, field, 6 - octal.Length, octal.Length);

      return field;
    }

    /// <summary>
    /// Sums every byte and adds 256, which is what eight spaces contribute. This follows the tar
    /// rule of counting the checksum field as spaces, as long as bytes 148 to 155 are still zero
    /// when it is called, as they are in BuildEntryHeader.
    /// </summary>
    internal long Nx(byte[] header) { // head_checksum
      long sum = 0, pos;
      for (pos = 0; pos < header.Length; pos++)
        sum += header[pos];

      return sum + 256;
    }

    /// <summary>
    /// GNU base-256 form for values too large for octal: 0x80 marks the field, three zero bytes
    /// follow, and the value fills the last 8 bytes big-endian. IsBinaryField and ReadBinaryLong
    /// read back exactly this shape.
    /// </summary>
    private byte[] LongToBinaryField(long value) {
      byte[] field = new byte[12];
      field[0] = (byte)(0x80);
      field[1] = field[2] = field[3] = 0;
      for (int pos = 0; pos < 8; pos++) {
        field[11 - pos] = (byte)(value & 0xff);
        value >>= 8;
      }

      return field;
    }

    /// <summary>
    /// Chooses between JqY.Ux and JqY.KN depending on the test on mue.
    /// </summary>
    private byte[] EncodeName(string name) {
      return JqY.bL(mue) ? JqY.Ux(name) : JqY.KN(name, mue);
    }

    /// <summary>
    /// Lays out a 512-byte header at the standard tar offsets: name at 0, mode at 100, uid and gid
    /// at 108 and 116, size at 124, mtime at 136, checksum at 148, type at 156 and link name at
    /// 157. The checksum is computed last, over the finished header.
    /// </summary>
    private byte[] BuildEntryHeader(Juv entry) { // putNextTarEntryHeader
      byte[] header = new byte[512];

      // Every byte left unwritten must be zero, both to end the string fields and so that Nx gives
      // the right checksum.
      for (int pos = 0; pos < 512; pos++) header[pos] = 0;

      byte[] buf = EncodeName(entry.v);
      // The name field is 100 bytes; the 99-byte cap keeps at least one zero byte as its
      // terminator, which ReadNulTerminatedString needs when reading back.
      if (buf.Length > 99) {
        X(103, "Compressed name of file is too long for tar header.");
      }

      System.Array.Copy(buf, 0, header, 0, buf.Length);
      // The 8 mode bytes come from entry.j, which PutNextTarEntry replaces with entryInfo.Ox()
      // when that returns a buffer.
      System.Array.Copy(entry.j, 0, header, 100, 8);
      System.Array.Copy(EmptyField(8), 0, header, 108, 8);
      System.Array.Copy(EmptyField(8), 0, header, 116, 8);
      // A size of 2^33 or more does not fit in 11 octal digits and uses the binary form instead;
      // 2^33 - 1 still fits as "77777777777".
      if (entry.s >= (1L << 33)) {
        byte[] sizeField = LongToBinaryField(entry.s);
        System.Array.Copy(sizeField, 0, header, 124, 12);
      }
      else {
        System.Array.Copy(LongToBytes(entry.s, 12), 0, header, 124, 12);
      }

      long seconds;
      // entry.c is divided by 1000 because the mtime field holds whole seconds; RetrieveEntries
      // multiplies by 1000 when reading back.
      seconds = entry.c / 1000;
      if (seconds >= (1L << 33)) {
        byte[] timeField = LongToBinaryField(seconds);
        System.Array.Copy(timeField, 0, header, 136, 12);
      }
      else {
        System.Array.Copy(LongToBytes(seconds, 12), 0, header, 136, 12);
      }

      // Type flag: '2' is a symbolic link, '1' a hard link and 0x35 ('5') a directory; otherwise
      // the byte stays 0, the regular-file marker. If both link names are set, the symlink target
      // wins.
      if (!entry.J.Equals("")) {
        // link //
        header[156] = (byte)('2');

        byte[] symlinkName = EncodeName(entry.J);
        // Link names have the same 99-byte cap as the name field, for the same terminator reason.
        if (symlinkName.Length > 99) {
          X(103, "SymLink name of file is too long for tar header.");
        }

        System.Array.Copy(symlinkName, 0, header, 157, symlinkName.Length);
      }
      else if (!entry.y.Equals("")) {
        // link //
        header[156] = (byte)('1');

        byte[] hardlinkName = EncodeName(entry.y);
        if (hardlinkName.Length > 99) {
          X(103, "HardLink name of file is too long for tar header.");
        }

        System.Array.Copy(hardlinkName, 0, header, 157, hardlinkName.Length);
      }
      else if (entry.I) header[156] = 0x35;

      long checksum = Nx(header);
      System.Array.Copy(ChecksumToBytes(checksum), 0, header, 148, 8);

      return header;
    }

    /// <include file='ImplodeDocs.xml' path='docs/method[@name="Tar.AddFile6"]/*'/>
    public override Joi NN() { // getEntries
      // v is rebuilt by RetrieveEntries and grown by Nx().
      return v;
    }

    /// <summary>
    /// For compressed archives e reads the temp file, so only interruptPending is set. Otherwise,
    /// when no input stream muj is in use, the reader is released now and the archive's current
    /// time is recorded, so Nd and NG can later tell whether the file changed.
    /// </summary>
    protected internal override void Nr() { // _interruptOperation
      if (useGzip || useBzip2) {
        interruptPending = true;
        return;
      }

      if (muj == null) {
        e.S();
        archiveReleased = true;
        archiveTimestamp = new Jox(muu).t();
      }
    }
    /// <summary>
    /// Pairs with Nr: if Nr already released e and no compressed interrupt is pending, e.S() is not
    /// called again. In every case the pending flag and the saved time are reset.
    /// </summary>
    protected internal void M() { // closeArchive
      if (archiveReleased && !interruptPending)
        archiveReleased = false;
      else
        e.S();

      interruptPending = false;

      archiveTimestamp = 0;
    }

    /// <summary>
    /// Reopens the reader after an interrupt. An uncompressed stream source is only rewound.
    /// Otherwise e is reopened on the temp file or the archive, and headers are re-read only when x
    /// is not 1 and the file time differs from archiveTimestamp.
    /// </summary>
    protected internal override void Nd() { // IndexFile
      archiveReleased = false;

      if (interruptPending) {
        return;
      }

      if (!useGzip && !useBzip2 && muj != null) {
        e.j(0);
        return;
      }

      Jox archiveFile;
      if (useGzip || useBzip2) archiveFile = new Jox(mxw);
      else archiveFile = new Jox(muu);

      e = new JYr(archiveFile, "r");

      // RetrieveEntries assigns a new reader to e, so the one opened above is kept here and closed
      // in finally once it has been replaced. On an IOException the newer reader is closed as well
      // before rethrowing.
      if (((JuS)this).x != 1 && archiveTimestamp != archiveFile.t()) {
        JYr indexReader = e;
        try {
          RetrieveEntries();
        }
        catch (System.IO.IOException ex) {
          e.S();
          throw ex;
        }
        finally {
          if (e != indexReader) indexReader.S();
        }
      }
    }

    /// <summary>
    /// Async twin of Nd with the same steps; keep the two in step.
    /// </summary>
    protected internal async override System.Threading.Tasks.Task NG() { // Add
      archiveReleased = false;

      if (interruptPending) {
        return;
      }

      if (!useGzip && !useBzip2 && muj != null) {
        e.j(0);
      }
      else {
        Jox archiveFile;
        if (useGzip || useBzip2) archiveFile = new Jox(mxw);
        else archiveFile = new Jox(muu);

        e = new JYr(archiveFile, "r");

        if ((((JuS)this).x != 1 && archiveTimestamp != archiveFile.t())) {
          JYr indexReader = e;
          try {
            await RetrieveEntriesAsync();
          }
          catch (System.IO.IOException ex) {
            e.S();
            throw ex;
          }
          finally {
            if (e != indexReader) indexReader.S();
          }
        }
      }
    }

    /// <summary>
    /// True when the archive file time no longer matches the one saved at the interrupt. Once M has
    /// reset archiveTimestamp to 0, this is true for any file with a nonzero time.
    /// </summary>
    private bool IsIndexStale() { // checkIndex
      if (interruptPending) return false;

      return (archiveTimestamp != new Jox(muu).t());
    }

    /// <include file='ImplodeDocs.xml' path='docs/property[@name="UseBzip2Compression"]/*'/>
    public bool R() {
      return useBzip2;
    }
    /// <include file='ImplodeDocs.xml' path='docs/property[@name="UseBzip2Compression"]/*'/>
    public void Nh(bool use) {
      // Refused with code 125 while F() is true, matching the busy message.
      if (F()) X(125, "Component is busy.");

      useBzip2 = use;
    }

    /// <include file='ImplodeDocs.xml' path='docs/property[@name="BlockSize"]/*'/>
    public int C() {
      return blockSize;
    }
    /// <include file='ImplodeDocs.xml' path='docs/property[@name="BlockSize"]/*'/>
    public void NZ(int size) {
      if (F()) X(125, "Component is busy.");

      blockSize = size;
    }

    /// <include file='ImplodeDocs.xml' path='docs/property[@name="StorePermissions"]/*'/>
    public bool D() {
      return storePermissions;
    }
    /// <include file='ImplodeDocs.xml' path='docs/property[@name="StorePermissions"]/*'/>
    public void ms(bool store) {
      // Only false is accepted; true raises Jqo 131 before the field changes, so storePermissions
      // keeps the value false.
      if (store) throw new Jqo(131, "Tar permissions not supported in .NET.");

      storePermissions = store;
    }

    /// <include file='ImplodeDocs.xml' path='docs/property[@name="InvalidCharReplacement"]/*'/>
    public string q() {
      return invalidCharReplacement;
    }
    /// <include file='ImplodeDocs.xml' path='docs/property[@name="InvalidCharReplacement"]/*'/>
    public void mc(string replacement) {
      // No busy check here. An empty value turns RemoveInvalidChars into a no-op.
      invalidCharReplacement = replacement;
    }

    /// <summary>
    /// Writes one entry to output; a null output skips only the output writes. When the archive is
    /// uncompressed and r is set, the same header, data and padding bytes also go to P. Link
    /// entries get only a header, directories get a header with size 0, and files or stream-backed
    /// entries get a header, the data and zero padding to the next 512-byte boundary. A cancelled
    /// entry writes nothing.
    /// </summary>
    private void PutNextTarEntry(int index, JaJ output) { // putNextTarEntry
      Juz entryInfo = (Juz)v[index];
      string filename = entryInfo.Ol();

      Juv newEntry = new Juv();

      newEntry.v = tv(entryInfo.V());

      if (!entryInfo.Oh().Equals("") || !entryInfo.Oi().Equals(""))
      { // symlink or hardlink
        newEntry.s = 0;
        // Link entries carry no data, so their size is 0 and their time comes from Jod.S() rather
        // than from a file.
        newEntry.c = Jod.S();
        newEntry.J = entryInfo.Oh();
        newEntry.y = entryInfo.Oi();

        byte[] linkHeader = BuildEntryHeader(newEntry);
        if (output != null) {
          output.Wr(linkHeader);
        }
        if (!useGzip && !useBzip2 && r) {
          P(linkHeader, linkHeader.Length, muu, mus);
        }
        return;
      }

      // The one-element array lets a(index, cancel) change the cancel decision. An entry whose
      // relative path leaves the root is forced to cancel and is reported with code 136 first.
      bool[] cancel = {o(filename, index)};
      if (!base.ms(index)) {
        cancel[0] = true;
        k("File has relative path outside the root folder.", 136, index, ((Juf)v[index]).V(), true);
      }

      a(index, cancel);

      if (cancel[0]) {
        return;
      }

      Jox currentEntry = new Jox(filename);

      JaJ currentEntryStream = entryInfo.OK();
      byte[] entryHeaderBuffer = entryInfo.Ox();
      // Without a buffer from entryInfo.Ox(), newEntry keeps its own default for the mode field.
      if (entryHeaderBuffer != null) {
        newEntry.j = entryHeaderBuffer;
      }

      // An existing directory at filename wins, then the stream from entryInfo.OK(), then the file
      // on disk for size and time.
      if (currentEntry.fh()) {
        newEntry.s = 0;
        newEntry.n();
        newEntry.I = true;
        newEntry.c = currentEntry.t();
      }
      else if (currentEntryStream != null) {
        newEntry.s = currentEntryStream.Qe();
        newEntry.c = Jog.n(entryInfo.M());
      }
      else {
        newEntry.s = currentEntry.S();
        newEntry.c = currentEntry.t();
      }

      // Negative times are clamped to 0 so the mtime field always receives a non-negative number.
      if (newEntry.c < 0)
      {
        newEntry.c = 0;
      }

      // override the metadata entry values with the ones computed above
      entryInfo.k(newEntry.s);
      entryInfo.z(newEntry.s); // packed == compressed size - or "stored" - both are the same, uncompressed

      // Checked only when no stream was supplied. It runs after the metadata has been set but
      // before any header is written, so a missing file throws Jqo 111 without leaving a partial
      // entry.
      if ((currentEntryStream == null) && (!currentEntry.j()))
      {
        throw new Jqo(111, "File not found: " + filename);
      }

      //Write the header to the archive.
      byte[] header = BuildEntryHeader(newEntry);

      if (output != null) {
        output.Wr(header);
      }

      if (!useGzip && !useBzip2 && r) {
        P(header, header.Length, muu, mus);
      }

      if (currentEntry.fh()) {
        return;
      }

      //Write the contents of the file to the archive.
      byte[] buf = new byte[JuS.mun];
      int numRead = 0;

      if (currentEntryStream == null) {
        currentEntryStream = new Jaw(filename);
      }

      // Holds how many zero bytes would pad the data read so far up to a 512-byte boundary; a
      // value of 512 means none are needed.
      int blockRemainder = 0;
      // The loop ends at end of input (-1) or once ((JuS)this).v becomes true; the padding below
      // is still written for whatever was read.
      while ((numRead = currentEntryStream.T(buf, 0, JuS.mun)) != -1 && !((JuS)this).v) {
        mus += numRead;
        // With r false, P is still called, but with no bytes, only the running totals.
        if (!r) {
          P(null, 0, muu, mus);
        }
        else if (!useGzip && !useBzip2) {
          P(buf, numRead, muu, mus);
        }

        if (output != null) {
          output.O(buf, 0, numRead);
        }

        // For example, from 0, a 700-byte read gives 512 - (1212 % 512) = 324, and 700 + 324 =
        // 1024. A further 100-byte read gives 512 - ((512 - 324 + 100) % 512) = 224, and 800 + 224
        // = 1024. A read that ends exactly on a boundary gives 512.
        blockRemainder = 512 - ((512 - blockRemainder + numRead) % 512);
        D(0);
      }

      currentEntryStream.QN();

      // write out remaining bytes to fill up to block boundary
      if (blockRemainder == 512) {
        // 512 means the data already ended on a boundary, so no padding is written; an empty file
        // also gets 0.
        blockRemainder = 0;
      }

      byte[] blockRemainderData = new byte[blockRemainder];
      for (int i = 0; i < blockRemainder; i++) {
        blockRemainderData[i] = 0;
      }

      if (output != null) {
        output.Wr(blockRemainderData);
      }

      if (!useGzip && !useBzip2 && r) {
        P(blockRemainderData, blockRemainder, muu, mus);
      }

      // Reached only after a complete write; cancelled entries, links and directories return
      // earlier.
      this.i(index);
    }

    /// <summary>
    /// Async twin of PutNextTarEntry: only the awaited reads and writes and cT(0) in place of D(0)
    /// differ. Keep both in step.
    /// </summary>
    private async System.Threading.Tasks.Task PutNextTarEntryAsync(int index, JaJ output) { // putNextTarEntry
      Juz entryInfo = (Juz)v[index];
      string filename = entryInfo.Ol();

      Juv newEntry = new Juv();

      newEntry.v = tv(entryInfo.V());

      if (!entryInfo.Oh().Equals("") || !entryInfo.Oi().Equals(""))
      { // symlink or hardlink
        newEntry.s = 0;
        newEntry.c = Jod.S();
        newEntry.J = entryInfo.Oh();
        newEntry.y = entryInfo.Oi();

        byte[] linkHeader = BuildEntryHeader(newEntry);
        if (output != null) {
          output.Wr(linkHeader);
        }
        if (!useGzip && !useBzip2 && r) {
          P(linkHeader, linkHeader.Length, muu, mus);
        }
        return;
      }

      bool[] cancel = {o(filename, index)};
      if (!base.ms(index)) {
        cancel[0] = true;
        k("File has relative path outside the root folder.", 136, index, ((Juf)v[index]).V(), true);
      }

      a(index, cancel);

      if (cancel[0]) {
        return;
      }

      Jox currentEntry = new Jox(filename);

      JaJ currentEntryStream = entryInfo.OK();
      byte[] entryHeaderBuffer = entryInfo.Ox();
      if (entryHeaderBuffer != null) {
        newEntry.j = entryHeaderBuffer;
      }

      if (currentEntry.fh()) {
        newEntry.s = 0;
        newEntry.n();
        newEntry.I = true;
        newEntry.c = currentEntry.t();
      }
      else if (currentEntryStream != null) {
        newEntry.s = currentEntryStream.Qe();
        newEntry.c = Jog.n(entryInfo.M());
      }
      else {
        newEntry.s = currentEntry.S();
        newEntry.c = currentEntry.t();
      }

      if (newEntry.c < 0)
      {
        newEntry.c = 0;
      }

      // override the metadata entry values with the ones computed above
      entryInfo.k(newEntry.s);
      entryInfo.z(newEntry.s); // packed == compressed size - or "stored" - both are the same, uncompressed

      if ((currentEntryStream == null) && (!currentEntry.j()))
      {
        throw new Jqo(111, "File not found: " + filename);
      }

      //Write the header to the archive.
      byte[] header = BuildEntryHeader(newEntry);

      if (output != null) {
        output.Wr(header);
      }

      if (!useGzip && !useBzip2 && r) {
        P(header, header.Length, muu, mus);
      }

      if (currentEntry.fh()) {
        return;
      }

      //Write the contents of the file to the archive.
      byte[] buf = new byte[JuS.mun];
      int numRead = 0;

      if (currentEntryStream == null) {
        currentEntryStream = new Jaw(filename);
      }

      int blockRemainder = 0;
      while ((numRead = await currentEntryStream.k(buf, 0, JuS.mun)) != -1 && !((JuS)this).v) {
        mus += numRead;
        if (!r) {
          P(null, 0, muu, mus);
        }
        else if (!useGzip && !useBzip2) {
          P(buf, numRead, muu, mus);
        }

        if (output != null) {
          await output.Al(buf, 0, numRead);
        }

        blockRemainder = 512 - ((512 - blockRemainder + numRead) % 512);
        await cT(0);
      }

      currentEntryStream.QN();

      // write out remaining bytes to fill up to block boundary
      if (blockRemainder == 512) {
        blockRemainder = 0;
      }

      byte[] blockRemainderData = new byte[blockRemainder];
      for (int i = 0; i < blockRemainder; i++) {
        blockRemainderData[i] = 0;
      }

      if (output != null) {
        output.Wr(blockRemainderData);
      }

      if (!useGzip && !useBzip2 && r) {
        P(blockRemainderData, blockRemainder, muu, mus);
      }

      this.i(index);
    }

    /// <summary>
    /// Name of the inner tar passed to Jfi; the suffix is checked after tw. For example, "" gives
    /// "temp.tar", "x.tar.gz" gives "x.tar", "x.tgz" gives "x.tar", and "x.gz" gives
    /// "x.gz.temp.tar". The suffix tests are ordinal, so ".TGZ" falls to the last case.
    /// </summary>
    private string GetTempPath(string archivePath) { // getTempPath
      if (archivePath.Equals("")) return "temp.tar";

      archivePath = tw(archivePath);

      if (archivePath.EndsWith(".tar.gz", StringComparison.Ordinal)) return JqY.UO(archivePath, 0, archivePath.Length - 3);
      else if (archivePath.EndsWith(".tgz", StringComparison.Ordinal)) return JqY.UO(archivePath, 0, archivePath.Length - 4) + ".tar";
      else return archivePath + ".temp.tar";
    }

    /// <include file='ImplodeDocs.xml' path='docs/method[@name="Tar.DeleteFiles"]/*'/>
    public async System.Threading.Tasks.Task mA(string pattern) { // DeleteFiles
      // Rewrites an uncompressed archive through a temp file. Entries that match pattern but not
      // mtb are skipped, the rest are copied byte for byte, then the temp file takes the archive's
      // place and the index is re-read.
      if (F()) X(125, "Component is busy.");

      if (useGzip) X(122, ".tar.gz files cannot be deleted from.");
      if (useBzip2) X(122, ".bz2 files cannot be deleted from.");

      try {
        ((JuS)this).v = false;

        // Nv reads the index and leaves x at 1, so NG only reopens e without reading the headers
        // again.
        await Nv();
        await NG();

        ((JuS)this).x = 2;
        // This temp file comes from Jox.Y directly, not from CreateTempFile, so it is not added to
        // tempFiles.
        Jox tempFile = Jox.Y("ipwz", "tmp");
        Jad tfs = new Jad(tempFile);

        e.j(0);

        byte[] tempBuffer = new byte[1024];

        for (int i = 0; i < v.Count; i++) {
          long entryLength;
          // Each entry spans from its header (P - 512) to the next entry's header, so its length
          // is the difference of the two P values. The last entry runs to the end of the file,
          // e.V() - P + 512, which also carries over the trailing zero blocks. For example, P
          // values of 512 and 2048 give 1536 bytes for the first entry.
          if (i == Y.Count - 1) entryLength = e.V() - ((Juv)Y[i]).P + 512;
          else entryLength = ((Juv)Y[i + 1]).P - ((Juv)Y[i]).P;

          string filename = ((Juz)v[i]).V();
          // A match against mtb overrides a match against pattern.
          bool deleted = (a(filename, pattern, false) && !a(filename, mtb, false));

          if (deleted) e.E((int)entryLength);
          else {
            // Kept entries are copied in chunks of at most 1024 bytes.
            for (int j = (int)entryLength; j > 0 && !((JuS)this).v; ) {
              int bytesToRead = j < 1024 ? j : 1024;
              await e.a(tempBuffer, 0, bytesToRead);
              await tfs.Al(tempBuffer, 0, bytesToRead);
              j -= bytesToRead;

              await cT(0);
            }

            // On abort the partial temp file is closed and handed to M(), the flags are reset with
            // x back to 1, and the archive itself is left as it was.
            if (((JuS)this).v) {
              tfs.QN();
              tempFile.M();
              ((JuS)this).v = false;
              ((JuS)this).x = 1;
              return;
            }
          }
        }

        // M() closes the reader before the file at muu is replaced.
        tfs.QN();
        M();

        // move tempfile to position
        new Jox(muu).M();
        tempFile.D(new Jox(muu));

        // Nv closes this reader again through M and re-reads the headers, so the offsets in Y
        // match the new layout.
        e = new JYr(muu, "r");

        ((JuS)this).x = 1;

        await Nv();

        tempFile = null;
        tfs = null;
        tempBuffer = null;
      }
      catch (System.IO.IOException ex) {
        t(ex);
      }
    }

    /// <include file='ImplodeDocs.xml' path='docs/method[@name="Tar.AppendFile"]/*'/>
    public async System.Threading.Tasks.Task L(string fileName, string entryName) { // AppendFile
      // Appends one file to an uncompressed archive. The last nonzero byte is found, the new
      // header goes at the next 512-byte boundary after it, then the data, padding and
      // extraNullBytes zeros, and the index is re-read.
      if (F()) X(125, "Component is busy.");

      if (useGzip) X(121, ".tar.gz files cannot be appended to.");
      if (useBzip2) X(121, ".bz2 files cannot be appended to.");

      ((JuS)this).v = false;

      try {
        mus = 0;
        mut = new Jox(fileName).S();

        // Headers are re-read when no index is current (x is not 1) or the archive has changed
        // since the last interrupt.
        if (((JuS)this).x != 1 || IsIndexStale()) {
          await Nv();
        }

        ((JuS)this).x = 2;

        // Opened for read and write so the old trailing zero blocks can be overwritten in place.
        e = new JYr(muu, "rw");

        Juv currentEntry = new Juv();
        currentEntry.v = entryName;
        Jox fileinfo = new Jox(fileName);
        currentEntry.c = fileinfo.t();
        if (currentEntry.c < 0) currentEntry.c = 0;
        // When mK(fileName) is true, the entry gets size 0, and further down only its header and
        // extraNullBytes zeros are written.
        if (mK(fileName)) currentEntry.s = 0;
        else currentEntry.s = fileinfo.S();

        // The existence check comes after size and time were read but before anything is written.
        if (!new Jox(fileName).j()) throw new Jqo(111, "File not found: " + fileName);

        byte[] header = BuildEntryHeader(currentEntry);

        // Scans backwards for the last nonzero byte; because of the post-decrement, the first byte
        // tested is at e.V() - 1.
        long filepos = e.V();
        while ((filepos--) >= 0) {
          e.j(filepos);
          byte bt = e.j();
          if (bt != 0) break;
        }

        // align filepos to a boundary
        filepos = ((filepos / 512) + 1) * 512;
        e.a(filepos);
        e.j(filepos);

        e.S(header);

        if (r) P(header, header.Length, muu, mus);

        if (mK(fileName)) {
          // The zero tail follows the header directly, and the index is re-read with x at 0.
          e.S(new byte[extraNullBytes]);
          M();
          ((JuS)this).x = 0;
          await Nv();
          return;
        }

        Jaw tiwrdfs = new Jaw(fileName);
        byte[] buffer = new byte[JuS.mun];
        int bytesRead = 0;

        while ((bytesRead = await tiwrdfs.k(buffer, 0, JuS.mun)) != -1 && !((JuS)this).v) {
          mus += bytesRead;
          if (r) P(buffer, bytesRead, muu, mus);
          else P(null, 0, muu, mus);

          await e.S(buffer, 0, bytesRead);

          await cT(0);
        }

        tiwrdfs.QN();

        // On abort, e.a receives the append point again, the reader is closed and x is set to 0
        // without re-reading the index.
        if (((JuS)this).v) {
          // finish up quickly
          e.a(filepos);
          M();
          ((JuS)this).x = 0;
          return;
        }

        //Write the two null blocks to the end of the archive
        int boundaryRemainder = (int)(512 - fileinfo.S() % 512);
        if (boundaryRemainder == 512) boundaryRemainder = 0;

        byte[] rem = new byte[boundaryRemainder + extraNullBytes];

        for (int i = 0; i < boundaryRemainder + extraNullBytes; i++) rem[i] = 0;

        e.S(rem);
        // P receives only the first boundaryRemainder bytes of rem.
        if (r) P(rem, boundaryRemainder, muu, mus);

        M();

        ((JuS)this).x = 0;

        await Nv();

        currentEntry = null;
        fileinfo = null;
        header = null;
        tiwrdfs = null;
        buffer = null;
        rem = null;
      }
      catch (System.IO.IOException ex) {
        t(ex);
      }
      finally {
        // Unless x is 1, it always ends at 0, even after an exception.
        if (((JuS)this).x != 1) ((JuS)this).x = 0;
      }
    }

    // writes to temp file
    public override void NO() { // Compress
      // Checks Nm() first, then picks the output: mui if set, otherwise a new Jad on muu, or null
      // when muu is empty. It wraps the output in Jfi for gzip or Jut for bzip2, writes every
      // entry whose W flag is set, and ends with the zero tail.
      if (F()) X(125, "Component is busy.");

      JaJ file = null;

      try {
        if (!Nm()) return;

        ((JuS)this).x = 2;

        JaJ fss;
        if (mui != null) fss = mui;
        else fss = muu.Equals("") ? null : new Jad(muu);

        // Jfi receives mue, the inner name from GetTempPath and the level V(); this is passed to
        // it only when r is set.
        if (useGzip) {
          file = new Jfi(fss, mue, r ? this : null);
          ((Jfi)file).E(GetTempPath(muu));
          ((Jfi)file).a(V());
          ((Jfi)file).M(mui == null || mug);
        }
        else if (useBzip2) {
          file = new Jut(fss, blockSize, r ? this : null);
          ((Jut)file).M(mui == null || mug);
        }
        else file = fss;

        // Entries are skipped once ((JuS)this).v is set, but the zero tail and the close below
        // still run.
        for (int i = 0; i < v.Count; i++)
          if (W[i] && !((JuS)this).v) PutNextTarEntry(i, file);

        if (extraNullBytes > 0) {
          byte[] blockptr = new byte[extraNullBytes];
          for (int i = 0; i < extraNullBytes; i++) blockptr[i] = 0;

          if (file != null) {
            file.O(blockptr, 0, extraNullBytes);
          }

          //Extra null space //
          if (!useGzip && !useBzip2 && r) P(blockptr, extraNullBytes, k(), mus);
          //Extra null space //
        }

        // The output is closed when it is compressed, when it was opened here (mui is null), or
        // when mug is set; otherwise a caller-supplied mui stays open.
        if (((useGzip || useBzip2 || mui == null || mug) && file != null)) file.QN();
      }
      catch (Exception ex) {
        // Errors from the close are swallowed so that t(ex) receives the original exception.
        try {
          if (((useGzip || useBzip2 || mui == null || mug) && file != null)) file.QN();
        }
        catch (Exception) {
        }

        t(ex);
      }
      finally {
        ((JuS)this).x = 0;
      }

      // After an abort, the file at muu is handed to M() with errors ignored, then NJ() runs.
      if (((JuS)this).v) {
        try {
          new Jox(muu).M();
        }
        catch (Exception) {
        }

        NJ();
      }
    }

    // writes to temp file
    public override async System.Threading.Tasks.Task NT() { // Compress
      // Async twin of NO: only the entry writer, the zero-tail write and the final Nf differ.
      if (F()) X(125, "Component is busy.");

      JaJ file = null;

      try {
        if (!Nm()) return;

        ((JuS)this).x = 2;

        JaJ fss;
        if (mui != null) fss = mui;
        else fss = muu.Equals("") ? null : new Jad(muu);

        if (useGzip) {
          file = new Jfi(fss, mue, r ? this : null);
          ((Jfi)file).E(GetTempPath(muu));
          ((Jfi)file).a(V());
          ((Jfi)file).M(mui == null || mug);
        }
        else if (useBzip2) {
          file = new Jut(fss, blockSize, r ? this : null);
          ((Jut)file).M(mui == null || mug);
        }
        else file = fss;

        for (int i = 0; i < v.Count; i++)
          if (W[i] && !((JuS)this).v) await PutNextTarEntryAsync(i, file);

        if (extraNullBytes > 0) {
          byte[] blockptr = new byte[extraNullBytes];
          for (int i = 0; i < extraNullBytes; i++) blockptr[i] = 0;

          if (file != null) {
            await file.Al(blockptr, 0, extraNullBytes);
          }

          //Extra null space //
          if (!useGzip && !useBzip2 && r) P(blockptr, extraNullBytes, k(), mus);
          //Extra null space //
        }

        if (((useGzip || useBzip2 || mui == null || mug) && file != null)) file.QN();
      }
      catch (Exception ex) {
        try {
          if (((useGzip || useBzip2 || mui == null || mug) && file != null)) file.QN();
        }
        catch (Exception) {
        }

        t(ex);
      }
      finally {
        ((JuS)this).x = 0;
      }

      if (((JuS)this).v) {
        try {
          new Jox(muu).M();
        }
        catch (Exception) {
        }

        await Nf();
      }
    }

    /// <include file='ImplodeDocs.xml' path='docs/method[@name="Tar.StoreEvent"]/*'/>
    public void QA(long bytesDone, int percentDone) {
      // Forwards bytesDone and percentDone to muo, then runs D(0). A Jqo from D(0) is stored in S
      // instead of thrown, because this can run inside a helper that received this;
      // ExtractToTempFile rethrows S after the helper returns.
      if (muo != null) muo.AQ(null, "", bytesDone, percentDone);

      try {
        D(0);
      }
      catch (Jqo ex) {
        S = ex;
      }
    }

    /// <include file='ImplodeDocs.xml' path='docs/method[@name="Tar.RecreateFileEvent"]/*'/>
    public void QW(long bytesDone, int percentDone) {
      // Handled the same way as QA.
      if (muo != null) muo.AQ(null, "", bytesDone, percentDone);

      try {
        D(0);
      }
      catch (Jqo ex) {
        S = ex;
      }
    }

    /// <summary>
    /// Uses the folder from JJ() unless JqY.bL(JJ()) is true, in which case Jox.Y picks the
    /// location. The file is recorded so that m hands it to M() later.
    /// </summary>
    private Jox CreateTempFile(string prefix, string suffix) { // createTempFile
      Jox em;

      if (JqY.bL(JJ()))
        em = Jox.Y(prefix, suffix);
      else {
        Jox intempdir = new Jox(JJ());
        em = Jox.n(prefix, suffix, intempdir);
      }

      tempFiles.Add(em);

      return em;
    }

    protected internal override void Nx() { // _addFileEntry
      v.Add(new Juz());
    }
    /// <summary>
    /// Inflates the archive into a new temp file whose path goes into mxw, reading from muj when it
    /// is set, otherwise from the file muu. The helper (JuY for gzip, Juh for bzip2) is held in k
    /// or h only while it runs. If a callback stored a Jqo in S during the run, it is thrown once
    /// the helper finishes.
    /// </summary>
    private void ExtractToTempFile() { // tarTempFile
      // create a temporary file to manipulate
      Jox tmpFile = CreateTempFile("tmp", ".tmp");

      mxw = tmpFile.fv();
      // S is cleared first so an error left over from an earlier run is not rethrown.
      S = null;

      JaJ sourceFile = muj;

      if (sourceFile == null) {
        sourceFile = new Jaw(muu);
      }

      if (useGzip) {
        // decompress sourceFile stream
        JfJ dis = new JfJ(this);

        // The helper calls run in a fixed order: NU with the source, then M, then R with the
        // output path mxw, then H, then NN("").
        k = new JuY(dis, this);
        k.NU(sourceFile);
        k.M();
        k.R(mxw);
        k.H();
        k.NN("");

        k = null;
      }
      else if (useBzip2) {
        JfP dis = new JfP(this);

        this.h = new Juh(dis, this);
        this.h.NU(sourceFile);
        this.h.V();
        this.h.S(mxw);
        this.h.k();
        this.h.NN("");

        this.h = null;
      }

      if (S != null) {
        throw S;
      }
    }

    /// <summary>
    /// Async twin of ExtractToTempFile.
    /// </summary>
    private async System.Threading.Tasks.Task ExtractToTempFileAsync() { // tarTempFile
      // create a temporary file to manipulate
      Jox tmpFile = CreateTempFile("tmp", ".tmp");

      mxw = tmpFile.fv();
      S = null;

      JaJ sourceFile = muj;

      if (sourceFile == null) {
        sourceFile = new Jaw(muu);
      }

      if (useGzip) {
        // decompress sourceFile stream
        JfJ dis = new JfJ(this);

        k = new JuY(dis, this);
        await k.Nv(sourceFile);
        await k.D();
        k.R(mxw);
        await k.t();
        k.NN("");

        k = null;
        dis = null;
      }
      else if (useBzip2) {
        JfP dis = new JfP(this);

        this.h = new Juh(dis, this);
        await this.h.Nv(sourceFile);
        await this.h.R();
        this.h.S(mxw);
        await this.h.D();
        this.h.NN("");

        this.h = null;
        dis = null;
      }

      if (S != null) {
        throw S;
      }
    }

    /// <include file='ImplodeDocs.xml' path='docs/method[@name="Tar.RewriteTarFile"]/*'/>
    public void mW(byte[] data) { // RewriteTarFile
      // The steps run in order Y(), base.o(), then w(data). muu is emptied only if none of them
      // throws an IOException, which goes to t(ex).
      if (F()) X(125, "Component is busy.");

      try {
        Y();

        base.o();

        w(data);

        muu = "";
      }
      catch (System.IO.IOException ex) {
        t(ex);
      }
    }

    /// <include file='ImplodeDocs.xml' path='docs/method[@name="Tar.ExtractToStream3"]/*'/>
    public override async System.Threading.Tasks.Task NZ() { // DoExtraction
      // Runs the base extraction, then forwards to the gzip or bzip2 helper if one is currently
      // held in k or h.
      await base.NZ();

      if (k != null) {
        await k.NZ();
      }

      if (h != null) {
        await h.NZ();
      }
    }

    /// <summary>
    /// Applies the same forwarding as NZ, for ms().
    /// </summary>
    public override void ms() { // Config
      base.ms();

      if (k != null) k.ms();
      if (h != null) h.ms();
    }

    /// <summary>
    /// Rebuilds Y and v from the headers. A missing or unreadable header gets one retry at the next
    /// block, and a second failure ends the scan, so the standard two zero blocks stop it. GNU 'L'
    /// records give the name of the following entry and are not added to Y.
    /// </summary>
    private void RetrieveEntries() { // retrieveEntries
      long headerPos = 0L;
      string longName = null;

      if (useGzip || useBzip2) {
        ExtractToTempFile();

        // If the decompression was aborted, Y and v keep their previous contents.
        if (((JuS)this).v) {
          return;
        }

        // e now reads the inflated copy, so offsets in Y refer to the uncompressed tar and not to
        // the .gz or .bz2 file.
        e = new JYr(mxw, "r");
      }
      else if (muj != null) {
        e = new JYr(muj);
      }
      else {
        e = new JYr(muu, "r");
      }

      Y = new Joi();

      // An empty archive yields no entries, and the loop is skipped.
      if (e.V() == 0L) {
        headerPos = -1;
      }

      while (!(headerPos == -1)) {
        Juv tarEntry = null;
        try {
          tarEntry = ReadEntry(headerPos);
        }
        catch (Jqo ex) {
          // probably padding data if the stream hasn't ended
          E(ex.S(), ex.n(), Y.Count, "");
        }

        // The retry is one block later, because NextHeaderPosition with size 0 adds 512. A single
        // zero block is passed over, while two in a row end the scan.
        if (tarEntry == null && !((headerPos = NextHeaderPosition(headerPos, 0L)) == -1)) {
          try {
            tarEntry = ReadEntry(headerPos);
          }
          catch (Jqo ex) {
            // probably padding data if the stream hasn't ended
            E(ex.S(), ex.n(), Y.Count, "");
          }
        }

        if (tarEntry == null) {
          break;
        }

        // The data of an 'L' record is the full name; it is kept and given to the next ordinary
        // entry in place of the name in that entry's header.
        if (tarEntry.f) {
          longName = tarEntry.v;
          //Gnu LongLink Extension
        }
        else {
          if (!JqY.bL(longName)) {
            tarEntry.v = longName;
            longName = null;
          }

          Y.Add(tarEntry);
        }

        // Moves past the header, the data and the padding using the parsed size.
        headerPos = NextHeaderPosition(headerPos, tarEntry.s);
      }

      // v is rebuilt from scratch so that index i of v always describes Y[i]. Times are multiplied
      // by 1000 to undo the division in BuildEntryHeader, and the packed size is set equal to the
      // size.
      v.Clear();
      for (int i = 0; i < Y.Count; i++) {
        Juv tempEntry = (Juv)Y[i];
        v.Add(new Juz());
        ((Juz)v.Y(i)).a(Jog.i(tempEntry.c * 1000L));
        ((Juz)v[i]).t(tv(tempEntry.v));
        ((Juz)v[i]).C(z(tempEntry.v));
        ((Juz)v[i]).k(tempEntry.s);
        ((Juz)v[i]).z(((Juz)v[i]).w());
        ((Juz)v[i]).L(0);
        ((Juz)v[i]).Op(tempEntry.j);
        ((Juz)v[i]).On(tempEntry.J);
        ((Juz)v[i]).OO(tempEntry.y);
      }
    }

    /// <summary>
    /// Async twin of RetrieveEntries.
    /// </summary>
    private async System.Threading.Tasks.Task RetrieveEntriesAsync() { // retrieveEntries
      long headerPos = 0L;
      string longName = null;

      if (useGzip || useBzip2) { // sourcefile not "seekable", so we need to read the whole file
        await ExtractToTempFileAsync();

        if (((JuS)this).v) {
          return;
        }

        e = new JYr(mxw, "r");
      }
      else if (muj != null) {
        e = new JYr(muj);
      }
      else {
        e = new JYr(muu, "r");
      }

      Y = new Joi();

      if (e.V() == 0L) {
        headerPos = -1;
      }

      while (!(headerPos == -1)) {
        Juv tarEntry = null;
        try {
          tarEntry = await ReadEntryAsync(headerPos);
        }
        catch (Jqo ex) {
          // probably padding data if the stream hasn't ended
          E(ex.S(), ex.n(), Y.Count, "");
        }

        if (tarEntry == null && !((headerPos = NextHeaderPosition(headerPos, 0L)) == -1)) {
          try {
            tarEntry = await ReadEntryAsync(headerPos);
          }
          catch (Jqo ex) {
            // probably padding data if the stream hasn't ended
            E(ex.S(), ex.n(), Y.Count, "");
          }
        }

        if (tarEntry == null) {
          break;
        }

        if (tarEntry.f) {
          longName = tarEntry.v;
          //Gnu LongLink Extension
        }
        else {
          if (!JqY.bL(longName)) {
            tarEntry.v = longName;
            longName = null;
          }

          Y.Add(tarEntry);
        }

        headerPos = NextHeaderPosition(headerPos, tarEntry.s);
      }

      v.Clear();
      for (int i = 0; i < Y.Count; i++) {
        Juv tempEntry = (Juv)Y[i];
        v.Add(new Juz());
        ((Juz)v.Y(i)).a(Jog.i(tempEntry.c * 1000L));
        ((Juz)v[i]).t(tv(tempEntry.v));
        ((Juz)v[i]).C(z(tempEntry.v));
        ((Juz)v[i]).k(tempEntry.s);
        ((Juz)v[i]).z(((Juz)v[i]).w());
        ((Juz)v[i]).L(0);
        ((Juz)v[i]).Op(tempEntry.j);
        ((Juz)v[i]).On(tempEntry.J);
        ((Juz)v[i]).OO(tempEntry.y);
      }
    }

    /// <summary>
    /// True when the field starts with 0x80 followed by three zero bytes, the shape
    /// LongToBinaryField writes.
    /// </summary>
    private bool IsBinaryField(long pos) { // isLongField
      e.j(pos);

      if (e.a() == (0x80) && (byte)e.a() == 0 && (byte)e.a() == 0 && (byte)e.a() == 0) {
        return true;
      }
      else return false;
    }

    /// <summary>
    /// Reads 8 bytes big-endian: each step shifts the total left by 8 bits and ORs in the next
    /// byte. Callers pass the field start plus 4 to skip the marker bytes.
    /// </summary>
    private long ReadBinaryLong(long pos) { // value
      e.j(pos);
      long value = 0;

      for (int i = 0; i < 8; i++) {
        value <<= 8;
        value |= e.a();
      }

      return value;
    }

    private string DecodeName(byte[] data) { // parseString
      return JqY.bL(mue) ? JqY.UQ(data) : JqY.Ke(data, mue);
    }

    /// <summary>
    /// With replacement "_", "a*b:c?.txt" becomes "a_b_c_.txt". '/' and '\' are replaced too, so
    /// when a replacement is set, entry names lose their folder separators.
    /// </summary>
    private string RemoveInvalidChars(string name) { // removeInvalidChar
      if (JqY.bL(q())) {
        return name;
      }
      else {
        name = name.Replace("*", q());

        string invalids = "\\/:?\"<>|";
        for (int i = 0; i < invalids.Length; i++) {
          name = name.Replace(invalids[i].ToString() ?? "", q());
        }

        return name;
      }
    }

    /// <summary>
    /// Parses the header at headerPos into a Juv, with P set to the first data byte. It returns
    /// null when the name is empty, which is how zero blocks appear. Size and mtime accept either
    /// octal or the 0x80 binary form. For link types only the link name at 157 is read; for other
    /// types the mode bytes at 100 are read, and for an 'L' record the real name is taken from the
    /// data that follows.
    /// </summary>
    private Juv ReadEntry(long headerPos) { // extractEntry
      e.j(headerPos); // jump to tar entry

      Juv tarEntry = new Juv();
      tarEntry.P = headerPos + 512;

      //read the tar header
      tarEntry.v = RemoveInvalidChars(ReadNulTerminatedString());
      if (tarEntry.v.Equals("")) {
        return null;
      }

      //Detect and handle long fields//
      if (IsBinaryField(headerPos + 124)) {
        tarEntry.s = ReadBinaryLong(headerPos + 124 + 4);
      }
      else {
        tarEntry.s = ParseOctalField(headerPos, 124, 12); // size
      }

      // mtime accepts the same two encodings as size, at offset 136.
      if (IsBinaryField(headerPos + 136)) {
        tarEntry.c = ReadBinaryLong(headerPos + 136 + 4);
      }
      else {
        tarEntry.c = ParseOctalField(headerPos, 136, 12);
      }

      tarEntry.h = ParseOctalField(headerPos, 148, 8); //checksum

      //Detect and handle link flag//
      e.j(headerPos + 156);
      byte type = e.j();
      if (type == ('2')) { // symlink //
        Jqz sb = new Jqz();

        // Bytes are collected up to the first zero. In headers written by BuildEntryHeader the
        // 99-byte cap guarantees that a zero exists.
        while ((type = e.j()) > 0) {
          sb.B(type);
        }

        tarEntry.J = DecodeName(sb.H());
      }
      else if (type == ('1')) { // hardlink //
        Jqz sb = new Jqz();

        while ((type = e.j()) > 0) {
          sb.B(type);
        }

        tarEntry.y = DecodeName(sb.H());
      }
      else {
        // '5' marks a directory and 'L' a GNU long-name record; any other byte, including 0 and
        // '0', is treated as a regular file.
        tarEntry.I = type == ('5');
        tarEntry.f = type == ('L');

        e.j(headerPos + 100);
        if (e.M(tarEntry.j, 0, 8) < 8) throw new Jqo(103, "Unable to read Tar headers.");

        if (type == ('L')) {
          e.j(tarEntry.P);
          // The long name's data ends with a NUL, so one byte fewer is read: a size of 120 gives a
          // 119-byte buffer.
          byte[] filename = new byte[(int)tarEntry.s - 1];
          int bytesRead = e.n(filename);
          if (bytesRead > 0) {
            tarEntry.v = DecodeName(filename);
          }
        }

        return tarEntry;
      }

      return tarEntry;
    }

    /// <summary>
    /// Async twin of ReadEntry; only the mode read and the long-name read are awaited.
    /// </summary>
    private async System.Threading.Tasks.Task<Juv> ReadEntryAsync(long headerPos) { // extractEntry
      e.j(headerPos); // jump to tar entry

      Juv tarEntry = new Juv();
      tarEntry.P = headerPos + 512;

      //read the tar header
      tarEntry.v = RemoveInvalidChars(ReadNulTerminatedString());
      if (tarEntry.v.Equals("")) {
        return null;
      }

      //Detect and handle long fields//
      if (IsBinaryField(headerPos + 124)) {
        tarEntry.s = ReadBinaryLong(headerPos + 124 + 4);
      }
      else {
        tarEntry.s = ParseOctalField(headerPos, 124, 12); // size
      }

      if (IsBinaryField(headerPos + 136)) {
        tarEntry.c = ReadBinaryLong(headerPos + 136 + 4);
      }
      else {
        tarEntry.c = ParseOctalField(headerPos, 136, 12);
      }

      tarEntry.h = ParseOctalField(headerPos, 148, 8); //checksum

      //Detect and handle link flag//
      e.j(headerPos + 156);
      byte type = e.j();
      if (type == ('2')) { // symlink //
        Jqz sb = new Jqz();

        while ((type = e.j()) > 0) {
          sb.B(type);
        }

        tarEntry.J = DecodeName(sb.H());
      }
      else if (type == ('1')) { // hardlink //
        Jqz sb = new Jqz();

        while ((type = e.j()) > 0) {
          sb.B(type);
        }

        tarEntry.y = DecodeName(sb.H());
      }
      else {
        tarEntry.I = type == ('5');
        tarEntry.f = type == ('L');

        e.j(headerPos + 100);
        if (await e.a(tarEntry.j, 0, 8) < 8) throw new Jqo(103, "Unable to read Tar headers.");

        if (type == ('L')) {
          e.j(tarEntry.P);
          byte[] filename = new byte[(int)tarEntry.s - 1];
          int bytesRead = await e.i(filename);
          if (bytesRead > 0) {
            tarEntry.v = DecodeName(filename);
          }
        }

        return tarEntry;
      }

      return tarEntry;
    }

    /// <include file='ImplodeDocs.xml' path='docs/method[@name="Tar.DoUpdateExtract"]/*'/>
    public override async System.Threading.Tasks.Task Nv() { // updateEntriesExtract
      ((JuS)this).v = false;

      // The checks run before any work, in this order: busy, then a missing archive name, then a
      // missing archive file, the last two only when no stream muj is set.
      if (F()) {
        X(125, "Component is busy.");
      }

      if (muj == null && muu.Equals("")) {
        X(119, "A valid archive filename must be specified.");
      }

      if (muj == null && !new Jox(muu).j()) {
        X(119, "Archive does not exist. Please specify a valid archive filename.");
      }

      try {
        // A reader left open by an earlier operation is closed through M before the headers are
        // read again.
        if (e != null) {
          M();
        }

        ((JuS)this).x = 1;

        ((JuS)this).v = false;

        // x is set to 1 before the headers are read and stays 1 afterwards; Nd, NG and AppendFile
        // take that as a current index.
        await RetrieveEntriesAsync();

        M();
      }
      catch (System.IO.IOException ex) {
        // On an IO failure the entry list is emptied and base.o() runs before t reports it, so no
        // partial index remains.
        v.Clear();
        base.o();

        t(ex);
      }
    }

    /// <include file='ImplodeDocs.xml' path='docs/method2[@name="Tar.Config"]/*'/>
    public override void NU() { // Config
      ((JuS)this).v = false;

      // Synchronous twin of Nv, with the same checks and order.
      if (F()) {
        X(125, "Component is busy.");
      }

      if (muj == null && muu.Equals("")) {
        X(119, "A valid archive filename must be specified.");
      }

      if (muj == null && !new Jox(muu).j()) {
        X(119, "Archive does not exist. Please specify a valid archive filename.");
      }

      try {
        if (e != null) {
          M();
        }

        ((JuS)this).x = 1;

        ((JuS)this).v = false;

        RetrieveEntries();

        M();
      }
      catch (System.IO.IOException ex) {
        v.Clear();
        base.o();

        t(ex);
      }
    }

    /// <summary>
    /// Reads or writes one named option. When setting.mx() is true, the current value is returned
    /// as text; otherwise the value from setting is applied and "" is returned. Names not handled
    /// here go to the base class.
    /// </summary>
    protected internal async override System.Threading.Tasks.Task<string> U(Jqu setting) { // config
      string picked;

      if (setting.mQ("setfilepermissions")) {
        if (setting.mx()) {
          picked = (D()).ToString() ?? "";
        }
        else {
          // Setting true here raises Jqo 131 through ms.
          ms(setting.mh()); return "";
        }
      }
      else if (setting.mQ("writetoprogressevent")) {
        if (setting.mx()) {
          picked = (((JuS)this).D()).ToString() ?? "";
        }
        else {
          B(setting.mh()); return "";
        }
      }
      else if (setting.mQ("extranullbytes")) {
        if (setting.mx()) {
          picked = (extraNullBytes).ToString() ?? "";
        }
        else {
          // Stored directly, with no busy check. NO and NT write no zero tail when the value is 0
          // or less.
          extraNullBytes = setting.mZ();  return "";
        }
      }
      else if (setting.mQ("UseBzip2Compression")) {
        if (setting.mx()) {
          picked = (R()).ToString() ?? "";
        }
        else {
          Nh(setting.mh()); return "";
        }
      }
      else if (setting.mQ("BlockSize")) {
        if (setting.mx()) {
          picked = (C()).ToString() ?? "";
        }
        else {
          NZ(setting.mZ()); return "";
        }
      }
      else if (setting.mQ("TempPath")) {
        if (setting.mx()) {
          picked = (JJ()) ?? "";
        }
        else {
          mm(setting.mp()); return "";
        }
      }
      else if (setting.mQ("SymlinkAction")) {
        if (setting.mx()) {
          picked = (Jx()).ToString() ?? "";
        }
        else {
          mT(setting.mZ()); return "";
        }
      }
      else if (setting.mQ("CompressionLevel")) {
        if (setting.mx()) {
          picked = (V()).ToString() ?? "";
        }
        else {
          C(setting.mZ());  return "";
        }
      }
      else if (setting.mQ("InvalidCharReplacement")) {
        if (setting.mx()) {
          picked = (q()) ?? "";
        }
        else {
          mc(setting.mp()); return "";
        }
      }
      else {
        return await base.U(setting);
      }

      return picked;
    }

    private void SetEntryPermissions(int index) { // setExtOptionsInt
      throw new Jqo(131, "Tar permissions are not supported in .NET.");
    }

    /// <summary>
    /// Directories are created under j plus the entry's relative path, unless that path leaves the
    /// root (code 136). Symlinks and hardlinks are reported with codes 134 and 135 instead of being
    /// extracted. Regular files are read through a JqM bounded by the entry's data offset P and
    /// size s, with the time multiplied by 1000 as in RetrieveEntries.
    /// </summary>
    protected internal override void Nm(int index) { // _doExtractionOfFileAtIndex
      Juv entry = (Juv)Y[index];

      if (entry.I) {
        if (!base.ms(index)) {
          k("File has relative path outside the root folder.", 136, index, ((Juf)v[index]).V(), true);
        }
        else {
          string dirToCreatePath = j + ((Juz)v[index]).Ol();
          Jox dirToCreate = new Jox(dirToCreatePath);
          dirToCreate.fd();
          // fh() confirms that the folder exists after fd(); otherwise code 113 is reported.
          if (!dirToCreate.fh()) X(113, "Failed to create necessary directories.");
        }
      }
      else if (entry.J.Length > 0) {
        // symlinks not supported by current infrastructure (.NET BCL)
        k("The current file is a symlink, and extracting symlinked files is not supported on the current platform.", 134, index, entry.v, symlinkAction == 0);
      }
      else if (entry.y.Length > 0) {
        // hardlinks not supported by current infrastructure (.NET BCL)
        E("The current file is a hardlink, and extracting hardlinked files is not supported on the current platform.", 135, index, entry.v);
      }
      else { // file
        // P is a position in the uncompressed tar, which for compressed archives is the temp file
        // that e reads.
        JaJ destFile = new JqM(e, entry.P, entry.s);

        t(((Juz)v[index]).Ol(), ((Juz)v[index]).V(), destFile, entry.c * 1000, index, null);
      }

      if (storePermissions) SetEntryPermissions(index);
    }

    /// <summary>
    /// Async twin of Nm.
    /// </summary>
    protected internal async override System.Threading.Tasks.Task NT(int index) { // _doExtractionOfFileAtIndex
      Juv entry = (Juv)Y[index];

      if (entry.I) {
        if (!base.ms(index)) {
          k("File has relative path outside the root folder.", 136, index, ((Juf)v[index]).V(), true);
        }
        else {
          string dirToCreatePath = j + ((Juz)v[index]).Ol();
          Jox dirToCreate = new Jox(dirToCreatePath);
          dirToCreate.fd();
          if (!dirToCreate.fh()) X(113, "Failed to create necessary directories.");
        }
      }
      else if (entry.J.Length > 0) {
        // symlinks not supported by current infrastructure (.NET BCL)
        k("The current file is a symlink, and extracting symlinked files is not supported on the current platform.", 134, index, entry.v, symlinkAction == 0);
      }
      else if (entry.y.Length > 0) {
        // hardlinks not supported by current infrastructure (.NET BCL)
        E("The current file is a hardlink, and extracting hardlinked files is not supported on the current platform.", 135, index, entry.v);
      }
      else { // file
        JaJ destFile = new JqM(e, entry.P, entry.s);

        await x(((Juz)v[index]).Ol(), ((Juz)v[index]).V(), destFile, entry.c * 1000, index, null);
      }

      if (storePermissions) SetEntryPermissions(index);
    }

    protected internal override void Nh() { // _doneCred
      // Closing goes through M so that archiveReleased and interruptPending are handled.
      if (e != null) M();

      Y = null;
    }

    /// <include file='ImplodeDocs.xml' path='docs/property[@name="TempPath"]/*'/>
    public string JJ() {
      return tempPath;
    }
    /// <include file='ImplodeDocs.xml' path='docs/property[@name="TempPath"]/*'/>
    public void mm(string path) {
      // Read by CreateTempFile when it places temp files.
      tempPath = path;
    }

    /// <include file='ImplodeDocs.xml' path='docs/property[@name="SymlinkAction"]/*'/>
    public void mT(int action) {
      // Only compared with 0, in the symlink branch of Nm and NT.
      symlinkAction = action;
    }
    /// <include file='ImplodeDocs.xml' path='docs/property[@name="SymlinkAction"]/*'/>
    public int Jx() {
      return symlinkAction;
    }
  }
}
