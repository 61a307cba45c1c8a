/*
 * Builds HTTP request header text from the object's fields, and drives a read that sends one GET
 * before returning body bytes. On an empty read, f closes the connection state. Otherwise, when
 * Ay() is false and no hf reader exists, it sets dsd to 1, runs w, M and l on the bytes from gJ,
 * creates the hf in epe, and hands every read to that hf. i writes the HTTP/1.x text, and hd
 * reuses its header lines as name/value pairs after four pseudo-headers.
 */
using alviVia;
using System;
using System.Net;
namespace alviVia
{
	internal partial class hi : Sz
	{
		public async System.Threading.Tasks.Task<int> f(byte[] buffer, int offset, int count)
		{
			// A null or empty buffer, or a zero count, acts as a close: it returns 0 and leaves
			// epe null, so the next real read starts a new request.
			if (buffer == null || buffer.Length == 0 || count == 0)
			{
				try
				{
					await JQ(false);
					ccr.AU(false);
					await d(false, false);
				}
				finally
				{
					// Errors from QN are swallowed, which also covers epe already being null, so
					// epe is always cleared even when an earlier await throws.
					try
					{
						epe.QN();
					}
					catch (System.Exception)
					{
					}
					epe = null;
				}
				return 0;
			}
			// While epe stays set, later reads skip the request and go straight to the existing
			// hf.
			if (!Ay() && epe == null)
			{
				string method = "GET";
				dsd = 1;
				await w(method);
				await M();
				dub = await gJ(method);
				await l(dub, 1);
				if (epe == null)
				{
					((Md)this).D();
					epe = new hf(biz, ccr);
				}
				await xG(true, 0L);
				// The body sets v to 1, so it runs at most once per call.
				while (Ay() && v == 0)
				{
					dtd = await p(0, Fb());
					v = 1;
					await JQ(true);
				}
			}
			return ((hf)epe).T(buffer, offset, count);
		}

		public async System.Threading.Tasks.Task<string> g(string method)
		{
			return await i(method, true);
		}

		/// <summary>
		/// Besides returning the text, it records the method in Di and uses up Dg.
		/// </summary>
		public async System.Threading.Tasks.Task<string> i(string method, bool withRequestLine)
		{
			Di = method;
			// The default port is 80 when bp() is 3 and 443 otherwise, and a default port is left
			// out of Host and the absolute URI. With bp() 3 and dtw 8080, the Host line gets
			// ":8080".
			bool defaultPort = dtw == 80;
			if (bp() != 3)
			{
				defaultPort = dtw == 443;
			}
			JaP request = new JaP();
			if (withRequestLine)
			{
				request.mQ(method + " ");
				bool bypassProxy = uK.L(Fw(), H, dtw, D);
				if (dug.q().Length > 0 && dug.t(JqY.KQ(D, Dj)) != 3 && !bypassProxy)
				{
					request.mQ(D + "://" + H);
					if (!defaultPort)
					{
						request.mQ(":" + dtw);
					}
				}
				if (dun)
				{
					request.mQ(dso);
				}
				else
				{
					request.mQ(dsp);
				}
				request.mQ(" HTTP/" + (JqY.bL(dtf) ? T : dtf) + "\r\n");
			}
			// dtc's start is checked against "host:" only when dtc has at least five characters,
			// so a Host line at its start replaces the generated one.
			string headerStart = dtc.Length > 4 ? JqY.UO(dtc, 0, 5) : "";
			bool hasHost = JqY.KQ(headerStart, "host:");
			if (!hasHost && !dun)
			{
				request.mQ("Host: " + H);
				if (!defaultPort)
				{
					request.mQ(":" + dtw);
				}
				request.mQ("\r\n");
			}
			if (y.Length > 0)
			{
				request.mQ("Authorization: " + y + "\r\n");
			}
			if (dug.S().Length > 0)
			{
				request.mQ("Proxy-Authorization: " + dug.S() + "\r\n");
			}
			if (dsx.Length > 0)
			{
				request.mQ("Accept: " + dsx + "\r\n");
			}
			if (dsj && dsy.Length > 0)
			{
				request.mQ("Accept-Encoding: " + dsy + "\r\n");
			}
			if (dsz.Length > 0)
			{
				request.mQ("From: " + dsz + "\r\n");
			}
			if (dte.Length > 0)
			{
				request.mQ("User-Agent: " + dte + "\r\n");
			}
			if (dta.Length > 0)
			{
				request.mQ("If-Modified-Since: " + dta + "\r\n");
			}
			if (dtb.Length > 0)
			{
				request.mQ("Referer: " + dtb + "\r\n");
			}
			if (s.Length > 0)
			{
				request.mQ("Pragma: " + s + "\r\n");
			}
			// Range and Connection depend on T, not on the dtf that may appear in the request
			// line.
			if (T.Equals("1.1") || T.Equals("2.0"))
			{
				if (Q.Length > 0)
				{
					request.mQ("Range: bytes=" + Q + "\r\n");
				}
				if (!dsh && !dsi && dug.q().Length <= 0)
				{
					request.mQ("Connection: close\r\n");
				}
			}
			else if (T.Equals("1.0"))
			{
				if (dsh) request.mQ("Connection: Keep-Alive\r\n");
			}
			if (Dg.Length > 0)
			{
				request.mQ("Cookie: ").mQ(Dg).mQ("\r\n");
				// Dg is used once, and clearing it makes the next request fall back to the duc
				// entries.
				Dg = "";
			}
			else if (duc.Count > 0)
			{
				// Entries are joined with "; ", so entries whose text is a=1 and b=2 give "Cookie:
				// a=1; b=2".
				request.mQ("Cookie: ").mQ(pF(0).ToString());
				int cookieCount = duc.Count;
				for (int index = 1; index < cookieCount; ++index)
				{
					request.mQ("; ").mQ(pF(index).ToString());
				}
				request.mQ("\r\n");
			}
			gq(request);
			bool hasBody;
			// Any data in dtz, Sz.v or epc means a body; with none of them, only dsd 2 or 5 counts
			// as one.
			if ((dtz == null || dtz.Length == 0) && ((Sz)this).v == null && (epc == null || epc.Length <= 0))
			{
				hasBody = dsd == 2 || dsd == 5;
			}
			else
			{
				hasBody = true;
			}
			if (hasBody)
			{
				// dsd 1, 3 and 6 get no content headers even with a body.
				if (dsd != 1 && dsd != 3 && dsd != 6)
				{
					if (!q())
					{
						request.mQ("Content-Length: 0\r\n");
					}
					else
					{
						if (z.Length > 0)
						{
							request.mQ("Content-Type: " + z + "\r\n");
						}
						if (dsk)
						{
							if (dum.D())
							{
								request.mQ("Content-encoding: gzip\r\n");
							}
							request.mQ("Transfer-Encoding: chunked\r\n");
						}
						else
						{
							if (dum.D())
							{
								request.mQ("Content-encoding: gzip\r\n");
								request.mQ("Content-Length: " + await ss() + "\r\n");
							}
							else
							{
								request.mQ("Content-Length: " + (dtz.Length + C()) + "\r\n");
							}
						}
					}
				}
			}
			// dtc is appended as is, so it needs its own trailing CRLF, or it merges with the
			// blank line that ends the headers.
			if (dtc.Length > 0)
			{
				request.mQ(dtc);
			}
			request.mQ("\r\n");
			return request.V();
		}

