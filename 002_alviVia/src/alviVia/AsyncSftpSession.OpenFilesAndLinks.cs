/*
 * Opens remote files over SFTP for queued transfers and reads symbolic link targets. YA takes
 * remote/local path pairs from the shared list l and opens each one through D. The mode in lgi
 * selects which way a pair goes: mode 3 calls E with the local path, and other modes open a local
 * stream before opening the remote file. Yj builds and sends the open request, then copies fetched
 * attributes onto the new JSv handle. Yz sends a readlink request and decodes the returned path.
 */
using alviVia;
using System;
using System.IO;
using System.Threading.Tasks;
namespace alviVia
{
    internal sealed partial class AsyncSftpSession : AsyncSshClient, JCJ
    {
        /// <summary>
        /// The lhy flag picks the sender: lhu.Ny when it is set, otherwise Yk.
        /// </summary>
        private async Task lnn(byte[] data)
        {
            if (lhy)
            {
                await lhu.Ny(data);
            }
            else
            {
                await Yk(data);
            }
        }

        private async Task YA(Joi files)
        {
            // l holds remote then local paths in pairs, so fewer than two entries leaves nothing
            // to open. The loop also stops once files reaches the lhl limit.
            while (l.Count >= 2 && files.Count < lhl)
            {
                if (!Ay())
                {
                    string message = "Connection closed unexpectedly.";
                    throw new Jqo(32000, message);
                }
                string remoteFile = (string)l[0];
                string localFile = (string)l[1];
                // Both removals take index 0 because the first removal shifts the local path down
                // into that slot.
                l.RemoveAt(0);
                l.RemoveAt(0);
                try
                {
                    JSv file = null;
                    if (lgi == 3)
                    {
                        file = await D(remoteFile, 0L);
                        file.E(localFile, x);
                        n(1, file.ca(), file.cj());
                    }
                    else
                    {
                        long[] size = new long[1];
                        JaJ stream = null;
                        try
                        {
                            // The local size comes back through this one-element array, and S
                            // receives it after the remote file is open.
                            stream = JSv.a(localFile, size, 0L);
                            file = await D(remoteFile, 0L);
                            file.o(localFile, stream, true);
                            file.S(size[0]);
                            n(0, file.ca(), file.cj());
                        }
                        catch (Jqo ex)
                        {
                            // If opening the remote file fails, the local stream is closed before
                            // rethrowing, and a close error is ignored.
                            if (stream != null)
                            {
                                try
                                {
                                    stream.QN();
                                }
                                catch (IOException)
                                {
                                }
                            }
                            throw ex;
                        }
                    }
                    if (file != null)
                    {
                        files.Add(file);
                    }
                }
                catch (Jqo ex)
                {
                    // A failed pair goes to g with its paths and the loop moves on to the next
                    // pair, so one bad file does not stop the batch.
                    g(ex.n(), ex.S(), localFile, remoteFile);
                }
            }
        }

        public async Task<JSv> Yj(string remoteFile, long startOffset)
        {
            if (remoteFile.Length == 0)
            {
                string message = "You must set RemoteFile before attempting a download or upload.";
                throw new Jqo(1107, message);
            }
            JCe attributes = null;
            bool fetchAttributes = lgi == 3;
            // In mode 5, Yn decides whether attributes are fetched; in mode 3 they are always
            // fetched.
            if (!fetchAttributes && lgi == 5)
            {
                fetchAttributes = await Yn(remoteFile);
            }
            if (fetchAttributes)
            {
                attributes = await B(remoteFile, false);
            }
            Kf request = JCB.a(h, remoteFile, lgi, startOffset, lgd, y, x, lhc, JY.bio, ((JY)this).j());
            // 102 is the SFTP handle reply to an open request.
            Kf response = await t(request, (byte)102, 0, "Open remote file");
            JSv file = new JSv(remoteFile, response.YW());
            // In mode 5 with attributes, the position starts at attributes.d, the same value later
            // passed to S. Otherwise it starts at startOffset.
            if (lgi == 5 && attributes != null)
            {
                file.a(attributes.d);
            }
            else
            {
                file.a(startOffset);
            }
            file.u = c;
            if (attributes != null)
            {
                file.S(attributes.d);
                file.E(attributes.s);
                file.g(attributes.r);
                file.q(attributes.mau);
            }
            return file;
        }

        public async Task<string> Yz(string path)
        {
            // Readlink needs an lgd value of at least 3, so for example version 2 fails with 1103.
            if (lgd < 3)
            {
                throw new Jqo(1103, "Not supported for SFTP version " + lgd.ToString());
            }
            // 19 is SFTP readlink and 104 is the name reply it expects.
            Kf request = JCB.w((byte)19);
            request.D(path, ((JY)this).j());
            Kf response = await t(request, (byte)104, 5, "Read link.");
            if (f == 5)
            {
                string message = "Cannot resolve symbol link \"" + path + "\": link target does not exist.";
                throw new Jqo(1106, message);
            }
            response.YD();
            // The target path is decoded with the same j() value that encoded the request path.
            path = response.UQ(((JY)this).j());
            return path;
        }
    }
}
