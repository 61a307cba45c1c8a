/*
 * Sets up an SSH connection and opens channels on it, as client or server depending on t(). d
 * clears the per-connection state, JA exchanges version strings, and Jg runs key exchange: JX
 * sends a KEXINIT, then bT is called until mcm reaches 4. cs parses the peer's KEXINIT, picks one
 * algorithm per category through B, and applies the strict key exchange policy held in wj. YV
 * sends a channel-open request, waits for confirmation or failure, and finishes a confirmed
 * channel with cb and cQ. H, bY and Yx only build the channel and its extra fields before calling
 * YV.
 */
namespace alviVia
{
    using System;
    using System.Threading.Tasks;

    internal abstract partial class AsyncSshTransport : AsyncTcpConnection
    {
        /// <summary>
        /// Must run before any traffic. Every negotiation field is cleared and mci and mce are
        /// emptied so nothing from an earlier session remains, then the version exchange has to
        /// finish before Jg sends key exchange packets.
        /// </summary>
        protected internal virtual async Task d()
        {
            mfi = false;
            // When JY.biq is true, mdg is capped at 4096, so 32768 becomes 4096 while 1024 stays
            // 1024.
            if (JY.biq == true)
            {
                if (mdg > 4096)
                {
                    mdg = 4096;
                }
            }
            mey = 0;
            mez = 0;
            s = null;
            meh = null;
            meo = null;
            meq = null;
            met = false;
            mes = false;
            meu = 0;
            mev = 0;
            mex = 0;
            mfb = JY.bil;
            mkl = JY.bil;
            mew = JY.bil;
            mfa = null;
            mfd = null;
            mfc = false;
            mfe = false;
            mek = 0;
            mel = 0;
            mem = 0;
            men = 0;
            meg = 8;
            mei = 8;
            mcy = null;
            mcz = null;
            mda = null;
            mdb = null;
            mdc = null;
            O = null;
            PFd = null;
            mdi = null;
            mdj = null;
            mdk = "";
            mdl = "";
            mdm = null;
            mdn = null;
            mdo = null;
            mcj = 0;
            mci.Clear();
            mce.Clear();
            mfy = "";
            gp = false;
            bO();
            await JA();
            await Jg();
        }

        protected internal async Task JA()
        {
            J(mcg);
            OY("Sending local version: \"" + mcg + "\".");
            await Ds(mcg);
            string version = null;
            string received = "";
            // Lines before the peer's version line are gathered into received, joined with CRLF,
            // until a line starting with "SSH-" arrives or received reaches 65536 characters. For
            // example, "Hello" followed by "SSH-2.0-x" yields "Hello\r\nSSH-2.0-x".
            while (true)
            {
                version = await DN(1024);
                received += version;
                if (version.StartsWith("SSH-", StringComparison.Ordinal) == false && received.Length < 65536)
                {
                    received += "\r\n";
                }
                else
                {
                    // Reaching the size limit also exits through this branch, so the last line
                    // read is checked by Y against mfx even if it lacks the SSH- prefix. When mcf
                    // is false the error goes to d(error) and the loop still ends with break.
                    if (AsyncSshTransport.Y(version, mfx) == false)
                    {
                        string message = "Unrecognized remote SSH version string format: " + version;
                        Jqo error = new Jqo(1002, message);
                        if (mcf == true)
                           throw error;
                        else
                           d(error);
                    }
                    break;
                }
            }
            OY("Read remote version string: \"" + version + "\".");
            // received, including any banner lines, reaches p only after the version check.
            p(received);
            QK(false);
            JD(JY.bil);
        }

