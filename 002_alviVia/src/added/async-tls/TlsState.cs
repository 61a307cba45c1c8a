using System.Collections.Generic;

namespace alviVia {
	/// <summary>
	/// The state of one TLS handshake and the session it makes (TlsEngine.cno): the versions offered
	/// (d) and agreed (fzv), the randoms (x client, U server), session id (b), master secret (J),
	/// the reading and writing record protection (gal, gao), the key exchange (gak), a
	/// HelloRetryRequest seen (c) with its group (f) and cookie (gax), the side (fzt: client) and a
	/// certificate asked of this side (fzu); then what the engine keeps for TLS 1.3 (the secrets of
	/// the key schedule and the pre-shared key) and the peer's certificate and preferences.
	/// </summary>
	internal sealed class TlsState {
		public bool c;
		public bool fzt;
		public bool fzu;
		public int f;
		public short d;
		public short fzv;
		public byte[] b;
		public byte[] x;
		public byte[] U;
		public byte[] J;
		public byte[] gax;
		public TlsCipherState gal = new TlsCipherState();
		public TlsCipherState gao = new TlsCipherState();
		public qd gak;

		public byte[] Psk;
		public byte[] HandshakeSecret;
		public byte[] ClientSecret;
		public byte[] ServerSecret;
		public byte[] ResumptionSecret;
		public byte[] Context = new byte[0];
		public byte[] ClientVerify;
		public byte[] ServerVerify;
		public string ServerName = "";
		public No Peer;
		public List<int> PeerGroups = new List<int>();
		public List<int> PeerSchemes = new List<int>();

		/// <summary>Starts the key schedule of the agreed hello afresh: drops the derived TLS 1.3 secrets (the master secret and pre-shared key stay).</summary>
		public void n() {
			HandshakeSecret = null;
			ClientSecret = null;
			ServerSecret = null;
			ResumptionSecret = null;
		}

		/// <summary>The hash of data with the suite's hash.</summary>
		public byte[] D(byte[] data) {
			return ox.Y(gal.t != null ? gal.t.Hash : "SHA256", data);
		}

		/// <summary>Takes over every value of other.</summary>
		public void S(TlsState other) {
			c = other.c; fzt = other.fzt; fzu = other.fzu; f = other.f; d = other.d; fzv = other.fzv;
			b = other.b; x = other.x; U = other.U; J = other.J; gax = other.gax; gal = other.gal; gao = other.gao; gak = other.gak;
			Psk = other.Psk; HandshakeSecret = other.HandshakeSecret; ClientSecret = other.ClientSecret; ServerSecret = other.ServerSecret;
			ResumptionSecret = other.ResumptionSecret; Context = other.Context; ClientVerify = other.ClientVerify; ServerVerify = other.ServerVerify;
			ServerName = other.ServerName; Peer = other.Peer; PeerGroups = other.PeerGroups; PeerSchemes = other.PeerSchemes;
		}
	}
}
