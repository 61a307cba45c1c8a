/*
 * Provides the transport's shared helpers for cipher work, host key blobs, channel allocation,
 * algorithm negotiation and logging. Incoming bytes are appended to a receive buffer by Y and
 * decrypted in place, either through a JCg cipher or through I, which runs a counter-mode
 * keystream when a counter is supplied. bC picks the key, which may replace mcx, and bS serializes
 * it, while NW hands out channel ids from a wrapping counter and records each channel in mci. The
 * logging helpers filter by the level in mfu before handing text to K and cK, and R names packet
 * types and can mask password bytes before dumping.
 */
using System;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Diagnostics;

namespace alviVia {
	internal abstract partial class AsyncSshTransport : AsyncTcpConnection	{
		static byte[] mcd = { (byte)0x78, (byte)0x9C };

		/// <summary>
		/// With a counter, each block of keystream is a copy of the current counter, which is
		/// advanced after each copy; the whole keystream goes through the transform once and is
		/// XORed with the input. For example, count 20 with a 16-byte counter gives 2 blocks and 32
		/// keystream bytes, advances the counter twice and uses only the first 20 bytes. Without a
		/// counter, the call passes straight to TransformBlock.
		/// </summary>
		protected internal int I(ICryptoTransform transform, byte[] counter, byte[] input, int inputOffset, int count, byte[] output, int outputOffset) {
			if (counter != null) {
				int blocks = (count + counter.Length - 1) / counter.Length;
				byte[] keystream = new byte[blocks * counter.Length];
				for (int j = 0; j < blocks; j++) {
					Array.Copy(counter, 0, keystream, j * counter.Length, counter.Length);
					UZ(counter);
				}
				transform.TransformBlock(keystream, 0, keystream.Length, keystream, 0);
				for (int j = 0; j < count; j++) {
					output[outputOffset + j] = (byte)(keystream[j] ^ input[inputOffset + j]);
				}
				return count;
			}
			return transform.TransformBlock(input, inputOffset, count, output, outputOffset);
		}

		/// <summary>
		/// Increments the array as a big-endian number with carry. For example, {0x00,0xFF} becomes
		/// {0x01,0x00}, and an all-0xFF array wraps to all zeros.
		/// </summary>
		public static void UZ (byte[] counter)
		{
			for (int i = counter.Length - 1; i >= 0; i--) {
				if ((counter [i] & 0xFF) == 255) {
					counter[i] = 0x00;
				}
				else {
					counter[i]++;
					return;
				}
			}
		}

		/// <summary>
		/// Returns 0 when mcx is null or its Yb() is false; otherwise returns mcx.oY().
		/// </summary>
		protected internal int EJ () {
			if (mcx == null || !mcx.Yb ()) {
				return 0;
			}
			return mcx.oY ();
		}
		
		/// <summary>
		/// Values go to the writer in a fixed order per key kind: RSA gives the name, exponent,
		/// modulus; Edwards gives the name chosen by I == 3, then dbr; ECDSA gives the prefixed
		/// curve name, the bare curve name, then the point from S(false); anything else is cast to
		/// DSAParameters and gives P, Q, G, Y.
		/// </summary>
		protected internal byte[] bS(No key) {
			Kf writer = new Kf();
			object parameters = g(key, true);
			if (parameters is RSAParameters) {
				RSAParameters rsaParameters = (RSAParameters) parameters;
				writer.Ur ("ssh-rsa");
				writer.Ud (new L (1, rsaParameters.Exponent).V ());
				writer.Ud (new L (1, rsaParameters.Modulus).V ());
			} else if (parameters is dv) {
				if (((dv)parameters).nA()) {
					dv edwardsParameters = (dv) parameters;
					writer.Ur(edwardsParameters.I == 3 ? "ssh-ed25519" : "ssh-ed448");
					writer.Ud(edwardsParameters.dbr);
				} else {
					dv ecParameters = (dv) parameters;
					string curveName = Ki.F (ecParameters.I);
					writer.Ur ("ecdsa-sha2-" + curveName);
					writer.Ur (curveName);
					writer.Ud (ecParameters.S (false));
				}
			} else {
				DSAParameters dsaParameters = (DSAParameters) parameters;
				writer.Ur ("");
				writer.Ud (new L (1, dsaParameters.P).V ());
				writer.Ud (new L (1, dsaParameters.Q).V ());
				writer.Ud (new L (1, dsaParameters.G).V ());
				writer.Ud (new L (1, dsaParameters.Y).V ());
				
			}
			return writer.k ();
		}

