/*
 * Parses FTP reply and listing text into typed values and routes session events to a listener. M
 * reads one listing line through MLSD-style facts or a chain of matchers and hands the result to
 * G, which stores it in dml and reports it to dmj. hS turns a compact timestamp into local time, X
 * builds a name from ((Md)this).C() plus a port taken from a passive-mode reply, and j chooses
 * between the host and a reported IPv4 address. The transfer and listing events go through one
 * shared rule: when c is set, bvu is non-null and Jq.Y() differs from bvu, the event is handed to
 * dmk and EZ waits; otherwise it goes to dmj. Most public methods only start a nested
 * IAsyncStateMachine and return its builder's task, and each nested machine shown awaits one call
 * and completes its builder with that result or exception.
 */
using System;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

#nullable disable
namespace alviVia
{
    internal sealed partial class AsyncFtpSession : Sz
    {
        #region Private Methods
        /// <summary>
        /// Expects the digits YYYYMMDDhhmmss, optionally followed by a dot and a fraction. The
        /// fraction becomes the millisecond argument, the fields are read at fixed offsets, and the
        /// value is converted to local time before NC.g formats it with field d.
        /// </summary>
        private string hS(string s)
        {
            // Stays 0 when there is no fraction or when reading the fraction fails. The DateTime
            // constructor accepts only 0 to 999 here.
            int num = 0;
            int index = s.IndexOf('.');
            // Requires index > 0, so a dot in the first position is not treated as a fraction
            // separator. That dot stays in s and reaches the digit parsing below.
            if (index > 0)
            {
                string s2 = JqY.KW(s, index + 1);
                // A fraction that cannot be read is dropped without an error, and the timestamp is
                // still built with 0 milliseconds.
                try
                {
                    num = (int)JqY.Ud(s2);
                }
                catch (Exception)
                {
                }

                // Cuts s back to the part before the dot. This is required because Substring(12)
                // below takes everything from offset 12 onward, and a leftover fraction would make
                // int.Parse fail on the seconds.
                s = JqY.UO(s, 0, index);
            }

            // Offsets 0–3 give the year, 4–5 the month, 6–7 the day, 8–9 the hour, 10–11 the
            // minute and 12 onward the second. A string shorter than 13 characters, or one holding
            // non-digits, throws from Substring or int.Parse, and nothing here catches it.
            var dateTime = new DateTime(
                int.Parse(s.Substring(0, 4)), int.Parse(s.Substring(4, 2)), int.Parse(s.Substring(6, 2)),
                int.Parse(s.Substring(8, 2)), int.Parse(s.Substring(10, 2)), int.Parse(s.Substring(12)), num);
            // The constructed DateTime has Kind Unspecified, which ToLocalTime treats as UTC. The
            // parsed fields are therefore read as UTC and shifted to the machine's zone.
            return NC.g(dateTime.ToLocalTime(), this.d);
        }
        #endregion

        #region Internal Methods
        /// <summary>
        /// Every async starter in this class follows the same steps: create the builder, store this
        /// session and any argument in the machine, set the state to -1, call Start, and return
        /// builder.Task. The work itself is done in the machine's MoveNext.
        /// </summary>
        [global::System.Runtime.CompilerServices.AsyncStateMachineAttribute(typeof(KZ))]
        public Task<string> Ei()
        {
            var stateMachine = new KZ();
            stateMachine.W = global::System.Runtime.CompilerServices.AsyncTaskMethodBuilder<string>.Create();
            stateMachine.j = this;
            // The state -1 marks a machine that has not yet suspended. MoveNext branches on this
            // value, and the machines below use 0 for a pending await and -2 for done.
            stateMachine.v = -1;
            // Start runs MoveNext synchronously on the calling thread until the first await that
            // is not already complete, so a fast path can finish before Task is returned.
            stateMachine.W.Start(ref stateMachine);
            return stateMachine.W.Task;
        }

        /// <summary>
        /// Returns a string result through the Yh machine. The session is stored in the machine's k
        /// field.
        /// </summary>
        [global::System.Runtime.CompilerServices.AsyncStateMachineAttribute(typeof(Yh))]
        public Task<string> Eg()
        {
            var stateMachine = new Yh();
            stateMachine.doe = global::System.Runtime.CompilerServices.AsyncTaskMethodBuilder<string>.Create();
            stateMachine.k = this;
            stateMachine.P = -1;
            stateMachine.doe.Start(ref stateMachine);
            return stateMachine.doe.Task;
        }

        /// <summary>
        /// Returns a long result through the Yg machine. The de machine below awaits this method
        /// and passes its value on unchanged.
        /// </summary>
        [global::System.Runtime.CompilerServices.AsyncStateMachineAttribute(typeof(Yg))]
        public Task<long> EB()
        {
            var stateMachine = new Yg();
            stateMachine.b = global::System.Runtime.CompilerServices.AsyncTaskMethodBuilder<long>.Create();
            stateMachine.M = this;
            stateMachine.A = -1;
            stateMachine.b.Start(ref stateMachine);
            return stateMachine.b.Task;
        }

