/*
 * Reads an XML test request that describes an AS2 or AS1 transmission, turns it into a BhJ test
 * case, and drives a SyncAs2SenderEngine with that test's settings. Y and the folder setters H, M,
 * D, F, t and B are meant to run first. HM then parses a file from the folder given to M and
 * stores the result, HK configures and runs the client from that stored test, and HO moves the
 * file into the folder given to t. Every parse and run step appends to the zcn log, and that log
 * is returned or thrown along with errors.
 */
using System;
using System.IO;

namespace alviVia {
	//InSitu testing class
	internal sealed class Bhe : BKa
    {
		public void Y(string participantId)
		{
			I = participantId;
		}

		public void H(string path)
		{
			// Each path setter adds a trailing backslash when one is missing, so later code can
			// join folder and file name by plain concatenation, as in b + fileName. For example,
			// tests becomes tests\ and tests\ stays unchanged.
			if (!path.EndsWith("\\", System.StringComparison.Ordinal)) path += "\\";
			U = path;
		}

		public void M(string path)
		{
			if (!path.EndsWith("\\", System.StringComparison.Ordinal)) path += "\\";
			b = path;
		}

		public string k()
		{
			return b;
		}

		public void D(string path)
		{
			if (!path.EndsWith("\\", System.StringComparison.Ordinal)) path += "\\";
			O = path;
		}

		public string g()
		{
			return O;
		}

		public void F(string path)
		{
			if (!path.EndsWith("\\", System.StringComparison.Ordinal)) path += "\\";
			zck = path;
		}

		public string R()
		{
			return zck;
		}

		public void t(string path)
		{
			if (!path.EndsWith("\\", System.StringComparison.Ordinal)) path += "\\";
			zcl = path;
		}

		public string q()
		{
			return zcl;
		}

		public void B(string path)
		{
			if (!path.EndsWith("\\", System.StringComparison.Ordinal)) path += "\\";
			zcm = path;
		}

		public void X(string value)
		{
			this.N = value;
		}

		public void L(string value)
		{
			this.w = value;
		}

		public void n(string value)
		{
			A = value;
		}

		public void u(string value)
		{
			this.e = value;
		}

		public void j(string value)
		{
			K = value;
		}

		/// <summary>
		/// Returns null when the element's ParticipantID differs from I, or on any exception.
		/// Requirement values Always, Optional and WhenFailed pick one of three BKa constants, and
		/// any other text leaves v at its default.
		/// </summary>
		public BKv a(string path)
		{
			try
			{
				BKv report = new BKv();
				this.xml.Gz(path);
				string participantId = GetAttrValue(path, "ParticipantID");
				if (!participantId.Equals(I))return null;

				string requirement = GetAttrValue(path, "Requirement");
				string responseId = GetAttrValue(path, "ResponseID");

				if (requirement.Equals("Always")) report.v = BKa.O;
				else if (requirement.Equals("Optional")) report.v = BKa.G;
				else if (requirement.Equals("WhenFailed")) report.v = BKa.x;
				report.zcb = responseId;
				return report;
			}
			catch (Exception)
			{
				return null;
			}
		}

		/// <summary>
		/// Adds Format and the optional AppliesTo MultipartIndex to a's result, and returns null
		/// when a rejects the element. A missing index comes back as an empty string,
		/// Convert.ToInt32 throws on it, and the inner catch leaves U unchanged.
		/// </summary>
		public BKr g(string path)
		{
			try
			{
				BKv report = a(path);
				if (report == null) return null;

				BKr upload = new BKr();
				upload.v = report.v;
				upload.zcb = report.zcb;

				string format = GetAttrValue(path, "Format");
				if (format.Equals("Transport")) upload.I = BKa.S;
				else if (format.Equals("Payload")) upload.I = BKa.p;
				try
				{
					string appliesToPath = path + "/AppliesTo";
					upload.U = Convert.ToInt32(GetAttrValue(appliesToPath, "MultipartIndex"));
				}
				catch
				{
				}
				return upload;
			}
			catch(Exception ex)
			{
				zcn = zcn + "[InSitu.cs] ParseUploadInstructions - Error: " + ex.Message + "\r\n";
				return null;
			}
		}

