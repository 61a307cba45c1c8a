/*
 * Resets the SSH transport to its defaults, sweeps channels for keep-alive and idle timeouts, and
 * routes named configuration settings to fields or channels. U first resets the base connection
 * and then sets every transport field and setting. Jd is the periodic check. It calls Jm when H()
 * is positive, and Jm sends an OpenSSH keep-alive through UA until a count limit is passed. It
 * then closes each channel whose deadline has passed. The U(Jqu) overload reads or writes one
 * setting by name and hands names it does not match to OA.
 */
using System;
using System.Collections;
using System.Threading.Tasks;

namespace alviVia
{
    internal abstract partial class AsyncSshTransport : AsyncTcpConnection
    {
        #region Async/Task<T> Functions

        /// <summary>
        /// Resets the connection settings and state to their defaults.
        /// </summary>
        public override async Task U()
        {
            // The base reset runs first, so the fields below override anything the base sets that
            // they share.
            await base.U();
            this.mce = new Joi();
            this.mcf = true;
            this.mcg = null;
            this.mch = string.Empty;
            this.mkm = string.Empty;
            this.mci = new Hashtable();
            this.mcj = 0;
            // This is the MaxWindowSize default and the next line is the MaxPacketSize default,
            // per the mapping in U(Jqu).
            this.mck = 1048576;
            this.mcl = 32768;
            this.mcm = 0;
            this.mcn = false;
            this.mco = false;
            this.vFd = 1073741824L;
            this.c = 0L;
            this.mcp = false;
            this.mcq = true;
            this.mcr = true;
            this.mcs = JCi.mlz;
            this.mct = JCi.mme;
            this.mcu = JCi.mmb;
            this.mcv = JCi.mmd;
            this.mcw = JCi.mmc;
            this.mfz = JCi.mmf;
            this.mcx = null;
            this.mcy = null;
            this.mcz = null;
            this.mda = null;
            this.O = null;
            this.mdb = null;
            this.mdc = null;
            this.mdd = null;
            this.mde = 2048;
            this.mdf = 1024;
            this.mdg = 8192;
            this.mdh = false;
            this.PFd = null;
            this.mdi = null;
            this.mdj = null;
            this.mdk = string.Empty;
            this.mdl = string.Empty;
            this.mdm = null;
            this.mdn = null;
            this.mdo = null;
            this.mdp = false;
            this.y = false;
            this.mdq = false;
            this.mdr = null;
            this.mds = null;
            this.T = null;
            this.mdt = null;
            this.mdu = null;
            this.mdv = null;
            this.mdw = null;
            this.mdx = null;
            this.mdy = null;
            this.mdz = null;
            this.mea = null;
            this.mee = alviVia.JY.bil;
            this.mef = alviVia.JY.bil;
            this.meb = null;
            this.mec = null;
            this.mkg = null;
            this.s = null;
            this.meg = 0;
            this.meh = null;
            this.mei = 0;
            this.mej = new byte[65536];
            this.mek = 0;
            this.mel = 0;
            this.mem = 0;
            this.men = 0;
            this.meo = null;
            this.meq = null;
            this.mes = false;
            this.met = false;
            this.meu = 0;
            this.mev = 0;
            this.mew = alviVia.JY.bil;
            this.mex = 0;
            this.mey = 0;
            this.mez = 0;
            this.mfa = null;
            this.mfb = alviVia.JY.bil;
            this.mfc = false;
            this.mfd = null;
            this.mkl = alviVia.JY.bil;
            this.mfe = false;
            this.mff = false;
            this.mfg = false;
            this.mfh = false;
            this.mfj = true;
            this.mfk = false;
            this.a(false);
            this.JH(65536);
            await this.JQ(false);
            this.JO(true);
            // Keep-alive state starts here. The next send is due as soon as Jod.S() passes 0. The
            // count of sends, mfo, starts at 0. The SSHKeepAliveCountMax setting, mfm, defaults to
            // 5.
            this.cv(60);
            this.mfn = 0L;
            this.mfl = 0;
            this.mfm = 5;
            this.mfo = 0;
            this.mfp = false;
            this.mfq = 1024;
            this.mfr = 0;
            // LogLevel starts at 1. By the LogSSHPackets rules in U(Jqu), 1 means packet logging
            // is off.
            this.mfu = 1;
            this.mfi = false;
            this.gJ = false;
        }

