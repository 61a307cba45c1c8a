/*
 * Holds the fields of an end-to-end response for one file and moves them between three forms. It
 * reads received bytes, with parseEERP for the "E" layout and parseEERPInternal for the "N" layout
 * carrying creator, reason code and reason text. initFromHeader copies a DataHeader, and
 * createEERPForInternal or createNegativeEERPForInternal write the record back. In format 3 the
 * record ends with two length-prefixed byte fields, mSender and vESSKEY. The writers copy the
 * stored values, build the second field from misc_nonstatic_encryptEERP through an
 * AsyncSmimeEngine, or write empty fields.
 */
using System;
using nsoftware.IPWorksEDISSL;
using nsoftware.IPWorksEDI;
using alviVia;

namespace nsoftware.IPWorksEDISSL {
internal sealed class DataMailbox {
  private string virtualFilename;
  private string virtualFileDate;
  private string virtualFileTime;
  private string userData;
  private string virtualFileDestination;
  private string virtualFileOriginator;
  private string mCreator;
  /// <summary>
  /// 0 means not yet set; setReasonCode writes only while it is 0.
  /// </summary>
  private int mReasonCode;
  /// <summary>
  /// Reset sets it to true; misc_nonstatic_encryptEERP writes the creator only when it is true and
  /// a reason code is set.
  /// </summary>
  private bool mIsSigned;
  private byte[] mSender;
  private byte[] vESSKEY;
  private string mReasonText;

  public DataMailbox() {
     this.Reset();
  }

  private void Reset() {
    this.virtualFilename = "";
    this.virtualFileDate = "";
    this.virtualFileTime = "";
    this.userData = "";
    this.virtualFileDestination = "";
    this.virtualFileOriginator = "";
    this.mSender = new byte[0];
    this.vESSKEY = new byte[0];
    mCreator = "";
    mReasonText = "";
    mReasonCode = 0;
    mIsSigned = true;
  }

  public String getVirtualFilename() {
    return this.virtualFilename;
  }

  /// <summary>
  /// Formats on every call with no cache; a stored date that cannot be parsed throws from
  /// DataHeader.parseFCHeaderDate.
  /// </summary>
  public String getVirtualFileDate(String dateFormat) {
    return DataHeader.parseFCHeaderDate(virtualFileDate, virtualFileTime, dateFormat);
  }

  public String getVirtualFileDestination() {
    return virtualFileDestination;
  }

  public String getVirtualFileOriginator() {
    return virtualFileOriginator;
  }

  public byte[] getSender() {
    return this.mSender;
  }

  public string getSenderHex() {
    if (mSender.Length == 0) return ""; else return JqY.UI(mSender);
  }

  public byte[] geteSSKEY() {
    return this.vESSKEY;
  }

  public string geteSSKEYHEX() {
    if (vESSKEY.Length == 0) return ""; else return JqY.UI(vESSKEY);
  }

  public string getCreator() {
    return mCreator;
  }

  public string getReasonText() {
    return mReasonText;
  }

  public int getReasonCode() {
    return mReasonCode;
  }

  public bool isSigned() {
    return mIsSigned;
  }

  public void setVirtualFilename(String s) {
    this.virtualFilename = s;
  }

  /// <summary>
  /// Reformats dateValue through the two-argument parseFCHeaderDate, which returns "" for an empty
  /// value. It then splits the result after 8 characters from format 2, or after 6 below it.
  /// </summary>
  public void setVirtualFileDate(String dateValue, int fileFormat) {
    String timestamp = DataHeader.parseFCHeaderDate(dateValue, fileFormat);
    if (fileFormat >= 2) {
      virtualFileDate = JqY.UO(timestamp, 0, 8);
      virtualFileTime = JqY.KW(timestamp, 8);
    }
    else {
      virtualFileDate = JqY.UO(timestamp, 0, 6);
      virtualFileTime = JqY.KW(timestamp, 6);
    }
  }

  public void setVirtualFileDestination(String s) {
    virtualFileDestination = s;
  }

  public void setVirtualFileOriginator(String s) {
    virtualFileOriginator = s;
  }

  /// <summary>
  /// Null or empty gives an empty array; otherwise JqY.j produces the bytes.
  /// </summary>
  public void setSender(String s) {
    if(s == null || s.Length == 0)
      this.mSender = new byte[0];
    else
      this.mSender = JqY.j(s);
  }