        protected internal async Task JX()
        {
            OY("Preparing algorithm negotiation.");
            // ext-info-c is advertised only when t() and gd are both true. When wj is nonzero, the
            // strict-kex marker is the -c name if t() is true and the -s name otherwise.
            string kexAlgorithms = Y() + (!(((AsyncTcpConnection) this).t() && gd) ? "" : ",ext-info-c");
            if (wj != 0)
            {
                kexAlgorithms += (((AsyncTcpConnection) this).t() ? ",kex-strict-c-v00@openssh.com" : ",kex-strict-s-v00@openssh.com");
            }
            string hostKeyAlgorithms = R();
            string encryptionAlgorithms = n();
            string macAlgorithms = S();
            // Message 20 follows KEXINIT order: Uh(16) fills the slot that cs skips with UT(16),
            // then come the kex and host key lists, the cipher and MAC lists once per direction,
            // mcw joined by commas for both compression slots, two empty language lists, a false
            // first_kex_packet_follows flag and a closing field.
            Kf packet = AsyncSshTransport.Ud(20);
            packet.Uh(16);
            packet.Ur(kexAlgorithms);
            packet.Ur(hostKeyAlgorithms);
            packet.Ur(encryptionAlgorithms);
            packet.Ur(encryptionAlgorithms);
            packet.Ur(macAlgorithms);
            packet.Ur(macAlgorithms);
            packet.Ur(JqY.Kv(mcw, ","));
            packet.Ur(JqY.Kv(mcw, ","));
            packet.Ur("");
            packet.Ur("");
            packet.UO(false);
            packet.Ud(JY.bil);
            // h receives the result of F(5) before sending. mcm is reset to 0 here, and Jg waits
            // for it to reach 4.
            h(packet.F(5));
            mcm = 0;
            OY("Sending local enabled algorithm list.");
            // Records the lists as the local side; cs calls S with false for the peer's lists.
            S(true, JqY.F(kexAlgorithms, ",", true), JqY.F(hostKeyAlgorithms, ",", true), JqY.F(encryptionAlgorithms, ",", true), JqY.F(macAlgorithms, ",", true), mcw);
            await k(packet, true);
        }

        protected internal virtual async Task cs(Kf packet)
        {
            OY("Reading remote enabled algorithm list.");
            Z(packet.k());
            packet.UT(16);
            string[] kexAlgorithms = JqY.Qp(packet.Yo(), ",");
            string[] hostKeyAlgorithms = JqY.Qp(packet.Yo(), ",");
            string[] clientEncryption = JqY.Qp(packet.Yo(), ",");
            string[] serverEncryption = JqY.Qp(packet.Yo(), ",");
            string[] clientMac = JqY.Qp(packet.Yo(), ",");
            string[] serverMac = JqY.Qp(packet.Yo(), ",");
            string[] clientCompression = JqY.Qp(packet.Yo(), ",");
            string[] serverCompression = JqY.Qp(packet.Yo(), ",");
            // Only the client-direction lists are passed to S; the server-direction lists are used
            // just for the choices below.
            S(false, kexAlgorithms, hostKeyAlgorithms, clientEncryption, clientMac, clientCompression);
            gp = JqY.QZ(kexAlgorithms, "ext-info-c");
            // B picks one name per category from a local list and the peer's list, with the label
            // naming the category. Both cipher directions use the same local list, B().
            mch = B(z(), kexAlgorithms, "key exchange");
            mkm = B(JJ(), hostKeyAlgorithms, "server host key");
            mdr = B(B(), clientEncryption, "client encryption");
            mdy = B(B(), serverEncryption, "server encryption");
            // When OO holds for the chosen cipher, that direction's MAC is set to "none" and the
            // peer's MAC list is not consulted.
            if (OO(mdr) == true)
            {
                mdt = "none";
            }
            else
            {
                mdt = B(Jf(), clientMac, "client MAC");
            }
            if (OO(mdy) == true)
            {
                meb = "none";
            }
            else
            {
                meb = B(Jf(), serverMac, "server MAC");
            }
            mdx = B(mcw, clientCompression, "client compression");
            mkg = B(mcw, serverCompression, "server compression");
            // wj sets the strict kex policy: 0 skips the check, 2 rejects chacha20-poly1305 and
            // the four ETM MACs listed when the peer lacks the marker, 3 rejects any peer without
            // it, and other values only log. The peer's marker is looked up as the -s name when
            // t() is true and as the -c name otherwise.
            if (wj != 0)
            {
                gb = JqY.QZ(kexAlgorithms, ((AsyncTcpConnection) this).t() ? "kex-strict-s-v00@openssh.com" : "kex-strict-c-v00@openssh.com");
                if (gb == true)
                {
                    OY("Remote host supports strict kex.");
                }
                else
                {
                    OY("Remote host does not support strict kex.");
                    if (wj == 2)
                    {
                        // The checked cipher and MAC are the server-direction choices when t() is
                        // true and the client-direction ones otherwise.
                        string encryption = ((AsyncTcpConnection) this).t() ? mdy : mdr;
                        string mac = ((AsyncTcpConnection) this).t() ? meb : mdt;
                        if (encryption.Equals(("chacha20-poly1305@openssh.com")))
                        {
                            throw new Jqo(1001, "Remote host does not support strict kex and the selected encryption algorithm '" + encryption + "' is not allowed by the current UseStrictKeyExchange setting.");
                        }
                        if ((mac.Equals(("umac-64-etm@openssh.com"))) || (mac.Equals(("umac-128-etm@openssh.com"))) || (mac.Equals(("hmac-sha2-256-etm@openssh.com"))) || (mac.Equals(("hmac-sha2-512-etm@openssh.com"))))
                        {
                            throw new Jqo(1001, "Remote host does not support strict kex and the selected MAC algorithm '" + mac + "' is not allowed by the current UseStrictKeyExchange setting.");
                        }
                    }
                    else if (wj == 3)
                    {
                        throw new Jqo(1001, "Remote host does not support strict kex.");
                    }
                }
            }
            // The two language lists are read and dropped so that the next read returns the
            // first_kex_packet_follows flag.
            packet.Yo();
            packet.Yo();
            mco = false;
            // mco becomes true only when the peer says a guessed packet follows and its first kex
            // or host key entry differs from the negotiated one. For example, if the peer lists
            // "a,b" for kex and "b" is chosen, mco is true.
            bool firstPacketFollows = packet.n();
            if (firstPacketFollows == true)
            {
                if (!JqY.KQ(mch, kexAlgorithms[0]) || !JqY.KQ(mkm, hostKeyAlgorithms[0]))
                {
                    mco = true;
                }
            }
            OY("Algorithm negotiation complete.");
        }