        /// <summary>
        /// Returns a long result through the Yp machine. The session is stored in the machine's a
        /// field.
        /// </summary>
        [global::System.Runtime.CompilerServices.AsyncStateMachineAttribute(typeof(Yp))]
        public Task<long> EX()
        {
            var stateMachine = new Yp();
            stateMachine.W = global::System.Runtime.CompilerServices.AsyncTaskMethodBuilder<long>.Create();
            stateMachine.a = this;
            stateMachine.A = -1;
            stateMachine.W.Start(ref stateMachine);
            return stateMachine.W.Task;
        }

        /// <summary>
        /// Plain setter for dll, read back by Ef. No check or side effect happens.
        /// </summary>
        public void hj(bool value)
        {
            this.dll = value;
        }

        public bool Ef()
        {
            return this.dll;
        }

        /// <summary>
        /// The argument is copied into the YV machine's J field before Start, so it is already in
        /// place when MoveNext first runs.
        /// </summary>
        [global::System.Runtime.CompilerServices.AsyncStateMachineAttribute(typeof(YV))]
        public Task ha(int value)
        {
            var stateMachine = new YV();
            stateMachine.dog = global::System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
            stateMachine.doh = this;
            stateMachine.J = value;
            stateMachine.v = -1;
            stateMachine.dog.Start(ref stateMachine);
            return stateMachine.dog.Task;
        }

        /// <summary>
        /// Returns the session's own J field directly, without awaiting anything.
        /// </summary>
        public int EL()
        {
            return this.J;
        }

        /// <summary>
        /// The flag is passed to the YX machine as v, and the session is passed as W.
        /// </summary>
        [global::System.Runtime.CompilerServices.AsyncStateMachineAttribute(typeof(YX))]
        public Task hK(bool value)
        {
            var stateMachine = new YX();
            stateMachine.doi = global::System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
            stateMachine.W = this;
            stateMachine.v = value;
            stateMachine.A = -1;
            stateMachine.doi.Start(ref stateMachine);
            return stateMachine.doi.Task;
        }

        /// <summary>
        /// Reads dmo synchronously.
        /// </summary>
        public bool EA()
        {
            return this.dmo;
        }

        /// <summary>
        /// Starts the jx machine with the argument in G. En below reads dmp directly.
        /// </summary>
        [global::System.Runtime.CompilerServices.AsyncStateMachineAttribute(typeof(jx))]
        public Task hl(int value)
        {
            var stateMachine = new jx();
            stateMachine.t = global::System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
            stateMachine.doj = this;
            stateMachine.G = value;
            stateMachine.M = -1;
            stateMachine.t.Start(ref stateMachine);
            return stateMachine.t.Task;
        }

        public int En()
        {
            return this.dmp;
        }

        /// <summary>
        /// Returns dlh. After any call to hr it holds at least one character.
        /// </summary>
        public string Er()
        {
            return this.dlh;
        }

