/*
 * Pairs a sender name with a Joi list of No content items. Reset blanks the name and replaces the
 * list with a new empty one, which addContent adds to.
 */
using System;
using nsoftware.IPWorksEDISSL;
using nsoftware.IPWorksEDI;
using alviVia;


namespace nsoftware.IPWorksEDISSL {
internal sealed class DataPayload {
  private string mSenderName;
  private Joi mContent;

  public DataPayload() {
    Reset();
  }

  public void Reset() {
    mSenderName = "";
    mContent = new Joi();
  }

  public void setSenderName(String s) {
    mSenderName = s;
  }

  public void addContent(No a) {
    mContent.Add(a);
  }
}
}
