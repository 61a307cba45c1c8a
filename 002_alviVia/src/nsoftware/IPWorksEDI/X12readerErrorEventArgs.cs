/*
 * Data for X12 reader errors: an error code and a description, both read-only in public and filled
 * through internal fields.
 */
using System;
using System.ComponentModel;
using nsoftware.IPWorksEDI.ipworksedi;

namespace nsoftware.IPWorksEDI {
  public class X12readerErrorEventArgs : EventArgs {
    internal string Charset = null;
    public int ErrorCode { get { return _ErrorCode; } }
    internal int _ErrorCode = 0;
    public string Description { get { return _Description; } }
    internal string _Description = null;
  }
}
