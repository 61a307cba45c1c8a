using System;
using System.IO;
using System.Security.Cryptography;
using System.Threading.Tasks;
using alviVia;
using Xunit;

namespace alviVia.Tests {
	/// <summary>
	/// The sync SCP channel (SyncScpChannel) on the sync SSH session (SyncSshSession over the transport SyncSshTransport), driven as
	/// the session drives its channels (names set, command built with M, channel opened with GG,
	/// then xU uploads and xv downloads), against the local OpenSSH server of tests/servers/ssh.sh
	/// (SSH_PORT, SSH_USER, SSH_PASSWORD, SSH_ROOT; its host key is trusted by its fingerprint).
	/// </summary>
	public class SyncScpTests {
		/// <summary>The SHA256 fingerprint of the server's host key (host_rsa.pub beside SSH_KEY), as OpenSSH writes it.</summary>
		private static string HostKeyFingerprint() {
			string line = File.ReadAllText(Path.Combine(Path.GetDirectoryName(SftpTests.Env("SSH_KEY")), "host_rsa.pub"));
			using (SHA256 sha = SHA256.Create())
				return "SHA256:" + Convert.ToBase64String(sha.ComputeHash(Convert.FromBase64String(line.Split(' ')[1]))).TrimEnd('=');
		}

		private static SyncSshSession Session() {
			SyncSshSession session = new SyncSshSession(null, new object());
			session.Os("127.0.0.1");
			session.Ur(int.Parse(SftpTests.Env("SSH_PORT")));
			session.Credentials(SftpTests.Env("SSH_USER"), SftpTests.Env("SSH_PASSWORD"));
			session.AcceptHostKeys(false, HostKeyFingerprint());
			session.Tr(20);
			session.vT();
			return session;
		}

		private static void Run(SyncScpChannel scp, SyncSshSession session, string remoteFile, string localFile, bool download) {
			scp.xl(remoteFile);
			scp.xN(localFile);
			scp.M(download);
			scp.GG(session);
			if (download) scp.xv();
			else scp.xU();
		}

		[Fact]
		public void UploadsAndDownloadsAFileWhole() {
			SyncSshSession session = Session();
			string name = "scp-" + Guid.NewGuid().ToString("N") + ".bin";
			string local = Path.Combine(Path.GetTempPath(), name);
			byte[] content = new byte[100000];
			new Random(5).NextBytes(content);
			File.WriteAllBytes(local, content);
			SyncScpChannel scp = new SyncScpChannel("scp");
			Run(scp, session, name, local, false);
			Assert.Equal(content, File.ReadAllBytes(Path.Combine(SftpTests.Env("SSH_ROOT"), name)));
			Run(scp, session, name, local + ".back", true);
			Assert.Equal(content, File.ReadAllBytes(local + ".back"));
			session.OW(false);
		}

		[Fact]
		public void UploadsAFolderWithAnEmptyFileAndANameWithASpace() {
			SyncSshSession session = Session();
			string dir = Path.Combine(Path.GetTempPath(), "scp-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			string name = "a b " + Guid.NewGuid().ToString("N") + ".txt", empty = "empty-" + Guid.NewGuid().ToString("N") + ".txt";
			File.WriteAllText(Path.Combine(dir, name), "hello");
			File.WriteAllText(Path.Combine(dir, empty), "");
			// the remote target is the folder the files go into
			Task upload = Task.Run(() => Run(new SyncScpChannel("scp"), session, SftpTests.Env("SSH_ROOT") + "/x", dir, false));
			Assert.True(upload.Wait(20000), "the upload did not finish");
			Assert.Equal("hello", File.ReadAllText(Path.Combine(SftpTests.Env("SSH_ROOT"), name)));
			Assert.Equal(0, new FileInfo(Path.Combine(SftpTests.Env("SSH_ROOT"), empty)).Length);
			session.OW(false);
		}

		[Fact]
		public void AShellExecuteWithNoCommandSetReturns() {
			SyncSshSession session = Session();
			SshShellChannel shell = new SshShellChannel("shell");
			shell.Open(session);
			Task run = Task.Run(() => shell.Execute());
			Assert.True(run.Wait(10000), "Execute did not return");
			session.OW(false);
		}

		[Fact]
		public void AMissingRemoteFileIsReported() {
			SyncSshSession session = Session();
			string local = Path.Combine(Path.GetTempPath(), "scp-" + Guid.NewGuid().ToString("N") + ".bin");
			ewr error = Assert.Throws<ewr>(() => Run(new SyncScpChannel("scp"), session, "missing.bin", local, true));
			Assert.Equal(1104, error.E());
			Assert.Contains("No such file", error.P());
			Assert.False(File.Exists(local));
			session.OW(false);
		}
	}
}