		/// <summary>
		/// Checks mcx first (index 0) and then each entry of mga, stopping at the first key whose
		/// oY() type accepts the algorithm name. The x509v3 names match only when oA() is false. A
		/// match replaces mcx; with no match key ends null and mcx is kept.
		/// </summary>
		protected internal byte[] bC(string algorithm) {
			int index = 0;
			No key = null;
			while(index < mga.Count+1) {
				key = ((index == 0)? mcx: (No)mga[index-1]);
				if (key.oY() == 1) {
					if (algorithm.Equals("ssh-rsa") || algorithm.Equals("rsa-sha2-256") || algorithm.Equals("rsa-sha2-512") || (!key.oA () && algorithm.Equals("x509v3-sign-rsa")))
						break;
				}
				else if (key.oY() == 3) {
					if (algorithm.Equals("ecdsa-sha2-nistp256") || algorithm.Equals("ecdsa-sha2-nistp384") || algorithm.Equals("ecdsa-sha2-nistp521"))
						break;
				} else if (key.oY() == 4) {
					if (algorithm.Equals("ssh-ed25519") || algorithm.Equals("ssh-ed448"))
						break;
				} else {
					if (algorithm.Equals("ssh-dss") || (!key.oA () && algorithm.Equals("x509v3-sign-dss")))
						break;
				}
				key = null;
				index++;
			}
			if(key != null)
				mcx = key;
			// RSA and DSS names, and any current key whose EJ() is 3 or 4, are serialized here by
			// bS; every other case takes its bytes from JU().YU().
			if (JqY.KQ("ssh-rsa", algorithm) || JqY.KQ("rsa-sha2-256", algorithm) || JqY.KQ("rsa-sha2-512", algorithm) || JqY.KQ("rsa-sha2-256-cert-v01@openssh.com", algorithm) || JqY.KQ("rsa-sha2-512-cert-v01@openssh.com", algorithm) || JqY.KQ("ssh-dss", algorithm) || EJ () == 3 || EJ() == 4) {
				return bS(mcx);
			}
			return JU ().YU ();
		}
	
		public JCt EE () {
			return NW("direct-tcpip");
		}

		/// <summary>
		/// Searches for a free id starting at mcj and wrapping modulo JC(). For example, with mcj
		/// 5, JC() 8 and ids 5 and 6 in use, id 7 is chosen. Coming back to mcj means every id is
		/// taken, which throws 1020.
		/// </summary>
		public virtual JCt NW(string channelType) {
			int j = mcj;

			while (Jq.O(mci, j.ToString()) != null) {	
				j = (j + 1) % this.JC();
				if (j == mcj) {
					throw new Jqo(1020, "No channels available.");
				}
			}

			// Stores the chosen id so the next search starts there; because that id is now
			// registered, the next call moves past it.
			mcj = j;
				
			OY("Attempting to open \"" + channelType + "\" channel [" + j.ToString() + "].");				
			JCt channel = S (this, channelType, j.ToString());
			channel.t (j, mck, mcl);
			Jq.l(mci, j.ToString(), channel);

			return channel;

		}

		/// <summary>
		/// Virtual, so an override decides which channel object is built; a null id becomes an
		/// empty string.
		/// </summary>
		protected internal virtual JCt S(AsyncSshTransport session, string channelType, string channelId) {
			return new JCt (session, channelType, ((channelId == null)?"": channelId));
		}

		/// <summary>
		/// Unknown ids throw 1021 rather than returning null.
		/// </summary>
		protected internal JCt bw(string channelId) {
			if (!mci.ContainsKey (channelId))
				throw new Jqo (1021, "Invalid channel id.");
			return (JCt)Jq.O(mci, channelId);
		}

		/// <summary>
		/// The error message lists the remote algorithms so a failed negotiation shows what the
		/// peer offered.
		/// </summary>
		private string B(string[] localAlgorithms, string[] remoteAlgorithms, string kind) {
			string selected = this.b(localAlgorithms, remoteAlgorithms);
			if(selected == null)
			{
				string message = "Could not negotiate " + kind + " algorithm. Remote host supports the following algorithms: \"" + JqY.Kv(remoteAlgorithms, ",") + "\".";
				throw new Jqo(1003, message);
			}
			
			OY("Selected " + kind + " algorithm: \"" + selected + "\".");
			return selected;
		}

