// Copied from src/nsoftware/IPWorksEDI/gisbreceiver.cs: the async public namespace uses GisbreceiverLogEventArgs but lacked it.
using System;
using System.ComponentModel;
using System.Threading;
using System.Text;
using alviVia;
namespace nsoftware.@async.IPWorksEDI {

  public class GisbreceiverLogEventArgs : EventArgs {
    public string LogType {
      get { return _LogType; }
    }

    public string LogMessage {
      // With no bytes, this returns null when Charset is unset and an empty string otherwise. With
      // bytes, Encoding.GetEncoding(Charset) throws if Charset is null or names no known encoding.
      get { if (LogMessageB == null) return Charset == null ? null : "";  return System.Text.Encoding.GetEncoding(Charset).GetString(LogMessageB); }
    }
    public byte[] LogMessageB {
      // Each read returns a fresh copy, so a caller that edits the array cannot alter the stored
      // message.
      get { if (_LogMessageB == null) return null; return (byte[])_LogMessageB.Clone(); }
    }
    internal byte[] _LogMessageB = null;

    internal string Charset = null;
    internal string _LogType = null;

    public GisbreceiverLogEventArgs() {
    }
  }
}
