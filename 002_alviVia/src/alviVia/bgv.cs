/*
 * Keeps one server connection's MLLP state: its input and output choices, the four-state receive
 * parser, the ACK/NAK flags and the receive deadline. S() frames and sends a payload and, when the
 * engine's version is 2, waits for the client's ACK or NAK. Qv takes incoming chunks under the vdz
 * lock and drives ProcessIncoming. The framing bytes, version and ReceiveTimeout are read from the
 * SyncMllpServerEngine on each use, and events and log lines are reported through it with base.S()
 * as the connection id; the engine's timer calls i() to drop a block whose deadline has passed.
 */
using System;
using System.Net.Sockets;
using nsoftware.IPWorksEDI;

namespace alviVia {
  #pragma warning disable 1591
  internal sealed class Bgv : etJ {
    private string outputFile = "";
    private BSi outputStream = null;
    private edw outputData = new edw();
    private SyncMllpServerEngine server = null;
    private BSi outputFileStream = null;
    /// <summary>
    /// -1 when unarmed; otherwise the engine's Tf compares it with Bhu.Y().
    /// </summary>
    private long receiveDeadline = -1;
    private long bytesReceived = -1;
    /// <summary>
    /// 0 looks for a start block byte, 1 tells ACK/NAK frames from data, 2 copies content until the
    /// end block byte, 3 expects the EOL byte.
    /// </summary>
    private int receiveState = 0;
    private string inputFile = "";
    private BSi inputStream = null;
    private byte[] inputData = ewY.h;
    private bool ackReceived = false;
    private bool nakReceived = false;
    /// <summary>
    /// Holds fewer than four bytes that follow a start block byte until enough arrive to compare
    /// with the four-byte ACK and NAK frames.
    /// </summary>
    private edw ackBuffer = new edw();

    internal Bgv(SyncMllpServerEngine owner, System.Net.Sockets.Socket socket, object sync, string connectionId) : base(owner, socket, sync, connectionId) {
      server = owner;
    }

    /// <summary>
    /// Throws 1117 when vJ() is false; the flags are cleared first so an earlier reply can't end
    /// this send's wait. The payload comes from the input stream if set, else a non-empty input
    /// file name, else inputData.
    /// </summary>
    public void S() {
      if (!vJ())
        throw new ewr(1117, "Action impossible while not connected.");
      ackReceived = nakReceived = false;
      lock (vdz) {
        ackBuffer.Ox();
        server.n(base.S(), "Beginning outgoing data transfer.");
        UY(new byte[] {server.D()});
        
        if (H() != null) {
          server.o(base.S(), "Sending data from the input stream.");
          UH(H());
        }
        else if (n().Length > 0) {
          server.o(base.S(), "Sending data from the input file \"" + n() + "\".");
          Ud(n());
        }
        else {
          server.o(base.S(), "Sending data from InputData (" + inputData.Length + " bytes).");
          UY(E());
        }
        UY(new byte[] {server.V(), server.S()});
        if (server.P()) {
          server.n(base.S(), "MLLP version 2 protocol in use; must wait for a commit acknowledgement.");
          // Runs until ProcessIncoming sets a flag, throwing 1120 if vJ() turns false; a NAK then
          // ends the send with error 670.
          while (!ackReceived && !nakReceived) {
            if ((!vJ())) {
              throw new ewr(1120, "Connection dropped by remote host.");
            }
            vb();
          }
          server.n(base.S(), ackReceived ? "Received a positive commit acknowledgement (ACK)." : "Received a negative commit acknowledgement (NAK).");
          if (nakReceived) throw new ewr(670, "Negative commit acknowledgement (NAK) received from client.");
        }
        server.n(base.S(), "Sent data successfully.");
      }
    }

