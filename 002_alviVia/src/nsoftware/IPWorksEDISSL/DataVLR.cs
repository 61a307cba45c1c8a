/*
 * Collects a creation date, host and guid string with a Joi list of DataPayload objects. Reset
 * blanks the strings and starts a new empty list, which addMessage adds to.
 */
using System;
using nsoftware.IPWorksEDISSL;
using nsoftware.IPWorksEDI;
using alviVia;

namespace nsoftware.IPWorksEDISSL {
internal sealed class DataVLR {
  private string createDate;
  private string host;
  private string guid;
  private Joi mContacts;

  public DataVLR() {
     this.Reset();
  }

  /** methods of class */
  public void Reset() {
    createDate = "";
    host = "";
    guid = "";
    mContacts = new Joi();
  }

  public void setCreateDate(String s) {
    createDate = s;
  }

  public void setHost(String s) {
    host = s;
  }

  public void setGuid(String s) {
    guid = s;
  }

  public void addMessage(DataPayload a) {
    mContacts.Add(a);
  }
}
}
