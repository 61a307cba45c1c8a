/*
 * Handles the server side of an AS4 exchange. It reads a request from requestFile, from a stream
 * handed in, or from the current HTTP context, then builds a reply and writes it to a file, to
 * in-memory strings, or back over HTTP. The integer NFd carries progress between calls: t reads
 * only while it is below 1, H repeats q (t then BD) until it reaches 2, SendResponseCore resets it
 * to 0, and w sets it to 4 so later acknowledgements are skipped. Events are forwarded to the
 * owning JdK when one was supplied.
 */
namespace alviVia
	{
	using System;
	using System.IO;
	using System.Collections.Specialized;
	using System.Text;
	using System.Threading.Tasks;

	internal sealed class AsyncAs4ServerEngine : JJw
	{
		private bool usePrintWriter = true;
		private string responseFile = "";
		private bool responseToString = false;
		private string responseHeaders = "";
		private string responseBody = "";
		private string requestFile = "";
		private bool updateOriginalSoapMessage = false;
		private bool useResponseEnd = false;
		/// <summary>
		/// Starts as whatever eS.j() gives at construction, and i replaces it with a wrapper of a
		/// non-null context. Each HTTP path falls back to eS.j() again if this is null.
		/// </summary>
		private eS httpContext = eS.j();
		private JdK ownerComponent = null;

		public AsyncAs4ServerEngine(Object parent, Object config) : base("AS4Server", parent, config)
		{
			// The parent is kept only when it is a JdK; otherwise ownerComponent stays null and
			// nothing is forwarded to an owner.
			if (parent is JdK) ownerComponent = (JdK) parent;
		}

		public async System.Threading.Tasks.Task t()
		{
			// Once NFd is 1 or more the whole read is skipped, so the repeated calls from q in H
			// do not read the request twice.
			if (NFd < 1)
			{
				Bk();

				j(1, "Reading request.");
				// hjb records that the request came from requestFile; it later decides whether
				// headers are parsed from the stream or copied from the HTTP context.
				hjb = false;

				// Unless JqY.bL rejects requestFile, the file replaces any stream set earlier
				// through R. An IOException while opening it becomes Jqo code 751.
				if (!JqY.bL(requestFile))
				{
					try
					{
						hji = new Jaw(requestFile);
						hjb = true;
					}
					catch (System.IO.IOException ex)
					{
						throw new Jqo(751, Jqo.B(ex));
					}
				}

				// Reached when no file was read and R supplied no stream. The body comes from
				// session.E(true); a missing context or session raises code 704, and a failing
				// read raises 703.
				if (hji == null)
				{
					j(2, "Getting request stream from HTTP context.");

					eS context = httpContext;
					if (context == null)
						context = eS.j();

					if (context == null)
						throw new Jqo(704, "There is not a current HTTP Context.");

					eN session = context.ce();
					if (session == null)
						throw new Jqo(704, "There is no valid HTTP session from which to read a request.");

					j(1, "IP: " + session.cs());

					try
					{
						hji = (JaJ) session.E(true);
					}
					catch (System.Exception ex)
					{
						throw new Jqo(ex, 703, Jqo.B(ex));
					}

					context = null;
					session = null;
				}

				// Headers are gathered only while hjk is still empty, so headers present
				// beforehand are kept.
				if (hjk.Count <= 0)
				{
					if (hjb)
					{
						StringBuilder headers = new StringBuilder();
						try
						{
							// Lines are read from the front of the file stream until the first
							// empty line, or until hji.Qe() is no longer positive, and each kept
							// line gets CRLF back. For example, 'A: 1', 'B: 2', '' gives 'A:
							// 1\r\nB: 2\r\n'.
							do
							{
								string line = Ob(hji);
								if (line.Length > 0)
								{
									headers.Append(line);
									headers.Append("\r\n");
								}
								else
									break;
								line = null;
							}
							while (hji.Qe() > 0);
						}
						catch (System.Exception ex)
						{
							throw new Jqo(ex);
						}

						S(headers.ToString());
						headers = null;
					}
					else
					{
						try
						{
							j(2, "Reading request headers from HTTP context.");

							eS context = httpContext;
							if (context == null)
								context = eS.j();

							if (context == null)
								throw new Jqo(704, "There is not a current HTTP Context.");

							eN session = context.ce();

							// NameValueCollection.Get joins repeated values with commas, so two
							// Accept headers 'a' and 'b' reach hw as the single value 'a,b'.
							NameValueCollection requestHeaders = session.cb();

							String[] keys = requestHeaders.AllKeys;
							for (int index = 0;
							     index < keys.Length;
							     index++)
							{
								String key = keys[index];
								String value = requestHeaders.Get(key);
								hjk.Add(new hw(key, value));
								value = null;
								key = null;
							}

							keys = null;
							context = null;
							session = null;
							requestHeaders = null;
						}
						catch (System.Exception ex)
						{
							throw new Jqo(ex, 703, Jqo.B(ex));
						}
					}
				}

				await Bw();

				j(1, "Finished reading request.");
			}
		}

		public async System.Threading.Tasks.Task w()
		{
			// NFd of 4 or more means an acknowledgement was already handled. An hik of 0 also
			// sends nothing.
			if (NFd >= 4)
			{
				j(2, "Request was already acknowledged, no Ack will be sent.");
				return;
			}

			if (hik == 0)
				return;

			if (hik == 2)
				j(1, "200 OK returned to client (no receipt requested).");
			else if (hik == 1)
				j(1, "200 OK returned to client.\r\nAsynchronous receipt to sender requested.");

			// The finally sets NFd to 4 and calls hjg.E() even when k throws, so a later call
			// returns at the first check instead of sending again.
			try
			{
				await k();
			}
			finally
			{
				NFd = 4;
				hjg.E();
			}
		}

		public async System.Threading.Tasks.Task H()
		{
			// t does nothing once NFd reaches 1, so leaving this loop depends on BD inside q
			// raising NFd to 2 or more.
			while (NFd < 2)
				await q();

			await lq(hja);
		}

		/// <summary>
		/// A stream set here lets t skip the HTTP stream lookup, but a configured requestFile still
		/// replaces it.
		/// </summary>
		public async System.Threading.Tasks.Task R(JaJ stream)
		{
			hji = stream;
		}

		/// <summary>
		/// Returns the same header list that t fills and checks for emptiness.
		/// </summary>
		public Joi o()
		{
			return hjk;
		}

		/// <summary>
		/// Each known setting name is matched with mQ. When mx() is true, the current value is
		/// returned as text, with booleans as 'True' or 'False'. Otherwise the value is stored
		/// through mh for booleans or mp for strings, and an empty string is returned. Unknown
		/// names go to the base handler.
		/// </summary>
		protected internal override async System.Threading.Tasks.Task<String> U(Jqu setting)
		{
			if (setting.mQ("UsePrintWriter"))
			{
				if (setting.mx())
				{
					return usePrintWriter.ToString() ?? "";
				}
				else
					usePrintWriter = setting.mh();
			}
			else if (setting.mQ("responseToFile"))
			{
				if (setting.mx())
				{
					return responseFile ?? "";
				}
				else
					responseFile = setting.mp();
			}
			else if (setting.mQ("responseToString"))
			{
				if (setting.mx())
				{
					return responseToString.ToString() ?? "";
				}
				else
				{
					responseToString = setting.mh();
					// Turning responseToString on also calls n(2).
					if (responseToString)
						n(2);
				}
			}
			else if (setting.mQ("responseHeaders"))
			{
				if (setting.mx())
				{
					return responseHeaders ?? "";
				}
				else
					responseHeaders = setting.mp();
			}
			else if (setting.mQ("responseBody"))
			{
				if (setting.mx())
				{
					return responseBody ?? "";
				}
				else
					responseBody = setting.mp();
			}
			else if (setting.mQ("RequestFile"))
			{
				if (setting.mx())
				{
					return requestFile ?? "";
				}
				else
					requestFile = setting.mp();
			}
			else if (setting.mQ("updateOriginalSoapMessage"))
			{
				if (setting.mx())
				{
					return updateOriginalSoapMessage.ToString() ?? "";
				}
				else
					updateOriginalSoapMessage = setting.mh();
			}
			else if (setting.mQ("UseResponseEnd"))
			{
				if (setting.mx())
				{
					return useResponseEnd.ToString() ?? "";
				}
				else
					useResponseEnd = setting.mh();
			}
			else
			{
				return (await CallBaseConfig(setting));
			}


			return "";
		}

		private System.Threading.Tasks.Task<String> CallBaseConfig(Jqu setting)
		{
			return base.U(setting);
		}

		private async System.Threading.Tasks.Task SendResponseCore()
		{
			tH = "";


			// wasEmpty captures whether NFd was exactly 2 before it is reset to 0 for the next
			// cycle.
			bool wasEmpty = (NFd == 2);
			NFd = 0;

			// hasPending becomes true at the first element of hix whose dt() is true, and the scan
			// stops there.
			bool hasPending = false;
			if (hix != null)
				for (int index = 0; index < hix.Count; index++)
				{
					JeP element = (JeP) hix[index];

					if (element.dt())
					{
						hasPending = true;

						break;
					}
				}

			// The EBMS:0006 error is added to hiy only when NFd was 2, nothing is pending, and the
			// lowest bit of wT() is set. A wT() of 3 qualifies; a wT() of 2 does not.
			if (wasEmpty && !hasPending && (1 == (1 & wT()))) {
				JeJ error = new JeJ("EBMS:0006", 0, "The MPC " + ty + " is empty!", "EmptyMessagePartitionChannel");
				error.S(BR());
				hiy.Add(error);
			}

			String primaryValue = "";
			String secondaryValue = "";
			// Both values passed to a stay empty unless hik is 0, hiz is set, and hiz.q() is
			// false.
			if ((hik == 0) && (hiz != null)) {
				if (!hiz.q()) {
					primaryValue = hiz.S();
					secondaryValue = hiz.n();
				}
			}

			JwP result = await a(e, primaryValue, secondaryValue, false, hasPending);

			JwP message = result;
			result = null;
			JMv output = null;

			// The steps run in a fixed order: headers go into headerWriter and the body into
			// output, Oy and output.M() complete it, and only then does S deliver it. lD runs only
			// when hik is 1.
			try
			{
				JoP headerWriter = new JoP();
				message.po(headerWriter);

				output = new JMv(tf, "");
				message.gS(output.R());

				await message.Oy();

				output.M();

				if ((hik == 1))
					await lD(message.ES());

				await S(headerWriter.ToString(), output);

				if (updateOriginalSoapMessage)
					vr(message.ES());
			}
			catch (System.Exception ex)
			{
				// Any failure in these steps, delivery included, becomes Jqo 1206. The finally
				// still calls Et on the message, and calls B on output only if it was created.
				String text = "Could not send response: " + Jqo.B(ex);
				j(0, text);
				throw new Jqo(1206, text);
			}
			finally
			{
				if (message != null) message.Et();
				if (output != null) output.B();
			}
		}

		protected internal override void yW()
		{
			// The base reset runs first; hio and hip are cleared afterwards.
			base.yW();
			hio = "";
			hip = "";
		}

		public override void bc(string message, string logType)
		{
			base.bc(message, logType);
			if (ownerComponent != null)
				ownerComponent.FireLog(message, logType);
		}

		public override void cQ(string issuer, string serialNumber, string subject, string encryptionAlgorithm)
		{
			// Recipient and signer info reach the owner before the base handler. FireError and cI
			// only forward and never call the base class.
			if (ownerComponent != null)
				ownerComponent.FireRecipientInfo(issuer, serialNumber, subject, encryptionAlgorithm);
			base.cQ(issuer, serialNumber, subject, encryptionAlgorithm);
		}

		public override void cK(string issuer, string serialNumber, string subject, byte[] certEncoded)
		{
			if (ownerComponent != null)
				ownerComponent.FireSignerCertInfo(issuer, serialNumber, subject, certEncoded);
			base.cK(issuer, serialNumber, subject, certEncoded);
		}

		public override void FireError(int errorCode, string description)
		{
			if (ownerComponent != null)
				ownerComponent.FireError(errorCode, description);
		}

		public override void cI(string user, string[] password, string passwordType, bool[] accept)
		{
			// password and accept are arrays passed through unchanged, so any element the owner's
			// handler assigns is visible to the caller.
			if (ownerComponent != null)
				ownerComponent.FireTokenAuthentication(user, password, passwordType, accept);
		}

		public void i(object context)
		{
			// A null context leaves the previous httpContext in place.
			if (context != null)
				httpContext = new eS(context);
		}

		public string M()
		{
			return wn();
		}

		public void S(string headers)
		{
			lS(headers);
		}

		public async System.Threading.Tasks.Task B()
		{
			try
			{
				await SendResponseCore();
			}
			finally
			{
				// hjg.E() runs whether or not sending succeeded, matching the cleanup at the end
				// of w.
				hjg.E();
			}
		}

		protected internal async System.Threading.Tasks.Task S(string headers, JMv output)
		{
			Jqo error = null;
			// The target is chosen in order: responseFile if JqY.bL does not reject it, then
			// responseToString, then the HTTP response.
			bool toFile = (!JqY.bL(responseFile));
			if (toFile)
			{
				Jqz buffer = new Jqz();
				try
				{
					await output.n(buffer);
					Jwq.j(headers, buffer.H(), responseFile);
				}
				catch (System.Exception ex)
				{
					throw new Jqo(ex);
				}
			}
			else if (responseToString)
			{
				// In string mode the header text and the decoded body replace responseHeaders and
				// responseBody, which U then returns.
				responseHeaders = headers;

				Jqz buffer = new Jqz();
				try
				{
					await output.n(buffer);
					responseBody = JqY.UQ(buffer.H());
				}
				catch (System.Exception ex)
				{
					throw new Jqo(ex);
				}
			}
			else
			{
				eS context = httpContext;
				if (context == null)
					context = eS.j();

				if (context == null)
					throw new Jqo(721, "There is no HTTP environment in which to send a response.");

				eh response = context.cl();
				if (response == null)
					throw new Jqo(721, "There is no HTTP session in which to send a response.");

				try
				{
					// Ya parses the header block and each name/value pair is set on the response.
					// Content-Length is then set from output.i().
					Ya headerList = new Ya();
					headerList.P(headers);
					headerList.g();

					for (int index = 0; index < headerList.k(); index++)
						response.K(headerList.a(index), headerList.D(index));

					response.K("Content-Length", (output.i().ToString() ?? ""));

					Stream body = (Stream) output.V();
					// The body is copied in 4096-byte chunks; for example, 10000 bytes go as 4096,
					// 4096 and 1808. When base.M() is 2 each chunk is written as text through
					// JqY.US, otherwise as raw bytes to response.cQ(). base.M() is called
					// explicitly, so the local M() that returns wn() is not consulted.
					byte[] chunk = new byte[4096];
					try
					{
						int count;
						while ((count = body.Read(chunk, 0, chunk.Length)) > 0)
						{
							if (base.M() == 2)
								response.ce(JqY.US(chunk, 0, count));
							else
								response.cQ().Write(chunk, 0, count);
						}
					}
					finally
					{
						if (body != null) body.Close();
					}

					response.cK();

					// A failure while ending the response, through cy when useResponseEnd is on or
					// cN().h() otherwise, is only passed to j and does not fail the send.
					try
					{
						if (useResponseEnd)
							response.cy();
						else
						{
							if (context.cN() != null)
								context.cN().h();
						}
					}
					catch (System.Exception ex)
					{
						this.j(0, "Error in closing response: " + ex.Message);
					}
				}
				catch (System.Exception ex)
				{
					// Errors are held and thrown after the branch: a Jqo is rethrown as is, and
					// anything else is wrapped as code 771. A missing context or response is
					// thrown earlier, with code 721.
					j(0, Jqo.B(ex));
					if ((ex is Jqo))
						error = (Jqo) ex;
					else
					{
						String text = "Cannot send response: " + Jqo.B(ex);
						error = new Jqo(ex, 771, text);
						text = null;
					}
				}
			}

			if (error != null)
				throw error;
		}

		/// <summary>
		/// Sends the bare status '200 OK' to the same target S would use. In string mode this gives
		/// responseHeaders 'Content-Length: 6' and responseBody '200 OK'.
		/// </summary>
		protected internal async System.Threading.Tasks.Task k()
		{
			var toFile = ! JqY.bL(responseFile);

			string status = "200 OK";

			if (toFile)
			{
				var data = JqY.Ux(status);
				Jwq.j("", data, responseFile);
			}
			else if (responseToString)
			{
				responseHeaders = "Content-Length: " + status.Length;

				responseBody = status;
			}
			else
			{
				eS context = this.httpContext;
				if (context == null)
					context = eS.j();

				if (context == null)
					throw new Jqo(721, "There is no HTTP environment in which to send a response.");

				eh response = context.cl();
				if (response == null)
					throw new Jqo(721, "There is no HTTP session in which to send a response.");

				try
				{
					response.cI(200);

					// When TFd is set, the 200 goes out with Content-Length 0 and no body;
					// otherwise the six-character status text is the body.
					if (!TFd)
					{
						response.K("Content-Length", "" + status.Length);
						response.ce(status);
					}
					else
					{
						response.K("Content-Length", "0");
					}

					response.cK();

					try
					{
						if (useResponseEnd)
							response.cy();
						else
						{
							if (context.cN() != null)
								context.cN().h();
						}
					}
					catch (System.Exception ex)
					{
						this.j(0, "Error in closing response: " + ex.Message);
					}
				}
				catch (System.Exception ex)
				{
					// Unlike S, any failure here, a Jqo included, is wrapped again as code 771.
					throw new Jqo(771, Jqo.B(ex));
				}
			}
		}

		/// <summary>
		/// Each step of the loop in H runs t, which reads the request only if that is not yet done,
		/// and then BD.
		/// </summary>
		public async System.Threading.Tasks.Task q()
		{
			await t();
			await BD();
		}
	}
	}
