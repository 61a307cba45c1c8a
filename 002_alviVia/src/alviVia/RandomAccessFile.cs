/*
 * Opens a file by mode string, r, w or rw, over one stream and supports byte, array and line
 * reads, seeking and length changes. Read reports the end of the file as -1 and returns 0 only for
 * an empty request.
 */
using System;
using System.IO;

namespace alviVia {
internal sealed class RandomAccessFile {
 internal RandomAccessFile() {
 }
 internal RandomAccessFile(Bhq file, string mode) {
  Open(file.hI(), mode) ;
 }
 internal RandomAccessFile(string path, string mode) {
  Open(path, mode) ;
 }
 public void Close() {
  stream.Close () ;
 }
 [System.Runtime.CompilerServices.SpecialName]
 internal long GetLength() {
  return stream.Length;
 }
 public int ReadByte() {
  return stream.ReadByte() ;
 }
 public int Read(byte[] data) {
  return Read(data, 0, data.Length) ;
 }
 public int Read(byte[] data, int offset, int count) {
  if (count == 0) return 0;
  int read = stream.Read(data, offset, count) ;
  return read == 0 ? -1 : read;
 }
 public string ReadLine() {
  edB line = new edB();
  // Each byte is appended in the loop's increment step, which a break skips, so the CR or LF that
  // ends the line is never included.
  for (int value = - 1; !((value = stream.ReadByte() ) == -1); line.Os((byte) value) ) {
   // After a CR the next byte is read. If it is neither LF nor the end, Position steps back one so
   // that byte starts the next line. For the bytes ab, CR, LF, c this returns ab and leaves the
   // position at c.
   if (value == 13) {
    int next = stream.ReadByte() ;
    value = next;
    if (next != 10 && value != -1) stream.Position --;
    break;
   }
   if (value == 10) {
    break;
   }
  }
  return ewa. Br(line.V()) ;
 }
 public byte ReadRequiredByte() {
  int value = stream.ReadByte() ;
  // Unlike ReadByte, the end of the file here raises an exception instead of returning -1.
  if (value == -1) throw new System.IO.IOException("EOF") ;
  return (byte) value;
 }
 public void Seek(long position) {
  stream.Seek (position, System.IO.SeekOrigin. Begin) ;
 }
 public void SetLength(long length) {
  try {
   stream.SetLength (length) ;
  }
  catch (System.Exception e) {
   // A failed resize is ignored when the stream already has the requested length.
   if (stream.Length == length) return;
   throw e;
  }
 }
 public void WriteByte(int value) {
  stream.WriteByte((byte) value) ;
 }
 public void Write(byte[] data) {
  Write(data, 0, data.Length) ;
 }
 public void Write(byte[] data, int offset, int count) {
  stream.Write (data, offset, count) ;
 }
 private void Open(string path, string mode) {
  try {
   if (mode.Equals("r")) {
    stream = System.IO.File .Open(path, System.IO.FileMode. Open, System.IO.FileAccess. Read, System.IO.FileShare. ReadWrite) ;
   }
   else if (mode.Equals("w")) {
    // File.OpenWrite opens or creates the file without truncating it, so bytes past what is
    // written remain.
    stream = System.IO.File .OpenWrite(path) ;
   }
   else if (mode.Equals("rw")) {
    stream = System.IO.File .Open(path, System.IO.FileMode. OpenOrCreate, System.IO.FileAccess. ReadWrite) ;
   }
   else throw new System.IO.IOException("Invalid argument to RandomAccessFile constructor.") ;
  }
  catch (System.UnauthorizedAccessException e) {
   // Only the message is kept; the original exception is not attached.
   throw new System.IO.IOException(e.Message) ;
  }
 }
 private System.IO.Stream stream;
}
}