    public override void Qv(byte[] data, bool complete) {
      // Holding the lock across base.Qv and parsing keeps parsing from overlapping any other
      // thread that holds vdz, such as a send in S().
      lock (vdz) {
        base.Qv(data, complete);
        try {
          // Rearmed on every chunk, so the limit counts from the latest chunk; any exception goes
          // to TT.
          if (server.a() > 0) V(server.a());
          ProcessIncoming(data);
        } catch (Exception ex) {
          TT(ex);
        }
      }
    }

    /// <summary>
    /// With default settings, a chunk 0B 06 1C 0D reaches state 1, matches AckMessage, sets
    /// ackReceived, fires AckIn with true, skips four bytes and returns to state 0.
    /// </summary>
    private void ProcessIncoming(byte[] data) {
      server.o(base.S(), "Receiving " + data.Length + " bytes of data.");
      int offset = 0;
      while (offset < data.Length) {
        switch (receiveState) {
        case 0:
          {
            int start = IndexOf(data, server.D(), offset);
            if (start != offset) {
              // Bytes before a start block byte are reported as error 671 in hex and dropped; with
              // no start byte left, the method returns.
              byte[] ignored = (start < 0) ? ewa.B(data, offset, data.Length - offset) : ewa.B(data, offset, start - offset);
              server.P(base.S(), 671, "Data received prior to receiving a start block character; ignoring... (HexEncoded Data: " + ewa.Bt(ignored) + ").");
              server.n(base.S(), "Data received prior to receiving a start block character; ignoring... (HexEncoded Data: " + ewa.Bt(ignored) + ").");
              if (start < 0) return;
            }
            server.o(base.S(), "Received a start block character.");
            bytesReceived = 0;
            outputData.Ox();
            // offset stays on the start byte because the ACK and NAK frames include it in their
            // four bytes.
            offset = start;
            receiveState = 1;
            break;
          }
        case 1:
          {
            // When the stored bytes plus the unread ones number fewer than four, they wait in
            // ackBuffer for the next chunk.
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
              if (ewa.US(header, AckMessage())) {
                ackReceived = (true);
                receiveState = 0;
                server.P(base.S(), true);
                offset += 4;
              }
              else if (ewa.US(header, NakMessage())) {
                nakReceived = (true);
                receiveState = 0;
                server.P(base.S(), false);
                offset += 4;
              }
              else {
                // start of a data block; open the output file if one is set
                server.q(base.S());
                if (outputFileStream != null) {
                  try {
                    outputFileStream.vQ();
                  } catch (Exception) {
                  };
                  outputFileStream = null;
                }
                // A file is opened only when no output stream is set and a file name is; any file
                // left open from an earlier block was closed just before.
                if (Y() == null && j().Length > 0) {
                  outputFileStream = new BSC(j());
                }
                // Only the start byte is skipped; the other three compared bytes are read again in
                // state 2 as content.
                offset++;
                receiveState = 2;
              }
            }
            break;
          }
        case 2:
          {
            int end = IndexOf(data, server.V(), offset);
            int count = (end < 0) ? data.Length - offset : end - offset;
            byte[] chunk = ewa.B(data, offset, count);
            bytesReceived += count;
            server.o(base.S(), "Received " + count + " bytes of data.");
            server.E(base.S(), bytesReceived, chunk);
            
            // lastChunk is true only when the end block byte was found in this chunk, and that
            // closes the output file.
            WriteReceivedData(chunk, end >= 0);
            if ((end < 0) == false) {
              server.o(base.S(), "Received an end block character.");
              receiveState = 3;
            }
            offset = (end >= 0) ? end + 1 : data.Length;
            break;
          }
        case 3:
          {
            bool[] accept = new bool[] {true};
            // A wrong byte after the end block byte sets accept to false and isn't consumed, so
            // state 0 reads it again.
            if (data[offset] != server.S()) {
              server.P(base.S(), 671, "An EOL character was not received immediately after the end block character.");
              server.n(base.S(), "An EOL character was not received immediately after the end block character.");
              accept = new bool[] {false};
            }
            else {
              server.o(base.S(), "Received an EOL character.");
              offset++;
            }
            server.R(base.S());
            if (server.P()) {
              // The AckOut handler can change accept[0]; the reply frame is picked from its value
              // after the call.
              server.u(base.S(), accept);
              if (accept[0]) {
                server.n(base.S(), "MLLP version 2 protocol in use; sending positive commit acknowledgement (ACK).");
                UM(AckMessage());
              }
              else {
                server.n(base.S(), "MLLP version 2 protocol in use; sending negative commit acknowledgement (NAK).");
                UM(NakMessage());
              }
            }
            server.n(base.S(), "Received data successfully.");
            receiveState = 0;
            break;
          }
        }
      }
      // The deadline stays armed only while a block is unfinished, so the engine's timer can't
      // report one between blocks.
      if (receiveState == 0) receiveDeadline = -1;
    }

