/*
 * Writes a status record tagged "F" followed by the queue status text, which is "00" for status 0
 * and otherwise comes from JMg.M. Format 3 adds the reason text from JMg.k with a 3-digit byte
 * count. Every format other than 0 ends with JY.J.
 */
using System;
using nsoftware.IPWorksEDISSL;
using nsoftware.IPWorksEDI;
using alviVia;

namespace nsoftware.IPWorksEDISSL {
internal sealed class DataMailboxItem {
  private int mQueueStatus;
  private string mReasonText;

  public DataMailboxItem() {
     this.Reset();
  }

  public void Reset() {
    mQueueStatus = 0;
    mReasonText = "";
  }

  public void setQueueStatus(int i) {
    mQueueStatus = i;
  }

  public void setReasonText(String t) {
    mReasonText = t;
  }

  public void createItemStatusData(JBr fp, int fileFormat) {
    String qitem = (mQueueStatus == 0) ? "00" : JMg.M(mQueueStatus);
    if(fileFormat == 3) {
      string itemLastReason = (mQueueStatus == 0) ? "" : JMg.k(mQueueStatus, mReasonText);
      byte[] length=JqY.Up(itemLastReason);
      fp.L("F");
      fp.L(qitem);
      fp.D(length.Length, 3, "ESID reson");
      fp.w(length);
      fp.w(JY.J);
    }
    else {
      if(fileFormat == 0) {
        fp.L("F");
        fp.L(qitem);
      }
      else {
        fp.L("F");
        fp.L(qitem);
        fp.w(JY.J);
      }
    }
  }

}
}
