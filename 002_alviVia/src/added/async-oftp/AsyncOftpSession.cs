using System;
using System.IO;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace alviVia {
	/// <summary>
	/// The async OFTP server engine's session with one client (twin of the sync BtJ): its state,
	/// the settings the server engine AsyncOftpServerEngine reads and writes per connection, the actions a server
	/// runs on it (lc: send a file, an end-to-end response, end the session, interrupt), the
	/// command handlers AsyncOftpSession.CommandDispatch.cs dispatches to and the entry points of the handlers that
	/// pRg/pRh/pRJ/pRp/pRV/pRX/pUZ/pUm hold as state machines. The other pieces hold the packet
	/// reader (N, AsyncOftpSession.Receiving.cs), the dispatch (Up, AsyncOftpSession.CommandDispatch.cs), sending (lK, ld, Ur: AsyncOftpSession.Sending.cs) and the events (AsyncOftpSession.EventsAndTransfers.cs).
	/// </summary>
	internal sealed partial class AsyncOftpSession : Ku {
		private AsyncOftpServerEngine imw;
		private byte[] imx = JY.bil;
		private byte[] R = new byte[4];
		private byte[] G = JY.bil;
		private int k;
		private int imy;
		private int imz;
		private int X;
		private int a;
		private int ina;
		private int D;
		private int inc = 3;
		private bool ind;
		private bool O;
		private bool y;
		private bool ine;
		private bool inf;
		private bool c;
		private bool ing;
		private bool inh;
		private bool ini = true;
		private bool inj = true;
		private bool ink;
		private string inl = "";
		private string inm = "";
		private string l = "";
		private string inn = "";
		private string ino = "";
		private string inp = ".";
		private string[] v = new string[1];
		private string inq = "";
		private string inr = "";
		private string ins = "";
		private string m = "";
		private int inu;
		private int inv;
		private int inw;
		private int inx;
		private int i;
		private long iny;
		private long s;
		private JaJ inz;
		private No ioa;
		private No iob;
		private No ioc;
		private No iod;
		private No ioe;
		private No iof;
		private string d;
		private int iog;
		private string ioh;
		private string ioi;
		private string ioj;
		private int iok;
		private string iol;
		private string iom;
		private string ion;
		private int ioo;
		private string iop;
		private string r;
		private string ioq;
		private int ior;
		private string ios;
		private string iot;
		private string iou;
		private int iov;
		private string iow;
		private string x;
		private int iox;
		private NC ioy;
		private string Z = "";
		private JBz ioz = new JBz();
		private JBz Q = new JBz();
		private JMP ipa = new JMP();
		private JMP ipb = new JMP();
		private JMe ipc = new JMe();
		private JMe ipd = new JMe();
		private JMJ ipe = new JMJ();
		private string ipf = "";
		private string ipg = "";
		private string iph = "";
		private string ipi = "";
		private bool ipj;
		private bool ipk;
		private int ipl = 1;
		private JaJ ipm;
		private byte[] ipn;
		private JaJ ipo;
		private string ipt;
		private int action;

		internal AsyncOftpSession(AsyncOftpServerEngine parent, Socket socket, object userState, string connectionId) : base(parent, socket, userState, connectionId) {
			imw = parent;
			v[0] = "";
			JH(4);
			bf();
		}

		/// <summary>The connection id.</summary>
		private string dkk {
			get { return ((Ku)this).V(); }
		}

		// ---- settings the server engine AsyncOftpServerEngine reads and writes per connection ----

		public new JBz g() { return Q; }
		public new JMP M() { return ipa; }
		public new JMP t() { return ipb; }
		public new int V() { return iox; }
		public void V(int value) { iox = value; }
		public string ne() { return inr; }
		public void BN(string value) { inr = value; }
		public int nL() { return ipa.a(); }
		public void Bx(int value) { ipa.o(value); }
		public string nt() { return inn; }
		public void BW(string value) { inn = value; }
		public void By(string value) { l = value; }
		public string nV() { return ipa.D(); }
		public void Br(string value) { ipa.k(value); }
		public string nx() { return ipa.o(); }
		public void Be(string value) { ipa.g(value); }
		public string nI() { return ino; }
		public void Bg(string value) { ino = value; }
		public bool ng() { return inj; }
		public void BK(bool value) { inj = value; }
		public bool nf() { return ipj; }
		public void Bt(bool value) { ipj = value; }
		public bool nO() { return ipk; }
		public void BI(bool value) { ipk = value; }
		public string Ue() { return ipt; }
		public void lV(string value) { ipt = value; }
		public string nz() { return v.Length != 0 ? v[0] : ""; }
		public int Un() { return ipc.j(); }
		public void lj(int value) { ipc.n(value); }
		public string UU() { return ipc.D(); }
		public void lN(string value) { ipc.k(value); }
		public bool nJ() { return ipa.n(); }
		public void Bs(bool value) { ipa.i(value); }
		public int nH() { return inc; }

		/// <summary>Sets the protocol version, in the session's start command too.</summary>
		public void BZ(int value) {
			inc = value;
			ipa.S(value);
		}

		/// <summary>Whether TLS is used on the connection.</summary>
		public bool nd() { return bp() != 3; }

		/// <summary>The file hash algorithm (0 SHA1, 1 SHA256, 2 SHA512).</summary>
		public int Y() { return ipl; }

		public void Bo(int value) {
			if (value < 0 || value > 2) throw new Jqo(682, "Invalid file hash algorithm value. Valid values are 0 (SHA1), 1 (SHA256) and 2 (SHA512).");
			ipl = value;
		}

		public void Bl(int value) {
			if (value < 0 || value > 2) throw new Jqo(682, "Invalid receipt hash algorithm value. Valid values are 0 (SHA1), 1 (SHA256) and 2 (SHA512).");
			ina = value;
		}

		/// <summary>Whether the creator is signed in the end-to-end responses.</summary>
		public void lo(bool value) {
			ipc.dj(value);
			ipd.dj(value);
		}

		/// <summary>Sets the certificate store of the certificate index V (0 sets kinds 1 to 4 at once).</summary>
		public void F(string store) {
			switch (iox) {
				case 0: iou = d = ioq = ion = store; ioj = null; break;
				case 1: iou = store; break;
				case 2: d = store; break;
				case 3: ioq = store; break;
				case 4: ion = store; break;
				case 10: ioj = store; break;
			}
		}

		/// <summary>Sets the certificate store type of the certificate index V.</summary>
		public void P(int storeType) {
			switch (iox) {
				case 0: iov = iog = ior = ioo = storeType; iok = 0; break;
				case 1: iov = storeType; break;
				case 2: iog = storeType; break;
				case 3: ior = storeType; break;
				case 4: ioo = storeType; break;
				case 10: iok = storeType; break;
			}
		}

		/// <summary>Sets the certificate store password of the certificate index V.</summary>
		public void t(string password) {
			switch (iox) {
				case 0: iow = ioh = ios = iop = password; iol = null; break;
				case 1: iow = password; break;
				case 2: ioh = password; break;
				case 3: ios = password; break;
				case 4: iop = password; break;
				case 10: iol = password; break;
			}
		}

		/// <summary>Sets the certificate subject of the certificate index V.</summary>
		public void q(string subject) {
			switch (iox) {
				case 0: x = ioi = iot = r = subject; iom = null; break;
				case 1: x = subject; break;
				case 2: ioi = subject; break;
				case 3: iot = subject; break;
				case 4: r = subject; break;
				case 10: iom = subject; break;
			}
		}

		/// <summary>The partner's certificate of the server's recipient certificate type.</summary>
		public No nn() {
			switch (imw.GetRecipientCertificateType()) {
				case 0:
				case 1: return iod;
				case 2: return ioa;
				case 3: return iob;
				case 4: return ioc;
				case 11: return iof;
				case 10: return ioe;
			}
			return null;
		}

		/// <summary>The date and time of the file being sent, in the server's date format ("" when none is set).</summary>
		private string nW() {
			if (ioy == null) return "";
			if (inc < 2) return new NC(NC.h(ioy.M("MM/dd/yyyy HH:mm:ss"), false)).M(imw.H());
			return ioy.M(imw.H());
		}

		/// <summary>SendingFileDateTime and ReceivedFileDateTime, then the connection settings of the base.</summary>
		protected internal override async Task<string> U(Jqu setting) {
			if (setting.mQ("SendingFileDateTime")) {
				if (setting.mx()) return Z;
				Z = setting.mJ();
				return "";
			}
			if (setting.mQ("ReceivedFileDateTime") && setting.mx()) {
				return Q.JP() + Q.Jz();
			}
			return await base.U(setting);
		}

		// ---- the session ----

		/// <summary>Ready to send a file: this side is the speaker and the session is idle.</summary>
		public override bool Ae() {
			return c && X == 2;
		}

		/// <summary>Clears what the last file sent left.</summary>
		public override void bf() {
			ResetTransferInfo();
		}

		/// <summary>Interrupt: ends the file being received (ESID 99) or sent.</summary>
		internal override Task cd() {
			return EndFileTransfer();
		}

		/// <summary>The connection was accepted: TLS first when it is used, then the ready message (pUm).</summary>
		public override Task A(int code, string description) {
			pUm machine = new pUm();
			machine.R = this;
			machine.e = AsyncTaskMethodBuilder.Create();
			machine.k = -1;
			machine.e.Start(ref machine);
			return machine.e.Task;
		}

		/// <summary>Starts TLS as the server on the accepted connection.</summary>
		private Task Fy() {
			return Serve(imw.As(), imw.Ac());
		}

		// ---- the TLS events, handed to the component through the server engine with the connection id ----

		public override void FireSSLStatus(string message) {
			imw.FireSSLStatus(dkk, message);
		}

		public override void FireSSLClientAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
			imw.FireSSLClientAuthentication(dkk, certEncoded, certSubject, certIssuer, status, accept);
		}

		/// <summary>
		/// Offers the server's certificate (store type, store, password, subject); one the handler names
		/// instead serves this connection. The client's cipher suites and signature algorithms are not
		/// known before the handshake (SslStream), so they are empty.
		/// </summary>
		protected internal override No FireSSLConnectionRequest(No own) {
			int[] storeType = { own == null ? 99 : own.w() };
			string[] store = { own == null ? "" : JqY.UQ(own.k()) }, password = { own == null ? "" : own.E() }, subject = { own == null ? "*" : own.YE() };
			string[] offered = { store[0], password[0], subject[0] };
			imw.FireSSLConnectionRequest(dkk, "", "", storeType, store, password, subject);
			bool kept = own != null ? storeType[0] == own.w() && store[0] == offered[0] && password[0] == offered[1] && subject[0] == offered[2] : store[0].Length == 0;
			return kept ? own : new No(storeType[0], store[0], password[0], subject[0]);
		}

		/// <summary>Hands data that is not part of a packet to the connection base.</summary>
		private Task C(byte[] data, bool last) {
			return base.N(data, last);
		}

		/// <summary>The connection is closed: reported through the connection base.</summary>
		private Task M(int code, string description) {
			return base.W(code, description);
		}

		/// <summary>Waits for one step of the pump.</summary>
		private Task bU() {
			return bT();
		}

		/// <summary>The speaker changes (a change direction went by); a ready session then reports ReadyToSend.</summary>
		private void Ug() {
			c = !c;
			if (X == 7) X = 2;
			if (X == 6 && !ini || X == 9) X = 2;
			if (Ae()) At();
		}

		/// <summary>A data subrecord header: end of record (bit 7), compressed (bit 6) and the length (6 bits).</summary>
		private static byte w(bool endOfRecord, bool compressed, int length) {
			int header = endOfRecord ? 128 : 0;
			header += compressed ? 64 : 0;
			header += length & 63;
			return (byte)header;
		}

		private static int lt(byte[] header) {
			return header[0] & 63;
		}

		private bool Ux() { return D != 0 && inc >= 3; }
		private bool Uf() { return ind && inc >= 3; }
		private bool UM() { return (D == 2 || D == 3) && inc >= 3; }
		private bool UJ() { return (D == 1 || D == 3) && inc >= 3; }
		private bool UO() { return inf && inc >= 3; }
		private bool UV() { return imw.GetSimplifyTransferEvent(); }

		/// <summary>Routed: the file is for another destination, so it is passed on as it is (no security steps).</summary>
		private bool Ut() {
			return imw.GetAllowRouting() && !ipa.D().Equals(inn);
		}

		private string BV(int algorithm) {
			switch (algorithm) {
				case 0: return "SHA1";
				case 1: return "SHA256";
				case 2: return "SHA512";
				default: return "";
			}
		}

		private int SendSizeKb() {
			if (ipm != null) {
				try {
					return ipm.Qe() / 1024;
				} catch (Exception e) {
					FireError(688, "Failed to get the size of upload stream.(" + Jqo.B(e) + ")");
					return 0;
				}
			}
			try {
				return (int)(new Jox(ins).S() / 1024L);
			} catch (Exception e) {
				FireError(688, "Failed to get the size of sending file.(" + Jqo.B(e) + ")");
				return 0;
			}
		}

		/// <summary>The start file command of the file to send.</summary>
		private void BuildStartFile() {
			ioz.g();
			ioz.n(m);
			ioz.C(ioy ?? new NC(), inc);
			ioz.i(inn);
			ioz.E(l);
			ioz.a(Ux() || Uf() ? 0 : i);
			ioz.F(JMg.P(i, Uf() || Ux(), inv));
			if (Z.Length > 0) ioz.Y(Z, inc);
			ioz.M(SendSizeKb() + 1);
			ioz.cn(inx);
			if (inc != 3) return;
			ioz.z(SendSizeKb() + 1);
			ioz.ci(D);
			if (Ux() || UO()) {
				if (ina < 0 || ina > 2) throw new Jqo(682, "Invalid receipt hash algorithm.");
				ioz.cE(a == 0 ? 1 + 2 * ina : a == 1 ? 2 + 2 * ina : 0);
			} else {
				ioz.cE(0);
			}
			ioz.cS(Uf() ? 1 : 0);
			ioz.cj(Ux() || Uf() ? 1 : 0);
			ioz.j(UO() ? "Y" : "N");
			ioz.S(inr);
		}

		/// <summary>
		/// Runs an action on the session: 3 change direction, 4 send the end-to-end response,
		/// 6 interrupt, 7 send a file and wait until the session is idle again, 8 end the session
		/// (or hand the turn back when this side is not the speaker). An error the action or a
		/// handler raised is thrown at its end.
		/// </summary>
		public async Task lc(int value) {
			if (value == 0) {
				await cd();
				return;
			}
			DR();
			if (!Ay()) return;
			int previous = action;
			action = value;
			try {
				switch (value) {
					case 3:
						if (c) await lK(82);
						if (!Ay() || imx.Length > 4 && imx[4] == 82) y = false;
						break;
					case 4:
						while (!c) await bT();
						await lK(ipc.j() != 0 ? 78 : 69);
						if (imw.GetFireEndResponseOnSend()) {
							e(ipc.R(), ipc.j(imw.H()), ipc.X(), ipc.B(), ipc.H(), ipc.j(), ipc.D(), new string[] { ipc.w() }, ipc.P(), 1);
						}
						break;
					case 6:
						if (ing) {
							await t(99, "Server interrupt.");
							ing = false;
						} else if (inh) {
							inh = false;
						}
						break;
					case 7:
						inh = true;
						BuildStartFile();
						await lK(72);
						try {
							while (!Ae()) await bT();
							if (!inh) throw new Jqo(671, "Unspecified OFTP protocol error. (Server interrupt.)");
						} finally {
							inh = false;
						}
						break;
					case 8:
						if (c) {
							await lK(70);
							if (imw.GetDisconnectAfterEndSession()) await UQ();
						} else {
							await lK(82);
						}
						break;
				}
			} catch (Jqo e) {
				N(e);
			} catch (Exception e) {
				N(new Jqo(e));
			}
			try {
				if (biu != null) {
					if (biu.n() == 201) {
						try {
							await this.d(false, true);
						} catch (Jqo) {
						}
					}
					((JY)this).V();
				}
			} finally {
				action = previous;
			}
		}

		// ---- command handlers ----

		/// <summary>The client's start session command (SSID): its version, identity, buffer size, credit and secure authentication.</summary>
		private void UC() {
			ipb.j(imx, 4);
			BZ(ipb.L());
			ipf = ipb.D();
			ipg = ipb.o();
			ipa.C(ipb.E());
			if (ipb.a() > 999) throw new Jqo(671, "OFTP protocol error.");
			Bx(ipb.a());
			if (inc == 3) Bs(ipb.n());
		}

		/// <summary>The client accepted the start file (SFPA).</summary>
		private void UH() {
			string answer = JqY.UC(imx, 5, imx.Length - 5);
		}

		/// <summary>The client refused the start file (SFNA): its reason is thrown.</summary>
		private void UW() {
			int reason = int.Parse(JqY.UC(imx, 5, 2));
			if (JqY.KQ(JqY.UC(imx, 7, 1), "y")) ipk = true;
			if (inc == 3) {
				int length = int.Parse(JqY.UC(imx, 8, 3));
				if (length > 0) throw new Jqo(671, reason + ": " + JqY.UC(imx, 11, length));
			}
			string message = JMg.k(reason);
			if (reason == 13) message = "File exists and overwrite is set to false.";
			throw new Jqo(671, message);
		}

		/// <summary>Closes the connection.</summary>
		private Task UQ() {
			return this.d(false, false);
		}

		/// <summary>The client refused the end of file (EFNA).</summary>
		private void AS() {
			int reason = int.Parse(JqY.UC(imx, 5, 2));
			string message = "[EFNA:" + reason + "] " + JMg.g(reason);
			if (inc == 3 && imx.Length > 10) {
				string text = JqY.UC(imx, 10, int.Parse(JqY.UC(imx, 7, 3)));
				if (text.Length > 0) message += " (" + text + ")";
			}
			FireError(671, message);
			y = false;
		}

		/// <summary>The client ended the session (ESID): its reason is reported.</summary>
		private void An() {
			int reason = int.Parse(JqY.UC(imx, 5, 2));
			string message = OftpUtil.GetEndSessionReasonText(reason, "");
			if (inc == 3 && imx.Length > 10) {
				string text = JqY.UC(imx, 10, int.Parse(JqY.UC(imx, 7, 3)));
				if (text.Length > 0) message += " (" + text + ")";
			}
			if (reason != 0) FireError(reason == 3 ? 675 : reason == 4 ? 677 : reason == 9 ? 201 : 671, message);
			y = false;
		}

		private Task Ud() {
			pRh machine = new pRh();
			machine.M = this;
			machine.irl = AsyncTaskMethodBuilder.Create();
			machine.W = -1;
			machine.irl.Start(ref machine);
			return machine.irl.Task;
		}

		private Task UK() {
			pRg machine = new pRg();
			machine.b = this;
			machine.X = AsyncTaskMethodBuilder.Create();
			machine.j = -1;
			machine.X.Start(ref machine);
			return machine.X.Task;
		}

		private Task UL() {
			pUZ machine = new pUZ();
			machine.W = this;
			machine.O = AsyncTaskMethodBuilder.Create();
			machine.M = -1;
			machine.O.Start(ref machine);
			return machine.O.Task;
		}

		private Task UY() {
			pRp machine = new pRp();
			machine.Y = this;
			machine.a = AsyncTaskMethodBuilder.Create();
			machine.W = -1;
			machine.a.Start(ref machine);
			return machine.a.Task;
		}

		private Task Uz() {
			pRV machine = new pRV();
			machine.s = this;
			machine.v = AsyncTaskMethodBuilder.Create();
			machine.G = -1;
			machine.v.Start(ref machine);
			return machine.v.Task;
		}

		private Task AM() {
			pRJ machine = new pRJ();
			machine.Y = this;
			machine.a = AsyncTaskMethodBuilder.Create();
			machine.v = -1;
			machine.a.Start(ref machine);
			return machine.a.Task;
		}

		private Task Ag() {
			pRX machine = new pRX();
			machine.a = this;
			machine.v = AsyncTaskMethodBuilder.Create();
			machine.U = -1;
			machine.v.Start(ref machine);
			return machine.v.Task;
		}

		/// <summary>The fields of the connection start (pUm).</summary>
		private sealed partial class pUm {
			public int k;
			public AsyncTaskMethodBuilder e;
			public AsyncOftpSession R;
			private TaskAwaiter irf;
		}
	}
}
