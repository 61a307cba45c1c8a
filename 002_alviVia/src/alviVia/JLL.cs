/*
 * Holds the parts of a KeyInfo element as strings, fills them from XML and rebuilds the XML from
 * them. k reads the id, KeyName, RetrievalMethod, X509Data, KeyValue, certificate list and
 * transform list under a given root path. When a certificate object is passed, it also tries to
 * load key data into it and records the outcome in j. B writes either the prebuilt text in p or a
 * KeyInfo built from the parsed fields.
 */
using System;

namespace alviVia
{
	/// <summary>
	/// Container class for a KeyInfo element.
	/// </summary>
	internal sealed class JLL : JLB
	{
		/// <summary>
		/// Set by k: true after key data loads into the certificate, false when loading fails or
		/// required key data is missing.
		/// </summary>
		public bool j;
		public JoP M = new JoP();
		public JoP a = new JoP();
		public JoP N = new JoP();
		public JoP W = new JoP();
		public JoP T = new JoP();
		public JoP x = new JoP();
		public JoP S = new JoP();
		public JoP p = new JoP();
		public JoP jtk = new JoP();
		public Joe b = new Joe();

		public JLL()
		{
			IO();
		}

		public override void IO()
		{
			this.M.H();
			a.H();
			this.N.H();
			W.H();
			T.H();
			x.H();
			S.H();
			p.H();
			b.w();
			j = false;
		}

		/// <summary>
		/// A PGPData child makes k throw before anything else is read.
		/// </summary>
		public void k(JLx owner, oB parser, string xml, string rootPath, No certificate, bool requireKey)
		{
			B("Parsing KeyInfo element:");
			B(xml);
			parser.ik(true);
			parser.Ib(xml);

			if (parser.iz(this.g("{0}{1}", rootPath, "/KeyInfo/PGPData")))
			{
				throw new Jqo(602, "PGPData format is not supported.");
			}

			B(parser, this.g("{0}{1}", rootPath, "/KeyInfo"), "id", this.M);
			V(parser, this.g("{0}{1}", rootPath, "/KeyInfo/KeyName"), a);
			B(parser, this.g("{0}{1}", rootPath, "/KeyInfo/RetrievalMethod"), "URI", x);
			B(parser, this.g("{0}{1}", rootPath, "/KeyInfo/RetrievalMethod"), "Type", T);
			C(parser, this.g("{0}{1}", rootPath, "/KeyInfo/X509Data"), W);
			C(parser, this.g("{0}{1}", rootPath, "/KeyInfo/KeyValue"), this.N);

			// Wrapping here means W holds a whole X509Data element, which B writes back unchanged
			// and the certificate load uses.
			if (W.L() > 0)
			{
				W.M(this.ff("<X509Data>{0}</X509Data>", W.F()));
			}

			// The list is cleared first so that parsing again does not add to the old entries;
			// indexes start at [1] and stop at the first one that is not found.
			b.w();
			string path = this.g("{0}{1}", rootPath, "/KeyInfo/X509Data/X509Certificate");
			if (parser.iz(path))
			{
				int index = 1;
				path = this.M("{0}{1}[{2}]", rootPath, "/KeyInfo/X509Data/X509Certificate", index);
				while (parser.iz(path))
				{
					parser.Bi(path);
					b.mI(parser.yf());
					index++;
					path = this.M("{0}{1}[{2}]", rootPath, "/KeyInfo/X509Data/X509Certificate", index);
				}
			}

			// It stays at -1 when there is no Transforms element, so the loop below does not run.
			int transformCount = -1;
			if (parser.iz(this.g("{0}{1}", rootPath, "/KeyInfo/RetrievalMethod/Transforms")))
			{
				parser.Bi(this.g("{0}{1}", rootPath, "/KeyInfo/RetrievalMethod/Transforms"));
				transformCount = parser.yr();
			}

			JoP transformPath = new JoP();
			transformPath.M(this.g("{0}{1}", rootPath, "/KeyInfo/RetrievalMethod/Transforms"));
			int baseLength = transformPath.L();
			for (int i = 0; i < transformCount; i++)
			{
				// Each pass starts again from the bare Transforms path, giving .../Transforms/[1]
				// and then .../Transforms/[2] instead of piling up indexes.
				transformPath.wv(baseLength);
				transformPath.j(fO("/[{0}]", i + 1));
				parser.Bi(transformPath.F());
				string algorithm = parser.u("Algorithm");
				JoP transform = new JoP();
				C(algorithm, transform);
				// The transforms are joined with commas, so "A" then "B" gives "A,B"; B splits S
				// on the same comma.
				if (S.L() > 0)
				{
					S.j(",");
				}
				S.j(transform.F());
			}

			if (certificate != null)
			{
				// X509Data wins over KeyValue when both are present. Without a certificate, or
				// with neither element and requireKey false, j is left unchanged.
				if (W.L() > 0 || this.N.L() > 0)
				{
					JoP keyData = new JoP();
					if (W.L() > 0)
					{
						keyData.j(W.F());
					}
					else
					{
						keyData.j(this.N.F());
					}

					try
					{
						certificate.L(JqY.Ux(keyData.F()));
						certificate.w(17);
						certificate.k("*");
					}
					catch (Exception ex)
					{
						// The error goes to the owner only when there is one; either way j is
						// false and the method returns.
						if (owner != null)
						{
							owner.FireError(611, "Failed to parse certificate: " + Jqo.B(ex));
						}
						j = false;
						return;
					}
					j = true;
				}
				else if (requireKey)
				{
					if (owner != null)
					{
						owner.FireError(611, "Failed to parse certificate: KeyInfo does not contain X509Data or KeyValue.");
					}
					j = false;
				}
			}
		}

