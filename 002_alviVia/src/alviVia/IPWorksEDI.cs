/*
 * Helpers that carry file-transfer work for a SyncFtpSession owner. etL runs a socket connection:
 * on a ready reply it either pushes an upload stream out in chunks or starts a receive. Received
 * blocks go to a download stream, to progress callbacks or through line splitting. etx stores one
 * deferred owner callback and fires it later. eti pairs tokens of a listing line with field names
 * from a header string, etN and eth set up part objects from their constructor or setter
 * arguments, and etK keeps firewall settings that cannot change while its connected flag is set.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security;
using System.Security.Cryptography.X509Certificates;

namespace alviVia
{
	/// <summary>
	/// Holds at most one pending owner callback: each setter records its arguments plus an event
	/// code (1 start, 2 directory entry, 3 progress, 4 end), and the setters never check w(), so a
	/// second call before M replaces the first event's code and shared fields.
	/// </summary>
	internal sealed class etx
	{
		private SyncFtpSession owner = null;
		private object syncLock = null;

		private int pendingEvent = 0;
		private int direction = 0;
		private string dirEntry = "";
		private string fileName = "";
		private bool isDirectory = false;
		private long fileSize = 0;
		private long bytesTransferred = 0;
		private byte[] transferData = ewY.h;
		private string fileTime = "";

		internal etx(SyncFtpSession ownerComponent, object lockObject)
		{
			this.owner = ownerComponent;
			this.syncLock = lockObject;
		}

		internal void M()
		{
			// The slot is cleared before dispatch, so an event queued by the callback itself
			// survives until the next M call.
			int pending = this.pendingEvent;
			this.pendingEvent = 0;

			switch (pending)
			{
				case 1:
					this.owner.FireStartTransfer(this.direction);
					break;
				case 2:
					this.owner.j(this.dirEntry, this.fileName, this.isDirectory, this.fileSize, this.fileTime);
					break;
				case 3:
					this.owner.Ah(this.direction, this.bytesTransferred, this.transferData);
					break;
				case 4:
					this.owner.FireEndTransfer(this.direction);
					break;
			}

			ewz.w(this.syncLock);
		}

		internal bool w()
		{
			return this.pendingEvent == 0;
		}

		internal void E(int transferDirection)
		{
			this.direction = transferDirection;
			this.pendingEvent = 1;
		}

		internal void X(string entry, string name, bool isDir, long size, string time)
		{
			this.dirEntry = entry;
			this.fileName = name;
			this.isDirectory = isDir;
			this.fileSize = size;
			this.fileTime = time;
			this.pendingEvent = 2;
		}

		internal void E(int transferDirection, long transferred, byte[] data)
		{
			this.direction = transferDirection;
			this.bytesTransferred = transferred;
			this.transferData = data;
			this.pendingEvent = 3;
		}

		internal void P(int transferDirection)
		{
			this.direction = transferDirection;
			this.pendingEvent = 4;
		}
	}

	/// <summary>
	/// Owner callbacks use direction 0 on the sending path (QO, mode 2) and 1 on the receiving path
	/// (Qv and the default branch of QO).
	/// </summary>
	internal sealed class etL : exf
	{
		private SyncFtpSession owner = null;
		private long bytesTransferred = 0;
		private int transferMode = 0;
		private BSi uploadStream = null;
		private BSi downloadStream = null;
		private bool waitForReady = false;
		private erL codec = null;
		private string pendingLine = null;
		private bool followFile = false;
		private int pollInterval = 1;

		public etL(SyncFtpSession ownerComponent, object lockObject) : base(lockObject)
		{
			this.owner = ownerComponent;
			nt(true);
			Uz(65536);
		}

		public override void Te(bool value)
		{
			// Cleared before base.Te runs; TT ignores errors once owner is null.
			owner = null;
			try
			{
				base.Te(value);
			}
			catch (Exception) { }
		}

		public void R()
		{
			nQ(owner.S());
			if (owner.j())
			{
				C(((exd)owner).H());
			}
			this.t(owner.X());
			// Unlike OQ, Oh is skipped when ewa.lP(owner.vor) is true; both set waitForReady,
			// which holds QO in its wait loop until i() clears it.
			if (!ewa.lP(owner.vor))
			{
				Oh(owner.UI());
			}
			UC(false);
			waitForReady = true;
			V(true, false);
		}

		public override void OQ(bool value)
		{
			nQ(owner.S());
			if (owner.j())
			{
				C(((exd)owner).H());
			}
			this.t(owner.X());
			Oh(owner.UI());
			UC(false);
			if (value)
			{
				waitForReady = true;
			}
			base.OQ(value);
		}

		public void i()
		{
			waitForReady = false;
		}
		
		public override void Tr(int value)
		{
			base.Tr(value);
		}

		public void P(BSi stream)
		{
			uploadStream = stream;
		}

		public void u(BSi stream)
		{
			downloadStream = stream;
		}

		public void n(long value)
		{
			bytesTransferred = value;
		}

		public override void TT(Exception error)
		{
			if (error != null && owner != null)
			{
				owner.TT(error);
			}
		}
		
		public int H()
		{
			return this.transferMode;
		}

		public void o(int mode)
		{
			this.transferMode = mode;

			// Mode is stored even when it matches no case; values other than 1–6 leave the
			// connection settings unchanged.
			switch (mode)
			{
				case 1:
				case 2:
				case 3:
					nt(false);
					UL(ewY.h);
					break;
				case 4:
				// Modes 4–6 are also the ones Qv routes through ProcessText.
				case 5:
				case 6:
					UL(ewY.U);
					nt(true);
					break;
			}
		}
		
		public void Y(bool enable, int lineLength)
		{
			if (enable)
			{
				codec = new erL();
				// The codec is sized at two thirds of the line length, truncated: 76 gives 76 /
				// 9.0 * 6 = 50.67, so 50.
				codec.B((int)(lineLength / 9.0 * 6));
				nt(false);
				UL(ewY.h);
				// A leftover partial line from an earlier transfer would otherwise be prefixed to
				// the first line of this one.
				pendingLine = null;
			}
			else
			{
				if (this.codec != null)
				{
					this.codec.S();
					this.codec = null;
				}
			}
		}

		public bool D()
		{
			return followFile;
		}

		public void X(bool value)
		{
			this.followFile = value;
		}

		public int w()
		{
			return this.pollInterval;
		}

		public void g(int value)
		{
			this.pollInterval = value;
		}

		private void ProcessText(byte[] data, int mode)
		{
			owner.vin = data;

			string text = ((ewY)owner).S().C(data);

			if (this.codec != null)
			{
				string[] lines = ewa.Uw(text, "\r\n");
				for (int i = 0; i < lines.Length; i++)
				{
					// The last piece is kept as pendingLine when the text does not end in CRLF,
					// because the rest of that line may arrive in the next block; if it is also
					// the only piece, it is appended to an existing pendingLine. With pendingLine
					// "x", text "a\r\nb" delivers "xa" and keeps "b".
					if (i == lines.Length - 1 && !text.EndsWith("\r\n", StringComparison.Ordinal))
					{
						this.pendingLine = (i == 0 && this.pendingLine != null) ? this.pendingLine + lines[i] : lines[i];
					}
					else
					{
						if (i == 0 && this.pendingLine != null)
						{
							lines[i] = this.pendingLine + lines[i];
							this.pendingLine = null;
						}

						owner.a(lines[i], mode);
					}
				}
			}
			else
			{
				owner.a(text, mode);
			}
		}

		protected internal override bool vv()
		{
			return !this.vJ();
		}

		protected internal override bool OK(System.Net.Sockets.Socket socket)
		{
			string remoteHost = ewz.C(socket);
			// When the reported peer equals owner.OH() but differs from owner.Ue(), and owner.j()
			// is true, Ue() is recorded as the remote host instead of the socket's address.
			if (remoteHost.Equals(owner.OH()) && !remoteHost.Equals(owner.Ue()) && owner.j())
			{
				Os(owner.Ue());
			}
			else
			{
				Os(remoteHost);
			}

			Ur(ewz.a(socket));
			B(false);
			Uf(socket);
			V(true, false);

			return true;
		}

		public override void QO(int code, string description)
		{
			// Blocks until i() clears waitForReady or vJ() turns false, calling vb() on each pass.
			while (this.waitForReady && this.vJ())
			{
				vb();
			}

			if (!this.vJ())
			{
				if (code != 0) this.transferMode = 0;
			}
			else if (UA() == 2 && vqp == 0)
			{
				vqp = 2;
				nK(0);
			}
			else if (owner != null)
			{
				switch (this.transferMode)
				{
					case 2:
						try
						{
							owner.FireStartTransfer(0);

							// yg() of 0 falls back to a 64 KiB buffer.
							byte[] buffer = new byte[yg() == 0 ? 65536 : yg()];
							int read = 0;
							edz timer = new edz().g(this.pollInterval);
							bool keepWaiting;

							do
							{
								// Reading stops when Af returns 0 or less, or when vJ() turns
								// false partway through.
								while ((read = uploadStream.Af(buffer, 0, buffer.Length)) > 0)
								{
									if (!this.vJ())
									{
										break;
									}

									if (this.codec != null)
									{
										// With a codec, the encoded output is sent whole, not
										// the count read, since encoding changes the size.
										byte[] encoded = this.codec.B(buffer, 0, read);

										k(encoded, 0, encoded.Length, 3);
									}
									else
									{
										k(buffer, 0, read, 3);
									}

									// The count is the raw bytes read, not the encoded length
									// sent.
									this.bytesTransferred += read;
									// While following a file the total is reported as -1.
									owner.Ah(0, (this.followFile ? -1 : this.bytesTransferred), ewY.h);

									// The timer restarts after every chunk, so the wait below is
									// measured from the last data read.
									timer = new edz().g(this.pollInterval);
								}

								// After the stream runs dry, follow mode keeps polling through
								// owner.vb() as long as timer.BA(edz.w()) is positive; otherwise
								// the loop ends.
								keepWaiting = this.followFile && read <= 0 && timer.BA(edz.w()) > 0;
								if (keepWaiting)
								{
									owner.vb();
								}
							}
							while (keepWaiting);
						}
						catch (IOException ioError)
						{
							string message = "Could not read LocalFile: "
								+ ewr.n(ioError);
							owner.TT(new ewr(303, message));
						}
						catch (Exception error)
						{
							owner.FireError(303, error.Message);
						}
						finally
						{
							// End of transfer and V(false, false) run on success and on both error
							// paths; QU skips its own end event for mode 2 for this reason.
							owner.FireEndTransfer(0);
							V(false, false);
						}
						break;
					default:
						owner.FireStartTransfer(1);
						UC(true);
						break;
				}
			}
		}

		public override void QU(int code, string description)
		{
			// A trailing line without CRLF is delivered only here, at the end of the transfer.
			if (this.pendingLine != null)
			{
				owner.a(this.pendingLine, this.transferMode);
				this.pendingLine = null;
			}
			if (this.transferMode != 2)
			{
				owner.FireEndTransfer(1);
			}

			if (this.codec != null)
			{
				this.codec.S();
				this.codec = null;
			}

			// The mode is reset after every completed transfer, so o must be called again before
			// the next one.
			this.transferMode = 0;
		}

		public override void Qv(byte[] data, bool last)
		{
			if (this.codec != null)
			{
				// Decoding happens before counting, so bytesTransferred tracks decoded length in
				// every mode, including modes 0 and 2, which deliver nothing here.
				data = this.codec.o(data, 0, data.Length);
			}

			this.bytesTransferred += data.Length;

			switch (this.transferMode)
			{
				case 3:
					try
					{
						downloadStream.WQ(data, 0, data.Length);

						owner.Ah(1, this.bytesTransferred, ewY.h);
					}
					catch (IOException ioError)
					{
						string message = "Can't write to LocalFile: "
							+ ewr.n(ioError);
						// Unlike the upload path, a local write failure is thrown as error 304
						// rather than passed to owner.TT.
						throw new ewr(304, message);
					}
					break;
				case 1:
					owner.Ah(1, this.bytesTransferred, data);
					break;
				case 4:
				case 5:
				case 6:
					ProcessText(data, this.transferMode);
					break;
			}
		}

		public override void FireError(int code, string description)
		{
			owner.FireError(code, "[DI] " + description);
		}

		public override void Tx(int value)
		{
			owner.Tx(value);
			base.Tx(value);
		}

		public override void FireSSLStatus(string message)
		{
			owner.FireSSLStatus("[DI] " + message);
		}
	}

	internal sealed class eti
	{
		string[] fieldNames = null;
		string format = null;

		bool isDirectory = false;
		long fileSize = 0;
		string fileTime = "";
		string fileName = "";

		internal eti(string s)
		{
			S(s);
		}

		public string o()
		{
			return this.format;
		}

		/// <summary>
		/// The raw string is kept in format; fieldNames holds its trimmed tokens split on spaces
		/// and semicolons, in order.
		/// </summary>
		public void S(string sContDisp)
		{
			Bha parts = new Bha();
			Bhz tokenizer = new Bhz(sContDisp, " ;");
			while (tokenizer.i())
			{
				string next = tokenizer.E();
				next = next.Trim();
				parts.Add(next);
			}

			fieldNames = (string[])parts.ToArray(typeof(string));
			format = sContDisp;
		}

		public bool B()
		{
			return this.isDirectory;
		}

		public long n()
		{
			return this.fileSize;
		}

		public string t()
		{
			return this.fileTime;
		}

		public string V()
		{
			return this.fileName;
		}

		public void j(string line)
		{
			Bhz tokenizer = new Bhz(line, " ;");
			this.fileTime = "";
			// Tokens pair with field names by position, stopping at whichever list ends first;
			// names that match none of the three fields are skipped. fileTime is reset per line,
			// but fileName and fileSize keep their previous values when the line lacks them.
			for (int i = 0; i < fieldNames.Length && tokenizer.i(); i++)
			{
				string value = tokenizer.E();
				string field = fieldNames[i];
				if (ewa.UT(field, "filename"))
				{
					this.fileName = value;
				}
				else if (ewa.UT(field, "filetime"))
				{
					// Several filetime fields are joined with single spaces: tokens "t1" and "t2"
					// give "t1 t2".
					if (this.fileTime.Length > 0)
					{
						this.fileTime += " ";
					}
					this.fileTime += value;
				}
				else if (ewa.UT(field, "filesize"))
				{
					// long.Parse throws on a non-numeric token.
					this.fileSize = long.Parse(value);
				}
			}
		}
	}

	internal sealed class etN : exv
	{
		public etN() : this("", "", null, "") { }
		public etN(string f) : this(f, "", null, "") { }
		/// <summary>
		/// Note the swap: the first argument becomes the name and the second the path.
		/// </summary>
		public etN(string f, string l) : this(l, f, null, "") { }
		public etN(string f, BSi l) : this("", f, l, "") { }
		public etN(string f, BSi l, string m) : this("", f, l, m) { }

		public etN(string sPath, string sName, BSi iS, string cID)
		{
			// Each empty string or null stream argument is skipped; the cID value is applied
			// first, and R is always called with "attachment" last.
			if (cID.Length > 0) {
				n(cID);
			}

			if (sPath.Length > 0) {
				Y(sPath);
			}

			if (sName.Length > 0) {
				OI(sName);
			}

			if (iS != null) {
				R(iS);
			}

			R("attachment");
		}

		public string n()
		{
			return vui;
		}

		public BSi i()
		{
			return this.hh();
		}

		public override void OI(string f)
		{
			base.OI(f);
			// The name is passed on to vQ only when a stream has already been set.
			if (this.i() != null) {
				vQ(f);
			}
		}

		public void Y(string f)
		{
			gk(f);
		}

		public void R(BSi f)
		{
			if (f != null)
			{
				// A non-null stream first passes the current ci() value to vQ, then is stored
				// through gb.
				vQ(ci());
			}

			gb(f);
		}

		public override System.Object Clone()
		{
			// Shallow copy: the clone shares referenced objects with the original.
			return MemberwiseClone();
		}
	}
	
	internal sealed class etK : ede
	{
		bool connected = false;

		string authorization = "";
		string host = "";
		string password = "";

		int port = 0;
		int firewallType = 0;

		string user = "";

		bool autoDetect = false;
		string auxValue1 = "";
		string auxValue2 = "";
		bool auxFlag1 = true;
		bool auxFlag2 = false;

		public etK() : base()
		{
		}

		public string j()
		{
			return this.authorization;
		}

		public string w()
		{
			return this.host;
		}

		public string L()
		{
			return this.password;
		}

		public int n()
		{
			return this.port;
		}

		public int k()
		{
			return this.firewallType;
		}

		public string X()
		{
			return this.user;
		}

		public bool M()
		{
			return this.connected;
		}

		public bool E()
		{
			return this.autoDetect;
		}

		public bool q()
		{
			return this.auxFlag2;
		}

		public string S()
		{
			return this.auxValue1;
		}

		public string F()
		{
			return this.auxValue2;
		}

		/// <summary>
		/// Every firewall setter except V, u, R and z throws error 211 while GM(true) is in effect;
		/// null strings are stored as empty.
		/// </summary>
		public void M(string value)
		{
			if (this.connected)
			{
				throw new ewr(211, "Cannot change Firewall Authorization while connected.");
			}

			this.authorization = value != null ? value : "";
		}

		public void w(string value)
		{
			if (this.connected)
			{
				throw new ewr(211, "Cannot change Firewall Host while connected.");
			}

			this.host = value != null ? value : "";
		}

		public void B(string value)
		{
			if (this.connected)
			{
				throw new ewr(211, "Cannot change Firewall Password while connected.");
			}

			this.password = value != null ? value : "";
			// Changing user or password rebuilds authorization, replacing any value set directly
			// through M.
			UpdateAuthorization();
		}

		public void D(int value)
		{
			if (this.connected)
			{
				throw new ewr(211, "Cannot change Firewall Port while connected.");
			}

			this.port = value;
		}

		public void k(int value)
		{
			if (this.connected)
			{
				throw new ewr(211, "Cannot change Firewall Type while connected.");
			}

			this.firewallType = value;

			// A port of 0 gets a default when a type is set: type 1 gives 80, any other nonzero
			// type gives 1080; an explicit port is kept.
			if (this.port == 0 && value != 0)
			{
				port = value == 1 ? 80 : 1080;
			}
		}

		public void i(string value)
		{
			if (this.connected)
			{
				throw new ewr(211, "Cannot change Firewall User while connected.");
			}

			this.user = value != null ? value : "";
			UpdateAuthorization();
		}

		public void n(bool value)
		{
			if (this.connected)
			{
				throw new ewr(211, "Cannot change Firewall AutoDetect while connected.");
			}

			this.autoDetect = value;
		}

		public void R(bool value)
		{
			this.auxFlag2 = value;
		}

		public void V(string value)
		{
			this.auxValue1 = value;
		}

		public void u(string value)
		{
			this.auxValue2 = value;
		}

		private void UpdateAuthorization()
		{
			// Both empty clears authorization; otherwise "user:password" is passed through an eLw
			// configured with M(1) and B(65535), and the result of tG(2) is converted by ewa.Bq.
			if (this.user.Length == 0 && this.password.Length == 0)
			{
				this.authorization = "";
			}
			else
			{
				eLw encoder = new eLw(null, new object());
				encoder.M(1);
				encoder.B(65535);
				encoder.w(ewa.BU(this.user + ":" + this.password));

				try
				{
					encoder.tG(2);
				}
				catch (ewr) { }

				this.authorization = ewa.Bq(encoder.Ux());
			}
		}

		public bool wj()
		{
			return this.auxFlag1;
		}

		public void z(bool value)
		{
			this.auxFlag1 = value;
		}

		public void GM(bool value)
		{
			this.connected = value;
		}


		/// <summary>
		/// connected and auxFlag2 take no part in equality; GetHashCode uses the same fields, so
		/// equal objects hash alike.
		/// </summary>
		public override bool Equals(System.Object obj)
		{
			if (this == obj) return true;

			if (!(obj is etK)) return false;

			etK other = (etK)obj;

			return this.authorization.Equals(other.authorization) &&
				this.host.Equals(other.host) &&
				this.password.Equals(other.password) &&
				this.user.Equals(other.user) &&
				this.auxValue1.Equals(other.auxValue1) &&
				this.auxValue2.Equals(other.auxValue2) &&
				this.autoDetect == other.autoDetect &&
				this.port == other.port &&
				this.firewallType == other.firewallType &&
				this.auxFlag1 == other.auxFlag1;
		}

		public override int GetHashCode()
		{
			return ((((((((this.authorization.GetHashCode() ^
				this.host.GetHashCode()) ^
				this.password.GetHashCode()) ^
				this.user.GetHashCode()) ^
				this.auxValue1.GetHashCode()) ^
				this.auxValue2.GetHashCode()) ^
				this.autoDetect.GetHashCode()) ^
				this.port.GetHashCode()) ^
				this.firewallType.GetHashCode()) ^
				this.auxFlag1.GetHashCode();
		}
	}

	internal sealed class eth : etC
	{
		protected internal byte[] data;

		public eth() : this("", "", "") { }

		public eth(string cEncoding) : this(cEncoding, "", "") { }

		public eth(string cEncoding, string cName, string cFilename) : base(cEncoding, cName, cFilename) { }

		public eth(byte[] cData, string cName, string cFilename) : base(cName, cName, cFilename)
		{
			this.data = cData;
		}
		
		public string S()
		{
			return j();
		}

		public void B(string value)
		{
			Y(value);
		}

		public string i()
		{
			return this.L();
		}

		public void o(string value)
		{
			this.M(value);
		}

		public byte[] q()
		{
			return this.data;
		}

		public void V(byte[] value)
		{
			// When ewa.Be(value) is true, the input is first converted with ewa.w(8, value) before
			// ewa.j produces the stored array.
			if (ewa.Be(value))
				value = ewa.w(8, value);

			this.data = ewa.j(value);
		}

		public void AZ(byte[] buffer, int offset, int length)
		{
			this.data = ewa.B(buffer, offset, length);
		}

		public override System.Object Clone()
		{
			// The data array is shared between the clone and the original.
			return MemberwiseClone();
		}
	}
}
