/*
 * Each test builds its own session through Client, logs on with action 1 and works inside a
 * uniquely named folder made by Folder, so runs do not see each other's files. Because the SSH
 * server runs on this machine, the tests check results by reading the remote folder directly from
 * the file system under SSH_ROOT, and also through the listing and download actions. Owner
 * collects what the engine reports: listing entries, errors and the host key algorithm. Failed
 * actions come back as Jqo exceptions whose code and message are asserted. Tests that log on end
 * by awaiting r(false).
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using alviVia;
using Xunit;

namespace alviVia.Tests {
	/// <summary>
	/// The async SFTP engine (AsyncSftpSession, over the SSH transport AsyncSshTransport/AsyncSshClient), driven through its actions (Y:
	/// 1 log on, 3 download, 4 upload, 8 list, 9 make folder, 10 remove folder) against the local
	/// OpenSSH server of tests/servers/ssh.sh (SSH_PORT, SSH_USER, SSH_PASSWORD, SSH_KEY, SSH_ROOT).
	/// </summary>
	public class SftpTests {
		/// <summary>The component's side of the engine: records the listing, the errors and the host key it accepts.</summary>
		private sealed class Owner : JCr {
			public readonly List<string> Entries = new List<string>();
			public readonly List<string> Errors = new List<string>();
			public string HostKeyAlgorithm = "";
			public void FireSSHKeyboardInteractive(string name, string instructions, string prompt, string[] response, bool echo) { }
			public void FireSSHStatus(string message) { }
			public void FireLog(int logLevel, string message, string logType) { }
			/// <summary>
			/// Accepts every host key by setting accept[0], and keeps the algorithm name for the
			/// check in PasswordLogonUploadsListsAndDownloads.
			/// </summary>
			public void FireSSHServerAuthentication(byte[] hostKey, string fingerprint, string keyAlgorithm, string certSubject, string certIssuer, string status, bool[] accept) { HostKeyAlgorithm = keyAlgorithm; accept[0] = true; }
			public void FireSSHCustomAuth(string[] packet) { }
			public void FireConnected(int statusCode, string description) { }
			public void FireConnectionStatus(string connectionEvent, int statusCode, string description) { }
			/// <summary>
			/// Directories are stored as "name/" and files as "name size", for example "small.txt
			/// 18" for the 18-byte text file; these are the forms the listing assertions look for.
			/// </summary>
			public void FireDirList(string dirEntry, string fileName, bool isDir, long fileSize, string fileTime, bool isSymlink) { Entries.Add(fileName + (isDir ? "/" : " " + fileSize)); }
			public void FireDisconnected(int statusCode, string description) { }
			public void FireEndTransfer(int direction, string localFile, string remoteFile) { }
			/// <summary>
			/// Each reported error becomes one entry, so one test can require the list to be empty
			/// and another can require exactly one.
			/// </summary>
			public void FireError(int errorCode, string description, string localFile, string remoteFile) { Errors.Add(errorCode + " " + description); }
			public void FireStartTransfer(int direction, string localFile, string remoteFile) { }
			public void FireTransfer(int direction, string localFile, string remoteFile, long bytesTransferred, int percentDone, byte[] text, bool[] cancel) { }
		}

		internal static string Env(string name) {
			string value = Environment.GetEnvironmentVariable(name);
			// Fails the test with a pointer to the server script instead of letting a null reach
			// int.Parse or Path.Combine.
			Assert.False(string.IsNullOrEmpty(value), name + " is not set: start tests/servers/ssh.sh");
			return value;
		}

		/// <summary>An engine set up for the test server: a password, or else the key file (a PEM key, store type 6).</summary>
		private static AsyncSftpSession Client(Owner owner, string password, bool key = false) {
			AsyncSftpSession sftp = new AsyncSftpSession(owner, new object());
			sftp.S("127.0.0.1");
			sftp.C(int.Parse(Env("SSH_PORT")));
			((AsyncSshClient)sftp).C(Env("SSH_USER"));
			// When key is set, password is never used, so callers may pass null, as
			// KeyLogonMakesAndRemovesAFolder does.
			if (key) sftp.UN(new No(6, Env("SSH_KEY"), "", "*"));
			else ((AsyncSshClient)sftp).o(password);
			sftp.cv(20);
			return sftp;
		}

		/// <summary>A fresh folder the engine makes under the user's home, then its remote path.</summary>
		private static async Task<string> Folder(AsyncSftpSession sftp) {
			// The "N" format gives 32 hex digits with no hyphens, so each call gets a folder name
			// no other run uses.
			string name = "sftp-" + Guid.NewGuid().ToString("N");
			sftp.o(name);
			await sftp.Y(9);
			sftp.o(name);
			await sftp.Y(11);
			// The path joins SSH_ROOT with the bare name, and the tests read and check files
			// directly through it.
			return Path.Combine(Env("SSH_ROOT"), name);
		}

		[Fact]
		public async Task PasswordLogonUploadsListsAndDownloads() {
			Owner owner = new Owner();
			AsyncSftpSession sftp = Client(owner, Env("SSH_PASSWORD"));
			await sftp.Y(1);
			string remote = await Folder(sftp);
			string local = Path.Combine(Path.GetTempPath(), "sftp-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(local);
			byte[][] contents = { new byte[100000], System.Text.Encoding.ASCII.GetBytes("line one\nline two\n") };
			// A fixed seed makes the 100000 bytes the same on every run.
			new Random(3).NextBytes(contents[0]);
			string[] names = { "big.bin", "small.txt" };
			for (int i = 0; i < 2; i++) {
				File.WriteAllBytes(Path.Combine(local, names[i]), contents[i]);
				// For an upload, the remote name goes to E and the local source path goes to k;
				// the result is then read straight from the remote folder on disk.
				sftp.E(names[i]);
				sftp.k(Path.Combine(local, names[i]));
				await sftp.Y(4);
				Assert.Equal(contents[i], File.ReadAllBytes(Path.Combine(remote, names[i])));
			}
			sftp.E("");
			await sftp.Y(8);
			Assert.Contains("big.bin 100000", owner.Entries);
			Assert.Contains("small.txt 18", owner.Entries);
			for (int i = 0; i < 2; i++) {
				// Downloads go to new ".back" paths, so comparing them with contents checks a full
				// round trip and not the file written at the start.
				sftp.E(names[i]);
				sftp.k(Path.Combine(local, names[i] + ".back"));
				await sftp.Y(3);
				Assert.Equal(contents[i], File.ReadAllBytes(Path.Combine(local, names[i] + ".back")));
			}
			// Any name starting with "rsa-sha2-", such as "rsa-sha2-256", counts as "ssh-rsa"
			// here; any other algorithm name is compared unchanged.
			Assert.Equal("ssh-rsa", owner.HostKeyAlgorithm.StartsWith("rsa-sha2-", StringComparison.Ordinal) ? "ssh-rsa" : owner.HostKeyAlgorithm);
			await sftp.r(false);
			// This is checked after r(false), so an error raised while closing also fails the
			// test.
			Assert.Empty(owner.Errors);
		}

		/// <summary>Each key exchange, cipher, MAC and compression family of the transport carries a file up and down whole.</summary>
		[Theory]
		[InlineData("curve25519-sha256", "chacha20-poly1305@openssh.com", "hmac-sha2-256", "none")]
		[InlineData("ecdh-sha2-nistp256", "aes256-gcm@openssh.com", "hmac-sha2-256", "none")]
		[InlineData("diffie-hellman-group-exchange-sha256", "aes192-ctr", "hmac-sha2-512-etm@openssh.com", "none")]
		[InlineData("diffie-hellman-group14-sha256", "aes128-ctr", "hmac-sha1", "zlib@openssh.com")]
		public async Task EachAlgorithmFamilyCarriesAFileWhole(string kex, string cipher, string mac, string compression) {
			Owner owner = new Owner();
			AsyncSftpSession sftp = Client(owner, Env("SSH_PASSWORD"));
			// The four settings are passed as "name=value" strings through the JY cast, all before
			// action 1; each InlineData row gives one value for each.
			await ((JY)sftp).U("SSHKeyExchangeAlgorithms=" + kex);
			await ((JY)sftp).U("SSHEncryptionAlgorithms=" + cipher);
			await ((JY)sftp).U("SSHMacAlgorithms=" + mac);
			await ((JY)sftp).U("SSHCompressionAlgorithms=" + compression);
			await sftp.Y(1);
			await Folder(sftp);
			string local = Path.Combine(Path.GetTempPath(), "sftp-" + Guid.NewGuid().ToString("N"));
			byte[] content = new byte[150000];
			new Random(9).NextBytes(content);
			File.WriteAllBytes(local, content);
			sftp.E("file.bin");
			sftp.k(local);
			await sftp.Y(4);
			// E still holds "file.bin" from the upload, so only the local target changes for the
			// download.
			sftp.k(local + ".back");
			await sftp.Y(3);
			Assert.Equal(content, File.ReadAllBytes(local + ".back"));
			await sftp.r(false);
		}

		[Fact]
		public async Task KeyLogonMakesAndRemovesAFolder() {
			Owner owner = new Owner();
			AsyncSftpSession sftp = Client(owner, null, true);
			await sftp.Y(1);
			string remote = await Folder(sftp);
			sftp.o("made");
			await sftp.Y(9);
			// The folder is looked for on disk under remote, then in the listing as "made/", and
			// after action 10 it must be gone from disk.
			Assert.True(Directory.Exists(Path.Combine(remote, "made")));
			await sftp.Y(8);
			Assert.Contains("made/", owner.Entries);
			sftp.o("made");
			await sftp.Y(10);
			Assert.False(Directory.Exists(Path.Combine(remote, "made")));
			await sftp.r(false);
		}

		[Fact]
		public async Task AWrongPasswordIsRefused() {
			Owner owner = new Owner();
			AsyncSftpSession sftp = Client(owner, "not-" + Env("SSH_PASSWORD"));
			// Action 1 itself throws. The code 1032, the message text and Ay returning false are
			// what the refusal must leave behind.
			Jqo error = await Assert.ThrowsAsync<Jqo>(() => sftp.Y(1));
			Assert.Equal(1032, error.n());
			Assert.Contains("Password authentication failed", error.Message);
			Assert.False(sftp.Ay());
		}

		[Fact]
		public async Task AMissingRemoteFileIsReported() {
			Owner owner = new Owner();
			AsyncSftpSession sftp = Client(owner, Env("SSH_PASSWORD"));
			await sftp.Y(1);
			await Folder(sftp);
			string local = Path.Combine(Path.GetTempPath(), "sftp-" + Guid.NewGuid().ToString("N") + ".bin");
			sftp.E("missing.bin");
			sftp.k(local);
			// The download must fail with code 1103, leave no local file, and report through
			// FireError exactly once besides throwing.
			Jqo error = await Assert.ThrowsAsync<Jqo>(() => sftp.Y(3));
			Assert.Equal(1103, error.n());
			Assert.Contains("No such file", error.Message);
			Assert.False(File.Exists(local));
			Assert.Single(owner.Errors);
			await sftp.r(false);
		}
	}
}
