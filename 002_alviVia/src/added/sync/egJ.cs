using System.Threading;

namespace alviVia
{
    /// <summary>
    /// Base of the sync engines that run an operation over time (transfers, message processing,
    /// EDI readers and writers): the operation timeout in seconds (B / Tr), the trace flag that
    /// tells nested message objects to dump what they process (OU / TN), and the event pump that
    /// long operations call between steps (Tf / vb). A pending error raised by an event handler
    /// (see ewY.TT) is thrown from the pump, so a handler can stop the operation. Engines with a
    /// connection override Tf to service it.
    /// </summary>
    internal class egJ : ewY
    {
        /// <summary>The default timeout of an operation, in seconds.</summary>
        protected internal int vff = 60;
        private int timeout;
        private bool trace;

        public egJ(object context) : base(context)
        {
            timeout = vff;
        }

        /// <summary>The timeout of an operation, in seconds (0: none).</summary>
        public int B()
        {
            return timeout;
        }

        /// <summary>Sets the timeout of an operation, in seconds (0: none).</summary>
        public virtual void Tr(int seconds)
        {
            timeout = seconds;
        }

        /// <summary>Whether trace output is on.</summary>
        public bool OU()
        {
            return trace;
        }

        /// <summary>Turns trace output on or off; engines holding message objects pass it on.</summary>
        public virtual void TN(bool value)
        {
            trace = value;
        }

        /// <summary>
        /// Lets pending events run between the steps of an operation: throws the error an event
        /// handler raised, then gives up the processor, for interval milliseconds when positive.
        /// </summary>
        internal virtual void Tf(int interval)
        {
            i();
            if (interval > 0) Thread.Sleep(interval);
            else Thread.Yield();
        }

        /// <summary>Interrupts the operation in progress: the next pump (Tf) throws "Interrupted.".</summary>
        internal virtual void vs()
        {
            TT(new ewr(301, "Interrupted."));
        }

        /// <summary>Processes pending events once (Tf with no wait).</summary>
        public virtual void vb()
        {
            Tf(0);
        }
    }
}
