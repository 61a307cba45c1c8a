/*
 * Dispatches incoming SSH transport messages by message number and drives a small state machine
 * held in mcm. The state moves from Undefined or EnableSession through KEXINIT to DataExchange,
 * and through NEWKEYS from VerifyServer to EnableSession. Channel messages are routed to the
 * channel returned by Ys and handled through the helper methods. cc returns true when it consumed
 * a message and false when it leaves the message to the caller. Ev replays the queued messages in
 * mce through cc, and EH resets the state used after delayed compression is switched on.
 */
#nullable disable
namespace alviVia;

using System;
using System.Collections;
using System.Threading.Tasks;

internal abstract partial class AsyncSshTransport : AsyncTcpConnection
{
    #region Methods

    protected internal virtual async Task<bool> cc(Kf message)
    {
        JCt channel = null;
        // Both values are reset on every message, whatever its type, before any filtering.
        mfn = Jod.S() + H() * 1000;
        mfo = 0;
        // While mfh is set, only message 20 gets through; it clears the flag and resets the state
        // to Undefined, so key exchange starts from scratch.
        if (mfh && bF(message) == 20)
        {
            mcm = MessageType.Undefined;
            mfh = false;
        }
        else if (mfh)
        {
            return false; // Ignore all messages until KEXINIT received.
        }

        switch (bF(message))
        {
            case 1:
            {
                // Disconnect
                int reasonCode = message.YD();
                string description = message.Yo();
                message.Yo();
                OY("Disconnected: [" + reasonCode.ToString() + "] " + description);
                await d(false, false);
                break;
            }

            case 2:
            case 4:
            {
                // Messages 2 and 4 are dropped without action, except when gb is set outside
                // EnableSession, where both raise the IGNORE error.
                if (gb && mcm != MessageType.EnableSession)
                {
                    throw new Jqo(1024, "Received unexpected message SSH_MSG_IGNORE.");
                }

                break;
            }

            case 7:
            {
                if (mcm != MessageType.EnableSession)
                {
                    string extInfoError = "Received unexpected message SSH_MSG_EXT_INFO.";
                    throw new Jqo(13003, extInfoError);
                }

                int extensionCount = message.YD();
                // Every name/value pair is read even when unused, so the reader stays aligned;
                // only server-sig-algs is kept, in mfy.
                for (int index = 0; index < extensionCount; index++)
                {
                    string extensionName = message.Yo();
                    string extensionValue = message.Yo();
                    if (extensionName.Equals("server-sig-algs"))
                    {
                        mfy = extensionValue;
                        // The algorithm list is logged only at level 2 or higher of mfu, one entry
                        // per line.
                        if (mfu >= 2)
                        {
                            string[] algorithms = JqY.F(mfy, ",", true);
                            YL(2, ("Reading remote enabled public key signature algorithms: \r\n        " +
                                   JqY.Kv(algorithms, ",\r\n        ")));
                        }
                    }
                }

                break;
            }

            case 20:
            {
                // A KEXINIT in EnableSession is a rekey request from the server, so JX runs before
                // cs. In Undefined, cs runs directly. Any other state means a KEXINIT arrived
                // mid-exchange and is rejected.
                if (mcm == MessageType.EnableSession)
                {
                    OY("Server requested renegotiation of SSH session keys. Beginning key exchange.");
                    await JX();
                }
                else if (mcm != MessageType.Undefined)
                {
                    string kexInitError = "Received unexpected message SSH_MSG_KEXINIT during kex exchange.";
                    throw new Jqo(13003, kexInitError);
                }

                await cs(message);
                mcm = MessageType.DataExchange;
                break;
            }

            case 21:
            {
                // NEWKEYS is only valid right after the VerifyServer step, so it cannot arrive
                // twice in one exchange.
                if (mcm != MessageType.VerifyServer)
                {
                    string newKeysError = "Received unexpected message SSH_MSG_NEWKEYS.";
                    throw new Jqo(13003, newKeysError);
                }

                p();
                if (mcn)
                {
                    await J();
                }

                OY("Key exchange complete.");
                if (mfi && mkg.Equals("zlib@openssh.com"))
                {
                    await EH();
                }

                mcm = MessageType.EnableSession;
                c = 0L;
                await Ob(2);
                // Only channels whose w() is zero or less are passed to bM; the others are left
                // alone.
                IEnumerator channelEnumerator = Jq.p(mci.Values);
                while (channelEnumerator.MoveNext())
                {
                    JCt pendingChannel = (JCt)channelEnumerator.Current;
                    if (pendingChannel.w() <= 0)
                    {
                        await bM(pendingChannel);
                    }
                }

                // Messages queued in mce are replayed only now, once the session is enabled again.
                // Ev calls back into cc, so this replay is nested inside the NEWKEYS handling.
                await Ev();
                break;
            }

            case 80:
            {
                // The value from message.Y() is taken before any field is read, so it can be
                // handed back to message.L when the request is not handled here.
                int position = message.Y();
                string requestName = message.Yo();
                bool wantReply = message.n();
                // Keepalive requests are answered here with message 82, but only when a reply is
                // asked for. Any other global request returns false for the caller.
                if (JqY.KQ(requestName, "keepalive@openssh.com"))
                {
                    if (wantReply)
                    {
                        Kf reply = Ud(82);
                        await Uh(reply);
                    }
                }
                else
                {
                    message.L(position);
                    return false;
                }

                break;
            }

            case 90:
            {
                if (!mfi)
                {
                    return false;
                }

                await NW(message);
                try
                {
                    channel = bw(mcj.ToString() ?? "");
                    // Channel setup errors of type Jqo go to d(ex) instead of propagating, and cQ
                    // is skipped when no channel was obtained.
                    if (Jp() > 0)
                    {
                        channel.C(Jp());
                        channel.S(Jod.S() + channel.P() * ((Md)this).w);
                    }
                }
                catch (Jqo ex)
                {
                    d(ex);
                }

                if (channel != null) cQ(channel);
                break;
            }

            case 93:
            {
                channel = await Ys(message, false);
                if (channel != null)
                {
                    await Yp(channel, message.YD());
                }

                break;
            }

            case 94:
            {
                if (mcm != MessageType.EnableSession)
                {
                    return false;
                }

                // Data is ignored outside EnableSession and then returns false, so it is not
                // counted as handled.
                channel = await Ys(message, true);
                if (channel != null)
                {
                    if (channel.P() > 0)
                    {
                        channel.S(Jod.S() + channel.P() * ((Md)this).w);
                    }

                    // Only the first matching branch receives the payload: S() > 0 wins over a()
                    // or D(), which win over mlf, and Q is the fallback.
                    if (channel.S() > 0)
                    {
                        await channel.M(message.YW());
                    }
                    else if (channel.a() > 0 || channel.D().Length > 0)
                    {
                        await channel.L(message.YW());
                    }
                    else if (channel.mlf)
                    {
                        await channel.Nb(message);
                    }
                    else
                    {
                        await Q(channel, message);
                    }
                }

                break;
            }

            case 95:
            {
                channel = await Ys(message, true);
                if (channel != null)
                {
                    await Qs(channel, message);
                }

                break;
            }

            case 96:
            {
                channel = await Ys(message, false);
                if (channel != null)
                {
                    OY("Reached end of data channel [" + channel.L() + "].");
                    await cW(channel);
                }

                break;
            }

            case 97:
            {
                channel = await Ys(message, false);
                if (channel != null)
                {
                    await bL(channel);
                    // The channel is removed from mci, keyed by t(), after bL and before cA, so
                    // the close callback no longer finds it registered.
                    mci.Remove(channel.t().ToString() ?? "");
                    OY("SSH channel [" + channel.L() + "] closed.");
                    await cA(channel);
                }

                break;
            }

            case 98:
            {
                channel = await Ys(message, true);
                if (channel == null)
                {
                    break;
                }

                string requestType = message.Yo();
                bool wantReply = message.n();
                // A one-element array lets Q set the accept flag from inside the call.
                bool[] accepted = new bool[1];
                bool isKeepAlive = JqY.KQ(requestType, "keepalive@openssh.com");
                // With mcq set, winadj requests only reset vFd and stay unaccepted, so a reply of
                // 100 is sent when one is requested.
                if (mcq && JqY.KQ(requestType, "winadj@putty.projects.tartarus.org"))
                {
                    vFd = 0L;
                }
                else if (isKeepAlive)
                {
                    accepted[0] = true;
                }
                else
                {
                    Q(channel, requestType, message, accepted);
                }

                // Message 99 means accepted and 100 means refused. The reply is addressed with
                // channel.B() and sent before the request is acted on.
                if (wantReply)
                {
                    Kf reply = null;
                    if (accepted[0])
                    {
                        reply = Ud(99);
                    }
                    else
                    {
                        reply = Ud(100);
                    }

                    reply.UA(channel.B());
                    await channel.Ue(reply);
                }

                // Keepalives are only acknowledged; other accepted requests reach Q a second time,
                // now without the flag, after the reply has gone out.
                if (accepted[0] && !isKeepAlive)
                {
                    Q(channel, requestType, message);
                }

                break;
            }

            default:
            {
                return false;
            }
        }

        return true;
    }

    protected internal async Task Ev()
    {
        // Messages are taken from the front, and the finally block removes each one even when cc
        // throws. Draining stops at the first message cc does not handle, unless it is number 82.
        // For example, with a queue of 94, a non-keepalive 80 and then 96, the 94 is handled, the
        // 80 is removed and ends the loop, and the 96 stays queued.
        while (mce.Count > 0)
        {
            Kf queued = (Kf)mce[0];
            try
            {
                bool handled = await cc(queued);
                if (!handled && bF(queued) != 82)
                {
                    return;
                }
            }
            finally
            {
                mce.RemoveAt(0);
            }
        }
    }

    protected internal async Task EH()
    {
        // Both buffer pairs are rebuilt at 65536 bytes with their flags cleared, so no state from
        // before compression carries over.
        mfd = new Jfq();
        mkl = new byte[65536];
        mfe = false;
        mfa = new JYg();
        mfb = new byte[65536];
        mfc = false;
        // Anything pending in mfw goes out through N before mfw.R() and JQ(true) run.
        if (mfw.D() > 0)
        {
            await N(mfw.H(), false);
            mfw.R();
        }

        await JQ(true);
    }

    #endregion
}
