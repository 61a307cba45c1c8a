/*
 * Encrypts chosen parts of an XML stream into EncryptedData markup while passing everything else
 * through. U stores its inputs and resets per-run state. It then joins every element's
 * comma-separated XPaths into one match list, or uses "/" when the list is empty, and runs the
 * filter through C. As nodes arrive, cs opens an encrypted region on a matching start and feeds
 * content to the cipher while encrypting. When all XPaths of the current element have ended, it
 * writes the closing markup and marks that element as found. When a certificate is given,
 * BeginEncryptedData wraps the key with RSA into EncryptedKey XML. That XML goes either into the
 * EncryptedData itself or into the caller's parallel lists encryptedKeys and encryptedKeyXPaths.
 * The end overrides eh and eZ fail if any listed element was never encrypted.
 */
using System;
using System.Threading.Tasks;

namespace alviVia
{
	internal sealed class JLq : JLS
	{
		/// <summary>
		/// Supplies the algorithm (ll), the OAEP flag (lN), the key name (lm) and the XPath for
		/// EncryptedKey placement (lT).
		/// </summary>
		private JLS settings;
		private Joi elements;
		private JoJ symmetricKey;
		private No recipientCert;
		/// <summary>
		/// Parallel with encryptedKeyXPaths: entry i is the EncryptedKey XML meant for XPath i.
		/// Both lists are filled only when lT is non-empty.
		/// </summary>
		private Joe encryptedKeys;
		private Joe encryptedKeyXPaths;
		/// <summary>
		/// Index into elements of the open region. It is -1 when none is open, and also while
		/// encrypting the whole document because the element list is empty.
		/// </summary>
		private int currentElement;
		private bool encrypting;
		/// <summary>
		/// Type 0 encrypts the element including its own tags. Type 1 writes the matching start and
		/// end tags in clear and encrypts what lies between them.
		/// </summary>
		private int currentType;
		/// <summary>
		/// One flag per entry in elements, set to 1 once that element's EncryptedData is closed; eh
		/// and eZ check these flags.
		/// </summary>
		private Joe elementFound = new Joe();
		/// <summary>
		/// Comma-joined XPaths whose end has been seen inside the current region.
		/// </summary>
		private JoP closedXPaths = new JoP();
		private JLY cipher = new JLY();
		private JLK encryptedData = new JLK();
		/// <summary>
		/// Collects written XML only when S().lQ() returns 3. LogOutput then logs and clears it.
		/// </summary>
		private JoP outputXml = new JoP();
		private JoP mgfHashAlgorithm = new JoP();
		private JoP oaepHashAlgorithm = new JoP();
		private JoP oaepParams = new JoP();

		public JLq() : base(null, new object())
		{
		}

		public async Task U(JLS source, Joi elementList, JoJ key, No cert, Joe keyContents, Joe keyXPaths)
		{
			this.B("Starting to generate EncryptedData content.");
			this.B(this.ff("Output file path: {0}.", new object[]
			{
				this.L()
			}));
			this.settings = source;
			this.elements = elementList;
			this.symmetricKey = key;
			this.recipientCert = cert;
			this.encryptedKeyXPaths = keyXPaths;
			this.encryptedKeys = keyContents;
			// -1 means no element is being encrypted; these three fields must be reset so that a
			// run never inherits a half-open region.
			this.currentElement = -1;
			this.encrypting = false;
			this.currentType = -1;
			int count = this.elements.Count;
			this.elementFound.w();
			this.encryptedKeyXPaths.w();
			this.encryptedKeys.w();
			this.elementFound.my(count);
			this.closedXPaths.H();
			this.outputXml.H();
			// Leaves exactly one zero flag per element; with an empty element list there are no
			// flags, so the end checks pass.
			for (int i = 0; i < this.elementFound.t(); i++)
			{
				this.elementFound.Qe(i, 0);
			}
			JoP xpaths = new JoP();
			for (int j = 0; j < this.elements.Count; j++)
			{
				JLv element = (JLv)this.elements[j];
				if (xpaths.L() > 0)
				{
					xpaths.j(",");
				}
				xpaths.j(element.g());
			}
			if (this.elements.Count == 0)
			{
				xpaths.j("/");
			}
			this.w(xpaths.F());
			this.g(2);
			this.fh(0, 0);
			await this.C();
			this.fh(100, 0);
			this.B("EncryptedData content generated.");
			this.LogOutput();
		}

		private void LogOutput()
		{
			this.X("EncryptedData XML:");
			this.X(this.outputXml.F());
			this.outputXml.H();
		}