		public BKz R(string path)
		{
			if (!GetAttrValue(path, "ParticipantID").Equals(I)) return null;

			BKz send = new BKz();
			this.xml.Gz(path);
			int count = this.xml.cz().Count;
			// The loop runs from 1 to count inclusive, so three children give the paths path/[1],
			// path/[2] and path/[3]. A Report child sets v. Payload-format uploads are collected
			// in P, while a Transport upload replaces zcc, so only the last one is kept.
			for (int i = 1; i <= count; i++)
			{
				string childPath = path + "/[" + i.ToString() + "]";
				this.xml.Gz(childPath);
				string name = this.xml.hG();
				if (name.Equals("Report"))
				{
					send.v = a(childPath);
				}
				else if (name.Equals("Upload"))
				{
					BKr upload = g(childPath);
					if (upload != null)
					{
						if (upload.I == BKa.p) send.P.Add(upload);
						else if (upload.I == BKa.S) send.zcc = upload;
					}
				}
			}
			return send;
		}

		/// <summary>
		/// Repeats R's walk for the receiving side. A second pass over the same children then reads
		/// Verify elements and maps their VerificationAspect to the encryption, signature or
		/// compression slot, while Content-Disposition results accumulate in c.
		/// </summary>
		public BhP E(string path)
		{
			if (!GetAttrValue(path, "ParticipantID").Equals(I)) return null;

			BhP receive = new BhP();

			this.xml.Gz(path);
			int count = this.xml.cz().Count;
			for (int i = 1; i <= count; i++)
			{
				string childPath = path + "/[" + i.ToString() + "]";
				this.xml.Gz(childPath);
				string name = this.xml.hG();
				if (name.Equals("Report"))
				{
					receive.W = a(childPath);
				}
				else if (name.Equals("Upload"))
				{
					BKr upload = g(childPath);
					if (upload != null)
					{
						if (upload.I == BKa.p) receive.s.Add(upload);
						else if (upload.I == BKa.S) receive.k = upload;
					}
				}
			}
			try
			{
				this.xml.Gz(path);
				int verifyCount = this.xml.cz().Count;
				for (int j = 1; j <= verifyCount; j++)
				{
					string verifyPath = path + "/[" + j.ToString() + "]";
					this.xml.Gz(verifyPath);
					if (this.xml.hG().Equals("Verify"))
					{
						string aspect = GetAttrValue(verifyPath, "VerificationAspect");
						if (aspect.Equals("Encryption")) receive.E = a(verifyPath);
						else if (aspect.Equals("Signature")) receive.O = a(verifyPath);
						else if (aspect.Equals("Compression")) receive.y = a(verifyPath);
						else if (aspect.Equals("Content-Disposition"))
						{
							BKv disposition = a(verifyPath);
							receive.c.Add(disposition);
						}
					}
				}
			}
			catch (Exception ex)
			{
				zcn = zcn + "[InSitu.cs] ParseReceiveInstructions - Error: " + ex.Message + "\r\n";
			}
			return receive;
		}

		/// <summary>
		/// Never throws: a failure while locating the element is logged to zcn and yields an empty
		/// string, the same result as a missing attribute, so callers cannot tell the two cases
		/// apart.
		/// </summary>
		private string GetAttrValue(string path, string attribute)
		{
			try
			{
				this.xml.Gz(path);
				return FindAttribute(attribute);
			}
			catch (Exception ex)
			{
				zcn = zcn + "[InSitu.cs] GetAttrValue(" + path + ", " + attribute + ") - Error: " + ex.Message + "\r\n";
				return "";
			}
		}

		private string FindAttribute(string name)
		{
			foreach (eiB attr in this.xml.cM())
			{
				if (attr.X().Equals(name))
				{
					return attr.u();
				}
			}
			return "";
		}

		/// <summary>
		/// The comparison ignores case, so True and 1 give true; any other text gives false.
		/// </summary>
		private bool ParseBool(string value)
		{
			string lower = value.ToLower();
			return (lower.Equals("true") || lower.Equals("1"));
		}