		/// <summary>
		/// Runs the pending work and then the follow-up processing.
		/// </summary>
        private async Task ProcessPendingAsync()
        {
            // Ei is awaited to completion before E starts, so the follow-up step always sees the
            // finished pending work.
            await this.Ei();
            await this.E();
        }

        /// <summary>
        /// Handles the given channel.
        /// </summary>
		/// <param name="channel"> Channel number. </param>
        private async Task HandleChannelAsync(int channel)
        {
            await this.Ow(channel);
        }

        /// <summary>
        /// Checks the internal channel list for channels whose idle timeout has passed.
        /// </summary>
        protected internal async Task Jd()
        {
            // Nothing runs unless both NA() and Ay() hold. A keep-alive interval of zero or less
            // skips Jm, but the idle sweep still runs.
            if(this.NA() && this.Ay())
            {
                if(this.H() > 0)
                    await this.Jm();

                // Expired channels are gathered into a separate list and closed only after
                // enumeration of mci ends. If bL changes the Hashtable, it is not changed during
                // the enumeration.
                IEnumerator keys = alviVia.Jq.J(this.mci);
                Joi expired = new Joi();
                long now = Jod.S();
                while(keys.MoveNext())
                {
                    JCt channel = (JCt)alviVia.Jq.O(this.mci, keys.Current);
                    // A channel is expired only if P() is positive, it has a nonzero deadline k(),
                    // and now is past it. For example, k() = 1000 with now = 1001 qualifies, while
                    // k() = 0 never does.
                    if(channel != null && channel.P() > 0 && channel.k() > 0L && now > channel.k())
                        expired.Add(channel);
                }

                for(int index = 0; index < expired.Count; index++)
                {
                    // A Jqo thrown while closing one channel goes to d(ex), so the other expired
                    // channels are still closed. Other exception types propagate.
                    try
                    {
                        await this.bL((JCt)expired[index]);
                    }
                    catch(Jqo ex)
                    {
                        this.d(ex);
                    }
                }
            }
        }

        /// <summary>
        /// Sends an OpenSSH keep-alive global request to the remote host.
        /// </summary>
		/// <param name="wantReply"> Whether a response is required.  </param>
		protected internal async Task UA(bool wantReply)
		{
			// Message number 80 is the SSH global request. Its payload is the request name
			// followed by the want-reply boolean, in that order.
			Kf packet = AsyncSshTransport.Ud(80);
			packet.Ur("keepalive@openssh.com");
			packet.UO(wantReply);
			await this.Uh(packet);
		}

        /// <summary>
        /// Sends a keep-alive when the interval has passed, and disconnects once the keep-alive limit is reached.
        /// </summary>
        protected internal async Task Jm()
		{
			// mfp guards against a second send starting while one is in progress. mfn holds the
			// time of the next allowed send.
			if(!this.mfp && Jod.S() > this.mfn)
			{
				// The next deadline is H() times 1000 past now. For example, with H() = 30 and
				// Jod.S() = 5000, mfn becomes 35000. It is set before sending, so a failed send
				// still waits a full interval.
				this.mfn = Jod.S() + this.H() * 1000;
				this.mfp = true;
				// mfo is incremented before the limit check. With t() = 5, sends one to five go
				// out, and the sixth attempt fires error 1039 and disconnects instead. A t() of
				// zero or less means no limit.
				this.mfo++;
				try
				{
					if(this.t() > 0 && this.mfo > this.t())
					{
						this.FireError(1039, "SSH keep alive limit reached.");
						await this.d(false, false);
						return;
					}
					await this.UA(true);
				}
				catch(Exception ex)
				{
					// No exception escapes Jm. Each is reported through FireError with the code
					// and message taken by Jqo.o and Jqo.B.
					this.FireError(Jqo.o(ex), Jqo.B(ex));
				}
				finally
				{
					// This runs on the early return after a disconnect too, so mfp never stays
					// set.
					this.mfp = false;
				}
			}
		}