        public void hr(string value)
        {
            // Null and empty input both collapse to "0". For example, hr("") and hr(null) both
            // leave dlh as "0", while hr("7") stores "7".
            this.dlh = value != null && value.Length > 0 ? value : "0";
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Derives p from a passive-mode reply and passes Y.t a name made from ((Md)this).C() with
        /// "_", p, "_" and Jod.S() inserted. With request true it reads the '|'-separated reply
        /// form; otherwise it reads the comma-separated one. Any reply too short or holding
        /// non-numeric fields ends the call quietly, and Y.t is not called.
        /// </summary>
        private void X(int p, string s, bool request)
        {
            // Nothing is produced when C() yields an empty string.
            if (((Md)this).C().Length <= 0)
            {
                return;
            }

            // When JqY.bL(s) is true the reply is not parsed, and the caller's p is used as given.
            if (!JqY.bL(s))
            {
                if (request)
                {
                    var str = JqY.k(s, "|", true, true);
                    // Fewer than four '|'-separated fields means no port field, so the call stops.
                    if (str.Length < 4)
                    {
                        return;
                    }

                    try
                    {
                        // The fourth field, index 3, becomes p and replaces the incoming value.
                        p = int.Parse(str[3]);
                    }
                    catch (FormatException)
                    {
                        return;
                    }
                }
                else
                {
                    var str2 = JqY.F(s, ",", true);
                    // Six fields are needed because indexes 4 and 5 are read below.
                    if (str2.Length < 6)
                    {
                        return;
                    }

                    try
                    {
                        // Combines the fields as p = p*256 + f4 and then p = p*256 + f5. Starting
                        // from p = 0 with fields "19" and "137", p becomes 19 and then 19*256 +
                        // 137 = 4901. A nonzero p on entry is shifted left with them, so p must be
                        // 0 for the two fields alone to decide the result.
                        for (int i = 0; i < 2; i++)
                        {
                            p *= 256;
                            p += int.Parse(str2[4 + i]);
                        }
                    }
                    catch (FormatException)
                    {
                        return;
                    }
                }
            }

            // The last dot decides where the port and Jod.S() are inserted. A dot at position 0,
            // or no dot, takes the append branch instead.
            int num2 = ((Md)this).C().LastIndexOf(".", StringComparison.Ordinal);
            if (num2 > 0)
            {
                // The text from JqY.UO(C(), 0, num2) comes first, then "_", p, "_" and Jod.S(),
                // then JqY.KW(C(), num2).
                this.Y.t(JqY.UO(((Md)this).C(), 0, num2) + "_" + p + "_" + Jod.S() + JqY.KW(((Md)this).C(), num2));
            }
            else
            {
                // Without a usable dot the pieces go at the end: C(), "_", p, "_" and Jod.S().
                this.Y.t(((Md)this).C() + "_" + p + "_" + Jod.S());
            }
        }

        [global::System.Runtime.CompilerServices.AsyncStateMachineAttribute(typeof(YU))]
        private Task Eq()
        {
            var stateMachine = new YU();
            stateMachine.j = global::System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
            stateMachine.W = this;
            stateMachine.d = -1;
            stateMachine.j.Start(ref stateMachine);
            return stateMachine.j.Task;
        }

        /// <summary>
        /// Overrides the base cT. The base version is still reachable through hx below.
        /// </summary>
        [global::System.Runtime.CompilerServices.AsyncStateMachineAttribute(typeof(YR))]
        internal override Task cT(int v)
        {
            var stateMachine = new YR();
            stateMachine.b = global::System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
            stateMachine.k = this;
            stateMachine.d = v;
            stateMachine.j = -1;
            stateMachine.b.Start(ref stateMachine);
            return stateMachine.b.Task;
        }

        /// <summary>
        /// Blocks the caller until dmk.o() returns true, calling Jor.B(Jq.I(biz, 20)) between
        /// checks and Jq.r(biz) before and after the loop. The event methods below call this right
        /// after queuing work on dmk, so they do not return until dmk reports completion.
        /// </summary>
        private void EZ()
        {
            Jq.r(this.biz);
            while (!this.dmk.o())
            {
                Jor.B(Jq.I(this.biz, 20));
            }
            Jq.r(this.biz);
        }

        /// <summary>
        /// Returns host when address lies in 10.x, 172.16–172.31 or 192.168.x, and returns address
        /// otherwise. A reported private-range address is thus replaced by the host name already in
        /// use, while a public one is kept.
        /// </summary>
        private string j(string host, string address)
        {
            // Equal strings skip the octet parsing altogether.
            if (host.Equals(address))
            {
                return host;
            }

            // address needs at least two dot-separated parts, because octets[0] and octets[1] are
            // read without a length check.
            string[] octets = JqY.F(address, ".", true);
            int first = JqY.US(octets[0]);
            int second = JqY.US(octets[1]);
            // Only the first two octets decide the result. For example, 172 with 20 counts as
            // private and returns host, 172 with 32 does not and returns address, and 10 with any
            // second octet is private.
            bool isPrivate = first == 10
                || (first == 172 && second > 15 && second < 32)
                || (first == 192 && second == 168);
            return isPrivate ? host : address;
        }
        #endregion

        /// <summary>
        /// Fixes cex at 3 each time bh runs.
        /// </summary>
        internal override void bh()
        {
            this.cex = 3;
        }

        [global::System.Runtime.CompilerServices.AsyncStateMachineAttribute(typeof(Yq))]
        private Task OW()
        {
            var stateMachine = new Yq();
            stateMachine.M = global::System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
            stateMachine.h = this;
            stateMachine.e = -1;
            stateMachine.M.Start(ref stateMachine);
            return stateMachine.M.Task;
        }

        [global::System.Runtime.CompilerServices.AsyncStateMachineAttribute(typeof(Yf))]
        private Task OE()
        {
            var stateMachine = new Yf();
            stateMachine.W = global::System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
            stateMachine.I = this;
            stateMachine.M = -1;
            stateMachine.W.Start(ref stateMachine);
            return stateMachine.W.Task;
        }

        /// <summary>
        /// Overrides r. Its flag goes to the Yn machine as M, and the base r stays reachable
        /// through hM.
        /// </summary>
        [global::System.Runtime.CompilerServices.AsyncStateMachineAttribute(typeof(Yn))]
        public override Task r(bool value)
        {
            var stateMachine = new Yn();
            stateMachine.W = global::System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
            stateMachine.R = this;
            stateMachine.M = value;
            stateMachine.h = -1;
            stateMachine.W.Start(ref stateMachine);
            return stateMachine.W.Task;
        }

        /// <summary>
        /// The string is handed to the YL machine as v.
        /// </summary>
        [global::System.Runtime.CompilerServices.AsyncStateMachineAttribute(typeof(YL))]
        public Task hQ(string s)
        {
            var stateMachine = new YL();
            stateMachine.X = global::System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
            stateMachine.a = this;
            stateMachine.v = s;
            stateMachine.j = -1;
            stateMachine.X.Start(ref stateMachine);
            return stateMachine.X.Task;
        }

        /// <summary>
        /// Overrides cd. The base cd stays reachable through OP.
        /// </summary>
        [global::System.Runtime.CompilerServices.AsyncStateMachineAttribute(typeof(jy))]
        internal override Task cd()
        {
            var stateMachine = new jy();
            stateMachine.b = global::System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
            stateMachine.v = this;
            stateMachine.W = -1;
            stateMachine.b.Start(ref stateMachine);
            return stateMachine.b.Task;
        }

        public bool OO()
        {
            // True only when dlg is exactly zero.
            return this.dlg == 0;
        }

        [global::System.Runtime.CompilerServices.AsyncStateMachineAttribute(typeof(Ya))]
        public Task hF(int value)
        {
            var stateMachine = new Ya();
            stateMachine.dow = global::System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
            stateMachine.v = this;
            stateMachine.Q = value;
            stateMachine.G = -1;
            stateMachine.dow.Start(ref stateMachine);
            return stateMachine.dow.Task;
        }

        /// <summary>
        /// Private starter used by dY, dO, dW and di, each passing its own fixed code (24, 1, 12
        /// and 6).
        /// </summary>
        [global::System.Runtime.CompilerServices.AsyncStateMachineAttribute(typeof(Yb))]
        private Task hy(int v)
        {
            var stateMachine = new Yb();
            stateMachine.a = global::System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
            stateMachine.v = this;
            stateMachine.R = v;
            stateMachine.Y = -1;
            stateMachine.a.Start(ref stateMachine);
            return stateMachine.a.Task;
        }

        /// <summary>
        /// Exposes the collection that G fills with Kv entries. The number of entries is capped by
        /// dlz.
        /// </summary>
        public Joi Oy()
        {
            return this.dml;
        }

        public void M(string s, int requestType)
        {
            // A line that starts with any prefix in dli is ignored. Both sides are lowercased with
            // the invariant culture, so the comparison ignores case.
            for (int i = 0; i < this.dli.Length; i++)
            {
                if (s.ToLower(CultureInfo.InvariantCulture).StartsWith(this.dli[i].ToLower(CultureInfo.InvariantCulture), StringComparison.Ordinal))
                {
                    return;
                }
            }

            try
            {
                // Lines starting with "total" are skipped only when iR is set. Otherwise they go
                // through the matchers like any other line.
                if (s.ToLower(CultureInfo.InvariantCulture).StartsWith("total", StringComparison.Ordinal) && this.iR)
                {
                    return;
                }

                string name = "";
                string modified = "";
                long size = 0L;
                bool isDir = false;
                Jqv jqv = null;
                // Name-only listing: every field except name keeps its default of false, 0 or "".
                if (requestType == 4)
                {
                    name = s;
                }
                else if (requestType == 6)
                {
                    string text = s;
                    int num;
                    // Each pass splits off the text before the next ';' as one fact. The loop
                    // stops when no ';' remains or the rest begins with a space, and the name is
                    // then taken from JqY.KW(text, 1). For "type=dir;size=0; docs" three passes
                    // handle "type=dir", "size=0" and then " docs".
                    do
                    {
                        num = text.IndexOf(";", StringComparison.Ordinal);
                        // The space check comes before splitting, so a name containing ';' is not
                        // cut into facts once the separator space has been reached.
                        if (num < 0 || text[0] == ' ')
                        {
                            name = JqY.KW(text, 1);
                            break;
                        }

                        string text2 = JqY.UO(text, 0, num);
                        text = JqY.KW(text, num + 1);
                        // A fact without '=', or one starting with '=', is skipped.
                        int num2 = text2.IndexOf("=", StringComparison.Ordinal);
                        if (num2 > 0)
                        {
                            string text3 = JqY.UO(text2, 0, num2);
                            string text4 = JqY.KW(text2, num2 + 1);
                            // Keys and values are lowercased, so "Type=Dir" sets isDir. The modify
                            // value is stored lowercased as well.
                            text3 = text3.ToLower(CultureInfo.InvariantCulture);
                            text4 = text4.ToLower(CultureInfo.InvariantCulture);
                            if (text3.Equals("type"))
                            {
                                isDir = text4.Equals("dir");
                            }
                            else if (text3.Equals("modify"))
                            {
                                modified = text4;
                            }
                            else if (text3.Equals("size"))
                            {
                                // A non-numeric size throws here, and the outer catch then reports
                                // the raw line instead.
                                size = long.Parse(text4);
                            }
                        }
                    }
                    while (num >= 0);
                }
                else if (this.dmb != null && (jqv = this.dmb.P(s)).j())
                {
                    // A column index of -1 means this matcher leaves that field out, and it keeps
                    // its default.
                    if (this.dmf != -1)
                    {
                        // isDir is true only when the column text equals dmg exactly.
                        isDir = jqv.n(this.dmf).Equals(this.dmg);
                    }

                    if (this.dmc != -1)
                    {
                        string text5 = jqv.n(this.dmc);
                        if (text5 != null && text5.Length > 0)
                        {
                            // A null or empty size column leaves size at 0. Other text goes
                            // through Jqa.F(text5, ",", "") before long.Parse.
                            size = long.Parse(Jqa.F(text5, ",", ""));
                        }
                    }

                    if (this.dmd != -1)
                    {
                        modified = jqv.n(this.dmd);
                    }

                    if (this.dme != -1)
                    {
                        name = jqv.n(this.dme);
                    }
                }
                else if (this.h != null)
                {
                    // h is given the line with R first and then asked for each field. This branch
                    // runs only when dmb is null or did not match.
                    this.h.R(s);
                    isDir = this.h.w();
                    size = this.h.n();
                    modified = this.h.C();
                    name = this.h.j();
                }
                else if ((jqv = this.dmh.P(s)).j())
                {
                    // Group 1 decides the type through JqY.KQ against "d", and groups 2, 3 and 4
                    // give size, modified text and name.
                    isDir = JqY.KQ(jqv.n(1), "d");
                    size = long.Parse(jqv.n(2));
                    modified = jqv.n(3);
                    name = jqv.n(4);
                }
                else if ((jqv = this.dmi.P(s)).j())
                {
                    modified = jqv.n(1);
                    // Group 2 is tested against "<DIR>" with JqY.KQ. Size is parsed from that same
                    // group only when it is not a directory, so a directory keeps size 0.
                    isDir = JqY.KQ(jqv.n(2), "<DIR>");
                    if (!isDir)
                    {
                        size = long.Parse(Jqa.F(jqv.n(2), ",", ""));
                    }

                    name = jqv.n(3);
                }
                else if ((jqv = this.I.P(s)).j())
                {
                    // This matcher never marks a directory. Size comes from group 1 only when that
                    // group is non-empty.
                    name = jqv.n(3);
                    string text6 = jqv.n(1);
                    if (text6 != null && text6.Length > 0)
                    {
                        size = long.Parse(Jqa.F(text6, ",", ""));
                    }

                    modified = jqv.n(2);
                    isDir = false;
                }

                // When ii is set, entries for which JoM.B(name, o, true) is false are dropped
                // before G is called.
                if (this.ii && !JoM.B(name, this.o, true))
                {
                    return;
                }

                this.G(s, name, isDir, size, modified);
            }
            catch (Exception)
            {
                // Any failure in parsing still reports the line, with the raw text as the name,
                // false for the type, 0 for the size and "" for the modified text.
                this.G(s, s, false, 0L, "");
            }
        }

        /// <summary>
        /// Only s, i and s2 are passed to dmj. s3 is not used, and nothing happens when dmj is
        /// null.
        /// </summary>
        public override void W(string s, int i, string s2, string s3)
        {
            if (this.dmj != null)
            {
                this.dmj.FireConnectionStatus(s, i, s2);
            }
        }

        public override void FireStartTransfer(int direction)
        {
            // Same routing as x, FireEndTransfer and G: when this test holds, the event goes to
            // dmk and EZ blocks until dmk.o() is true. Otherwise it goes straight to dmj if one is
            // set.
            if (this.c && this.bvu != null && Jq.Y() != this.bvu)
            {
                this.dmk.g(direction);
                this.EZ();
            }
            else if (this.dmj != null)
            {
                this.dmj.FireStartTransfer(direction);
            }
        }

        public override void x(int direction, long progress, byte[] text)
        {
            if (this.c && this.bvu != null && Jq.Y() != this.bvu)
            {
                this.dmk.n(direction, progress, text);
                this.EZ();
            }
            else if (this.dmj != null)
            {
                // When dmm is set, eph[direction].n(progress) supplies the extra argument;
                // otherwise 0 is passed.
                this.dmj.FireTransfer(direction, progress, this.dmm ? this.eph[direction].n(progress) : 0, text);
            }
        }

        public override void FireEndTransfer(int direction)
        {
            if (this.c && this.bvu != null && Jq.Y() != this.bvu)
            {
                this.dmk.L(direction);
                this.EZ();
            }
            else if (this.dmj != null)
            {
                this.dmj.FireEndTransfer(direction);
            }
        }

        /// <summary>
        /// Errors skip the dmk routing and go directly to dmj whenever one is set.
        /// </summary>
        public override void FireError(int error, string message)
        {
            if (this.dmj != null)
            {
                this.dmj.FireError(error, message);
            }
        }

        /// <summary>
        /// Like FireError, this always calls dmj directly and never hands off to dmk.
        /// </summary>
        public override void FirePITrail(int direction, string message)
        {
            if (this.dmj != null)
            {
                this.dmj.FirePITrail(direction, message);
            }
        }

        /// <summary>
        /// Single sink for parsed listing entries. It either queues the entry on dmk and waits
        /// through EZ, or stores it in dml subject to dlz and then reports it to dmj.
        /// </summary>
        public void G(string entry, string name, bool isDir, long size, string modified)
        {
            if (this.c && this.bvu != null && Jq.Y() != this.bvu)
            {
                this.dmk.E(entry, name, isDir, size, modified);
                this.EZ();
            }
            else
            {
                // A dlz of -1 stores every entry, a positive dlz stores up to that many, and 0
                // stores none. For example, with dlz = 2 the third entry is not stored but is
                // still reported to dmj below.
                if (this.dlz == -1 || (this.dlz > 0 && this.dml.Count < this.dlz))
                {
                    var kv = new Kv(entry, name, isDir, false, size, modified);
                    this.dml.Add(kv);
                }

                // The listener is called whether or not the entry was stored in dml.
                if (this.dmj != null)
                {
                    this.dmj.FireDirList(entry, name, isDir, size, modified);
                }
            }
        }

        /// <summary>
        /// These four wrappers give access to the base U, cT, r and cd, which the overrides in this
        /// class hide. Code outside the override bodies, such as the nested state machines, can
        /// reach the base versions through them.
        /// </summary>
        private Task<string> hO(Jqu value) => base.U(value);

        private Task hx(int value) => base.cT(value);

        private Task hM(bool value) => base.r(value);

        private Task OP() => base.cd();

        /// <summary>
        /// Copies X into W.R, then awaits W.U("GracefullyShutDownSSL=true") only when X is true.
        /// That awaited string is discarded. The field b holds -1 while running, 0 while suspended
        /// on the await, and -2 once the builder has been completed.
        /// </summary>
        private sealed class dS : IAsyncStateMachine
        {
            public int b;
            public AsyncTaskMethodBuilder x;
            public bool X;
            public AsyncFtpSession W;
            private TaskAwaiter<string> y;

            void IAsyncStateMachine.MoveNext()
            {
                int num = this.b;
                try
                {
                    TaskAwaiter<string> awaiter;
                    if (num != 0)
                    {
                        // The flag is stored before the await, so W.R is updated even when X is
                        // false and nothing is awaited.
                        this.W.R = this.X;
                        if (this.X)
                        {
                            awaiter = this.W.U("GracefullyShutDownSSL=true").GetAwaiter();
                            if (!awaiter.IsCompleted)
                            {
                                // Saving state 0 and the awaiter lets the next MoveNext take the
                                // resume branch. The method returns at once and leaves the builder
                                // to schedule the continuation.
                                num = this.b = 0;
                                this.y = awaiter;
                                dS stateMachine = this;
                                this.x.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);
                                return;
                            }

                            awaiter.GetResult();
                        }
                    }
                    else
                    {
                        awaiter = this.y;
                        // Resetting the stored awaiter releases its reference before the result is
                        // read. Any exception from GetResult goes to the catch below.
                        this.y = default(TaskAwaiter<string>);
                        num = this.b = -1;
                        awaiter.GetResult();
                    }
                }
                catch (Exception exception)
                {
                    // Marking -2 before SetException keeps a later MoveNext from running the body
                    // again, and the task faults with the thrown exception.
                    this.b = -2;
                    this.x.SetException(exception);
                    return;
                }

                this.b = -2;
                this.x.SetResult();
            }

            void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
            {
            }
        }

