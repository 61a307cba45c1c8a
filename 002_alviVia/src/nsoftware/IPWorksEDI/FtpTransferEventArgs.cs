/*
 * Event data for transfer progress, exposing direction, byte count, percentage and a raw byte
 * chunk that only same-assembly code sets.
 */
using nsoftware.IPWorksEDI;

namespace nsoftware.IPWorksEDI{
  public class FtpTransferEventArgs : System.EventArgs {
  public int Direction { get { return _Direction; } }
  public long BytesTransferred { get { return _BytesTransferred; } }
  public int PercentDone { get { return _PercentDone; } }
  public byte[] TextB { get { return _TextB; } }
  /// <summary>
  /// Rebuilt on every read by passing TextB and Charset to alviVia.BSx.V; no result is stored.
  /// </summary>
  public string Text { get { return alviVia.BSx.V(TextB, Charset); } }
  internal string Charset = null;
  internal int _Direction = 0;
  internal long _BytesTransferred = 0;
  internal int _PercentDone = 0;
  internal byte[] _TextB = null;public FtpTransferEventArgs(){}}

}