  public void setESSKEY(String s) {
    if(s == null || s.Length == 0)
      this.vESSKEY = new byte[0];
    else
      this.vESSKEY = JqY.j(s);
  }

  public void setCreator(String s) {
    this.mCreator = s;
  }

  /// <summary>
  /// Keeps the first non-empty reason, so later calls are ignored once text is set;
  /// setReasonTextStrict always overwrites.
  /// </summary>
  public void setReasonText(String s) {
    if (mReasonText == null || mReasonText.Length == 0) {        
       mReasonText = s;
    }
  }

  public void setReasonTextStrict(String s) {    
    mReasonText = s;
  }

  /// <summary>
  /// The first nonzero code wins: setReasonCode(3) then setReasonCode(5) leaves 3.
  /// setReasonCodeStrict overwrites.
  /// </summary>
  public void setReasonCode(int i) {
    if (mReasonCode == 0) {
      mReasonCode = i;
    }
  }

  public void setReasonCodeStrict(int i) {
    mReasonCode = i;
  }

  public void setSigned(bool b) {
    mIsSigned = b;
  }

  /// <summary>
  /// Builds the plain bytes that both writers hand to the S/MIME engine. In order: name, date and
  /// time (8 and 10 wide from format 2, 6 and 6 below), destination, originator, the creator only
  /// for a signed record with a nonzero reason code, then the raw mSender bytes with no length
  /// prefix.
  /// </summary>
  public byte[] misc_nonstatic_encryptEERP(int fileFormat) {
    JBr fp = new JBr(false);

    fp.Y(virtualFilename, 26, "Virtual File Name");
    if(fileFormat >= 2) {
      fp.Y(virtualFileDate, 8, "Virtual File Date");
      fp.Y(virtualFileTime, 10, "Virtual File Time");
    }
    else {
      fp.Y(virtualFileDate, 6, "Virtual File Date");
      fp.Y(virtualFileTime, 6, "Virtual File Time");
    }
    fp.Y(virtualFileDestination, 25, "Destination");
    fp.Y(virtualFileOriginator, 25, "Originator");
    if (mReasonCode != 0) {
      if(mIsSigned)
        fp.Y(mCreator, 25, "Creator");
    }
    fp.w(mSender);
    return fp.X();
  }

  /// <summary>
  /// Uses the same offsets as DataHeader.init up to the originator, which ends at 106. In format 3,
  /// bytes 106 and 107 carry the sender length, which the writers put high byte first. The sender
  /// and key are read only when byte 107 is nonzero.
  /// </summary>
  public void parseEERP(byte[] filePtr, int filePos, int fileFormat) {
    Reset();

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
    this.virtualFileDestination = JqY.UC(filePtr, filePos + 56, 25).Trim();
    this.virtualFileOriginator = JqY.UC(filePtr, filePos + 81, 25).Trim();
    if(fileFormat == 3 && filePtr[filePos+107]!=0) {
      int senderLength = JBr.be(filePtr[filePos+106],filePtr[filePos+107]);
      // Checks senderLength + 2 so the two key-length bytes after the sender are inside the buffer
      // before they are read.
      checkRange(filePtr, filePos+108, senderLength + 2);
      this.mSender=JqY.S(filePtr,filePos+108,senderLength);
      int eml=filePos+108+senderLength;
      int keyLength = JBr.be(filePtr[eml],filePtr[eml+1]);
      checkRange(filePtr, eml+2, keyLength);
      this.vESSKEY=JqY.S(filePtr,eml+2,keyLength);
    }
  }

  /// <summary>
  /// Throws InvalidDataException unless offset and length fit in buf. Comparing offset with
  /// buf.Length - length avoids the int overflow that offset + length could hit. For example, a
  /// 10-byte buffer with offset 8 and length 3 fails because 8 &gt; 7.
  /// </summary>
  private static void checkRange(byte[] buf, int offset, int length) {
    if (buf == null || offset < 0 || length < 0 || offset > buf.Length - length)
      throw new System.IO.InvalidDataException("Record length exceeds the received data.");
  }