        /// <summary>
        /// Awaits dmu.hU(G) once and completes with no value. A failure from hU faults this
        /// machine's task.
        /// </summary>
        private sealed class da : IAsyncStateMachine
        {
            public int n;
            public AsyncTaskMethodBuilder v;
            public string G;
            public AsyncFtpSession dmu;
            private TaskAwaiter dmv;

            void IAsyncStateMachine.MoveNext()
            {
                int num = this.n;
                try
                {
                    TaskAwaiter awaiter;
                    if (num != 0)
                    {
                        // G is read at the first step, so hU sees the string the starter stored.
                        awaiter = this.dmu.hU(this.G).GetAwaiter();
                        if (!awaiter.IsCompleted)
                        {
                            num = this.n = 0;
                            this.dmv = awaiter;
                            da stateMachine = this;
                            this.v.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);
                            return;
                        }
                    }
                    else
                    {
                        awaiter = this.dmv;
                        this.dmv = default(TaskAwaiter);
                        num = this.n = -1;
                    }

                    awaiter.GetResult();
                }
                catch (Exception exception)
                {
                    this.n = -2;
                    this.v.SetException(exception);
                    return;
                }

                this.n = -2;
                this.v.SetResult();
            }

            void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
            {
            }
        }

        /// <summary>
        /// Awaits a.EU() and completes with the string it returns, which is kept in s before
        /// SetResult.
        /// </summary>
        private sealed class db : IAsyncStateMachine
        {
            public int b;
            public AsyncTaskMethodBuilder<string> v;
            public AsyncFtpSession a;
            private string s;
            private TaskAwaiter<string> k;

