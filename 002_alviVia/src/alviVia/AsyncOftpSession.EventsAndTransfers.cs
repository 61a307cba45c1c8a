/*
 * Tracks a transfer state in X from each command code passing through H, reports to imw, checks
 * security settings before authentication and sending, and runs the send and receive loops. H may
 * rewrite the command before it reaches E and the logs. Most public methods forward their
 * arguments to the matching imw method with dkk added as the first argument. C first runs the
 * lF(1) checks and may call bU before it stores file details and calls lc(7). ReceiveFiles keeps
 * calling bT while y is true and runs one more round each time ine is set.
 */
using System;
using System.Threading.Tasks;

namespace alviVia {

	internal sealed partial class AsyncOftpSession : Ku
	{
		/// <summary>
		/// Computed once for the type, by comparing Jox.fp() with '/'.
		/// </summary>
		private static bool isUnixPathSeparator = '/' == Jox.fp();

		/// <summary>
		/// Direction 0 counts as incoming. Code 88 changes X only when outgoing, and code 78 raises
		/// error 687 only when incoming. Codes 51 and 53 raise error 687 in either direction.
		/// </summary>
		private void H(int direction, byte[] command)
		{
			int commandCode = command[4];
			bool incoming = direction == 0;
			switch (commandCode)
			{
			case 73:
				X = 1;
				break;
			case 88:
				if (!incoming) X = 2;
				break;
			case 72:
				X = 3;
				break;
			case 50:
				X = 4;
				break;
			case 51:
				X = 9;
				FireError(687, "File was not accepted by the destination.");
				break;
			case 84:
				X = 5;
				break;
			case 52:
				X = 6;
				break;
			case 53:
				X = 6;
				FireError(687, "File was not successfully received by the destination.");
				break;
			case 70:
				X = 8;
				break;
			case 69:
				X = 7;
				break;
			case 78:
				X = 7;
				if (incoming) FireError(687, "The file was not processed successfully by the destination.");
				break;
			}
			// Jz runs before yv, so when both apply, yv converts the output of Jz.
			if (imw.Fr() && commandCode == 88) command = AsyncOftpClientEngine.Jz(command);
			if (imw != null && imw.C()) command = AsyncOftpClientEngine.yv(command);
			string commandName = JMg.aM(commandCode);
			// E receives the converted bytes together with the code read before conversion.
			E(direction, command, commandCode, commandName);
			// imw.cG() sets how much is logged: 1 or more logs a summary line, and 3 or more also
			// logs a hex dump.
			if (imw != null && !(imw.cG() < 1))
			{
				K(1, (incoming ? "Incoming [" : "Outgoing [") + commandCode.ToString() + "] " + commandName, "OFTP");
			}
			if (imw != null && !(imw.cG() < 3))
			{
				// The dump always shows the command after AsyncOftpClientEngine.yv. If imw.C() is true, the command
				// was already converted above, so converting it again is skipped.
				string dump = (imw != null && imw.C()) ? JqY.Uj(command) : JqY.Uj(AsyncOftpClientEngine.yv(command));
				K(1, dump, "OFTP");
			}
			// Ug runs only after the command has been passed to E and logged. nM sends this same
			// code 82.
			if (commandCode == 82) Ug();
		}

		public void At()
		{
			imw.KK(dkk);
		}

		public void j(string name, string value, int index, int[] results, bool[] flags, int[] codes, string[] texts)
		{
			imw.j(dkk, name, value, index, results, flags, codes, texts);
		}

		public void f(string name, string value, string pattern, string mode, bool[] flags, string[] names, bool[] found, int[] indexes, string[] values)
		{
			imw.L(dkk, name, value, pattern, mode, flags, names, found, indexes, values);
		}

		public void E(int direction, byte[] data, int commandCode, string commandName)
		{
			imw.X(dkk, direction, data, commandCode, commandName);
		}

		/// <summary>
		/// Overrides Ku's K, so log output from the base class also goes through imw.
		/// </summary>
		public override void K(int level, string message, string source)
		{
			imw.w(dkk, level, message, source);
		}

		public void h(int code, string[] values, string name, string description, string originator, string destination)
		{
			imw.t(dkk, code, values, name, description, originator, destination);
		}

		public void A(int direction, string fileName, string dateTime, string userData, string destination, string originator, long size, byte[] data)
		{
			imw.k(dkk, direction, fileName, dateTime, userData, destination, originator, size, data);
		}

		public void t(int direction, string fileName, string dateTime, string userData, string destination, string originator, int format, string description, long size, string reason, bool[] accept)
		{
			imw.A(dkk, direction, fileName, dateTime, userData, destination, originator, format, description, size, reason, accept);
		}

		public void e(string fileName, string dateTime, string userData, string destination, string originator, int format, string description, string[] outFile, string reason, int recordSize)
		{
			imw.b(dkk, fileName, dateTime, userData, destination, originator, format, description, outFile, reason, recordSize);
		}

		public void o(string message, int code)
		{
			imw.P(dkk, message, code);
		}

