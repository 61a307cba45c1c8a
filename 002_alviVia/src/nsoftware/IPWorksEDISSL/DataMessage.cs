/*
 * Holds the session parameters of a record tagged "X", read by init and written by putToBin at
 * matching offsets. compressionAlgorithm keeps the one-digit value as it appears in the record,
 * while its getter and setter use the codes 0 to 3. A value of 5 or more brings in the extra flag
 * at offset 47. Yes/no options are kept as "Y" or "N" strings.
 */
using System;
using nsoftware.IPWorksEDISSL;
using nsoftware.IPWorksEDI;
using alviVia;

namespace nsoftware.IPWorksEDISSL {
internal sealed class DataMessage {
  private string remoteSSID;
  private string remotePassword;
  private string userData;
  private string sendAndReceive;
  private string supportsCompression;
  private string supportsEERP;
  private string supportsInternalFile;
  private string supportsMode22;
  /// <summary>
  /// Record digit, not the API code: 1, 2, 4 and 5 map to 0, 1, 2 and 3.
  /// </summary>
  private int compressionAlgorithm;
  private int maximumRecordSize;
  private int settlementLevel;
  private byte[] userDataArray;

  public DataMessage() {
     this.Reset();
  }

  /** methods of class */
  public void Reset() {
    remoteSSID = "";
    remotePassword = "";
    userData = "";
    supportsEERP = "Y";
    supportsCompression = "N";
    supportsInternalFile = "N";
    sendAndReceive = "B";
    supportsMode22 = "N";
    // Defaults: digit 1, buffer size 2048, credit 99, EERP on, compression and internal files off,
    // both directions.
    compressionAlgorithm = 1;
    maximumRecordSize = 2048;
    settlementLevel = 99;
    userDataArray = JY.J;
  }

  public String getRemoteSSID() {
    return this.remoteSSID;
  }

  public String getRemotePassword() {
    return this.remotePassword;
  }

  public string getSendAndReceive() {
    return sendAndReceive;
  }

  /// <summary>
  /// B gives 0, S 1 and R 2; anything else is treated as B.
  /// </summary>
  public int getSendAndReceiveInt() {
    if(JqY.KQ(this.sendAndReceive, "B")) return 0; else if(JqY.KQ(this.sendAndReceive, "S")) return 1; else if(JqY.KQ(this.sendAndReceive, "R")) return 2; else return 0;
  }

  public int getMaximumRecordSize() {
    return this.maximumRecordSize;
  }

  public int getSettlementLevel() {
    return this.settlementLevel;
  }

  public int getCompressionAlgorithm() {
    // An unknown digit such as 3 maps to 3, the same as 5.
    switch(compressionAlgorithm) {
      case 1: return 0;
      case 2: return 1;
      case 4: return 2;
      case 5: return 3;
      default: return 3;
    }
  }

  public bool supportsMode22AndAbove() {
    return getBooleanValue(supportsMode22);
  }

  public void setRemoteSSID(String s) {
    this.remoteSSID = s;
  }

  public void setRemotePassword(String s) {
    this.remotePassword = s;
  }

  public void setSendAndReceive(String s) {
    this.sendAndReceive = s;
  }

  public void setSendAndReceive(int i) {
    if(i==0) this.sendAndReceive = "B"; else if(i==2) this.sendAndReceive = "R"; else if(i==1) this.sendAndReceive = "S"; else this.sendAndReceive = "B";
  }

  public void setMaximumRecordSize(int i) {
    this.maximumRecordSize = i;
  }

  public void setSettlementLevel(int i) {
    this.settlementLevel = i;
  }

  /// <summary>
  /// Out-of-range codes store 5, so they behave as code 3.
  /// </summary>
  public void setCompressionAlgorithm(int i) {
    switch(i) {
    case 0:
      compressionAlgorithm = 1;
      break;
    case 1:
      compressionAlgorithm = 2;
      break;
    case 2:
      compressionAlgorithm = 4;
      break;
    case 3:
      compressionAlgorithm = 5;
      break;
    default:
      compressionAlgorithm = 5;
      break;
    }
  }

  public void setSupportsMode22(bool b) {
    this.supportsMode22 = getStringBool(b);
  }

  private bool getBooleanValue(String t) {
    return JqY.KQ(t, "Y");
  }
  private String getStringBool(bool b) {
    return b ? "Y" : "N";
  }

  /// <summary>
  /// True only when the digit is 5 or more and the flag is "Y".
  /// </summary>
  public bool isGroupMessage() {
    return compressionAlgorithm >= 5 && getBooleanValue(supportsMode22);
  }

  public void init(byte[] filePtr, int filePos) {
    Reset();

    // Offsets: the digit at 1, SSID at 2-26, password at 27-34, buffer size at 35-39, one
    // character each at 40-43, credit at 44-46, and the flag at 47 only for digit 5 or more. User
    // data is at 52 and one more byte at 60. int.Parse throws on non-digits.
    compressionAlgorithm = int.Parse(JqY.UC(filePtr, filePos + 1, 1));
    this.remoteSSID = JqY.UC(filePtr, filePos + 2, 25).Trim();
    this.remotePassword = JqY.UC(filePtr, filePos + 27, 8).Trim();
    this.maximumRecordSize = int.Parse(JqY.UC(filePtr, filePos + 35, 5));
    sendAndReceive = JqY.UC(filePtr, filePos + 40, 1).Trim();
    supportsCompression = JqY.UC(filePtr, filePos + 41, 1).Trim();
    supportsEERP = JqY.UC(filePtr, filePos + 42, 1).Trim();
    supportsInternalFile = JqY.UC(filePtr, filePos + 43, 1).Trim();
    this.settlementLevel = int.Parse(JqY.UC(filePtr, filePos + 44, 3));
    if(compressionAlgorithm >= 5) {
      supportsMode22 = JqY.UC(filePtr, filePos + 47, 1).Trim();
    }
    this.userData = JqY.UC(filePtr, filePos + 52, 8).Trim();
    this.userDataArray = JqY.S(filePtr, filePos + 60, 1);
  }

  public void putToBin(JBr fp) {
    fp.L("X");
    fp.L(compressionAlgorithm.ToString() + "");
    fp.Y(remoteSSID, 25, "Remote SSID code");
    fp.Y(remotePassword, 8, "Remote Password");
    fp.D(maximumRecordSize, 5, "Data Exchange Buffer Size");
    fp.Y(sendAndReceive, 1, "Send/Receive Capabilities");
    fp.L(supportsCompression);
    fp.L(supportsEERP);
    fp.L(supportsInternalFile);
    fp.D(settlementLevel, 3, "Credit");
    // Both branches fill offsets 47 to 51 with 5 characters, so user data lands at 52, where init
    // reads it.
    if(compressionAlgorithm < 5) {
      fp.Y("", 5, "Reserved");
    }
    else {
      fp.L(isGroupMessage() ? "Y" : "N");
      fp.Y("", 4, "Reserved");
    }
    fp.Y(userData, 8, "User Data");
    fp.w(userDataArray);
  }

  /// <summary>
  /// True for B and R; false for S and for any other value.
  /// </summary>
  public bool isIPCOut() {
    return JqY.KQ(this.sendAndReceive, "B") || JqY.KQ(this.sendAndReceive, "R");
  }
}
}