  /// <summary>
  /// Reads the "N" layout that createNegativeEERPForInternal writes for format 2 and above. The
  /// date is at 33 and the time at 41 (1 + 26 + 6 reserved), then destination, originator and
  /// creator of 25 characters each. A 2-digit reason code sits at 126 and a 3-digit text length at
  /// 128, with the text at 131. These long-date offsets are used whatever fileFormat is.
  /// </summary>
  public void parseEERPInternal(byte[] filePtr, int filePos, int fileFormat) {
    Reset();

    this.virtualFilename = JqY.UC(filePtr, filePos + 1, 26).Trim();
    this.virtualFileDate = JqY.UC(filePtr, filePos + 33, 8);
    this.virtualFileTime = JqY.UC(filePtr, filePos + 41, 10);

    this.virtualFileDestination = JqY.UC(filePtr, filePos + 51, 25).Trim();
    this.virtualFileOriginator = JqY.UC(filePtr, filePos + 76, 25).Trim();
    this.mCreator = JqY.UC(filePtr, filePos + 101, 25).Trim();
    this.mReasonCode = int.Parse(JqY.UC(filePtr, filePos + 126, 2));
    int textLength = int.Parse(JqY.UC(filePtr, filePos + 128, 3));
    checkRange(filePtr, filePos + 131, textLength);
    this.mReasonText = JqY.UC(filePtr, filePos + 131, textLength);
    // Format 3 needs the two length bytes after the text. Sender and key are read only when the
    // second of those bytes is nonzero, with the same range checks as parseEERP.
    if(fileFormat == 3) {
      checkRange(filePtr, filePos + 131 + textLength, 2);
      if(filePtr[filePos+131+textLength+1]!=0) {
        int arrayLength;
        int eml=filePos+131+textLength;
        arrayLength = JBr.be(filePtr[eml],filePtr[eml+1]);
        checkRange(filePtr, eml+2, arrayLength + 2);
        this.mSender=JqY.S(filePtr,eml+2,arrayLength);
        eml+=2+arrayLength;
        arrayLength = JBr.be(filePtr[eml],filePtr[eml+1]);
        checkRange(filePtr, eml+2, arrayLength);
        this.vESSKEY=JqY.S(filePtr,eml+2,arrayLength);
      }
    }
  }

  /// <summary>
  /// Swaps the addresses: the header's originator becomes this record's destination, and its
  /// destination becomes the originator. mSender takes the header's vESSKEY array itself, not a
  /// copy.
  /// </summary>
  public void initFromHeader(DataHeader header) {
    this.virtualFilename = header.getVirtualFilename();
    this.virtualFileDate = header.getVirtualFileDate();
    this.virtualFileTime = header.getVirtualFileTime();
    this.userData = header.getUserData();
    this.virtualFileDestination = header.getOriginator();
    this.virtualFileOriginator = header.getDestination();
    this.mSender = header.geteSSKEY();
  }

  /// <summary>
  /// Writes an "E" record. The reserved gap is 3 characters from format 2 and 9 below it, as in
  /// DataHeader.putToBin, and user data is always written blank.
  /// </summary>
  public void createEERPForInternal(JBr fp, int fileFormat, No theCert, Object o, Boolean hasCert) {
    fp.L("E");
    fp.Y(virtualFilename, 26, "Virtual File Name");
    if(fileFormat >= 2) {
      fp.Y("", 3, "Reserved");
      fp.Y(virtualFileDate, 8, "Virtual File Date");
      fp.Y(virtualFileTime, 10, "Virtual File Time");
    }
    else {
      fp.Y("", 9, "Reserved");
      fp.Y(virtualFileDate, 6, "Virtual File Date");
      fp.Y(virtualFileTime, 6, "Virtual File Time");
    }
    fp.Y("", 8, "User Data");
    fp.Y(virtualFileDestination, 25, "Destination");
    fp.Y(virtualFileOriginator, 25, "Originator");
    // Each byte field carries a two-byte length, high byte first, so lengths above 65535 do not
    // fit. With hasCert, the stored mSender and vESSKEY are written as they are. Otherwise a given
    // theCert is used to build the second field from misc_nonstatic_encryptEERP, and that field is
    // also kept in vESSKEY. With neither, four zero bytes write two empty fields.
    if(fileFormat == 3) {
      if(hasCert) {
        byte[] eerp = mSender;
        byte[] key = vESSKEY;
        fp.n(eerp.Length >> 8 & 0xff);
        fp.n(eerp.Length & 0xff);
        fp.w(eerp);
        fp.n(key.Length >> 8 & 0xff);
        fp.n(key.Length & 0xff);
        fp.w(key);
      }
      else if (theCert != null) {
        byte[] preESSKEY = mSender;
        AsyncSmimeEngine smime = new AsyncSmimeEngine(null, o);
        smime.Uw(false);
        Jor.o<string>(smime.U("IncludeHeaders=false"));
        Jor.o<string>(smime.U("IncludeInternalHeaders=false"));
        smime.M(theCert);
        smime.UF(this.misc_nonstatic_encryptEERP(fileFormat));
        smime.UI(false);
        smime.k();
        byte[] eeischemaspassthrough = smime.wz();
        fp.n(preESSKEY.Length >> 8 & 0xff);
        fp.n(preESSKEY.Length & 0xff);
        fp.w(preESSKEY);
        fp.n(eeischemaspassthrough.Length >> 8 & 0xff);
        fp.n(eeischemaspassthrough.Length & 0xff);
        fp.w(eeischemaspassthrough);
        vESSKEY=eeischemaspassthrough;
      }
      else {
        fp.w(new byte[4]);
        mSender = new byte[0];
        vESSKEY = new byte[0];
      }
    }
    else {
      // Formats below 3 add no byte fields, and both arrays are emptied.
      mSender = new byte[0];
      vESSKEY = new byte[0];
    }
  }