        protected internal async Task Jg()
        {
            if (Ay() == false)
                throw new Jqo(1001, "Action impossible while not connected.");
            OY("Beginning key exchange.");
            await JX();
            await JQ(true);
            // JX set mcm to 0, and each bT call handles further traffic until mcm reaches 4. A
            // lost connection between calls ends the loop with error 1001.
            while (mcm != 4)
            {
                if (Ay() == false)
                {
                    string message = "Other end disconnected during key negotiation.";
                    throw new Jqo(1001, message);
                }
                await bT();
            }
        }

        protected internal async Task<JCt> H(string host, int port, string originHost, int originPort)
        {
            // EE supplies the channel. YV sends the four endpoint values only if the type from M()
            // is direct-tcpip or forwarded-tcpip.
            JCt channel = EE();
            await OpenChannelAsync(channel, host, port, originHost, originPort);
            return channel;
        }

        private async Task OpenChannelAsync(JCt channel, string host, int port, string originHost, int originPort)
        {
            // The order must match YV, which reads indexes 0 and 2 as strings and indexes 1 and 3
            // as ints.
            object[] extra = new object[] {host, port, originHost, originPort};
            await YV(channel, extra);
        }

        protected internal async Task<JCt> bY(string channelType)
        {
            // A null extra is only read by YV for direct-tcpip and forwarded-tcpip, so it passes
            // through for other types.
            return await Yx(channelType, null);
        }

        protected internal async Task<JCt> Yx(string channelType, object[] extra)
        {
            JCt channel = NW(channelType);
            await YV(channel, extra);
            return channel;
        }

        protected internal async Task YV(JCt channel, object[] extra)
        {
            if (Ay() == false)
                throw new Jqo(1001, "Action impossible while not connected.");
            string channelType = channel.M();
            // Message 90 carries the type and three int values from the channel's t, w and X,
            // followed by the endpoint fields for the two forwarding types.
            Kf request = AsyncSshTransport.Ud(90);
            request.Ur(channelType);
            request.UA(channel.t());
            request.UA(channel.w());
            request.UA(channel.X());
            if (JqY.KQ(channelType, "direct-tcpip") || (JqY.KQ(channelType, "forwarded-tcpip")))
            {
                request.Ur((string) extra[0]);
                request.UA((int) extra[1]);
                request.Ur((string) extra[2]);
                request.UA((int) extra[3]);
            }
            // Yo waits for a reply of type 91 or 92, and bF reads which one arrived.
            Kf reply = await Yo(request, new byte[] {91, 92});
            int messageType = AsyncSshTransport.bF(reply);
            switch (messageType)
            {
                case 91:
                    // Ys with false finds the channel the reply refers to. If it returns null, the
                    // reply is ignored and the method returns normally.
                    channel = await Ys(reply, false);
                    if (channel == null)
                        break;
                    // w receives values read from the confirmation, then cb and cQ run in that
                    // order.
                    channel.w(reply.YD(), reply.UL(4), reply.YD());
                    OY("Successfully opened \"" + channel.M() + "\" channel [" + channel.L() + "].");
                    await cb(channel);
                    cQ(channel);
                    break;

                case 92:
                    channel = await Ys(reply, false);
                    if (channel != null)
                    {
                        // On failure the channel is removed from mci under its L() key before
                        // error 1020 is thrown, so H and Yx never return it.
                        mci.Remove(channel.L());
                        throw new Jqo(1020, "Could not open channel.");
                    }
                    break;
            }
        }
    }
}
