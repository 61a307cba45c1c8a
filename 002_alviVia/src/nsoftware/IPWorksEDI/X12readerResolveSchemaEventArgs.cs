/*
 * Data for schema resolution while reading X12: the transaction code and the standard version,
 * read-only in public and set through internal fields.
 */
using System;
using nsoftware.IPWorksEDI.ipworksedi;

namespace nsoftware.IPWorksEDI {
  public class X12readerResolveSchemaEventArgs : EventArgs {
    internal string Charset = null;
    public string TransactionCode { get { return _TransactionCode; } }
    internal string _TransactionCode = null;
    public string StandardVersion { get { return _StandardVersion; } }
    internal string _StandardVersion = null;
  }
}
