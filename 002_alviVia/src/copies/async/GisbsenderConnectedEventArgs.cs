// Copied from src/nsoftware/IPWorksEDI/GisbsenderConnectedEventArgs.cs: the async public namespace uses GisbsenderConnectedEventArgs but lacked it.
using System;
using System.ComponentModel;
using alviVia;
namespace nsoftware.@async.IPWorksEDI {
  /// <summary>
  /// Fields are internal and read through properties, so only this assembly can fill them in.
  /// </summary>
  public class GisbsenderConnectedEventArgs : EventArgs {
    public int StatusCode {
      get { return _StatusCode; }
    }

    public string Description {
      get { return _Description; }
    }

    internal string Charset = null;
    internal int _StatusCode = 0;
    /// <summary>
    /// Stays null until assigned. An event raised without a description passes null.
    /// </summary>
    internal string _Description = null;

    public GisbsenderConnectedEventArgs() {
    }
  }
}
