/*
 * Dispatches received session packets by their first byte, ihv[0], and runs the loop that keeps
 * reading them until an exchange ends. Ef calls bN(80, false), reads a packet with EB, then passes
 * it to EL for code 72 or to EX for any other code. EL repeats rounds that call bT while OFd stays
 * set, and the iig flag decides whether another round follows. EX and Ef call each other for codes
 * 69 and 78, so those handlers go on to read and dispatch the next packet. Code 74 runs a
 * challenge-response check using an encrypted envelope.
 */
using System;
using System.Threading.Tasks;
using nsoftware.IPWorksEDI;

namespace alviVia {
    internal sealed partial class AsyncOftpClientEngine : Sz {
        /// <summary>
        /// Passes the item to JMd.t with ika; any exception becomes error 690, thrown as a Jqo when
        /// iin is set, otherwise reported through FireError so the task still completes normally.
        /// </summary>
        public async Task a(No item) {
            try {
                await JMd.t(item, ika);
            } catch (Exception ex) {
                string message = Jqo.B(ex);
                if (iin) throw new Jqo(690, message);
                FireError(690, message);
            }
        }

        internal async Task Ef() {
            await bN(80, false);
            await EB();
            if (ihv[0] == 72) {
                await EL();
            } else {
                await EX();
            }
        }

        /// <summary>
        /// When OE() holds, the message is returned unchanged; otherwise k processes it with an
        /// empty string and false.
        /// </summary>
        public async Task<JaJ> a(JaJ message) {
            if (OE()) {
                return message;
            }
            return await k(message, "", false);
        }

        internal async Task EL() {
            bool first = true;
            while (true) {
                // OFd keeps the bT loop below running and also makes EX send code 72 to OS instead
                // of re-entering EL; iig must be set during the round for another round to start.
                OFd = true;
                iig = false;
                if (first) {
                    await EX();
                    first = false;
                } else {
                    await JK(20);
                }
                while (OFd) {
                    await bT();
                }
                if (!iig) {
                    break;
                }
                // After a round that set iig, Ja(52) runs. With iio set, JK(21) and a fresh read
                // follow, and code 82 ends the loop. Without iio, an 82 or 70 already in ihv ends
                // it.
                await Ja(52);
                if (iio) {
                    ijy.dY(Q);
                    await JK(21);
                    await EB();
                    if (ihv[0] == 82) {
                        break;
                    }
                } else if (ihv[0] == 82 || ihv[0] == 70) {
                    break;
                }
            }
        }

        internal async Task EX()
        {
            switch (ihv[0]) {
                case 50:
                    OM();
                    break;
                case 51:
                    OV();
                    break;
                case 52:
                    await OH();
                    break;
                case 53:
                    // Oc runs only when Ay() holds, preceded by bN(70, false) when iik is set; Og
                    // runs in every case.
                    if (Ay()) {
                        if (iik) {
                            await bN(70, false);
                        }
                        await Oc();
                    }
                    Og();
                    break;
                case 65:
                    await Ot();
                    break;
                case 69:
                    // After OU, Ef reads and dispatches the next packet, so chained packets
                    // recurse through EX and Ef.
                    await OU();
                    await Ef();
                    break;
                case 70:
                    await Oc();
                    Oi();
                    break;
                case 72:
                    // The OFd check stops recursion: EL's first round calls EX with OFd true, so
                    // code 72 then goes to OS.
                    if (!iik && !OFd) {
                        await EL();
                    } else {
                        await OS();
                    }
                    break;
                case 74: {
                    // The 20 bytes filled by dL.rr are encrypted for ijr; the peer must return
                    // them in bytes 1 to 20 of a code-83 reply.
                    byte[] challenge = new byte[20];
                    dL.rr(challenge);
                    AsyncSmimeEngine envelope = new AsyncSmimeEngine(new JMB(this), new object());
                    envelope.Uw(false);
                    await envelope.U("IncludeHeaders=false");
                    await envelope.U("IncludeInternalHeaders=false");
                    envelope.UF(challenge);
                    envelope.Gn().Add(ijr);
                    // iib 0 picks 3DES and 1 picks AESCBC256; any other value leaves the
                    // envelope's algorithm unchanged.
                    switch (iib) {
                        case 0:
                            envelope.Ub("3DES");
                            break;
                        case 1:
                            envelope.Ub("AESCBC256");
                            break;
                    }
                    await envelope.B();
                    byte[] encrypted = envelope.wz();
                    JBr packet = new JBr(true);
                    packet.L("A");
                    // The length is written high byte first: 300 bytes give 1 then 44.
                    packet.n(encrypted.Length >> 8 & 255);
                    packet.n(encrypted.Length & 255);
                    packet.w(encrypted);
                    packet.B();
                    await JX(packet.Y());
                    await EB();
                    // A code-70 reply goes to Oi instead of failing; any reply code other than 70
                    // or 83 throws error 671.
                    if (ihv[0] == 70) {
                        Oi();
                    } else {
                        if (ihv[0] != 83) {
                            throw new Jqo(671, "Authentication failed: Incorrect response packet type (" + JMg.aM(ihv[0]) + ").");
                        }
                        byte[] response = JqY.S(ihv, 1, 20);
                        if (!Jqz.u(response, challenge)) {
                            throw new Jqo(671, "Authentication failed: Incorrect response data, possible incorrect session authentication certificate.");
                        }
                    }
                    break;
                }
                case 78:
                    await Ok();
                    await Ef();
                    break;
                case 88:
                    await OD();
                    break;
            }
        }
    }
}
