/*
 * Holds the fields of a file header record. init reads them from a received byte buffer and
 * putToBin writes them as fixed-width fields, with fileFormat choosing the layout: a short date
 * layout below 2, a long date layout from 2, and at 3 extra sizes, security settings and a
 * description. Dates stay as raw date and time strings and are turned into text on demand through
 * parseFCHeaderDate, which DataMailbox also calls. fileDescFromFormat expands placeholders in a
 * name pattern from these fields. For encrypted content, createCrypto must run before encrypt, and
 * encryptFinish stores the result in vESSKEY.
 */
using System;
using nsoftware.IPWorksEDISSL;
using nsoftware.IPWorksEDI;
using alviVia;

namespace nsoftware.IPWorksEDISSL {
internal sealed class DataHeader {
  private string virtualFilename;
  /// <summary>
  /// Raw date text as received or as set by init(String, int): 6 characters below file format 2, 8
  /// characters from format 2.
  /// </summary>
  private string virtualFileDate;
  /// <summary>
  /// Raw time text: 6 characters below file format 2, 10 characters from format 2.
  /// </summary>
  private string virtualFileTime;
  /// <summary>
  /// Cache for getVirtualFileDate(String). Reset clears it, and it is also cleared when a format
  /// other than vDateFormatString is asked for.
  /// </summary>
  private string vFileDate;
  private string vDateFormatString;
  private string userData;
  private string originator;
  private string destination;
  /// <summary>
  /// One-letter record code U, T, F or V; getFileFormat and setFileFormat map it to 0, 1, 2 and 3.
  /// </summary>
  private string mFileFormat;
  private string mVirtualFileDescription;
  private byte[] vESSKEY;
  private string senderSignature;
  private int maximumRecordSize;
  private int totalSize;
  private int originalSize;
  private int virtualFileSize;
  private int securityLevel;
  /// <summary>
  /// Selects the digest name in getCipherSuiteParams; 0, which Reset sets, selects none.
  /// </summary>
  private int cipherSuite;
  private int cFileCompressionAlgorithm;
  private int cVirtualFileEnvelopingFormat;
  /** parameters to support encrypted files */
  private ox mSMIME;

  public DataHeader() {
     this.Reset();
  }

  /** methods of class */
  public void Reset() {
    this.virtualFilename = "";
    this.virtualFileDate = "";
    this.virtualFileTime = "";
    this.vFileDate = "";
    // getVirtualFileDate(String) keeps its cached text only when asked for this exact format.
    this.vDateFormatString = "MM/dd/yyyy HH:mm:ss";
    this.userData = "";
    this.originator = "";
    this.destination = "";
    this.mFileFormat = "U";
    this.vESSKEY = new byte[0];
    this.mSMIME = null;
    this.senderSignature = "";
    this.cipherSuite = 0;
  }

  public String getVirtualFilename() {
    return this.virtualFilename;
  }

  public String getVirtualFileDate() {
    return this.virtualFileDate;
  }

  public String getVirtualFileTime() {
    return this.virtualFileTime;
  }

  public String getUserData() {
    return this.userData;
  }

  public String getOriginator() {
    return this.originator;
  }

  public String getDestination() {
    return this.destination;
  }

  public String getVirtualFileDescription() {
    return this.mVirtualFileDescription;
  }

  public String getSenderSignature() {
    return this.senderSignature;
  }

  public byte[] geteSSKEY() {
    return this.vESSKEY;
  }

  public String geteSSKEYHEX() {
    // An empty key gives "" without calling JqY.UI.
    if (vESSKEY.Length == 0) return ""; else return JqY.UI(vESSKEY);
  }

  /// <summary>
  /// U gives 0, T 1, F 2 and V 3; any other letter also gives 0, the same as U.
  /// </summary>
  public int getFileFormat() {
    if(this.mFileFormat.Equals("U")) {
      return 0;
    }
    else if(this.mFileFormat.Equals("T")) {
      return 1;
    }
    else if(this.mFileFormat.Equals("V")) {
      return 3;
    }
    else if(this.mFileFormat.Equals("F")) {
      return 2;
    }
    else
      return 0;
  }

  public int getMaximumRecordSize() {
    return this.maximumRecordSize;
  }

  public int getVirtualFileSize() {
    return this.virtualFileSize;
  }

