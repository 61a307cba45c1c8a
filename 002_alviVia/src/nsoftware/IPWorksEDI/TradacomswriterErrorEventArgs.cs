namespace nsoftware.IPWorksEDI {
	using System;
  using nsoftware.async;
  /// <summary>
  ///   The set of parameters reported in the Error event of Tradacomswriter.
  /// </summary>
  public class TradacomswriterErrorEventArgs : EventArgs {
    /// <summary>
    /// Set by the firing code from the component's charset; the error fields hold plain values and
    /// do not use it.
    /// </summary>
    internal string Charset = null;

    /// <summary>
    /// The fields are filled by Tradacomswriter before the event fires; handlers only read them.
    /// </summary>
    internal int _ErrorCode = 0;
    /// <summary>
    ///<para>Code indicating the error that occurred.</para>
    /// </summary>
    public int ErrorCode {
      get { return _ErrorCode; }
    }

    internal string _Description = null;
    /// <summary>
    ///<para>A string containing the description of the error.</para>
    /// </summary>
    public string Description {
      get { return _Description; }
    }

  }

}