  /// <summary>
  /// Writes an "N" record with creator, reason code and reason text, then the same format-3 byte
  /// fields as createEERPForInternal. An empty creator falls back to the originator before anything
  /// is written.
  /// </summary>
  public void createNegativeEERPForInternal(JBr fp, int fileFormat, No theCert, Object o, Boolean hasCert) {
    // Set defaults for some fields
    if (mCreator.Length == 0) mCreator = virtualFileOriginator;
    if (mReasonText == null) mReasonText = "";
    // The reason text length is the byte count written in 3 digits, so text over 999 bytes does
    // not fit.
    byte[] reasonText = JqY.Up(mReasonText);

    fp.L("N");
    fp.Y(virtualFilename, 26, "Virtual File Name");
    if(fileFormat >= 2) {
      // The reserved gap here is 6 characters from format 2, against 3 in the "E" record, so the
      // date starts at 33, where parseEERPInternal reads it.
      fp.Y("", 6, "Reserved");
      fp.Y(virtualFileDate, 8, "Virtual File Date");
      fp.Y(virtualFileTime, 10, "Virtual File Time");
    }
    else {
      fp.Y("", 9, "Reserved");
      fp.Y(virtualFileDate, 6, "Virtual File Date");
      fp.Y(virtualFileTime, 6, "Virtual File Time");
    }
    fp.Y(virtualFileDestination, 25, "Destination");
    fp.Y(virtualFileOriginator, 25, "Originator");
    fp.Y(mCreator, 25, "Creator");
    fp.D(mReasonCode, 2, "Reason code");
    fp.D(reasonText.Length, 3, "Reason text length");
    fp.w(reasonText);

    if(fileFormat == 3) {
      if(hasCert) {
        byte[] preESSKEY = mSender;
        byte[] key = vESSKEY;
        fp.n(preESSKEY.Length >> 8 & 0xff);
        fp.n(preESSKEY.Length & 0xff);
        fp.w(preESSKEY);
        fp.n(key.Length >> 8 & 0xff);
        fp.n(key.Length & 0xff);
        fp.w(key);
      }
      else if(theCert != null) {
        byte[] preESSKEY = mSender;
        AsyncSmimeEngine smime = new AsyncSmimeEngine(null, o);
        smime.Uw(false);
        Jor.o<string>(smime.U("IncludeHeaders=false"));
        Jor.o<string>(smime.U("IncludeInternalHeaders=false"));
        smime.M(theCert);
        smime.UF(this.misc_nonstatic_encryptEERP(fileFormat));
        smime.UI(false);
        smime.k();
        byte[] eeischemaspassthrough = smime.wz();
        fp.n(preESSKEY.Length >> 8 & 0xff);
        fp.n(preESSKEY.Length & 0xff);
        fp.w(preESSKEY);
        fp.n(eeischemaspassthrough.Length >> 8 & 0xff);
        fp.n(eeischemaspassthrough.Length & 0xff);
        fp.w(eeischemaspassthrough);
        vESSKEY=eeischemaspassthrough;
      }
      else {
        fp.w(new byte[4]);
        mSender = new byte[0];
        vESSKEY = new byte[0];
      }
    }
    else {
      mSender = new byte[0];
      vESSKEY = new byte[0];
    }
  }
}
}
