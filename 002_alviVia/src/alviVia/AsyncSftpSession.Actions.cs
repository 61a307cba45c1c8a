/*
 * Runs one numbered session action at a time: FJ records the action code in lgi, makes sure a
 * connection exists, dispatches to the matching SFTP request or helper, and then restores lgi.
 * Action 1 opens the channel, starts the sftp subsystem and stores the negotiated protocol version
 * in lgd, which later cases read before adding version-dependent fields. Most file cases take
 * their target from lgm, and the old name from lgl, and join relative paths to the current remote
 * directory h. Jqo failures go to FireError, are kept in lhz and are rethrown from the finally
 * block unless lhv is set.
 */
using System;
using System.Threading.Tasks;

namespace alviVia {
internal sealed partial class AsyncSftpSession : AsyncSshClient, JCJ {
    private async Task FJ(int action)
    {
      // Action 0 returns before this value is used, and any other action gets past the busy check
      // only when lgi is 0, so the finally block always puts lgi back to 0.
      int previousAction = lgi;
      if (action == 0) {
        await cd();
        return;
      }
      // Only one action may run at a time; a second call made while lgi is set fails with code
      // 143.
      if (lgi != 0)
        throw new Jqo(143, "Busy performing current action.");
      // Actions 1, 2, 11 and 26 run without a live connection; any other action first reconnects
      // through Y(1) when lhx is set, or fails.
      if (action != 1 && action != 2 && action != 11 && action != 26) {
        if (!Ay()) {
          if (lhx)
            await Y(1);
          else
            throw new Jqo(32000, "Connection disconnected.");
        }
      }
      lgi = action;
      lgg = false;
      bO();
      // Cleared here because the finally block rethrows whatever error is stored in lhz.
      lhz = null;
      try {
        try {
          switch (action) {
          case 1: {
            await gg();
            bO();
            lhu = null;
            lgj = await bY("session");
            try {
              // When lhr is set, it is run as an exec request in place of the sftp subsystem; if
              // either request fails, a shell request is tried on the same channel.
              if (!JqY.bL(lhr))
                await R(lgj, "exec", lhr);
              else
                await R(lgj, "subsystem", "sftp");
            }
            catch (Jqo) {
              OY("Request for sftp subsystem failed; attempting fallback.");
              await R(lgj, "shell", null);
            }
            var packet = JCB.w((byte)1);
            packet.UA(J);
            Kf reply = await t(packet, (byte)2, 0, "FXP initialization");
            int serverVersion = reply.YD();
            // The lower of the two versions wins: if J were 6 and the server answered 3, lgd would
            // be 3.
            lgd = Math.Min(J, serverVersion);
            // From version 4 on, the reply carries name/value string pairs; they are read until
            // the "newline" pair is found or the packet ends.
            if (lgd > 3) {
              while (reply.Y() < reply.B()) {
                string name = reply.Yo();
                string value = reply.Yo();
                if (name.Equals("newline")) {
                  lhg = JqY.Ux(value);
                  break;
                }
              }
            }
            OY("Negotiated SFTP protocol draft version: " + lgd.ToString());
            if (lgk) {
              try {
                // Wraps the error so the message names the path but keeps the original error code.
                h = await Yg(Yd(h));
              }
              catch (Jqo ex) {
                string message = "Could not resolve initial remote path \"" + h + "\": " + ex.S();
                throw new Jqo(ex.n(), message);
              }
            }
            break;
          }
          case 3:
            if (p)
              await wy();
            else
              await wB();
            break;
          case 4:
          case 5:
            if (p)
              await wh();
            else
              await wk();
            break;
          case 6: {
            string path;
            // A name that starts with the JCB.S prefix is sent as is; any other name is joined to
            // h.
            if (lgm.StartsWith(JCB.S(lhc, alviVia.JY.bio), StringComparison.Ordinal))
              path = lgm;
            else
              path = JCB.w(lhc, h, lgm);
            var packet = JCB.w((byte)13);
            packet.D(path, ((JY)this).j());
            await t(packet, (byte)101, 0, "File delete");
            break;
          }
          case 7: {
            string newPath = lgm;
            if (!lgm.StartsWith(JCB.S(lhc, alviVia.JY.bio), StringComparison.Ordinal))
              newPath = JCB.w(lhc, h, newPath);
            // The version check comes after newPath is built but before any packet is sent.
            if (lgd == 1)
              throw new Jqo(1104, "Server does not support renaming (version " + lgd.ToString() + ").");
            string oldPath = JCB.w(lhc, h, lgl);
            var packet = JCB.w((byte)18);
            packet.D(oldPath, ((JY)this).j());
            packet.D(newPath, ((JY)this).j());
            await t(packet, (byte)101, 0, "File rename");
            break;
          }
          case 8:
            await wa();
            break;
          case 9: {
            string dir;
            // A leading JCi.e separator starts the walk at "/", otherwise the walk starts at h.
            if (lgm.StartsWith(JCi.e, StringComparison.Ordinal))
              dir = "/";
            else
              dir = h;
            string[] parts = JqY.Qp(lgm, JCi.e);
            // With lic set, every piece but the last is created and its errors are ignored. For
            // pieces a, b, c under h, the creation of h/a and h/a/b may fail quietly, and only an
            // error for h/a/b/c propagates.
            if (lic) {
              for (int i = 0; i < parts.Length - 1; i++) {
                dir = JCB.w(lhc, dir, parts[i]);
                var packet = JCB.w((byte)14);
                packet.D(dir, ((JY)this).j());
                packet.UA(0);
                // Servers at version 4 or higher get the extra field written by US(2).
                if (lgd >= 4)
                  packet.US(2);
                try {
                  await t(packet, (byte)101, 0, "Make directory");
                }
                catch (Jqo) {
                }
              }
              dir = JCB.w(lhc, dir, parts[parts.Length - 1]);
              var lastPacket = JCB.w((byte)14);
              lastPacket.D(dir, ((JY)this).j());
              lastPacket.UA(0);
              if (lgd >= 4)
                lastPacket.US(2);
              await t(lastPacket, (byte)101, 0, "Make directory");
            }
            else {
              for (int i = 0; i < parts.Length; i++) {
                dir = JCB.w(lhc, dir, parts[i]);
                // Without lic, each level is checked with Yn and only missing ones are created, so
                // any failure here ends the action.
                if (!await Yn(dir)) {
                  var packet = JCB.w((byte)14);
                  packet.D(dir, ((JY)this).j());
                  packet.UA(0);
                  if (lgd >= 4)
                    packet.US(2);
                  await t(packet, (byte)101, 0, "Make directory");
                }
              }
            }
            break;
          }
          case 10: {
            string path;
            if (lgm.StartsWith(JCi.e, StringComparison.Ordinal))
              path = lgm;
            else
              path = JCB.w(lhc, h, lgm);
            var packet = JCB.w((byte)15);
            packet.D(path, ((JY)this).j());
            await t(packet, (byte)101, 0, "Remove directory");
            break;
          }
          case 11: {
            string path = lgm;
            // An empty or null name means the current directory; "." is never joined to h.
            if (path == null || path.Length == 0)
              path = ".";
            if (h != null && h.Length > 0 && !path.Equals("."))
              path = JCB.w(lhc, h, path);
            if (Ay() && lgk)
              path = await Yg(Yd(path));
            h = path;
            // lhb is cleared whenever h changes.
            lhb.Clear();
            break;
          }
          case 12: {
            if (lgz == null)
              throw new Jqo(1100, "FileAttributes must be set to a valid value before attempting to update remote file properties.");
            JSv handle = null;
            try {
              if (lhu != null)
                await lhu.M(h, lgl);
              // From version 4 on, a handle is opened and the handle-based request is sent; older
              // versions send the request by path.
              if (lgd >= 4)
                handle = await D(lgl, s);
              var packet = JCB.w(handle != null ? (byte)10 : (byte)9);
              if (handle != null)
                packet.Ud(handle.n());
              else
                packet.D(JCB.w(lhc, h, lgl), ((JY)this).j());
              lgz.R(packet, lgd);
              await t(packet, (byte)101, 0, "Set file properties");
            }
            finally {
              // The handle is closed only if it was opened and the connection is still up.
              if (lgd >= 4 && Ay() && handle != null)
                await YQ(handle.n());
            }
            // Reads the attributes again, so lgz holds the server's values rather than the ones
            // just sent.
            lgz = await B(lgl, lhw);
            break;
          }
          case 13:
            lgz = await B(lgl, lhw);
            break;
          case 14: {
            string path;
            if (lgm.StartsWith(JCB.S(lhc, alviVia.JY.bio), StringComparison.Ordinal))
              path = lgm;
            else
              path = JCB.w(lhc, h, lgm);
            JSv handle = null;
            try {
              // Opens and at once closes the file, so the action succeeds only if the open
              // succeeds.
              handle = await D(path, 0L);
            }
            finally {
              if (handle != null)
                await YQ(handle.n());
            }
            break;
          }
          case 15:
            await wQ();
            break;
          case 16:
            await wn();
            break;
          case 26:
            await gP();
            break;
          case 27:
            await wV();
            break;
          case 28:
            await wI();
            break;
          default:
            break;
          }
        }
        catch (Jqo ex) {
          FireError(ex.n(), ex.S());
          lhz = ex;
        }
      }
      finally {
        ((Md)this).D();
        // lgm is kept only after action 1; every other action clears it.
        if (lgi != 1)
          lgm = "";
        lgi = previousAction;
        // When an error is rethrown, V and lhu.NQ below are skipped.
        if (lhz != null && !lhv)
          throw lhz;
        ((JY)this).V();
        if (lhu != null)
          await lhu.NQ();
      }
    }
}
}
