using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using alviVia;
using Xunit;

namespace alviVia.Tests {
	/// <summary>
	/// The async X12 engines (JwK, JwC, Jwh in hjewm7q.cs) wait on the async OpenPGP chain, which is
	/// not all in yet (their tests wait in AsyncX12Tests.X12.cs.pending); what of it is in is tested here: the secret-key packet (JNr) sealed under a
	/// passphrase and opened again (JNq.I), its key file of a keybox keyring (JNq), and the
	/// compressed-data packet (Jiv) with each OpenPGP compression.
	/// </summary>
	public partial class AsyncX12Tests {
		private static RSAParameters RsaKey() {
			using (RSA rsa = RSA.Create()) {
				rsa.KeySize = 1024;
				return rsa.ExportParameters(true);
			}
		}

		private static JNr SecretKey(RSAParameters key, string passphrase) {
			JNr packet = new JNr();
			packet.Ns(key);
			packet.o(passphrase);
			return packet;
		}

		[Fact]
		public void SecretKeyPacketOpensOnlyWithItsPassphrase() {
			RSAParameters key = RsaKey();
			byte[] body = SecretKey(key, "secret").R();
			JNr read = new JNr();
			read.i(body, body.Length);
			Assert.False(read.dj());
			read.L("secret");
			Assert.Equal(key.D, read.t());
			JNr wrong = new JNr();
			wrong.i(body, body.Length);
			Assert.Equal(122, Assert.Throws<Jqo>(() => wrong.L("guess")).n());
		}

		[Theory]
		[InlineData(1)]
		[InlineData(2)]
		[InlineData(3)]
		public async Task CompressedDataPacketRoundTrips(byte algorithm) {
			byte[] text = Encoding.ASCII.GetBytes(string.Concat(Enumerable.Repeat("ISA*00*compressed~", 200)));
			Jiv packet = new Jiv();
			packet.X(algorithm);
			await packet.X(text, text.Length);
			Assert.True(packet.V() < text.Length / 4);
			JoP output = new JoP();
			await packet.C(output);
			Assert.Equal(text, output.t());
		}

		[Fact]
		public async Task SecretKeyFileRoundTrips() {
			RSAParameters key = RsaKey();
			string path = Path.GetTempFileName();
			try {
				await SecretKey(key, "secret").F(path);
				Assert.Contains("protected-private-key", File.ReadAllText(path));
				JNr read = new JNr();
				await read.t(path);
				read.L("secret");
				Assert.Equal(key.D, read.t());
				JNr wrong = new JNr();
				wrong.R(path);
				Assert.Equal(122, Assert.Throws<Jqo>(() => wrong.L("guess")).n());
			} finally {
				File.Delete(path);
			}
		}
	}
}
