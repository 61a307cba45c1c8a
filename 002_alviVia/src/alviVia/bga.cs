/*
 * Runs the client side of MLLP framing over one connection. X() sends a payload taken from the
 * input stream, the input file or inputData, placed between the start block byte and the end block
 * and EOL bytes; under version 2 it blocks until the peer answers with an ACK or NAK frame.
 * Incoming chunks arrive in Qv, which rearms the receive deadline and drives ProcessIncoming, a
 * four-state parser that separates ACK/NAK frames from data blocks and routes block contents to
 * the output stream, an output file or outputData. The ackReceived and nakReceived flags are
 * shared between X()'s wait loop and the parser, and Tf abandons a block whose deadline has
 * passed.
 */
using System;
using nsoftware.IPWorksEDI;

namespace alviVia {
  #pragma warning disable 1591
  internal sealed class SyncMllpClientEngine : exd {
    private string outputFile = "";
    private BSi outputStream = null;
    /// <summary>
    /// Block contents land here only when neither an output stream nor an output file is set; state
    /// 0 calls outputData.Ox() at every start block byte before any content is appended.
    /// </summary>
    private edw outputData = new edw();
    /// <summary>
    /// Opened per data block from outputFile, and set back to null after the block's last chunk,
    /// after a write failure, on timeout or on a disconnect mid-block.
    /// </summary>
    private BSi outputFileStream = null;
    /// <summary>
    /// Holds the bytes after a start block byte while fewer than four have arrived, because telling
    /// an ACK frame, a NAK frame and a data block apart needs four bytes.
    /// </summary>
    private edw ackBuffer = new edw();
    private string inputFile = "";
    private BSi inputStream = null;
    /// <summary>
    /// Used as the payload when neither an input stream nor an input file is set.
    /// </summary>
    private byte[] inputData = ewY.h;
    private int version = 2;
    /// <summary>
    /// Defaults 11, 28 and 13 are the MLLP start block, end block and carriage return bytes, and 6
    /// and 21 are ASCII ACK and NAK; TO can replace each one.
    /// </summary>
    private byte startBlockChar = 11;
    private byte endBlockChar = 28;
    private byte eolChar = 13;
    private byte ackChar = 6;
    private byte nakChar = 21;
    /// <summary>
    /// Set by the parser when an ACK or NAK frame arrives and cleared at the start of each X()
    /// call, which polls them to end its version 2 wait.
    /// </summary>
    private bool ackReceived = false;
    private bool nakReceived = false;
    /// <summary>
    /// 0 looks for a start block byte, 1 decides between ACK, NAK and data, 2 copies content up to
    /// the end block byte, 3 expects the EOL byte.
    /// </summary>
    private int receiveState = 0;
    private int bytesReceived = -1;
    /// <summary>
    /// -1 means no deadline is armed; otherwise Tf compares it with Bhu.Y().
    /// </summary>
    private long receiveDeadline = -1;
    /// <summary>
    /// 0 leaves the deadline unarmed; a positive value is rearmed by Qv on every incoming chunk.
    /// </summary>
    private int receiveTimeout = 0;
    /// <summary>
    /// 1 lets INFO messages through, 2 also lets VERBOSE ones through, and 0 suppresses both; see
    /// Log.
    /// </summary>
    private int logLevel = 1;
    /// <summary>
    /// The text forms are what TO returns on a read, kept apart from the bytes so a value comes
    /// back as it was given.
    /// </summary>
    private string startBlockCharText = "0x0B";
    private string endBlockCharText = "0x1C";
    private string eolCharText = "0x0D";
    private string ackCharText = "0x06";
    private string nakCharText = "0x15";

    /// <summary>
    /// Stays null when the parent isn't a BiL, and then every event and log forwarder below does
    /// nothing.
    /// </summary>
    private BiL owner = null;
    
    public SyncMllpClientEngine (object parent, object context) : base(parent, context) {
      if (parent is BiL) {
        owner = (BiL) parent;
      }
    }

    public string g() {
      return outputFile;
    }

    public void o(string value) {
      outputFile = (value);
    }

    public BSi L() {
      return outputStream;
    }

    public void B(BSi value) {
      outputStream = value;
    }

