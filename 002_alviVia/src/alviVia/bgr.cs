/*
 * Holds the MLLP settings shared by all connections of a server and forwards per-connection events
 * to its Bii owner. Qp creates a Bgv for each socket and hands it this engine; the Bgv reads the
 * framing bytes, version and ReceiveTimeout from it and calls back to fire events and log lines.
 * g() sends the pending payload on one connection, and Tf checks every connection's deadline on
 * each timer tick. Each Bgv reads the settings as it parses, so a change through TO also affects
 * blocks already under way.
 */
using System;
using System.Collections;
using System.Net.Sockets;
using nsoftware.IPWorksEDI;

namespace alviVia {
  #pragma warning disable 1591
  internal sealed class SyncMllpServerEngine : exB {
    private int version = 2;
    private byte startBlockChar = 11;
    private byte endBlockChar = 28;
    private byte eolChar = 13;
    private byte ackChar = 6;
    private byte nakChar = 21;
    private int logLevel = 1;
    private int receiveTimeout = 0;
    private string startBlockCharText = "0x0B";
    private string endBlockCharText = "0x1C";
    private string eolCharText = "0x0D";
    private string ackCharText = "0x06";
    private string nakCharText = "0x15";

    /// <summary>
    /// Stays null unless the parent is a Bii, and then all events and log lines are dropped.
    /// </summary>
    private Bii owner = null;
    
    public SyncMllpServerEngine(object parent, object context) : base(parent, context) {
      if (parent is Bii) {
        owner = (Bii) parent;
      }
    }

    public int k() {
      return version;
    }

    /// <summary>
    /// Only 1 and 2 are accepted; other values throw error 202 and keep the current version.
    /// </summary>
    public void k(int value) {
      if (!Object.Equals(value, (Object) 1) && !Object.Equals(value, (Object) 2))
        throw new ewr(202, "Invalid value for Version; must be 1 (Version 1) or 2 (Version 2).");
      version = value;
    }

    /// <summary>
    /// Each Bgv checks this to decide whether to wait for a commit acknowledgement after sending
    /// and whether to reply with one after receiving.
    /// </summary>
    public bool P() {
      return version == 2;
    }

    public int a() {
      return receiveTimeout;
    }

    public byte D() {
      return startBlockChar;
    }

    public byte V() {
      return endBlockChar;
    }

    public byte S() {
      return eolChar;
    }

    public byte j() {
      return ackChar;
    }

    public byte i() {
      return nakChar;
    }

    /// <summary>
    /// Reads return the stored text; writes mask the Oh() value to its low eight bits and keep the
    /// OJ() text, so 0x10B stores 0x0B.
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
        base.TO(setting);
      }
      return "";
    }

    public override void vm() {
      base.vm();
      version = 2;
      startBlockChar = 11;
      endBlockChar = 28;
      eolChar = 13;
      ackChar = 6;
      nakChar = 21;
      receiveTimeout = 0;
      startBlockCharText = ("0x0B");
      endBlockCharText = ("0x1C");
      eolCharText = ("0x0D");
      ackCharText = ("0x06");
      nakCharText = ("0x15");
      logLevel = 1;
    }

    /// <summary>
    /// Throws error 126 when no connection matches the id; the send itself runs in Bgv.S(), which
    /// under version 2 blocks until the client replies.
    /// </summary>
    public void g(String connectionId) {
      Bgv connection = (Bgv) j(connectionId);
      if (connection == null) throw new ewr(126, "Invalid connection Id.");
      connection.S();
    }

    protected internal override exd Qp(System.Net.Sockets.Socket socket, String connectionId) {
      // Each accepted socket gets its own Bgv, which shares vdz with this engine.
      return new Bgv(this, socket, vdz, connectionId);
    }

    internal override void Tf(int interval) {
      base.Tf(interval);
      // Deadlines are checked only when ReceiveTimeout is positive, which is also the only case in
      // which a Bgv arms one.
      if (a() > 0) {
        IEnumerator keys = ewz.j(gp());
        while (keys.MoveNext()) {
            string connectionId = (string) (keys.Current);
          Bgv connection = (Bgv) ewz.g(gp(), connectionId);
          // q() > 0 skips connections with no armed deadline; an expired one gets error 671 and
          // i() drops its partial block.
          if ((connection.q() > 0) && (Bhu.Y() > connection.q())) {
            // report to user and discard data
            P(((etJ) connection).S(), 671, "Receive Timeout. Client failed to send full data block; data received as part of the current incoming transfer may be invalid and will be ignored.");
            connection.i();
          }
        }
      }
    }

    protected internal override void Wb(String connectionId, int statusCode, String description) {
      n(connectionId, "Remote host connected.");
      if (owner != null) {
        owner.FireConnected(connectionId, statusCode, description);
      }
    }

    /// <summary>
    /// The accept array lets the ConnectionRequest handler decide on the request by setting its
    /// element.
    /// </summary>
    protected internal override void Wc(String address, int port, bool[] accept) {
      if (owner != null) {
        owner.FireConnectionRequest(address, port, accept);
      }
    }

    protected internal override void WA(String connectionId, int statusCode, String description) {
      n(connectionId, "Remote host disconnected.");
      if (owner != null) {
        owner.FireDisconnected(connectionId, statusCode, description);
      }
    }

    public void R(String connectionId) {
      if (owner != null) {
        owner.FireEndTransfer(connectionId);
      }
    }

    public void q(String connectionId) {
      if (owner != null) {
        owner.FireStartTransfer(connectionId);
      }
    }

    public void E(String connectionId, long bytesTransferred, byte[] text) {
      if (owner != null) {
        owner.FireTransfer(connectionId, bytesTransferred, text);
      }
    }

    public void t(String connectionId, int level, String message, String logType) {
      if (owner != null) {
        owner.FireLog(connectionId, level, message, logType);
      }
    }

    public void P(String connectionId, int code, String description) {
      if (owner != null) {
        owner.FireError(connectionId, code, description);
      }
    }

    public void P(String connectionId, bool accepted) {
      if (owner != null) {
        owner.FireAckIn(connectionId, accepted);
      }
    }

    public void u(String connectionId, bool[] accept) {
      if (owner != null) {
        owner.FireAckOut(connectionId, accept);
      }
    }

    public void n(string connectionId, string message) {
      w(connectionId, 1, message, "INFO");
    }

    public void o(string connectionId, string message) {
      w(connectionId, 2, message, "VERBOSE");
    }

    public void w(string connectionId, int level, string message, string logType) {
      // With logLevel 1, n() messages at level 1 pass and o() messages at level 2 are dropped.
      if (level > logLevel) return;
      t(connectionId, level, message, logType);
    }
  }
  #pragma warning restore 1591
}
