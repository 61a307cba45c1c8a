namespace alviVia;
using nsoftware.IPWorksEDI;
using System.Globalization;
internal sealed class Bgo : ede
{
	private string dispositionText = "";
	private string humanText = "";
	private string receivedMic = "";
	private string originalMessageId = "";
	private string headers = "";
	private byte[] body = ewo.j;
	private string tag = "";
	private bool isSigned = false;
	private string signatureProtocol = "";
	private Bha headerList = new Bha();
	private int headerIndex = 0;
	public Bgo()
	{
	}

	public Bgo(string messageHeaders, byte[] messageBody) : this(messageHeaders, messageBody, true)
	{
	}

	internal Bgo(string messageHeaders, byte[] messageBody, bool decode)
	{
		// Decoding runs only when requested and when the headers pass ewa.lP. If the body decodes
		// under the named Content-Encoding, the decoded bytes replace it and that header is
		// removed. Content-Length is rewritten to the new byte count, so the stored headers
		// describe the stored body.
		if (decode && !ewa.lP(messageHeaders))
		{
			Bha parsedHeaders = new Bha();
			eLh.n(parsedHeaders, messageHeaders);
			etz header = eLh.E(parsedHeaders, "Content-Encoding");
			if (header != null)
			{
				BSN decoded = new BSN();
				if (SyncAs2SenderEngine.S(messageBody, header.Y(), decoded))
				{
					messageBody = decoded.B();
					parsedHeaders.X(header);
					header = eLh.E(parsedHeaders, "Content-Length");
					if (header != null)
					{
						header.P(messageBody.Length.ToString() ?? "");
					}

					messageHeaders = eLh.C(parsedHeaders);
				}
			}
		}

		headers = messageHeaders;
		body = messageBody;
		exY mime = new exY(null, new object());
		mime.o(headers);
		mime.Y(body);
		mime.u();
		headers = mime.fh();
		headerList.Clear();
		headerList.AddRange(mime.fX());
		// This is a case-insensitive substring test over the whole header text, so
		// "multipart/signed" appearing in any header sets the flag.
		isSigned = !(headers.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf("multipart/signed", System.StringComparison.Ordinal) == -1);
		if (isSigned)
		{
			signatureProtocol = "";
			Bha signedHeaders = new Bha();
			eLh.n(signedHeaders, headers);
			string contentType = SyncSmimeEngine.M(signedHeaders, "Content-Type");
			// Everything after the first ';' is kept as the parameter list. With no ';', IndexOf
			// gives -1, the start becomes 0, and the whole value is parsed. If protocol appears
			// twice, the last one wins.
			contentType = ewa.UM(contentType, contentType.IndexOf(";", System.StringComparison.Ordinal) + 1);
			Bha parameters = exP.B(contentType);
			for (int index = 0; index < parameters.Count; index++)
			{
				exP parameter = (exP)parameters[index];
				if (parameter.P("protocol"))
				{
					signatureProtocol = parameter.S();
				}
			}

			// The first part of a signed message is the signed content. Reloading it into mime
			// replaces the outer structure, so the part searches below look inside the signed
			// content.
			exv signedPart = mime.JP(0);
			mime.o(signedPart.cS());
			mime.Y(signedPart.ca());
			mime.u();
		}

		for (int index = 0; index < mime.fd().Count; index++)
		{
			mime.t(index);
		}

		for (int index = 0; index < mime.fd().Count; index++)
		{
			if (mime.JP(index).F().ToLower(System.Globalization.CultureInfo.InvariantCulture).StartsWith("text/", System.StringComparison.Ordinal))
			{
				humanText = ewa.Br(mime.JP(index).ca());
				break;
			}
		}

		for (int index = 0; index < mime.fd().Count; index++)
		{
			if (mime.JP(index).F().ToLower(System.Globalization.CultureInfo.InvariantCulture).Equals("message/disposition-notification"))
			{
				this.dispositionText = ewa.Br(mime.JP(index).ca());
				break;
			}
		}

		Bha dispositionFields = new Bha();
		eLh.n(dispositionFields, this.dispositionText);
		this.receivedMic = SyncSmimeEngine.M(dispositionFields, "Received-Content-MIC");
		string messageId = SyncSmimeEngine.M(dispositionFields, "Original-Message-ID");
		// Strips one leading '<' and one trailing '>' by index. For "<id@x>" the length is 6,
		// start becomes 1 and end becomes 5, leaving the text between the brackets.
		int start = 0;
		int end = messageId.Length;
		if (messageId.StartsWith("<", System.StringComparison.Ordinal))
		{
			start++;
		}

		if (messageId.EndsWith(">", System.StringComparison.Ordinal))
		{
			end--;
		}

		originalMessageId = ewa.Bl(messageId, start, end);
	}

	/// <summary>
	/// No MIME parsing happens here: isSigned, signatureProtocol and originalMessageId keep their
	/// defaults.
	/// </summary>
	public Bgo(string messageHeaders, byte[] messageBody, string disposition, string text, string mic)
	{
		headers = messageHeaders;
		body = messageBody;
		this.dispositionText = disposition;
		humanText = text;
		this.receivedMic = mic;
		this.ParseHeaders();
	}

	public string j()
	{
		return headers;
	}

	public void n(string value)
	{
		headers = value;
	}

	public byte[] w()
	{
		return body;
	}

	public void S(byte[] value)
	{
		body = value;
	}

	public void M(byte[] buffer, int offset, int length)
	{
		body = ewa.B(buffer, offset, length);
	}

	public string L()
	{
		return this.dispositionText;
	}

	public string n()
	{
		return humanText;
	}

	public string k()
	{
		return originalMessageId;
	}

	public string X()
	{
		return this.receivedMic;
	}

	public bool M()
	{
		return isSigned;
	}

	public string E()
	{
		return signatureProtocol;
	}

	public void g(string value)
	{
		this.tag = value;
	}

	public string q()
	{
		return this.tag;
	}

	public int S()
	{
		return headerList.Count;
	}

	public int F()
	{
		return headerIndex;
	}

	public void M(int value)
	{
		headerIndex = value;
	}

	/// <summary>
	/// headerIndex is set through M(int) without checks, so any index outside the header list
	/// yields "".
	/// </summary>
	public string z()
	{
		if (headerIndex >= 0 && headerIndex < headerList.Count)
		{
			return ((etz)headerList[headerIndex]).j();
		}
		else
			return "";
	}

	public string wj()
	{
		if (headerIndex >= 0 && headerIndex < headerList.Count)
		{
			return ((etz)headerList[headerIndex]).Y();
		}
		else
			return "";
	}

	private void ParseHeaders()
	{
		headerList.Clear();
		if (!ewa.lP(headers))
			eLh.n(headerList, headers);
	}
}
