/*
 * Adapts a System.IO.Stream to a read/write API whose Read returns -1 at the end of data, with
 * subclasses for an in-memory buffer, a view over a byte array and a pushback reader. Every class
 * keeps the wrapped stream in the shared protected field, so subclasses act on it directly, and
 * the implicit conversions move between DataStream and Stream. PushbackDataStream puts a byte
 * buffer in front of that stream, and ReadByte and Read serve bytes handed back through Unread
 * before touching the stream.
 */
using System;
using System.IO;

namespace alviVia {
internal class DataStream {
 internal DataStream(System.IO.Stream source) {
  stream = source;
 }
 internal DataStream() : this(new System.IO.MemoryStream()) {
 }
 public static implicit operator System.IO.Stream(DataStream value) {
  // Returns the wrapped stream itself, so code taking a Stream sees the same position and
  // contents; null maps to null.
  return value != null ? value.stream : null;
 }
 public static implicit operator DataStream(System.IO.Stream value) {
  return value == null ? null : new DataStream(value);
 }
 public virtual bool CanSeek() {
  return stream.CanSeek;
 }
 /// <summary>
 /// Bytes left after the current position, masked to 31 bits so the int is never negative: Length
 /// 10 at Position 4 gives 6. The stream must be seekable, since Length and Position are both read.
 /// </summary>
 public virtual int Available() {
  return (int) (stream.Length - stream.Position & 2147483647);
 }
 public virtual long Skip(long count) {
  long start = stream.Position;
  long end = stream.Seek(count, System.IO.SeekOrigin. Current);
  return end - start;
 }
 public virtual int ReadByte() {
  return stream.ReadByte() ;
 }
 public virtual int Read(byte[] data) {
  return Read(data, 0, data.Length) ;
 }
 public virtual int Read(byte[] data, int offset, int count) {
  int read = stream.Read (data, offset, count) ;
  // Maps the stream's 0 at the end of data to -1; a request for zero bytes also comes back as -1.
  return read == 0 ? -1 : read;
 }
 public virtual long GetPosition() {
  return stream.Position;
 }
 public virtual void SetPosition(long position) {
  stream.Position = position;
 }
 public virtual long GetLength() {
  return stream.Length;
 }
 public virtual void Write(string text) {
  this.Write(ewa. BU(text)) ;
 }
 public virtual void Write(int value) {
  // Only the low 8 bits are written, so 0x141 writes 0x41; the long and char overloads do the
  // same.
  stream.WriteByte((byte) value) ;
 }
 public virtual void Write(long value) {
  stream.WriteByte((byte) value) ;
 }
 public virtual void Write(char value) {
  stream.WriteByte((byte) value) ;
 }
 public virtual void Write(byte[] data, int offset, int count) {
  stream.Write (data, offset, count) ;
 }
 public virtual void Write(byte[] data) {
  Write(data, 0, data.Length) ;
 }
 public virtual byte[] ToArray() {
  return stream is System.IO.MemoryStream ? ((System.IO.MemoryStream) stream) .ToArray() : null;
 }
 public virtual void Close() {
  if (stream != null) stream.Close () ;
 }
 public virtual void Flush() {
  stream.Flush () ;
 }
 public virtual byte[] ReadAll() {
  // A MemoryStream yields its whole contents from offset 0. Any other stream is drained from its
  // current position in 16 KB chunks until Read returns 0. The field is read directly, so bytes
  // held in a subclass's own buffer, such as pushed-back bytes, are left out.
  if (stream is System.IO.MemoryStream) return ((System.IO.MemoryStream) stream) .ToArray() ;
  else {
   using (System.IO.MemoryStream output = new System.IO.MemoryStream()) {
    byte[] chunk = new byte[16384];
    int read = 0;
    while ((read = stream.Read(chunk, 0, chunk.Length) ) > 0) output.Write(chunk, 0, read) ;
    return output.ToArray() ;
   }
  }
 }
 protected internal System.IO.Stream stream;
}
internal sealed class MemoryDataStream : DataStream {
 public long GetSize() {
  return stream.Length;
 }
 public byte[] GetBytes() {
  return ToArray() ;
 }
 public void Reset() {
  // Rewinds and truncates, so the next write starts an empty buffer at offset 0.
  stream.Position = 0;
  stream.SetLength(0) ;
 }
 internal static byte[] SharedBytes = null;
}
internal sealed class ByteArrayDataStream : DataStream {
 internal ByteArrayDataStream(byte[] data) : base(new System.IO.MemoryStream(data)) {
 }
 internal ByteArrayDataStream(byte[] data, int offset, int count) : base(new System.IO.MemoryStream(data, offset, count)) {
 }
}
internal sealed class PushbackDataStream : DataStream {
 /// <summary>
 /// The source converts to its underlying Stream, so reads skip any overrides or buffer that the
 /// source DataStream has. size sets how many bytes can be pending at once.
 /// </summary>
 internal PushbackDataStream(DataStream source, int size) : base(source) {
  this.buffer = new byte[size];
  this.bufferOffset = 0;
  this.bufferCount = 0;
 }
 public override int ReadByte() {
  if (this.bufferCount > 0) return ReadBufferedByte(); else return base.ReadByte () ;
 }
 public override int Read(byte[] data, int offset, int count) {
  // While pushed-back bytes remain, only those are returned, even when there are fewer than count:
  // with 2 buffered and count 10, this returns 2 and the next call reads the stream.
  if (this.bufferCount > 0) {
   return ReadFromBuffer(data, offset, count) ;
  }
  else {
   return base.Read (data, offset, count) ;
  }
 }
 public override int Available() {
  return this.bufferCount + base.Available() ;
 }
 private int ReadBufferedByte() {
  this.bufferCount--;
  return this.buffer[this.bufferOffset++];
 }
 private int ReadFromBuffer(byte[] data, int offset, int count) {
  count = System.Math. Min(this.bufferCount, count) ;
  System.Array. Copy(this.buffer, this.bufferOffset, data, offset, count) ;
  this.bufferOffset += count;
  this.bufferCount -= count;
  return count;
 }
 public int Unread(byte[] data, int offset, int count) {
  // Moves the pending bytes to the front, then appends the new ones after them, so they come out
  // after bytes already pushed back: with AB pending, unreading CD gives A, B, C, D. bufferCount
  // plus count must fit in the constructor's size, or Array.Copy throws.
  System.Array. Copy(this.buffer, this.bufferOffset, this.buffer, 0, this.bufferCount) ;
  this.bufferOffset = 0;
  System.Array. Copy(data, offset, this.buffer, this.bufferCount, count) ;
  this.bufferCount += count;
  return count;
 }
 private byte[] buffer;
 private int bufferOffset;
 private int bufferCount;
 internal static char[] SharedChars = null;
}
}
