/*
 * Two Stream wrappers around an inner stream. BufferedReadStream can serve reads and position
 * changes from an in-memory buffer placed in front of the inner stream, while ForwardingStream
 * passes every call straight through. Both close the inner stream when they are closed. In both,
 * Write, SetLength, Seek and Flush go directly to the inner stream.
 */
using System;

namespace alviVia {
internal sealed class BufferedReadStream : System.IO.Stream {
 private System.IO.Stream inner;
 /// <summary>
 /// When set, holds bytes read from inner, of which bufferFilled are valid and bufferPosition marks
 /// the next to return; the buffer's first byte sits at inner.Position minus bufferFilled.
 /// </summary>
 private byte[] buffer = null;
 private int bufferFilled = 0;
 private int bufferPosition = 0;
 public BufferedReadStream(System.IO.Stream stream) {
  inner = stream;
 }
 public override bool CanRead  {
  get { return inner.CanRead ; }
 }
 public override bool CanSeek  {
  get { return inner.CanSeek ; }
 }
 public override bool CanWrite  {
  get { return inner.CanWrite ; }
 }
 public override void Flush() {
  inner.Flush () ;
 }
 public override long Length  {
  get { return inner.Length ; }
 }
 public override long Position  {
  // Maps back to the logical position: with inner at 100, 8 bytes filled and index 3, the getter
  // reports 95.
  get { if (this.buffer != null) return inner.Position - bufferFilled + this.bufferPosition; else return inner.Position ; }
  set {
   if (this.buffer != null) {
    long bufferStart = inner.Position - bufferFilled;
    // A target inside the buffer's capacity is handled by filling the buffer further and moving
    // the index. A target still beyond the filled bytes after that throws, and any target outside
    // the buffer drops it and moves inner.
    if (value >= bufferStart && value < bufferStart + this.buffer.Length) {
     this.FillBuffer();
     if (value < bufferStart + bufferFilled) {
      this.bufferPosition = (int) (value - bufferStart) ;
      return ;
     }
     throw new System.Exception("Cannot set position") ;
    }
    this.buffer = null;
   }
   inner.Position  = value ;
  }
 }
 public override int Read(byte[] data, int offset, int count) {
  if (this.buffer != null) {
   this.FillBuffer () ;
   int copied = System.Math. Min(count, bufferFilled - this.bufferPosition) ;
   System.Array. Copy(this.buffer, this.bufferPosition, data, offset, copied) ;
   this.bufferPosition += copied;
   offset += copied;
   count -= copied;
   // A partly filled buffer means inner has run out, so only the copied bytes are returned.
   // Otherwise the buffer is dropped and the rest comes directly from inner: with a full 8-byte
   // buffer at index 6 and count 5, 2 bytes are copied and up to 3 more are read from inner.
   if (bufferFilled < this.buffer.Length || count == 0) return copied;
   else {
    this.buffer = null;
    return inner.Read(data, offset, count) + copied;
   }
  }
  else return inner.Read(data, offset, count) ;
 }
 public override long Seek(long offset, System.IO.SeekOrigin origin) {
  return inner.Seek (offset, origin) ;
 }
 public override void SetLength(long length) {
  inner.SetLength (length) ;
 }
 public override void Write(byte[] data, int offset, int count) {
  inner.Write (data, offset, count) ;
 }
 private void FillBuffer() {
  // Only the unfilled tail is topped up; a zero-byte read leaves bufferFilled unchanged.
  if (this.buffer != null && bufferFilled < this.buffer.Length) {
   int read = inner.Read(this.buffer, bufferFilled, this.buffer.Length - bufferFilled) ;
   bufferFilled += read;
  }
 }
 public override void Close() {
  base. Close();
  if (inner != null) {
   inner.Close () ;
   // Clearing inner keeps a second Close from closing it again.
   inner = null ;
  }
 }
}
internal sealed class ForwardingStream : System.IO.Stream {
 private System.IO.Stream inner;
 public ForwardingStream(System.IO.Stream stream) {
  inner = stream;
 }
 public override bool CanRead  {
  get { return inner.CanRead ; }
 }
 public override bool CanSeek  {
  get { return inner.CanSeek ; }
 }
 public override bool CanWrite  {
  get { return inner.CanWrite ; }
 }
 public override void Flush() {
  inner.Flush () ;
 }
 public override long Length  {
  get { return inner.Length ; }
 }
 public override long Position  {
  get { return inner.Position ; }
  set { inner.Position  = value ; }
 }
 public override int Read(byte[] data, int offset, int count) {
  return inner.Read (data, offset, count) ;
 }
 public override long Seek(long offset, System.IO.SeekOrigin origin) {
  return inner.Seek (offset, origin) ;
 }
 public override void SetLength(long length) {
  inner.SetLength (length) ;
 }
 public override void Write(byte[] data, int offset, int count) {
  inner.Write (data, offset, count) ;
 }
 public override void Close() {
  base. Close();
  if (inner != null) {
   inner.Close();
  }
 }
}
}