  public int getSecurityLevel() {
    return this.securityLevel;
  }

  public int getCipherSuite() {
    return this.cipherSuite;
  }

  public string getCipherSuiteParams() {
    // Suites 1 and 2 give sha1, 3 and 4 sha256, 5 and 6 sha512. Any other value, including 0,
    // gives an empty string, which createCrypto passes on as it is.
    if (cipherSuite == 1 || cipherSuite == 2) return "sha1";
    else if (cipherSuite == 3 || cipherSuite == 4) return "sha256";
    else if (cipherSuite == 5 || cipherSuite == 6) return "sha512";
    else return "";
  }

  public int getFileCompressionAlgorithm() {
    return this.cFileCompressionAlgorithm;
  }

  public void setVirtualFilename(String s) {
    this.virtualFilename = s;
  }

  public void setOriginator(String s) {
    this.originator = s;
  }

  public void setDestination(String s) {
    this.destination = s;
  }

  public void setVirtualFileDescription(String s) {
    this.mVirtualFileDescription = s;
  }

  public void setSenderSignature(String s) {
    this.senderSignature = s;
  }
  
  /// <summary>
  /// Inverse of getFileFormat; a value outside 0 to 3 leaves mFileFormat unchanged.
  /// </summary>
  public void setFileFormat(int i) {
    switch(i) {
      case 0:
        mFileFormat = "U";
        break;
      case 1:
        mFileFormat = "T";
        break;
      case 2:
        mFileFormat = "F";
        break;
      case 3:
        mFileFormat = "V";
        break;
    }
  }

  public void setMaximumRecordSize(int i) {
    this.maximumRecordSize = i;
  }

  public void setTotalSize(int i) {
    this.totalSize = i;
  }

  public void setOriginalSize(int i) {
    this.originalSize = i;
  }

  public void setVirtualFileSize(int i) {
    this.virtualFileSize = i;
  }

  public void setSecurityLevel(int i) {
    this.securityLevel = i;
  }

  public void setCipherSuite(int i) {
    this.cipherSuite = i;
  }

  public void setFileCompressionAlgorithm(int i) {
    this.cFileCompressionAlgorithm = i;
  }

  public void setFileEnvelopingFormat(int i) {
    this.cVirtualFileEnvelopingFormat = i;
  }

  /// <summary>
  /// Formats the stored date and time through parseFCHeaderDate and caches the text in vFileDate.
  /// The cache is rebuilt whenever it is empty, and a stored date that cannot be parsed throws from
  /// parseFCHeaderDate.
  /// </summary>
  public String getVirtualFileDate(String dateFormat) {
    if (!dateFormat.Equals(vDateFormatString)) vFileDate = "";
    if (vFileDate.Length == 0) vFileDate = parseFCHeaderDate(virtualFileDate, virtualFileTime, dateFormat);
    return vFileDate;
  }

  private static object lockObject = new object();
  /// <summary>
  /// Shared by every instance; holds the last time string put in for %CurrentTime%, so the next
  /// expansion waits for a different value.
  /// </summary>
  private static String static_gen = "";
  /// <summary>
  /// Keeps letters, digits and the listed punctuation from virtualFilename, in order, and drops
  /// everything else. For example "a/b*c.txt" gives "abc.txt", and an empty name gives an empty
  /// string.
  /// </summary>
  public string generateFileDesc() {
    string desc = "";
    for(int x=0;x<virtualFilename.Length;x++) {
      char c=virtualFilename[x];
      if ('.'==c ||
          '_'==c ||
          '-'==c ||
          '%'==c ||
          '$'==c ||
          '#'==c ||
          '@'==c ||
          ','==c ||
          ';'==c ||
          ' '==c ||
          '!'==c ||
          '^'==c ||
          '&'==c ||
          '('==c ||
          ')'==c ||
          '+'==c ||
          '='==c ||
          '\''==c ||
          '`'==c ||
          '~'==c ||
          '['==c ||
          ']'==c ||
          '{'==c ||
          '}'==c
      )
        desc += c.ToString();
      else
        if (Char.IsLetterOrDigit(c))
          desc += c.ToString();
    }

    return desc;
  }

