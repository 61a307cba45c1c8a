using System;
using System.IO;
using System.Threading.Tasks;

namespace alviVia {
	/// <summary>
	/// The async OFTP client engine (twin of the sync SyncOftpClientEngine): the methods the public Oftpclient
	/// component calls (log on and off, send a file, receive files, send an end-to-end response,
	/// change direction, exchange a certificate, trusted certificates, the transfer streams) and
	/// the steps the other pieces call (sending a command, sending a file's data, encoding it,
	/// closing the connection). The pieces jbo.cs and AsyncOftpClientEngine.*.cs hold the settings, the actions (JK),
	/// the reply wait (EB), the packet reader (N) and the command handlers.
	/// </summary>
	internal sealed partial class AsyncOftpClientEngine {
		// ---- the component's methods ----

		/// <summary>Logs on: connects and exchanges the start session commands (Logon).</summary>
		public async Task Ek() {
			JC(0);
			// The server's ready message is held back until EB waits for it.
			await JQ(false);
			await JK(2);
		}

		/// <summary>Ends the session (Logoff): the speaker sends ESID; the connection closes unless told to stay.</summary>
		public async Task Ei() {
			if (!Ay()) return;
			if (iik) {
				await bN(70, false);
				if (J) await Oc();
				else while (Ay()) await bT();
			} else if (J) {
				await Oc();
			}
		}

		/// <summary>Sends a file (SendFile); the virtual file name defaults to the local file's name.</summary>
		public async Task be(string fileName, string virtualFileName) {
			JC(1);
			ija = fileName ?? "";
			string defaultName = ija.Length == 0 ? "" : new Jox(ija).C();
			ijb = virtualFileName.Length == 0 ? defaultName : virtualFileName;
			if (iju == null) iju = new NC();
			ikg = false;
			await JK(19);
		}

		/// <summary>Receives the files the server has (ReceiveFiles), until it ends the session or hands the turn back.</summary>
		public async Task Eg() {
			while (true) {
				OFd = true;
				iig = false;
				await JK(20);
				await JQ(true);
				while (OFd) await bT();
				await JQ(false);
				if (!iig) return;
				await Ja(52);
				if (iio) {
					ijy.dY(Q);
					await JK(21);
					await EB();
					if (ihv[0] == 82) return;
				} else if (ihv[0] == 82 || ihv[0] == 70) {
					return;
				}
			}
		}

		/// <summary>Sends the end-to-end response of a received file (SendEndResponse): positive without a reason code, else negative.</summary>
		public async Task k(string virtualFileName, string virtualFileDate, string destination, string originator, string creator, int reasonCode, string reasonText, string fileHash, string signature) {
			ijy.Y(virtualFileName);
			ijy.w(virtualFileDate, iie);
			ijy.w(destination);
			ijy.t(originator);
			ijy.i(creator);
			ijy.n(reasonCode);
			ijy.k(reasonText);
			ijy.u(fileHash);
			ijy.H(signature);
			await JK(21);
			await EB();
		}

		/// <summary>Hands the turn to the server (ChangeDirection).</summary>
		public Task EH() {
			return bN(82, false);
		}

		/// <summary>Sends a certificate as a certificate exchange file (ExchangeCertificate); the temporary file goes afterwards.</summary>
		public async Task bl(string certificateStore, int exchangeType) {
			bool exported = false;
			try {
				certificateStore = await JMd.a(certificateStore, ikd, ike, iiw, biz);
				exported = true;
				await be(certificateStore, JMg.B(exchangeType));
			} finally {
				if (exported) new Jox(certificateStore).M();
			}
		}

		/// <summary>Imports the trusted certificates (ImportTrustedCerts).</summary>
		public Task EU() {
			return JMd.a(h, ika, ((JY)this).j(), y);
		}

		/// <summary>Whether the client certificate is trusted (ValidateCert).</summary>
		public Task<bool> EM() {
			return Trusted(E(), "No certificate specified. A valid certificate must be specified before calling this method.");
		}

		/// <summary>Whether the recipient certificate is trusted (ValidateRecipientCert).</summary>
		public Task<bool> EV() {
			return Trusted(B(), "No recipient certificate specified. A valid certificate must be specified before calling this method.");
		}

