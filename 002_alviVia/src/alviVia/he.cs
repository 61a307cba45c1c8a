/*
 * Records one pending session callback and its arguments so it can be raised later. g(), E(), n()
 * and L() each store their arguments and set the pending kind to 1, 2, 3 or 4. B() then fires the
 * matching session callback and passes context to Jq.r().
 */
namespace alviVia
{
  /* -----------------------------------
   * Queueitem
   * --------------------------------- */
  internal sealed class he
  {
    private AsyncFtpSession owner = null;
    private object context = null;

    private int direction = 0;
    private int pendingEvent = 0;

    private string dirEntry = "";
    private string fileName = "";
    private bool isDir = false;
    private long fileSize = 0;
    private long bytesTransferred = 0;
    private byte[] data = JY.bil;
    private string fileTime = "";

    internal he(AsyncFtpSession obj, object e)
    {
      this.owner = obj;
      context = e;
    }

    internal void B()
    {
      // The kind is cleared before dispatch, so o() already reports true while the callback runs.
      int num = pendingEvent;
      pendingEvent = 0;
      switch (num)
      {
        case 1:
          owner.FireStartTransfer(direction);
          break;
        case 2:
          owner.G(dirEntry, fileName, isDir, fileSize, fileTime);
          break;
        case 3:
          owner.x(direction, bytesTransferred, data);
          break;
        case 4:
          owner.FireEndTransfer(direction);
          break;
      }
      // Runs even when nothing was pending.
      Jq.r(context);
    }

    internal bool o()
    {
      return 0 == pendingEvent;
    }

    internal void g(int value)
    {
      this.direction = value;
      pendingEvent = 1;
    }

    internal void E(string entry, string name, bool dir, long size, string time)
    {
      dirEntry = entry;
      fileName = name;
      isDir = dir;
      fileSize = size;
      fileTime = time;
      pendingEvent = 2;
    }

    internal void n(int value, long transferred, byte[] v)
    {
      this.direction = value;
      this.bytesTransferred = transferred;
      this.data = v;
      pendingEvent = 3;
    }

    internal void L(int value)
    {
      this.direction = value;
      pendingEvent = 4;
    }
  }
}
