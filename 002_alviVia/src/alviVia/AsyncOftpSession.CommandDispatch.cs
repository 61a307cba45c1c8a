/*
 * Reads the message type from imx[4] and runs the matching handler, which often replies through
 * lK. A type with no case falls out of the switch and does nothing. Case 74 encrypts 20 bytes to
 * the certificate iod, sends them and keeps them in G. Case 83 later checks the peer's echo
 * against G. ld sends a JBr record and lP routes a message through Y unless Ut() holds.
 */
using System;
using System.Threading.Tasks;

namespace alviVia {
	internal sealed partial class AsyncOftpSession : Ku {
		private async Task Up(){
			int messageType;
			messageType = imx[4];
			switch (messageType) {
			case 88:
				UC();
				// When inc is 3, imw.RR() must be 2 or equal nJ() taken as 0 or 1. Otherwise the
				// session answers through t with code 12 and stops here.
				if (inc == 3 && imw.RR() != 2 && (nJ() ? 1 : 0) != imw.RR()) {
					await t(12, "Secure authentication requirements incompatible").ConfigureAwait(false);
					return;
				}
				// One-element arrays serve as by-reference slots, so j can change the version, the
				// acceptance flag and the error code and text. BZ then applies whatever version j
				// left.
				int[] versions = new int[] { nH() };
				bool[] accepted = new bool[] { true };
				int[] errorCode = new int[1];
				string[] errorText = new string[] { "" };
				j(ipf, ipg, nH(), versions, accepted, errorCode, errorText);
				BZ(versions[0]);
				if (!accepted[0]) {
					await t(errorCode[0], errorText[0]).ConfigureAwait(false);
				}
				else {
					await lK(88).ConfigureAwait(false);
				}
				return;

			case 72:
				await Ud().ConfigureAwait(false);
				return;

			case 50:
				UH();
				await Ur().ConfigureAwait(false);
				return;

			case 51:
				UW();
				return;

			case 52:
				await UK().ConfigureAwait(false);
				return;

			case 53:
				y = false;
				if (Ay()) {
					if (c) {
						await lK(70).ConfigureAwait(false);
					}
					await UQ().ConfigureAwait(false);
				}
				AS();
				return;

			case 65:
				await UL().ConfigureAwait(false);
				return;

			case 67:
				return;

			case 69:
				await UY().ConfigureAwait(false);
				await lK(80).ConfigureAwait(false);
				return;

			case 74:
				if (iod == null)
					throw new Jqo(671, "Authentication failed: session authentication certificate is not set.");
				// The 20 bytes filled by dL.rr are encrypted to iod and stored in G only after
				// sending. Case 83 compares the reply with them.
				byte[] intBuff;
				intBuff = new byte[20];
				dL.rr(intBuff);
				AsyncSmimeEngine fcrypt = new AsyncSmimeEngine(new JMB(this), new object());
				fcrypt.Uw(false);
				await fcrypt.U("IncludeHeaders=false").ConfigureAwait(false);
				await fcrypt.U("IncludeInternalHeaders=false").ConfigureAwait(false);
				fcrypt.UF(intBuff);
				fcrypt.Gn().Add(iod);
				// An a of 0 selects 3DES and 1 selects AESCBC256. Any other value sets no cipher
				// here.
				switch (a) {
				case 0:
					fcrypt.Ub("3DES");
					break;
				case 1:
					fcrypt.Ub("AESCBC256");
					break;
				}
				await fcrypt.B().ConfigureAwait(false);
				byte[] encrypted = fcrypt.wz();
				JBr buffer = new JBr(true);
				buffer.L("A");
				// The length is written big-endian in two bytes. A 300-byte result gives 0x01 then
				// 0x2C, and only the low 16 bits survive the masks.
				buffer.n((encrypted.Length >> 8) & 0xFF);
				buffer.n(encrypted.Length & 0xFF);
				buffer.w(encrypted);
				await ld(buffer).ConfigureAwait(false);
				G = intBuff;
				return;

			case 78:
				await Uz().ConfigureAwait(false);
				await lK(80).ConfigureAwait(false);
				return;

			case 82:
				// This acts only while ine is set and then clears it, so a repeated 82 has no
				// further effect.
				if (ine) {
					if (ini) {
						ipc.dY(Q);
						await lc(4).ConfigureAwait(false);
					}
					ine = false;
				}
				return;

			case 80:
				if (c) {
					if (inj) {
						await lK(82).ConfigureAwait(false);
					}
				}
				ink = true;
				return;

			case 70:
				y = false;
				await UQ().ConfigureAwait(false);
				An();
				return;

			case 84:
				await AM().ConfigureAwait(false);
				await lK(52).ConfigureAwait(false);
				return;

			case 68:
				await Ag().ConfigureAwait(false);
				return;

			case 83:
				byte[] expRespCert;
				// Bytes 5 to 24 of imx must satisfy Jqz.u against G from case 74, or
				// authentication fails with error 671.
				expRespCert = JqY.S(imx, 5, 20);
				if (!Jqz.u (expRespCert, G))
					throw new Jqo(671, "Authentication failed: Incorrect response data, possible incorrect session authentication certificate.");
				await lK(74).ConfigureAwait(false);
				return;

			}

		}

		internal async Task ld(JBr record){
			JBr W;
			W = record;
			// W.B() is called before W.Y() is read. The same bytes then go to P for sending and to
			// H with 1.
			W.B();
			await P(W.Y(), 0, W.Y().Length, 1).ConfigureAwait(false);
			H(1, W.Y());
		}
		internal async Task<JaJ> lP(JaJ message){
			// When Ut() is true the message comes back unchanged. Otherwise Y handles it with an
			// empty string and false.
			if (Ut())
				return message;
			JaJ result;
			result = await Y(message, "", false).ConfigureAwait(false);
			return result;
		}
	}
}