		/// <summary>
		/// Returns the first element whose comma list contains xpath (compared through f), or -1.
		/// When two entries share an XPath, the earlier entry wins.
		/// </summary>
		private int FindElementIndex(string xpath)
		{
			for (int i = 0; i < this.elements.Count; i++)
			{
				JLv element = (JLv)this.elements[i];
				Joe parts = new Joe();
				this.S(element.g(), ",", parts);
				for (int j = 0; j < parts.t(); j++)
				{
					if (this.f(parts.mQ(j), xpath) == 0)
					{
						return i;
					}
				}
			}
			return -1;
		}

		protected internal override void cs(int kind, string content, string name, string prefix, string uri)
		{
			base.fr(JqY.Up(content).Length, 0);
			Jxr path = this.S();
			int index = -1;
			int type = 0;
			string xpath = null;
			// True when the node's path is one of the filter XPaths handed to w in U.
			bool matches = path != null && path.g();
			if (matches)
			{
				xpath = this.M();
				index = this.FindElementIndex(xpath);
			}
			if (index != -1)
			{
				JLv element = (JLv)this.elements[index];
				type = element.S();
			}
			bool passedOn = false;
			if (kind == 1)
			{
				if (matches)
				{
					// A second match while a region is open must belong to the same element. A
					// match for a different entry overlaps the open region and raises 610.
					if (!this.encrypting)
					{
						this.encrypting = true;
						this.currentElement = index;
						this.currentType = type;
						// For type 1 the start tag is passed on before BeginEncryptedData writes
						// its opening markup, so the EncryptedData ends up inside the element.
						if (this.currentType == 1)
						{
							base.cs(kind, content, name, prefix, uri);
							passedOn = true;
						}
						this.B(this.ff("Current XML element matches encrypted data, XML element: {0}.", new object[]
						{
							xpath
						}));
						this.BeginEncryptedData();
					}
					else if (this.currentElement != index)
					{
						throw new Jqo(610, "Invalid encrypted data.");
					}
				}
			}
			bool encrypted = false;
			if (this.encrypting)
			{
				if (this.currentType == 0)
				{
					encrypted = true;
				}
				else if (this.currentType == 1)
				{
					// For type 1, matching start and end nodes (kind 1 or 2) stay in clear and
					// everything else is encrypted. With XPath "/a", the start of /a passes
					// through while its inner nodes go to the cipher.
					encrypted = (!matches || (kind != 1 && kind != 2));
				}
				if (encrypted)
				{
					this.EncryptContent(content);
				}
			}
			// An element may list several XPaths, such as "/a/b,/a/c". The region closes only
			// after both have ended, so one EncryptedData can cover several nodes.
			if (kind == 2 && matches)
			{
				if (this.closedXPaths.L() > 0)
				{
					this.closedXPaths.j(",");
				}
				this.closedXPaths.j(xpath);
				if (this.AllElementsClosed())
				{
					this.closedXPaths.H();
					if (this.currentElement != -1)
					{
						this.elementFound.Qe(this.currentElement, 1);
					}
					// For type 0 the end tag was already encrypted above. For type 1 this closing
					// markup is written before base.cs emits the end tag at the bottom, keeping
					// EncryptedData inside the element.
					this.FinishEncryptedData();
					this.B(this.ff("XML element \"{0}\" encrypted data generated.", new object[]
					{
						xpath
					}));
					this.currentElement = -1;
					this.encrypting = false;
				}
			}
			// passedOn stops a type 1 start tag from being written a second time.
			if (!encrypted && !passedOn)
			{
				base.cs(kind, content, name, prefix, uri);
			}
		}

		/// <summary>
		/// Key sizes: AES128 gives 16 bytes, DES 8, 3DES and AES192 24, and any other name 32.
		/// </summary>
		private void GenerateSymmetricKey(string algorithm, JoJ key)
		{
			int size = 0;
			if (JLB.g(algorithm, "AES128"))
			{
				size = 128;
			}
			else if (JLB.g(algorithm, "DES"))
			{
				size = 64;
			}
			else if (JLB.g(algorithm, "3DES") || JLB.g(algorithm, "AES192"))
			{
				size = 192;
			}
			else
			{
				size = 256;
			}
			// Turns the bit count into a byte count before JLr.n fills randomBytes.
			size /= 8;
			JoP randomBytes = new JoP();
			key.V();
			JLr.n(randomBytes, size);
			key.Ql(randomBytes.t(), randomBytes.L());
		}

