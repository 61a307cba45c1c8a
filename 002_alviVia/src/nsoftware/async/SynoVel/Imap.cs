using System;
using System.ComponentModel;
using System.Security;
using System.IO.Compression;
using System.Threading;
using System.Threading.Tasks;
using alviVia;

namespace nsoftware.@async.SynoVel {
	/// <summary>The Imap component provides IMAP access as defined in RFC 2060.</summary>
	public partial class Imap : System.ComponentModel.Component, IBase, IImap {
	
		/// <summary>Fetches the parts associated with a message.</summary>
		/// <remarks>Fetches the parts associated with a message.</remarks>
		public async Task FetchMessageInfoAsync(CancellationToken cancellationToken) {
			// This runs before the guard is taken, so it is not held up by a call already in
			// progress.
			RTKCheck();
			bool guardAcquired = false;
			try {
				// Each method has its own guard, so this only makes overlapping
				// FetchMessageInfoAsync calls wait for each other. If the token is cancelled
				// during the wait, the wait ends with OperationCanceledException, which the
				// CoreException catch below does not handle. Once disposed, no guard is taken.
				if (!disposed) { await FetchMessageInfoGuard.WaitAsync(cancellationToken); guardAcquired = true; }
				((ICancellableCore)obj).SetCancellationToken(cancellationToken);
				// The token is set only after the guard is held, so a second caller still waiting
				// cannot replace the token used by this call.
				await obj.FetchMessageInfoAsync();
			} catch (CoreException ex) {
				// A CoreException goes to CheckCancelException first, and it is wrapped in
				// SynoVelImapException only if that call returns.
				CheckCancelException(ex);
				throw new SynoVelImapException(ex);
			} finally { 
				((ICancellableCore)obj).SetCancellationToken(CancellationToken.None);
				// The token is cleared on the line above before this release. The next caller sets
				// its own token only after it takes the guard, so this call's cleanup cannot
				// overwrite it. The disposed check matches the one on the wait.
				if (!disposed && guardAcquired) FetchMessageInfoGuard.Release();
			}
		}
	
		/// <summary>Fetches a message part and saves it to disk.</summary>
		/// <remarks>Fetches a message part and saves it to disk. 
		/// 
		/// This method will raise one or more Transfer events as the part is fetched.</remarks>
		/// <param name="partId">The PartId of the part to be fetched. See FetchMessageInfo for more details.</param>
		public async Task FetchMessagePartAsync(string partId, CancellationToken cancellationToken) {
			RTKCheck();
			bool guardAcquired = false;
			try {
				if (!disposed) { await FetchMessagePartGuard.WaitAsync(cancellationToken); guardAcquired = true; }
				((ICancellableCore)obj).SetCancellationToken(cancellationToken);
				await obj.FetchMessagePartAsync(partId);
			} catch (CoreException ex) {
				CheckCancelException(ex);
				throw new SynoVelImapException(ex);
			} finally { 
				((ICancellableCore)obj).SetCancellationToken(CancellationToken.None);
				if (!disposed && guardAcquired) FetchMessagePartGuard.Release();
			}
		}
	
		/// <summary>Fetches the headers of a message part.</summary>
		/// <remarks>Fetches the headers of a message part.</remarks>
		/// <param name="partId">The PartId of the part whose headers should be fetched. See FetchMessageInfo for more details.</param>
		public async Task FetchMessagePartHeadersAsync(string partId, CancellationToken cancellationToken) {
			RTKCheck();
			bool guardAcquired = false;
			try {
				if (!disposed) { await FetchMessagePartHeadersGuard.WaitAsync(cancellationToken); guardAcquired = true; }
				((ICancellableCore)obj).SetCancellationToken(cancellationToken);
				await obj.FetchMessagePartHeadersAsync(partId);
			} catch (CoreException ex) {
				CheckCancelException(ex);
				throw new SynoVelImapException(ex);
			} finally { 
				((ICancellableCore)obj).SetCancellationToken(CancellationToken.None);
				if (!disposed && guardAcquired) FetchMessagePartHeadersGuard.Release();
			}
		}
	
		/// <summary>Fetches the body of a message.</summary>
		/// <remarks>Fetches the body of a message, placing the raw data received into <see cref="Text" qualify="True" />.</remarks>
		public async Task FetchMessageTextAsync(CancellationToken cancellationToken) {
			RTKCheck();
			bool guardAcquired = false;
			try {
				if (!disposed) { await FetchMessageTextGuard.WaitAsync(cancellationToken); guardAcquired = true; }
				((ICancellableCore)obj).SetCancellationToken(cancellationToken);
				await obj.FetchMessageTextAsync();
			} catch (CoreException ex) {
				CheckCancelException(ex);
				throw new SynoVelImapException(ex);
			} finally { 
				((ICancellableCore)obj).SetCancellationToken(CancellationToken.None);
				if (!disposed && guardAcquired) FetchMessageTextGuard.Release();
			}
		}
	
