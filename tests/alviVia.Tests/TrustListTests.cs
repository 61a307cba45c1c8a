using System;
using System.Threading.Tasks;
using alviVia;
using Xunit;

namespace alviVia.Tests {
	/// <summary>
	/// The async trusted-list reader TrustList: an ETSI trusted list (TrustServiceStatusList) the
	/// test writes, with one provider offering one service, gives the service's certificate; a
	/// list file that is not there is refused.
	/// </summary>
	public class TrustListTests {
		private static string List(byte[] der) {
			return "<TrustServiceStatusList><TrustServiceProviderList><TrustServiceProvider>"
				+ "<TSPInformation><TSPName><Name>Test TSP</Name></TSPName><TSPTradeName><Name>TSP Trade</Name></TSPTradeName>"
				+ "<TSPAddress><ElectronicAddress><URI>mailto:tsp@example.com</URI></ElectronicAddress></TSPAddress></TSPInformation>"
				+ "<TSPServices><TSPService><ServiceInformation><ServiceName><Name>Qualified CA</Name></ServiceName>"
				+ "<ServiceDigitalIdentity><DigitalId><X509Certificate>" + Convert.ToBase64String(der) + "</X509Certificate></DigitalId></ServiceDigitalIdentity>"
				+ "</ServiceInformation></TSPService></TSPServices></TrustServiceProvider></TrustServiceProviderList></TrustServiceStatusList>";
		}

		[Fact]
		public async Task TrustedListGivesTheServiceCertificates() {
			Joi issuers = new Joi();
			await TrustList.ImportTrustedCertificatesAsync(List(AsTestCerts.SenderDer), issuers, "", 10);
			Assert.Equal(1, issuers.Count);
			Assert.Equal(AsTestCerts.SenderDer, ((No)issuers[0]).YU());
		}

		[Fact]
		public async Task MissingListFileIsRefused() {
			Jqo refused = await Assert.ThrowsAsync<Jqo>(() => TrustList.ImportTrustedCertificatesAsync("no-such-trusted-list.xml", new Joi(), "", 10));
			Assert.Equal(691, refused.n());
			Assert.Contains("Could not find file", refused.Message);
		}
	}
}
