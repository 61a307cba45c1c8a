/*
 * Passes S/MIME errors on to whichever owner it was built with, an AsyncOftpClientEngine or an
 * AsyncOftpSession, adding the prefix "SMIME: ". The other two JSf callbacks, cb and cA, have
 * empty bodies and do nothing.
 */
using nsoftware.IPWorksEDISSL;
using nsoftware.IPWorksEDI;
using alviVia;

namespace nsoftware.IPWorksEDISSL {
internal sealed class SMIMEHandler : JSf {
  private AsyncOftpClientEngine mOwner = null;
  private AsyncOftpSession mSecondaryOwner = null;

  public SMIMEHandler(AsyncOftpClientEngine owner) {
    this.mOwner = owner;
    mSecondaryOwner = null;
  }

  public SMIMEHandler(AsyncOftpSession owner) {
    this.mOwner = null;
    mSecondaryOwner = owner;
  }

  public void FireError(int code, string description) {
    if (this.mOwner != null) this.mOwner.FireError(code, "SMIME: " + description);
    if (mSecondaryOwner != null) mSecondaryOwner.FireError(code, "SMIME: " + description);
  }

  public void cb(string first, string second, string third, string fourth) {
  }

  public void cA(string first, string second, string third, byte[] data) {
  }
}
}