		/// <summary>
		/// Gets or sets an internal configuration setting.
		/// </summary>
		/// <param name="setting"> The name of the property.</param>
		protected internal override async Task<string> U(Jqu setting)
        {
            // Each branch checks the name with mQ and then uses mx() to choose between returning
            // the current value and applying the new one. Setter branches fall through to the
            // final return "". SSHKeyRenegotiate, SSHHostIP and ChannelDataEOLFound match only
            // when mx() holds. Otherwise the name goes on down the chain and reaches OA. The three
            // packet-log names share mfu. Setting any of them true raises mfu to 3. Setting
            // LogSSHPackets or LogSFTPPackets false caps it at 1, and setting LogSSHPacketsBytes
            // false caps it at 2. For example, mfu = 3 becomes 2 after LogSSHPacketsBytes is set
            // false. Per-channel names need JqY.bL(mr()) to be false. The channel is then found
            // through bw(mr()).
            if(setting.mQ("X"))
                if(setting.mx())
                    return this.XHex();
                else
                    this.Uj(setting.mJ());
            else if(setting.mQ("SendLocalKeysAfterRemoteKeys"))
                if(setting.mx())
                    return this.JS().ToString();
                else
                    this.Ux(setting.mh());
            else if(setting.mQ("FailOnBadSSHVersion"))
                if(setting.mx())
                    return this.mcf.ToString();
                else
                    this.mcf = setting.mh();
            else if(setting.mQ("SSHVersion"))
                if(setting.mx())
                    return this.Jv();
                else
                    this.Uw(setting.mJ());
            else if(setting.mQ("KeyRenegotiationThreshold"))
                if(setting.mx())
                    return this.JR().ToString();
                else
                    this.UF(setting.Ts());
            else if(setting.mQ("MaxWindowSize"))
                if(setting.mx())
                    return this.mck.ToString();
                else
                    this.mck = setting.mZ();
            else if(setting.mQ("MaxPacketSize"))
                if(setting.mx())
                    return this.mcl.ToString();
                else
                    this.mcl = setting.mZ();
            else if(setting.mQ("SSHKeyRenegotiate") && setting.mx())
                await this.Jg();
			else if(setting.mQ("SSHEncryptionAlgorithms"))
                if(setting.mx())
                    return this.n();
                else
                    this.M(setting.mJ());
            else if(setting.mQ("SSHMacAlgorithms"))
                if(setting.mx())
                    return this.S();
                else
                    this.j(setting.mJ());
            else if(setting.mQ("SSHCompressionAlgorithms"))
                if(setting.mx())
                    return this.X();
                else
                    this.w(setting.mJ());
            else if(setting.mQ("SSHKeyExchangeAlgorithms"))
                if(setting.mx())
                    return this.Y();
                else
                    this.L(setting.mJ());
            else if(setting.mQ("SSHPublicKeyAlgorithms"))
                if(setting.mx())
                    return this.R();
                else
                    this.F(setting.mJ());
            else if(setting.mQ("PuttyCompatible"))
                if(setting.mx())
                    return this.mcq.ToString();
                else
                    this.mcq = setting.mh();
            else if(setting.mQ("OpenSSHCompatible"))
                if(setting.mx())
                    return this.mcr.ToString();
                else
                    this.mcr = setting.mh();
            else if(setting.mQ("LogSSHPackets"))
                if(setting.mx())
                    return (this.mfu > 1).ToString();
                else if(setting.mh())
                    this.mfu =  3;
                else
                    this.mfu = (1 < this.mfu) ? 1 : this.mfu;
            else if(setting.mQ("LogSSHPacketsBytes"))
                if(setting.mx())
                    return (this.mfu > 2).ToString();
                else if(setting.mh())
                    this.mfu =  3;
                else
                    this.mfu = (2 < this.mfu) ? 2 : this.mfu;
            else if(setting.mQ("LogSFTPPackets"))
                if(setting.mx())
                    return (this.mfu > 1).ToString();
                else if(setting.mh())
                    this.mfu =  3;
                else
                    this.mfu = (1 < this.mfu) ? 1 : this.mfu;
            else if(setting.mQ("LogSFTPFileData"))
                if(setting.mx())
                    return this.gk.ToString();
                else
                    this.gk = setting.mh();
            else if(setting.mQ("LogDebug"))
                if(setting.mx())
                    return this.mcp.ToString();
                else
                    this.mcp = setting.mh();
            else if(setting.mQ("ExpectRawSignature"))
                if(setting.mx())
                    return this.mff.ToString();
                else
                    this.mff = setting.mh();
            else if(setting.mQ("UseBugCompatibleHMAC"))
                if(setting.mx())
                    return this.mfg.ToString();
                else
                    this.mfg = setting.mh();
            else if(setting.mQ("SSHHostIP") && setting.mx())
                return this.tw();
            else if(setting.mQ("SendEOFBeforeCloseChannel"))
                if(setting.mx())
                    return this.mfj.ToString();
                else
                    this.mfj = setting.mh();
            else if(setting.mQ("IgnoreInvalidPackets"))
                if(setting.mx())
                    return this.mfk.ToString();
                else
                    this.mfk = setting.mh();
            else if(setting.mQ("SSHKeepAliveInterval"))
                if(setting.mx())
                    return this.mfl.ToString();
                else
                    this.mfl = setting.mZ();
            else if(setting.mQ("SSHKeepAliveCountMax"))
                if(setting.mx())
                    return this.mfm.ToString();
                else
                    this.mfm = setting.mZ();
            else if(setting.mQ("MaxChannelCount"))
                if(setting.mx())
                    return this.mfq.ToString();
                else
                    this.mfq = setting.mZ();
            else if(setting.mQ("DefaultChannelIdleTimeout"))
                if(setting.mx())
                    return this.mfr.ToString();
                else
                    this.mfr = setting.mZ();
            else if(setting.mQ("LogLevel"))
                if(setting.mx())
                    return this.mfu.ToString();
                else
                    this.mfu = setting.mZ();
            else if(setting.mQ("AcceptData") && !JqY.bL(setting.mr()))
                if(setting.mx())
                    return this.bw(setting.mr()).Pf().ToString();
                else
                    await this.bw(setting.mr()).US(setting.mh());
            else if(setting.mQ("SSHVersionPattern") )
                if(setting.mx())
                    return this.mfx;
                else
                    this.mfx = setting.mp();
            else if(setting.mQ("MaxChannelDataLength") && !JqY.bL(setting.mr()))
                if(setting.mx())
                    return this.bw(setting.mr()).a().ToString();
                else
                    this.bw(setting.mr()).Y(setting.mZ());
            else if(setting.mQ("ChannelDataEOL") && !JqY.bL(setting.mr()))
                if(setting.mx())
                    return this.bw(setting.mr()).D();
                else
                    this.bw(setting.mr()).w(setting.mJ());
            else if(setting.mQ("ChannelDataEOLFound") && !JqY.bL(setting.mr()) && setting.mx())
                return this.bw(setting.mr()).V().ToString();
            else if(setting.mQ("UseStrictKeyExchange"))
                if(setting.mx())
                    return this.wj.ToString();
                else
                    this.wj = setting.mZ();
            else
                return await this.OA(setting);
            // This is the result for every setter branch and for the SSHKeyRenegotiate trigger.
            // Only getter branches and OA return anything else.
            return "";
        }

