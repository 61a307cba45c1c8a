/*
 * Holds one content part: bytes or text, a content type and its charset, a file name, a transfer
 * encoding, a label, three free properties, two streams, and the JeB headers in W. Most setters
 * mark the part as changed through ag(true), which dt() reports; S, aM, aT and ad do not. Headers
 * are reached through a cursor: aT picks a slot, dj and dd read the JeB at that slot, and ax and
 * aS write it.
 */
namespace alviVia
{
	using System;

	
	internal sealed class JeP : Jqr
	{
		private int headerIndex;
		private string firstProperty;
		private string secondProperty;
		private string thirdProperty;

		private byte[] content = Jqf.k;
		private string contentType = "application/edi-x12";
		private string text = "";
		private string fileName = "rfc1767.edi";
		private string description = "";
		private string charset = null;
		private string transferEncoding = null;
		private string contentLabel = "";
		/// <summary>
		/// Starts true, so a new part counts as changed until ag(false) is called.
		/// </summary>
		private bool changed = true;
		private string tag = "";
		private JaJ inputStream = null;
		private JaJ outputStream = null;
		private bool flag = false;

		/// <summary>
		///  Holds the PartsCollection.
		/// </summary>
		protected internal Joi W = new Joi();


		public JeP()
		{
		}
		
		public JeP(byte[] content, string pContentType)
		{
			this.M(content);
			a(pContentType);
		}
		
		public JeP(string text, string pContentType)
		{
			g(text);
			a(pContentType);
		}
		
		public byte[] j()
		{
			return content;
		}
		
		public void M(byte[] value)
		{
			this.ag(true);
			content = value;
		}
		
		public void k(byte[] value, int offset, int length)
		{
			this.ag(true);
			content = JqY.S(value, offset, length);
		}
		
		public string Y()
		{
			return contentType;
		}
		
		public void a(string value)
		{
			this.ag(true);
			contentType = value;
			// Each parameter named charset overwrites the stored charset, so the last one wins. A
			// type with no charset parameter leaves the earlier charset in place.
			Joi parameters = hd.B(value);
			for(int index=0; index < parameters.Count; index++)
			{
				hd parameter = (hd)parameters[index];
				if (parameter.P("charset"))
				{
					charset = parameter.D();
				}
			}
		}
		
		public string w()
		{
			return this.tag;
		}
		
		public void S(string value)
		{
			this.tag = value;
		}
		
		public string t()
		{
			return contentLabel;
		}
		
		public void k(string value)
		{
			this.ag(true);
			contentLabel = value;
		}

		public string u()
		{
			return text;
		}
		
		public void g(string value)
		{
			this.ag(true);
			text = value;
			// Also derives the file name from the text through Jox and aa. q sets the text without
			// touching the file name.
			this.aa(new Jox(value).C());
		}
		
		public void q(string value)
		{
			this.ag(true);
			text = value;
		}
		
		public void E(string value)
		{
			this.ag(true);
			description = value;
		}
		
		public JaJ H()
		{
			return this.inputStream;
		}
		
		public void B(JaJ value)
		{
			this.ag(true);
			this.inputStream = value;
		}
		
		public JaJ i()
		{
			return outputStream;
		}
		
		public void aM(JaJ value)
		{
			outputStream = value;
		}
		
		public string k()
		{
			return fileName;
		}
		
		public void aa(string value)
		{
			this.ag(true);
			// A null or empty input keeps the current name, but the part is still marked changed.
			if(value != null && !value.Equals(""))
			{
				int start = 0;
				int end = value.Length;
            
				// Strips the surrounding double quotes. For the quoted name "a.edi", seven
				// characters with its quotes, start becomes 1 and end becomes 6. End never drops
				// below start, so a value made only of quotes gives an empty range.
				while (start < value.Length && value[start] == '\"')
				{
					start++;
				}
            
				while (end > start && value[end-1] == '\"')
				{
					end--;
				}
				fileName = JqY.UO(value, start, end);
			}
		}
		
		public override string Kp()
		{
			return charset;
		}
		
		public string P()
		{
			return transferEncoding;
		}
		
		public void aN(string value)
		{
			this.ag(true);
			transferEncoding = value;
		}
		
		public int n()
		{
			return W.Count;
		}
		
		public void aW(int count)
		{
			this.ag(true); 
			// Growing the count appends empty JeB entries, and shrinking it passes the target
			// count to W.n. An equal count changes nothing except the changed flag.
			if(count > W.Count)
			{
				for(int index = W.Count; index < count; index++)
				{
					JeB header = new JeB();
					W.Add(header);
				}
			}
			else if(count < W.Count)
			{
				W.n(count);
			}
		}
		
		public int C()
		{
			return headerIndex;
		}

		public void aT(int value)
		{
			headerIndex = value;
		}
		
		public string dj()
		{
			// headerIndex must point to an existing JeB in W, and it is not checked here. It
			// starts at 0, so W needs at least one header before this is called.
			return ((JeB)W[headerIndex]).ym();
		}
		
		public void ax(string value)
		{
			this.ag(true);
			((JeB)W[headerIndex]).M(value);
		}
		
		public string dd()
		{
			return ((JeB)W[headerIndex]).yO();
		}
		
		public void aS(string value)
		{
			this.ag(true);
			((JeB)W[headerIndex]).B(value);
		}
		
		public string dY()
		{
			return firstProperty;
		}
		
		public void ap(string value)
		{
			this.ag(true);
			firstProperty = value;
		}
		
		public string dr()
		{
			return secondProperty;
		}
		
		public void ak(string value)
		{
			this.ag(true);
			secondProperty = value;
		}
		
		public string dw()
		{
			return this.thirdProperty;
		}
		
		public void ar(string value)
		{
			this.ag(true);
			this.thirdProperty = value;
		}
		
		public void aJ(JeB header)
		{
			this.ag(true);
			W.Add(header);
		}
    
		public Joi ds()
		{
			return W;
		}
		
		public void ag(bool value)
		{
			changed = value;
		}
		
		public bool dt()
		{
			return changed;
		}
		
		public bool du()
		{
			return flag;
		}
		
		public void ad(bool value)
		{
			flag = value;
		}
	}
}