		private void BeginEncryptedData()
		{
			JLv element = null;
			if (this.currentElement != -1)
			{
				element = (JLv)this.elements[this.currentElement];
			}
			string algorithm = this.settings.ll();
			JoP keyXml = new JoP();
			this.encryptedData.IO();
			if (this.currentElement == -1)
			{
				this.encryptedData.d.M("");
			}
			else
			{
				this.encryptedData.d.M(element.M());
				this.encryptedData.jtn.M(element.t());
			}
			JoJ key = null;
			JoJ generatedKey = new JoJ();
			// A non-empty supplied key always wins. A random key is made only when a certificate
			// exists to carry it. With neither a key nor a certificate, error 612 is raised below.
			if (this.symmetricKey.F() > 0)
			{
				key = this.symmetricKey;
			}
			else if (this.recipientCert != null)
			{
				this.B("SymmetricKey is empty, generating SymmetricKey using random bytes.");
				this.GenerateSymmetricKey(algorithm, generatedKey);
				key = generatedKey;
			}
			if (this.recipientCert != null)
			{
				this.B("Starting to encrypt SymmetricKey using RecipientCert.");
				this.B(this.ff("Algorithm: RSA. Using OAEP: ", new object[]
				{
					this.settings.lN() ? "True" : "False"
				}));
				JoP cipherValue = new JoP();
				er rsa = new er(null, new object());
				rsa.V(this.recipientCert);
				rsa.n(this.settings.lN());
				rsa.o(key.i());
				// The OAEP digest and the MGF hash both fall back to "SHA1" when unset. OAEP
				// params are passed only if set.
				if (this.oaepHashAlgorithm.L() > 0)
				{
					rsa.X(this.oaepHashAlgorithm.F());
				}
				else
				{
					rsa.X("SHA1");
				}
				if (this.mgfHashAlgorithm.L() > 0)
				{
					rsa.u(((JLB)this).M(this.mgfHashAlgorithm.F()));
				}
				else
				{
					rsa.u(((JLB)this).M("SHA1"));
				}
				if (this.oaepParams.L() > 0)
				{
					rsa.g(this.oaepParams.F());
				}
				rsa.GM();
				JoJ encryptedKeyBytes = new JoJ();
				encryptedKeyBytes.M(rsa.D());
				// The RSA output becomes the text that is placed in CipherValue.
				cipherValue.M(JqY.Uj(JqY.Qy(encryptedKeyBytes.i(), false)));
				this.B("SymmetricKey encrypted.");
				this.X(this.ff("Cipher value: ", new object[]
				{
					cipherValue.F()
				}));
				JLK encryptedKey = new JLK();
				encryptedKey.jtp = true;
				// The key name from lm goes into KeyInfo only when it is non-empty.
				if (((JY)this).B(this.settings.lm()) > 0)
				{
					encryptedKey.jtm.a.M(this.settings.lm());
				}
				if (this.currentElement != -1 && ((JY)this).B(element.M()) > 0)
				{
					encryptedKey.e.mI(element.M());
				}
				// The key-transport algorithm URI follows the OAEP flag used for the RSA call
				// above.
				encryptedKey.gFd.M(this.settings.lN() ? "http://www.w3.org/2001/04/xmlenc#rsa-oaep-mgf1p" : "http://www.w3.org/2001/04/xmlenc#rsa-1_5");
				if (this.mgfHashAlgorithm.L() > 0)
				{
					JoP mgfUri = new JoP();
					this.j(this.mgfHashAlgorithm.F(), mgfUri);
					encryptedKey.jtl.M(mgfUri.F());
				}
				if (this.oaepHashAlgorithm.L() > 0)
				{
					JoP digestUri = new JoP();
					JLB.S(this.oaepHashAlgorithm.F(), digestUri);
					encryptedKey.M.M(digestUri.F());
				}
				if (this.oaepParams.L() > 0)
				{
					JoP paramBytes = new JoP();
					JLr.i(this.oaepParams.F(), paramBytes);
					encryptedKey.U.H();
					encryptedKey.U.Qo(paramBytes.t(), paramBytes.L());
				}
				encryptedKey.P.M(cipherValue.F());
				encryptedKey.w(keyXml);
				this.B("EncryptedKey element generated.");
				this.X(this.ff("EncryptedKey element: ", new object[]
				{
					keyXml.F()
				}));
				// With no placement XPath the EncryptedKey is embedded in this EncryptedData's
				// KeyInfo. Otherwise it is queued with lT as its target for later insertion.
				if (((JY)this).B(this.settings.lT()) == 0)
				{
					this.encryptedData.jtm.jtk.M(keyXml.F());
				}
				else
				{
					this.encryptedKeys.mI(keyXml.F());
					this.encryptedKeyXPaths.mI(this.settings.lT());
				}
			}
			else
			{
				if (this.symmetricKey.F() == 0)
				{
					throw new Jqo(612, "SymmetricKey or RecipientCert must be set.");
				}
				key = this.symmetricKey;
				if (((JY)this).B(this.settings.lm()) > 0)
				{
					this.encryptedData.jtm.a.M(this.settings.lm());
				}
			}
			// The algorithm and the current type are written into encryptedData. The opening part
			// goes to channel 0 before the cipher starts, so ciphertext follows the opening tags.
			this.t(algorithm, this.encryptedData.gFd);
			this.u(this.currentType, this.encryptedData.O);
			this.encryptedData.jtp = false;
			JoP dataXml = new JoP();
			this.encryptedData.j(dataXml);
			this.Wd(0, dataXml.F());
			this.cipher.M(this, key, algorithm);
		}