		public BhJ HH(string fileName)
		{
			zcn = zcn + "[InSitu.cs] Parse XML requested. Filename: " + fileName + "\r\n";
			BhJ test = new BhJ();

			// reset to null
			test.P = null;
			this.xml.ds();
			this.xml.Gl(true);
			this.xml.Gi(fileName);

			this.xml.Gz(DescriptionPath + "/TargetParticipant");
			string targetParticipant = this.xml.hd();

			test.w = GetAttrValue(DescriptionPath + "/Reason", "Protocol");
			// Only AS2 and AS1 are accepted. The protocol later decides whether the
			// AS2-From/AS2-To or the AS-From/AS-To header attributes are read.
			if(!test.w.Equals("AS2")&& !test.w.Equals("AS1"))
				 throw new Exception("Wrong protocol.");

			// A Multipart-Related payload lists one PayloadPart per file. Each part's file name
			// and content type are appended in the same order to zch and zci, so index i of both
			// lists describes the same part. A type X becomes application/x in lower case, so XML
			// gives application/xml and Binary is mapped to application/octet-stream.
			if (GetAttrValue(TransmissionPath + "/Payload", "Type").Equals("Multipart-Related"))
			{
				this.xml.Gz(TransmissionPath + "/Payload");
				int count = this.xml.cz().Count;
				for (int i = 1; i <= count; i++)
				{
					this.xml.Gz(TransmissionPath + "/Payload/[" + i.ToString() + "]");
					if (this.xml.hG().Equals("PayloadPart"))
					{
						string partFile = GetAttrValue(TransmissionPath + "/Payload/[" + i.ToString() + "]", "Filename");
						test.zch.Add(partFile);
						string contentType = "application/" + GetAttrValue(TransmissionPath + "/Payload/[" + i.ToString() + "]", "Type").ToLower();
						if (contentType.Equals("application/binary")) contentType = "application/octet-stream";
						test.zci.Add(contentType);
					}
				}
			}
			else
			{
				test.zch.Add(GetAttrValue(TransmissionPath + "/Payload", "Filename"));
				string contentType = "application/" + GetAttrValue(TransmissionPath + "/Payload", "Type").ToLower();
				if (contentType.Equals("application/binary")) contentType = "application/octet-stream";
				test.zci.Add(contentType);
			}

			// The file names in the folder set by D are only printed, but GetFiles throws if that
			// folder does not exist, which aborts the parse.
			var dir = new DirectoryInfo(g());
			System.IO.FileInfo[] files = dir.GetFiles();
			foreach (var file in files)
			{
				Console.WriteLine(file.Name);
			}

			test.r = GetAttrValue(TransmissionPath + "/Originator", "ParticipantID");
			test.X = GetAttrValue(TransmissionPath + "/Recipient", "ParticipantID");
			test.O = false;
			test.H = false;
			if (test.r.Equals(I))
			{
				test.H = true;
			}

			if (test.X.Equals(I))
			{
				test.O = true;
			}
			zcn = zcn + "[InSitu.cs] Sender: " + test.r + "; Receiver: " + test.X + "\r\n";
			if (!test.H && !test.O) throw new Exception("Target system is not the originator or recipient.");


			test.v = ParseBool(GetAttrValue(TransmissionPath + "/Settings/Transport/HTTP", "TLS"));
			test.y = GetAttrValue(TransmissionPath + "/Settings/Transport/SMTP", "To");
			test.J = ParseBool(GetAttrValue(TransmissionPath + "/Settings/PayloadSecurity", "Compression"));
			test.zcd = ParseBool(GetAttrValue(TransmissionPath + "/Settings/PayloadSecurity", "Signed"));
			test.zce = ParseBool(GetAttrValue(TransmissionPath + "/Settings/PayloadSecurity", "Encrypted"));
			test.Q = GetAttrValue(TransmissionPath + "/Settings/Transport/HTTP", "URL");
			zcn = zcn + "[InSitu.cs] Security: SSL: " + test.v.ToString() + " Compression: " + test.J.ToString() + "Sign: " + test.zcd.ToString() + " Encrypt: " + test.zce.ToString() + "\r\n";

			// With encryption on, only 3DES is accepted and the certificate file name is kept in
			// N. Signing likewise accepts only SHA-1 and keeps its certificate file name in V.
			if (test.zce)
			{
				test.T = GetAttrValue(TransmissionPath + "/Settings/PayloadSecurity/Encryption/SymmetricAlgorithm", "Name");
				if(!test.T.Equals("3DES"))
					throw new Exception("Unsupported symmetric algorithm.");
				
				test.N = GetAttrValue(TransmissionPath + "/Settings/PayloadSecurity/Encryption/EncryptionCertificate", "Filename");
			}

			if(test.zcd)
			{
				test.zcf = GetAttrValue(TransmissionPath + "/Settings/PayloadSecurity/Signature/HashAlgorithm", "Name");
				if(!test.zcf.Equals("SHA-1"))
					throw new Exception("Unsupported hashing algorithm.");

				test.V = GetAttrValue(TransmissionPath + "/Settings/PayloadSecurity/Signature/SigningCertificate", "Filename");
			}

			// test.g records whether the test has MDN settings: GetAttrValue swallows its own
			// errors, so the element is looked up first, and a test without it leaves g false.
			try
			{
				this.xml.Gz(TransmissionPath + "/Settings/MDN");
				test.L = ParseBool(GetAttrValue(TransmissionPath + "/Settings/MDN", "Signed"));
				if (test.L)
				{
					test.b = GetAttrValue(TransmissionPath + "/Settings/MDN/SigningCertificate", "Filename");
				}
				test.U = ParseBool(GetAttrValue(TransmissionPath + "/Settings/MDN", "Sync"));
				test.g = true;
			}
			catch (Exception) {
				test.g = false;
			}

			// Check ReceiptDeliveryOption to see if it's HTTPS
			if (test.g && !test.U)
			{
				try
				{
					var receiptDeliveryOption = GetAttrValue(TransmissionPath + "/Settings/MDN", "Receipt-Delivery-Option");

					if (receiptDeliveryOption.Equals("")) {
						zcn = zcn + "[InSitu.cs] Error: No Receipt-Delivery-Option for async MDN.\r\n";
						test.zcg = false;
					}
					else
					{
						zcn = zcn + "[InSitu.cs] ReceiptDeliveryOption in test case: " + receiptDeliveryOption + "\r\n";
						test.zcg = receiptDeliveryOption.ToUpper().IndexOf("HTTPS", StringComparison.Ordinal) != -1;
					}
				}
				catch (Exception) {
				}
			}

			if(test.w == "AS2")
			{
				test.d = GetAttrValue(TransmissionPath + "/Settings/Headers", "AS2-From");
				test.f = GetAttrValue(TransmissionPath + "/Settings/Headers", "AS2-To");
			}
			else if(test.w == "AS1")
			{
				test.d = GetAttrValue(TransmissionPath + "/Settings/Headers", "AS-From");
				test.f = GetAttrValue(TransmissionPath + "/Settings/Headers", "AS-To");
			}
			zcn = zcn + "[InSitu.cs] AS2From: " + test.d + "; AS2To: " + test.f + "\r\n";

			this.xml.Gz(InstructionsPath);
			int instructionCount = this.xml.cz().Count;
			// Instructions for other participants are skipped. An originator keeps Send of Payload
			// and Receive of MDN, and a recipient keeps Send of MDN and Receive of Payload. A
			// later matching instruction overwrites an earlier one of the same kind.
			for (int i = 1; i <= instructionCount; i++)
			{
				string instructionPath = InstructionsPath + "/[" + i.ToString() + "]";
				string participantId = GetAttrValue(instructionPath, "ParticipantID");
				if (!participantId.Equals(I)) continue;
				this.xml.Gz(instructionPath);

				if (this.xml.hG().Equals("Send"))
				{
					if (test.H)
					{
						if (GetAttrValue(instructionPath, "DataType").Equals("Payload")) test.M = R(instructionPath);
					}

					if (test.O)
					{
						if (GetAttrValue(instructionPath, "DataType").Equals("MDN")) test.G = R(instructionPath);
					}
				}

				if (this.xml.hG().Equals("Receive"))
				{
					if (test.H)
					{
						if (GetAttrValue(instructionPath, "DataType").Equals("MDN")) test.zcj = E(instructionPath);
					}

					if (test.O)
					{
						if (GetAttrValue(instructionPath, "DataType").Equals("Payload")) test.I = E(instructionPath);
					}
				}

				if (this.xml.hG().Equals("EvaluateTest"))
				{
					test.P = a(instructionPath);
				}
			}
			zcn += "[InSitu.cs] XML was successfully parsed.\r\n";
			return test;
		}

