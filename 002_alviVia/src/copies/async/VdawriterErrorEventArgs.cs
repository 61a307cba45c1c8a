// Copied from src/nsoftware/IPWorksEDI/VdawriterErrorEventArgs.cs: the async public namespace uses VdawriterErrorEventArgs but lacked it.
using System;
using System.ComponentModel;
using nsoftware.IPWorksEDI.ipworksedi;
namespace nsoftware.@async.IPWorksEDI {
  /// <summary>
  /// Arguments for the Error event; values are filled in by FireError or ReportEventError.
  /// </summary>
  public class VdawriterErrorEventArgs : EventArgs {
    internal string Charset = null;
    public int ErrorCode { get { return _ErrorCode; } }
    internal int _ErrorCode = 0;
    public string Description { get { return _Description; } }
    internal string _Description = null;
  }
}