		/// <summary>
		/// The order of the first array wins: for preferred {a,b} and supported {b,a} the result is
		/// a. Returns null when nothing matches or either array is empty.
		/// </summary>
		protected internal static string YF(string[] preferred, string[] supported) {
			int i = 0;
			while (i < preferred.Length) {
				int j = 0;
				while (j < supported.Length) {
					if (JqY.KQ(preferred [i], supported [j])) {
						return preferred [i];
					}
					j++;
				}
				i++;
			}
			return null;
		}

		public static int bF(Kf packet) {
			return packet.C(0);
		}

		/// <summary>
		/// Appends length bytes at mem and then decrypts in place from men. A JCg cipher in meh
		/// handles all pending bytes itself; any other cipher gets only whole blocks of size mei.
		/// For example, 37 pending bytes with mei 16 decrypt 32 and leave 5 until more data
		/// arrives. A copy failure keeps the inner exception in the Jqo; a decryption failure
		/// passes only its message.
		/// </summary>
		void Y (byte[] data, int offset, int length) {
			try {
				Array.Copy (data, offset, this.mej, mem, length);
			}
			catch (Exception e) {
				String str = "Packet processing failed: " + Jqo.B (e);
				throw new Jqo (e, 1015, str);
			}
			this.mem += length;
			if (this.Et ()) {
				this.men += ((JCg)this.meh).G (this.mdv, this.mej, this.men, this.mem - this.men, this.mej, this.men);
			} else if (this.meh != null) {
				int num = (this.mem - this.men) / this.mei * this.mei;
				if (num > 0) {
					try {
						this.men += this.I (this.meh, this.mdv, this.mej, this.men, num, this.mej, this.men);
					} catch (Exception e) {
						String str = "Packet decryption failed: " + Jqo.B (e);
						throw new Jqo (1015, str);
					}
				}
			}
		}

		bool EG() {
			return this.s is JCg;
		}
		
		bool Et() {
			return this.meh is JCg;
		}

		bool OO(String cipher)
		{
			return cipher.Equals ("aes128-gcm@openssh.com") || cipher.Equals ("aes256-gcm@openssh.com") || cipher.Equals ("chacha20-poly1305@openssh.com");
		}

		/// <summary>
		/// Works on a copy so the packet that is actually sent is never altered. The packet is
		/// returned unchanged when o() reads 0 or when the method string is not "password";
		/// otherwise YD() bytes starting at the position Y() reports are overwritten with 42 in the
		/// copy.
		/// </summary>
		private byte[] Yt (byte[] packet, int offset) {
			byte[] array = new byte[packet.Length];
			Array.Copy (packet, 0, array, 0, array.Length);
			Kf obj = new Kf (array);
			obj.UT (offset);
			obj.F ();
			obj.Yo ();
			obj.Yo ();
			if (obj.o () == 0) {
				return packet;
			}
			string text = obj.Yo ();
			if (!text.Equals ("password")) {
				return packet;
			}
			obj.n ();
			int num = obj.YD ();
			for (int j = 0; j < num; j++) {
				array [obj.Y () + j] = 42;
			}

			return array;
		}

		/// <summary>
		/// Packets are logged only above level 1, and the bytes are dumped only at level 3.
		/// </summary>
		private void YR(Kf packet, bool outbound) {

			if (mfu > 1)
				this.K (mfu, this.R (packet, outbound, (mfu == 3)), "Info");
		}

		/// <summary>
		/// Builds a single multi-line block from the five lists at level 2 or higher; only the
		/// local side also lists the signature algorithms from q().
		/// </summary>
		private void S(bool local, String[] kexAlgorithms, String[] hostKeyAlgorithms, String[] encryptionAlgorithms, String[] macAlgorithms, String[] compressionAlgorithms) {
			if(mfu >= 2) {
				String text = (local)? "Local Algorithms: ": "Remote Algorithms: ";

				text += "\r\n    Key exchange algorithms: \r\n        ";
				text += JqY.Kv (kexAlgorithms, ",\r\n        ");

				text += "\r\n    Server host key algorithms: \r\n        ";
				text += JqY.Kv (hostKeyAlgorithms, ",\r\n        ");

				text += "\r\n    Encryption algorithms: \r\n        ";
				text += JqY.Kv (encryptionAlgorithms, ",\r\n        ");

				text += "\r\n    MAC algorithms: \r\n        ";
				text += JqY.Kv (macAlgorithms, ",\r\n        ");

				text += "\r\n    Compression algorithms: \r\n        ";
				text += JqY.Kv (compressionAlgorithms, ",\r\n        ");

				if(local) {
					String[] signatureAlgorithms = JqY.Qp (this.q (), ",");
					text += "\r\n    Public key signature algorithms: \r\n        ";
					text += JqY.Kv (signatureAlgorithms, ",\r\n        ");
				}
				
				YL (2, text);
			}
		}

