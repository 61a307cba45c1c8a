/*
 * Handles the receiving side of the engine. N reassembles length-prefixed records from the
 * connection. R opens a sink for incoming file data on its first call and writes each chunk to it.
 * W closes that sink when the connection ends. bm runs up to three file-to-file stages over a
 * received file and then places the result at the target path. The fields ijj, iiy and iji carry
 * the sink, its temporary path and the byte count between R and W.
 */
using System;
using System.IO;
using System.Threading.Tasks;

namespace alviVia {
    internal sealed partial class AsyncOftpClientEngine : Sz {
        /// <summary>
        /// Runs the file at currentPath through up to three stages in a fixed order: decryptor,
        /// decompressor and verifier, as the locals name them. Each stage writes a new file whose
        /// path JMg.k builds from targetPath plus a suffix. On success the stage hands its input to
        /// Jox(...).M() and its output becomes currentPath. On failure it reports error 671, sets
        /// failed and skips the later stages without throwing, so targetPath is returned either
        /// way.
        /// </summary>
        private async Task<string> bm(string targetPath, string currentPath) {
            Jaw input = null;
            Jad output = null;
            bool failed = false;
            string decryptedPath = "";
            string decompressedPath = "";
            string verifiedPath = "";
            try {
                if (OW()) {
                    try {
                        decryptedPath = JMg.k(iiw, targetPath + ".decrypted", biz);
                        AsyncSmimeEngine decryptor = new AsyncSmimeEngine(new JMB(this), new object());
                        decryptor.M(ijk);
                        decryptor.j(ijl);
                        decryptor.Ux(currentPath);
                        decryptor.Up(decryptedPath);
                        await decryptor.n();
                        new Jox(currentPath).M();
                        currentPath = decryptedPath;
                    }
                    catch (Exception exception) {
                        // Each stage stores its own code in ijy (33 here, 32 and 31 below) and
                        // puts that code with its JMg.q text into the 671 message.
                        ijy.n(33);
                        ijy.k(JMg.q(33));
                        FireError(671, 33.ToString() + ":" + JMg.q(33) + " (" + Jqo.B(exception) + ")");
                        failed = true;
                    }
                    finally {
                        // This runs whether or not the stage threw. Only an output that was not
                        // adopted as currentPath is passed to JMg.aa.
                        if (!currentPath.Equals(decryptedPath)) {
                            JMg.aa(decryptedPath);
                        }
                    }
                }
                if (!failed && En()) {
                    try {
                        decompressedPath = JMg.k(iiw, targetPath + ".decompressed", biz);
                        input = new Jaw(currentPath);
                        output = new Jad(decompressedPath);
                        Jhr decompressor = new Jhr(null, biz, output, true);
                        decompressor.O(O());
                        decompressor.H(false);
                        decompressor.C(false);
                        await decompressor.Y("Content-Type: application/pkcs7-mime; smime-type=compressed-data;", input);
                        // The streams are closed and nulled before the old file goes to Jox, so on
                        // success the finally block has nothing left to close.
                        input.QN();
                        input = null;
                        output.QN();
                        output = null;
                        new Jox(currentPath).M();
                        currentPath = decompressedPath;
                    }
                    catch (Exception exception) {
                        ijy.n(32);
                        ijy.k(JMg.q(32));
                        FireError(671, 32.ToString() + ":" + JMg.q(32) + " (" + Jqo.B(exception) + ")");
                        failed = true;
                    }
                    finally {
                        // On the failure path the streams may still be open. An IOException from
                        // closing them is swallowed so it cannot replace the error already
                        // reported.
                        if (input != null) {
                            try {
                                input.QN();
                                input = null;
                            }
                            catch (IOException) {
                            }
                        }
                        if (output != null) {
                            try {
                                output.QN();
                                output = null;
                            }
                            catch (IOException) {
                            }
                        }
                        if (!currentPath.Equals(decompressedPath)) {
                            JMg.aa(decompressedPath);
                        }
                    }
                }
                if (!failed && EZ()) {
                    try {
                        verifiedPath = JMg.k(iiw, targetPath + ".verified", biz);
                        input = new Jaw(currentPath);
                        output = new Jad(verifiedPath);
                        AsyncSmimeEngine verifier = new AsyncSmimeEngine(new JMB(this), new object());
                        // ijt and ijp are both optional; each one that is non-null is added to
                        // Gw() before C, Y and R run in that order.
                        if (ijt != null) {
                            verifier.Gw().Add(ijt);
                        }
                        if (ijp != null) {
                            verifier.Gw().Add(ijp);
                        }
                        await verifier.C(input);
                        await verifier.Y(output);
                        await verifier.R();
                        input.QN();
                        input = null;
                        output.QN();
                        output = null;
                        new Jox(currentPath).M();
                        currentPath = verifiedPath;
                    }
                    catch (Exception exception) {
                        ijy.n(31);
                        ijy.k(JMg.q(31));
                        FireError(671, 31.ToString() + ":" + JMg.q(31) + " (" + Jqo.B(exception) + ")");
                        failed = true;
                    }
                    finally {
                        if (input != null) {
                            try {
                                input.QN();
                                input = null;
                            }
                            catch (IOException) {
                            }
                        }
                        if (output != null) {
                            try {
                                output.QN();
                                output = null;
                            }
                            catch (IOException) {
                            }
                        }
                        if (!currentPath.Equals(verifiedPath)) {
                            JMg.aa(verifiedPath);
                        }
                    }
                }
                // Placement happens only under OO() or En(). After a failure, the current file
                // (the last good stage's output, or the original input) goes to Jox only when iim
                // is set. After success, targetPath first goes to Jox when l is set. Then Jq.r
                // must return true or error 679 is raised. For example, with only decompression
                // enabled, Jq.r receives the .decompressed path and targetPath.
                if (OO() || En()) {
                    if (failed) {
                        if (iim) {
                            new Jox(currentPath).M();
                        }
                    }
                    else {
                        if (l) {
                            new Jox(targetPath).M();
                        }
                        if (!Jq.r(currentPath, targetPath)) {
                            FireError(679, "Error processing file: Failed to move the result file from '" + currentPath + "' to '" + targetPath + "'.");
                            throw new Jqo(679, "Error processing file: Failed to move the result file from '" + currentPath + "' to '" + targetPath + "'.");
                        }
                    }
                }
            }
            catch (Exception exception) {
                // Any exception escaping the stages or the placement, including the one thrown
                // just above, becomes error 679 carrying the Jqo.B text.
                FireError(679, "Error processing file: " + Jqo.B(exception));
                throw new Jqo(679, "Error processing file: " + Jqo.B(exception));
            }
            return targetPath;
        }
        /// <summary>
        /// The first call creates ijj. When epe is set, ijj is a Jhr decoder over epe wrapped in
        /// JBa. Otherwise, when A[0] is non-empty, it is a Jad file. If neither applies, chunks are
        /// only reported through k and are not written.
        /// </summary>
        private async Task R(byte[] buffer, int offset, int count) {
            try {
                if (ijj == null && epe != null) {
                    Jhr decoder = new Jhr(new JMB(this), biz, epe);
                    decoder.O(O());
                    // The decoding flags follow the same OW, En and EZ checks that enable the
                    // stages in bm. All three are cleared when OE() is true.
                    decoder.H(!OE() && OW());
                    decoder.D(!OE() && En());
                    decoder.C(!OE() && EZ());
                    decoder.B(ijk);
                    decoder.a(ijl);
                    if (ijt != null) {
                        decoder.RY(ijt);
                    }
                    if (ijp != null) {
                        decoder.RY(ijp);
                    }
                    decoder.o(false);
                    ijj = new JBa(decoder, cdk);
                }
                if (ijj == null && A[0].Length > 0) {
                    iji = 0L;
                    string filePath = A[0];
                    // Under OO() or En(), unless OE(), data goes to a .tmp path recorded in iiy.
                    // Otherwise it goes straight to A[0], and iiy is emptied so progress names
                    // A[0].
                    if ((OO() || En()) && !OE()) {
                        filePath = JMg.k(iiw, filePath + ".tmp", biz);
                        iiy = filePath;
                    }
                    else {
                        iiy = "";
                    }
                    ijj = new Jad(filePath);
                }
                // The count is added before k runs, so the reported total includes this chunk. For
                // example, chunks of 512 and 300 bytes report 512 and then 812.
                iji += count;
                string currentFile = iiy.Length > 0 ? iiy : A[0];
                k(1, currentFile, Q.L(), Q.ca(iis), Q.C(), Q.E(), iji, JqY.S(buffer, offset, count));
                if (ijj != null) {
                    await ijj.Al(buffer, offset, count);
                }
            }
            catch (Exception exception) {
                FireError(679, "Error writing data to file: " + Jqo.B(exception));
                throw new Jqo(679, "Error writing data to file: " + Jqo.B(exception));
            }
        }
        /// <summary>
        /// ihz holds the state. State 0 fills the header buffer ihw, and state 1 fills the body
        /// buffer ihv. After each chunk, JH requests exactly the bytes still missing. The
        /// Array.Copy calls depend on this, because neither buffer has room for more.
        /// </summary>
        public override async Task N(byte[] data, bool isLast) {
            try {
                switch (ihz) {
                    case 0:
                        Array.Copy(data, 0, ihw, ihy, data.Length);
                        ihy += data.Length;
                        if (ihy < ihw.Length) {
                            ((AsyncTcpConnection)this).JH(ihw.Length - ihy);
                            break;
                        }
                        // The length is read from header bytes 1 to 3 and includes the header
                        // itself. If ihw holds 4 bytes and the field reads 10, a 6-byte body
                        // buffer is allocated.
                        int totalLength = JqY.M(ihw, 1, 3);
                        // A record with no body is finished at once: the next 4-byte header is
                        // requested and the state stays 0.
                        if (totalLength - ihy == 0) {
                            ((AsyncTcpConnection)this).JH(4);
                            ihy = 0;
                            break;
                        }
                        ihv = new byte[totalLength - ihy];
                        ((AsyncTcpConnection)this).JH(totalLength - ihy);
                        ihx = 0;
                        ihz = 1;
                        break;
                    case 1:
                        Array.Copy(data, 0, ihv, ihx, data.Length);
                        ihx += data.Length;
                        if (ihx < ihv.Length) {
                            ((AsyncTcpConnection)this).JH(ihv.Length - ihx);
                            break;
                        }
                        // The body's first byte selects extra handling. For 68, OB runs before the
                        // next header is requested. After bT takes the body, OX runs for 84. For
                        // 70, Oc and then Oi run, but only while iij is set.
                        if (ihv[0] == 68) {
                            await OB();
                        }
                        ((AsyncTcpConnection)this).JH(4);
                        ihz = 0;
                        bT(1, ihv);
                        if (ihv[0] == 84) {
                            await OX();
                        }
                        ihy = 0;
                        iii = false;
                        if (iij && ihv[0] == 70) {
                            await Oc();
                            Oi();
                        }
                        break;
                }
            }
            catch (Exception exception) {
                // The exception is wrapped into a Jqo if needed and handed to the other N
                // overload, not rethrown, so Jq.r still runs.
                N(exception is Jqo ? (Jqo)exception : new Jqo(exception));
            }
            Jq.r(biz);
        }
        /// <summary>
        /// Closing a JBa sink finishes its Jhr stream. epe is closed directly only when no sink
        /// exists and cdk, the flag given to JBa as ownsWriter, is set.
        /// </summary>
        public override async Task W(int code, string description) {
            if (ijj != null) {
                try {
                    ijj.QN();
                }
                catch (Exception exception) {
                    // A close error is reported only when the connection ended normally (code 0);
                    // otherwise the original end code takes priority.
                    if (code == 0) {
                        FireError(679, "Error writing data to file: " + Jqo.B(exception));
                        code = 679;
                        description = "Error writing data to file: " + Jqo.B(exception);
                    }
                }
                ijj = null;
            }
            else if (epe != null && cdk) {
                try {
                    epe.QN();
                }
                catch (Exception) {
                }
            }
            await bv(code, description);
        }
    }
}
