/*
 * Opens the FTP data connection and secures the control connection. OpenDataConnection waits for a
 * readiness check, copies session settings onto Y, then takes one of two paths. In passive mode it
 * sends EPSV or PASV, parses the host and port from the reply, and connects. In active mode it
 * builds an EPRT or PORT argument and sends it. ConnectAndSecure runs after the base connect and,
 * depending on bp(), may send AUTH, HOST, PBSZ and PROT.
 */
using System;
using System.Threading.Tasks;


namespace alviVia {
	internal sealed partial class AsyncFtpSession : Sz {

		/// <summary>
		/// Establishes the data connection, either passive or active.
		/// </summary>
		private async Task OpenDataConnection() {
			Y.DX("");
			await Y.d(false, false);

			// Polls until Y.tA() is true, awaiting bT() and a 20-unit Y.cT delay each round.
			while (!Y.tA()) {
				await bT();
				await Y.cT(20);
			}
			Y.bO();

			// When bp() is 3 or dla is set, the long settings copy is skipped and only Y.bc(3) is
			// applied.
			if (bp() == 3 || dla) {
				Y.bc(3);
			} else {
				Y.bc(2);
				Y.DH(tU());
				Y.DU(tH());
				Y.DI(tb());
				Y.bb(Ab());
				Y.Dr(tt());
				Y.bA(As());
				Y.Dy(this);
				Jor.o<string>(Y.U("SSLSecurityFlags=" + U("SSLSecurityFlags").Result));
				Jor.o<string>(Y.U("SSLAlgorithmList=" + U("SSLAlgorithmList").Result));
				Y.z(((AsyncTcpConnection)this).D());
				Y.Qy(((AsyncTcpConnection)this).k());
				Y.Ql(z());
				Y.QC(FU());
				Y.Qa(FF());
				Y.C(((AsyncTcpConnection)this).L());
				Y.QT(FL());
				Y.Qb(Fg());
			}

			Y.DJ(true);
			Y.H(t());

			bool verify = dlv;
			bool verifyxfer = dlw;

			// FH() forces both extended forms, so EPSV or EPRT is sent instead of PASV or PORT.
			if (FH()) {
				verify = verifyxfer = true;
				Y.QI(true);
			}

			if (!JqY.bL(cco)) Y.bK(AQ());
			Y.n(dmo, dmp);
			Y.bI(dmt);
			Y.cv(((Md)this).k());

			try {
				if (dll) {
					if (verify) {
						await hE("EPSV");
					} else {
						await hE("PASV");
					};
					// Only replies whose code starts with "22" are parsed.
					if (epb[0] == '2' && epb[1] == '2') {
						if (ccx == null) {
							Y.DK(null);
						} else {
							try {
								Y.DK((hP)ccx.Clone());
							} catch (Exception) {
							}
						}

						// num4 is 0 when there is no "(", and num6 is -1 when there is no ")".
						int num4 = epb.IndexOf("(", StringComparison.Ordinal) + 1;
						int num6 = epb.IndexOf(")", num4, StringComparison.Ordinal);

						// For PASV, a missing "(" makes parsing start at index 4, just past the
						// reply code and space. Non-digits are then trimmed from both ends,
						// leaving "h1,h2,h3,h4,p1,p2".
						if (!verify) {
							if (num4 == 0) {
								num4 = 4;
							}
							if (num6 == -1) {
								num6 = epb.Length;
							}
							while (num4 < epb.Length && !char.IsDigit(epb[num4]))
								num4++;
							while (num6 > num4 && !char.IsDigit(epb[num6 - 1]))
								num6--;
						}

						string left6 = JqY.UO(epb, num4, num6);
						int num9 = 0;
						string str7 = "";

						if (verify) {
							// The EPSV text is split on "|" and field 3 is the port. A non-empty
							// field 1 means field 2 is used as the host; otherwise AI() is used.
							string[] strArray4 = JqY.k(left6, "|", true, true);
							if (strArray4.Length < 4) {
								string strMsg5 = "FTP protocol error: invalid server response to EPSV command.";
								throw new Jqo(141, strMsg5);
							}
							if (strArray4[1].Length > 0) {
								str7 = strArray4[2];
							} else {
								str7 = AI();
							}
							try {
								num9 = int.Parse(strArray4[3]);
							} catch (FormatException exception4) {
								FormatException exception5 = exception4;
								string strMsg4 = "FTP protocol error: cannot parse port (" + Jqo.B(exception5) + ").";
								throw new Jqo(141, strMsg4);
							}
							strArray4 = null;
						} else {
							string[] strArray = JqY.F(left6, ",", true);
							if (strArray.Length < 6) {
								string strMsg = "FTP protocol error: invalid server response to PASV command.";
								throw new Jqo(141, strMsg);
							}
							try {
								// The port is p1*256+p2, so for example 19,137 gives 19*256+137 =
								// 5001.
								for (int count = 0; count < 2; count++) {
									num9 *= 0x100;
									num9 += int.Parse(strArray[4 + count]);
								}
							} catch (FormatException exception2) {
								FormatException exception3 = exception2;
								string strMsg2 = "FTP protocol error: cannot parse port (" + Jqo.B(exception3) + ").";
								throw new Jqo(141, strMsg2);
							}
							// dly passes AI() and the reply's dotted host to j. dlu uses AI()
							// alone. Otherwise the first four fields are joined with dots.
							if (dly) {
								str7 = j(AI(), JqY.E(".", strArray, 0, 4));
							} else {
								if (dlu) {
									str7 = AI();
								} else {
									str7 = JqY.E(".", strArray, 0, 4);
								}
							}
							strArray = null;
						}

						if (Y.Fs() && M()) {
							if (str7.Equals(tw()) && !(AI().Equals(tw())))
								Y.DX(AI());
						}

						Y.by(str7);
						Y.Dz(num9);
						X(num9, null, false);

						// If the first Y.k() fails, the bind address is cleared with bK("") and
						// Y.k() is retried once. A second failure reaches the outer catch.
						int num = 0;
						Jqo jqo2 = null;
						try {
							await Y.k();
						} catch (Jqo jqo) {
							jqo2 = jqo;
							num = 1;
						}
						if (num == 1) {
							FireError(jqo2.n(), "Could not open a connection bound to a specific interface, trying INADDR_ANY.");
							Y.bK("");
							await Y.k();
							jqo2 = null;
						}
						if (dlx) {
							while (!Y.Ay()) {
								await bT();
							}
						}
						left6 = null;
						str7 = null;
					} else {
						// A non-22x reply only raises an error event, and no connection is
						// attempted.
						FireError(0x8d, "Unexpected server reply.");
					}
				} else {
					await Y.Qd(true);
					string eprtString = s;

					// A non-empty s is sent unchanged.
					if (eprtString == null || eprtString.Length == 0) {
						int num2 = Y.AK();
						string ipAddress = JqY.bL(dma) ? Y.AQ() : dma;
						if (verifyxfer) {
							int num3 = 1;
							if (FH()) {
								num3 = 2;
								int index = ipAddress.IndexOf("%", StringComparison.Ordinal);
								if (index > -1) {
									ipAddress = JqY.UO(ipAddress, 0, index);
								}
							}
							// The EPRT form is |1|addr|port|, or |2| when FH() is set. In the |2|
							// case any "%" suffix on the address is removed.
							eprtString = "|" + num3 + "|" + ipAddress + "|" + num2 + "|";
						} else {
							string[] array7 = JqY.F(ipAddress, ".", true);
							// The PORT form is the comma-separated address, then port/256 and
							// port%256. For example, 5001 becomes ...,19,137.
							eprtString = JqY.QJ(",", array7) + "," + (num2 / 0x100) + "," + (num2 % 0x100);
							array7 = null;
						}
						ipAddress = null;
					}

					X(0, eprtString, verifyxfer);
					if (verifyxfer) {
						await w("EPRT", eprtString);
					} else {
						await w("PORT", eprtString);
					}

					eprtString = null;
				}

			} catch (Exception exception8) {
				Exception exception = exception8;
				// Y.u(0) runs before every failure is rethrown wrapped in Jqo.
				Y.u(0);
				throw new Jqo(exception);
			}
		}

