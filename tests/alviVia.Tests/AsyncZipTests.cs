/*
 * Each test works in a temporary folder named with a new Guid. Its "in" subfolder holds a short
 * text file and 70000 seeded random bytes, and Dispose deletes it all. Write packs both files
 * under a password, and Read extracts them into a new folder after checking the two entry names in
 * order. xUnit creates a new instance for each test, so no files are shared between tests.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Xunit;

namespace alviVia.Tests {
	/// <summary>
	/// The zip engine of the async tree (AsyncZipEngine, writing through AsyncZipWriter, reading through JqJ): an archive of
	/// two files written and read back, and once with a password, which a wrong one does not open.
	/// </summary>
	public class AsyncZipTests : IDisposable {
		private readonly string root = Path.Combine(Path.GetTempPath(), "zip-" + Guid.NewGuid().ToString("N"));
		private readonly byte[] big = new byte[70000];

		public AsyncZipTests() {
			Directory.CreateDirectory(Path.Combine(root, "in"));
			// Seed 18 makes the bytes the same on every run. Random bytes barely compress, so the
			// size check allows 1000 bytes over the raw size.
			new Random(18).NextBytes(big);
			File.WriteAllText(Path.Combine(root, "in", "a.txt"), "first file, first file, first file");
			File.WriteAllBytes(Path.Combine(root, "in", "b.bin"), big);
		}

		public void Dispose() {
			Directory.Delete(root, true);
		}

		private async Task<string> Write(string password) {
			string archive = Path.Combine(root, "t" + password + ".zip");
			AsyncZipEngine zip = new AsyncZipEngine(null, new object());
			zip.NN(archive);
			zip.B(password);
			// The two file paths are joined with '|'. The cast to JuK reaches mA.
			await ((JuK)zip).mA(Path.Combine(root, "in", "a.txt") + "|" + Path.Combine(root, "in", "b.bin"));
			await zip.NT();
			return archive;
		}

		private async Task<string> Read(string archive, string password) {
			string target = Path.Combine(root, "out-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(target);
			AsyncZipEngine zip = new AsyncZipEngine(null, new object());
			zip.NN(archive);
			zip.B(password);
			await zip.Nv();
			Assert.Equal(new[] { "a.txt", "b.bin" }, new[] { ((Juf)zip.NN()[0]).V(), ((Juf)zip.NN()[1]).V() });
			zip.Nf(target);
			await zip.B();
			return target;
		}

		[Fact]
		public async Task ArchiveIsWrittenAndReadBack() {
			string archive = await Write("");
			Assert.True(new FileInfo(archive).Length < big.Length + 1000);
			string target = await Read(archive, "");
			Assert.Equal("first file, first file, first file", File.ReadAllText(Path.Combine(target, "a.txt")));
			Assert.Equal(big, File.ReadAllBytes(Path.Combine(target, "b.bin")));
		}

		[Fact]
		public async Task PasswordArchiveOpensOnlyWithItsPassword() {
			string archive = await Write("secret");
			// The failed read extracts into its own folder, so the later read starts clean.
			await Assert.ThrowsAsync<Jqo>(() => Read(archive, "wrong"));
			string target = await Read(archive, "secret");
			Assert.Equal(big, File.ReadAllBytes(Path.Combine(target, "b.bin")));
		}
	}
}
