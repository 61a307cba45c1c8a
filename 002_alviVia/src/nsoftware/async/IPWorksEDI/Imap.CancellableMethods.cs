/*
 * Each public method here wraps one awaited call on obj in the same sequence: RTKCheck, then,
 * unless the component is disposed, an asynchronous wait on that method's own guard that honours
 * the caller's token, then handing the token to obj.n before awaiting the call. A Jqo thrown by
 * the call goes to CheckCancelException and, if that returns, is rethrown wrapped in
 * IPWorksEDIImapException, while other exception types propagate unchanged. The finally block
 * always passes CancellationToken.None to obj.n and releases the guard only when this call
 * acquired it. Because every method waits on a separate guard field, these guards do not
 * coordinate different methods with each other.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using alviVia;

namespace nsoftware.@async.IPWorksEDI {
	/// <summary>The Imap component is used to communicate with mail servers and mailbox providers using the IMAP protocol.</summary>
	public partial class Imap : System.ComponentModel.Component, alviVia.oC, alviVia.ae {
		/// <summary>Copy messages between mailboxes.</summary>
		public async virtual Task CopyToMailbox(CancellationToken cancellationToken) {
			// RTKCheck runs before any waiting, so it is reached even when the token is already
			// cancelled.
			RTKCheck();
			// Records whether this call holds the guard; it stays false when the component is
			// disposed or when the wait throws, for example on cancellation.
			bool guardAcquired = false;
			try {
				// A disposed component skips the guard wait entirely and goes on to the call
				// without holding the guard.
				if (!disposed) { await CopyToMailboxGuard.WaitAsync(cancellationToken); guardAcquired = true; }
				// The token reaches obj.n only after the guard wait has completed, so a
				// cancellation during the wait means the awaited call is never made.
				obj.n(cancellationToken);
				Jqo error = null;
				try {
					await obj.L();
				} catch (Jqo ex) {
					error = ex;
					// CheckCancelException sees the raw Jqo first, and the error is wrapped only
					// if that call returns normally.
					CheckCancelException(error);
					throw new IPWorksEDIImapException(error);
				}
			} finally {
				// This runs on every exit path, including a cancelled guard wait, so obj.n
				// receives CancellationToken.None even when it was never given the caller's token.
				obj.n(System.Threading.CancellationToken.None);
				// Releasing only when guardAcquired is true keeps a call whose wait was cancelled,
				// or that skipped the wait, from releasing a slot it never took; disposed is read
				// again here after the await, so a component disposed during the call does not
				// release its guard.
				if (!disposed && guardAcquired) CopyToMailboxGuard.Release();
			}
		}

		/// <summary>Create a new mailbox.</summary>
		public async virtual Task CreateMailbox(CancellationToken cancellationToken) {
			RTKCheck();
			bool guardAcquired = false;
			try {
				if (!disposed) { await CreateMailboxGuard.WaitAsync(cancellationToken); guardAcquired = true; }
				obj.n(cancellationToken);
				Jqo error = null;
				try {
					await obj.j();
				} catch (Jqo ex) {
					error = ex;
					CheckCancelException(error);
					throw new IPWorksEDIImapException(error);
				}
			} finally {
				obj.n(System.Threading.CancellationToken.None);
				if (!disposed && guardAcquired) CreateMailboxGuard.Release();
			}
		}

		/// <summary>Delete messages from the selected mailbox.</summary>
		public async virtual Task DeleteFromMailbox(CancellationToken cancellationToken) {
			RTKCheck();
			bool guardAcquired = false;
			try {
				if (!disposed) { await DeleteFromMailboxGuard.WaitAsync(cancellationToken); guardAcquired = true; }
				obj.n(cancellationToken);
				Jqo error = null;
				try {
					await obj.E();
				} catch (Jqo ex) {
					error = ex;
					CheckCancelException(error);
					throw new IPWorksEDIImapException(error);
				}
			} finally {
				obj.n(System.Threading.CancellationToken.None);
				if (!disposed && guardAcquired) DeleteFromMailboxGuard.Release();
			}
		}

		/// <summary>Delete the selected mailbox.</summary>
		public async virtual Task DeleteMailbox(CancellationToken cancellationToken) {
			RTKCheck();
			bool guardAcquired = false;
			try {
				if (!disposed) { await DeleteMailboxGuard.WaitAsync(cancellationToken); guardAcquired = true; }
				obj.n(cancellationToken);
				Jqo error = null;
				try {
					await obj.k();
				} catch (Jqo ex) {
					error = ex;
					CheckCancelException(error);
					throw new IPWorksEDIImapException(error);
				}
			} finally {
				obj.n(System.Threading.CancellationToken.None);
				if (!disposed && guardAcquired) DeleteMailboxGuard.Release();
			}
		}

		/// <summary>Delete an access control list for the specified mailbox.</summary>
		public async virtual Task DeleteMailboxACL(string user, CancellationToken cancellationToken) {
			RTKCheck();
			bool guardAcquired = false;
			try {
				if (!disposed) { await DeleteMailboxACLGuard.WaitAsync(cancellationToken); guardAcquired = true; }
				obj.n(cancellationToken);
				Jqo error = null;
				try {
					// The user string is passed through unchanged; this is the only method here
					// that takes an argument besides the token.
					await obj.B(user);
				} catch (Jqo ex) {
					error = ex;
					CheckCancelException(error);
					throw new IPWorksEDIImapException(error);
				}
			} finally {
				obj.n(System.Threading.CancellationToken.None);
				if (!disposed && guardAcquired) DeleteMailboxACLGuard.Release();
			}
		}

		/// <summary>Disconnect from the server.</summary>
		public async virtual Task Disconnect(CancellationToken cancellationToken) {
			RTKCheck();
			bool guardAcquired = false;
			try {
				if (!disposed) { await DisconnectGuard.WaitAsync(cancellationToken); guardAcquired = true; }
				obj.n(cancellationToken);
				Jqo error = null;
				try {
					// Disconnect has its own guard like the other methods, so it is not held back
					// by any other method's guard.
					await obj.AW();
				} catch (Jqo ex) {
					error = ex;
					CheckCancelException(error);
					throw new IPWorksEDIImapException(error);
				}
			} finally {
				obj.n(System.Threading.CancellationToken.None);
				if (!disposed && guardAcquired) DisconnectGuard.Release();
			}
		}

		/// <summary>Processes pending events.</summary>
		public async virtual Task DoEvents(CancellationToken cancellationToken) {
			RTKCheck();
			bool guardAcquired = false;
			try {
				if (!disposed) { await DoEventsGuard.WaitAsync(cancellationToken); guardAcquired = true; }
				obj.n(cancellationToken);
				Jqo error = null;
				try {
					await obj.m();
				} catch (Jqo ex) {
					error = ex;
					CheckCancelException(error);
					throw new IPWorksEDIImapException(error);
				}
			} finally {
				obj.n(System.Threading.CancellationToken.None);
				if (!disposed && guardAcquired) DoEventsGuard.Release();
			}
		}

		/// <summary>Select a mailbox in read-only mode.</summary>
		public async virtual Task ExamineMailbox(CancellationToken cancellationToken) {
			RTKCheck();
			bool guardAcquired = false;
			try {
				if (!disposed) { await ExamineMailboxGuard.WaitAsync(cancellationToken); guardAcquired = true; }
				obj.n(cancellationToken);
				Jqo error = null;
				try {
					await obj.n();
				} catch (Jqo ex) {
					error = ex;
					CheckCancelException(error);
					throw new IPWorksEDIImapException(error);
				}
			} finally {
				obj.n(System.Threading.CancellationToken.None);
				if (!disposed && guardAcquired) ExamineMailboxGuard.Release();
			}
		}

		/// <summary>Permanently removes messages from the selected mailbox.</summary>
		public async virtual Task ExpungeMailbox(CancellationToken cancellationToken) {
			RTKCheck();
			bool guardAcquired = false;
			try {
				if (!disposed) { await ExpungeMailboxGuard.WaitAsync(cancellationToken); guardAcquired = true; }
				obj.n(cancellationToken);
				Jqo error = null;
				try {
					await obj.M();
				} catch (Jqo ex) {
					error = ex;
					CheckCancelException(error);
					throw new IPWorksEDIImapException(error);
				}
			} finally {
				obj.n(System.Threading.CancellationToken.None);
				if (!disposed && guardAcquired) ExpungeMailboxGuard.Release();
			}
		}

		/// <summary>Get message headers.</summary>
		public async virtual Task FetchMessageHeaders(CancellationToken cancellationToken) {
			RTKCheck();
			bool guardAcquired = false;
			try {
				if (!disposed) { await FetchMessageHeadersGuard.WaitAsync(cancellationToken); guardAcquired = true; }
				obj.n(cancellationToken);
				Jqo error = null;
				try {
					// A Jqo from this call reaches the caller as IPWorksEDIImapException unless
					// CheckCancelException ends the handler first; other exception types are not
					// wrapped.
					await obj.Yh();
				} catch (Jqo ex) {
					error = ex;
					CheckCancelException(error);
					throw new IPWorksEDIImapException(error);
				}
			} finally {
				obj.n(System.Threading.CancellationToken.None);
				if (!disposed && guardAcquired) FetchMessageHeadersGuard.Release();
			}
		}

	}
}