  /// <summary>
  /// Matches placeholders without regard to case. It first replaces each %VirtualFileName%, each
  /// %VirtualFileDate% (raw date followed by raw time), %Originator%, %Destination% and %UserData%,
  /// then %CurrentTime%, then %GUID%, and last one %VirtualFileDate:format% token.
  /// </summary>
  public string fileDescFromFormat(string sFormat) {
  
    string ret = updateVariable(sFormat, "%VirtualFileName%", generateFileDesc());
    
    ret = updateVariable(ret, "%VirtualFileDate%", virtualFileDate + virtualFileTime);
    ret = updateVariable(ret, "%Originator%", originator);
    ret = updateVariable(ret, "%Destination%", destination);
    ret = updateVariable(ret, "%UserData%", userData);

    // Calls getCurrentTimeString again until its result differs from the value any instance last
    // used, so back-to-back expansions do not repeat a time string; it spins for as long as the
    // text stays the same.
    if (containsVariable(ret, "%CurrentTime%"))
    {
      string curTime = "";
      curTime = getCurrentTimeString();
      while (curTime.Equals(static_gen)){
        curTime = getCurrentTimeString();
      }
      static_gen = curTime;
      ret = updateVariable(ret, "%CurrentTime%", curTime);
    }

    if (containsVariable(ret, "%GUID%"))
    {
      // Every %GUID% in the text gets the same value, with hyphens removed and letters
      // upper-cased.
      ret = updateVariable(ret, "%GUID%", JqY.w().Replace("-","").ToUpper(System.Globalization.CultureInfo.InvariantCulture));
    }
    string vFileDarseString = "%VirtualFileDate:";

    // Only the first %VirtualFileDate:...% token is expanded. For "x%VirtualFileDate:yyyy%", fIdx
    // is 1, fsIdx is 1 + 17 = 18 and feIdx is the next percent sign at 22. The format between them
    // goes to parseFCHeaderDate, and the whole token, closing percent included, is replaced.
    if (containsVariable(ret, vFileDarseString))
    {
      int fIdx = ret.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf(vFileDarseString.ToLower(System.Globalization.CultureInfo.InvariantCulture), StringComparison.Ordinal);
      int fsIdx = fIdx + vFileDarseString.Length;
      int feIdx = ret.IndexOf("%", fsIdx, StringComparison.Ordinal);
      // A token with no closing percent sign gives feIdx -1. An empty format gives feIdx equal to
      // fsIdx. In both cases the text is left as it is.
      if (feIdx > fsIdx && fIdx >= 0)
      {
        String sDateFormat = JqY.UO(ret, fsIdx, feIdx);
        String fileVariableDate = parseFCHeaderDate(virtualFileDate, virtualFileTime, sDateFormat);
          ret = JqY.UO(ret, 0, fIdx) + fileVariableDate + JqY.KW(ret, feIdx + 1);
      }

    }
    return ret;
  }

  private static string getCurrentTimeString()
  {
    return new NC().M("");
  }

  /// <summary>
  /// Case-insensitive containment test; null on either side gives false.
  /// </summary>
  private static bool containsVariable(String searchIn, String toFind) {
    if (searchIn == null || toFind == null) return false;

    return (searchIn.ToLower(System.Globalization.CultureInfo.InvariantCulture).Contains(toFind.ToLower(System.Globalization.CultureInfo.InvariantCulture)));
  }

  /// <summary>
  /// Replaces every non-overlapping match of toFind, found in lower-cased copies, while copying the
  /// untouched parts from the original source so their case is kept. A null or empty source or
  /// toFind, a null toReplace, or no match returns source unchanged.
  /// </summary>
  private static String updateVariable(String source, String toFind, String toReplace) {
    if (source == null || source.Length == 0 ||
      toFind == null || toFind.Length == 0 ||
      toReplace == null) return source;

    // Do a case insensitive search and replace with toReplace

    String lSource = source.ToLower(System.Globalization.CultureInfo.InvariantCulture);
    String lToFind = toFind.ToLower(System.Globalization.CultureInfo.InvariantCulture);
    int fIdx = lSource.IndexOf(lToFind, StringComparison.Ordinal);

    if (fIdx < 0) return source;

    System.Text.StringBuilder sb = new System.Text.StringBuilder();

    int pIdx = 0;

    while (fIdx >= 0) {
      if (fIdx > pIdx) sb.Append(JqY.UO(source, pIdx, fIdx));
      sb.Append(toReplace);

      pIdx = fIdx + toFind.Length;
      fIdx = lSource.IndexOf(lToFind, pIdx, StringComparison.Ordinal);
    }

    // The tail after the last match is copied only when something remains; a match at the very end
    // leaves nothing to add.
    if (pIdx > 0 && pIdx < source.Length) sb.Append(JqY.KW(source, pIdx));

    return sb.ToString();
  }

