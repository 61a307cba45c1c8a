/*
 * Runs numbered client steps: JK dispatches on a step number and first runs step 2 when Ay() is
 * false, while EB repeats bT until iii is cleared or Ay() turns false.
 */
#pragma warning disable 1591

namespace alviVia {
	using System;

	internal sealed partial class AsyncOftpClientEngine : Sz {
		public async System.Threading.Tasks.Task JK(int step) {
			// Step overwrites f during the call; the finally block restores it even if a step
			// throws.
			int savedState = f;
			if (step == 0) {
				await cd();
				return;
			}
			bO();
			// When Ay() is false, other steps first run step 2 recursively, and f is not set to
			// step.
			if (step != 2 && !Ay()) {
				await JK(2);
			} else {
				f = step;
			}
			try {
				switch (step) {
					case 2:
						if (!Ay()) {
							await ((Sz)this).M();
							iik = true;
						}
						await EB();
						await Ja(88);
						if (Er()) {
							await Ja(74);
						}
						break;
					case 19:
						iij = true;
						OP();
						await bN(72, false);
						await EB();
						// ihv's first byte is read after EB returns; 51 repeats step 19
						// recursively.
						byte code = ihv[0];
						switch (code) {
							case 50:
								OM();
								await Oj();
								break;
							case 51:
								OV();
								await JK(19);
								break;
							default:
								await EX();
								break;
						}
						break;
					case 20:
						iij = true;
						if (iik) {
							await Ja(82);
						}
						if (!Ay() || ihv[0] == 82) {
							OFd = false;
						}
						break;
					case 21:
						// Repeats bT until iik is true; step 2 is one place that sets it.
						while (!iik) {
							await bT();
						}
						if (ijy.j() != 0) {
							await bN(78, false);
						} else {
							await bN(69, false);
						}
						if (iip) {
							v(ijy.R(), ijy.j(iis), ijy.X(), ijy.B(), ijy.H(), ijy.j(), ijy.D(), new string[]{ijy.w()}, ijy.P(), 1);
						}
						break;
					default:
						break;
				}
			} catch (Jqo jq) {
				// Jqo failures go to N instead of propagating, so the cleanup below still runs.
				iij = false;
				N(jq);
			}
			try {
				if (biu != null) {
					if (biu.n() == 201) {
						try {
							await d(false, true);
						} catch (Jqo) {
						}
					}
					((JY)this).V();
				}
			} finally {
				f = savedState;
				((Md)this).D();
			}
		}

		public async System.Threading.Tasks.Task EB() {
			iii = true;
			await JQ(true);
			await cT(0);
			try {
				// iii is cleared only in finally or by other code, so this loop ends that way or
				// by the throw.
				while (iii) {
					if (!Ay()) {
						throw new Jqo(1120, "Connection dropped by remote host.");
					}
					await bT();
				}
			} finally {
				iii = false;
				Jq.r(biz);
			}
		}

		public async System.Threading.Tasks.Task JX(byte[] data) {
			await B(data);
			bT(0, data);
		}
	}
}