    public byte[] H() {
      return outputData.Or();
    }

    public string M() {
      return inputFile;
    }

    public void n(string value) {
      inputFile = (value);
    }

    public BSi w() {
      return inputStream;
    }

    public void t(BSi value) {
      inputStream = value;
    }

    public byte[] E() {
      return inputData;
    }

    public void V(byte[] value) {
      inputData = value;
    }

    public int C() {
      return version;
    }

    /// <summary>
    /// Only 1 and 2 are accepted; any other value throws error 202 and leaves the current version
    /// unchanged.
    /// </summary>
    public void M(int value) {
      if (!Object.Equals(value, (Object) 1) && !Object.Equals(value, (Object) 2))
        throw new ewr(202, "Invalid value for Version; must be 1 (Version 1) or 2 (Version 2).");
      version = value;
    }

    public long t() {
      return receiveDeadline;
    }

    /// <summary>
    /// The value is multiplied by 1000 and added to Bhu.Y(), so a ReceiveTimeout of 30 gives a
    /// deadline of Bhu.Y() + 30000; t() returns that absolute deadline, not the value passed in.
    /// </summary>
    public void X(long value) {
      receiveDeadline = Bhu.Y() + (value * (long) 1000);
    }

    /// <summary>
    /// For each named setting, a read (setting.Or() true) returns the stored text. A write masks
    /// the Oh() value to its low eight bits, so 0x10B would store 0x0B, keeps the OJ() text for
    /// later reads and returns an empty string.
    /// </summary>
    protected internal override string TO(ewq setting) {
      if (setting.S("StartBlockChar")) {
        if (setting.Or())
          return startBlockCharText;
        startBlockChar = (byte) (setting.Oh() & 255);
        startBlockCharText = setting.OJ();
      }
      else if (setting.S("EndBlockChar")) {
        if (setting.Or())
          return endBlockCharText;
        endBlockChar = (byte) (setting.Oh() & 255);
        endBlockCharText = setting.OJ();
      }
      else if (setting.S("EOLChar")) {
        if (setting.Or())
          return eolCharText;
        eolChar = (byte) (setting.Oh() & 255);
        eolCharText = setting.OJ();
      }
      else if (setting.S("ACKChar")) {
        if (setting.Or())
          return ackCharText;
        ackChar = (byte) (setting.Oh() & 255);
        ackCharText = setting.OJ();
      }
      else if (setting.S("NAKChar")) {
        if (setting.Or())
          return nakCharText;
        nakChar = (byte) (setting.Oh() & 255);
        nakCharText = setting.OJ();
      }
      else if (setting.S("ReceiveTimeout")) {
        if (setting.Or())
          return receiveTimeout + "";
        receiveTimeout = setting.Oh();
      }
      else if (setting.S("LogLevel")) {
        if (setting.Or())
          return logLevel + "";
        logLevel = setting.Oh();
      }
      else {
        // Names not handled here fall through to the base class, and its answer is returned.
        return base.TO(setting);
      }
      return "";
    }

    /// <summary>
    /// After base.vm(), puts receiveState, the flags, the framing bytes, the input and output
    /// choices and the other settings back to their field initializer values.
    /// </summary>
    public override void vm() {
      base.vm();
      inputStream = null;
      inputFile = ("");
      inputData = ewY.h;
      version = 2;
      startBlockChar = 11;
      endBlockChar = 28;
      eolChar = 13;
      ackChar = 6;
      nakChar = 21;
      ackReceived = false;
      nakReceived = false;
      startBlockCharText = ("0x0B");
      endBlockCharText = ("0x1C");
      eolCharText = ("0x0D");
      ackCharText = ("0x06");
      nakCharText = ("0x15");
      outputStream = null;
      outputFile = ("");
      outputData.Ox();
      receiveState = 0;
      bytesReceived = -1;
      receiveTimeout = 0;
      receiveDeadline = -1;
      logLevel = 1;
    }

    public void w(BSi value) {
      t(value);
    }

    public void F(BSi value) {
      B(value);
    }

