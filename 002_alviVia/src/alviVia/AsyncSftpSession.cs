/*
 * Resets session state to defaults, sends path changes and command text either to the lhu handler
 * (when lhy is set) or through numbered YR operations, and builds packets that carry a local
 * file's times. It also passes its own events and relayed events on to the lhf sink, but only when
 * one is attached. Directory entries are checked against the lho list before they are stored in
 * lhb and reported. Relay methods with a leading source argument call the shorter forwarding
 * methods, which drop the source and extra values.
 */
using System;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;

using alviVia;

namespace alviVia {
internal sealed partial class AsyncSftpSession : AsyncSshClient, JCJ {

  public async Task ResetState()
  {
    lgd = 0;
    this.J = 3;
    this.y = 0;
    lge = false;
    lgf = false;
    lgg = false;
    this.f = 0;
    lgh = 0;
    lgi = 0;
    lgj = null;
    lgk = true;
    this.h = "";
    lgl = "";
    lgm = "";
    lgn = "";
    lgo = true;
    this.s = 0L;
    this.c = 0L;
    lgr = 0;
    lhs = 0L;
    lht = 0L;
    this.lgs = null;
    r = 0;
    lgt = 0;
    lgu = null;
    lgv = 0;
    lgw = new Joi();
    lgx = 0;
    this.b = 0;
    lgy = JY.bil;
    lgz = null;
    this.lha = "";
    lhb = new Joi();
    x = false;
    lhc = false;
    p = true;
    lhd = false;
    lhe = 8;
    lhg = JY.bin;
    lhh = JY.L;
    lhi = false;
    lhj = true;
    lhk = 1;
    l = new Joi();
    lhl = 5;
    lhm = 1;
    lho = new string[0];
    lhp = "";
    // Each of lgp and lgq is closed with QN. An IOException from closing is ignored so the reset
    // can still finish, and the reference is cleared either way.
    if (lgp != null)
    {
      try
      {
        lgp.QN();
      }
      catch (IOException)
      {
      }
      lgp = null;
    }
    if (lgq != null)
    {
      try
      {
        lgq.QN();
      }
      catch (IOException)
      {
      }
      lgq = null;
    }
    lgs = new byte[4];
    // These calls run only after every field default above is assigned.
    a(true);
    o(true);
    F(32768);
    R("UTF-8");
  }

  private async Task RunCommand(int command)
  {
    await YR(command);
  }

  private async Task ChangeRemotePath(string path)
  {
    // When lhy is set, the path goes to lhu.av and h is left unchanged. Otherwise, if lgk is set
    // (ResetState sets it), the path is first passed through Yg before it becomes h.
    if (lhy)
    {
      await lhu.av(path);
      return;
    }
    if (lgk)
    {
      path = await Yg(path);
    }
    h = path;
  }

  private async Task ProcessArgument(string argument)
  {
    await Yh(argument);
  }

  private async Task SendCommandText(string command)
  {
    // Without lhy, the text is handed to o before operation 11 runs.
    if (lhy)
    {
      await lhu.av(command);
      return;
    }
    o(command);
    await YR(11);
  }

  private async Task Reinitialize()
  {
    await base.U();
    await g();
  }

  private async Task ExecuteCommand2()
  {
    await YR(2);
  }

  private async Task ExecuteCommand5()
  {
    await YR(5);
  }

  private async Task SendCustomCommand(string command)
  {
    // The lhu branch passes the text to aa and then calls ah(false). Otherwise the text goes to o
    // before operation 14 runs.
    if (lhy)
    {
      lhu.aa(command);
      await lhu.ah(false);
      return;
    }
    o(command);
    await YR(14);
  }

  public JCe gd()
  {
    return lgz;
  }

  public void YM(JCe value)
  {
    this.lgz = value;
  }

  private Kf Yb(JSv transfer)
  {
    Kf packet = null;
    try
    {
      // lgd below 4 (ResetState sets 0) builds a type 9 packet that holds a path text made from
      // lhc, h and transfer.cj(). lgd of 4 or more builds a type 10 packet that holds
      // transfer.n().
      if (this.lgd < 4)
      {
        string text = JCB.w(this.lhc, h, transfer.cj());
        packet = JCB.w((byte)9);
        packet.D(text, ((JY)this).j());
      }
      else
      {
        packet = JCB.w((byte)10);
        packet.Ud(transfer.n());
      }
      // Three values are read from the local file at transfer.ca() and written into the packet in
      // a form that depends on lgd.
      JCe times = new JCe();
      Jox localFile = new Jox(transfer.ca());
      times.j(56);
      times.R(localFile.t());
      times.Y(localFile.u());
      times.X(localFile.g());
      times.R(packet, lgd);
      return packet;
    }
    catch (Exception ex)
    {
      // On any failure, error 1100 is raised and the packet built so far is returned, which may be
      // null.
      FireError(1100, "Failed to set remote file times. (" + Jqo.B(ex) + ")");
    }
    return packet;
  }