		/// <summary>
		/// The type byte sits at index 5 for outgoing buffers and at index 0 for incoming ones, so
		/// every lookup and the dump use typeOffset. When Fr() is true, type 50 is passed through
		/// Yt before any bytes are logged.
		/// </summary>
		private string R(Kf packet, bool outgoing, bool dump) {
			JoP log = new JoP();
			int typeOffset = (outgoing)? 5: 0;
			byte[] bytes = packet.L();
			if(Fr () && bytes[typeOffset] == 50)
				bytes = Yt(bytes, typeOffset);

			string name = "Unknown";

			switch(bytes[typeOffset]) {
				case 1:
					name = "SSH_MSG_DISCONNECT";
					break;
				case 2:
					name = "SSH_MSG_IGNORE";
					break;
				case 3:
					name = "SSH_MSG_UNIMPLEMENTED";
					break;
				case 4:
					name = "SSH_MSG_DEBUG";
					break;
				case 5:
					name = "SSH_MSG_SERVICE_REQUEST";
					break;
				case 6:
					name = "SSH_MSG_SERVICE_ACCEPT";
					break;
				case 7:
					name = "SSH_MSG_EXT_INFO";
					break;
				case 20:
					name = "SSH_MSG_KEXINIT";
					break;
				case 21:
					name = "SSH_MSG_NEWKEYS";
					break;
				case 30:
					name = "SSH_MSG_KEXDH_INIT";
					break;
				case 31:
					name = "SSH_MSG_KEXDH_REPLY";
					break;
				case 32:
					name = "SSH_MSG_KEX_DH_GEX_INIT";
					break;
				case 33:
					name = "SSH_MSG_KEX_DH_GEX_REPLY";
					break;
				case 34:
					name = "SSH_MSG_KEX_DH_GEX_REQUEST";
					break;
				case 50:
					name = "SSH_MSG_USERAUTH_REQUEST";
					break;
				case 51:
					name = "SSH_MSG_USERAUTH_FAILURE";
					break;
				case 52:
					name = "SSH_MSG_USERAUTH_SUCCESS";
					break;
				case 53:
					name = "SSH_MSG_USERAUTH_BANNER";
					break;
				case 60:
					name = "SSH_MSG_USERAUTH_PK_OK (or SSH_MSG_USERAUTH_INFO_REQUEST)";
					break;
				case 61:
					name = "SSH_MSG_USERAUTH_INFO_RESPONSE";
					break;
				case 63:
					name = "SSH_MSG_USERAUTH_GSSAPI_EXCHANGE_COMPLETE";
					break;
				case 64:
					name = "SSH_MSG_USERAUTH_GSSAPI_ERROR";
					break;
				case 65:
					name = "SSH_MSG_USERAUTH_GSSAPI_ERRTOK";
					break;
				case 66:
					name = "SSH_MSG_USERAUTH_GSSAPI_MIC";
					break;
				case 80:
					name = "SSH_MSG_GLOBAL_REQUEST";
					break;
				case 81:
					name = "SSH_MSG_REQUEST_SUCCESS";
					break;
				case 82:
					name = "SSH_MSG_REQUEST_FAILURE";
					break;
				case 90:
					name = "SSH_MSG_CHANNEL_OPEN";
					break;
				case 91:
					name = "SSH_MSG_CHANNEL_OPEN_CONFIRMATION";
					break;
				case 92:
					name = "SSH_MSG_CHANNEL_OPEN_FAILURE";
					break;
				case 93:
					name = "SSH_MSG_CHANNEL_WINDOW_ADJUST";
					break;
				case 94:
					name = "SSH_MSG_CHANNEL_DATA";
					break;
				case 95:
					name = "SSH_MSG_CHANNEL_EXTENDED_DATA";
					break;
				case 96:
					name = "SSH_MSG_CHANNEL_EOF";
					break;
				case 97:
					name = "SSH_MSG_CHANNEL_CLOSE";
					break;
				case 98:
					name = "SSH_MSG_CHANNEL_REQUEST";
					break;
				case 99:
					name = "SSH_MSG_CHANNEL_SUCCESS";
					break;
				case 100:
					name = "SSH_MSG_CHANNEL_FAILURE";
					break;
			}

			// When mch is non-empty and JCi.g accepts it, types 30 to 34, 40 and 41 are renamed
			// with their GSS names and replace the names chosen above.
			if(mch.Length > 0 && JCi.g(mch)) {
				switch(bytes[typeOffset]) {
					case 30:
						name = "SSH_MSG_KEXGSS_INIT";
						break;
					case 31:
						name = "SSH_MSG_KEXGSS_CONTINUE";
						break;
					case 32:
						name = "SSH_MSG_KEXGSS_COMPLETE";
						break;
					case 33:
						name = "SSH_MSG_KEXGSS_HOSTKEY";
						break;
					case 34:
						name = "SSH_MSG_KEXGSS_ERROR";
						break;
					case 40:
						name = "SSH_MSG_KEXGSS_GROUPREQ";
						break;
					case 41:
						name = "SSH_MSG_KEXGSS_GROUP";
						break;
				}
			}

			// Channel data (type 94) is dumped only when mft is set, even at the dump level.
			if(bytes[typeOffset] == 94 && !mft)
				dump = false;

			// Pads the number so names line up: type 5 gets two spaces, 50 gets one, 100 gets
			// none.
			String padding = (bytes[typeOffset] >= 100)? "": ((bytes[typeOffset] >= 10)? " ": "  ");

			log.n("[SSH] %s packet type (%d)%s%s.", new object[] { outgoing? "Outgoing": "Incoming", bytes[typeOffset], padding, name });

			if(dump) {
				log.j("\r\n");
				log.j(bytes, typeOffset, bytes.Length - typeOffset);
			}

			return log.F();
		}