		private void EncryptContent(string content)
		{
			this.cipher.P(content);
		}

		/// <summary>
		/// Finishes the cipher through a(), then writes the closing part of encryptedData to
		/// channel 0.
		/// </summary>
		private void FinishEncryptedData()
		{
			JoP dataXml = new JoP();
			this.cipher.a();
			this.encryptedData.Y(dataXml);
			this.Wd(0, dataXml.F());
		}

		private bool AllElementsClosed()
		{
			// True at once when "/" has closed or no element is current. Otherwise the counts must
			// match and every expected XPath must appear. Example: expected "/a,/b" with closed
			// "/a,/a" has 2 = 2 entries, but flag 1 stays 0, so the result is false.
			if (this.closedXPaths.z("/") || this.currentElement == -1)
			{
				return true;
			}
			Joe closed = new Joe();
			Joe expected = new Joe();
			Joe seen = new Joe();
			JLv element = (JLv)this.elements[this.currentElement];
			this.S(this.closedXPaths.F(), ",", closed);
			this.S(element.g(), ",", expected);
			if (expected.t() != closed.t())
			{
				return false;
			}
			seen.my(expected.t());
			for (int i = 0; i < seen.t(); i++)
			{
				seen.Qe(i, 0);
			}
			for (int j = 0; j < closed.t(); j++)
			{
				int index = expected.mN(closed.mQ(j));
				if (index != -1)
				{
					seen.Qe(index, 1);
				}
			}
			for (int k = 0; k < seen.t(); k++)
			{
				if (seen.me(k) == 0)
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// The synchronous end refuses to finish if any element was never encrypted; eZ below
		/// applies the same check before its async base call.
		/// </summary>
		protected internal override void eh()
		{
			for (int i = 0; i < this.elementFound.t(); i++)
			{
				if (this.elementFound.me(i) == 0)
				{
					JLv element = (JLv)this.elements[i];
					throw new Jqo(610, this.ff("Failed to encrypt data: Cannot find XMLElement: \"{0}\".", new object[]
					{
						element.g()
					}));
				}
			}
			base.eh();
		}

		protected internal override async Task eZ()
		{
			for (int i = 0; i < this.elementFound.t(); i++)
			{
				if (this.elementFound.me(i) == 0)
				{
					JLv element = (JLv)this.elements[i];
					throw new Jqo(610, this.ff("Failed to encrypt data: Cannot find XMLElement: \"{0}\".", new object[]
					{
						element.g()
					}));
				}
			}
			await base.eZ();
		}

		/// <summary>
		/// Captures output for LogOutput before forwarding it to the base, so logging never changes
		/// what is written.
		/// </summary>
		protected internal override void Wd(int channel, string data)
		{
			if (((JLB)this).S() != null && ((JLB)this).S().lQ() == 3)
			{
				this.outputXml.j(data);
			}
			base.Wd(channel, data);
		}

		/// <summary>
		/// P, j and M set the MGF hash, the OAEP hash and the OAEP params. They affect only regions
		/// begun after they are set.
		/// </summary>
		public void P(string value)
		{
			this.mgfHashAlgorithm.M(value);
		}

		public void j(string value)
		{
			this.oaepHashAlgorithm.M(value);
		}

		public void M(string value)
		{
			this.oaepParams.M(value);
		}
	}
}
