/*
 * Moves transfer data for an owning session over a socket connection and reports progress, errors
 * and received content back to that session. The EventStatus mode set through u() picks the path.
 * In mode 2, A() reads hsConn and sends its chunks. Incoming buffers reach N(byte[], bool), which
 * passes them to hsDataConn in mode 3, hands them to the session as bytes in mode 1, or decodes
 * them into text in modes 4 to 6. An optional JuC filter rewrites bytes in both directions and
 * makes the text path deliver whole lines only; W() ends a transfer and resets the mode to 0.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Net.Sockets;
using System.Runtime.CompilerServices;

namespace alviVia
{
  /* -----------------------------------
   * DataConnection
   * --------------------------------- */
  internal sealed class hB : CY
  {
    /// <summary>
    /// Set to null by m(); after that, N(Exception) drops errors and A() returns before starting a
    /// transfer.
    /// </summary>
    private AsyncFtpSession parent = null;

    /// <summary>
    /// Running byte count used in progress events. j() sets it, A() adds the raw bytes read before
    /// filtering, and N(byte[], bool) adds lengths after filtering.
    /// </summary>
    private long ByteTransferL = 0;
    private int EventStatus = 0;

    private JaJ hsConn = null;
    private JaJ hsDataConn = null;
    /// <summary>
    /// Set by k() and by a receiving Qd(), and cleared only by P(). While it is set and Ay() holds,
    /// A() loops on bT().
    /// </summary>
    private bool isRecover = false;

    private JuC crlFilter = null;
    /// <summary>
    /// Text after the last CRLF of a decoded chunk, held until the next chunk or W() completes it.
    /// </summary>
    private string partialLine = null;

    /// <summary>
    /// When set, A() reports progress as -1 instead of the count, and an empty read does not end
    /// its loop while the timer allows.
    /// </summary>
    private bool isTruncated = false;

    private int waitTimeout = 1;
    public hB(AsyncFtpSession obj, object socket) : base(socket)
    {
      this.parent = obj;
      QK(true);
      JH(65536);
    }

    /// <summary>
    /// Drops the session reference before the base call; exceptions from the base call are
    /// swallowed.
    /// </summary>
    public override void m(bool value)
    {
      parent = null;
      try { base.m(value); } catch (Exception)
      {
      }
    }

    /// <summary>
    /// Copies settings from the session and calls bK() only when JqY.bL(parent.cco) is false. It
    /// sets the recovery flag before d(true, false), so A() waits until P() clears it.
    /// </summary>
    public async Task k()
    {
      DQ(parent.S());
      if (parent.M())
        this.X(((AsyncTcpConnection)parent).V());
      H(parent.t());
      if (!JqY.bL(parent.cco))
        bK(parent.AQ());
      await JQ(false);

      isRecover = true;

      await d(true, false);
    }

    /// <summary>
    /// Same setup as k(), but bK() is always called and the recovery flag is set only when
    /// receiving; it then defers to the base Qd through q().
    /// </summary>
    public override async Task Qd(bool Receive)
    {
      DQ(parent.S());
      if (parent.M())
        this.X(((AsyncTcpConnection)parent).V());
      H(parent.t());
      bK(parent.AQ());
      await JQ(false);

      if (Receive)
        isRecover = true;

      await q(Receive);
    }

    public void P()
    {
      isRecover = false;
    }

    public override void cv(int value)
    {
      base.cv(value);
    }
    public void X(JaJ value)
    {
      hsConn = value;
    }
    public void P(JaJ value)
    {
      this.hsDataConn = value;
    }
    public void j(long value)
    {
      ByteTransferL = value;
    }

    public override void N(System.Exception e)
    {
      if ((e != null) && (parent != null))
        parent.N(e);
    }

    public int a()
    {
      return EventStatus;
    }

    /// <summary>
    /// Modes 1 to 3 call QK(false) and JD(JY.bil), and modes 4 to 6 call JD(JY.bin) and QK(true).
    /// Any other value is only stored.
    /// </summary>
    public void u(int value)
    {
      EventStatus = value;
      switch (value)
      {
        case 1:
        case 2:
        case 3:
          {
            QK(false);
            JD(JY.bil);
            break;
          }
        case 4:
        case 5:
        case 6:
          {
            JD(JY.bin);
            QK(true);
            break;
          }
      }
    }

    /// <summary>
    /// Enabling builds a fresh filter sized to two thirds of size, so 9000 gives 6000 and 65536
    /// gives 43690 after truncation, and drops any held partial line. Disabling releases an
    /// existing filter.
    /// </summary>
    public void n(bool enable, int size)
    {
      if (enable)
      {
        crlFilter = new JuC();
        crlFilter.w((int)(size / 9d * 6d));
        QK(false);
        JD(JY.bil);
        partialLine = null;
      }
      else if (crlFilter != null)
      {
        crlFilter.n();
        crlFilter = null;
      }
    }

    public bool D()
    {
      return isTruncated;
    }

    public void t(bool value)
    {
      isTruncated = value;
    }

    public int V()
    {
      return waitTimeout;
    }

    public void i(int value)
    {
      waitTimeout = value;
    }

    /// <summary>
    /// With a filter active, only complete lines are delivered. The held text is prefixed to the
    /// first piece, and the last piece is held back unless the text ends with CRLF, so a held "b"
    /// followed by a first piece "c" yields "bc".
    /// </summary>
    private void i(byte[] data, int mode)
    {
      parent.b = data;
      string text = parent.a().i(data);
      if (crlFilter != null)
      {
        string[] lines = JqY.Qp(text, "\r\n");
        for (int index = 0; index < lines.Length; index++)
        {
          if (index == 0 && partialLine != null)
          {
            lines[index] = partialLine + lines[index];
            partialLine = null;
          }
          if (index == lines.Length - 1 && !text.EndsWith("\r\n", StringComparison.Ordinal))
            partialLine = lines[index];
          else
            parent.M(lines[index], mode);
        }
      }
      else
        parent.M(text, mode);
    }

    protected internal override bool KK()
    {
      return !Ay();
    }

    /// <summary>
    /// When the socket reports parent.tw(), parent.AI() differs, and parent.M() holds, parent.AI()
    /// is used instead of the socket's host. Dv(socket) runs only after B(false) completes.
    /// </summary>
    protected internal override async Task<bool> QG(Socket socket)
    {
      string host = Jq.cc(socket);
      if (host.Equals(parent.tw()) && !host.Equals(parent.AI()) && parent.M())
        by(parent.AI());
      else
        by(host);

      Dz(Jq.cb(socket));
      await B(false);

      Dv(socket);
      await d(true, false);
      return true;
    }

    public override async Task A(int offset, string text)
    {
      while (isRecover && Ay())
      {
        await bT();
      }

      if (!Ay())
      {
        if (offset != 0)
          EventStatus = 0;
        return;
      }

      // This sets cev to 2, so a later call passes this check.
      if (bp() == 2 && cev == 0)
      {
        cev = 2;
        await DC(0);
        return;
      }

      if (parent == null)
        return;

      // Any mode but 2 only fires the start event with direction 1 and calls JQ(true).
      if (EventStatus != 2)
      {
        parent.FireStartTransfer(1);
        await JQ(true);
        return;
      }

      try
      {
        parent.FireStartTransfer(0);

        // Chunk size comes from Hr(), or 65536 when Hr() is 0.
        byte[] buffer = new byte[Hr() == 0 ? 65536 : Hr()];
        int bytesRead = 0;
        NC timer = new NC().u(waitTimeout);
        bool timedOut = false;
        while (true)
        {
          bytesRead = await hsConn.k(buffer, 0, buffer.Length);
          if (bytesRead > 0 && Ay())
          {
            if (crlFilter != null)
            {
              byte[] filtered = await crlFilter.R(buffer, 0, bytesRead);
              await P(filtered, 0, filtered.Length, 3);
            }
            else
            {
              await P(buffer, 0, bytesRead, 3);
            }
            ByteTransferL += bytesRead;
            parent.x(0, isTruncated ? -1 : ByteTransferL, JY.bil);
            timer = new NC().u(waitTimeout);
            continue;
          }
          // An empty read ends the loop unless isTruncated is set and timer.g(NC.g()) is positive;
          // in that case the loop awaits parent.bT() and reads again. A read made after Ay() turns
          // false also ends it.
          timedOut = isTruncated && bytesRead <= 0 && (timer.g(NC.g()) > 0);
          if (timedOut)
            await parent.bT();

          if (timedOut) continue;
          break;
        }
      }
      catch (IOException ex)
      {
        string str = "Could not read LocalFile: " + Jqo.B(ex);
        parent.N(new Jqo(303, str));
      }
      catch (Exception ex)
      {
        parent.FireError(303, ex.Message);
      }
      finally
      {
        // The end event with direction 0 and d(false, false) run whether the loop finished
        // normally or failed.
        parent.FireEndTransfer(0);

        await d(false, false);
      }
    }

    /// <summary>
    /// Flushes a held line with the current mode. The end event with direction 1 fires unless in
    /// mode 2, whose end event A() fires. The filter is then released.
    /// </summary>
    public override async Task W(int offset, string text)
    {
      if (partialLine != null)
      {
        parent.M(partialLine, EventStatus);
        partialLine = null;
      }
      if (EventStatus != 2)
      {
        parent.FireEndTransfer(1);
      }
      if (crlFilter != null)
      {
        crlFilter.n();
        crlFilter = null;
      }
      EventStatus = 0;
    }

    /// <summary>
    /// ByteTransferL counts bytes after filtering. Modes 0 and 2 count the buffer but do nothing
    /// else with it; mode 3 IO failures are rethrown as Jqo code 304.
    /// </summary>
    public override async Task N(byte[] buffer, bool isText)
    {
      if (crlFilter != null)
      {
        buffer = await crlFilter.L(buffer, 0, buffer.Length);
      }
      ByteTransferL += buffer.Length;
      switch (EventStatus)
      {
        case 3:
          try
          {
            await hsDataConn.Al(buffer, 0, buffer.Length);
            parent.x(1, ByteTransferL, JY.bil);
          }
          catch (IOException ex)
          {
            string str = "Can't write to LocalFile: " + Jqo.B(ex);
            throw new Jqo(304, str);
          }
          break;
        case 1:
          parent.x(1, ByteTransferL, buffer);
          break;
        case 4:
        case 5:
        case 6:
          i(buffer, EventStatus);
          break;
      }
    }

    /// <summary>
    /// Forwards to the session with a "[DI] " prefix, as FireSSLStatus does.
    /// </summary>
    public override void FireError(int errCode, string desc)
    {
      parent.FireError(errCode, "[DI] " + desc);
    }

    public override void cU(int value)
    {
      parent.cU(value);
      base.cU(value);
    }

    public override void FireSSLStatus(string e2)
    {
      parent.FireSSLStatus("[DI] " + e2);
    }

    private Task q(bool A_0)
    {
      return base.Qd(A_0);
    }
  }
}