		private async Task<bool> Trusted(No certificate, string missing) {
			if (ika.Count == 0) {
				throw new Jqo(692, "No trusted certs are present. Call ImportTrustedCerts before calling this method.");
			}
			if (certificate == null) throw new Jqo(689, missing);
			try {
				await a(certificate);
				return true;
			} catch (Exception) {
				return false;
			}
		}

		/// <summary>The stream received files are written to (SetDownloadStream).</summary>
		public Task Js(JaJ stream) {
			epe = stream;
			return Task.FromResult(0);
		}

		/// <summary>The stream a file is sent from (SetUploadStream).</summary>
		public Task Jt(JaJ stream) {
			base.v = stream;
			return Task.FromResult(0);
		}

		/// <summary>Processes pending events (DoEvents).</summary>
		public Task m() {
			return cT(0);
		}

		/// <summary>Whether the SSID password is masked ('*') in the protocol trail and the log.</summary>
		public bool Fr() {
			return true;
		}

		// ---- settings ----

		private static string Flag(bool value) {
			return value ? "True" : "False";
		}

		/// <summary>The OFTP settings (Config): a read gives the value, a write sets it; other names go to the base.</summary>
		protected internal override async Task<string> U(Jqu setting) {
			if (setting.mQ("SFIDFormat")) {
				if (setting.mx()) return "UTFV".Substring(Math.Min(ijg, 3), 1);
				int format = "UTFV".IndexOf(setting.mp());
				if (format >= 0 && setting.mp().Length == 1) Jw(format);
			} else if (setting.mQ("RestartPosition")) {
				if (setting.mx()) return ijf + "";
				ijf = setting.mZ();
			} else if (setting.mQ("MaxRecordSize")) {
				if (setting.mx()) return ijd + "";
				ijd = setting.mZ();
			} else if (setting.mQ("RecordCount")) {
				if (setting.mx()) return ije + "";
				ije = setting.mZ();
			} else if (setting.mQ("CreditCount")) {
				if (setting.mx()) return EO() + "";
				JH(setting.mZ());
			} else if (setting.mQ("FileDescription")) {
				if (setting.mx()) return iiz;
				iiz = setting.mJ();
			} else if (setting.mQ("TempPath")) {
				if (setting.mx()) return iiw;
				iiw = setting.mJ();
			} else if (setting.mQ("TrustedCertsData")) {
				if (setting.mx()) return h;
				h = setting.mJ();
			} else if (setting.mQ("EncodeFile")) {
				if (!setting.mx()) {
					string fileName = setting.mJ();
					JaJ stream = null;
					try {
						stream = new Jaw(fileName);
						await k(stream, fileName, true);
					} catch (Exception e) {
						throw new Jqo(679, "Error encoding file: " + Jqo.B(e));
					} finally {
						if (stream != null) {
							try { stream.QN(); } catch (Exception) { }
						}
					}
					return iit;
				}
			} else if (setting.mQ("DecodeFile")) {
				if (!setting.mx()) return await bm(setting.mJ(), setting.mJ());
			} else if (setting.mQ("ConnectionType")) {
				if (setting.mx()) return ijw.j() + "";
				ijw.q(setting.mZ());
			} else if (setting.mQ("ReceivedConnectionType")) {
				if (setting.mx()) return ijx.j() + "";
				ijx.q(setting.mZ());
			} else if (setting.mQ("FriendlyLogFormat")) {
				if (setting.mx()) return Flag(iil);
				iil = setting.mh();
			} else if (setting.mQ("DeleteOnError")) {
				if (setting.mx()) return Flag(iim);
				iim = setting.mh();
			} else if (setting.mQ("FollowRedirects")) {
				if (setting.mx()) return y + "";
				y = setting.mZ();
			} else if (setting.mQ("CertificateType")) {
				if (setting.mx()) return P() + "";
				L(setting.mZ());
			} else if (setting.mQ("RecipientCertificateType")) {
				if (setting.mx()) return X() + "";
				Jy(setting.mZ());
			} else if (setting.mQ("FailOnUntrustedCert")) {
				if (setting.mx()) return Flag(iin);
				iin = setting.mh();
			} else if (setting.mQ("AllowRouting")) {
				if (setting.mx()) return Flag(iiq);
				iiq = setting.mh();
			} else if (setting.mQ("AcceptAnySFIDCode")) {
				if (setting.mx()) return Flag(iir);
				iir = setting.mh();
			} else if (setting.mQ("VirtualFileDateFormat")) {
				if (setting.mx()) return iis;
				iis = setting.mp();
			} else if (setting.mQ("ChangeDirection") && setting.mx()) {
				await EH();
			} else if (setting.mQ("SignNERPCreator")) {
				if (setting.mx()) return Flag(ES());
				JE(setting.mh());
			} else if (setting.mQ("FireEndResponseOnSend")) {
				if (setting.mx()) return Flag(iip);
				iip = setting.mh();
			} else if (setting.mQ("DisconnectAfterEndSession")) {
				if (setting.mx()) return Flag(J);
				J = setting.mh();
			} else if (setting.mQ("EnforceProtocolVersion")) {
				if (setting.mx()) return Flag(c);
				c = setting.mh();
			} else if (setting.mQ("ExchangeBufferSize")) {
				if (setting.mx()) return ijw.E() + "";
				ijw.C(setting.mZ());
			} else if (setting.mQ("ExchangeCertStoreType")) {
				if (setting.mx()) return ikd + "";
				ikd = setting.mZ();
			} else if (setting.mQ("ExchangeCertSubject")) {
				if (setting.mx()) return ike;
				ike = setting.mp();
			} else if (setting.mQ("ReceivedFileDescription") && setting.mx()) {
				return Q.t();
			} else if (setting.mQ("ReceivedFileEncryptionAlg") && setting.mx()) {
				return Q.Jf() + "";
			} else if (setting.mQ("ReceivedFileNameFormat")) {
				if (setting.mx()) return ikf;
				ikf = setting.mp();
			} else if (setting.mQ("ReceivedFileName") && setting.mx()) {
				return A.Length != 0 ? A[0] : "";
			} else if (setting.mQ("SendingFileDateTime")) {
				if (setting.mx()) return Y;
				Y = setting.mp();
			} else if (setting.mQ("ReceivedFileDateTime") && setting.mx()) {
				return Q.JP() + Q.Jz();
			} else if (setting.mQ("SendCDAfterEFPA")) {
				if (setting.mx()) return r + "";
				r = setting.mh();
			} else if (setting.mQ("Retry")) {
				if (setting.mx()) return ikg + "";
				ikg = setting.mh();
			} else if (setting.mQ("AllowRetry")) {
				if (setting.mx()) return ikj + "";
				ikj = setting.mh();
			} else if (setting.mQ("OutgoingERPReasonCode")) {
				if (setting.mx()) return ijy.j() + "";
				ijy.dX(setting.mZ());
			} else if (setting.mQ("OutgoingERPReasonText")) {
				if (setting.mx()) return ijy.D();
				ijy.dU(setting.mp());
			} else if (setting.mQ("ReceiptHashAlgorithm")) {
				if (setting.mx()) return H() + "";
				X(setting.mZ());
			} else if (setting.mQ("FileHashAlgorithm")) {
				if (setting.mx()) return k() + "";
				a(setting.mZ());
			} else {
				return await yJ(setting);
			}
			return "";
		}