		/// <summary>
		/// Writes only when mcp is set, adding a trailing CRLF if missing and prefixing "[Debug] ".
		/// </summary>
		void OS(string message)
		{
			if (mcp)
			{
				if (!message.EndsWith("\r\n", StringComparison.Ordinal))
					message += "\r\n";
				cK("[Debug] " + message);
			}
		}
		
		string OC(byte[] data) {
			return this.k(data, 0, data.Length);
		}

		/// <summary>
		/// Formats the bytes as rows of up to 16 values, each followed by a space, with each row
		/// ending in CRLF. end is clamped to data.Length. OC passes the whole array, so 20 bytes
		/// give a row of 16 and a row of 4.
		/// </summary>
		string k(byte[] data, int offset, int length) {
			JaP builder = new JaP();
			int position = offset;
			int end = Math.Min(data.Length, offset + length);
			while(position < end) {
				for(int column = 0; column < 16 && position < data.Length; column++, position++) {
					builder.mQ(JqY.UU(data[position], 1, true));
					builder.mQ(" ");
				}
				builder.mQ("\r\n");
			}
			return builder.V();
		}

		public void OY(string message) {
			this.YL(1, message);
		}

		/// <summary>
		/// The level filter in u applies only to K; cK receives the message at every level.
		/// </summary>
		public void YL(int level, String message) {
			this.u(level, message, "Info");
			this.cK(message);
		}

		/// <summary>
		/// Messages whose level is above mfu are dropped.
		/// </summary>
		public void u(int level, String message, string category) {
			if(level > mfu)
				return;
			this.K(level, message, category);
		}

		/// <summary>
		/// Returns false when JqY.bL holds for the name; otherwise true only for the two x509v3
		/// names.
		/// </summary>
		protected internal static bool ON(string algorithm)
		{
			if (JqY.bL(algorithm))
				return false;
			return JqY.KQ(algorithm, "x509v3-sign-rsa") || JqY.KQ(algorithm, "x509v3-sign-dss");
		}

		/// <summary>
		/// Empty by default; does nothing unless overridden.
		/// </summary>
		protected internal virtual void cQ(JCt channel) {
		}
	}
}
