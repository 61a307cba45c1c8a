/*
 * Sends and receives framed messages over a TCP connection for the MLLP protocol, relaying
 * progress, acknowledgement and error events to an owner object. A send writes a start block byte,
 * the payload and an end block plus EOL pair; under version 2 it then waits until the receive path
 * sees an ACK or NAK frame. Incoming bytes pass through a four-state parser held in receiveState
 * across reads, with pendingBytes carrying a frame prefix too short to classify. A receive
 * deadline is re-armed on each read and checked on each timer tick, which abandons a partial
 * message once it passes.
 */
using System;
using System.Linq;
using System.Threading;

using System.Threading.Tasks;

namespace alviVia {
  internal sealed class AsyncMllpClientEngine : AsyncTcpConnection
  {
    /// <summary>
    /// The owner is kept only when it is a Jgd; otherwise it stays null and every event relay below
    /// does nothing.
    /// </summary>
    public AsyncMllpClientEngine(object owner, object host) : base(owner, host)
    {
      if (owner is Jgd) {
        this.owner = (Jgd)owner;
      }

    }

    public string Y() {
      return outputFile;
    }

    public void M(string value) {
      outputFile = value;
    }

    public JaJ o() {
      return outputStream;
    }

    public void w(JaJ value) {
      outputStream = value;
    }

    public byte[] V() {
      return outputData.i();
    }

    public string F() {
      return inputFile;
    }

    public void B(string value) {
      inputFile = value;
    }

    public JaJ t() {
      return inputStream;
    }

    public void D(JaJ value) {
      inputStream = value;
    }

    public byte[] R() {
      return inputData;
    }

    public void k(byte[] value) {
      inputData = value;
    }

    public int L() {
      return version;
    }

    /// <summary>
    /// Only 1 and 2 are accepted; any other value throws code 202 and leaves the current version
    /// unchanged.
    /// </summary>
    public void i(int value) {
      if (value != 1 && value != 2) throw new Jqo(202, "Invalid value for Version; must be 1 (Version 1) or 2 (Version 2).");
      version = value;
    }

    public long j() {
      return receiveDeadline;
    }

    /// <summary>
    /// The deadline is absolute: seconds*1000 is added to Jod.S(), so 30 gives Jod.S()+30000.
    /// </summary>
    public void n(long seconds) {
      receiveDeadline = Jod.S() + (seconds * 1000);
    }

    #pragma warning disable 1998
    public async Task R(JaJ value) {
      D(value);
    }

    public async Task V(JaJ value) {
      w(value);
    }
    #pragma warning restore 1998

    /// <summary>
    /// The flags are cleared before sending so that only an ACK or NAK parsed after this point ends
    /// the version 2 wait.
    /// </summary>
    public async Task k() {
      if (!Ay()) throw new Jqo(1117, "Action impossible while not connected.");
      ackReceived = nakReceived = false;
      DR();
      pendingBytes.V();
      LogInfo("Beginning outgoing data transfer.");
      await Ja(new byte[] { startBlockChar });
      // The payload comes from the input stream if set, else the input file if its name is
      // non-empty, else the InputData bytes.
      if (t() != null) {
        LogVerbose("Sending data from the input stream.");
        await Jw(t());
      } else if (F().Length > 0) {
        LogVerbose("Sending data from the input file \"" + F() + "\".");
        await JJ(F());
      } else {
        LogVerbose("Sending data from InputData (" + inputData.Length + " bytes).");
        await Ja(R());
      }
      await Ja(new byte[] { endBlockChar, eolChar });
      if (version == 2) {
        LogInfo("MLLP version 2 protocol in use; must wait for a commit acknowledgement.");
        // The flags are set by ProcessIncoming in state 1, so each pass through bT() lets incoming
        // data be handled; a lost connection ends the wait with code 1120.
        while (ackReceived == false && nakReceived == false) {
          if (Ay() == false) {
            throw new Jqo(1120, "Connection dropped by remote host.");
          }
          await bT();
        }
        LogInfo(ackReceived ? "Received a positive commit acknowledgement (ACK)." : "Received a negative commit acknowledgement (NAK).");
        if (nakReceived) throw new Jqo(670, "Negative commit acknowledgement (NAK) received from server.");
      }
      LogInfo("Sent data successfully.");
    }

    /// <summary>
    /// After the base tick, an armed deadline that has passed discards the partial message: the
    /// parser returns to state 0, the deadline is disarmed, and any open output file is closed with
    /// close errors ignored.
    /// </summary>
    internal override async Task cT(int interval) {
      await base.cT(interval);
      if (j() > 0 && Jod.S() > j()) {
        FireError(671, "Receive Timeout. Server failed to send full data block; data received as part of the current incoming transfer may be invalid and will be ignored.");
        receiveState = 0;
        receiveDeadline = -1;
        pendingBytes.V();
        if (outputFileStream != null) {
          try {
            outputFileStream.QN();
          } catch (Exception) {
          } finally {
            outputFileStream = null;
          }
        }
      }
    }