  private string Yd(string path)
  {
    // "/" is added only when JqY.bL(path) is false, q is set, and the path does not already end in
    // "/", "." or "..". For example, "docs" becomes "docs/", while "a/.." stays as it is.
    if (!JqY.bL(path) && q && !path.EndsWith("/", StringComparison.Ordinal) && !path.EndsWith(".", StringComparison.Ordinal) && !path.EndsWith("..", StringComparison.Ordinal))
    {
      return path + "/";
    }
    return path;
  }

  public string YZ(long time)
  {
    return JCB.t(time, lha, "MM/dd/yyyy HH:mm:ss", I);
  }

  private void L(string path, long modified, long accessed, long created)
  {
    Jox file = new Jox(path);
    // A time is applied only when it is positive, so zero leaves that time untouched. Each setter
    // has its own try block, so one failure still lets the others run, and each failure reports
    // error 1100.
    if (modified > 0L)
    {
      try
      {
        file.B(modified);
      }
      catch (Exception)
      {
        FireError(1100, "Failed to set last modified time. (file: " + path + ")");
      }
    }
    if (accessed > 0L)
    {
      try
      {
        file.V(accessed);
      }
      catch (Exception)
      {
        FireError(1100, "Failed to set last accessed time. (file: " + path + ")");
      }
    }
    if (created > 0L)
    {
      try
      {
        file.F(created);
      }
      catch (Exception)
      {
        FireError(1100, "Failed to set creation time. (file: " + path + ")");
      }
    }
  }

  public override void W(string source, int code, string description, string detail)
  {
    if (lhf != null)
    {
      lhf.FireConnectionStatus(source, code, description);
    }
  }

  public void oh(Kv entry)
  {
    // Each excluded name is lowercased before the comparison, but entry.o() is compared as it is.
    // If lho holds "TMP", an entry whose o() is "tmp" is dropped, while one whose o() is "TMP" is
    // kept.
    string[] array = lho;
    foreach (string text in array)
    {
      if (entry.o().Equals(text.ToLower(CultureInfo.InvariantCulture)))
      {
        return;
      }
    }
    lhb.Add(entry);
    JCr lhf = this.lhf;
    if (lhf != null)
    {
      lhf.FireDirList(entry.B(), entry.o(), entry.V(), entry.F(), entry.P(), entry.j());
    }
  }

  public void u(int id, string direction, string path)
  {
    if (lhf != null)
    {
      lhf.FireEndTransfer(id, direction, path);
    }
  }

  public override void FireError(int code, string message)
  {
    // The detail and extra values are passed on as empty strings.
    g(code, message, "", "");
  }

  public void g(int code, string message, string detail, string extra)
  {
    if (lhf != null)
    {
      lhf.FireError(code, message, detail, extra);
    }
  }

  public void n(int id, string direction, string path)
  {
    if (lhf != null)
    {
      lhf.FireStartTransfer(id, direction, path);
    }
  }

  public void M(int id, string direction, string path, long bytesTransferred, int percentDone, byte[] data, bool[] cancel)
  {
    if (lhf != null)
    {
      lhf.FireTransfer(id, direction, path, bytesTransferred, percentDone, data, cancel);
    }
  }

  public string NW()
  {
    return "";
  }

  public void cc(string source, int code, string message, string detail, string extra)
  {
    // The relay methods below discard source and extra and call the matching forwarding method.
    g(code, message, detail, extra);
  }

  public void A(string source, int id, string direction, string path, string extra, long bytesTransferred, int percentDone, byte[] data, bool[] cancel)
  {
    M(id, direction, path, bytesTransferred, percentDone, data, cancel);
  }

  public void N(string source, int id, string direction, string path, string extra, string[] headers)
  {
    n(id, direction, path);
  }

  public void cb(string source, int id, string direction, string path, string extra)
  {
    u(id, direction, path);
  }

  public void WZ(string source, Kv entry)
  {
    oh(entry);
  }

  /// <summary>
  /// The handlers from here to the end of the class accept their events and do nothing with them.
  /// </summary>
  public void m(string source, int code, string first, string second, string third, string fourth)
  {
  }

  public void T(string source, int code, string first, string second, string third, string fourth)
  {
  }

  public void O(string source, int code, string first, string second, string third, string fourth)
  {
  }

  public void cA(string source, int code, string first, string second, string third)
  {
  }

  public void cW(string source, int code, string first, string second, string third)
  {
  }

  public void Ab(string source, int code, string first, string second)
  {
  }

  public void AA(string source, int code, string first, string second)
  {
  }

  public void cQ(string source, int code, string first, string second, string third)
  {
  }

  public void v(string source, int code, string first, string second, string third, string fourth)
  {
  }

  public void cK(string source, int code, string first, string second, string third)
  {
  }
}
}