		/// <summary>
		/// Runs the operation and releases the signal when called from the owning thread.
		/// </summary>
		private async Task ProcessAndRelease(int value) {
			try {
				await hx(value);
			} finally {
				// This sits in finally, so dmk is released even when hx throws. The release
				// happens only if Jq.Y() is bvu and dmk.o() is false.
				if (ReferenceEquals(Jq.Y(), bvu) && !dmk.o()) {
					dmk.B();
				}
			}
		}

		/// <summary>
		/// Connects and negotiates security and the virtual host on the control connection.
		/// </summary>
		private async Task ConnectAndSecure() {
			await base.M();
			bool tlsNeg = false;
			bool hostNeg = false;
			bool auth = false;
			int num = bp();

			// Case 0 sends AUTH only when tV() is 0x15. Case 1 reads a reply without AUTH. Any
			// other value does neither.
			switch (num) {
				case 0:
					if (tV() == 0x15) {
						auth = true;
					} else {
						await Fc();
					}
					break;
				case 1:
					await Fc();
					break;
				case 2:
					auth = true;
					break;
			}

			if (auth) {
				await hp(false);
				tlsNeg = true;
				// AUTH sends SSL when dlb is set, otherwise TLS. HOST, OE, PBSZ and PROT follow
				// only when dlb is false.
				await w("AUTH", dlb ? "SSL" : "TLS");
				await Fc();

				if (dlb == false) {
					if (!JqY.bL(e)) {
						await w("HOST", e);
						hostNeg = true;
					}

					await OE();

					if (dla == false) {
						await hE("PBSZ 0");
						await hE("PROT P");
					}
				}
			}

			if (tlsNeg == false) {
				await hp(false);
			}

			// HOST is sent here only if the auth branch did not already send it.
			if (hostNeg == false && !JqY.bL(e)) {
				await w("HOST", e);
			}
		}
	}
}