		// ---- sending ----

		/// <summary>Writes bytes to the connection.</summary>
		private Task B(byte[] data) {
			return bQ(data);
		}

		/// <summary>Sends a command and handles the server's reply.</summary>
		public Task Ja(int command) {
			return bN(command, true);
		}

		/// <summary>Builds and sends a command; with waitForReply, the reply is waited for and handled (EX).</summary>
		public async Task bN(int command, bool waitForReply) {
			if (command == 78 && iie < 2) throw new Jqo(688, "NERPs are unsupported in protocol version 1.2 and 1.3.");
			JBr packet = new JBr(true);
			try {
				switch (command) {
					case 88: ijw.n(packet); break;
					case 72: ijv.M(packet, iie); break;
					case 82: packet.L("R"); break;
					case 67:
						packet.L("C");
						packet.Y("", 2, "Reserved");
						break;
					case 50:
						packet.L("2");
						packet.D(0, iie == 3 ? 17 : 9, "");
						break;
					case 51:
						packet.L("3");
						packet.L(ikh);
						packet.L(ikj ? "Y" : "N");
						if (iie == 3) {
							packet.D(iki.Length, 3, "Answer Reason Length");
							packet.L(iki);
						}
						break;
					case 53:
						packet.L("5");
						packet.D(99, 2, "");
						break;
					case 52:
						packet.L("4");
						packet.L(iio ? "Y" : "N");
						if (!iio) ikc = 2;
						break;
					case 84:
						packet.L("T");
						packet.D(ije, iie == 3 ? 17 : 9, "");
						packet.D(ijh, iie == 3 ? 17 : 12, "Total Sent");
						break;
					case 80: packet.L("P"); break;
					case 70:
						s.a(packet, iie);
						s.M();
						break;
					case 69: ijy.n(packet, iie, Eq() ? ijm : null, biz, OE()); break;
					case 78: ijy.S(packet, iie, Eq() ? ijm : null, biz, OE()); break;
					case 74: packet.L("J"); break;
				}
				packet.B();
			} catch (Exception e) {
				throw new Jqo(678, "Error building packet to send: " + Jqo.B(e));
			}
			// The reply to a command is held back until it is waited for (EB), so it cannot go by before the wait starts.
			if (waitForReply || Answered(command)) await JQ(false);
			await JX(packet.Y());
			if (waitForReply) {
				await EB();
				await EX();
			}
		}