		/// <summary>
		/// The KeyInfo is written only when body is non-empty, so a KeyInfo with no children is
		/// left out. When an Id is present, the opening tag goes into body and start stays empty.
		/// </summary>
		public void B(JoP output, bool clear)
		{
			if (p.L() > 0)
			{
				output.wb(p);
				if (clear)
				{
					p.H();
				}
			}
			else
			{
				JoP start = new JoP();
				JoP end = new JoP();
				JoP body = new JoP();

				if (this.M.L() > 0)
				{
					body.j(this.g("<KeyInfo xmlns=\"{0}\" Id=\"{1}\">", "http://www.w3.org/2000/09/xmldsig#", this.M.F()));
				}
				else
				{
					start.j(this.ff("<KeyInfo xmlns=\"{0}\">", "http://www.w3.org/2000/09/xmldsig#"));
				}

				if (a.L() > 0)
				{
					body.j(this.ff("<KeyName>{0}</KeyName>", a.F()));
				}
				if (this.N.L() > 0)
				{
					body.j(this.ff("<KeyValue>{0}</KeyValue>", this.N.F()));
				}

				if (x.L() > 0 || T.L() > 0 || S.L() > 0)
				{
					body.j("<RetrievalMethod");
					if (x.L() > 0)
					{
						body.j(this.ff(" URI=\"{0}\"", x.F()));
					}
					if (T.L() > 0)
					{
						body.j(this.ff(" Type=\"{0}\"", T.F()));
					}
					if (S.L() > 0)
					{
						body.j(">");
						Joe transforms = new Joe();
						this.S(S.F(), ",", transforms);
						if (transforms.t() > 0)
						{
							body.j("<Transforms>");
							for (int i = 0; i < transforms.t(); i++)
							{
								JoP algorithm = new JoP();
								C(transforms.mQ(i), algorithm);
								body.j(this.ff("<Transform Algorithm=\"{0}\"></Transform>", algorithm.F()));
							}
							body.j("</Transforms>");
						}
						body.j("</RetrievalMethod>");
					}
					else
					{
						body.j("/>");
					}
				}

				if (W.L() > 0)
				{
					body.j(W.F());
				}
				if (jtk.L() > 0)
				{
					body.j(jtk.F());
				}

				end.j("</KeyInfo>");
				if (body.L() > 0)
				{
					output.j(start.F());
					output.j(body.F());
					output.j(end.F());
				}
			}
		}
	}

}
