/*
 * Runs the async certificate manager engine entirely in memory. Each test first sets store type 7
 * and an empty byte store, then creates a certificate. Every later call (listing, request signing,
 * export, reading an extension) works from the certificate just created.
 */
using System.Threading.Tasks;
using alviVia;
using Xunit;

namespace alviVia.Tests {
	/// <summary>The async certificate manager engine (AsyncCertManagerEngine) over a PEM blob store, with no system store involved.</summary>
	public class CertMgrTests {
		[Fact]
		public async Task ACreatedCertificateSignsARequestAndExportsItsPublicKey() {
			AsyncCertManagerEngine manager = new AsyncCertManagerEngine(null, new object());
			manager.SetStoreType(7);
			manager.SetStore(new byte[0]);
			// The store type and store must be set before this call. The assertions below expect
			// the created root's name on the signed leaf, so the CSR is signed with this
			// certificate.
			await manager.CreateCertificateAsync("CN=Test Root, O=Example", 7);
			No root = manager.GetCertificate();
			Assert.Equal("CN=Test Root, O=Example", root.YE());
			Assert.True(root.Yb());
			// The listing line holds the name twice, then 07 and True, separated by tabs. The 07
			// matches the 7 passed to CreateCertificateAsync.
			Assert.Contains("CN=Test Root, O=Example\tCN=Test Root, O=Example\t07\tTrue", await manager.ListCertificatesAsync());

			string request = await manager.GenerateCsrAsync("CN=Leaf, O=Example", "leaf");
			Assert.StartsWith("-----BEGIN CERTIFICATE REQUEST-----", request);
			No leaf = new No(await manager.SignCsrAsync(JqY.Ux(request), 42));
			Assert.Equal("CN=Leaf, O=Example", leaf.YE());
			Assert.Equal("CN=Test Root, O=Example", leaf.YQ());
			Assert.True(Na.gp(leaf.YU(), root.YU()));

			manager.SetExportFormat("OpenSSH");
			// Once OpenSSH is the export format, the exported bytes are expected to begin with the
			// ssh-rsa key prefix.
			await manager.ExportCertificateAsync("", "");
			Assert.StartsWith("ssh-rsa AAAAB3NzaC1yc2E", JqY.UQ(manager.GetExportedCert()));
		}

		[Fact]
		public async Task UsageNamesSetBeforeACertificateIsCreatedGoIntoIt() {
			AsyncCertManagerEngine manager = new AsyncCertManagerEngine(null, new object());
			manager.SetStoreType(7);
			manager.SetStore(new byte[0]);
			await manager.U(new Jqu("CertUsage=digitalSignature, keyEncipherment"));
			await manager.CreateCertificateAsync("CN=Usage Test", 8);
			Assert.Equal("digitalSignature, keyEncipherment", Na.oc(Na.oo(manager.GetCertificate().S("2.5.29.15"))));
		}
	}
}
