using System;
using System.Collections.Generic;
using System.Net;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.X509;

namespace alviVia {
	/// <summary>
	/// Subject alternative names (GeneralNames) from text: names separated by commas or semicolons,
	/// each "DNS:x", "IP:a.b.c.d", "email:x", "URI:x" or "DN:..."; a bare name is an e-mail address
	/// when it holds '@', an IP address when it parses as one, else a DNS name. L gives the DER.
	/// </summary>
	internal sealed class zd : NJ {
		private readonly List<GeneralName> names = new List<GeneralName>();

		public zd(string text) {
			foreach (string part in (text ?? "").Split(',', ';')) {
				string name = part.Trim();
				if (name.Length == 0) continue;
				int colon = name.IndexOf(':');
				string kind = colon > 0 ? name.Substring(0, colon).Trim().ToUpperInvariant() : "";
				string value = colon > 0 ? name.Substring(colon + 1).Trim() : name;
				IPAddress address;
				if (kind == "DNS") names.Add(new GeneralName(GeneralName.DnsName, value));
				else if (kind == "IP") names.Add(new GeneralName(GeneralName.IPAddress, value));
				else if (kind == "EMAIL" || kind == "RFC822") names.Add(new GeneralName(GeneralName.Rfc822Name, value));
				else if (kind == "URI" || kind == "URL") names.Add(new GeneralName(GeneralName.UniformResourceIdentifier, value));
				else if (kind == "DN" || kind == "DIRNAME") names.Add(new GeneralName(new X509Name(value)));
				else if (name.IndexOf('@') > 0) names.Add(new GeneralName(GeneralName.Rfc822Name, name));
				else if (IPAddress.TryParse(name, out address)) names.Add(new GeneralName(GeneralName.IPAddress, name));
				else names.Add(new GeneralName(GeneralName.DnsName, name));
			}
		}

		internal override void Write(Ber w) {
			w.Raw(new GeneralNames(names.ToArray()).GetDerEncoded());
		}

		/// <summary>The names of an encoded GeneralNames value as text ("DNS:x, IP:y ...").</summary>
		internal static string Text(byte[] der) {
			List<string> text = new List<string>();
			foreach (GeneralName name in GeneralNames.GetInstance(Asn1Object.FromByteArray(der)).GetNames()) {
				switch (name.TagNo) {
					case GeneralName.DnsName: text.Add("DNS:" + name.Name); break;
					case GeneralName.Rfc822Name: text.Add("email:" + name.Name); break;
					case GeneralName.UniformResourceIdentifier: text.Add("URI:" + name.Name); break;
					case GeneralName.IPAddress:
						text.Add("IP:" + new IPAddress(Asn1OctetString.GetInstance(name.Name).GetOctets()));
						break;
					case GeneralName.DirectoryName: text.Add("DN:" + X509Name.GetInstance(name.Name)); break;
					default: text.Add(name.ToString()); break;
				}
			}
			return string.Join(", ", text.ToArray());
		}
	}
}
