/*
 * Runs an SSH-2 client connection in the calling thread. Received bytes are buffered by Qv and
 * parsed into packets. Each synchronous step (vT's login, opening a channel, a channel request)
 * sends a message and then pumps the connection through Wait until Dispatch has stored the awaited
 * reply or a condition holds. Shared state ties the parts together: kexState holds back ordinary
 * sends during a key exchange, incoming and outgoing switch to new keys at each side's NEWKEYS,
 * and byId maps local channel numbers to their evM for Dispatch. All waiting is bounded by B()
 * seconds when B() is positive.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace alviVia {
	/// <summary>
	/// The sync SSH transport (twin of the async AsyncSshTransport/AsyncSshClient) over the engines' TCP connection (exd):
	/// vT connects, exchanges the version lines, runs the key exchange (curve25519-sha256 or
	/// ecdh-sha2-nistp256/384/521 on eJf/JzK; server host key ssh-ed25519, rsa-sha2-512,
	/// rsa-sha2-256 or ssh-rsa, its signature checked and the key accepted by its SHA256
	/// fingerprint, by AcceptAnyHostKey or by FireSSHServerAuthentication), turns on aes-ctr with
	/// hmac-sha2/sha1 (key sizes from SshAlgorithmSizes) and logs the user in with the password.
	/// Received data is read while the engine pumps (vb): packets are decrypted, checked and
	/// handled; channel messages go to the channel (evM) they name and to the virtual OnChannel*
	/// methods, and a synchronous step waits for its reply (Await). Channels are opened (OpenChannel),
	/// asked for a service (ChannelRequest), fed within the other end's window (SendData) and
	/// closed (CloseChannel).
	/// </summary>
	internal class SyncSshTransport : exd {
		/// <summary>
		/// Sent as the version line and also hashed into the exchange hash, so the text sent and
		/// the text hashed must stay identical. The line ending is added only when sending.
		/// </summary>
		private const string LocalVersion = "SSH-2.0-alviVia_1.0";
		/// <summary>
		/// Each list is in preference order. Choose takes the first of our entries that the server
		/// also offers, and the lists are sent as they stand in our KEXINIT.
		/// </summary>
		private static readonly string[] KexAlgorithms = { "curve25519-sha256", "curve25519-sha256@libssh.org", "ecdh-sha2-nistp256", "ecdh-sha2-nistp384", "ecdh-sha2-nistp521" };
		private static readonly string[] HostKeyAlgorithms = { "ssh-ed25519", "rsa-sha2-512", "rsa-sha2-256", "ssh-rsa" };
		private static readonly string[] Ciphers = { "aes256-ctr", "aes192-ctr", "aes128-ctr" };
		private static readonly string[] Macs = { "hmac-sha2-256", "hmac-sha2-512", "hmac-sha1" };

		/// <summary>
		/// The cipher and MAC of one direction. BlockSize 16 is the AES block, used for packet
		/// alignment and as the size of the first block Parse decrypts.
		/// </summary>
		private sealed class Keys {
			public eJf Cipher;
			public HMAC Mac;
			public int BlockSize = 16;
		}

		private string user = "";
		private string password = "";
		private bool acceptAnyHostKey;
		private string acceptedFingerprints = "";
		private string remoteVersion = "";
		/// <summary>
		/// The host key accepted at the first exchange; a later re-exchange must present the same
		/// bytes.
		/// </summary>
		private byte[] hostKey;

		/// <summary>
		/// Bytes received but not yet consumed; Take drops them from the front as lines and packets
		/// are parsed.
		/// </summary>
		private byte[] raw = new byte[0];
		/// <summary>
		/// The first block of a packet, already decrypted, held while the rest of the packet has
		/// not arrived. This keeps the same bytes from passing through the cipher twice.
		/// </summary>
		private byte[] head;
		/// <summary>
		/// False until the server's version line is read. Until then Parse looks for text lines;
		/// afterwards it looks only for packets.
		/// </summary>
		private bool binary;
		/// <summary>
		/// Packet counters for the MACs. They count every packet from the first, including
		/// unencrypted ones, and wrap as uint.
		/// </summary>
		private uint inSequence, outSequence;
		/// <summary>
		/// incoming and outgoing are the keys in use; null means no encryption or MAC yet. nextIn
		/// and nextOut hold newly derived keys until the matching NEWKEYS (type 21) switches each
		/// direction.
		/// </summary>
		private Keys incoming, outgoing, nextIn, nextOut;

		/// <summary>
		/// 0 means no exchange is running, 1 our KEXINIT is sent, 2 our ephemeral point is sent and
		/// the reply is awaited, 3 our NEWKEYS is sent and the server's is awaited. Send holds back
		/// non-exchange messages while this is not 0.
		/// </summary>
		private int kexState;
		/// <summary>
		/// clientKexInit and serverKexInit keep the exact payloads for the exchange hash. sessionId
		/// is the first exchange hash and is not replaced on re-exchange.
		/// </summary>
		private byte[] clientKexInit, serverKexInit, sessionId, clientPoint;
		private string kex, hostKeyAlgorithm, cipherOut, cipherIn, macOut, macIn;
		private JzK ephemeral;

		/// <summary>
		/// Set only inside Await: the message types Dispatch should capture instead of handling,
		/// the local channel number they must carry (-1 for any), and the captured message.
		/// </summary>
		private int[] awaitTypes;
		private int awaitChannel = -1;
		private ete awaited;

		/// <summary>
		/// channels is the by-name table that ad hands out; byId finds a channel from the recipient
		/// number in incoming messages.
		/// </summary>
		private readonly Hashtable channels = new Hashtable();
		private readonly Dictionary<int, evM> byId = new Dictionary<int, evM>();
		private int nextId;

		public SyncSshTransport(object owner, object context) : base(owner, context) {
		}

		/// <summary>The user name and password of the login.</summary>
		public void Credentials(string userName, string userPassword) {
			// Null becomes empty text, so the login message always carries both strings.
			user = userName ?? "";
			password = userPassword ?? "";
		}

		/// <summary>Accepts any server host key (true), or only those whose SHA256 fingerprints ("SHA256:..." joined by commas) are given, unless FireSSHServerAuthentication accepts it.</summary>
		public void AcceptHostKeys(bool any, string fingerprints) {
			acceptAnyHostKey = any;
			// The list is split only on commas and compared exactly, so an entry with surrounding
			// spaces never matches.
			acceptedFingerprints = fingerprints ?? "";
		}

		/// <summary>The channels of the connection by name.</summary>
		public IDictionary ad() {
			return channels;
		}

		/// <summary>Connects, agrees on the keys and logs the user in.</summary>
		public override void vT() {
			// All per-connection state is reset before connecting, so a second vT starts without
			// old keys, counters or channels.
			raw = new byte[0];
			head = null;
			binary = false;
			inSequence = outSequence = 0;
			incoming = outgoing = nextIn = nextOut = null;
			kexState = 0;
			sessionId = hostKey = null;
			remoteVersion = "";
			channels.Clear();
			byId.Clear();
			base.vT();
			try {
				UM(Encoding.ASCII.GetBytes(LocalVersion + "\r\n"));
				Wait(() => binary, "the server's version");
				// A server KEXINIT parsed while waiting for the version line has already started
				// the exchange through ReceiveKexInit; otherwise it starts here.
				if (kexState == 0 && sessionId == null) StartKeyExchange();
				Wait(() => kexState == 0, "the key exchange");
				ete service = new ete(5);
				service.DD("ssh-userauth");
				// The reply (type 6) is awaited with -1 because it names no channel.
				Send(service);
				Await(-1, 6);
				ete login = new ete(50);
				login.DD(user);
				login.DD("ssh-connection");
				login.DD("password");
				// The false flag marks a plain password login, not a password change.
				login.WriteBool(false);
				login.DD(password);
				Send(login);
				ete reply = Await(-1, 51, 52, 60);
				// Only 52 means success. For 51 the server's list of allowed methods is put into
				// the error; for 60 that part stays empty.
				if (reply.Type() != 52) {
					string methods = reply.Type() == 51 ? reply.dm() : "";
					throw new ewr(1032, "Password authentication failed" + (methods.Length > 0 ? " (the server accepts: " + methods + ")." : "."));
				}
				Log("Logged in as \"" + user + "\".");
			}
			catch (Exception) {
				V(false, true);
				throw;
			}
		}

		/// <summary>Asks the owner whether to trust the server's host key (accept[0], preset from the settings).</summary>
		public virtual void FireSSHServerAuthentication(byte[] key, string fingerprint, string keyAlgorithm, bool[] accept) {
		}

		// ----- channels -----

		/// <summary>Opens a channel and waits for the other end to confirm it.</summary>
		internal void OpenChannel(evM channel) {
			// The local number is registered in byId before sending, so the confirmation, which
			// carries it as the recipient, can be matched by Await and Dispatch.
			channel.LocalId = nextId++;
			// -1 marks a channel that is not confirmed yet; SendData and CloseChannel refuse to
			// act on it.
			channel.RemoteId = -1;
			channel.LocalWindow = evM.MaxWindow;
			byId[channel.LocalId] = channel;
			ete open = new ete(90);
			open.DD(channel.ChannelType());
			open.Qz(channel.LocalId);
			open.Qz(evM.MaxWindow);
			open.Qz(evM.MaxPacket);
			Send(open);
			// 91 confirms and 92 refuses. Both carry our local number first, which Dispatch has
			// already read.
			ete reply = Await(channel.LocalId, 91, 92);
			if (reply.Type() == 92) {
				byId.Remove(channel.LocalId);
				channels.Remove(channel.n());
				// Skips the reason code so dm reads the description.
				reply.dd();
				throw new ewr(1020, "Could not open channel: " + reply.dm());
			}
			channel.RemoteId = reply.dd();
			// The window is an unsigned 32-bit value, so it is masked into a long rather than read
			// as a negative int.
			channel.RemoteWindow = reply.dd() & 0xFFFFFFFFL;
			channel.RemotePacket = reply.dd();
			Log("Opened \"" + channel.ChannelType() + "\" channel [" + channel.n() + "].");
		}

		/// <summary>Asks for a service on a channel ("exec" with its command, "shell", "subsystem" ...) and waits for the answer.</summary>
		internal void ChannelRequest(evM channel, string requestType, string command) {
			ete request = new ete(98);
			request.Qz(channel.RemoteId);
			request.DD(requestType);
			request.WriteBool(true);
			// An empty or null command adds nothing, as for "shell".
			if (!string.IsNullOrEmpty(command)) request.DD(command);
			Send(request);
			if (Await(channel.LocalId, 99, 100).Type() == 100)
				throw new ewr(1033, "Channel request failed: could not start \"" + requestType + "\".");
		}

		/// <summary>Asks for a terminal on a channel (pty-req; modes is the encoded terminal modes).</summary>
		internal void TerminalRequest(evM channel, string terminalType, int width, int height, bool usePixels, string modes) {
			ete request = new ete(98);
			request.Qz(channel.RemoteId);
			request.DD("pty-req");
			request.WriteBool(true);
			request.DD(terminalType);
			// Either the character size or the pixel size is sent, with the other pair as zeros.
			// Width 80 and height 24 without pixels gives 80, 24, 0, 0.
			request.Qz(usePixels ? 0 : width);
			request.Qz(usePixels ? 0 : height);
			request.Qz(usePixels ? width : 0);
			request.Qz(usePixels ? height : 0);
			// modes goes out as one byte string from ewa.BU; null becomes empty.
			request.WriteBytes(ewa.BU(modes ?? ""));
			Send(request);
			if (Await(channel.LocalId, 99, 100).Type() == 100)
				throw new ewr(1033, "Could not open " + terminalType + " terminal for channel [" + channel.n() + "].");
		}

		/// <summary>Sends data on a channel, waiting for window room when the other end's window is used up.</summary>
		internal void SendData(evM channel, byte[] data, int offset, int count) {
			while (count > 0) {
				// Checked on every chunk, because the channel can close while this end waits for
				// window room.
				if (channel.RemoteId < 0 || channel.CloseSent || channel.dC()) throw new ewr(1020, "The channel is not open.");
				if (channel.RemoteWindow <= 0) {
					// After waiting, the loop starts over so the open checks run again before
					// anything is sent.
					Wait(() => channel.RemoteWindow > 0 || channel.dC(), "window room on the channel");
					continue;
				}
				// A chunk is bounded by the other end's packet limit (when it gave one), capped at
				// MaxPacket, and by the window left. If that limit is 16384 and 10000 bytes of
				// window remain, a 50000-byte send goes out as 10000 bytes and then waits for a
				// window adjust.
				int most = channel.RemotePacket > 0 ? Math.Min(channel.RemotePacket, evM.MaxPacket) : evM.MaxPacket;
				int size = (int)Math.Min(Math.Min(count, most), channel.RemoteWindow);
				ete message = new ete(94);
				message.Qz(channel.RemoteId);
				message.WriteBytes(ewa.B(data, offset, size));
				Send(message);
				// The window shrinks by what was sent; only a type 93 message from the other end
				// grows it again.
				channel.RemoteWindow -= size;
				offset += size;
				count -= size;
			}
		}

		/// <summary>Closes a channel from this end: an EOF, then the close, once.</summary>
		internal void CloseChannel(evM channel) {
			// Runs once per channel and only on a confirmed channel. The EOF is skipped if one was
			// already sent.
			if (channel.CloseSent || channel.RemoteId < 0 || !vJ()) return;
			channel.CloseSent = true;
			if (!channel.EofSent()) {
				ete eof = new ete(96);
				eof.Qz(channel.RemoteId);
				Send(eof);
				channel.tG(true);
			}
			ete close = new ete(97);
			close.Qz(channel.RemoteId);
			Send(close);
		}

		/// <summary>Data arrived on a channel (data at the string of data).</summary>
		protected internal virtual void OnChannelData(evM channel, ete data) {
		}

		/// <summary>Extended data arrived on a channel (data at its type code).</summary>
		protected internal virtual void OnChannelExtendedData(evM channel, ete data) {
		}

		/// <summary>The other end asked something of a channel (data after want-reply); result[0] answers it.</summary>
		protected internal virtual void OnChannelRequest(evM channel, string requestType, ete data, bool[] result) {
		}

		/// <summary>The other end closed a channel.</summary>
		protected internal virtual void OnChannelClosed(evM channel) {
		}

		// ----- waiting -----

		/// <summary>Pumps the connection until done holds.</summary>
		private void Wait(Func<bool> done, string what) {
			// There is no deadline when B() is zero or less. The deadline is checked only between
			// pumps, so one vb call may run past it.
			DateTime deadline = B() > 0 ? DateTime.UtcNow.AddSeconds(B()) : DateTime.MaxValue;
			while (true) {
				// Buffered bytes are parsed first, so a reply that has already arrived is found
				// without pumping again.
				Parse();
				if (done()) return;
				if (!vJ()) throw new ewr(1001, "The server closed the connection while waiting for " + what + ".");
				if (DateTime.UtcNow > deadline) throw new ewr(301, "Timeout while waiting for " + what + ".");
				vb();
			}
		}

		/// <summary>Waits for a message of one of the types (for a channel message: to the channel with that number); it is read from after its type (and channel number).</summary>
		private ete Await(int channel, params int[] types) {
			// Set before pumping, because Dispatch checks these fields for every message parsed
			// while waiting.
			awaitTypes = types;
			awaitChannel = channel;
			awaited = null;
			try {
				Wait(() => awaited != null, "message " + string.Join(" or ", Array.ConvertAll(types, t => t.ToString())));
				return awaited;
			}
			finally {
				// Cleared even when an exception is thrown, so later messages of these types go
				// through Dispatch's normal handling.
				awaitTypes = null;
				awaited = null;
			}
		}

		// ----- receiving -----

		public override void Qv(byte[] data, bool complete) {
			// Appends the new bytes to whatever part of a line or packet is still buffered, then
			// parses as much as is complete.
			byte[] joined = new byte[raw.Length + data.Length];
			Buffer.BlockCopy(raw, 0, joined, 0, raw.Length);
			Buffer.BlockCopy(data, 0, joined, raw.Length, data.Length);
			raw = joined;
			Parse();
		}

		private void Take(int count) {
			byte[] rest = new byte[raw.Length - count];
			Buffer.BlockCopy(raw, count, rest, 0, rest.Length);
			raw = rest;
		}

		/// <summary>Reads the version line, then every whole packet received.</summary>
		private void Parse() {
			// Lines before the version line are skipped. A version other than 2.0 or 1.99 throws.
			while (!binary) {
				int end = Array.IndexOf(raw, (byte)10);
				if (end < 0) return;
				// Takes the text up to the newline and removes a trailing carriage return.
				string line = Encoding.UTF8.GetString(raw, 0, end).TrimEnd('\r');
				Take(end + 1);
				if (!line.StartsWith("SSH-", StringComparison.Ordinal)) continue;
				if (!line.StartsWith("SSH-2.0-", StringComparison.Ordinal) && !line.StartsWith("SSH-1.99-", StringComparison.Ordinal))
					throw new ewr(1002, "Unrecognized remote SSH version string format: " + line);
				remoteVersion = line;
				binary = true;
				Log("Remote version: \"" + line + "\".");
			}
			while (true) {
				Keys keys = incoming;
				// Without keys the alignment is 8 bytes; with keys it is the cipher's block size.
				int block = keys != null ? keys.BlockSize : 8;
				if (head == null) {
					if (raw.Length < block) return;
					head = keys != null ? keys.Cipher.D(raw, 0, block, false) : ewa.B(raw, 0, block);
				}
				// The packet length is the first four bytes, big-endian. It excludes itself and
				// the MAC.
				int length = (head[0] << 24) | (head[1] << 16) | (head[2] << 8) | head[3];
				// The length must cover the padding byte and more, stay within 256 KiB, and, with
				// its own four bytes, fill whole blocks. With block 8, a length of 20 gives 24 and
				// is valid; 21 gives 25 and is rejected.
				if (length < 5 || length > 262144 || (4 + length) % block != 0)
					throw new ewr(1015, "Malformed SSH packet (length " + length + ").");
				int macLength = keys != null ? keys.Mac.HashSize / 8 : 0;
				// Returns until the whole packet and its MAC are buffered; head keeps the first
				// block for the next call.
				if (raw.Length < 4 + length + macLength) return;
				byte[] packet = new byte[4 + length];
				Buffer.BlockCopy(head, 0, packet, 0, block);
				int rest = packet.Length - block;
				if (rest > 0) Buffer.BlockCopy(keys != null ? keys.Cipher.D(raw, block, rest, false) : ewa.B(raw, block, rest), 0, packet, block, rest);
				if (keys != null) {
					// The MAC covers the sequence number and the decrypted packet and follows the
					// encrypted bytes. Any mismatched byte fails the connection.
					byte[] mac = Mac(keys, inSequence, packet);
					for (int i = 0; i < macLength; i++)
						if (mac[i] != raw[packet.Length + i]) throw new ewr(1016, "MAC check of an SSH packet failed.");
				}
				Take(packet.Length + macLength);
				head = null;
				// The sequence counts only complete packets, matching the server's count.
				inSequence++;
				int padding = packet[4];
				// The payload lies between the padding length byte and the padding: length - 1 -
				// padding bytes from offset 5.
				if (padding > length - 1) throw new ewr(1015, "Malformed SSH packet (padding " + padding + ").");
				Dispatch(new ete(ewa.B(packet, 5, length - 1 - padding)));
			}
		}

		private evM Channel(ete message) {
			int id = message.dd();
			evM channel;
			if (!byId.TryGetValue(id, out channel)) throw new ewr(1020, "Message for an unknown channel [" + id + "].");
			return channel;
		}

		private void Dispatch(ete message) {
			int type = message.R();
			// A message of an awaited type is captured instead of handled. For a channel wait, its
			// channel number is read and must match.
			if (awaitTypes != null && Array.IndexOf(awaitTypes, type) >= 0) {
				if (awaitChannel < 0) {
					awaited = message;
					return;
				}
				if (message.dd() == awaitChannel) {
					awaited = message;
					return;
				}
				// A message of the right type for another channel is rebuilt and its type reread,
				// so the switch below reads the channel number again from the start.
				message = new ete(message.ToArray());
				message.R();
			}
			evM channel;
			// Message types not listed here, such as a reply arriving outside a wait, are dropped.
			switch (type) {
				// On a disconnect, the reason code is skipped and the description is thrown.
				case 1:
					message.dd();
					throw new ewr(1001, "The server disconnected: " + message.dm());
				case 20:
					// A server KEXINIT, both at connect and when the server starts a re-exchange.
					ReceiveKexInit(message);
					break;
				case 21:
					// The server's NEWKEYS: incoming keys apply from the next packet on. The
					// exchange ends once ours was sent too (state 3).
					incoming = nextIn;
					nextIn = null;
					if (kexState == 3) kexState = 0;
					break;
				case 31:
					// The reply with the server's host key, point and signature is taken only
					// while our point is outstanding.
					if (kexState == 2) ReceiveKexReply(message);
					break;
				case 53:
					Log("Banner: " + message.dm());
					break;
				case 80:
					message.dm();
					// Global requests are refused: when a reply is wanted, a failure (82) is sent.
					if (message.V()) Send(new ete(82));
					break;
				case 93:
					channel = Channel(message);
					// The window grows by an unsigned 32-bit amount, masked as in OpenChannel.
					channel.RemoteWindow += message.dd() & 0xFFFFFFFFL;
					break;
				case 94:
				case 95:
					channel = Channel(message);
					// This is the data length without headers. 9 covers the type byte, channel
					// number and string length; extended data adds a 4-byte type code, giving 13.
					int size = message.ToArray().Length - (type == 94 ? 9 : 13);
					channel.LocalWindow -= size;
					// When less than half the window is left, the other end gets back what it
					// used, restoring the window to MaxWindow. At 40% left, 60% of MaxWindow is
					// granted. No adjust is sent once our close is out.
					if (channel.LocalWindow < evM.MaxWindow / 2 && !channel.CloseSent) {
						ete adjust = new ete(93);
						adjust.Qz(channel.RemoteId);
						adjust.Qz(evM.MaxWindow - channel.LocalWindow);
						Send(adjust);
						channel.LocalWindow = evM.MaxWindow;
					}
					if (type == 94) OnChannelData(channel, message);
					else OnChannelExtendedData(channel, message);
					break;
				case 97:
					channel = Channel(message);
					// The close is answered unless this end already sent one, then the channel is
					// unregistered. The by-name entry is removed only if it holds this same
					// channel.
					if (!channel.CloseSent) {
						channel.CloseSent = true;
						ete close = new ete(97);
						close.Qz(channel.RemoteId);
						Send(close);
					}
					byId.Remove(channel.LocalId);
					if (channels[channel.n()] == channel) channels.Remove(channel.n());
					channel.tw(true);
					OnChannelClosed(channel);
					break;
				case 98:
					channel = Channel(message);
					string requestType = message.dm();
					bool wantReply = message.V();
					// result[0] starts false, so a request the OnChannelRequest override leaves
					// unanswered is refused.
					bool[] result = new bool[1];
					OnChannelRequest(channel, requestType, message, result);
					// A reply is sent only when asked for, and not on a channel this end is
					// closing.
					if (wantReply && !channel.CloseSent) {
						ete reply = new ete(result[0] ? 99 : 100);
						reply.Qz(channel.RemoteId);
						Send(reply);
					}
					break;
			}
		}

		// ----- sending -----

		/// <summary>Sends a message (framed, with the MAC and encrypted once the keys are on); other messages wait while a key exchange runs.</summary>
		private void Send(ete message) {
			byte[] payload = message.ToArray();
			// While a key exchange runs, only exchange messages (types 20 to 49) and a disconnect
			// (1) go out. Any other message waits for the exchange to end, pumping the connection
			// meanwhile.
			if (kexState != 0 && (payload[0] < 20 || payload[0] > 49) && payload[0] != 1) Wait(() => kexState == 0, "the key exchange");
			Keys keys = outgoing;
			int block = keys != null ? keys.BlockSize : 8;
			// Padding brings the 4-byte length, the padding byte and the payload to a whole block,
			// with at least 4 bytes of padding. A 10-byte payload with block 8 gives 15, so
			// padding 1, which is raised to 9 for a 24-byte packet.
			int padding = block - (5 + payload.Length) % block;
			if (padding < 4) padding += block;
			byte[] packet = new byte[5 + payload.Length + padding];
			int length = packet.Length - 4;
			packet[0] = (byte)(length >> 24);
			packet[1] = (byte)(length >> 16);
			packet[2] = (byte)(length >> 8);
			packet[3] = (byte)length;
			packet[4] = (byte)padding;
			Buffer.BlockCopy(payload, 0, packet, 5, payload.Length);
			Buffer.BlockCopy(eJf.X(padding), 0, packet, 5 + payload.Length, padding);
			byte[] wire = packet;
			if (keys != null) {
				// The MAC covers the plain packet with the sequence number and is appended
				// unencrypted after the encrypted bytes.
				byte[] mac = Mac(keys, outSequence, packet);
				byte[] encrypted = keys.Cipher.B(packet, 0, packet.Length, false);
				wire = new byte[encrypted.Length + mac.Length];
				Buffer.BlockCopy(encrypted, 0, wire, 0, encrypted.Length);
				Buffer.BlockCopy(mac, 0, wire, encrypted.Length, mac.Length);
			}
			// Counted for every packet sent, with or without keys.
			outSequence++;
			UM(wire);
		}

		private static byte[] Mac(Keys keys, uint sequence, byte[] packet) {
			byte[] data = new byte[4 + packet.Length];
			data[0] = (byte)(sequence >> 24);
			data[1] = (byte)(sequence >> 16);
			data[2] = (byte)(sequence >> 8);
			data[3] = (byte)sequence;
			Buffer.BlockCopy(packet, 0, data, 4, packet.Length);
			return keys.Mac.ComputeHash(data);
		}

		// ----- key exchange -----

		private void StartKeyExchange() {
			// A 16-byte cookie from eJf.X, then ten name-lists: key exchange, host key, then
			// cipher and MAC for each direction, compression none, and empty language lists.
			ete init = new ete(20);
			init.WriteRaw(eJf.X(16));
			foreach (string[] list in new[] { KexAlgorithms, HostKeyAlgorithms, Ciphers, Ciphers, Macs, Macs, new[] { "none" }, new[] { "none" }, new string[0], new string[0] })
				init.DD(string.Join(",", list));
			// No guessed exchange packet follows; the last value is the reserved zero.
			init.WriteBool(false);
			init.Qz(0);
			// The exact payload is kept for the exchange hash. kexState is set before Send so
			// later ordinary messages wait for the exchange.
			clientKexInit = init.ToArray();
			kexState = 1;
			Send(init);
		}

		private static string Choose(string[] ours, string theirs, string what) {
			// Our order wins: against a server list of aes128-ctr,aes256-ctr, our Ciphers pick
			// aes256-ctr. Having no name in common throws.
			string[] offered = theirs.Split(',');
			foreach (string name in ours)
				if (Array.IndexOf(offered, name) >= 0) return name;
			throw new ewr(1005, "No " + what + " algorithm in common with the server (it offers " + theirs + ").");
		}

		private void ReceiveKexInit(ete message) {
			// When the server starts a re-exchange, our KEXINIT must go out before our ephemeral
			// point.
			if (kexState == 0) StartKeyExchange();
			serverKexInit = message.ToArray();
			// Skips the server's cookie. The lists then come in the same order as ours,
			// client-to-server before server-to-client.
			message.ReadRaw(16);
			kex = Choose(KexAlgorithms, message.dm(), "key exchange");
			hostKeyAlgorithm = Choose(HostKeyAlgorithms, message.dm(), "host key");
			cipherOut = Choose(Ciphers, message.dm(), "cipher");
			cipherIn = Choose(Ciphers, message.dm(), "cipher");
			macOut = Choose(Macs, message.dm(), "MAC");
			macIn = Choose(Macs, message.dm(), "MAC");
			Choose(new[] { "none" }, message.dm(), "compression");
			Choose(new[] { "none" }, message.dm(), "compression");
			Log("Key exchange " + kex + ", host key " + hostKeyAlgorithm + ", " + cipherOut + "/" + macOut + ".");
			ephemeral = eJf.a(Curve());
			// clientPoint takes ephemeral.W when L() holds and Y(false) otherwise. The same bytes
			// go into the exchange hash, so they must not be re-encoded.
			clientPoint = ephemeral.L() ? ephemeral.W : ephemeral.Y(false);
			ete init = new ete(30);
			init.WriteBytes(clientPoint);
			kexState = 2;
			Send(init);
		}

		private int Curve() {
			// Maps the chosen exchange to the curve number that eJf.a takes.
			if (kex.StartsWith("curve25519", StringComparison.Ordinal)) return 5;
			return kex.EndsWith("384", StringComparison.Ordinal) ? 1 : kex.EndsWith("521", StringComparison.Ordinal) ? 2 : 0;
		}

		private string KexHash() {
			// nistp384 uses SHA384 and nistp521 uses SHA512; curve25519 and nistp256 use SHA256.
			return kex.EndsWith("384", StringComparison.Ordinal) ? "SHA384" : kex.EndsWith("521", StringComparison.Ordinal) ? "SHA512" : "SHA256";
		}

		private static byte[] Hash(string name, byte[] data) {
			eJf digest = new eJf();
			digest.R(name);
			digest.M(data, 0, data.Length, true);
			return digest.z();
		}

		private void ReceiveKexReply(ete message) {
			// Reads the server's host key blob, its point and its signature, in that order.
			byte[] key = message.dW();
			byte[] serverPoint = message.dW();
			byte[] signature = message.dW();
			JzK peer = new JzK();
			// The peer key takes the same curve setting as ours before the server's point is
			// loaded.
			peer.uzs = ephemeral.uzs;
			if (peer.L()) peer.W = serverPoint;
			else peer.o(serverPoint);
			eJf agreement = new eJf();
			agreement.H(ephemeral);
			byte[] secret = agreement.D(peer, 99, null, null, null);
			ete exchange = new ete();
			// The exchange hash input follows the order the standard fixes: both version lines,
			// both KEXINIT payloads, the host key, both points, then the shared secret as an
			// mpint. Any change of order makes the server's signature fail.
			exchange.DD(LocalVersion);
			exchange.DD(remoteVersion);
			exchange.WriteBytes(clientKexInit);
			exchange.WriteBytes(serverKexInit);
			exchange.WriteBytes(key);
			exchange.WriteBytes(clientPoint);
			exchange.WriteBytes(serverPoint);
			exchange.WriteMpint(secret);
			byte[] hash = Hash(KexHash(), exchange.ToArray());
			// The host key is accepted before its signature is checked, and both must pass.
			CheckHostKey(key);
			if (!Verify(key, signature, hash)) throw new ewr(1031, "Cannot verify server host key.");
			// Only the first exchange hash becomes the session id. Derive reads it, so it must be
			// set before NewKeys.
			if (sessionId == null) sessionId = hash;
			// Letters A, C and E give the client-to-server IV, key and MAC key; B, D and F give
			// the other direction.
			nextOut = NewKeys(secret, hash, cipherOut, macOut, 'A', 'C', 'E');
			nextIn = NewKeys(secret, hash, cipherIn, macIn, 'B', 'D', 'F');
			kexState = 3;
			// Our NEWKEYS goes out under the old keys and outgoing switches right after. Incoming
			// switches only when the server's NEWKEYS arrives.
			Send(new ete(21));
			outgoing = nextOut;
			nextOut = null;
		}

		private void CheckHostKey(byte[] key) {
			if (hostKey != null) {
				// A re-exchange must present the same key, byte for byte.
				if (!ewa.UO(hostKey, key)) throw new ewr(1030, "Server's host key was different during key renegotiation.");
				return;
			}
			// The fingerprint is "SHA256:" followed by the base64 of the key blob's SHA256 hash,
			// with trailing '=' removed.
			string fingerprint = "SHA256:" + Convert.ToBase64String(Hash("SHA256", key)).TrimEnd('=');
			// accept[0] is preset from the settings, and the FireSSHServerAuthentication override
			// may change it.
			bool[] accept = { acceptAnyHostKey || Array.IndexOf(acceptedFingerprints.Split(','), fingerprint) >= 0 };
			FireSSHServerAuthentication(key, fingerprint, hostKeyAlgorithm, accept);
			if (!accept[0]) throw new ewr(1030, "Server's host key has been rejected by user.");
			hostKey = key;
		}

		private static byte[] Unsigned(byte[] value) {
			// Drops the leading zero bytes of an mpint but keeps at least one: {0, 0x80, 1}
			// becomes {0x80, 1}, and {0} stays {0}.
			int start = 0;
			while (start < value.Length - 1 && value[start] == 0) start++;
			return ewa.B(value, start, value.Length - start);
		}

		/// <summary>Checks the server's signature of the exchange hash with its host key.</summary>
		private bool Verify(byte[] key, byte[] signature, byte[] hash) {
			ete blob = new ete(key);
			string keyType = blob.dm();
			ete sig = new ete(signature);
			string algorithm = sig.dm();
			byte[] value = sig.dW();
			// The signature's algorithm must be the negotiated one, so an ssh-rsa signature is
			// refused when rsa-sha2-512 was agreed.
			if (algorithm != hostKeyAlgorithm) return false;
			eJf verifier = new eJf();
			if (keyType == "ssh-ed25519") {
				JzK edKey = new JzK();
				edKey.uzs = 3;
				// An ed25519 key blob holds the public key as a string after its type name.
				edKey.W = blob.dW();
				verifier.H(edKey);
				return verifier.w(hash, value, false, null);
			}
			// rsa-sha2-256 and rsa-sha2-512 signatures use ssh-rsa key blobs; any other key type
			// fails.
			if (keyType != "ssh-rsa") return false;
			RSAParameters rsa = new RSAParameters();
			// The ssh-rsa blob stores the exponent before the modulus.
			rsa.Exponent = Unsigned(blob.dW());
			rsa.Modulus = Unsigned(blob.dW());
			// A signature shorter than the modulus is left-padded with zeros to the modulus
			// length.
			if (value.Length < rsa.Modulus.Length) {
				byte[] padded = new byte[rsa.Modulus.Length];
				Buffer.BlockCopy(value, 0, padded, padded.Length - value.Length, value.Length);
				value = padded;
			}
			// The digest follows the signature algorithm, with SHA-1 for plain ssh-rsa. The
			// exchange hash is hashed again with it before the check.
			string hashName = algorithm == "rsa-sha2-512" ? "SHA512" : algorithm == "rsa-sha2-256" ? "SHA256" : "SHA1";
			verifier.t(rsa);
			return verifier.u(value, Hash(hashName, hash), hashName);
		}

		/// <summary>The keys of one direction (RFC 4253 section 7.2; sizes from SshAlgorithmSizes).</summary>
		private Keys NewKeys(byte[] secret, byte[] hash, string cipher, string mac, char ivLetter, char keyLetter, char macLetter) {
			byte[] iv = Derive(secret, hash, ivLetter, SshAlgorithmSizes.GetIvLength(cipher));
			byte[] key = Derive(secret, hash, keyLetter, SshAlgorithmSizes.GetKeyLength(cipher));
			byte[] macKey = Derive(secret, hash, macLetter, SshAlgorithmSizes.GetMacKeyLength(mac, false));
			Keys keys = new Keys();
			keys.Cipher = new eJf();
			keys.Cipher.R("aes", key, iv, true, (CipherMode)6, PaddingMode.None, 0, "");
			// Any MAC name other than the two SHA-2 ones gets HMAC-SHA1.
			keys.Mac = mac == "hmac-sha2-512" ? new HMACSHA512(macKey) : mac == "hmac-sha2-256" ? (HMAC)new HMACSHA256(macKey) : new HMACSHA1(macKey);
			return keys;
		}

		/// <summary>
		/// Derivation starts with K1 = HASH(secret, exchange hash, letter, session id), then
		/// appends Kn = HASH(secret, exchange hash, K1..Kn-1) until the output is long enough, and
		/// cuts it to length. With SHA256, a 64-byte request takes one extra round, while a 16-byte
		/// one is just the first 16 bytes of K1.
		/// </summary>
		private byte[] Derive(byte[] secret, byte[] hash, char letter, int length) {
			ete start = new ete();
			start.WriteMpint(secret);
			start.WriteRaw(hash);
			start.QC(letter);
			start.WriteRaw(sessionId);
			string name = KexHash();
			byte[] key = Hash(name, start.ToArray());
			while (key.Length < length) {
				ete more = new ete();
				more.WriteMpint(secret);
				more.WriteRaw(hash);
				more.WriteRaw(key);
				byte[] next = Hash(name, more.ToArray());
				byte[] joined = new byte[key.Length + next.Length];
				Buffer.BlockCopy(key, 0, joined, 0, key.Length);
				Buffer.BlockCopy(next, 0, joined, key.Length, next.Length);
				key = joined;
			}
			return ewa.B(key, 0, length);
		}

		/// <summary>Logs a step of the protocol (log level 2 and up).</summary>
		internal void Log(string message) {
			if (OJ() >= 2) Ws(2, message, "Info");
		}
	}
}