		/// <summary>Retrieves the access rights of the mailbox.</summary>
		/// <remarks>Retrieves the access rights of the mailbox.</remarks>
		public async Task GetMailboxACLAsync(CancellationToken cancellationToken) {
			RTKCheck();
			bool guardAcquired = false;
			try {
				if (!disposed) { await GetMailboxACLGuard.WaitAsync(cancellationToken); guardAcquired = true; }
				((ICancellableCore)obj).SetCancellationToken(cancellationToken);
				await obj.GetMailboxACLAsync();
			} catch (CoreException ex) {
				CheckCancelException(ex);
				throw new SynoVelImapException(ex);
			} finally { 
				((ICancellableCore)obj).SetCancellationToken(CancellationToken.None);
				if (!disposed && guardAcquired) GetMailboxACLGuard.Release();
			}
		}
	
		/// <summary>Interrupt an ongoing process.</summary>
		/// <remarks>Interrupts any ongoing process in the class.</remarks>
		public async Task InterruptAsync(CancellationToken cancellationToken) {
			RTKCheck();
			bool guardAcquired = false;
			try {
				// Interrupt has a guard of its own, so it does not wait for a fetch, list or move
				// call that holds a different guard.
				if (!disposed) { await InterruptGuard.WaitAsync(cancellationToken); guardAcquired = true; }
				((ICancellableCore)obj).SetCancellationToken(cancellationToken);
				await obj.InterruptAsync();
			} catch (CoreException ex) {
				CheckCancelException(ex);
				throw new SynoVelImapException(ex);
			} finally { 
				((ICancellableCore)obj).SetCancellationToken(CancellationToken.None);
				if (!disposed && guardAcquired) InterruptGuard.Release();
			}
		}
	
		/// <summary>Lists the mailboxes on the server.</summary>
		/// <remarks>Lists the mailboxes on the server.</remarks>
		public async Task ListMailboxesAsync(CancellationToken cancellationToken) {
			RTKCheck();
			bool guardAcquired = false;
			try {
				if (!disposed) { await ListMailboxesGuard.WaitAsync(cancellationToken); guardAcquired = true; }
				((ICancellableCore)obj).SetCancellationToken(cancellationToken);
				await obj.ListMailboxesAsync();
			} catch (CoreException ex) {
				CheckCancelException(ex);
				throw new SynoVelImapException(ex);
			} finally { 
				((ICancellableCore)obj).SetCancellationToken(CancellationToken.None);
				if (!disposed && guardAcquired) ListMailboxesGuard.Release();
			}
		}
	
		/// <summary>Maintains a list of subscribed folders.</summary>
		/// <remarks>Maintains a list of subscribed folders.</remarks>
		public async Task ListSubscribedMailboxesAsync(CancellationToken cancellationToken) {
			RTKCheck();
			bool guardAcquired = false;
			try {
				if (!disposed) { await ListSubscribedMailboxesGuard.WaitAsync(cancellationToken); guardAcquired = true; }
				((ICancellableCore)obj).SetCancellationToken(cancellationToken);
				await obj.ListSubscribedMailboxesAsync();
			} catch (CoreException ex) {
				CheckCancelException(ex);
				throw new SynoVelImapException(ex);
			} finally { 
				((ICancellableCore)obj).SetCancellationToken(CancellationToken.None);
				if (!disposed && guardAcquired) ListSubscribedMailboxesGuard.Release();
			}
		}
	
		/// <summary>Converts a date time from the internal format to a locale readable format.</summary>
		/// <remarks>Converts a date time from the internal format to a locale readable format.</remarks>
		/// <param name="dateTime">The internal date time.</param>
		public async Task<string> LocalizeDateAsync(string dateTime, CancellationToken cancellationToken) {
			RTKCheck();
			bool guardAcquired = false;
			try {
				if (!disposed) { await LocalizeDateGuard.WaitAsync(cancellationToken); guardAcquired = true; }
				((ICancellableCore)obj).SetCancellationToken(cancellationToken);
				// The string is stored before the finally block runs, so the token is cleared and
				// the guard released before the caller receives it.
				string result = (await obj.LocalizeDateAsync(dateTime));
				return result;
			} catch (CoreException ex) {
				CheckCancelException(ex);
				throw new SynoVelImapException(ex);
			} finally { 
				((ICancellableCore)obj).SetCancellationToken(CancellationToken.None);
				if (!disposed && guardAcquired) LocalizeDateGuard.Release();
			}
		}
	
		/// <summary>Move a message from one mailbox to another.</summary>
		/// <remarks>Move a message from one mailbox to another.</remarks>
		public async Task MoveToMailboxAsync(CancellationToken cancellationToken) {
			RTKCheck();
			bool guardAcquired = false;
			try {
				if (!disposed) { await MoveToMailboxGuard.WaitAsync(cancellationToken); guardAcquired = true; }
				((ICancellableCore)obj).SetCancellationToken(cancellationToken);
				await obj.MoveToMailboxAsync();
			} catch (CoreException ex) {
				CheckCancelException(ex);
				throw new SynoVelImapException(ex);
			} finally { 
				((ICancellableCore)obj).SetCancellationToken(CancellationToken.None);
				if (!disposed && guardAcquired) MoveToMailboxGuard.Release();
			}
		}
	}
}