            void IAsyncStateMachine.MoveNext()
            {
                int num = this.b;
                string result;
                try
                {
                    TaskAwaiter<string> awaiter;
                    if (num != 0)
                    {
                        awaiter = this.a.EU().GetAwaiter();
                        if (!awaiter.IsCompleted)
                        {
                            num = this.b = 0;
                            this.k = awaiter;
                            db stateMachine = this;
                            this.v.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);
                            return;
                        }
                    }
                    else
                    {
                        awaiter = this.k;
                        this.k = default(TaskAwaiter<string>);
                        num = this.b = -1;
                    }

                    this.s = awaiter.GetResult();
                    result = this.s;
                }
                catch (Exception exception)
                {
                    this.b = -2;
                    this.v.SetException(exception);
                    return;
                }

                this.b = -2;
                this.v.SetResult(result);
            }

            void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
            {
            }
        }

        /// <summary>
        /// Awaits S.ha(J). Through ha this starts a YV machine with the same J.
        /// </summary>
        private sealed class dc : IAsyncStateMachine
        {
            public int f;
            public AsyncTaskMethodBuilder U;
            public int J;
            public AsyncFtpSession S;
            private TaskAwaiter v;

            void IAsyncStateMachine.MoveNext()
            {
                int num = this.f;
                try
                {
                    TaskAwaiter awaiter;
                    if (num != 0)
                    {
                        awaiter = this.S.ha(this.J).GetAwaiter();
                        if (!awaiter.IsCompleted)
                        {
                            num = this.f = 0;
                            this.v = awaiter;
                            dc stateMachine = this;
                            this.U.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);
                            return;
                        }
                    }
                    else
                    {
                        awaiter = this.v;
                        this.v = default(TaskAwaiter);
                        num = this.f = -1;
                    }

                    awaiter.GetResult();
                }
                catch (Exception exception)
                {
                    this.f = -2;
                    this.U.SetException(exception);
                    return;
                }

                this.f = -2;
                this.U.SetResult();
            }

            void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
            {
            }
        }

        /// <summary>
        /// Awaits k.EB() and passes its long result on through dmw.
        /// </summary>
        private sealed class de : IAsyncStateMachine
        {
            public int a;
            public AsyncTaskMethodBuilder<long> s;
            public AsyncFtpSession k;
            private long dmw;
            private TaskAwaiter<long> dmx;

            void IAsyncStateMachine.MoveNext()
            {
                int num = this.a;
                long result;
                try
                {
                    TaskAwaiter<long> awaiter;
                    if (num != 0)
                    {
                        awaiter = this.k.EB().GetAwaiter();
                        if (!awaiter.IsCompleted)
                        {
                            num = this.a = 0;
                            this.dmx = awaiter;
                            de stateMachine = this;
                            this.s.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);
                            return;
                        }
                    }
                    else
                    {
                        awaiter = this.dmx;
                        this.dmx = default(TaskAwaiter<long>);
                        num = this.a = -1;
                    }

                    this.dmw = awaiter.GetResult();
                    result = this.dmw;
                }
                catch (Exception exception)
                {
                    this.a = -2;
                    this.s.SetException(exception);
                    return;
                }

                this.a = -2;
                this.s.SetResult(result);
            }

            void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
            {
            }
        }

        /// <summary>
        /// Awaits dmy.Ei() and completes with that same string.
        /// </summary>
        private sealed class dd : IAsyncStateMachine
        {
            public int a;
            public AsyncTaskMethodBuilder<string> Y;
            public AsyncFtpSession dmy;
            private string I;
            private TaskAwaiter<string> dmz;

            void IAsyncStateMachine.MoveNext()
            {
                int num = this.a;
                string result;
                try
                {
                    TaskAwaiter<string> awaiter;
                    if (num != 0)
                    {
                        awaiter = this.dmy.Ei().GetAwaiter();
                        if (!awaiter.IsCompleted)
                        {
                            num = this.a = 0;
                            this.dmz = awaiter;
                            dd stateMachine = this;
                            this.Y.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);
                            return;
                        }
                    }
                    else
                    {
                        awaiter = this.dmz;
                        this.dmz = default(TaskAwaiter<string>);
                        num = this.a = -1;
                    }

                    this.I = awaiter.GetResult();
                    result = this.I;
                }
                catch (Exception exception)
                {
                    this.a = -2;
                    this.Y.SetException(exception);
                    return;
                }

                this.a = -2;
                this.Y.SetResult(result);
            }

            void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
            {
            }
        }

        /// <summary>
        /// Awaits d.ES() and completes with its bool result, which is held in k.
        /// </summary>
        private sealed class dK : IAsyncStateMachine
        {
            public int b;
            public AsyncTaskMethodBuilder<bool> s;
            public AsyncFtpSession d;
            private bool k;
            private TaskAwaiter<bool> W;

            void IAsyncStateMachine.MoveNext()
            {
                int num = this.b;
                bool result;
                try
                {
                    TaskAwaiter<bool> awaiter;
                    if (num != 0)
                    {
                        awaiter = this.d.ES().GetAwaiter();
                        if (!awaiter.IsCompleted)
                        {
                            num = this.b = 0;
                            this.W = awaiter;
                            dK stateMachine = this;
                            this.s.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);
                            return;
                        }
                    }
                    else
                    {
                        awaiter = this.W;
                        this.W = default(TaskAwaiter<bool>);
                        num = this.b = -1;
                    }

                    this.k = awaiter.GetResult();
                    result = this.k;
                }
                catch (Exception exception)
                {
                    this.b = -2;
                    this.s.SetException(exception);
                    return;
                }

                this.b = -2;
                this.s.SetResult(result);
            }

            void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
            {
            }
        }

        /// <summary>
        /// Awaits v.hy(24). The fixed code 24 is the only input to hy.
        /// </summary>
        private sealed class dY : IAsyncStateMachine
        {
            public int A;
            public AsyncTaskMethodBuilder s;
            public AsyncFtpSession v;
            private TaskAwaiter dna;

            void IAsyncStateMachine.MoveNext()
            {
                int num = this.A;
                try
                {
                    TaskAwaiter awaiter;
                    if (num != 0)
                    {
                        awaiter = this.v.hy(24).GetAwaiter();
                        if (!awaiter.IsCompleted)
                        {
                            num = this.A = 0;
                            this.dna = awaiter;
                            dY stateMachine = this;
                            this.s.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);
                            return;
                        }
                    }
                    else
                    {
                        awaiter = this.dna;
                        this.dna = default(TaskAwaiter);
                        num = this.A = -1;
                    }

                    awaiter.GetResult();
                }
                catch (Exception exception)
                {
                    this.A = -2;
                    this.s.SetException(exception);
                    return;
                }

                this.A = -2;
                this.s.SetResult();
            }

            void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
            {
            }
        }

        /// <summary>
        /// Awaits a.hy(1) and completes with no value.
        /// </summary>
        private sealed class dO : IAsyncStateMachine
        {
            public int I;
            public AsyncTaskMethodBuilder dnb;
            public AsyncFtpSession a;
            private TaskAwaiter e;

            void IAsyncStateMachine.MoveNext()
            {
                int num = this.I;
                try
                {
                    TaskAwaiter awaiter;
                    if (num != 0)
                    {
                        awaiter = this.a.hy(1).GetAwaiter();
                        if (!awaiter.IsCompleted)
                        {
                            num = this.I = 0;
                            this.e = awaiter;
                            dO stateMachine = this;
                            this.dnb.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);
                            return;
                        }
                    }
                    else
                    {
                        awaiter = this.e;
                        this.e = default(TaskAwaiter);
                        num = this.I = -1;
                    }

                    awaiter.GetResult();
                }
                catch (Exception exception)
                {
                    this.I = -2;
                    this.dnb.SetException(exception);
                    return;
                }

                this.I = -2;
                this.dnb.SetResult();
            }

            void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
            {
            }
        }

        /// <summary>
        /// Awaits O.hy(12) and completes with no value.
        /// </summary>
        private sealed class dW : IAsyncStateMachine
        {
            public int t;
            public AsyncTaskMethodBuilder I;
            public AsyncFtpSession O;
            private TaskAwaiter dnc;

            void IAsyncStateMachine.MoveNext()
            {
                int num = this.t;
                try
                {
                    TaskAwaiter awaiter;
                    if (num != 0)
                    {
                        awaiter = this.O.hy(12).GetAwaiter();
                        if (!awaiter.IsCompleted)
                        {
                            num = this.t = 0;
                            this.dnc = awaiter;
                            dW stateMachine = this;
                            this.I.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);
                            return;
                        }
                    }
                    else
                    {
                        awaiter = this.dnc;
                        this.dnc = default(TaskAwaiter);
                        num = this.t = -1;
                    }

                    awaiter.GetResult();
                }
                catch (Exception exception)
                {
                    this.t = -2;
                    this.I.SetException(exception);
                    return;
                }

                this.t = -2;
                this.I.SetResult();
            }

            void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
            {
            }
        }

        /// <summary>
        /// Calls I.hd(B) synchronously and then awaits I.hy(6). Because hd runs inside the try, an
        /// exception from it faults the returned task instead of reaching the caller directly.
        /// </summary>
        private sealed class di : IAsyncStateMachine
        {
            public int h;
            public AsyncTaskMethodBuilder s;
            public string B;
            public AsyncFtpSession I;
            private TaskAwaiter v;

            void IAsyncStateMachine.MoveNext()
            {
                int num = this.h;
                try
                {
                    TaskAwaiter awaiter;
                    if (num != 0)
                    {
                        // hd runs before hy is called, so hy(6) only starts after hd has returned.
                        this.I.hd(this.B);
                        awaiter = this.I.hy(6).GetAwaiter();
                        if (!awaiter.IsCompleted)
                        {
                            num = this.h = 0;
                            this.v = awaiter;
                            di stateMachine = this;
                            this.s.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);
                            return;
                        }
                    }
                    else
                    {
                        awaiter = this.v;
                        this.v = default(TaskAwaiter);
                        num = this.h = -1;
                    }

                    awaiter.GetResult();
                }
                catch (Exception exception)
                {
                    this.h = -2;
                    this.s.SetException(exception);
                    return;
                }

                this.h = -2;
                this.s.SetResult();
            }

            void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
            {
            }
        }

        private sealed partial class dt : IAsyncStateMachine
        {
            public int I;
            public AsyncTaskMethodBuilder dnd;
            public AsyncFtpSession dne;
            private TaskAwaiter v;
        }
    }
}