		/// <summary>Whether the server answers the command with one its sender waits for.</summary>
		private static bool Answered(int command) {
			switch (command) {
				case 52: case 69: case 72: case 74: case 78: case 80: case 82: case 84: case 88: return true;
				default: return false;
			}
		}

		/// <summary>Sends the data of the file being sent, then the end of file (T), and handles the answer.</summary>
		private async Task Oj() {
			ijh = 0;
			string dateTime = Ej();
			I(0, new string[] { ija }, ijb, dateTime, ijv.C(), ijv.E());
			JaJ input = base.v;
			try {
				if (input == null) input = new Jaw(ija);
				if (Eq() && !OE()) ijv.JH();
				iiu = "";
				input = await a(input);
				string reportedFile = iiu.Length > 0 ? iiu : ija;
				int blocksSinceCredit = 1;
				ijh = ije = 0;
				int recordSize = JMg.P(ijg, En() || OO(), ijd);
				byte[] buffer = recordSize > 0 ? new byte[recordSize] : new byte[4096];
				NY reader = new NY(input);
				input = reader;
				JBr block = new JBr(true);
				block.L("D");
				int read;
				while ((read = await input.WG(buffer)) >= 0) {
					int offset = 0;
					int bufferSize = ijw.E();
					ijh += read;
					while (offset < read) {
						int chunk = Math.Min(63, read - offset);
						chunk = Math.Min(chunk, bufferSize - (block.R() + 1));
						bool lastRecord = recordSize != 0 && offset + chunk >= read;
						if (lastRecord) ije++;
						if (recordSize == 0) lastRecord = offset + chunk >= read && !await reader.M();
						block.k(g(lastRecord, false, chunk));
						if (Eq() && !OE()) ijv.cM(JqY.S(buffer, offset, chunk));
						block.B(buffer, offset, chunk);
						offset += chunk;
						if (block.R() >= bufferSize) {
							block.B();
							// After the blocks the server's credit allows, its credit packet (C) is waited for.
							if (blocksSinceCredit == EO()) await JQ(false);
							await JX(block.Y());
							k(0, reportedFile, ijb, dateTime, ijv.C(), ijv.E(), ijh - (read - offset), JY.bil);
							if (blocksSinceCredit == EO()) {
								await EB();
								blocksSinceCredit = 1;
							} else {
								blocksSinceCredit++;
							}
							block = new JBr(true);
							block.L("D");
						}
					}
				}
				if (block.R() > 1) {
					block.B();
					if (blocksSinceCredit == EO()) await JQ(false);
					await JX(block.Y());
					k(0, reportedFile, ijb, dateTime, ijv.C(), ijv.E(), ijh, JY.bil);
					if (blocksSinceCredit == EO()) await EB();
				}
			} catch (Exception e) {
				throw new Jqo(679, "Error sending files specified: " + Jqo.B(e));
			} finally {
				if (input != null && cdk) {
					try {
						input.QN();
						if (B(iiu) > 0) new Jox(iiu).M();
					} catch (IOException) {
					}
				}
				if (Eq() && !OE()) ijv.JO();
			}
			d(0, ija, ijb, dateTime, ijv.C(), ijv.E(), 0, "", ijh, ijv.D(), new bool[] { true });
			await Ja(84);
		}

