/*
 * Inserts queued EncryptedKey XML into an XML stream. It matches the XPaths in keyXPaths and,
 * after a matching end node, writes the keyContents entry at the same index. All output, along
 * with the end calls eh and eZ, is forwarded to target, which runs after this filter's own base.
 */
using System;
using System.Threading.Tasks;

namespace alviVia
{
	internal sealed class JLo : AsyncXmlFilterProcessor
	{
		private JLS target;
		private Joe keyContents;
		private Joe keyXPaths;
		private JoP outputXml = new JoP();

		public JLo() : base(null, new object())
		{
		}

		public async Task j(JLS source, Joe contents, Joe xpaths)
		{
			this.target = source;
			this.keyContents = contents;
			this.keyXPaths = xpaths;
			JoP xpathList = new JoP();
			int index = 0;
			while (index < this.keyXPaths.t())
			{
				if (xpathList.L() > 0)
				{
					xpathList.j(",");
				}
				xpathList.j(this.keyXPaths.mQ(index));
				index++;
			}
			this.w(xpathList.F());
			this.g(2);
			this.outputXml.H();
			this.B(this.ff("Starting to insert EncryptedKeys. XPaths: {0}.", new object[]
			{
				xpathList.F()
			}));
			this.fh(0, 0);
			await this.C();
			this.fh(100, 0);
			this.B("EncryptedData generated.");
			this.LogOutput();
		}

		private void LogOutput()
		{
			this.X("Encrypted XML with encrypted keys:");
			this.X(this.outputXml.F());
			this.outputXml.H();
		}

		/// <summary>
		/// The node goes to base.cs before any key text is written, so an inserted key follows the
		/// node it belongs to.
		/// </summary>
		protected internal override void cs(int kind, string content, string name, string prefix, string uri)
		{
			base.fr(JqY.Up(content).Length, 0);
			base.cs(kind, content, name, prefix, uri);
			// When "/" is among the XPaths, only that key is inserted, on an end node for which
			// a() returns 1. Every other XPath is ignored in that case.
			int rootIndex = this.keyXPaths.mN("/");
			if (rootIndex != -1)
			{
				if (kind == 2 && this.a() == 1)
				{
					string keyXml = this.keyContents.mQ(rootIndex);
					this.B(this.ff("Inserting EncryptedKey at XPath \"/\", content: {0}.", new object[]
					{
						keyXml
					}));
					this.Wd(0, keyXml);
				}
			}
			else if (kind == 2)
			{
				Jxr path = this.S();
				if (path.g())
				{
					// Uses the index of the matched XPath to pick the key XML, which relies on the
					// two lists staying parallel.
					int index = this.keyXPaths.mN(this.M());
					string keyXml2 = this.keyContents.mQ(index);
					this.B(this.g("Inserting EncryptedKey at XPath \"{0}\", content: {1}.", new object[]
					{
						this.M(),
						keyXml2
					}));
					this.Wd(0, keyXml2);
				}
			}
		}

		protected internal override void eh()
		{
			base.eh();
			this.target.eh();
		}

		protected internal override async Task eZ()
		{
			await base.eZ();
			await this.target.eZ();
		}

		/// <summary>
		/// Does not call base.Wd: output is captured only when lQ() returns 3 and is sent on to
		/// target.
		/// </summary>
		protected internal override void Wd(int channel, string data)
		{
			if (((JLB)this).S() != null && ((JLB)this).S().lQ() == 3)
			{
				this.outputXml.j(data);
			}
			this.target.Wd(channel, data);
		}
	}
}