  /// <summary>
  /// Joins date and time and renders them in dateFormat. A 12-character join, 6 date plus 6 time
  /// characters, becomes "20" + 12 + "0000", which is 18 characters, the same length as an
  /// 8-character date plus a 10-character time. Any exception is turned into Jqo code 680.
  /// </summary>
  public static String parseFCHeaderDate(string sDate, string sTime, string dateFormat) {
    try {
      String t = sDate + sTime;
      if (t.Length == 12)
        t = "20" + t + "0000";

      NC dt = new NC(NC.h(t, false));
      return dt.M(dateFormat);
    }
    catch (System.Exception) {
      throw new Jqo(680, "Invalid date timestamp.");
    }
  }

  /// <summary>
  /// A null or empty timestamp gives an empty string without parsing.
  /// </summary>
  public static String parseFCHeaderDate(String timestamp, int fileFormat) {
    if(timestamp == null || timestamp.Length == 0)
        return "";
    NC dt = new NC(NC.h(timestamp, false));
    if (fileFormat >= 2) {
      return dt.M("");
    }
    else
      return dt.M("");
  }

  /// <summary>
  /// Offsets are running sums of the widths putToBin writes after its tag. The name takes 1 + 26 =
  /// 27. Then 3 reserved characters put a long date at 30 and its time at 38, or 9 reserved put a
  /// short date at 36 and its time at 42; both end at 48. int.Parse throws on a non-numeric size
  /// field.
  /// </summary>
  public void init(byte[] filePtr, int filePos, int fileFormat) {
    this.Reset();

    this.virtualFilename = JqY.UC(filePtr, filePos + 1, 26).Trim();
    if(fileFormat < 2) {
      this.virtualFileDate = JqY.UC(filePtr, filePos + 36, 6);
      this.virtualFileTime = JqY.UC(filePtr, filePos + 42, 6);
    }
    else {
      this.virtualFileDate = JqY.UC(filePtr, filePos + 30, 8);
      this.virtualFileTime = JqY.UC(filePtr, filePos + 38, 10);
    }

    this.userData = JqY.UC(filePtr, filePos + 48, 8).Trim();
    this.destination = JqY.UC(filePtr, filePos + 56, 25).Trim();
    this.originator = JqY.UC(filePtr, filePos + 81, 25).Trim();
    // The letter is stored as read; getFileFormat turns an unknown letter into 0.
    this.mFileFormat = JqY.UC(filePtr, filePos + 106, 1);
    this.maximumRecordSize = int.Parse(JqY.UC(filePtr, filePos + 107, 5));

    // Only format 3 reads the wide sizes, the security fields and the description, whose length is
    // the 3-digit field at offset 162. For other formats, originalSize, securityLevel and the
    // compression and enveloping fields keep whatever they held before.
    if(fileFormat == 3) {
      this.totalSize = int.Parse(JqY.UC(filePtr, filePos + 112, 13));
      this.originalSize = int.Parse(JqY.UC(filePtr, filePos + 125, 13));
      this.virtualFileSize = int.Parse(JqY.UC(filePtr, filePos + 138, 17));
      this.securityLevel = int.Parse(JqY.UC(filePtr, filePos + 155, 2));
      this.cipherSuite = int.Parse(JqY.UC(filePtr, filePos + 157, 2));
      this.cFileCompressionAlgorithm = int.Parse(JqY.UC(filePtr, filePos + 159, 1));
      this.cVirtualFileEnvelopingFormat = int.Parse(JqY.UC(filePtr, filePos + 160, 1));
      this.senderSignature = JqY.UC(filePtr, filePos + 161, 1);
      int fileDescLength = int.Parse(JqY.UC(filePtr, filePos + 162, 3));
      this.mVirtualFileDescription = (fileDescLength > 0) ? JqY.UY(filePtr, filePos + 165, fileDescLength) : "";
    }
    else {
      this.totalSize = int.Parse(JqY.UC(filePtr, filePos + 112, 7));
      this.virtualFileSize = int.Parse(JqY.UC(filePtr, filePos + 119, 9));
    }
  }

