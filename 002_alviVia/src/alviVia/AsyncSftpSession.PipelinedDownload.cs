/*
 * Downloads one or more remote files over SFTP by keeping several transfers in flight at once and
 * stepping each through a small state machine held in its lrb field. Queued remote/local path
 * pairs in l are turned into JSv transfers, up to lhl at a time; with an empty queue, a single
 * transfer is built from the session's own fields instead. Each pass sends at most one request per
 * transfer, calls bT, and then matches the oldest pending request id against the first queued
 * response in lgw. Finished or failed transfers are closed, reported through events, and removed
 * from the working list.
 */
using System;
using alviVia;
using alviVia.JX;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace alviVia {
internal sealed partial class AsyncSftpSession : AsyncSshClient, JCJ {
#pragma warning disable
  /// <summary>
  /// Transfer states are 0 (send stat), 2 (await attributes), 3 (send open), 4 (await handle), 5
  /// (reading), 6 (send close), 7 (await close reply), 1 and 10 (removable).
  /// </summary>
  public async override Task i() {
    Joi transfers = new Joi();
    // When set, errors are rethrown to the caller rather than reported per file.
    bool singleFile = false;
    if (l.Count == 0) {
      singleFile = true;
      JSv creq = new JSv(lgl, null);
      creq.u = c;
      creq.a(s);
      creq.k(s);
      creq.aW(lgn);
      creq.aN(lgl);
      creq.lrb.M(lhe);
      // When lib is false the stat step is skipped and the transfer starts straight at the open
      // request (state 3).
      if (lib)
        creq.lrb.g(0);
      else
        creq.lrb.g(3);
      // The local target is either the lgp object or the file named by lgn; any failure closes the
      // half-built transfer before rethrowing.
      try {
        if (lgp != null) {
          creq.P(lgp, cdk);
        }
        else {
          creq.E(lgn, x);
        }
      }
      catch (Jqo ex) {
        try {
          await creq.cF();
        }
        catch (Jqo) {
        }
        throw ex;
      }
      transfers.Add(creq);
      n(1, creq.ca(), creq.cj());
      // s has now been handed to the transfer as its starting offset, so it is cleared for later
      // calls.
      s = 0L;
      creq = null;
    }
    if (!Ay()) {
      string a = "Connection closed unexpectedly.";
      throw new Jqo(32000, a);
    }

#pragma warning disable
    try {
      while (l.Count > 0 || transfers.Count > 0)
      {
        if (l.Count > 0)
        {
          // With lgg set and nothing in flight, queued entries are left unprocessed and the loop
          // ends.
          if (lgg && transfers.Count == 0)
          {
            break;
          }
          // Entries come in pairs, remote path then local path, so at least two items are needed
          // and both are removed together.
          while (!lgg && l.Count >= 2 && transfers.Count < lhl)
          {
            if (!Ay())
            {
              string a2 = "Connection closed unexpectedly.";
              throw new Jqo(32000, a2);
            }
            string remoteFile = (string)l[0];
            string localFile = (string)l[1];
            l.RemoveAt(0);
            l.RemoveAt(0);
            try
            {
              JSv transfer = new JSv(remoteFile, null);
              transfer.aW(localFile);
              transfer.aN(remoteFile);
              transfer.lrb.M(lhe);
              if (lib)
                transfer.lrb.g(0);
              else
                transfer.lrb.g(3);
              transfer.E(localFile, x);
              n(1, transfer.ca(), transfer.cj());
              if (transfer != null)
              {
                transfers.Add(transfer);
              }
              transfer = null;
            }
            catch (Jqo ex)
            {
              // A transfer that cannot be set up is reported through g and skipped; the rest of
              // the queue continues.
              g(ex.n(), ex.S(), localFile, remoteFile);
            }
            remoteFile = null;
            localFile = null;
          }
        }
        for (int index = 0; index < transfers.Count; index++)
        {
          if (!Ay())
          {
            string a3 = "Connection closed unexpectedly.";
            throw new Jqo(32000, a3);
          }
          JSv current = (JSv)transfers[index];
          // A transfer for which cn is true is marked state 1 so the cleanup pass drops it.
          if (current.cn())
          {
            current.lrb.g(1);
            continue;
          }
          // When lgg is set, transfers that are reading or waiting for a handle are moved to
          // close, and those not yet opened go straight to finished.
          if (lgg && !current.lrb.X())
          {
            if (3 < current.lrb.V() && current.lrb.V() < 6)
            {
              current.lrb.g(6);
            }
            else if (current.lrb.V() <= 3)
            {
              current.lrb.g(10);
            }
          }
          if (current.lrb.V() == 0 && !current.lrb.X())
          {
            if (current.cj().Length == 0)
            {
              string a4 = "You must set RemoteFile before attempting a download or upload.";
              throw new Jqo(1107, a4);
            }
            string remotePath = current.cj();
            if (!remotePath.StartsWith(JCB.S(lhc, JY.bio), StringComparison.Ordinal))
            {
              remotePath = JCB.w(lhc, h, current.cj());
            }
            // Packet type 17 is SSH_FXP_STAT; relative paths are first joined with the base path
            // h.
            Kf req = JCB.w((byte)17);
            req.D(remotePath, ((JY)this).j());
            // For protocol version 4 or later the stat request carries an extra field with value
            // 65535.
            if (lgd >= 4)
            {
              req.UA(65535);
            }
            await Yj(req);
            // Records the request id b so the matching response can be found later.
            current.lrb.n(b);
            current.lrb.g(2);
            remotePath = null;
            req = null;
          }
          else if (current.lrb.V() == 3 && !current.lrb.X())
          {
            // JCB.a builds the SSH_FXP_OPEN request from the path, flags and offset settings held
            // by the session.
            Kf req = JCB.a(h, current.cj(), lgi, s, lgd, y, x, lhc, JY.bio, ((JY)this).j());
            await Yj(req);
            current.lrb.n(b);
            current.lrb.g(4);
            req = null;
          }
          else if (current.lrb.V() == 5 && !current.lrb.X())
          {
            // S() is the next offset to request and i() the bytes already received, so their
            // difference is the data still in flight.
            long outstanding = current.S() - current.i();
            long offset = current.S();
            // A read is sent only while the next offset is within the file size and in-flight
            // bytes are below the lgj.w() window.
            if (((current.E() != 0L && offset <= current.E()) || current.lrb.w() == 0) && !(offset > current.E() || outstanding >= lgj.w()))
            {
              Kf req = JCB.w((byte)5);
              req.Ud(current.n());
              req.UK(offset);
              // Example: window 65536, chunk lgr 32768, 40000 in flight gives 65536 < 72768, so
              // only 25536 bytes are asked for to fill the window exactly.
              if (lgj.w() < outstanding + lgr && outstanding < lgj.w())
              {
                req.Ue(lgj.w() - outstanding);
                current.k(offset + lgj.w() - outstanding);
              }
              else
              {
                req.UA(lgr);
                current.k(offset + lgr);
              }
              await Yj(req);
              current.lrb.n(b);
              req = null;
            }
          }
          else if (current.lrb.V() == 6 && !current.lrb.X())
          {
            // Packet type 4 is SSH_FXP_CLOSE, sent with the transfer's handle.
            Kf req = JCB.w((byte)4);
            req.Ud(current.n());
            await Yj(req);
            current.lrb.n(b);
            current.lrb.g(7);
            req = null;
          }
          // bT may add responses to lgw, which the block below consumes.
          await bT();
          Jqo error = null;
          try
          {
            if (lgw.Count > 0)
            {
              // Finds the transfer whose pending request has the smallest id below b; that one
              // becomes current for response handling.
              int requestId = b;
              for (int pending = 0; pending < transfers.Count; pending++)
              {
                JSv candidate = (JSv)transfers[pending];
                if (candidate.lrb.w() > 0 && candidate.lrb.E() < requestId)
                {
                  current = candidate;
                  requestId = candidate.lrb.E();
                }
                candidate = null;
              }
              // If the first queued response belongs to a later request, nothing is consumed and
              // the completion checks for this slot are skipped this pass.
              if (((Kf)lgw[0]).w(1) > requestId)
              {
                continue;
              }
              if (current.lrb.V() == 2)
              {
                // 105 is SSH_FXP_ATTRS; the parsed attributes are kept until the handle arrives.
                Kf properties = await H(105, 0, requestId, "Get file properties");
                current.lrb.a = new JCe(properties, lgd);
                current.lrb.S(requestId);
                current.lrb.g(3);
                properties = null;
              }
              else if (current.lrb.V() == 4)
              {
                // 102 is SSH_FXP_HANDLE; stored attributes such as size are copied onto the
                // transfer once it is open.
                Kf handle = await H(102, 0, requestId, "Open remote file");
                current.M(handle.YW());
                if (current.lrb.a != null) {
                  current.S(current.lrb.a.d);
                  current.E(current.lrb.a.s);
                  current.g(current.lrb.a.r);
                  current.q(current.lrb.a.mau);
                }
                current.lrb.S(requestId);
                current.lrb.g(5);
                handle = null;
              }
              else if (current.lrb.V() == 5)
              {
                Kf response = null;
                try
                {
                  // Expects SSH_FXP_DATA (103); the flag argument lets a status reply come back as
                  // well.
                  response = await H(103, 1, requestId, "Read remote file");
                }
                catch (Jqo ex)
                {
                  // With f equal to 23 and a read requested past the file size, the error is
                  // turned into a synthetic status reply (101) so the transfer can close.
                  if (f == 23 && current.S() > current.E())
                  {
                    response = new Kf();
                    response.UC(101);
                  }
                  else
                  {
                    throw ex;
                  }
                }
                current.lrb.S(requestId);
                if (AsyncSshTransport.bF(response) == 103)
                {
                  bool limitReached = false;
                  byte[] data = response.YW();
                  // u caps the total bytes taken; example: u 1000, cS() 900, a 300-byte block is
                  // cut to 100 and reading stops.
                  if (current.u > 0L && data.Length + current.cS() > current.u)
                  {
                    data = JqY.S(data, 0, (int)(current.u - current.cS()));
                    limitReached = true;
                  }
                  current.a(current.i() + data.Length);
                  if (current.i() == current.E())
                    current.k(current.E());
                  current.aa(data.Length);
                  JaJ strm = current.M();
                  if (strm != null) {
                    // Data goes through JCB.H only when y is 1 and JCB.j accepts lhh and lhg;
                    // otherwise the bytes are written unchanged.
                    if (y == 1 && JCB.j(lhh, lhg))
                      await JCB.H(strm, data, lhg, lhh);
                    else
                      strm.Wr(data);
                  }
                  // Example: 512 of 2048 bytes gives 25; an unknown size of 0 yields -1.
                  int percent = (current.E() != 0L) ? ((int)((double)current.i() / (double)current.E() * 100.0)) : (-1);
                  // The event handler can set cancel[0] to stop the transfer; reaching the limit
                  // presets it to true.
                  bool[] cancel = new bool[1] { limitReached };
                  M(1, current.ca(), current.cj(), current.i(), percent, data, cancel);
                  if (cancel[0])
                  {
                    current.lrb.g(6);
                  }
                  data = null;
                  strm = null;
                  cancel = null;
                }
                else if (AsyncSshTransport.bF(response) == 101 && (f == 1 || (f == 23 && current.S() > current.E())))
                {
                  // A status reply ends reading when f is 1, or when f is 23 and the requested
                  // offset has passed the size.
                  current.lrb.g(6);
                }
                response = null;
              }
              else if (current.lrb.V() == 7)
              {
                Kf closeResponse = null;
                try
                {
                  // A failed close is reported through FireError but still treated as a status
                  // reply so the transfer can finish.
                  closeResponse = await H(103, 1, requestId, "Close file handle");
                }
                catch (Jqo ex)
                {
                  FireError(ex.n(), Jqo.B(ex));
                  closeResponse = new Kf();
                  closeResponse.UC(101);
                }
                current.lrb.S(requestId);
                // The transfer is finished only when no requests remain outstanding for it.
                if (AsyncSshTransport.bF(closeResponse) == 101 && current.lrb.w() == 0)
                {
                  current.lrb.g(10);
                }
                closeResponse = null;
              }
            }
          }
          catch (Jqo ex)
          {
            error = ex;
          }
          catch (System.IO.IOException ex)
          {
            // Local write failures are wrapped as error 304 so they follow the same per-file
            // reporting path.
            string message = "Cannot write LocalFile: " + Jqo.B(ex);
            error = new Jqo(304, message);
            message = null;
          }
          bool finished = false;
          if (current.lrb.V() == 10 || error != null)
          {
            await current.cF();
            // For error 1103 a Jox built from the local path has M called on it after the stream
            // is closed.
            if (error != null && error.n() == 1103)
            {
              Jox localCopy = new Jox(current.ca());
              localCopy.M();
              localCopy = null;
            }
            finished = true;
          }
          if (error != null)
          {
            // In single-file mode the first error ends the whole download.
            if (singleFile)
            {
              throw error;
            }
            g(error.n(), error.S(), current.ca(), current.cj());
          }
          else if (finished)
          {
            u(1, current.ca(), current.cj());
            // When lhd is set, the local file's details are passed to L after a successful
            // transfer.
            if (lhd)
              L(current.ca(), current.F(), current.j(), current.a());
          }
          current = null;
          error = null;
        }
        int position = 0;
        // Removes transfers for which cn is true or whose state is 10 or 1, advancing only past
        // ones that stay.
        while (position < transfers.Count)
        {
          JSv transfer = (JSv)transfers[position];
          if (!transfer.cn() && transfer.lrb.V() != 10 && transfer.lrb.V() != 1)
          {
            position++;
          }
          else
          {
            transfers.RemoveAt(position);
          }
          transfer = null;
        }
      }
    }
    finally
    {
      // Runs even on error, so wl and YE are always given the remaining transfers.
      await wl();
      await YE(transfers);
    }
  }
#pragma warning restore
}
}
