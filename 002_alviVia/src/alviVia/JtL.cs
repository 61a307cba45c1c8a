namespace alviVia {
using System;

/// <summary>
/// Join stream used to join an input stream and an output stream.
/// Write to the output stream and read from the input stream.
/// </summary>
internal sealed class JtL : JaJ{
 private JaJ output = null;
 private JaJ input = null;
 private bool closeInput = true;

 /// <summary>
 /// Constructs the stream.
 /// </summary>
 /// <param name="b">The input stream to read from.</param>
 /// <param name="c">The output stream to write to.</param>
 public JtL(JaJ b, JaJ c, bool d) {
  input = b;
  output = c;
  closeInput = d;
 }

 public override int Qe() {
   return input.Qe();
  }

 /// <summary>
 /// Every byte read is written to the output straight away, so the output receives exactly what the
 /// reader consumed.
 /// </summary>
 public override int Ql() {
   int b = input.Ql();
  if (b == -1) {
  }
  else {
   output.Wr(b);
  }

  return b;
 }
 public override int T(byte[] b, int c, int d) {
   d = input.T(b, c, d);
   if (d > 0) {
    output.O(b, c, d);
   }

   return d;
  }
 /// <summary>
 /// Closes the input first, then flushes the output and then closes it. The output is flushed
 /// before it is closed, so buffered data is written first.
 /// </summary>
 public override void QN() {
  // As in Jtx, an inner Jtx input is always closed, whatever closeInput says.
  if (closeInput || input is Jtx) {
   try {
    input.QN();
   }
   catch (System.IO.IOException) {
   }
  }

  try {
   output.QT();
  }
  catch (System.IO.IOException) {
  }
  catch (System.ObjectDisposedException) {
  }

  try {
   output.QN();
  }
  catch (System.IO.IOException) {
  }
 }
}

}
