/*
 * Splits byte output across numbered files, reads such a numbered series back as one stream,
 * buffers input for peeking and pushback, and routes output to a stream, a file or memory. eLd and
 * eLg both build each file name by replacing the first run of '?' with the zero-padded file index.
 * eLd rolls over to the next name once a file reaches its size limit. eLg moves to the next name
 * when the current file reports nothing available, and ends when a later file cannot be opened.
 * eLt picks its input lazily from a supplied stream, a file name or in-memory data. eLx picks its
 * output from a supplied stream, a file name or memory.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Text;
using System.Xml.Serialization;

namespace alviVia
{
  /// <summary>
  /// Writer that wraps a BSi opened on the current file and counts the bytes written to it, so a
  /// numbered output never goes past maxSize per file.
  /// </summary>
  internal sealed class eLd : BSi
  {
    internal BSi v = null;
    private bool overwrite = false;
    private String pathPattern = "";
    /// <summary>
    /// Zero means no splitting; all data goes to one file.
    /// </summary>
    private long maxSize = 0;
    private long written = 0;
    private int fileIndex = 0;

    public eLd(String path, long size, bool allowOverwrite)
    {
      maxSize = size;
      // A '?' at position 0, or no '?' at all, disables splitting even when a size is given.
      if (path.IndexOf("?", StringComparison.Ordinal) <= 0) maxSize = 0;
      pathPattern = path;
      overwrite = allowOverwrite;
      OpenNextFile(path);
    }

    private void OpenNextFile(String path)
    {
      try
      {
        // The previous file is closed before the next is opened, so only one file is held open at
        // a time.
        if (v != null)
        {
          v.vQ();
        }
      }
      catch (System.IO.IOException)
      {
        throw new ewr(304, "Error closing file \"" + path + "\".");
      }
      written = 0;
      // Numbering applies only when a size limit is set and the '?' is not the first character.
      // Otherwise the constructor drops the size limit and a single file is written. Example:
      // "out??.edi" with index 3 gives "out03.edi", and index 123 gives "out123.edi", because
      // padding never truncates.
      if (maxSize > 0 && path.IndexOf("?", StringComparison.Ordinal) > 0)
      {
        int start = path.IndexOf("?", StringComparison.Ordinal);
        int width = 0;
        for (int pos = start; pos < path.Length; pos++)
        {
          if (path[pos] == '?')
          {
            width++;
          }
          else
          {
            break;
          }
        }
        String number = fileIndex.ToString() ?? "";
        for (; width > number.Length; number = "0" + number)
        {
        }
        path = ewa.Bl(path, 0, start) + number + ewa.UM(path, start + width);
        fileIndex++;
      }
      bool exists = (new Bhq(path)).pp();
      // The existence check runs on each generated name, so rollover fails with error 8 if a later
      // numbered file already exists and overwriting is off.
      if (!overwrite & exists)
      {
        throw new ewr(8, "File \"" + path + "\" exists and Overwrite is set to false.");
      }
      try
      {
        this.v = new BSM(new BSC(path));
      }
      catch (System.IO.IOException)
      {
        throw new ewr(3, "Cannot create file \"" + path + "\".");
      }
    }

    public override void vK(String text)
    {
      // Text is encoded with the encoding from ewa.i() and then goes through the byte-array path,
      // so it can be split across files.
      vK(ewa.i().GetBytes(text));
    }

    public override void vK(long value)
    {
      vK((int)value);
    }

    public override void vK(char value)
    {
      vK((int)value);
    }

    public override void vK(byte[] data)
    {
      WQ(data, 0, data.Length);
    }

    public override void WQ(byte[] data, int offset, int count)
    {
      if (data == null)
      {
        throw new NullReferenceException();
      }
      // The last test catches an int overflow of offset + count.
      if (offset < 0 || offset > data.Length || count < 0 || offset + count > data.Length || offset + count < 0)
      {
        throw new Exception();
      }
      if (count == 0)
      {
        return;
      }
      while (count > 0)
      {
        // Each chunk is limited to the room left in the current file. For example, with maxSize
        // 100, written 90 and count 25, 10 bytes go to the current file, the next file opens, and
        // the other 15 go there.
        int chunk = count;
        if (maxSize > 0)
          chunk = (int)Math.Min(count, maxSize - written);
        v.WQ(data, offset, chunk);
        offset += chunk;
        count -= chunk;
        written += chunk;
        if (maxSize > 0 && written >= maxSize)
        {
          OpenNextFile(pathPattern);
        }
      }
    }

    public override void Uv()
    {
      v.Uv();
    }

    public override void vQ()
    {
      v.vQ();
    }

    public override void vK(int value)
    {
      // The rollover check comes before the write, so a file that reached its limit on an earlier
      // call is replaced before this value is written.
      if (maxSize > 0 && written >= maxSize)
      {
        OpenNextFile(pathPattern);
      }
      try
      {
        v.vK(value);
      }
      catch (System.IO.IOException)
      {
        throw new ewr(3, "Cannot create file \"" + pathPattern + "\".");
      }
      written++;
    }

    /// <summary>
    /// Returns how many numbered names have been generated so far, and 0 when splitting is off.
    /// </summary>
    public int k()
    {
      return fileIndex;
    }
  }

  /// <summary>
  /// Reader that presents a series of numbered files as one stream, opening each next name once the
  /// current file has no bytes available.
  /// </summary>
  internal sealed class eLg : BSi
  {
    private BSi stream;
    private String pathPattern = "";
    private bool numbered = false;
    private int fileIndex = 0;

    public eLg(String path)
    {
      pathPattern = path;
      OpenNextFile(path);
    }

    private void OpenNextFile(String path)
    {
      try
      {
        if (stream != null) stream.vQ();
      }
      catch (System.IO.IOException)
      {
        throw new ewr(304, "Error closing file \"" + path + "\".");
      }
      // fileIndex is 0 only on the first call, because later calls on a numbered path have already
      // incremented it.
      bool first = fileIndex == 0;
      if (path.IndexOf("?", StringComparison.Ordinal) > 0)
      {
        numbered = true;
        int start = path.IndexOf("?", StringComparison.Ordinal);
        int width = 0;
        for (int pos = start; pos < path.Length; pos++)
        {
          if (path[pos] == '?')
          {
            width++;
          }
          else
          {
            break;
          }
        }
        String number = fileIndex.ToString() ?? "";
        for (; width > number.Length; number = "0" + number)
        {
        }
        path = ewa.Bl(path, 0, start) + number + ewa.UM(path, start + width);
        fileIndex++;
      }
      bool exists = (new Bhq(path)).pp();
      // Only a missing first file is an error. first is taken before fileIndex is incremented, so
      // this check applies to numbered and unnumbered paths alike.
      if (first && !exists)
      {
        throw new ewr(4, "File \"" + path + "\" does not exist.");
      }
      try
      {
        stream = new BSB(new BSS(path));
      }
      catch (System.IO.IOException)
      {
        // When a later file cannot be opened, the series ends. The stream becomes null, numbering
        // stops and the index steps back, so R() counts only the files that were opened.
        if (!first)
        {
          stream = null;
          numbered = false;
          fileIndex--;
        }
        else throw new ewr(4, "Cannot open file \"" + path + "\" for reading.");
      }
    }

    public override int vW()
    {
      // vA() may itself advance to the next file. If that file is empty too, this call advances
      // once more before reading.
      if (numbered && vA() == 0) OpenNextFile(pathPattern);
      return stream == null ? -1 : stream.vW();
    }

    public override int TJ(byte[] buffer)
    {
      return Af(buffer, 0, buffer.Length);
    }

    public override int Af(byte[] buffer, int offset, int count)
    {
      if (buffer == null)
      {
        throw new NullReferenceException();
      }
      if (offset < 0 || offset > buffer.Length || count < 0 || offset + count > buffer.Length || offset + count < 0)
      {
        throw new Exception();
      }
      if (count == 0)
      {
        return 0;
      }
      // Reads one byte at a time through vW(), so a single call can cross from one file into the
      // next.
      int value = vW();
      if (value == -1)
      {
        return -1;
      }
      buffer[offset] = (byte)value;
      int read = 1;
      try
      {
        // After the first byte, end of data or an IOException ends the loop early, and the bytes
        // read so far are returned. -1 comes back only when no byte was available at all.
        for (; read < count; read++)
        {
          value = vW();
          if (value == -1)
          {
            break;
          }
          if (buffer != null)
          {
            buffer[offset + read] = (byte)value;
          }
        }
      }
      catch (System.IO.IOException)
      {
      }
      return read;
    }

    /// <summary>
    /// Skipping is passed to the current file only and does not move on to later files.
    /// </summary>
    public override long vW(long count)
    {
      return stream.vW(count);
    }

    public override int vA()
    {
      // A numbered reader moves to the next file when the current one reports 0 available. After
      // the series ends, the stream is null and the result is 0.
      if (numbered && stream.vA() == 0) OpenNextFile(pathPattern);
      return stream == null ? 0 : stream.vA();
    }

    public override void vQ()
    {
      if (stream != null) stream.vQ();
    }

    public override bool UU()
    {
      return stream.UU();
    }

    public int R()
    {
      return fileIndex;
    }
  }

  /// <summary>
  /// Buffered reader over one lazily chosen source, with peeking, delimiter scanning and pushback.
  /// Unread bytes always lie between start and end in buffer.
  /// </summary>
  internal class eLt : BSi
  {
    private byte[] data = ewY.h;
    private String fileName = "";
    private BSi source = null;
    /// <summary>
    /// Applies only to a stream passed in through H. Streams this class opens itself are always
    /// closed by vQ.
    /// </summary>
    private bool closeSource = true;
    private BSi current = null;
    private byte[] buffer = new byte[1024];
    private int end = 0;
    private int start = 0;

    /// <summary>
    /// Each setter calls this reset, so setting text, a file name or a stream discards any other
    /// source and all buffered bytes. Errors from closing are ignored.
    /// </summary>
    public virtual void Ud()
    {
      try
      {
        vQ();
      }
      catch (Exception)
      {
      }
      data = ewY.h;
      fileName = "";
      source = null;
      closeSource = true;
      current = null;
      buffer = new byte[1024];
      end = 0;
      start = 0;
    }

    public String M()
    {
      return ewa.Bg(data);
    }

    public void t(String text)
    {
      Ud();
      if (text == null) text = "";
      data = ewa.Bh(text);
    }

    public String w()
    {
      return fileName;
    }

    public void w(String path)
    {
      Ud();
      if (path == null) path = "";
      fileName = path;
    }

    public void H(BSi input)
    {
      Ud();
      source = input;
    }

    public bool B()
    {
      return closeSource;
    }

    public void o(bool value)
    {
      closeSource = value;
    }

    /// <summary>
    /// A supplied stream takes priority, then a non-empty file name, then the in-memory bytes.
    /// </summary>
    private void EnsureSource()
    {
      if (current == null)
      {
        if (source != null)
        {
          current = source;
        }
        else if (fileName.Length > 0)
        {
          current = new BSS(fileName);
        }
        else current = new BSK(data);
      }
    }

    /// <summary>
    /// Before the first read this estimates the size from the source. A file longer than
    /// int.MaxValue throws instead of being truncated.
    /// </summary>
    public override int vA()
    {
      if (current != null)
      {
        return Buffered() + current.vA();
      }
      else
      {
        if (source != null)
        {
          return source.vA();
        }
        else if (fileName.Length > 0)
        {
          long size = (new Bhq(fileName)).pZ();
          if (size > 0x7FFFFFFF) throw new IOException("the file's size is bigger than int.MaxValue(0x7FFFFFFF)");
          return (int)size;
        }
        else return data.Length;
      }
    }

    /// <summary>
    /// Unlike the numbered reader, this signals end of data by throwing ewr rather than returning
    /// -1.
    /// </summary>
    public override int vW()
    {
      byte[] single = new byte[1];
      int read = Af(single, 0, 1);
      if (read > 0)
      {
        return single[0] & 0xFF;
      }
      else throw new ewr(0, "no more data to read");
    }

    public override int TJ(byte[] target)
    {
      return Af(target, 0, target.Length);
    }

    /// <summary>
    /// Keeps refilling until count bytes are copied or a refill adds nothing. At end of data it
    /// returns a short count or 0, never -1.
    /// </summary>
    public override int Af(byte[] target, int offset, int count)
    {
      if (count == 0)
      {
        return 0;
      }
      int total = 0;
      while (count > 0)
      {
        if (Buffered() == 0)
        {
          Fill();
          if (Buffered() == 0) return total;
        }
        int chunk = Math.Min(count, Buffered());
        Bhu.k(buffer, start, target, offset, chunk);
        start += chunk;
        offset += chunk;
        count -= chunk;
        total += chunk;
      }
      return total;
    }

    public override void vQ()
    {
      buffer = new byte[1024];
      start = 0;
      end = 0;
      if (current != null)
      {
        if (source == null)
        {
          current.vQ();
        }
        else if (closeSource)
        {
          current.vQ();
        }
        current = null;
      }
    }

    /// <summary>
    /// Peeks without consuming, because start is not advanced. The buffer grows first so that up to
    /// count bytes can be held.
    /// </summary>
    public int S(byte[] target, int offset, int count)
    {
      if (count > buffer.Length)
      {
        EnsureCapacity(count);
      }
      int available = count;
      if (Buffered() < count)
      {
        Fill();
        available = Math.Min(count, Buffered());
      }
      Bhu.k(buffer, start, target, offset, available);
      return available;
    }

    /// <summary>
    /// Scans for the delimiter without consuming. It returns "" if data ends first, and otherwise
    /// decodes from start through the delimiter, including it.
    /// </summary>
    public String C(char delimiter)
    {
      int pos = 0;
      while (true)
      {
        if (pos + start == end)
        {
          // After Fill compacts the buffer, start is 0. So pos equal to the buffer length means
          // the buffer is full, and it grows by 1024 so that Fill has room to read.
          if (!(pos < buffer.Length)) EnsureCapacity(buffer.Length + 1024);
          Fill();
        }
        if (!(pos + start < end)) return "";
        if (buffer[pos + start] == delimiter) return ewa.BV(buffer, start, pos + 1);
        pos++;
      }
    }

    public String M(int length)
    {
      byte[] chunk = new byte[length];
      int read = S(chunk, 0, chunk.Length);
      return ewa.BV(chunk, 0, read);
    }

    /// <summary>
    /// Pushes bytes back so they are read before the buffered bytes. If start is 10 and 4 bytes are
    /// pushed, they go into positions 6 to 9 and start becomes 6. If there is not enough room
    /// before start, the unread bytes shift right and the pushed bytes go to the front.
    /// </summary>
    public void B(byte[] pushed)
    {
      if (!(pushed.Length > start))
      {
        start -= pushed.Length;
        Bhu.k(pushed, 0, buffer, start, pushed.Length);
      }
      else
      {
        int remaining = Buffered();
        if (pushed.Length + remaining > buffer.Length)
        {
          EnsureCapacity(pushed.Length + remaining);
        }
        if (remaining > 0)
        {
          Bhu.k(buffer, start, buffer, pushed.Length, remaining);
        }
        Bhu.k(pushed, 0, buffer, 0, pushed.Length);
        end = remaining + pushed.Length;
        start = 0;
      }
    }

    private int Buffered()
    {
      return end - start;
    }

    /// <summary>
    /// Moves unread bytes to the front, then reads into the free tail. A source that cannot be
    /// opened or read throws, so a failure is not taken for end of data.
    /// </summary>
    private void Fill()
    {
      // Compaction moves unread bytes to index 0 so that the whole tail is free for the read.
      if (start > 0)
      {
        int remaining = Buffered();
        if (remaining > 0)
        {
          Bhu.k(buffer, start, buffer, 0, remaining);
          start = 0;
          end = remaining;
        }
        else
        {
          start = 0;
          end = 0;
        }
      }
      try
      {
        if (current == null)
        {
          EnsureSource();
        }
        // If the buffer is already full, the requested count is 0, and nothing is added.
        int read = current.Af(buffer, end, buffer.Length - end);
        if (read > 0)
        {
          end += read;
        }
      }
      catch (Exception ex)
      {
        throw new ewr(ex);
      }
    }

    private void EnsureCapacity(int size)
    {
      if (size > buffer.Length)
      {
        // Rounds up to a multiple of 1024, so a request for 1500 gives a 2048-byte buffer.
        int newSize = ((size + 1023) / 1024) * 1024;
        byte[] larger = new byte[newSize];
        if (Buffered() > 0)
        {
          Bhu.k(buffer, start, larger, 0, Buffered());
          end = Buffered();
          start = 0;
          buffer = larger;
        }
        else
        {
          buffer = larger;
          start = 0;
          end = 0;
        }
      }
    }
  }

  /// <summary>
  /// Output sink that writes to a supplied stream if one is set, otherwise to a named file opened
  /// on the first write, and otherwise to an in-memory buffer that j() returns.
  /// </summary>
  internal class eLx : BSi
  {
    private BSi stream = null;
    private edB memory = new edB();
    private String fileName = "";
    private bool overwrite = false;
    private bool closeStream = true;
    private BSi fileStream = null;

    public void g(BSi output)
    {
      stream = output;
    }

    public byte[] j()
    {
      return memory == null ? ewY.h : memory.V();
    }

    public void L(byte[] data)
    {
      memory = new edB();
      if (data != null && data.Length != 0) memory.Tp(data);
    }

    public void H(String path)
    {
      fileName = path;
    }

    public String Y()
    {
      return fileName;
    }

    public bool w()
    {
      return overwrite;
    }

    public void M(bool value)
    {
      overwrite = value;
    }

    public virtual void UG()
    {
      stream = null;
      memory = new edB();
      fileName = "";
      overwrite = false;
      closeStream = true;
      fileStream = null;
    }

    public override void vK(int value)
    {
      byte[] single = new byte[1];
      // Only the low 8 bits are kept, so 0x141 is written as 0x41.
      single[0] = (byte)((value) & 0xFF);
      WQ(single, 0, 1);
    }

    public override void WQ(byte[] data, int offset, int count)
    {
      if (stream != null)
      {
        stream.WQ(data, offset, count);
      }
      else if (fileName.Length > 0)
      {
        if (fileStream == null)
        {
          // Overwrite is checked only when the file is first opened, not on every write.
          if (!overwrite && (new Bhq(fileName)).pp())
          {
            throw new ewr(304, "OutputFile already exists and Overwrite is False.");
          }
          fileStream = new BSC(fileName);
        }
        fileStream.WQ(data, offset, count);
      }
      else
      {
        memory.Ap(data, offset, count);
      }
    }

    public override void Uv()
    {
      if (stream != null)
      {
        stream.Uv();
      }
      else if (fileStream != null)
      {
        fileStream.Uv();
      }
    }

    /// <summary>
    /// A supplied stream is closed only when closeStream is set. The file is always closed, and its
    /// handle is cleared even if closing fails, so a later write opens the file again.
    /// </summary>
    public override void vQ()
    {
      if (stream != null)
      {
        if (closeStream)
        {
          try
          {
            stream.vQ();
          }
          catch (System.IO.IOException error)
          {
            throw new System.IO.IOException("Failed to close the output stream: " + ewr.n(error));
          }
        }
      }
      if (fileStream != null)
      {
        try
        {
          fileStream.vQ();
        }
        catch (System.IO.IOException error)
        {
          fileStream = null;
          throw new System.IO.IOException("Failed to close the output file(" + fileName + ") stream: " + ewr.n(error));
        }
        fileStream = null;
      }
    }
  }
}