    /// <summary>
    /// Each read re-arms the deadline when ReceiveTimeout is positive, and an exception from
    /// parsing is passed to N(error) rather than thrown.
    /// </summary>
    public override async Task N(byte[] data, bool flag) {
      Exception error = null;

      try {
        if (receiveTimeout > 0) n(receiveTimeout);
        await ProcessIncoming(data);

      } catch (Exception ex) {
        error = ex;
        N(error);
      }

    }

    /// <summary>
    /// States: 0 waits for the start block byte, 1 decides whether the frame is an ACK/NAK or a
    /// message, 2 copies payload up to the end block byte, 3 expects the EOL byte. One read can
    /// hold several frames, so the loop continues until pos reaches the end.
    /// </summary>
    private async Task ProcessIncoming(byte[] data) {
      LogVerbose("Receiving " + data.Length.ToString() + " bytes of data.");
      
      int pos = 0, state = 0, start = 0;
      byte[] ignored = null, frame = null, chunk = null;
      int end = 0, length = 0;
      bool[] accept = null;
      while (pos < data.Length) {
        state = receiveState;
        if (state == 0) {
          //waiting for start block char
          start = IndexOf(data, startBlockChar, pos);
          if (start != pos) {
            ignored = (start < 0) ? JqY.S(data, pos, data.Length - pos) : JqY.S(data, pos, start - pos);
            FireError(671, "Data received prior to receiving a start block character; ignoring... (HexEncoded Data: " + JqY.Uh(ignored) + ").");
            LogInfo("Data received prior to receiving a start block character; ignoring... (HexEncoded Data: " + JqY.Uh(ignored) + ").");
            // With no start byte in the rest of the read, all of it is reported and dropped.
            if (start < 0) return;
            ignored = null;
          }
          LogVerbose("Received a start block character.");
          receivedCount = 0;
          outputData.V();
          // pos stays on the start byte, so the four-byte ACK/NAK comparison in state 1 includes
          // it.
          pos = start;
          receiveState = 1;
        } else if (state == 1) {
          //check to see if the bytes received thus far represent ACK/NAK
          if ((pendingBytes.F() + data.Length) - pos < 4) {
            //not enough bytes yet, store partial data
            pendingBytes.g(JqY.S(data, pos, data.Length - pos));
            pos = data.Length; //end of the line
            break;
          }
          if (pendingBytes.F() > 0) {
            //add incoming to the partial check array
            pendingBytes.g(JqY.S(data, pos, data.Length - pos));
            data = pendingBytes.i();
            pendingBytes.V();
            pos=0;
          }
          frame = JqY.S(data, pos, 4);
          if (JqY.Qr(frame, AckFrame())) {
            ackReceived = true;
            receiveState = 0;
            z(true);
            pos += 4;
            continue;
          }
          if (JqY.Qr(frame, NakFrame())) {
            nakReceived = true;
            receiveState = 0;
            z(false);
            pos += 4;
            continue;
          }
          // Not an ACK or NAK, so this is a message: the owner is told a transfer started, and an
          // output file is opened only when no output stream is set and OutputFile is non-empty.
          E();
          if (o() == null && (Y().Length > 0)) {
            outputFileStream = new Jad(Y());
          }
          // Skips the start byte so the payload begins at the next byte.
          pos++;
          receiveState = 2;
        } else if (state == 2) {
          //waiting for end block char
          end = IndexOf(data, endBlockChar, pos);
          length = (end < 0) ? (data.Length - pos) : (end - pos);
          chunk = JqY.S(data, pos, length);
          // receivedCount is cumulative for the message, having been reset to 0 at the start byte,
          // so the transfer event reports the running total.
          receivedCount = (receivedCount + length);
          LogVerbose("Received " + length.ToString() + " bytes of data.");
          S(receivedCount, chunk);
          WriteReceivedData(chunk, (end >= 0));
          if (end >= 0) {
            LogVerbose("Received an end block character.");
            receiveState = 3;
          }
          // When no end byte is found the whole read is consumed and the parser stays in state 2
          // for the next read.
          pos = (end >= 0) ? end + 1 : data.Length;
        } else if (state == 3) {
          //waiting for EOL char
          accept = new bool[] { true };
          // pos is not advanced on a mismatch, so that byte is examined again in state 0 as
          // possible data before a start byte.
          if (data[pos] != eolChar) {
            FireError(671, "An EOL character was not received immediately after the end block character.");
            LogInfo("An EOL character was not received immediately after the end block character.");
            accept = new bool[] { false };
          } else {
            LogVerbose("Received an EOL character.");
            ++pos;
          }
          w();
          if (version == 2) {
            //MLLP v2; send commit ACK
            GM(accept);
            if (accept[0]) {
              LogInfo("MLLP version 2 protocol in use; sending positive commit acknowledgement (ACK).");
              await bQ(new byte[] { startBlockChar, ackChar, endBlockChar, eolChar });
            }
            else {
              LogInfo("MLLP version 2 protocol in use; sending negative commit acknowledgement (NAK).");
              await bQ(new byte[] { startBlockChar, nakChar, endBlockChar, eolChar });
            }
          }
          LogInfo("Received data successfully.");
          receiveState = 0;
        }
      }
      // The deadline is disarmed only when the read ended between messages; a partial message
      // keeps it armed.
      if (receiveState == 0) receiveDeadline = -1;

    }

