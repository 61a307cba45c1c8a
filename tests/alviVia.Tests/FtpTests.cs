/*
 * The tests run only against a server named by environment variables; Env fails the test when one
 * is missing. Owner and SyncOwner record listed names and the command trail. The tests then check
 * the trail for "PROT P" and "PASV", which must appear only with TLS and only in passive mode.
 * Each test uses a new folder under FTP_ROOT and checks results directly on disk, as well as
 * through the engine.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using alviVia;
using Xunit;

namespace alviVia.Tests {
	/// <summary>
	/// The FTP engines behind the public Ftp components (async AsyncFtpSession, sync SyncFtpSession), driven through the
	/// members the components call, against the local server of tests/servers/ftp.sh (FTP_PORT,
	/// FTP_USER, FTP_PASSWORD, FTP_ROOT): plain and with explicit TLS, passive and active.
	/// </summary>
	public class FtpTests {
		/// <summary>The component's side of the engine: records its events and accepts the test server's certificate.</summary>
		private sealed class Owner : oK {
			public readonly List<string> Names = new List<string>();
			public readonly List<string> Trail = new List<string>();
			/// <summary>
			/// This counts server-certificate callbacks, which the test expects only when TLS is
			/// on.
			/// </summary>
			public int Certificates;
			public void FireConnectionStatus(string connectionEvent, int statusCode, string description) { }
			/// <summary>
			/// Each entry is the name, a '/' for a directory, then the size, for example "file0.bin
			/// 70000".
			/// </summary>
			public void FireDirList(string dirEntry, string fileName, bool isDir, long fileSize, string fileTime) { Names.Add(fileName + (isDir ? "/" : "") + " " + fileSize); }
			public void FireEndTransfer(int direction) { }
			public void FireError(int errorCode, string description) { }
			/// <summary>
			/// Entries are added under a lock on the list. The tests match commands with direction
			/// 0, such as "0 PASV".
			/// </summary>
			public void FirePITrail(int direction, string message) { lock (Trail) Trail.Add(direction + " " + message); }
			public void FireStartTransfer(int direction) { }
			public void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text) { }
			public void FireSSLStatus(string message) { }
			/// <summary>
			/// Setting accept[0] to true accepts whatever certificate the test server presents.
			/// </summary>
			public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) { Certificates++; accept[0] = true; }
		}

		/// <summary>The sync component's side of the engine.</summary>
		private sealed class SyncOwner : eiq {
			public readonly List<string> Names = new List<string>();
			public readonly List<string> Trail = new List<string>();
			public void FireConnectionStatus(string connectionEvent, int statusCode, string description) { }
			public void FireError(int errorCode, string description) { }
			/// <summary>
			/// Unlike Owner, no '/' is added for directories.
			/// </summary>
			public void FireDirList(string dirEntry, string fileName, bool isDir, long fileSize, string fileTime) { Names.Add(fileName + " " + fileSize); }
			public void FireStartTransfer(int direction) { }
			public void FireEndTransfer(int direction) { }
			public void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text) { }
			public void FirePITrail(int direction, string message) { Trail.Add(direction + " " + message); }
			public void FireSSLStatus(string message) { }
			public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) { accept[0] = true; }
		}

		private static string Env(string name) {
			string value = Environment.GetEnvironmentVariable(name);
			// A missing variable fails the test with a message naming the server script; the test
			// is not skipped.
			Assert.False(string.IsNullOrEmpty(value), name + " is not set: start tests/servers/ftp.sh");
			return value;
		}

		/// <summary>
		/// A null password falls back to FTP_PASSWORD. bc(2) is called only when tls is true.
		/// </summary>
		private static AsyncFtpSession Client(Owner owner, bool tls, bool passive = true, string password = null) {
			AsyncFtpSession ftp = new AsyncFtpSession(owner, new object());
			ftp.by("127.0.0.1");
			ftp.Dz(int.Parse(Env("FTP_PORT")));
			ftp.hW(Env("FTP_USER"));
			ftp.hG(password ?? Env("FTP_PASSWORD"));
			ftp.hj(passive);
			ftp.cv(20);
			if (tls) ftp.bc(2);
			return ftp;
		}

		[Theory]
		[InlineData(false, true)]
		[InlineData(true, true)]
		[InlineData(false, false)]
		public async Task FilesGoUpAndDownAndAreListedRenamedAndDeleted(bool tls, bool passive) {
			Owner owner = new Owner();
			AsyncFtpSession ftp = Client(owner, tls, passive);
			string folder = "dir-" + Guid.NewGuid().ToString("N");
			Directory.CreateDirectory(Path.Combine(Env("FTP_ROOT"), folder));
			string local = Path.Combine(Path.GetTempPath(), "ftp-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(local);
			// The text has mixed line endings, 8 + 2 + 8 + 1 = 19 bytes. It must list as 19 and
			// download unchanged.
			byte[][] contents = { new byte[70000], System.Text.Encoding.ASCII.GetBytes("line one\r\nline two\n") };
			new Random(5).NextBytes(contents[0]);
			await ftp.AA();
			await ftp.cn(2);
			await ftp.z("/" + folder);
			Assert.Equal("/" + folder, await ftp.V());
			// For each upload, the local file (QO) and the remote name (hd) are set before EO.
			for (int n = 0; n < 2; n++) {
				File.WriteAllBytes(Path.Combine(local, "up" + n), contents[n]);
				ftp.QO(Path.Combine(local, "up" + n));
				ftp.hd("file" + n + ".bin");
				await ftp.EO();
			}
			// The remote name is cleared before listing. The names are sorted, since the test does
			// not rely on the server's order.
			ftp.hd("");
			await ftp.n();
			Assert.Equal(new[] { "file0.bin 70000", "file1.bin 19" }, owner.Names.OrderBy(x => x));
			for (int n = 0; n < 2; n++) {
				// hn(true) is set again before each download.
				ftp.hn(true);
				ftp.QO(Path.Combine(local, "down" + n));
				ftp.hd("file" + n + ".bin");
				await ftp.X();
				Assert.Equal(contents[n], File.ReadAllBytes(Path.Combine(local, "down" + n)));
			}
			ftp.hd("file0.bin");
			await ftp.cj("renamed.bin");
			// The name is still "file0.bin" when cj runs. Afterwards H() must give the renamed
			// file's 70000 bytes.
			Assert.Equal(70000L, await ftp.H());
			await ftp.ci("file1.bin");
			// Only renamed.bin may remain on disk, which confirms both the rename and the delete.
			Assert.Equal(new[] { "renamed.bin" }, Directory.GetFiles(Path.Combine(Env("FTP_ROOT"), folder)).Select(Path.GetFileName));
			await ftp.q();
			Assert.False(ftp.Ay());
			Assert.Equal(tls, owner.Certificates > 0);
			Assert.Equal(tls, owner.Trail.Contains("0 PROT P"));
			Assert.Equal(passive, owner.Trail.Contains("0 PASV"));
		}

		[Fact]
		public async Task WrongPasswordIsRefused() {
			AsyncFtpSession ftp = Client(new Owner(), false, true, "not-the-password");
			Jqo refused = await Assert.ThrowsAsync<Jqo>(() => ftp.AA());
			// The refused login must surface as Jqo with code 530.
			Assert.Equal(530, refused.n());
		}

		[Fact]
		public async Task MissingFileIsReported() {
			AsyncFtpSession ftp = Client(new Owner(), false);
			await ftp.cn(2);
			ftp.QO(Path.Combine(Path.GetTempPath(), "ftp-missing-" + Guid.NewGuid().ToString("N")));
			ftp.hd("no-such-file.bin");
			Jqo missing = await Assert.ThrowsAsync<Jqo>(() => ftp.X());
			Assert.Equal(550, missing.n());
			// After the 550 failure, i() is expected to return false.
			Assert.False(await ftp.i());
		}

		[Fact]
		public async Task AnAddressWithAnAtSignInTheFileNameIsDownloaded() {
			string folder = "at-" + Guid.NewGuid().ToString("N");
			Directory.CreateDirectory(Path.Combine(Env("FTP_ROOT"), folder));
			File.WriteAllText(Path.Combine(Env("FTP_ROOT"), folder, "report@2024.txt"), "at sign");
			AsyncFtpSession ftp = Client(new Owner(), false);
			// The '@' lies in the path, so the address carries no login.
			ftp.by("ftp://127.0.0.1:" + Env("FTP_PORT") + "/" + folder + "/report@2024.txt");
			string local = Path.Combine(Path.GetTempPath(), "ftp-" + Guid.NewGuid().ToString("N"));
			ftp.QO(local);
			await ftp.X();
			Assert.Equal("at sign", File.ReadAllText(local));
		}
	
		[Theory]
		[InlineData(false, true)]
		[InlineData(true, false)]
		public void SyncFilesGoUpAndDownAndAreListedRenamedAndDeleted(bool tls, bool passive) {
			SyncOwner owner = new SyncOwner();
			SyncFtpSession ftp = new SyncFtpSession(owner, new object());
			ftp.Os("127.0.0.1");
			ftp.Ur(int.Parse(Env("FTP_PORT")));
			ftp.Bs(Env("FTP_USER"));
			ftp.Be(Env("FTP_PASSWORD"));
			ftp.BU(passive);
			ftp.Tr(20);
			if (tls) ftp.Of(2);
			string folder = "sync-" + Guid.NewGuid().ToString("N");
			Directory.CreateDirectory(Path.Combine(Env("FTP_ROOT"), folder));
			string local = Path.Combine(Path.GetTempPath(), "ftp-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(local);
			// The text here is 3 + 2 + 3 + 1 = 9 bytes.
			byte[][] contents = { new byte[50000], System.Text.Encoding.ASCII.GetBytes("one\r\ntwo\n") };
			new Random(7).NextBytes(contents[0]);
			// By and Br are set before C(); afterwards Lq() must return the new folder.
			ftp.By(2);
			ftp.Br("/" + folder);
			ftp.C();
			Assert.Equal("/" + folder, ftp.Lq());
			for (int n = 0; n < 2; n++) {
				File.WriteAllBytes(Path.Combine(local, "up" + n), contents[n]);
				ftp.Oc(Path.Combine(local, "up" + n));
				ftp.Bq("file" + n + ".bin");
				ftp.LL();
			}
			ftp.Bq("");
			ftp.i();
			Assert.Equal(new[] { "file0.bin 50000", "file1.bin 9" }, owner.Names.OrderBy(x => x));
			// LC() must hold the same two entries that the listing events reported.
			Assert.Equal(2, ftp.LC().Count);
			for (int n = 0; n < 2; n++) {
				ftp.Bv(true);
				ftp.Oc(Path.Combine(local, "down" + n));
				ftp.Bq("file" + n + ".bin");
				ftp.M();
				Assert.Equal(contents[n], File.ReadAllBytes(Path.Combine(local, "down" + n)));
			}
			ftp.Bq("file0.bin");
			ftp.BE("renamed.bin");
			Assert.Equal(50000L, ftp.LG());
			ftp.BB("file1.bin");
			Assert.Equal(new[] { "renamed.bin" }, Directory.GetFiles(Path.Combine(Env("FTP_ROOT"), folder)).Select(Path.GetFileName));
			ftp.u();
			// After u(), vJ() is expected to return false.
			Assert.False(ftp.vJ());
			Assert.Equal(tls, owner.Trail.Contains("0 PROT P"));
			Assert.Equal(passive, owner.Trail.Contains("0 PASV"));
		}
	}
}