    /// <summary>
    /// Content goes to the output stream if set, else the open output file, else outputData. A file
    /// write error closes the file and rethrows, and the last chunk closes it in any case.
    /// </summary>
    private void WriteReceivedData(byte[] data, bool lastChunk) {
      if (Y() != null) {
        server.n(base.S(), "Writing received data to the output stream.");
        Y().vK(data);
      }
      else if (outputFileStream != null) {
        try {
          server.n(base.S(), "Writing received data to the output file \"" + j() + "\").");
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
        server.n(base.S(), "Writing received data to OutputData.");
        outputData.o(data);
      }
    }

    /// <summary>
    /// Called by the server timer when the deadline has passed; it drops the partial block and
    /// the ackBuffer contents and closes any output file opened for the block.
    /// </summary>
    public void i() {
      // Returns the parser to state 0, disarms the deadline and closes any open output file,
      // ignoring close errors.
      ackBuffer.Ox();
      receiveDeadline = -1;
      bytesReceived = -1;
      receiveState = 0;
      if (outputFileStream != null) {
        try {
          outputFileStream.vQ();
        } catch (Exception) {
        };
        outputFileStream = null;
      }
    }

    public override void QU(int code, String description) {
      base.QU(code, description);
      // A block cut off with an output file open gets error 672 and the file is closed.
      if (receiveState != 0) {
        if (outputFileStream != null) {
          server.P(base.S(), 672, "A network interruption forced the closure of the file stream.");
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

    public string j() {
      return outputFile;
    }

    public void Y(string value) {
      outputFile = (value);
    }

    public BSi Y() {
      return outputStream;
    }

    public void D(BSi value) {
      outputStream = value;
    }

    public byte[] B() {
      return outputData.Or();
    }

    public string n() {
      return inputFile;
    }

    public void o(string value) {
      inputFile = (value);
    }

    public BSi H() {
      return inputStream;
    }

    public void a(BSi value) {
      inputStream = value;
    }

    public byte[] E() {
      return inputData;
    }

    public void n(byte[] value, int offset, int length) {
      inputData = ewa.B(value, offset, length);
    }

    public void M(byte[] value) {
      inputData = value;
    }

    public long q() {
      return receiveDeadline;
    }

    /// <summary>
    /// Multiplies by 1000 and adds Bhu.Y(), so ReceiveTimeout 20 gives a deadline of Bhu.Y() +
    /// 20000.
    /// </summary>
    public void V(long value) {
      receiveDeadline = Bhu.Y() + (value * (long) 1000);
    }

    /// <summary>
    /// Returns -1 for a null or empty array, a start index past the end, or no match.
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
      // Built from the engine's current settings; with defaults this is 0B 06 1C 0D, and
      // NakMessage differs only in its second byte, 0x15.
      return new byte[] {server.D(), server.j(), server.V(), server.S()};
    }

    private byte[] NakMessage() {
      return new byte[] {server.D(), server.i(), server.V(), server.S()};
    }
  }
  #pragma warning restore 1591
}
