using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using alviVia;
using Xunit;

namespace alviVia.Tests {
	/// <summary>
	/// The keybox layout of the async keyring (JNx with JNg and JNw).
	/// </summary>
	public partial class AsyncX12Tests {
		[Fact]
		public async Task KeyboxFolderKeepsKeysAndTheirSecretFiles() {
			byte[] fingerprint;
			byte[] ring = SecretKeyring("Edi Partner <edi@example.com>", "secret", out fingerprint);
			JNx keyring = new JNx();
			keyring.WZ(ring, ring.Length);
			(await keyring.w("edi@example.com").SecretKeyPartAsync()).Nl("secret");
			string folder = Path.Combine(Path.GetTempPath(), "kbx" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			try {
				await keyring.Y(folder, null, null, true);
				Assert.True(JNg.n(folder));
				// There is one key file each for the primary key and the encryption subkey.
				Assert.Equal(2, Directory.GetFiles(Path.Combine(folder, "private-keys-v1.d"), "*.key").Length);
				JNx read = new JNx();
				await read.S(folder, null, null);
				Jig key = read.w("edi@example.com");
				JNw publicKey = await key.PublicKeyPartAsync();
				// The fingerprint is compared as uppercase hex with no separators.
				Assert.Equal(BitConverter.ToString(fingerprint).Replace("-", ""), publicKey.L());
				JNw secret = await key.SecretKeyPartAsync();
				secret.Nl("secret");
				Func<string, xe> hashOf = text => { xe hash = Jiu.P(8); byte[] bytes = Encoding.ASCII.GetBytes(text); Jiu.F(hash, bytes, bytes.Length); return hash; };
				JKP signature = new JKP();
				secret.I(hashOf("ISA*00*signed~"), 8, "secret", signature, "*", 0, false);
				JoP id = new JoP();
				Jiu.i(signature.fe(), 8, id);
				Assert.True(publicKey.H(signature, id.F(), hashOf("ISA*00*signed~")));
			} finally {
				// The delete is recursive because the folder holds the key file subfolder.
				Directory.Delete(folder, true);
			}
		}
	}
}
