
/*
 * Handlers for commands the server sends to the OFTP client engine; each one reads the command
 * bytes now held in ihv. OD checks the server's session reply against the expected version, SSID
 * code, password and security mode, and adopts the smaller negotiated limits. Ot answers an
 * authentication challenge. OS accepts or refuses an incoming file. OB writes data records and
 * sends a "C" packet every EO() commands. OX closes the file. OU and Ok check a received hash and
 * signature. OH answers with 82. OS, OB and OX share A[0], ijc, ije and OFd, so a file's handling
 * runs in that order.
 */
namespace alviVia
{
    internal sealed partial class AsyncOftpClientEngine : Sz
    {
        private async System.Threading.Tasks.Task OD()
        {
            // Decodes the reply from offset 0 into ijx; every check below reads ijx fields.
            this.ijx.j(this.ihv, 0);
            // A version mismatch is fatal only while c is set. Before throwing, 10 is passed to
            // s.k and bN(70, false) sends a reply, so the server hears why the session ends.
            if (this.ijx.L() != this.EP() && this.c)
            {
                this.s.k(10);
                await this.bN(70, false);
                throw new Jqo(671, "Server does not support current OFTP version.");
            }
            // Reached on a matching version, or on a mismatch while c is false; JM is given the
            // server's version in both cases.
            this.JM(this.ijx.L());
            if (!this.ijx.D().Equals(this.TFd))
            {
                throw new Jqo(672, "Server supplied an invalid SSID code.");
            }
            if (!this.ijx.o().Equals(this.ikb))
            {
                throw new Jqo(674, "Server supplied an invalid password.");
            }
            // The server may lower EO() but not raise it. With EO() 99, a server value of 50 is
            // adopted by JH; a value of 120 throws 671.
            if (this.EO() < this.ijx.a())
            {
                throw new Jqo(671, "OFTP protocol error.");
            }
            this.JH(this.ijx.a());
            // Keeps the smaller of the two E() values: 4096 local against 2048 from the server
            // leaves 2048, and a larger server value leaves ijw unchanged.
            if (this.ijx.E() < this.ijw.E())
            {
                this.ijw.C(this.ijx.E());
            }
            // When iie is 3, L() must equal the server's n(). Er() picks which side the error
            // message blames.
            if (this.iie == 3 && this.L() != this.ijx.n())
            {
                if (this.Er())
                {
                    throw new Jqo(671, "Server does not support secure authorization.");
                }
                throw new Jqo(671, "Server requires secure authorization.");
            }
        }

        private async System.Threading.Tasks.Task Ot()
        {
            // A two-byte length sits at offsets 1 and 2, and the challenge bytes start at offset
            // 3.
            int length = JBr.be(this.ihv[1], this.ihv[2]);
            byte[] challenge = JqY.S(this.ihv, 3, length);
            AsyncSmimeEngine authenticator = new AsyncSmimeEngine(new JMB(this), new object());
            try
            {
                authenticator.UF(challenge);
                authenticator.M(this.ijo);
                authenticator.j(this.ijl);
                await authenticator.n();
            }
            catch (System.Exception ex)
            {
                // Any failure is passed to s (12, then the text), reported to the server by bN(70,
                // false), and rethrown as 671 with the same text.
                string text = "Authentication failed: " + Jqo.B(ex);
                this.s.k(12);
                this.s.P(text);
                await this.bN(70, false);
                throw new Jqo(671, text);
            }
            // The reply is "S" followed by the authenticator's wz() output; EB and EX are awaited
            // only after it is sent.
            JBr packet = new JBr(true);
            packet.L("S");
            packet.w(authenticator.wz());
            packet.B();
            await this.JX(packet.Y());
            await this.EB();
            await this.EX();
        }