		/// <summary>
		/// Kinds 0 and 1 use the same iou field group. A No is built only when that group's key
		/// field is set. If none is built, imw.n(kind) provides the result, and any unlisted kind
		/// goes straight there. If one is built, it is passed to imw.cS. When imw is null, the
		/// result is the locally built value or null.
		/// </summary>
		private async Task<No> j(int kind)
		{
			No certificate = null;
			switch (kind)
			{
			case 0:
				if (iou != null) certificate = new No(iov, iou, iow, x);
				break;
			case 1:
				if (iou != null) certificate = new No(iov, iou, iow, x);
				break;
			case 2:
				if (d != null) certificate = new No(iog, d, ioh, ioi);
				break;
			case 3:
				if (ioq != null) certificate = new No(ior, ioq, ios, iot);
				break;
			case 4:
				if (ion != null) certificate = new No(ioo, ion, iop, r);
				break;
			case 10:
				if (ioj != null) certificate = new No(iok, ioj, iol, iom);
				break;
			}
			if (imw != null)
			{
				if (certificate == null)
				{
					certificate = imw.n(kind);
				}
				else
				{
					await imw.cS(certificate);
				}
			}
			return certificate;
		}

		public async Task nM()
		{
			await lK(82);
		}

		/// <summary>
		/// Stage 0 applies only when nJ() is true and needs inc of 3 or more. It accepts a
		/// certificate from kind 1 or, failing that, kind 10. Stage 1 checks are skipped while Ut()
		/// is true.
		/// </summary>
		private async Task lF(int stage)
		{
			if (stage == 0 && nJ())
			{
				if (inc < 3)
					throw new Jqo(688, "SecureAuthentication is only supported when using OFTP version 2.0.");
				bool missingCertificate = await j(1) == null;
				if (missingCertificate)
				{
					missingCertificate = await j(10) == null;
				}
				if (missingCertificate)
					throw new Jqo(689, "Certificate must be set for secure authentication.");
				if (iod == null)
					throw new Jqo(689, "RecipientCert must be set for secure authentication.");
			}
			if (stage == 1)
			{
				if (inf && !Ut())
				{
					if (inc < 3)
						throw new Jqo(688, "SignedReceipt is only supported when using OFTP version 2.0.");
					if (ioc == null)
						throw new Jqo(689, "RecipientCert must be set for receipt signature verification.");
				}
				if (D != 0 && !Ut())
				{
					if (inc < 3)
						throw new Jqo(688, "VirtualFileSecurityLevel is only supported when using OFTP version 2.0.");
					// A signing certificate from kind 3 is required only when UM() returns true.
					bool missingSigningCertificate = UM();
					if (missingSigningCertificate)
					{
						missingSigningCertificate = await j(3) == null;
					}
					if (missingSigningCertificate)
						throw new Jqo(689, "Certificate must be set in order to sign the file.");
					// UJ() makes encryption require at least one of ioa or ioe.
					if (UJ() && ioa == null && ioe == null)
						throw new Jqo(689, "RecipientCert must be set in order to encrypt the file.");
				}
			}
		}

		public async Task C(string fileName, string userData, string fileDescription)
		{
			await lF(1);
			// bU runs only when c is false and X has left 0.
			if (!c && X != 0)
			{
				await bU();
			}
			if (!Ae())
				throw new Jqo(687, "The client is not ready to receive files.");

			l = fileName;
			ins = userData == null ? "" : userData;
			// A null or empty userData gives ""; otherwise the text is passed through Jox.C().
			// When fileDescription is empty, m takes this encoded value.
			string encodedUserData = (userData == null || userData.Length == 0) ? "" : new Jox(userData).C();
			m = (fileDescription.Length == 0) ? encodedUserData : fileDescription;
			if (ioy == null)
			{
				// An existing ioy is kept, so a new NC is created only when none exists.
				ioy = new NC();
			}
			ipk = false;
			await lc(7);
		}

		public async Task I(string datasetName, string dateTime, string fileTime, string userData, string destination, int recordSize, string originator, string fileFormat, string description)
		{
			ipc.Y(datasetName);
			ipc.w(dateTime, inc);
			ipc.w(fileTime);
			ipc.t(userData);
			ipc.i(destination);
			ipc.n(recordSize);
			ipc.k(originator);
			ipc.u(fileFormat);
			ipc.H(description);
			ink = false;
			// Loops until ink becomes true. Something run during bT has to set it, or the loop
			// never ends.
			await lc(4);
			while (!ink)
			{
				await bT();
			}
		}

		public async Task UA()
		{
			await lc(8);
		}

		private async Task ReceiveFiles()
		{
			while (true)
			{
				y = true;
				ine = false;
				// Each round sets y and clears ine before lc(3). bT is then pumped until y turns
				// false. The loop ends when a round finishes with ine still false.
				await lc(3);
				await JQ(true);
				while (y)
				{
					await bT();
				}
				await JQ(false);
				if (!ine)
					break;
				await lK(52);
				// When ini is true, ipc is reloaded from Q and lc(4) is sent before the next
				// receive round.
				if (ini)
				{
					ipc.dY(Q);
					await lc(4);
				}
			}
		}

		private async Task ResetTransferInfo()
		{
			// Clears the same fields that C sets (ins, m, ioy) and also Z.
			ins = m = "";
			ioy = null;
			Z = "";
		}

		private async Task EndFileTransfer()
		{
			await lc(6);
		}
	}
}
