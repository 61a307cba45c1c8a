/*
 * Builds ebMS 3.0 receipts and persists received messages and receipt data as files. The receipt
 * builder loads the incoming message, then writes either one entry per signed reference or a copy
 * of the user message, and stores the result in the new hiz object. Other methods save and read
 * named files under the directory in hic, and file and read back messages keyed by MessageId plus
 * ".msg".
 */
using nsoftware.IPWorksEDI;
using System;
using System.IO;
using System.Threading.Tasks;
namespace alviVia
{
    internal abstract partial class JJw : hi, Jeu, Jgh
    {
		public virtual async Task l(string receiptInfo, string message, string securityPath)
		{
			// hiz is replaced on every call, so receipt output from an earlier call is discarded.
			hiz = new JeM();
			hiz.B(receiptInfo);
			og writer = new og(this, biz);
			writer.X("");
			writer.V("");
			await writer.Y(y + ":Receipt", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
			oB document = new oB(this, biz);
			document.ik(bool.Parse("True"));
			await document.ij(message);
			// With an empty securityPath and a Security header present, the path becomes
			// "/Envelope/Header/Security", so referencePath becomes
			// ".../Security/Signature/SignedInfo/Reference".
			if (JqY.bL(securityPath) && document.iz("/Envelope/Header/Security")) securityPath = "/Envelope/Header/Security";
			string referencePath;
			referencePath = securityPath + "/Signature/SignedInfo/Reference";
			// If no security path is known or it has no Reference node, control falls to the else
			// branch, which copies the whole user message instead.
			if (JqY.bL(securityPath) == false && document.iz(referencePath))
			{
				// Return a copy of each referenced message part that was signed.
				oJ references = document.Bt(referencePath);
				await writer.Y("ebbp:NonRepudiationInformation", "http://docs.oasis-open.org/ebxml-bp/ebbp-signals-2.0");
				oJ children = references.ff();
				int referenceCount = 0,
				index = 0;
				oJ child;
				for (; index < children.fJ(); index++)
				{
					child = children.Bl(index);
					if (child.F("Reference"))
					{
						// The counter rises only for Reference children, so children [Reference,
						// X, Reference] give the 1-based indexes [1] and [2].
						referenceCount = referenceCount + 1;
						await writer.Y("ebbp:MessagePartNRInformation", "http://docs.oasis-open.org/ebxml-bp/ebbp-signals-2.0");
						// z() chooses between output canonicalized with exclusive XML C14N and a
						// copy taken straight from the parsed document.
						if (z())
						{
							await writer.a(JMa.M(message, referencePath + "[" + referenceCount.ToString() + "]", "http://www.w3.org/2001/10/xml-exc-c14n#", "", true, false));
						}
						else
						{
							await writer.a(document.D(child.k(), child.P()));
						}
						await writer.cn();
					}
				}
				await writer.cn();
				child = null;
				children = null;
			}
			else
			{
				// Return a copy of the entire received message.
				oJ userMessage = document.Bt("/Envelope/Header/Messaging/UserMessage");
				if (userMessage == null)
				{
					j(0, "Unknown orginal message.");
					// A receipt cannot be built without a UserMessage, so a log entry is written
					// and error 1205 is thrown.
					throw new Jqo(1205, "Unknown original message.");
				}
				if (z())
				{
					await writer.a(JMa.n(message, userMessage.i(), "http://www.w3.org/2001/10/xml-exc-c14n#", ""));
				}
				else
				{
					await writer.a(document.D(userMessage.k(), userMessage.P()));
				}
				userMessage = null;
			}
			await writer.F();
			hiz.P(JqY.Uv(writer.j()));
		}

		public virtual async Task<int> t(bool checkReceipt, string target, string messageId)
		{
			try
			{
				string directory = Bh();
				directory = directory.Trim();
				// A trailing separator is removed before Jox.ff() is appended, so "C:\data\"
				// becomes "C:\data".
				if (directory.EndsWith("\\", StringComparison.Ordinal) || directory.EndsWith("/", StringComparison.Ordinal)) directory = JqY.UO(directory, 0, directory.Length - 1);
				JaP location = new JaP();
				location.mQ(directory + Jox.ff());
				if (bs(location, target))
				{
					Jox file = new Jox(location.V());
					// Returns 1 when file.j() is true, 0 when the receipt branch finishes, and 2
					// on every other path, including logged exceptions.
					if (file.j()) return 1;
					if (checkReceipt && file.fe())
					{
						Jad output = null;
						try
						{
							// An empty messageId returns 0 without writing anything.
							if (JqY.bL(messageId) == false)
							{
								output = new Jad(file);
								output.Wr(JqY.Up(file.C()));
								await output.t();
								output.QN();
								output = null;
							}
						}
						catch (Exception)
						{
							if (output != null) output.QN();
							// After a failed write the stream is closed and file.M() is called
							// before returning 2.
							file.M();
							return 2;
						}
						return 0;
					}
				}
			}
			catch (Exception ex)
			{
				j(2, Jqo.B(ex));
			}
			return 2;
		}

		public virtual async Task Y(string fileName, string data)
		{
			if (JqY.bL(hic) == false)
			{
				Jox directory = new Jox(hic);
				// Creates the directory when fh() reports it missing.
				if (directory.fh() == false) directory.fd();
				Jox file = new Jox(directory.fv(), fileName);
				Jad output = null;
				try
				{
					output = new Jad(file, false);
					output.Wr(JqY.Up(data));
					await output.t();
					output.QN();
				}
				catch (FileNotFoundException ex)
				{
					j(0, "Error saving data to AsyncReceiptInfoDir (File not found).");
					// Each I/O failure is logged and then rethrown as error 1215.
					throw new Jqo(ex, 1215, "Error saving data to AsyncReceiptInfoDir (File not found).");
				}
				catch (IOException ex)
				{
					j(0, "Error saving data to AsyncReceiptInfoDir.");
					throw new Jqo(ex, 1215, "Error saving data to AsyncReceiptInfoDir.");
				}
				finally
				{
					// Closes the stream again, ignoring any IOException from that close so it
					// cannot hide an exception already thrown.
					if (output != null)
					{
						try
						{
							output.QN();
						}
						catch (IOException)
						{
						}
					}
				}
			}
		}

		public virtual async Task<string> O(string fileName)
		{
			// A missing directory setting, directory or file yields "" rather than an error.
			if (JqY.bL(hic)) return "";
			Jox directory = new Jox(hic);
			if (directory.fh() == false) return "";
			Jox file = new Jox(directory.fv(), fileName);
			if (file.fr() == false) return "";
			Jaw input = null;
			try
			{
				input = new Jaw(file);
				byte[] buffer = new byte[4096];
				JoP data = new JoP();
				// Reads in 4096-byte chunks while Qe() is positive, and also stops when a read
				// returns no bytes.
				while (input.Qe() > 0)
				{
					int count = await input.WG(buffer);
					if (count <= 0) break;
					data.B(buffer, count);
				}
				return data.F();
			}
			catch (FileNotFoundException ex)
			{
				j(0, "Error reading data from AsyncReceiptInfoDir (File not found).");
				throw new Jqo(ex, 1216, "Error reading data from AsyncReceiptInfoDir (File not found).");
			}
			catch (IOException ex)
			{
				j(0, "Error reading data from AsyncReceiptInfoDir.");
				throw new Jqo(ex, 1216, "Error reading data from AsyncReceiptInfoDir.");
			}
			finally
			{
				if (input != null)
				{
					try
					{
						input.QN();
					}
					catch (IOException)
					{
					}
				}
			}
		}

		public virtual async Task<string> Gq(string messageId)
		{
			// Reads the file that Ga stored, for example "abc.msg" for MessageId "abc".
			return await lX(messageId + ".msg");
		}

		public virtual async Task Ga(string message)
		{
			string path;
			// Does nothing when Gk() is empty or the message has no UserMessage.
			if (JqY.bL(Gk()) == false)
			{
				oB document = new oB(null, new object());
				document.ik(bool.Parse("True"));
				await document.ij(message);
				// Get the ID of the message
				path = "/Envelope/Header/Messaging/UserMessage";
				if (document.iz(path))
				{
					oJ userMessage = document.Bt(path);
					string messageId = JMa.j(userMessage, "MessageId", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
					await L(messageId + ".msg", message);
				}
			}
		}
    }
}