		/// <summary>Closes the connection.</summary>
		private Task Oc() {
			return this.d(false, false);
		}

		private string HashName(int algorithm) {
			return D(algorithm);
		}

		/// <summary>
		/// Signs, compresses and encrypts the file to send, as the session asks, each step into a
		/// temporary file that replaces the one before. With keep, the result is moved to
		/// "&lt;name&gt;.processed" and null returned; else its path is kept (iiu) to be deleted after sending.
		/// </summary>
		private async Task<JaJ> k(JaJ input, string fileName, bool keep) {
			string basePath = "";
			string currentFile = "";
			if (OO() || En()) basePath = JMg.k(iiw, fileName, biz);
			if (EZ()) {
				if (ijn == null) throw new Jqo(686, "No certificate was specified.");
				Jad signed = new Jad(basePath + ".signed");
				AsyncSmimeEngine signer = new AsyncSmimeEngine(new JMB(this), new object());
				signer.UN(HashName(ikk));
				signer.Uw(false);
				await signer.U("IncludeHeaders=false");
				await signer.U("IncludeInternalHeaders=false");
				signer.UI(false);
				signer.M(ijn);
				await signer.C(input);
				await signer.Y(signed);
				await signer.D();
				input.QN();
				signed.QN();
				if (currentFile.Length > 0) new Jox(currentFile).M();
				currentFile = basePath + ".signed";
				input = new Jaw(currentFile);
			}
			if (En()) {
				Jad compressed = new Jad(basePath + ".compressed");
				input = new JhK(input, "", null);
				byte[] buffer = new byte[65536];
				int read;
				while ((read = await input.k(buffer, 0, buffer.Length)) > 0) await compressed.Al(buffer, 0, read);
				input.QN();
				compressed.QN();
				if (currentFile.Length > 0) new Jox(currentFile).M();
				currentFile = basePath + ".compressed";
				input = new Jaw(currentFile);
			}
			if (OW()) {
				if (p == null && ijs == null) throw new Jqo(685, "No certificate was specified.");
				Jad encrypted = new Jad(basePath + ".encrypted");
				AsyncSmimeEngine encryptor = new AsyncSmimeEngine(new JMB(this), new object());
				encryptor.Uw(false);
				await encryptor.U("IncludeHeaders=false");
				await encryptor.U("IncludeInternalHeaders=false");
				await encryptor.C(input);
				await encryptor.Y(encrypted);
				if (p != null) encryptor.Gn().Add(p);
				if (ijs != null) encryptor.Gn().Add(ijs);
				if (iib == 0) encryptor.Ub("3DES");
				else if (iib == 1) encryptor.Ub("AESCBC256");
				await encryptor.B();
				input.QN();
				encrypted.QN();
				if (currentFile.Length > 0) new Jox(currentFile).M();
				currentFile = basePath + ".encrypted";
				input = new Jaw(currentFile);
			}
			if (keep) {
				input.QN();
				Jox result = new Jox(currentFile);
				string processedFile = Path.Combine(result.w(), fileName + ".processed");
				Jq.r(currentFile, processedFile);
				iit = new Jox(processedFile).fX();
				return null;
			}
			iiu = currentFile;
			return input;
		}
	}
}
