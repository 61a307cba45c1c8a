using System;
using System.Threading;
using System.Threading.Tasks;

namespace alviVia {
	/// <summary>
	/// Base of the async engines that run an operation over time (transfers, message processing,
	/// EDI readers and writers; twin of the sync family's egJ): the operation timeout in seconds
	/// (k / cv), the log level (cG / cl), the trace flag that tells nested message objects to dump
	/// what they process (O), the thread of the component that owns the engine (g), the interrupt
	/// (cd), and the event pump that long operations call between steps (D, cT). The pump throws
	/// the error an event handler raised (see JY.N / V) or the interrupt, so either stops the
	/// operation. Engines with a connection override cT to service it.
	/// </summary>
	internal partial class Md : JY {
		/// <summary>The default timeout of an operation, in seconds.</summary>
		protected internal int d = 60;
		/// <summary>Milliseconds in a second (timeouts are set in seconds and counted in milliseconds).</summary>
		protected internal int w = 1000;

		private int timeout;
		private int logLevel = 1;
		private bool trace;
		private volatile bool interrupted;
		private readonly Thread owner = Jq.Y();

		public Md() : this(null) {
		}

		public Md(object context) : base(context) {
			timeout = d;
		}

		/// <summary>The timeout of an operation, in seconds (0: none).</summary>
		public int k() {
			return timeout;
		}

		/// <summary>Sets the timeout of an operation, in seconds (0: none).</summary>
		public virtual void cv(int seconds) {
			timeout = seconds;
		}

		/// <summary>The log level (0 none, 1 info, 2 verbose, 3 debug).</summary>
		public virtual int cG() {
			return logLevel;
		}

		/// <summary>Sets the log level.</summary>
		public virtual void cl(int level) {
			logLevel = level;
		}

		/// <summary>Whether trace output is on.</summary>
		public bool O() {
			return trace;
		}

		/// <summary>Turns trace output on or off; engines holding message objects pass it on.</summary>
		public virtual void O(bool value) {
			trace = value;
		}

		/// <summary>The thread of the component that created the engine.</summary>
		public Thread g() {
			return owner;
		}

		/// <summary>
		/// Interrupts the running operation: its next pump step throws "Interrupted." (301), and
		/// threads waiting on the context wake up to see it.
		/// </summary>
		internal virtual Task cd() {
			interrupted = true;
			Jq.r(biz);
			return Task.FromResult(0);
		}

		/// <summary>Throws the error an event handler raised or the cancellation (V), then an interrupt (once).</summary>
		private void Check() {
			V();
			if (interrupted) {
				interrupted = false;
				throw new Jqo(301, "Interrupted.");
			}
		}

		/// <summary>Processes pending events once (D with no wait).</summary>
		public void D() {
			D(0);
		}

		/// <summary>
		/// Lets pending events run between the steps of an operation: throws what Check finds, then
		/// waits on the context for interval milliseconds when positive (a signal on it ends the wait).
		/// </summary>
		public void D(int interval) {
			Check();
			if (interval > 0) Jq.I(biz, interval);
		}

		/// <summary>One step of the async pump with no wait (cT(0)).</summary>
		public Task bT() {
			return cT(0);
		}

		/// <summary>
		/// The pump of async operations: D's checks, then a wait of interval milliseconds (at least
		/// one, so that a loop waiting on the pump for a reply does not spin on the processor).
		/// </summary>
		internal virtual async Task cT(int interval) {
			Check();
			await Task.Delay(Math.Max(interval, 1)).ConfigureAwait(false);
		}
	}
}
