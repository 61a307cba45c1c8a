/*
 * Holds the framing and acknowledgment settings for a server that accepts socket connections,
 * wraps each accepted socket in a JBY, and relays connection, transfer, acknowledgment, log and
 * error notifications to an owning Jgg when one was supplied. Config reads and writes through
 * U(Jqu) update each framing byte together with its text form, and the parameterless U restores
 * every default after the base reset. The periodic cT pass checks each connection's time value
 * only when ReceiveTimeout is positive. Log calls go through o, which drops messages above
 * logLevel.
 */
using System;
using System.Collections;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace alviVia {
	/*
	 * Connection handling for inbound transfers that use framed blocks with optional
	 * acknowledgments. Notifications are passed on to the owning component.
	 */
	internal sealed class AsyncMllpServerEngine : Sr {
		/// <summary>
		/// Version 2 is the only value for which g reports that acknowledgments are used; Y rejects
		/// anything other than 1 or 2 with error 202.
		/// </summary>
		private int version = 2;
		private byte startBlockChar = 11;
		private byte endBlockChar = 28;
		private byte eolChar = 13;
		private byte ackChar = 6;
		private byte nakChar = 21;
		private int logLevel = 1;
		private int receiveTimeout = 0;
		/// <summary>
		/// Each text field keeps the config string last written for its byte, so a read returns the
		/// caller's own text rather than a formatted byte; it starts in step with the byte default.
		/// </summary>
		private string startBlockCharText = "0x0B";
		private string endBlockCharText = "0x1C";
		private string eolCharText = "0x0D";
		private string ackCharText = "0x06";
		private string nakCharText = "0x15";
		/// <summary>
		/// Stays null when the component is not a Jgg, and then every Fire method below does
		/// nothing.
		/// </summary>
		private Jgg owner = null;

		public AsyncMllpServerEngine(object component, object settings) : base(component, settings) {
			if (component is Jgg) {
				owner = (Jgg)component;
			}
		}

		public int w() { // Version.
			return version;
		}

		public void Y(int value) { // Version.
			if (value != 1 && value != 2) throw new Jqo(202, "Invalid value for Version; must be 1 (Version 1) or 2 (Version 2).");
			version = value;
		}

		public bool g() { // UsesACK.
			return version == 2;
		}

		public int P() { // ReceiveTimeout.
			return receiveTimeout;
		}

		public byte j() { // StartBlockChar.
			return startBlockChar;
		}

		public byte M() { // EndBlockChar.
			return endBlockChar;
		}

		public byte R() { // EOLChar.
			return eolChar;
		}

		public byte n() { // ACKChar.
			return ackChar;
		}

		public byte V() { // NAKChar.
			return nakChar;
		}

		/// <summary>
		/// When mx() is true the request is a read and the stored text is returned. Otherwise mZ()
		/// is masked to its low 8 bits (0x10B becomes 0x0B) and mp() is kept as the text. Unmatched
		/// names go to the base, and writes return an empty string.
		/// </summary>
		protected internal override async Task<string> U(Jqu field) { // Get data for Config.
			if (field.mQ("StartBlockChar")) {
				if (field.mx()) return startBlockCharText;
				startBlockChar = (byte)(field.mZ() & 255);
				startBlockCharText = field.mp();
			} else if (field.mQ("EndBlockChar")) {
				if (field.mx()) return endBlockCharText;
				endBlockChar = (byte)(field.mZ() & 255);
				endBlockCharText = field.mp();
			} else if (field.mQ("EOLChar")) {
				if (field.mx()) return eolCharText;
				eolChar = (byte)(field.mZ() & 255);
				eolCharText = field.mp();
			} else if (field.mQ("ACKChar")) {
				if (field.mx()) return ackCharText;
				ackChar = (byte)(field.mZ() & 255);
				ackCharText = field.mp();
			} else if (field.mQ("NAKChar")) {
				if (field.mx()) return nakCharText;
				nakChar = (byte)(field.mZ() & 255);
				nakCharText = field.mp();
			} else if (field.mQ("ReceiveTimeout")) {
				// ReceiveTimeout and LogLevel are stored as given, with no range check.
				if (field.mx()) return receiveTimeout.ToString() ?? "";
				receiveTimeout = field.mZ();
			} else if (field.mQ("LogLevel")) {
				if (field.mx()) return logLevel.ToString() ?? "";
				logLevel = field.mZ();
			} else {
				await base.U(field);
			}
			return "";
		}

		/// <summary>
		/// The base reset runs first, then every field here returns to its initial value, keeping
		/// each byte and its text in step.
		/// </summary>
		public override async Task U() { // Reset state for public members.
			await base.U();
			version = 2;
			startBlockChar = 11;
			endBlockChar = 28;
			eolChar = 13;
			ackChar = 6;
			nakChar = 21;
			receiveTimeout = 0;
			startBlockCharText = "0x0B";
			endBlockCharText = "0x1C";
			eolCharText = "0x0D";
			ackCharText = "0x06";
			nakCharText = "0x15";
			logLevel = 1;
		}

		/// <summary>
		/// An unknown ID raises error 126 instead of being ignored.
		/// </summary>
		public async Task R(string connectionId) { // Abort connection.
			JBY connection = (JBY)gk(connectionId);
			if (connection == null) throw new Jqo(126, "Invalid connection Id.");
			await connection.eb();
		}

		/// <summary>
		/// Every accepted socket becomes a JBY, which the JBY casts in R and cT rely on.
		/// </summary>
		protected internal override AsyncTcpConnection cy(Socket socket, string remoteHost) {
			return new JBY(this, socket, biz, remoteHost);
		}

		internal override async Task cT(int timeout) {
			await base.cT(timeout);
			// When ReceiveTimeout is zero or negative, no connection is checked.
			if (P() > 0) {
				IEnumerator connectionIds = Jq.J(vv());
				while (connectionIds.MoveNext()) {
					string connectionId = (string)connectionIds.Current;
					JBY connection = (JBY)Jq.f<object, object>(vv(), connectionId);
					// An el() of zero or less is skipped; otherwise, once Jod.S() passes it, error
					// 671 is reported and eA is called on the connection.
					if (connection.el() > 0L && Jod.S() > connection.el()) {
						P(connection.V(), 671, "Receive Timeout. Client failed to send full data block; data received as part of the current incoming transfer may be invalid and will be ignored.");
						connection.eA();
					}
				}
			}
		}

		protected internal override async Task Z(string agent, int port, string host) { // Fire OnConnected (with logging).
			Y(agent, "Remote host connected.");
			if (owner != null) {
				owner.FireConnected(agent, port, host);
			}
		}

		/// <summary>
		/// The decision is passed as an array, so the owner can change it in place for the caller.
		/// </summary>
		protected internal override void h(string agent, int port, bool[] accept) { // Fire OnConnectionRequest.
			if (owner != null) {
				owner.FireConnectionRequest(agent, port, accept);
			}
		}

		protected internal override async Task cs(string agent, int port, string desc) { // Fire OnDisconnected (with logging).
			Y(agent, "Remote host disconnected.");
			if (owner != null) {
				owner.FireDisconnected(agent, port, desc);
			}
		}

		public void X(string connectionId) { // Fire OnEndTransfer.
			if (owner != null) {
				owner.FireEndTransfer(connectionId);
			}
		}

		public void B(string connectionId) { // Fire OnStartTransfer.
			if (owner != null) {
				owner.FireStartTransfer(connectionId);
			}
		}

		public void E(string connectionId, long dataItemLength, byte[] data) { // Fire OnTransfer.
			if (owner != null) {
				owner.FireTransfer(connectionId, dataItemLength, data);
			}
		}

		public void B(string connectionId, int level, string message, string logType) { // Fire OnLog.
			if (owner != null) {
				owner.FireLog(connectionId, level, message, logType);
			}
		}

		public void P(string connectionId, int errorCode, string description) { // Fire OnError.
			if (owner != null) {
				owner.FireError(connectionId, errorCode, description);
			}
		}

		public void S(string connectionId, bool complete) { // Fire OnAckIn.
			if (owner != null) {
				owner.FireAckIn(connectionId, complete);
			}
		}

		/// <summary>
		/// As with the connection request, the owner can change ackFilter in place.
		/// </summary>
		public void C(string connectionId, bool[] ackFilter) { // Fire OnAckOut.
			if (owner != null) {
				owner.FireAckOut(connectionId, ackFilter);
			}
		}

		public void Y(string connectionId, string message) { // Log.
			o(connectionId, 1, message, "INFO");
		}

		public void w(string connectionId, string message) { // Verbose.
			o(connectionId, 2, message, "VERBOSE");
		}

		/// <summary>
		/// With logLevel 1, messages from Y at level 1 pass and messages from w at level 2 are
		/// dropped; with logLevel 0 both are dropped.
		/// </summary>
		public void o(string connectionId, int level, string message, string logType) {
			if (level > logLevel) return;
			B(connectionId, level, message, logType);
		}
	}
}
