namespace alviVia {
using System;

/// <summary>
/// Stream which passes the data read from an underlying stream on to a converter
/// under the name of this stream.
/// </summary>
internal sealed class Jtx : JaJ {
    private string streamName = "";
    private JeC converter = null;
    private JaJ inner = null;
    private bool closeInner = true;

    public Jtx (JaJ b, JeC c, string d) : this(b, c, d, null, true) {
    }

    /// <summary>
    /// Constructs the stream.
    /// </summary>
    /// <param name="b">The underlying stream.</param>
    /// <param name="c">The converter object to convert.</param>
    /// <param name="d">
    /// The stream name can be specified so later it is possible to query the stream from the
    /// converter instance by this name.
    /// </param>
    public Jtx (JaJ b, JeC c, string d, string f, bool g) {
  inner = b;
  converter = c;
  // A null name is stored as an empty string, so the converter is always called with a non-null
  // stream name.
  if (d == null) d = "";
  streamName = d;
  closeInner = g;
  // A first name is registered with the converter only when both the converter and a non-empty f
  // are given.
  if (converter != null && f != null && f.Length > 0) converter.M(streamName, f);
 }

    public override int Qe() {
   return inner.Qe();
  }
    private byte[] singleByte = new byte[1];
 public override int Ql() {
  int a = inner.Ql();
  // End of stream (-1) is passed back to the caller without notifying the converter.
  if (a == -1) {
  }
  else {
   // Reuses a one-element buffer to pass the byte on, so the converter must not keep that array.
   singleByte[0] = (byte)(a & 0xff);
   if (converter != null) converter.n(streamName, singleByte, 0, 1);
  }
  return a;
 }
 public override int T(byte[] b, int c, int d) {
  d = inner.T(b, c, d);
  // Only bytes actually read are copied. A read of 0 or less is never forwarded.
  if (d > 0 && converter != null) {
      converter.n(streamName, b, c, d);
  }
  return d;
 }

 public async override System.Threading.Tasks.Task<int> l(byte[] b, int c, int d,System.Threading.CancellationToken token) {
  d = await inner.l(b, c, d,token);
  if (d > 0 && converter != null) {
   converter.n(streamName, b, c, d);
  }
  return d;
 }
 public override void QN() {
   // A wrapped Jtx is always closed, even when closeInner is false, so a whole chain of copying
   // wrappers is closed together. IOException on close is ignored.
   if (closeInner || inner is Jtx) {
   try {
    inner.QN();
   }
   catch (System.IO.IOException) {
   }
  }
 }
}

}