		public BhJ C()
		{
			return testCase;
		}

		/// <summary>
		/// Any parse error is rethrown as a new exception carrying the whole zcn log, with a tab
		/// placed before each line break. E keeps the bare file name so that HO can find the file
		/// again.
		/// </summary>
		public void HM(string fileName)
		{
			try
			{
				testCase = HH(b + fileName);
			}
			catch
			{
				throw new Exception("Could not parse test! DebugInfo: " + zcn.Replace("\r\n", "\t\r\n"));
			}
			testCase.E = fileName;
		}

		public string o()
		{
			return testCase == null ? "" : testCase.f;
		}

		public string S()
		{
			return testCase == null ? "" : testCase.d;
		}

		/// <summary>
		/// Copies the finished test file into the folder set by t, then deletes the source. The
		/// delete is skipped if the copy failed, and the copy error message is returned; a delete
		/// failure is returned after " | "; an empty result means both steps succeeded.
		/// </summary>
		public string HO(BhJ test)
		{
			// If the copy fails, the source is left in place and only the copy error is returned.
			// A later delete error is appended after a separator, and an empty result means both
			// steps succeeded.
			string fileName = test.E;
			string errors = "";

			try
			{
				File.Copy(b + fileName, zcl + fileName);
			}
			catch (Exception copyError)
			{
				return errors + copyError.Message;
			}

			try
			{
				File.Delete(b + fileName);
			}
			catch (Exception deleteError)
			{
				errors = errors + " | " + deleteError.Message;
			}

			return errors;
		}