    /// <summary>
    /// Returns the first index at or after startIndex holding value, or -1 for null or empty data
    /// or a start past the end.
    /// </summary>
    private int IndexOf(byte[] data, byte value, int startIndex) {
      if (data != null && data.Length != 0 && startIndex < data.Length) {
        for (int index = startIndex; index < data.Length; index++) {
          if (data[index] == value) return index;
        }
      }
      return -1;
    }

    #pragma warning disable 1998
    public override async Task A(int code, string description) {
      LogInfo("Remote host connected.");
      if (owner != null) {
        owner.FireConnected(code, description);
      }
    }
    #pragma warning restore 1998

    public override void W(string connectionEvent, int code, string description, string extra) {
      if (owner != null) {
        owner.FireConnectionStatus(connectionEvent, code, description);
      }

    }

    public override void FireError(int code, string description) {
      if (owner != null) {
        owner.FireError(code, description);
      }

    }

    /// <summary>
    /// If the connection drops mid-message, an open output file is closed with error 672 before the
    /// owner hears of the disconnect.
    /// </summary>
    public override async Task W(int code, string description) {
      Exception closeError = null;

      await base.W(code, description);

      LogInfo("Remote host disconnected.");
      if (receiveState != 0) {
        if (outputFileStream != null) {
          FireError(672, "A network interruption forced the closure of the file stream.");
          try {
            outputFileStream.QN();
          } catch (Exception ex) {
            closeError = ex;
          } finally {
            outputFileStream = null;
          }
        }
      }
      if (this.owner != null) {
        this.owner.FireDisconnected(code, description);
      }

    }

    public override void K(int level, string message, string logType) {
      if (owner != null) {
        owner.FireLog(level, message, logType);
      }

    }

    public void z(bool accepted) {
      if (owner != null) {
        owner.FireAckIn(accepted);
      }

    }

    public void GM(bool[] accept) {
      if (owner != null) {
        owner.FireAckOut(accept);
      }

    }

    public void E() {
      if (owner != null) {
        owner.FireStartTransfer();
      }

    }

    public void S(long bytesTransferred, byte[] text) {
      if (owner != null) {
        owner.FireTransfer(bytesTransferred, text);
      }

    }

    public void w() {
      if (owner != null) {
        owner.FireEndTransfer();
      }

    }

    /// <summary>
    /// Received bytes go to the output stream if set, else to the open output file, else they are
    /// appended to OutputData.
    /// </summary>
    private void WriteReceivedData(byte[] data, bool isLast) {
      if (o() != null) {
        LogInfo("Writing received data to the output stream.");
        o().Wr(data);
      }
      else if (outputFileStream != null) {
        try {
          LogInfo("Writing received data to the output file \"" + Y() + "\".");
          outputFileStream.Wr(data);
        }
        catch (Exception ex) {
          try {
            outputFileStream.QN();
          }
          catch (Exception) {}
          finally {
            outputFileStream = null;
          }
          throw ex;
        }
        finally {
          // After the chunk holding the end block byte, the file is closed so each message writes
          // its own file.
          if (isLast && outputFileStream != null) {
            try {
              outputFileStream.QN();
            }
            catch (Exception) {}
            finally {
              outputFileStream = null;
            }
          }
        }
      }
      else {
        LogInfo("Writing received data to OutputData.");
        outputData.g(data);
      }

    }

    private byte[] AckFrame() {
      return new byte[] {startBlockChar, ackChar, endBlockChar, eolChar};
    }

    private byte[] NakFrame() {
      return new byte[] {startBlockChar, nakChar, endBlockChar, eolChar};
    }