        private async System.Threading.Tasks.Task OS()
        {
            this.Q.n(this.ihv, 0, this.iie);
            this.ikh = "";
            this.iki = "";
            // Refusing with code "14" returns without throwing and clears OFd, so the session can
            // continue after the refusal.
            if (!this.ijw.H())
            {
                this.ikh = 14.ToString();
                this.iki = "The client cannot receive files (SSIDSR=S).";
                await this.bN(51, true);
                this.OFd = false;
                return;
            }
            // While iir is set, the first file's destination and origin are adopted. Otherwise the
            // destination must equal F or ijw.D(), and the origin must equal iiv.
            if (this.iir)
            {
                this.F = this.Q.C();
                this.iiv = this.Q.E();
            }
            else
            {
                if (!this.F.Equals(this.Q.C()) && !this.ijw.D().Equals(this.Q.C()))
                {
                    // "0" + 2 gives the two-character reason code "02"; "01", "13" and "14"
                    // elsewhere are built the same way.
                    this.ikh = "0" + 2.ToString();
                    this.iki = "Unexpected destination.";
                    await this.bN(51, true);
                    await this.Ei();
                    throw new Jqo(676, "Server returned an invalid client SFID code.");
                }
                // This mismatch throws 673 without sending a refusal first.
                if (!this.iiv.Equals(this.Q.E()))
                {
                    throw new Jqo(673, "Server supplied an invalid SFID code.");
                }
            }
            this.ijg = this.Q.z();
            // For ijg 2 or 3, ije restarts at 0 so that OB counts this file's records from zero.
            if (this.ijg == 2 || this.ijg == 3)
            {
                this.ije = 0;
            }
            this.ijd = this.Q.Jv();
            if (this.iie == 3)
            {
                this.ijf = this.Q.JJ();
                this.e = this.Q.Jy();
                this.iif = this.Q.JL() == 1;
                this.iih = JqY.KQ(this.Q.X(), "Y");
                this.iiz = this.Q.t();
            }
            else
            {
                this.ijf = this.Q.JJ();
            }
            // An empty iix gives an empty path, which also skips the containment check below.
            string localPath = ((this.iix.Length <= 0) ? "" : System.IO.Path.Combine(this.iix, this.Q.cF(this.ikf)));
            // A name such as "..\\x" resolves outside iix and is refused with "01" before any
            // callback sees it.
            if (localPath.Length > 0 && !IsPathInsideDownloadDirectory(this.iix, localPath))
            {
                this.ikh = "0" + 1.ToString();
                this.iki = "Invalid file name.";
                await this.bN(51, true);
                this.OFd = false;
                return;
            }
            this.A[0] = localPath;
            // These single-element arrays act as out values for g: accept (default true),
            // overwrite (default l), reason code and reason text. g may also change A[0].
            bool[] array = new bool[1] { true };
            bool[] array2 = new bool[1] { this.l };
            int[] array3 = new int[1];
            string[] array4 = new string[1] { "" };
            this.g(this.Q.L(), this.Q.ca(this.iis), this.Q.C(), this.Q.E(), array, this.A, array2, array3, array4);
            // The same Eq() && !OE() condition guards Q.cM in OB and Q.JO in OX.
            if (this.Eq() && !this.OE())
            {
                this.Q.JH();
            }
            this.ikh = "";
            // The order sets priority. A refusal from g wins. Next, epe clears A[0]. Next, an
            // existing file without overwrite gives "13". With overwrite, Jox.M() is called on the
            // existing file.
            if (!array[0])
            {
                this.ikh = JMg.a(array3[0]);
                this.iki = array4[0];
                // When g gives no text, JMg.S supplies one from the code.
                if (this.iki == null || this.iki.Length == 0)
                {
                    this.iki = JMg.S(this.ikh);
                }
            }
            else if (this.epe != null)
            {
                this.A[0] = "";
            }
            else if (!array2[0] && new Jox(this.A[0]).j())
            {
                this.ikh = 13.ToString();
                this.iki = "File exists and overwrite is set to false.";
            }
            else if (array2[0] && new Jox(this.A[0]).j())
            {
                new Jox(this.A[0]).M();
            }
            // Any reason code sends the refusal through Ja(51) and stops here; acceptance notifies
            // I, resets ijc and answers with bN(50, false).
            if (this.ikh.Length > 0)
            {
                await this.Ja(51);
                return;
            }
            this.I(1, this.A, this.Q.L(), this.Q.ca(this.iis), this.Q.C(), this.Q.E());
            this.ijc = 0;
            await this.bN(50, false);
        }

        private static bool IsPathInsideDownloadDirectory(string baseDir, string path)
        {
            string basePath = System.IO.Path.GetFullPath(baseDir);
            // A trailing separator is added so that a base of "C:\dl" does not match "C:\dl2\f".
            // GetFullPath resolves ".." first, and case is ignored.
            char last = basePath[basePath.Length - 1];
            if (last != System.IO.Path.DirectorySeparatorChar && last != System.IO.Path.AltDirectorySeparatorChar)
            {
                basePath += System.IO.Path.DirectorySeparatorChar;
            }
            return System.IO.Path.GetFullPath(path).StartsWith(basePath, System.StringComparison.OrdinalIgnoreCase);
        }

        private async System.Threading.Tasks.Task OH()
        {
            string text = JqY.UC(this.ihv, 1, 1);
            // The one character at offset 1 being "Y", or r being set, is enough to send 82.
            if (text.Equals("Y") || this.r)
            {
                await this.Ja(82);
            }
        }

        private async System.Threading.Tasks.Task OU()
        {
            // A string slot lets callback v replace w(). A non-empty result, when OE() is false,
            // must match ijz.a(), and then u() is verified with ijq.
            this.ijz.X(this.ihv, 0, this.iie);
            this.M(this.ijz.X());
            this.JL(this.ijz.B());
            string[] array = new string[1] { this.ijz.w() };
            this.v(this.ijz.R(), this.ijz.j(this.iis), this.ijz.X(), this.ijz.B(), this.ijz.H(), this.ijz.j(), this.ijz.D(), array, this.ijz.P(), 0);
            byte[] array2 = JqY.j(array[0]);
            byte[] array3 = this.ijz.u();
            if (array2.Length != 0 && !this.OE())
            {
                if (!Jqz.u(array2, this.ijz.a()))
                {
                    throw new Jqo(682, "Received hash did not match original hash.");
                }
                AsyncSmimeEngine jSx = new AsyncSmimeEngine(new JMB(this), new object());
                jSx.Uw(false);
                jSx.UF(array3);
                jSx.F(this.ijq);
                await jSx.R();
            }
        }

