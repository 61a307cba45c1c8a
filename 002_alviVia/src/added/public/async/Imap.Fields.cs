using System;

namespace nsoftware.async.IPWorksEDI {
	/// <summary>
	/// The names the pieces of the async Imap read (src/nsoftware/async/IPWorksEDI/Imap.*.cs) for what Imap.cs declares
	/// under others: the engine (obj, the imapi field), the handlers of OnMessagePart (qtp) and
	/// OnError (qtj); and the handler fields of the events Imap.EventsAndProperties.cs declares with accessors.
	/// </summary>
	public partial class Imap {
		private alviVia.Sa obj {
			get { return imapi; }
		}

		private EventHandler<ImapMessagePartEventArgs> qtp {
			get { return OnMessagePart; }
		}

		private EventHandler<ImapErrorEventArgs> qtj {
			get { return OnError; }
		}

		private EventHandler<ImapPITrailEventArgs> qtq;
		private EventHandler<ImapSSLServerAuthenticationEventArgs> qtr;
		private EventHandler<ImapSSLStatusEventArgs> qts;
		private EventHandler<ImapStartTransferEventArgs> qtt;
		private EventHandler<ImapTransferEventArgs> qtu;
	}
}