    /// <summary>
    /// Throws 1117 before any state changes when vJ() is false. Both flags are cleared before the
    /// lock, so a reply left over from an earlier send can't end this send's wait.
    /// </summary>
    public void X() {
      if (!vJ())
        throw new ewr(1117, "Action impossible while not connected.");
      ackReceived = nakReceived = false;
      // The lock is held for the whole send, including the version 2 wait, so a second X() on
      // another thread waits until this one finishes.
      lock (vdz) {
        o();
        ackBuffer.Ox();

        LogInfo("Beginning outgoing data transfer.");
        UY(new byte[] {startBlockChar});
        
        // The payload source follows a fixed order: a non-null input stream, then a non-empty
        // input file name, then inputData, which may be empty and then yields an empty block.
        if (w() != null) {
          LogVerbose("Sending data from the input stream.");
          UH(w());
        }
        else if (M().Length > 0) {
          LogVerbose("Sending data from the input file \"" + M() + "\".");
          Ud(M());
        }
        else {
          LogVerbose("Sending data from InputData (" + inputData.Length + " bytes).");
          UY(E());
        }
        UY(new byte[] {endBlockChar, eolChar});

        if (C() == 2) {
          LogInfo("MLLP version 2 protocol in use; must wait for a commit acknowledgement.");
          // The loop has no limit of its own; it ends when ProcessIncoming sets one of the flags,
          // or throws 1120 once vJ() reports false.
          while (!ackReceived && !nakReceived) {
            if ((!vJ())) {
              throw new ewr(1120, "Connection dropped by remote host.");
            }
            vb();
          }
          LogInfo(ackReceived ? "Received a positive commit acknowledgement (ACK)." : "Received a negative commit acknowledgement (NAK).");
          // The payload has already gone out by this point; a NAK turns into error 670 after the
          // log line.
          if (nakReceived) throw new ewr(670, "Negative commit acknowledgement (NAK) received from server.");
        }
        LogInfo("Sent data successfully.");
      }
    }

    /// <summary>
    /// On each timer tick, an armed deadline that has passed drops the partial block by returning
    /// to state 0. Any output file stream opened for that block is closed here, and bytes held
    /// for the ACK/NAK comparison are dropped.
    /// </summary>
    internal override void Tf(int interval) {
      base.Tf(interval);
      if ((t() > 0) && (Bhu.Y() > t())) {
        // report to user and discard data
        FireError(671, "Receive Timeout. Server failed to send full data block; data received as part of the current incoming transfer may be invalid and will be ignored.");
        receiveState = 0;
        receiveDeadline = -1;
        ackBuffer.Ox();
        if (outputFileStream != null) {
          try {
            try {
              outputFileStream.vQ();
            }
            catch (Exception) {
            };
          }
          finally {
            outputFileStream = null;
          };
        }
      }
    }

    public override void Qv(byte[] data, bool complete) {
      try {
        // Rearming on every chunk makes the limit count from the latest chunk rather than from the
        // start of the block.
        if (receiveTimeout > 0) X(receiveTimeout);
        ProcessIncoming(data);
      } catch (Exception ex) {
        // Any exception from parsing or writing goes to TT instead of leaving Qv.
        TT(ex);
      }
    }

