/*
 * Maps numeric reason and command codes of a file-transfer session to the two-digit strings and
 * English texts used for logging and errors, and converts certificate command names to and from
 * small integers. Each method is a stateless lookup with its own fallback for codes it does not
 * list. CreateTempFile builds a temporary path through a Jox obtained from Jox.Y, optionally
 * placed in a given directory or given a given name. ResolveRecordSize and DeleteFile are small
 * helpers.
 */
using alviVia;
using System;

namespace alviVia
{
	#region OftpUtil class

	internal sealed class OftpUtil
	{
		/// <summary>
		/// Pads codes 1–9 to two digits and keeps 10–12 as they are: 7 gives "07", 11 gives "11",
		/// while 0, 13 or a negative value all give "99".
		/// </summary>
		public static string FormatEndSessionReasonCode(int v)
		{
			if (v >= 1 && v <= 9)
			{
				return "0" + v.ToString();
			}
			if (v >= 10 && v <= 12)
			{
				return v.ToString() ?? "";
			}
			return "99";
		}

		/// <summary>
		/// A non-empty J wins over the code, so callers can pass a text received from the peer;
		/// with null or empty J, codes 1–12 have their own text and every other code, 99 included,
		/// gives the same unspecified text.
		/// </summary>
		public static string GetEndSessionReasonText(int v, string J)
		{
			if (J != null && J.Length > 0)
			{
				return J;
			}
			switch (v)
			{
			case 1:
				return "Command not recognised.";
			case 2:
				return "Protocol violation.";
			case 3:
				return "User code not known.";
			case 4:
				return "Invalid password.";
			case 5:
				return "Local site emergency close down.";
			case 6:
				return "Command contained invalid data.";
			case 7:
				return "Exchange Buffer size error.";
			case 8:
				return "Resources not available.";
			case 9:
				return "Time out.";
			case 10:
				return "Mode or capabilities incompatible.";
			case 11:
				return "Invalid challenge response.";
			case 12:
				return "Secure authentication requirements incompatible.";
			case 99:
				return "Unspecified Abort code.";
			default:
				return "Unspecified Abort code.";
			}
		}

		/// <summary>
		/// Same padding as FormatEndSessionReasonCode but over 1–6 and 10–20, so 4 gives "04", 15
		/// gives "15", and 7, 8, 9 or 21 give "99".
		/// </summary>
		public static string FormatAnswerReasonCode(int v)
		{
			try
			{
				if (v >= 1 && v <= 6)
				{
					return "0" + v.ToString();
				}
				if (v >= 10 && v <= 20)
				{
					return v.ToString() ?? "";
				}
				return "99";
			}
			catch (Exception)
			{
				return "99";
			}
		}

		/// <summary>
		/// Null or empty input is read as "99", giving "Unspecified reason."; input that int.Parse
		/// rejects, such as "AB", is returned unchanged.
		/// </summary>
		public static string GetAnswerReasonText(string v)
		{
			if (v == null || v.Length == 0)
			{
				v = "99";
			}
			try
			{
				int num = int.Parse(v);
				return OftpUtil.GetAnswerReasonText(num);
			}
			catch (Exception)
			{
				return v;
			}
		}

		/// <summary>
		/// Codes 7–9 and any unlisted code give an empty string, so callers get no text rather than
		/// an exception.
		/// </summary>
		public static string GetAnswerReasonText(int v)
		{
			switch (v)
			{
			case 1:
				return "Invalid filename.";
			case 2:
				return "Invalid destination.";
			case 3:
				return "Invalid origin.";
			case 4:
				return "Storage record format not supported.";
			case 5:
				return "Maximum record length not supported.";
			case 6:
				return "File size is too big.";
			case 10:
				return "Invalid record count.";
			case 11:
				return "Invalid byte count.";
			case 12:
				return "Access method failure.";
			case 13:
				return "Duplicate file.";
			case 14:
				return "File direction refused.";
			case 15:
				return "Cipher suite not supported.";
			case 16:
				return "Encrypted file not allowed.";
			case 17:
				return "Unencrypted file not allowed.";
			case 18:
				return "Compression not allowed.";
			case 19:
				return "Signed file not allowed.";
			case 20:
				return "Unsigned file not allowed.";
			case 99:
				return "Unspecified reason.";
			case 7:
			case 8:
			case 9:
				return "";
			default:
				return "";
			}
		}