        /// <summary>
        /// Passes a numeric value on to the given channel.
        /// </summary>
		/// <param name="channelId"> The channel identifier. </param>
        /// <param name="value"> The value to pass on. </param>
        private async Task SetChannelValueAsync(string channelId, int value)
        {
			// The channel is looked up by identifier through bw on each call, and the value is
			// handed to its j method.
			await this.bw(channelId).j(value);
        }

        /// <summary>
        /// Sends data on the given channel.
        /// </summary>
		/// <param name="channelId"> The channel identifier. </param>
		/// <param name="data"> A byte array containing the data.</param>
		private async Task SendChannelDataAsync(string channelId, byte[] data)
		{
			// The whole array is forwarded to the channel's UC method.
			await this.bw(channelId).UC(data);
		}

		/// <summary>
		/// Sends part of a buffer on the given channel.
		/// </summary>
		/// <param name="channelId"> The channel identifier. </param>
		/// <param name="data"> A byte array containing the data. </param>
		/// <param name="offset"> The index into Data of the first byte to be sent.</param>
		/// <param name="length"> The number of bytes from Data to send. </param>
		private async Task SendChannelDataAsync(string channelId, byte[] data, int offset, int length)
		{
			// Offset and length are passed to the channel's o method unchanged. They are not
			// checked against the array here.
			await this.bw(channelId).o(data, offset, length);
		}
        #endregion
	}
}
