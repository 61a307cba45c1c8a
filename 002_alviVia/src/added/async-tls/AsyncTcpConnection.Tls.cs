/*
 * Runs the TLS handshake of an AsyncTcpConnection with the engine's own AsyncTlsSession over the
 * plain stream, then puts a wrapper around that session in place of the connection's stream.
 * OwnTls sets up the session with a host name, the client certificate and an Events object, awaits
 * the handshake, and only then stores the session and the Secured stream. Events passes the
 * session's certificate decision and log lines back to the connection's SSLServerAuthentication
 * and SSLStatus events. Secured presents the session's reads and writes as a Stream, and turns the
 * engine's Jqo failures on read into IOException.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace alviVia {
	/// <summary>
	/// AsyncTcpConnection's TLS when the SSL provider is internal (Da(2), SSLProvider sslpInternal): the engine's
	/// own TLS session (AsyncTlsSession) on the plain connection in place of SslStream, with the same check of
	/// the server's certificate (SSLServerAuthentication) and its log lines as SSLStatus.
	/// </summary>
	internal partial class AsyncTcpConnection {
		private AsyncTlsSession ownTls;

		/// <summary>
		/// A Jqo or IOException raised while the handshake is awaited is rethrown as a Jqo with
		/// code 270, with the original kept as the inner exception. upgrading is cleared in finally
		/// on either outcome. ownTls and stream change only after success, so a failed handshake
		/// leaves the old stream in place.
		/// </summary>
		private async Task OwnTls(Stream plain) {
			AsyncTlsSession session = new AsyncTlsSession(plain, true);
			// When tlsHost is empty, remoteHost is the name given to the session.
			session.WN(tlsHost.Length > 0 ? tlsHost : remoteHost);
			session.WW(clientCert);
			Events events = new Events(this);
			session.WI(events);
			try {
				await session.Wv(events).ConfigureAwait(false);
			} catch (Exception e) when (e is Jqo || e is IOException) {
				throw new Jqo(e, 270, "TLS handshake failed: " + e.Message);
			} finally {
				upgrading = false;
			}
			ownTls = session;
			stream = new Secured(session, plain);
			W("SSLHandshakeComplete", 0, "OK", "");
		}

		private sealed class Events : qK, oz {
			private readonly AsyncTcpConnection owner;

			public Events(AsyncTcpConnection owner) {
				this.owner = owner;
			}

			public bool Accept(No certificate, string status) {
				// The certificate is stored on the connection before the decision, so it is there
				// even when it is refused.
				owner.serverCert = certificate;
				// The decision starts as true when any server certificate is accepted, when the
				// status is exactly "OK", or when Accepted approves the X509 form. It goes out in
				// a one-element array so a handler of FireSSLServerAuthentication can overwrite
				// it, and whatever is in the slot afterwards is returned.
				bool[] accept = { owner.acceptAnyServerCert || status == "OK" || owner.Accepted(certificate.X509()) };
				owner.FireSSLServerAuthentication(certificate.YU(), certificate.YE(), certificate.YQ(), status, accept);
				return accept[0];
			}

			public void Log(string line) {
				owner.FireSSLStatus(line);
			}
		}

		/// <summary>The established session as the connection's stream (a TLS failure reads as a broken connection).</summary>
		private sealed class Secured : Stream {
			private readonly AsyncTlsSession session;
			private readonly Stream plain;

			public Secured(AsyncTlsSession session, Stream plain) {
				this.session = session;
				this.plain = plain;
			}

			/// <summary>
			/// The token is not passed to the session. A Jqo from the session surfaces as
			/// IOException, so callers see a broken connection.
			/// </summary>
			public override async Task<int> ReadAsync(byte[] buffer, int offset, int count, CancellationToken token) {
				try {
					return await session.Read(buffer, offset, count).ConfigureAwait(false);
				} catch (Jqo e) {
					throw new IOException(e.Message, e);
				}
			}

			public override int Read(byte[] buffer, int offset, int count) {
				return ReadAsync(buffer, offset, count, CancellationToken.None).GetAwaiter().GetResult();
			}

			/// <summary>
			/// Unlike reads, a Jqo from the write path is not converted to IOException.
			/// </summary>
			public override Task WriteAsync(byte[] buffer, int offset, int count, CancellationToken token) {
				return session.m(buffer, offset, count);
			}

			public override void Write(byte[] buffer, int offset, int count) {
				session.m(buffer, offset, count).GetAwaiter().GetResult();
			}

			/// <summary>
			/// Secured keeps no buffer of its own, so flushing has nothing to do.
			/// </summary>
			public override Task FlushAsync(CancellationToken token) {
				return Task.CompletedTask;
			}

			public override void Flush() {
			}

			public override bool CanRead { get { return true; } }
			public override bool CanWrite { get { return true; } }
			public override bool CanSeek { get { return false; } }
			public override long Length { get { throw new NotSupportedException(); } }
			public override long Position { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
			public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
			public override void SetLength(long value) { throw new NotSupportedException(); }

			/// <summary>
			/// Disposing closes the plain stream underneath; the session object itself is not
			/// disposed here.
			/// </summary>
			protected override void Dispose(bool disposing) {
				if (disposing) plain.Dispose();
				base.Dispose(disposing);
			}
		}
	}
}