		/// <summary>
		/// Needs a test case already stored by HM. The first payload file becomes the main body
		/// with its content type, and any remaining files become extra parts. Payload paths are
		/// joined onto the folder set by D, and certificate paths onto the folder set by M.
		/// </summary>
		public string HK(SyncAs2SenderEngine client)
		{
			try
			{
				BwP profile = new BwP(null, this);
				profile.z(U);
				profile.hp("self");
				if (testCase == null) throw new Exception("No test case!");

				BdK payload = client.g();
				payload.P(O + (string)testCase.zch[0]);
				payload.g((string)testCase.zci[0]);
				if (testCase.zch.Count > 1)
				{
					for (int i = 1; i < testCase.zch.Count; i++)
					{
                        Bdx part = new Bdx(O + (string)testCase.zch[i]);
						client.ay().Add(part);
					}
				}

				client.G = testCase.d;
				client.ybj = testCase.f;
				client.j(zcm);
				zcn = zcn + "[InSitu.cs] Performing test. AS2From: " + client.G + "; AS2To = " + client.ybj + "\r\n";
				if (profile.Bm() == null) throw new Exception("Could not load personal information.");

				client.Rj(testCase.Q);
				if (testCase.v)
				{
					client.Un(true);
				}
				if (testCase.J) client.w(1);

				if (testCase.zcd)
				{
					client.bY(profile.Bd());
				}

				// Without encryption the recipient certificate setting is set to an empty string.
				// With encryption, the certificate list is cleared and replaced by a single etP
				// built from N.
				if (!testCase.zce)
				{
					client.L("");
				}
				else
				{
					client.r.w().Clear();
					client.r.w().Add(new etP(Path.Combine(b, testCase.N)));
				}

				// MDN settings apply only when the test contained an MDN element. For an
				// asynchronous MDN, the return URL is the profile's AsyncMDNSSLUrl entry when the
				// delivery option named HTTPS, and otherwise comes from BN.
				if (testCase.g)
				{
					client.UM(client.G);
					if (!testCase.L)
					{
						client.Uw("");
					}
					else
					{
						client.UF(new etP(Path.Combine(b, testCase.b)));
					}
					if (!testCase.U)
					{
						if (testCase.zcg)
						{
							string asyncMdnUrl = profile.hd("AsyncMDNSSLUrl");
							client.UY(asyncMdnUrl);
						}
						else
						{
							client.UY(profile.BN());
						}
					}
				}
				zcn += "[InSitu.cs] Set all InSitu configuration.";
				client.SQ(testCase);
				client.Sj(this);
			}
			catch (Exception ex)
			{
				// Configuration failures are returned as text with the debug log and Wk never
				// runs. Errors from Wk are also returned as text, so callers must compare the
				// result with OK.
				return " ERROR: " + ex.Message + "; \r\nDebug Info: " + zcn;
			}

			try {
				client.Wk();
				zcn += "[InSitu.cs] InSitu test was successful.";
				return "OK";
			}
			catch (Exception ex)
			{
				return "[InSitu.cs] ERROR in InSitu: " + client.TO("debuginfo") + " - " + ex.Message;
			}
			
		}

		public string I = "";
		public string U = "";
		public string b = "";
		public string O = "";
		public string zck = "";
		public string zcl = "";
		public string zcm = "";
		public string N = "";
		public string w = "";
		public string A = "";
		public string e = "";
		public string K = "";
		private eix xml = new eix(null, new object());
		/// <summary>
		/// zcn is only ever appended to, so the log grows across every call made on one instance.
		/// </summary>
		public string zcn = "";
		private BhJ testCase = null;

		public Bhe()
		{
		}

		/// <summary>
		/// Every XML lookup path in this class is built from these three roots of the test request
		/// document.
		/// </summary>
		private static string DescriptionPath = "/InSituTestRequest/Description";
		private static string TransmissionPath = "/InSituTestRequest/Transmission";
		private static string InstructionsPath = "/InSituTestRequest/Instructions";
	}
}