		/// <summary>
		/// Same table as GetAnswerReasonText(int) plus codes 21–23; 7–9 and unlisted codes still
		/// give an empty string.
		/// </summary>
		public static string GetExtendedAnswerReasonText(int v)
		{
			switch (v)
			{
			case 1:
				return "Invalid filename.";
			case 2:
				return "Invalid destination.";
			case 3:
				return "Invalid origin.";
			case 4:
				return "Storage record format not supported.";
			case 5:
				return "Maximum record length not supported.";
			case 6:
				return "File size is too big.";
			case 10:
				return "Invalid record count.";
			case 11:
				return "Invalid byte count.";
			case 12:
				return "Access method failure.";
			case 13:
				return "Duplicate file.";
			case 14:
				return "File direction refused.";
			case 15:
				return "Cipher suite not supported.";
			case 16:
				return "Encrypted file not allowed.";
			case 17:
				return "Unencrypted file not allowed.";
			case 18:
				return "Compression not allowed.";
			case 19:
				return "Signed file not allowed.";
			case 20:
				return "Unsigned file not allowed.";
			case 21:
				return "Invalid file signature.";
			case 22:
				return "File decryption failure.";
			case 23:
				return "File decompression failure.";
			case 99:
				return "Unspecified reason.";
			case 7:
			case 8:
			case 9:
				return "";
			default:
				return "";
			}
		}

		/// <summary>
		/// Unlisted codes are echoed in the text, so 7 gives "Unknown reason(7)".
		/// </summary>
		public static string GetNegativeResponseReasonText(int v)
		{
			switch (v)
			{
			case 3:
				return "User code not known";
			case 4:
				return "Invalid password";
			case 9:
				return "Unspecified reason";
			case 11:
				return "Invalid file name";
			case 12:
				return "Invalid destination";
			case 13:
				return "Invalid origin";
			case 14:
				return "Invalid storage record format.";
			case 15:
				return "Maximum record length not supported.";
			case 16:
				return "File size too big.";
			case 20:
				return "Invalid record count.";
			case 21:
				return "Invalid byte count.";
			case 22:
				return "Access method failure.";
			case 23:
				return "Duplicate file.";
			case 24:
				return "File direction refused.";
			case 25:
				return "Cipher suite not supported.";
			case 26:
				return "Encrypted file not allowed.";
			case 27:
				return "Unencrypted file not allowed.";
			case 28:
				return "Compression not allowed.";
			case 29:
				return "Signed file not allowed.";
			case 30:
				return "Unsigned file not allowed";
			case 31:
				return "File signature not valid.";
			case 32:
				return "File decompression failed.";
			case 33:
				return "File decryption failed.";
			case 34:
				return "File processing failed.";
			case 35:
				return "Not delivered to recipient.";
			case 36:
				return "Not acknowledged by recipient.";
			case 50:
				return "Transmission stopped by the operator.";
			case 90:
				return "File size incompatible with recipient's protocol version.";
			case 99:
				return "Unspecified reason.";
			case 5:
			case 6:
			case 7:
			case 8:
			case 10:
			case 17:
			case 18:
			case 19:
			case 37:
			case 38:
			case 39:
			case 40:
			case 41:
			case 42:
			case 43:
			case 44:
			case 45:
			case 46:
			case 47:
			case 48:
			case 49:
				return "Unknown reason(" + v.ToString() + ")";
			default:
				return "Unknown reason(" + v.ToString() + ")";
			}
		}

		/// <summary>
		/// The comparison is ordinal and case-sensitive, and v must not be null; the results 0, 1
		/// and 2 are the inputs FormatCertificateCommand turns back into the same names, and any
		/// other text gives -1.
		/// </summary>
		public static int ParseCertificateCommand(string v)
		{
			if (v.Equals("ODETTE_CERTIFICATE_REQUEST"))
			{
				return 0;
			}
			if (v.Equals("ODETTE_CERTIFICATE_REPLACE"))
			{
				return 1;
			}
			if (v.Equals("ODETTE_CERTIFICATE_DELIVER"))
			{
				return 2;
			}
			return -1;
		}

		/// <summary>
		/// Inverse of ParseCertificateCommand; values other than 0, 1 and 2, including -1, give an
		/// empty string.
		/// </summary>
		public static string FormatCertificateCommand(int v)
		{
			switch (v)
			{
			case 0:
				return "ODETTE_CERTIFICATE_REQUEST";
			case 1:
				return "ODETTE_CERTIFICATE_REPLACE";
			case 2:
				return "ODETTE_CERTIFICATE_DELIVER";
			default:
				return "";
			}
		}

