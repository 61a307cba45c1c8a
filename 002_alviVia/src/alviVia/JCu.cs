/*
 * Runs a remote command over a channel. NA opens the channel and sends an "exec" request; k then
 * feeds the command's standard input, first from the moy stream and then from the file named by
 * i(), before waiting for the exit. k is a state machine kept in the base channel's R field: 0
 * prepares, 1 copies moy, 2 copies the file, and 3 finishes and resets to 0. When j is set, k does
 * one pass per call and NQ resumes it; otherwise k loops to the end. Failures are kept in x,
 * reported through h.X, and end the run at state 3.
 */
namespace alviVia
{
    using System;
    using System.IO;

    #pragma warning disable 1591

    internal sealed class JCu : JCS
    {
        private Jaw stdInFile = null; // A stream for sending data from a file.

        #region Constructor
        
        public JCu(string name) : base(name)
        {
            n(false);
        }        
        #endregion
        #region Methods
        
        public override void NK()
        {
            n(false);
            base.NK();
        }
        
        /// <summary>
        /// The base opening must finish before the optional G request and the exec request. R is
        /// reset to 0 so that the next k call starts from the preparation state.
        /// </summary>
        public override async System.Threading.Tasks.Task NA(JCK connection)
        {
            await CallBaseNA(connection);            
            if (M())            
                await connection.G(this, n(), u(), B(), H(), JqY.UQ(base.k()));
            await connection.R(this, "exec", t());
            j(false);
            ((JCh)this).R = 0;
        }

        public override void IG(JCh channel)
        {
            base.IG(channel);
        }

        public override async System.Threading.Tasks.Task NQ()
        {
            // Resumes only when j is set and a run is under way, because state 0 means nothing is
            // pending.
            if (((JCh)this).j && ((JCh)this).R != 0)
                await k();
        }

        public async System.Threading.Tasks.Task<string> k()
        {
            while (true)
            {
                try
                {
                    // A failure stored by an earlier pass aborts a run in progress; the catch
                    // below then reports it and moves to state 3.
                    if (((JCh)this).R != 0 && x != null)
                        throw x;
                    int c = ((JCh)this).R;
                    
                    switch (c)
                    {
                        case 0:
                        {
                            x = null; 
                            // W is fetched only in j mode; otherwise it keeps whatever value it
                            // already had.
                            if (((JCh)this).j)
                                this.W = ((JCh)this).h.NW();
                            ((JCh)this).R = 1;
                            break;
                        }
                        case 1:
                        {
                            if (moy != null)
                            {
                                try
                                {
                                    int count = 0;
                                    byte[] buffer = new byte[16384];
                                    count = await moy.k(buffer, 0, buffer.Length);
                                    // A positive count sends the chunk and leaves R at 1, so the
                                    // next loop pass reads moy again. A count of 0 or less falls
                                    // through to the file step.
                                    if (count > 0)
                                    {
                                        await o(buffer, 0, count);
                                        break;
                                    }
                                }
                                catch (IOException e)
                                {
                                    throw new Jqo(305, "Could not send std in to executing command: " + Jqo.B(e));
                                }
                            }

                            // An empty i() skips the file. h counts the bytes sent from the file
                            // for the progress log.
                            if (!JqY.bL(i()))
                            {
                                // send the specified StdIn file
                                try
                                {
                                    stdInFile = new Jaw(i());
                                    ((JCh)this).h.OY("[StdInFile] Start sending \"" + K + "\".");
                                    h = 0;
                                }
                                catch (Exception e)
                                {
                                    throw new Jqo(305, "An I/O exception has occurred: " + Jqo.B(e));
                                }
                            }
                            ((JCh)this).R = 2;
                            // Starts sending in the same pass instead of waiting for another loop
                            // iteration.
                            goto case 2;
                        }
                        case 2:
                        {
                            if (stdInFile != null)
                            {
                                try
                                {
                                    int count = 0;
                                    byte[] buffer = new byte[16384];
                                    count = await stdInFile.k(buffer, 0, buffer.Length);

                                    if (count > 0)
                                    {
                                        await o(buffer, 0, count);
                                        h = h + count;
                                        ((JCh)this).h.OY("[StdInFile] " + h + " bytes sent for \"" + K + "\".");
                                        break;
                                    }
                                    else
                                    {
                                        ((JCh)this).h.OY("[StdInFile] Finish sending \"" + K + "\".");
                                    }
                                }
                                catch (IOException e)
                                {
                                    throw new Jqo(305, "An I/O exception has occurred: " + Jqo.B(e));
                                }
                                
                                // A failure while closing the file is swallowed, so it does not
                                // end the run as an error.
                                try
                                {
                                    stdInFile.QN();
                                }
                                catch (Exception)
                                {
                                }

                                stdInFile = null;
                            }
                            K = "";
                            ((JCh)this).R = 3;
                            goto case 3;
                        }
                        case 3:
                        {
                            break;
                        }
                        default:
                            break;
                    }
                }
                catch (Exception e)
                {
                    // stdInFile may be null here. The resulting exception is swallowed by the
                    // empty catch, the same as a close failure.
                    try
                    {
                        stdInFile.QN();
                    }
                    catch (Exception)
                    {
                    }

                    stdInFile = null;
                    // Non-Jqo exceptions are wrapped, so x holds a Jqo that supplies the code and
                    // message passed to h.X.
                    x = e is Jqo ? (Jqo)e : new Jqo(e);
                    ((JCh)this).h.X(this.W, x.n(), x.S());
                    ((JCh)this).R = 3;
                }

                // Pe runs first. P then waits for the exit only when PS() reports a positive
                // count. R returns to 0 so that a later k call starts over.
                if (((JCh)this).R == 3)
                {
                    await Pe();
                    if (PS() != null && PS().k() > 0)
                    {
                        await P();
                    }
                    ((JCh)this).R = 0;
                    break;
                }

                // In j mode, k does a single pass per call and NQ resumes it later.
                if (((JCh)this).j)
                    break;
            }

            // Outside j mode the stored failure reaches the caller; in j mode h.X has already
            // reported it.
            if (!((JCh)this).j && x != null)
                throw x;
            return this.W;
        }
        
        public async System.Threading.Tasks.Task P()
        {
            // Checks R() again after each h.bT() wait. If h.Ay() turns false before R() holds, k
            // fails with code 1001.
            while (!R())
            {
                await ((JCh)this).h.bT();

                if (R())
                    break;

                if (!((JCh)this).h.Ay())
                {
                    throw new Jqo(1001, "Command execution failed: server disconnected before the process exited.");
                }
            }

            // Failures from PV are reported through h.X instead of being thrown.
            try
            {
                await PV();
            }
            catch (Jqo e)
            {
                ((JCh)this).h.X(this.W, e.n(), e.S());
            }
        }
        
        public override void NI()
        {
            j(true); 
            
            if (((JCh)this).j)
            {
                // With no stored failure, code 0 and an empty message are reported.
                int code = x != null ? x.n() : 0;
                string message = x != null ? x.S() : "";
                
                ((JCh)this).h.n(this.W, code, message, L());
            }
            
            Jq.r(mou);
            ((JCh)this).M();
        }
        /// <summary>
        /// Wraps the base NA call in a helper so the async override can await it.
        /// </summary>
        private System.Threading.Tasks.Task CallBaseNA(JCK connection) => base.NA(connection);
        #endregion
    }
}