    /// <summary>
    /// Since receiveState, ackBuffer, bytesReceived and the file stream carry over between calls, a
    /// frame may be split anywhere across chunks. Trace for 0B 41 42 1C 0D arriving at once: state
    /// 0 finds the start at 0; state 1 sees 0B 41 42 1C, which matches neither frame, so a block
    /// starts at offset 1; state 2 finds the end at 3 and passes two content bytes as the last
    /// chunk; state 3 matches 0D and, under version 2, replies with an ACK frame.
    /// </summary>
    private void ProcessIncoming(byte[] data) {
      
      LogVerbose("Receiving " + data.Length + " bytes of data.");
      
      int offset = 0;
      while (offset < data.Length) {
        switch (receiveState) {
        case 0:
          {
            // Bytes before the start block byte are reported as error 671 in hex and dropped; if
            // no start byte remains in the chunk, all of it is dropped and the method returns.
            int start = IndexOf(data, startBlockChar, offset);
            if (start != offset) {
              byte[] ignored = (start < 0) ? ewa.B(data, offset, data.Length - offset) : ewa.B(data, offset, start - offset);
              FireError(671, "Data received prior to receiving a start block character; ignoring... (HexEncoded Data: " + ewa.Bt(ignored) + ").");
              LogInfo("Data received prior to receiving a start block character; ignoring... (HexEncoded Data: " + ewa.Bt(ignored) + ").");
              if (start < 0) return;
            }
            LogVerbose("Received a start block character.");
            bytesReceived = 0;
            outputData.Ox();
            // offset stays on the start byte itself because the ACK and NAK frames begin with it.
            offset = start;
            receiveState = 1;
            break;
          }
        case 1:
          {
            // When the bytes in ackBuffer plus the unread rest of the chunk number fewer than
            // four, they can't be classified yet and are stored.
            if (ackBuffer.Of() + data.Length - offset < 4) {
              // not enough data for a full comparison; append and wait for next DataIn
              ackBuffer.o(ewa.B(data, offset, data.Length - offset));
              offset = data.Length;
            }
            else {
              if (ackBuffer.Of() > 0) {
                // combine the buffered bytes with the new data and clear the buffer
                ackBuffer.o(ewa.B(data, offset, data.Length - offset));
                data = ackBuffer.Or();
                ackBuffer.Ox();
                offset = 0;
              }
              byte[] header = ewa.B(data, offset, 4);
              // AckMessage and NakMessage are rebuilt from the current settings on each call, so
              // changed framing bytes apply at the next comparison.
              if (ewa.US(header, AckMessage())) {
                ackReceived = (true);
                receiveState = 0;
                Qo(true);
                offset += 4;
              }
              else if (ewa.US(header, NakMessage())) {
                nakReceived = (true);
                receiveState = 0;
                Qo(false);
                offset += 4;
              }
              else {
                // start of a data block; open the output file if one is set
                a();
                // A file still open from an earlier block is closed first, ignoring close errors;
                // a new one is opened only when no output stream is set and outputFile isn't
                // empty.
                if (outputFileStream != null) {
                  try {
                    outputFileStream.vQ();
                  } catch (Exception) {
                  };
                  outputFileStream = null;
                }
                if (L() == null && g().Length > 0) {
                  outputFileStream = new BSC(g());
                }
                // Only the start byte is skipped; the other three compared bytes are content and
                // are read again in state 2.
                offset++;
                receiveState = 2;
              }
            }
            break;
          }
        case 2:
          {
            // Content stops at the first end block byte; without one, all remaining bytes are
            // content and the state stays 2 for the next chunk.
            int end = IndexOf(data, endBlockChar, offset);
            int count = (end < 0) ? data.Length - offset : end - offset;
            byte[] chunk = ewa.B(data, offset, count);
            bytesReceived += count;
            LogVerbose("Received " + count + " bytes of data.");
            g(bytesReceived, chunk);
            
            // lastChunk is true only when the end block byte was found, which is what closes the
            // output file.
            WriteReceivedData(chunk, end >= 0);
            if ((end < 0) == false) {
              LogVerbose("Received an end block character.");
              receiveState = 3;
            }
            offset = (end >= 0) ? end + 1 : data.Length;
            break;
          }
        case 3:
          {
            bool[] accept = new bool[] {true};
            // A wrong byte after the end block byte still ends the block, but accept becomes false
            // and offset isn't advanced, so state 0 reads that byte again.
            if (data[offset] != eolChar) {
              FireError(671, "An EOL character was not received immediately after the end block character.");
              LogInfo("An EOL character was not received immediately after the end block character.");
              accept = new bool[] {false};
            }
            else {
              LogVerbose("Received an EOL character.");
              offset++;
            }
            D();
            if (C() == 2) {
              // The AckOut handler can change accept[0]; the reply is chosen from its value after
              // the call, so a handler can turn an ACK into a NAK or the reverse.
              QB(accept);
              if (accept[0]) {
                LogInfo("MLLP version 2 protocol in use; sending positive commit acknowledgement (ACK).");
                UM(new byte[] {startBlockChar, ackChar, endBlockChar, eolChar});
              }
              else {
                LogInfo("MLLP version 2 protocol in use; sending negative commit acknowledgement (NAK).");
                UM(new byte[] {startBlockChar, nakChar, endBlockChar, eolChar});
              }
            }
            LogInfo("Received data successfully.");
            receiveState = 0;
            break;
          }
        }
      }
      // Keeping the deadline armed only while a block is unfinished keeps Tf from reporting a
      // timeout between blocks.
      if (receiveState == 0) receiveDeadline = -1;
    }