  /// <summary>
  /// Must stay in step with init. The reserved gap is 3 characters from fileFormat 2 and 9 below
  /// it, so the time field ends at position 48 either way.
  /// </summary>
  public void putToBin(JBr fp, int fileFormat) {
    fp.L("H");
    fp.Y(virtualFilename, 26, "Virtual Filename");
    if(fileFormat >= 2) {
      fp.Y("", 3, "Reserved");
      fp.Y(virtualFileDate, 8, "Viatual File Date");
      fp.Y(virtualFileTime, 10, "Viatual File Time");
    }
    else {
      fp.Y("", 9, "Reserved");
      fp.Y(virtualFileDate, 6, "Viatual File Date");
      fp.Y(virtualFileTime, 6, "Viatual File Time");
    }
    fp.Y(userData, 8, "User Data");
    fp.Y(destination, 25, "Destination");
    fp.Y(originator, 25, "Originator");
    fp.Y(mFileFormat, 1, "File Format");
    fp.D(maximumRecordSize, 5, "Maximum Record Size");
    // Below 3 the 7- and 9-digit size fields are written. Otherwise the wide fields and the
    // security block follow, ending with the description bytes preceded by their count in 3
    // digits, so the description must stay under 1000 bytes.
    if(fileFormat < 3) {
      fp.D(totalSize, 7, "File Size, 1K blocks");
      fp.D(virtualFileSize, 9, "Restart Position");
    }
    else {
      fp.D(totalSize, 13, "File Size, 1K blocks");
      fp.D(originalSize, 13, "Original File Size, 1K blocks");
      fp.D(virtualFileSize, 17, "Restart Position");
      fp.D(securityLevel, 2, "Security Level");
      fp.D(cipherSuite, 2, "Cipher Suite Selection");
      fp.D(cFileCompressionAlgorithm, 1, "File compression algorithm");
      fp.D(cVirtualFileEnvelopingFormat, 1, "File enveloping format.");
      fp.Y(senderSignature, 1, "Signed EERP request.");
      byte[] desc = JqY.Up(mVirtualFileDescription);
      fp.D(desc.Length, 3, "Virtual File Description Length");
      fp.w(desc);
    }
  }

  public void initEivt(NC dt, int fileFormat) {
    this.init(dt.M("yyyyMMddHHmmss%"), fileFormat);
  }

  /// <summary>
  /// Splits timestamp after 8 characters from format 2, or after 6 below it, into date and the
  /// remaining time text. It does not call Reset, so other fields stay as they are.
  /// </summary>
  public void init(String timestamp, int fileFormat) {
    if (fileFormat >= 2) {
      this.virtualFileDate = JqY.UO(timestamp, 0, 8);
      this.virtualFileTime = JqY.KW(timestamp, 8);
    }
    else {
      this.virtualFileDate = JqY.UO(timestamp, 0, 6);
      this.virtualFileTime = JqY.KW(timestamp, 6);
    }
  }

  /// <summary>
  /// Creates mSMIME with the digest name from getCipherSuiteParams; any failure becomes Jqo code
  /// 10220 carrying the original message.
  /// </summary>
  public void createCrypto() {
    try {
      mSMIME = new ox(getCipherSuiteParams());
      mSMIME.j();
    }
    catch (System.Exception e) {
      throw new Jqo(10220, "Unknown crypto error: " + Jqo.B(e));
    }
  }

  /// <summary>
  /// Throws NullReferenceException if createCrypto has not run.
  /// </summary>
  public void encrypt(byte[] data) {
    mSMIME.Y(data);
  }

  public void encryptFinish() {
    // A null result is stored as an empty array, so geteSSKEYHEX then returns "".
    vESSKEY = mSMIME.w();
    if (vESSKEY == null) vESSKEY = new byte[0];
  }

  /// <summary>
  /// True when JMg.E gives a value other than -1 for the file name; getCertID returns that same
  /// value.
  /// </summary>
  public bool hasCert() {
    return !(JMg.E(this.virtualFilename) == -1);
  }

  public int getCertID() {
    return JMg.E(this.virtualFilename);
  }
}
}
