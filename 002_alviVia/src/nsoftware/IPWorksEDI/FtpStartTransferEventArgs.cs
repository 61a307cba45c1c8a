/*
 * Event data exposing a direction value that handlers read but only same-assembly code sets.
 */
using nsoftware.IPWorksEDI;

namespace nsoftware.IPWorksEDI{
  public class FtpStartTransferEventArgs : System.EventArgs {
  public int Direction { get { return _Direction; } }
  internal string Charset = null;
  internal int _Direction = 0;public FtpStartTransferEventArgs(){}}

}
