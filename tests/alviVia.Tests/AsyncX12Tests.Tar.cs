using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using alviVia;
using Xunit;

namespace alviVia.Tests {
	/// <summary>
	/// The PGPZip archive of the async OpenPGP engine Jix: its tar component (JiC over Jur) packs a
	/// folder into memory and unpacks it into another, as Jix does around encrypting and decrypting.
	/// </summary>
	public partial class AsyncX12Tests {
		[Fact]
		public async Task PGPZipFolderIsTarredInMemoryAndExtracted() {
			string root = Path.Combine(Path.GetTempPath(), "pgpzip-" + Guid.NewGuid().ToString("N"));
			string source = Path.Combine(root, "in");
			string target = Path.Combine(root, "out");
			Directory.CreateDirectory(Path.Combine(source, "sub"));
			Directory.CreateDirectory(target);
			byte[] big = new byte[70000];
			new Random(5).NextBytes(big);
			File.WriteAllText(Path.Combine(source, "a.txt"), "first file");
			File.WriteAllBytes(Path.Combine(source, "sub", "b.bin"), big);
			try {
				JiC tar = new JiC(null, null);
				JoP archive = new JoP();
				tar.E();
				((JuK)tar).Nr(true);
				tar.M(archive);
				await ((JuK)tar).mA(source);
				await tar.NT();
				byte[] bytes = archive.t();
				Assert.Equal(0, bytes.Length % 512);

				tar.E();
				((JuK)tar).Nr(true);
				tar.Nf(target);
				tar.mW(bytes);
				await tar.Nv();
				await tar.B();
				Assert.Equal("first file", File.ReadAllText(Path.Combine(target, "in", "a.txt")));
				Assert.Equal(big, File.ReadAllBytes(Path.Combine(target, "in", "sub", "b.bin")));

				// What is not a tar archive is refused (Jix then extracts nothing).
				byte[] text = Encoding.ASCII.GetBytes(new string('x', 1024));
				tar.E();
				tar.Nf(target);
				tar.mW(text);
				await Assert.ThrowsAsync<Jqo>(() => tar.Nv());
			} finally {
				Directory.Delete(root, true);
			}
		}

		// A folder appended to a tar file (AppendFile) is written out with the archive's end blocks.
		[Fact]
		public async Task FolderAppendedToATarFileIsListed() {
			string root = Path.Combine(Path.GetTempPath(), "tar-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Path.Combine(root, "sub"));
			File.WriteAllText(Path.Combine(root, "a.txt"), "first file");
			string archive = Path.Combine(root, "a.tar");
			try {
				JiC tar = new JiC(null, null);
				tar.NN(archive);
				await ((JuK)tar).mA(Path.Combine(root, "a.txt"));
				await tar.NT();
				await tar.L(Path.Combine(root, "sub"), "sub/");
				JiC listing = new JiC(null, null);
				listing.NN(archive);
				await listing.Nv();
				Assert.Equal(2, ((JuK)listing).v.Count);
			} finally {
				Directory.Delete(root, true);
			}
		}
	}
}
