namespace nsoftware.IPWorksEDI {
	using System;
  using nsoftware.async;
  /// <summary>
  ///   The set of parameters reported in the Output event of Tradacomswriter.
  /// </summary>
  public class TradacomswriterOutputEventArgs : EventArgs {
    /// <summary>
    /// Charset used to decode the output bytes when OutputData is read.
    /// </summary>
    internal string Charset = null;

    /// <summary>
    /// Holds the same array passed to FireOutput, not a copy.
    /// </summary>
    internal byte[] _OutputDataB = null;
    /// <summary>
    ///<para>Ready to output. Write this data to the OutputStream.</para>
    /// </summary>
    public byte[] OutputDataB {
      get { return _OutputDataB; }
    }

    /// <summary>
    ///<para>Ready to output. Write this data to the <see cref="nsoftware.IPWorksEDI.Tradacomswriter.OutputFile"/>.</para>
    /// </summary>
    public string OutputData {
      // The bytes are decoded on every read, so cache the result when reading it repeatedly.
      get { return alviVia.BSx.V(_OutputDataB, Charset); }
    }

  }

}