        private async System.Threading.Tasks.Task Ok()
        {
            // Ok runs the same checks as OU but decodes with ijz.w. Unless OE(), it also raises
            // 671 through FireError with JMg.q's text, without throwing.
            this.ijz.w(this.ihv, 0, this.iie);
            this.M(this.ijz.X());
            this.JL(this.ijz.B());
            string[] array = new string[1] { this.ijz.w() };
            this.v(this.ijz.R(), this.ijz.j(this.iis), this.ijz.X(), this.ijz.B(), this.ijz.H(), this.ijz.j(), this.ijz.D(), array, this.ijz.P(), 0);
            byte[] array2 = JqY.j(array[0]);
            byte[] array3 = this.ijz.u();
            if (array2.Length != 0 && !this.OE())
            {
                if (!Jqz.u(array2, this.ijz.a()))
                {
                    throw new Jqo(682, "Received hash did not match original hash.");
                }
                AsyncSmimeEngine jSx = new AsyncSmimeEngine(new JMB(this), new object());
                jSx.Uw(false);
                jSx.UF(array3);
                jSx.F(this.ijq);
                await jSx.R();
            }
            if (!this.OE())
            {
                string q = JMg.q(this.ijz.j());
                this.FireError(671, q);
            }
        }

        private async System.Threading.Tasks.Task OB()
        {
            // Throws 681 when no stream (ijj or epe) is set, overwrite is off and a file named
            // A[0] exists.
            if (this.ijj == null && this.epe == null && this.ijj == null && !this.l && this.A[0].Length > 0 && new Jox(this.A[0]).j())
            {
                throw new Jqo(681, "Local file exists and overwrite is set to false.");
            }
            // ijc counts data commands since the last "C" packet.
            this.ijc++;
            int offset = 1;
            // After byte 0 come records, each with one header byte that JD turns into a length. If
            // the header at offset 1 gives n, the data spans offsets 2 to n+1 and the next header
            // is at n+2.
            while (offset < this.ihv.Length)
            {
                int length = AsyncOftpClientEngine.JD(JqY.S(this.ihv, offset, 1));
                offset++;
                if (this.Eq() && !this.OE())
                {
                    this.Q.cM(JqY.S(this.ihv, offset, length));
                }
                await this.R(this.ihv, offset, length);
                offset += length;
                // ije counts records only for ijg 2 or 3, and only while OO() and En() are both
                // false.
                if (!this.OO() && !this.En() && (this.ijg == 2 || this.ijg == 3))
                {
                    this.ije++;
                }
            }
            // With EO() at 10, the tenth data command sends "C" with two reserved bytes. ijc is
            // reset only if the send succeeds; any failure is rethrown as 678.
            if (this.ijc >= this.EO())
            {
                try
                {
                    JBr packet = new JBr(true);
                    packet.L("C");
                    packet.Y("", 2, "Reserved");
                    packet.B();
                    await this.JX(packet.Y());
                    this.ijc = 0;
                }
                catch (System.Exception ex)
                {
                    throw new Jqo(678, "Error sending packet: " + Jqo.B(ex));
                }
            }
        }

        private async System.Threading.Tasks.Task OX()
        {
            if (this.Eq() && !this.OE())
            {
                this.Q.JO();
            }
            try
            {
                // epe is closed only when cdk is set. ijj is cleared in all cases, and a non-empty
                // iiy is then passed to bm with A[0].
                if (this.ijj != null)
                {
                    this.ijj.QN();
                }
                else if (this.epe != null && this.cdk)
                {
                    this.epe.QN();
                }
                this.ijj = null;
                if (this.iiy.Length > 0)
                {
                    await this.bm(this.A[0], this.iiy);
                }
            }
            catch (System.Exception ex)
            {
                System.Exception imi = ex;
                // The close error is both reported through FireError and thrown, each with code
                // 679.
                this.FireError(679, "Error closing file: " + Jqo.B(imi));
                throw new Jqo(679, "Error closing file: " + Jqo.B(imi));
            }
            this.iio = true;
            // iio defaults to true, and callback d may change it through the array.
            bool[] array = new bool[1] { this.iio };
            this.d(1, this.A[0], this.Q.L(), this.Q.ca(this.iis), this.Q.C(), this.Q.E(), this.ijy.j(), this.ijy.D(), this.iji, this.Q.D(), array);
            this.iio = array[0];
            // bO runs only when Q.JM() holds and the file's destination equals ijw.D().
            if (this.Q.JM() && this.Q.C().Equals(this.ijw.D()))
            {
                this.bO(this.A[0], this.Q.Jb());
            }
            // The completion flags are set and Jq.r is called only after the callbacks run.
            this.iig = true;
            this.OFd = false;
            Jq.r(this.biz);
        }
    }
}
