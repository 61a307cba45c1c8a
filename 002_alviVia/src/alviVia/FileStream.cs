/*
 * Opens files as DataStream objects for reading or writing through Bhq.B and turns open failures
 * into IOException, so callers need to catch only that type.
 */
using System;
using System.IO;

namespace alviVia {
internal sealed class FileInputDataStream : DataStream {
 internal FileInputDataStream(Bhq file) : this(file.he()) {
 }
 internal FileInputDataStream(string path) {
  try {
   stream = Bhq. B(path, System.IO.FileMode. Open, System.IO.FileAccess. Read, System.IO.FileShare. ReadWrite) ;
  }
  catch (System.IO.IOException ) {
   // An IOException passes through unchanged; anything else is wrapped, with the original kept as
   // the inner exception.
   throw;
  }
  catch (System.Exception e) {
   throw new System.IO.IOException(e.Message, e) ;
  }
 }
}
internal sealed class FileOutputDataStream : DataStream {
 internal FileOutputDataStream(Bhq file) : this(file.hI(), false) {
 }
 internal FileOutputDataStream(Bhq file, bool append) : this(file.he(), append) {
 }
 internal FileOutputDataStream(string path) : this(path, false) {
 }
 internal FileOutputDataStream(string path, bool append) : this(path, append, System.IO.FileShare. None) {
 }
 internal FileOutputDataStream(string path, bool append, System.IO.FileShare share) {
  try {
   // Append mode keeps the existing content and writes at the end; otherwise FileMode.Create
   // creates or truncates the file. The default share of None blocks other opens while this stream
   // is held.
   stream = Bhq. B(path, append ? System.IO.FileMode. Append : System.IO.FileMode. Create, System.IO.FileAccess. Write, share) ;
  }
  catch (System.Exception e) {
   throw new System.IO.IOException(e.Message, e) ;
  }
 }
}
}
