/*
 * Keeps the state of one file transfer and opens, hands over and closes the local streams it reads
 * from or writes to. FTPTransferTunneler holds the buffer, byte positions, counters and two
 * streams. A download is set up with OpenDownloadFile or SetDownloadStream, an upload with
 * SetUploadStream or the static OpenUploadFile, and CloseStreams ends either. The closeStream flag
 * given at setup decides whether CloseStreams closes the streams or only drops them. Each transfer
 * also gets its own FTPHostTable, a bounded list of ints with a tag value.
 */
using System;
using alviVia;
using DataFileReader = alviVia.BSS;
using DataFileWriter = alviVia.BSC;
using EDIException = alviVia.ewr;
using HostEntry = System.Net.IPHostEntry;
using LocalFile = alviVia.Bhq;
using RequestParams = System.Collections.Specialized.NameValueCollection;
namespace alviVia {
  /// <summary>
  /// Bounded list of ints kept in insertion order: Add appends at the end, while Get and Remove
  /// work only on the front element. Results use 0 for success and 1 for refusal.
  /// </summary>
  internal sealed class FTPHostTable {
    public HostEntry entry;
    /// <summary>
    /// Limit on how many values Add accepts; SetSize changes it and grows _items when needed.
    /// </summary>
    private int _capacity = 128;
    private int[] _items = null;
    private int _count = 0;
    private int _tag = 0;
    internal FTPHostTable() {
      _items = new int[_capacity];
    }
    /// <summary>
    /// Returns 1 without storing when _count has reached _capacity; with the default of 128, the
    /// 129th Add fails.
    /// </summary>
    public int Add(int value) {
      if (_count < _capacity) {
        _items[_count] = value;
        _count++;
        return 0;
      }
      return 1;
    }
    /// <summary>
    /// Removes value only if it is the front element, shifting the rest down one slot. Example:
    /// [5,7,9] with Remove(5) becomes [7,9]; Remove(7) on [5,7,9] returns 1 and changes nothing.
    /// </summary>
    public int Remove(int value) {
      if (_count > 0 && _items[0] == value) {
        for (int i = 1; i < _count; ++i) {
          _items[i - 1] = _items[i];
        }
        _count--;
        return 0;
      }
      return 1;
    }
    internal int Get() {
      // Returns -1 when the list is empty.
      return (_count > 0) ? _items[0] : -1;
    }
    internal bool IsFull() {
      return (_count == _capacity);
    }
    internal int GetCount() {
      return _count;
    }
    internal int GetTag() {
      return _tag;
    }
    internal int SetTag(int value) {
      _tag = value;
      return 0;
    }
    /// <summary>
    /// Only ever grows the backing array; a smaller value lowers the limit but keeps the array and
    /// any values already stored.
    /// </summary>
    internal int SetSize(int value) {
      _capacity = value;
      if (value > _items.Length) {
        Array.Resize(ref _items, value);
      }
      return 0;
    }
  }
  /// <summary>
  /// Holds the state of one transfer: remote path, local file name, buffer, byte positions, sent
  /// and received counts, and the local streams.
  /// </summary>
  internal sealed class FTPTransferTunneler {
    public void SetBuffer(byte[] value) {
      _buffer = value;
    }
    public byte[] GetBuffer() {
      return _buffer;
    }
    public long GetDownloadStart() {
      return _downloadStart;
    }
    public void SetDownloadStart(long value) {
      _downloadStart = value;
    }
    public long GetDownloadEnd() {
      return _downloadEnd;
    }
    public void SetDownloadEnd(long value) {
      _downloadEnd = value;
    }
    public long GetLocalFileSize() {
      return _localFileSize;
    }
    public void SetLocalFileSize(long value) {
      _localFileSize = value;
    }
    public long GetResumePoint() {
      return _resumePoint;
    }
    public void SetResumePoint(long value) {
      _resumePoint = value;
    }
    public long GetResumedFrom() {
      return _resumedFrom;
    }
    public void SetResumedFrom(long value) {
      _resumedFrom = value;
    }
    public long GetFileSize() {
      return _fileSize;
    }
    public void SetFileSize(long value) {
      _fileSize = value;
    }
    public DataStream GetFStream() {
      return _fStream;
    }
    public DataStream GetWStream() {
      return _wStream;
    }
    public bool IsClosed() {
      return _closed;
    }
    public RequestParams GetRequestParams() {
      return _requestParams;
    }
    public void SetRequestParams(RequestParams value) {
      _requestParams = value;
    }
    public long GetBytesSent() {
      return _bytesSent;
    }
    public void AddBytesSent(long value) {
      _bytesSent += value;
    }
    public long GetBytesReceived() {
      return _bytesReceived;
    }
    public void AddBytesReceived(long value) {
      _bytesReceived += value;
    }
    public void SetRemotePath(string value) {
      _remotePath = value;
    }
    public string GetRemotePath() {
      return _remotePath;
    }
    public void SetLocalFile(string value) {
      _localFile = value;
    }
    public string GetLocalFile() {
      return _localFile;
    }
    private byte[] _buffer = null;
    private long _downloadStart = 0L;
    private long _downloadEnd = 0L;
    private long _localFileSize = 0L;
    private long _bytesSent = 0L;
    private long _bytesReceived = 0L;
    private long _fileSize = 0L;
    private long _resumePoint = 0L;
    private long _resumedFrom = 0L;
    /// <summary>
    /// Starts true and becomes false once a stream is opened or set; CloseStreams sets it back.
    /// </summary>
    private bool _closed = true;
    private DataStream _fStream = null;
    private DataStream _wStream = null;
    /// <summary>
    /// Set from the closeStream argument; when false, CloseStreams drops the stream references
    /// without closing them, leaving that to whoever supplied them.
    /// </summary>
    private bool _closeStreams = true;
    private RequestParams _requestParams = null;
    private string _remotePath = "";
    private string _localFile = "";
    public FTPHostTable hostTable = new FTPHostTable();
    public long totalSent = 0L;
    internal FTPTransferTunneler(string remotePath, byte[] buff) {
      _remotePath = remotePath;
      _buffer = buff;
    }
    /// <summary>
    /// Only the download stream is flushed, and flush errors are ignored so closing still goes
    /// ahead. Both references are cleared whether or not they are closed, so a second call only
    /// sets _closed again.
    /// </summary>
    public void CloseStreams() {
      if (_fStream != null) {
        try {
          _fStream.Flush();
        }
        catch (System.IO.IOException) {
        }
        if (_closeStreams) {
          try {
            _fStream.Close();
          }
          catch (System.IO.IOException) {
          }
        }
        _fStream = null;
      }
      if (_wStream != null) {
        if (_closeStreams) {
          try {
            _wStream.Close();
          }
          catch (System.IO.IOException) {
          }
        }
        _wStream = null;
      }
      _closed = true;
    }
    public void OpenDownloadFile(string localFile, bool overwrite) {
      // An empty localFile skips opening any file, yet the transfer is still marked open with
      // _fStream unchanged.
      if (localFile.Length > 0) {
        LocalFile file = new LocalFile(localFile);
        bool exists = file.hN();
        // With overwrite false and no start byte, an existing file is an error. A nonzero
        // _downloadStart instead requires the file to exist.
        if (!overwrite && exists && _downloadStart == 0L) {
          throw new EDIException(1108, "Cannot download file: LocalFile exists and Overwrite is set to false.");
        }
        if (_downloadStart > 0L && !exists) {
          throw new EDIException(1107, "Cannot download file: LocalFile does not exist and StartByte > 0");
        }
        // Example: overwrite true and _downloadStart 0 gives append false. Overwrite false, or any
        // start above 0, gives append true.
        bool append = !overwrite || _downloadStart > 0L;
        try {
          _fStream = new DataFileWriter(localFile, append);
        }
        catch (System.IO.IOException e) {
          throw new EDIException(306, "Cannot create file: " + EDIException.n(e));
        }
      }
      _localFile = localFile;
      _closeStreams = true;
      _closed = false;
    }
    /// <summary>
    /// fileSize is a one-element array used as an out parameter, filled from pZ before the reader
    /// is opened. A startByte of 0 or less leaves the stream position unchanged.
    /// </summary>
    public static DataStream OpenUploadFile(string localFile, long[] fileSize, long startByte) {
      if (localFile.Length == 0) {
        throw new EDIException(1107, "You must set LocalFile or UploadStream before attempting to upload.");
      }
      LocalFile file = new LocalFile(localFile);
      if (!file.hN()) {
        throw new EDIException(1107, "Cannot upload file: LocalFile does not exist.");
      }
      fileSize[0] = file.pZ();
      DataStream stream = null;
      try {
        stream = new DataFileReader(localFile);
      }
      catch (System.IO.IOException e) {
        throw new EDIException(303, "Cannot open LocalFile: " + EDIException.n(e));
      }
      if (startByte > 0L) {
        try {
          stream.SetPosition(startByte);
        }
        catch (System.IO.IOException e) {
          throw new EDIException(303, "Cannot seek into LocalFile: " + EDIException.n(e));
        }
      }
      return stream;
    }
    /// <summary>
    /// Uses a stream supplied by the caller instead of a file; closeStream decides whether
    /// CloseStreams closes it.
    /// </summary>
    public void SetDownloadStream(DataStream stream, bool closeStream) {
      _closed = false;
      _fStream = stream;
      _closeStreams = closeStream;
    }
    public void SetUploadStream(string localFile, DataStream stream, bool closeStream) {
      _localFile = localFile;
      _closed = false;
      _wStream = stream;
      _closeStreams = closeStream;
      // Resets _downloadEnd to 0 when an upload stream is set.
      _downloadEnd = 0L;
    }
  }
}