    /// <summary>
    /// Content goes to one place in a fixed order: the output stream if set, else the open output
    /// file, else outputData.
    /// </summary>
    private void WriteReceivedData(byte[] data, bool lastChunk) {
      if (L() != null) {
        LogInfo("Writing received data to the output stream.");
        L().vK(data);
      }
      else if (outputFileStream != null) {
        try {
          LogInfo("Writing received data to the output file \"" + g() + "\".");
          outputFileStream.vK(data);
        } catch (Exception ex) {
          try {
            try {
              outputFileStream.vQ();
            } catch (Exception) {
            };
          }
          finally {
            outputFileStream = null;
          };
          throw ex;
        }
        finally {
          if (lastChunk && (outputFileStream != null)) {
            try {
              try {
                outputFileStream.vQ();
              } catch (Exception) {
              };
            }
            finally {
              outputFileStream = null;
            };
          }
        };
      }
      else {
        LogInfo("Writing received data to OutputData.");
        outputData.o(data);
      }
    }

    public override void QO(int code, String description) {
      LogInfo("Remote host connected.");
      if (owner != null) {
        owner.FireConnected(code, description);
      }
    }

    public override void Av(String connectionEvent, int statusCode, String description, String extra) {
      if (owner != null) {
        owner.FireConnectionStatus(connectionEvent, statusCode, description);
      }
    }

    public override void FireError(int code, String description) {
      if (owner != null) {
        owner.FireError(code, description);
      }
    }

    public override void QU(int code, String description) {
      base.QU(code, description);
      LogInfo("Remote host disconnected.");
      // A block cut off with an output file open gets error 672 and the file is closed.
      if (receiveState != 0) {
        if (outputFileStream != null) {
          FireError(672, "A network interruption forced the closure of the file stream.");
          try {
            try {
              outputFileStream.vQ();
            }
            catch (Exception) {
            };
          }
          finally {
            outputFileStream = null;
          };
        }
      }
      if (owner != null) {
        owner.FireDisconnected(code, description);
      }
    }

    public override void Ws(int level, String message, String logType) {
      if (owner != null) {
        owner.FireLog(level, message, logType);
      }
    }

    public void Qo(bool accepted) {
      if (owner != null) {
        owner.FireAckIn(accepted);
      }
    }

    public void QB(bool[] accept) {
      if (owner != null) {
        owner.FireAckOut(accept);
      }
    }

    public void a() {
      if (owner != null) {
        owner.FireStartTransfer();
      }
    }

    public void g(long bytesTransferred, byte[] text) {
      if (owner != null) {
        owner.FireTransfer(bytesTransferred, text);
      }
    }

    public void D() {
      if (owner != null) {
        owner.FireEndTransfer();
      }
    }

    /// <summary>
    /// Returns -1 for a null or empty array, for a start index at or past the end, and when the
    /// byte isn't found.
    /// </summary>
    private int IndexOf(byte[] data, byte value, int startIndex) {
      if ((((data != null) && (data.Length != 0)) && (startIndex < data.Length))) {
        for (int index = startIndex; index < data.Length; index++) {
          if (data[index] == value) return index;
        }
        return -1;
      }
      return -1;
    }

    private byte[] AckMessage() {
      return new byte[] {startBlockChar, ackChar, endBlockChar, eolChar};
    }

    private byte[] NakMessage() {
      return new byte[] {startBlockChar, nakChar, endBlockChar, eolChar};
    }

    private void LogInfo(string message) {
      Log(1, message, "INFO");
    }

    private void LogVerbose(string message) {
      Log(2, message, "VERBOSE");
    }

    private void Log(int level, string message, string logType) {
      // With logLevel 1, LogInfo at level 1 passes and LogVerbose at level 2 is dropped.
      if (level > logLevel) return;
      Ws(level, message, logType);
    }
  }
  #pragma warning restore 1591
}