		public static string GetCommandName(int v)
		{
			// Starts from the decimal form of v, so an unlisted code such as 99 comes back as
			// "99".
			string text = v.ToString() ?? "";
			switch (v)
			{
			case 73:
				text = "SSRM (Start Session Ready Message)";
				break;
			case 88:
				text = "SSID (Start Session)";
				break;
			case 72:
				text = "SFID (Start File)";
				break;
			case 50:
				text = "SFPA (Start File Positive Answer)";
				break;
			case 51:
				text = "SFNA (Start File Negative Answer)";
				break;
			case 68:
				text = "DATA (Data Exchange Buffer)";
				break;
			case 67:
				text = "CDT (Set Credit)";
				break;
			case 84:
				text = "EFID (End File)";
				break;
			case 52:
				text = "EFPA (End File Positive Answer)";
				break;
			case 53:
				text = "EFNA (End File Negative Answer)";
				break;
			case 70:
				text = "ESID (End Session)";
				break;
			case 82:
				text = "CD (Change Direction)";
				break;
			case 69:
				text = "EERP (End to End Response)";
				break;
			case 78:
				text = "NERP (Negative End Response)";
				break;
			case 80:
				text = "RTR (Ready To Receive)";
				break;
			case 74:
				text = "SECD (Security Change Direction)";
				break;
			case 65:
				text = "AUCH (Authentication Challenge)";
				break;
			case 83:
				text = "AURP (Authentication Response)";
				break;
			}
			return text;
		}

		public static string CreateTempFile(string v, string J, object k)
		{
			// The path is built in up to two steps, each time from the current jox: first moved
			// into directory v if one is given, then renamed to J if a name is given.
			Jox jox = Jox.Y("ipw", "tmp");
			if (v.Length > 0)
			{
				Jox jox2 = new Jox(System.IO.Path.Combine(v, jox.C()));
				// When Jq.h(jox, jox2) reports failure, M is called on the starting jox before the
				// 304 error is thrown.
				if (!Jq.h(jox, jox2))
				{
					jox.M();
					throw new Jqo(304, "Failed to create the temporary file \"" + jox2.C() + "\" in the directory \"" + v + "\".");
				}
				jox = jox2;
			}
			if (J.Length > 0)
			{
				// J is replaced by the C() value of a Jox built from it, and that value is
				// combined with jox.w() to form the new path.
				J = new Jox(J).C();
				Jox jox3 = new Jox(System.IO.Path.Combine(jox.w(), J));
				// Only when no directory was given and j() is true for the target is M called on
				// it first; any exception from that call is swallowed so the following Jq.h step
				// still runs.
				if (v.Length == 0 && jox3.j())
				{
					try
					{
						jox3.M();
					}
					catch (Exception)
					{
					}
				}
				if (!Jq.h(jox, jox3))
				{
					jox.M();
					throw new Jqo(304, "Failed to create the temporary file \"" + jox3.C() + "\" in the directory \"" + v + "\".");
				}
				jox = jox3;
			}
			// The fX() text is read before M is called on jox; without a name J the returned text
			// gets Jod.S() appended.
			string text = jox.fX();
			jox.M();
			return (J.Length > 0) ? text : (text + Jod.S().ToString());
		}

		/// <summary>
		/// Values 0 and 1 of v, or J set, always give 0; v of 2 or 3 with E of 0 gives 4096;
		/// otherwise E is returned. For example (2, false, 0) gives 4096, (3, false, 512) gives 512
		/// and (1, false, 512) gives 0.
		/// </summary>
		public static int ResolveRecordSize(int v, bool J, int E)
		{
			int result;
			if (v == 0 || v == 1)
			{
				result = 0;
			}
			else if (J)
			{
				result = 0;
			}
			else if ((v == 2 || v == 3) && E == 0)
			{
				result = 4096;
			}
			else
			{
				result = E;
			}
			return result;
		}

		/// <summary>
		/// Any exception from building the Jox or calling M is swallowed, so this never throws.
		/// </summary>
		public static void DeleteFile(string v)
		{
			try
			{
				new Jox(v).M();
			}
			catch (Exception)
			{
			}
		}
	}

	#endregion
}
