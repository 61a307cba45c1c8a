/*
 * Runs a received file through up to three optional S/MIME stages (decryption, decompression, then
 * signature verification), each writing a new file named after targetPath, and finally moves the
 * last result onto targetPath. M takes received chunks and writes them either to a streaming
 * parser built from ipo or to a file at v[0] or a ".tmp" path beside it, keeping a running byte
 * count in s. N rebuilds packets from a 4-byte header plus a body, with imz, imy, k, R and imx
 * shared across calls as the reassembly state. W closes the sink that M opened and always ends by
 * awaiting M(code, description).
 */
using System;
using System.IO;
using System.Threading.Tasks;

namespace alviVia
{
    internal sealed partial class AsyncOftpSession : Ku
    {
        /// <param name="targetPath">Path of the original file, which receives the final result.</param>
        /// <param name="currentPath">Path of the file to process.</param>
        /// <returns>Path of the resulting file.</returns>
        internal async Task<string> w(string targetPath, string currentPath)
        {
            // failed makes each later stage skip once one stage has failed. The paths start as ""
            // so that the Equals checks in each finally block still work if building a path
            // throws.
            Jaw input = null;
            Jad output = null;
            bool failed = false;
            string decryptedPath = "";
            string decompressedPath = "";
            string verifiedPath = "";
            try
            {
                if (this.UJ())
                {
                    try
                    {
                        // The stage output name is targetPath plus ".decrypted", passed through
                        // JMg.k with ino and biz; decompression and verification do the same with
                        // their own suffixes.
                        decryptedPath = JMg.k(this.ino, targetPath + ".decrypted", this.biz);
                        AsyncSmimeEngine decryptor = new AsyncSmimeEngine(new JMB(this), new Object());
                        decryptor.M(await this.j(2));
                        decryptor.j(await this.j(10));
                        await decryptor.U("parseInternalHeaders=false");
                        decryptor.Ux(currentPath);
                        decryptor.Up(decryptedPath);
                        await decryptor.n();

                        // Jox(currentPath).M() runs on the stage's input before currentPath is
                        // switched to the new file, so it always acts on the previous stage's
                        // file.
                        new Jox(currentPath).M();

                        currentPath = decryptedPath;
                        decryptor = null;
                    }
                    catch (Exception e)
                    {
                        // Each stage has its own code: 33 for decryption, 32 for decompression and
                        // 31 for verification. The code and its JMg.q text are stored in ipc and
                        // reported as event 671. The exception is not rethrown, so the method goes
                        // on and later stages are skipped.
                        this.ipc.n(33);
                        this.ipc.k(JMg.q(33));
                        this.FireError(671, 33 + ":" + JMg.q(33) + " (" + Jqo.B(e) + ")");
                        failed = true;
                    }
                    finally
                    {
                        // If the stage did not advance currentPath (it failed), its own output
                        // path is passed to JMg.aa; on success the new file is kept.
                        if (!currentPath.Equals(decryptedPath)) JMg.aa(decryptedPath);
                    }
                }
                if (!failed && this.Uf())
                {
                    try
                    {
                        decompressedPath = JMg.k(this.ino, targetPath + ".decompressed", this.biz);
                        input = new Jaw(currentPath);
                        output = new Jad(decompressedPath);
                        // The decompressor writes into output, and the input stream is supplied at
                        // the Y call together with a fixed compressed-data Content-Type header
                        // line.
                        Jhr decompressor = new Jhr(null, this.biz, output);
                        decompressor.O(this.O());
                        decompressor.H(false);
                        decompressor.C(false);
                        decompressor.o(false);

                        await decompressor.Y("Content-Type: application/pkcs7-mime; smime-type=compressed-data;", input);

                        // The streams are closed and set to null here so the finally block does
                        // not close them a second time.
                        input.QN();
                        input = null;

                        output.QN();
                        output = null;

                        new Jox(currentPath).M();

                        currentPath = decompressedPath;
                        decompressor = null;
                    }
                    catch (Exception e)
                    {
                        this.ipc.n(32);
                        this.ipc.k(JMg.q(32));
                        this.FireError(671, 32 + ":" + JMg.q(32) + " (" + Jqo.B(e) + ")");
                        failed = true;
                    }
                    finally
                    {
                        // The finally block closes whatever an exception left open and ignores
                        // IOException, so the path check at the end of the block still runs.
                        if (input != null)
                        {
                            try
                            {
                                input.QN();
                                input = null;
                            }
                            catch (IOException)
                            {
                            }
                        }
                        if (output != null)
                        {
                            try
                            {
                                output.QN();
                                output = null;
                            }
                            catch (IOException)
                            {
                            }
                        }
                        if (!currentPath.Equals(decompressedPath)) JMg.aa(decompressedPath);
                    }
                }
                if (!failed && this.UM())
                {
                    try
                    {
                        verifiedPath = JMg.k(this.ino, targetPath + ".verified", this.biz);
                        input = new Jaw(currentPath);
                        output = new Jad(verifiedPath);
                        AsyncSmimeEngine verifier = new AsyncSmimeEngine(new JMB(this), new Object());
                        // iof and iob are added when present, the same two values M passes to the
                        // streaming parser through RY.
                        if (this.iof != null) verifier.Gw().Add(this.iof);
                        if (this.iob != null) verifier.Gw().Add(this.iob);
                        // Input, output and the parseInternalHeaders option are all set before R
                        // is awaited.
                        await verifier.C(input);

                        await verifier.Y(output);

                        await verifier.U("parseInternalHeaders=false");

                        await verifier.R();

                        input.QN();
                        input = null;

                        output.QN();
                        output = null;

                        new Jox(currentPath).M();

                        currentPath = verifiedPath;
                        verifier = null;
                    }
                    catch (Exception e)
                    {
                        this.ipc.n(31);
                        this.ipc.k(JMg.q(31));
                        this.FireError(671, 31 + ":" + JMg.q(31) + " (" + Jqo.B(e) + ")");
                        failed = true;
                    }
                    finally
                    {
                        if (input != null)
                        {
                            try
                            {
                                input.QN();
                                input = null;
                            }
                            catch (IOException)
                            {
                            }
                        }
                        if (output != null)
                        {
                            try
                            {
                                output.QN();
                                output = null;
                            }
                            catch (IOException)
                            {
                            }
                        }
                        if (!currentPath.Equals(verifiedPath)) JMg.aa(verifiedPath);
                    }
                }

                // The result is moved only when Ux or Uf holds; the stages themselves are gated by
                // UJ, Uf and UM.
                if (this.Ux() || this.Uf())
                {
                    if (failed)
                    {
                        // After a failure, imw.z() decides whether Jox.M is called on the last
                        // intermediate file.
                        if (this.imw.z()) new Jox(currentPath).M();
                    }
                    else
                    {
                        // When O is set, Jox(targetPath).M() runs before the move. A false result
                        // from Jq.r becomes a 679 error.
                        if (this.O) new Jox(targetPath).M();
                        if (!Jq.r(currentPath, targetPath))
                        {
                            this.FireError(679, "Error processing file: Failed to move the result file from '" + currentPath + "' to '" + targetPath + "'.");
                            throw new Jqo(679, "Error processing file: Failed to move the result file from '" + currentPath + "' to '" + targetPath + "'.");
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // This also catches the 679 thrown just above, so that message is reported a
                // second time with the outer prefix.
                this.FireError(679, "Error processing file: " + Jqo.B(e));
                throw new Jqo(679, "Error processing file: " + Jqo.B(e));
            }

            // targetPath is returned even when a stage failed, because stage failures only set
            // failed and are not thrown.
            return targetPath;
        }

        /// <param name="buffer">Data to write.</param>
        /// <param name="offset">Start of the data in the buffer.</param>
        /// <param name="count">Number of bytes to write.</param>
        internal async Task M(byte[] buffer, int offset, int count)
        {
            try
            {
                // On the first call with ipo available, a streaming parser is built and wrapped in
                // JBa with cdk. Decryption, decompression and verification are enabled only when
                // Ut is false and UJ, Uf or UM holds respectively.
                if (this.inz == null && this.ipo != null)
                {
                    Jhr parser = new Jhr(new JMB(this), this.biz, this.ipo);
                    parser.O(this.O());
                    parser.H(!this.Ut() && this.UJ());
                    parser.D(!this.Ut() && this.Uf());
                    parser.C(!this.Ut() && this.UM());

                    parser.B(await this.j(2));

                    parser.a(await this.j(10));
                    if (this.iof != null) parser.RY(this.iof);
                    if (this.iob != null) parser.RY(this.iob);
                    parser.o(false);

                    this.inz = new JBa(parser, this.cdk);

                    parser = null;
                }
                // When there is no parser, the file sink is opened on the first call and s
                // restarts at 0. When Ux or Uf holds and Ut does not, data goes to a ".tmp" path
                // stored in inq for later processing; otherwise inq is "" and the data goes
                // directly to v[0].
                if (this.inz == null && this.v[0].Length > 0)
                {
                    this.s = 0;
                    string path = this.v[0];

                    if ((this.Ux() || this.Uf()) && !this.Ut())
                    {
                        path = JMg.k(this.ino, path + ".tmp", this.biz);
                        this.inq = path;
                    }
                    else
                        this.inq = "";
                    this.inz = new Jad(path);
                    path = null;
                }

                // s is the running total of bytes written. For example, chunks of 100 and 50 bytes
                // report s = 100 and then 150.
                this.s += count;
                string fileName = this.inq.Length > 0 ? this.inq : this.v[0];
                // Unless UV holds, A receives a copy of just the chunk (offset to offset+count)
                // together with the name from inq, or v[0] when inq is empty.
                if (!this.UV())
                {
                    this.A(0, fileName, this.Q.L(), this.Q.ca(this.imw.H()), this.Q.C(), this.Q.E(), this.s, JqY.S(buffer, offset, count));
                }

                // If neither ipo nor a non-empty v[0] exists, inz stays null and the chunk is only
                // counted and reported.
                if (this.inz != null)
                    await this.inz.Al(buffer, offset, count);

                fileName = null;
            }
            catch (Exception e)
            {
                this.FireError(679, "Error writing data to file: " + Jqo.B(e));
                throw new Jqo(679, "Error writing data to file: " + Jqo.B(e));
            }
        }

        /// <param name="data">Valid packet data.</param>
        /// <param name="isLast">Passed on when the output is closed.</param>
        public override async Task N(byte[] data, bool isLast)
        {
            try
            {
                // imz selects the phase: 0 fills the header buffer R, and 1 fills the packet
                // buffer imx.
                switch (this.imz)
                {
                    case 0:
                        // Data is appended at imy; a chunk larger than the space left in R throws
                        // and lands in the catch below.
                        System.Array.Copy(data, 0, this.R, this.imy, data.Length);
                        this.imy += data.Length;
                        if (this.imy < this.R.Length)
                        {
                            this.JH(this.R.Length - this.imy);
                            break;
                        }
                        // The length in header bytes 1 to 3 counts the header too. For example, 10
                        // means 6 body bytes follow: imx gets 10 bytes, the 4 header bytes are
                        // copied in, k starts at 4, and JH receives 6.
                        int packetSize = JqY.M(this.R, 1, 3);
                        // A length equal to the header size means an empty packet; it is not
                        // passed to H and the next header is awaited.
                        if (packetSize - this.imy == 0)
                        {
                            this.JH(4);
                            this.imy = 0;
                            break;
                        }
                        this.imx = new Byte[packetSize];
                        System.Array.Copy(this.R, 0, this.imx,
                            0, this.R.Length);
                        this.JH(packetSize - this.imy);
                        this.k = 4;
                        this.imz = 1;
                        break;
                    case 1:
                        System.Array.Copy(data, 0, this.imx, this.k,
                                data.Length);
                        this.k += data.Length;
                        if (this.k < this.imx.Length)
                        {
                            this.JH(this.imx.Length - this.k);
                            break;
                        }
                        // Once imx is full, the whole packet (header included) goes to H, and the
                        // state resets to header mode before Up is awaited.
                        this.H(0, this.imx);
                        this.JH(4);
                        this.imz = 0;
                        this.imy = 0;
                        await this.Up();
                        break;
                }
            }
            catch (Exception e)
            {
                // The error is stored as a Jqo, and t(99, message) is attempted with any failure
                // from it ignored. Processing continues either way.
                this.N(e is Jqo ? (Jqo)e : new Jqo(e));
                string message = e.Message;
                try
                {
                    await this.t(99, message);
                }
                catch (Exception)
                {
                }
            }
            // These two calls run whether or not the packet handling threw.
            Jq.r(this.biz);
            await this.C(data, isLast);
        }

        public override async Task W(int code, string description)
        {
            try
            {
                try
                {
                    // The wrapped sink is closed when present; otherwise ipo is closed only when
                    // cdk is set.
                    if (this.inz != null)
                    {
                        this.inz.QN();
                    }
                    else
                    {
                        if (this.ipo != null && this.cdk) this.ipo.QN();
                    }

                    this.inz = null;
                    // The temporary file named in inq is passed to Jox.M once the sink is closed.
                    if (this.inq.Length > 0) new Jox(this.inq).M();
                }
                catch (Exception e)
                {
                    // Close errors are rethrown only when code is 0; for non-zero codes they are
                    // ignored.
                    if (code == 0)
                    {
                        this.FireError(679, "Error closing file: " + Jqo.B(e));
                        throw new Jqo(679, "Error closing file: " + Jqo.B(e));
                    }
                }
            }
            finally
            {
                // M(code, description) always runs, even when the close error is rethrown.
                await this.M(code, description);
            }
        }

        internal async Task AV()
        {
            // JH gets 4, the same header size N uses when waiting for the next packet, before
            // lK(22) is awaited.
            this.JH(4);
            await this.lK(22);
        }
    }
}