		/// <summary>
		/// Only :authority stands for the host, because Host lines are dropped below.
		/// </summary>
		public async System.Threading.Tasks.Task<Joi> hd(string method)
		{
			Joi headers = new Joi();
			headers.Add(":method");
			headers.Add(method.ToUpper(System.Globalization.CultureInfo.InvariantCulture));
			headers.Add(":scheme");
			headers.Add(D);
			headers.Add(":path");
			if (dun)
			{
				headers.Add(dso);
			}
			else
			{
				headers.Add(dsp);
			}
			headers.Add(":authority");
			// Only port 80 is left out here, whatever the scheme, so port 443 gives host:443.
			if (dtw == 80)
			{
				headers.Add(H);
			}
			else
			{
				headers.Add(H + ":" + dtw);
			}
			dub = await gJ(method);
			// The text is built without a request line; lines with no colon, such as the final
			// empty one, are skipped, and each line splits at its first colon.
			string[] lines = JqY.Qp(await i(method, false), "\r\n");
			for (int index = 0; index < lines.Length; index++)
			{
				string line = lines[index];
				int colon = line.IndexOf(":", System.StringComparison.Ordinal);
				if (colon >= 0)
				{
					string name = JqY.UO(line, 0, colon).Trim();
					string value = JqY.KW(line, colon + 1).Trim();
					if (!JqY.KQ(name, "Host"))
					{
						headers.Add(name);
						headers.Add(value);
					}
				}
			}
			// Even indices hold names and odd ones values; each pair becomes a line like ":method:
			// GET" plus CRLF, and the encoded block replaces dub.
			string headerBlock = "";
			for (int index = 0; index < headers.Count; index += 2)
			{
				headerBlock = headerBlock + (string)headers[index] + ": " + (string)headers[index + 1] + "\r\n";
			}
			dub = bit.k(headerBlock);
			return headers;
		}

		/// <summary>
		/// f passes this result to l.
		/// </summary>
		public virtual async System.Threading.Tasks.Task<byte[]> gJ(string method)
		{
			Jqq encoder = bit;
			string headerText = await gd(method);
			return encoder.k(headerText);
		}
	}
}