    private void LogInfo(string message) {
      Log(1, message, "INFO");
    }

    private void LogVerbose(string message) {
      Log(2, message, "VERBOSE");
    }

    /// <summary>
    /// Messages above logLevel are dropped; the default 1 passes INFO only, while 2 also passes
    /// VERBOSE.
    /// </summary>
    private void Log(int level, string message, string logType) {
      if (level > logLevel) return;
      K(level, message, logType);
    }


    /// <summary>
    /// Restores every setting and the parser to the same defaults as the field initialisers after
    /// the base reset.
    /// </summary>
    public override async Task U() {
      await base.U();
      inputStream = null;
      inputFile = "";
      inputData = JY.bil;
      version = 2;
      startBlockChar = 11;
      endBlockChar = 28;
      eolChar = 13;
      ackChar = 6;
      nakChar = 21;
      ackReceived = false;
      nakReceived = false;
      startBlockCharText = "0x0B";
      endBlockCharText = "0x1C";
      eolCharText = "0x0D";
      ackCharText = "0x06";
      nakCharText = "0x15";
      outputStream = null;
      outputFile = "";
      outputData.V();

      receiveState = 0;
      receivedCount = -1;
      receiveTimeout = 0;
      receiveDeadline = -1;
      logLevel = 1;

    }

    /// <summary>
    /// For each named setting, mx() selects a read that returns the stored text; otherwise the
    /// value is set and "" returned. Byte settings keep only the low 8 bits, so 0x10B stores 0x0B,
    /// while the text from mp() is kept as given. Unrecognised names go to the base class.
    /// </summary>
    protected internal override async Task<string> U(Jqu setting) {
      if (setting.mQ("StartBlockChar")) {
        if (setting.mx()) return startBlockCharText;
        startBlockChar = (byte)(setting.mZ() & 0xFF);
        startBlockCharText = setting.mp();
      }
      else if (setting.mQ("EndBlockChar")) {
        if (setting.mx()) return endBlockCharText;
        endBlockChar = (byte)(setting.mZ() & 0xFF);
        endBlockCharText = setting.mp();
      }
      else if (setting.mQ("EOLChar")) {
        if (setting.mx()) return eolCharText;
        eolChar = (byte)(setting.mZ() & 0xFF);
        eolCharText = setting.mp();
      }
      else if (setting.mQ("ACKChar")) {
        if (setting.mx()) return ackCharText;
        ackChar = (byte)(setting.mZ() & 0xFF);
        ackCharText = setting.mp();
      }
      else if (setting.mQ("NAKChar")) {
        if (setting.mx()) return nakCharText;
        nakChar = (byte)(setting.mZ() & 0xFF);
        nakCharText = setting.mp();
      }
      else if (setting.mQ("ReceiveTimeout")) {
        if (setting.mx()) return (receiveTimeout.ToString()) ?? "";
        receiveTimeout = setting.mZ();
      }
      else if (setting.mQ("LogLevel")) {
        if (setting.mx()) return (logLevel.ToString()) ?? "";
        logLevel = setting.mZ();
      }
      else {
        return await base.U(setting);
      }
      return "";
    }


    string outputFile = "";
    JaJ outputStream = null;
    JoJ outputData = new JoJ();
    /// <summary>
    /// Open only between a message's first byte and its end, timeout or disconnect.
    /// </summary>
    JaJ outputFileStream = null;
    /// <summary>
    /// Holds fewer than four bytes, starting with the start byte, until state 1 can compare them
    /// against the ACK and NAK frames.
    /// </summary>
    JoJ pendingBytes = new JoJ();
    string inputFile = "";
    JaJ inputStream = null;
    byte[] inputData = JY.bil;
    int version = 2;
    byte startBlockChar = 0x0B;
    byte endBlockChar = 0x1C;
    byte eolChar = 0x0D;
    byte ackChar = 0x06;
    byte nakChar = 0x15;
    bool ackReceived = false;
    bool nakReceived = false;
    /// <summary>
    /// Parser state 0 to 3 as handled in ProcessIncoming; persists across reads so one message can
    /// span many.
    /// </summary>
    int receiveState = 0;
    int receivedCount = -1;
    /// <summary>
    /// -1 means no deadline is armed.
    /// </summary>
    long receiveDeadline = -1;
    int receiveTimeout = 0;
    int logLevel = 1;
    /// <summary>
    /// Text forms of the framing bytes, returned when a setting is read instead of the byte values.
    /// </summary>
    string startBlockCharText = "0x0B";
    string endBlockCharText = "0x1C";
    string eolCharText = "0x0D";
    string ackCharText = "0x06";
    string nakCharText = "0x15";
    Jgd owner = null;
  }

}
