/*
 * Builds and reads the fixed-layout command records of a file-transfer session. Bte is a growable
 * byte buffer with a shared cursor, big-endian integer helpers, and writers for space-padded text
 * fields and zero-padded number fields. The file-start, session-start and response types read
 * received bytes at fixed offsets, with the command letter at offset and fields from offset + 1,
 * and write the same fields to a Bte in the same order, so each Parse and its Write must change
 * together. A version from 0 to 3 selects the layout: from 2 on, dates and times are wider, and 3
 * adds size, security and description fields plus length-prefixed hash and signature blocks.
 * Response records can sign the bytes from GetSignedData through SyncSmimeEngine, and Btg forwards
 * that engine's errors to its owner.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Security.Cryptography;
using System.ComponentModel.Design;
using System.Runtime.InteropServices.ComTypes;

namespace alviVia
{
	#region PackageClasses

	#region OftpBuffer
	
	internal sealed partial class Bte
	{
		/// <summary>
		/// Set once by the static constructor. It stays null if obtaining it threw, so any user
		/// must allow for null.
		/// </summary>
		protected internal static RandomNumberGenerator RandomGenerator;
		/// <summary>
		/// Joins two bytes as a big-endian 16-bit value, masking each to 0–255. For example, high
		/// 0x01 and low 0x02 give 258. Response parsing uses it for the two-byte hash and signature
		/// length prefixes.
		/// </summary>
		public static int CombineBytes(byte high, byte low)
		{
			return (high & 255) << 8 | low & 255;
		}

		static Bte()
		{
			RandomGenerator = null;
			// Any exception while obtaining the generator is swallowed, so type initialization
			// cannot fail because of it.
			try
			{
				RandomGenerator = JzP.k();
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Written bytes occupy [0, length). position is one cursor shared by writes and reads, so
		/// reading bytes that were just written needs position moved back first.
		/// </summary>
		protected internal byte[] buffer = ewY.h;

		protected internal int length = 0;

		protected internal int position = 0;

		/// <summary>
		/// With reserveHeader, four zero bytes are written first, so length and position start at
		/// 4. WriteStreamHeader later overwrites them, and GetPayloadLength subtracts them.
		/// </summary>
		internal Bte(bool reserveHeader)
		{
			if (reserveHeader)
			{
				WriteBytes(new byte[4]);
			}
			else
			{
				buffer = ewY.h;
			}
		}

		public byte[] GetBuffer()
		{
			return buffer;
		}

		public int GetPayloadLength()
		{
			return length - 4;
		}

		/// <summary>
		/// When the array is exactly full, the internal array itself is returned rather than a
		/// copy, so later writes through this Bte show through that reference. Otherwise ewa.B is
		/// given the buffer, 0 and length.
		/// </summary>
		public byte[] ToArray()
		{
			if (length == buffer.Length)
			{
				return buffer;
			}
			else
			{
				return ewa.B(buffer, 0, length);
			}
		}

		public void WriteStreamHeader()
		{
			// The header is 16 followed by the array length as a 24-bit big-endian number: a
			// 300-byte array gives 16, 0, 1, 44. Lengths above 16,777,215 lose their top bits to
			// the masks. The first four bytes must have been reserved, or this overwrites data.
			byte[] header = new byte[]{16, unchecked((byte)((buffer.Length & 16711680) >> 16)), unchecked((byte)((buffer.Length & 65280) >> 8)), unchecked((byte)(buffer.Length & 255))};
			for (int index = 0; index < header.Length; index++)
			{
				buffer[index] = header[index];
			}
		}

		/// <summary>
		/// Grows to exactly length + count with no headroom, so each write that overflows the array
		/// allocates again. When enough room remains, nothing changes.
		/// </summary>
		protected internal void EnsureCapacity(int count)
		{
			int missing = length + count - buffer.Length;
			if (missing > 0)
			{
				byte[] grown = new byte[length + missing];
				Bhu.k(buffer, 0, grown, 0, length);
				buffer = grown;
			}
		}

		public void WriteBytes(byte[] data)
		{
			WriteBytes(data, 0, data.Length);
		}

		/// <summary>
		/// Both position and length advance by count, so writes assume the cursor sits at the end
		/// of the data.
		/// </summary>
		public void WriteBytes(byte[] data, int offset, int count)
		{
			EnsureCapacity(count);
			Bhu.k(data, offset, buffer, position, count);
			position += count;
			length += count;
		}

		public void WriteString(string value)
		{
			// Field widths checked in WriteAlpha count characters of the string, not the bytes
			// produced here.
			byte[] bytes = ewa.BU(value);
			EnsureCapacity(bytes.Length);
			WriteBytes(bytes);
		}

		/// <summary>
		/// Left-justifies value in a field of size characters, padding with spaces: "AB" with size
		/// 4 becomes "AB  ". A longer value throws ewr code 202 naming fieldName instead of being
		/// cut.
		/// </summary>
		public void WriteAlpha(string value, int size, string fieldName)
		{
			if (value.Length > size)
			{
				throw new ewr(202, fieldName + " is too long.  Must be no larger than " + size + " characters.");
			}
			while (value.Length < size)
			{
				value += " ";
			}
			WriteString(value);
		}

		/// <summary>
		/// Right-justifies the decimal text with leading zeros: 42 with size 5 becomes "00042". A
		/// value with too many digits, such as 123456 in 5, throws ewr code 202.
		/// </summary>
		public void WriteNumeric(long value, int size, string fieldName)
		{
			string digits = "" + value;
			if (digits.Length > size)
			{
				throw new ewr(202, fieldName + " value is too large.");
			}
			while (digits.Length < size)
			{
				digits = "0" + digits;
			}
			WriteString(digits);
		}

		public void WriteByte(int value)
		{
			// The cast keeps only the low 8 bits, which the two-byte length prefixes in response
			// records depend on.
			AppendByte((byte)value);
		}

		public void AppendByte(byte value)
		{
			EnsureCapacity(1);
			buffer[position++] = value;
			length++;
		}

		public void WriteInt32(int value)
		{
			WriteBigEndian(value, 4);
		}

		private void WriteBigEndian(long value, int size)
		{
			EnsureCapacity(size);
			PutBigEndian(value, buffer, position, size);
			position += size;
			length += size;
		}

		/// <summary>
		/// Fills size bytes from the last one backwards, shifting value right by 8 each step, so
		/// the most significant kept byte lands at offset. 258 in 4 bytes gives 0, 0, 1, 2, and
		/// bytes above size are dropped.
		/// </summary>
		public static void PutBigEndian(long value, byte[] target, int offset, int size)
		{
			for (int index = offset + size - 1; !(index < offset); index--, value >>= 8)
			{
				target[index] = unchecked((byte)(value & 255));
			}
		}

		public void WriteBlock(byte[] data)
		{
			WriteBlock(data, 0, data.Length);
		}

		/// <summary>
		/// Writes a 4-byte big-endian count, then the bytes, which is the layout ReadBlock expects.
		/// </summary>
		public void WriteBlock(byte[] data, int offset, int count)
		{
			EnsureCapacity(count + 4);
			WriteInt32(count);
			WriteBytes(data, offset, count);
		}

		/// <summary>
		/// Throws ewr code 0 "Packet too short." when fewer than count bytes remain between
		/// position and length.
		/// </summary>
		protected internal void CheckAvailable(int count)
		{
			if (position + count > length)
			{
				throw new ewr(0, "Packet too short.");
			}
		}

		public byte[] ReadBytes(int count)
		{
			CheckAvailable(count);
			byte[] result = new byte[count];
			Read(result, 0, count);
			return result;
		}

		/// <summary>
		/// Unlike ReadBytes, this does not throw on a short buffer. count is clamped to what
		/// remains, and the number actually taken is returned, which is 0 at the end.
		/// </summary>
		public int Read(byte[] target, int offset, int count)
		{
			count = Math.Min(length - position, count);
			Bhu.k(buffer, position, target, offset, count);
			position += count;
			return count;
		}

		/// <summary>
		/// Checks availability first. The value then comes from ewa.P over size bytes at position,
		/// and the cursor moves by size.
		/// </summary>
		private long ReadBigEndian(int size)
		{
			CheckAvailable(size);
			long result = ewa.P(buffer, position, size);
			position += size;
			return result;
		}

		public int ReadInt32()
		{
			return (int)ReadBigEndian(4);
		}

		/// <summary>
		/// Reads a 4-byte length, then that many bytes, mirroring WriteBlock.
		/// </summary>
		public byte[] ReadBlock()
		{
			return ReadBytes(ReadInt32());
		}
	}


	#endregion
	
	#region VirtualFileStart
	
	internal sealed partial class BtB
	{
		private string fileName;

		/// <summary>
		/// Date and time are kept as the record's raw text fields: 6 and 6 characters before
		/// version 2, 8 and 10 from version 2 on.
		/// </summary>
		private string fileDate;

		private string fileTime;

		/// <summary>
		/// Cache for FormatFileDate, valid only for dateFormat. It is cleared by Reset and whenever
		/// a different format is requested.
		/// </summary>
		private string formattedDate;

		private string dateFormat;

		private string userData;

		private string originator;

		private string destination;

		/// <summary>
		/// A single letter from U, T, F or V, which GetFileFormat and SetFileFormat map to and from
		/// 0, 1, 2 and 3.
		/// </summary>
		private string fileFormat;

		private string description;

		private byte[] fileHash;

		private string signedEerpRequest;

		private int maxRecordSize;

		private int fileSize;

		private int originalFileSize;

		private int restartPosition;

		private int securityLevel;

		private int cipherSuite;

		private int compression;

		private int envelopingFormat;

		/// <summary>
		/// Created by BeginHash and null after Reset, so UpdateHash and FinishHash must follow a
		/// BeginHash.
		/// </summary>
		private eiC hasher;
		public BtB()
		{
			Reset();
		}

		/// <summary>
		/// Restores text fields, the hash, the format letter and the cipher suite to defaults. The
		/// other numeric fields and description keep their previous values.
		/// </summary>
		public void Reset()
		{
			fileName = "";
			fileDate = "";
			fileTime = "";
			formattedDate = "";
			dateFormat = "MM/dd/yyyy HH:mm:ss";
			userData = "";
			originator = "";
			destination = "";
			fileFormat = "U";
			fileHash = new byte[0];
			hasher = null;
			signedEerpRequest = "";
			cipherSuite = 0;
		}

		public string GetFileName()
		{
			return fileName;
		}

		public string GetFileDate()
		{
			return fileDate;
		}

		public string GetFileTime()
		{
			return fileTime;
		}

		public string GetUserData()
		{
			return userData;
		}

		public string GetOriginator()
		{
			return originator;
		}

		public string GetDestination()
		{
			return destination;
		}

		public string GetDescription()
		{
			return description;
		}

		public string GetSignedEerpRequest()
		{
			return signedEerpRequest;
		}

		public byte[] GetFileHash()
		{
			return fileHash;
		}

		public string GetFileHashString()
		{
			if (fileHash.Length == 0)
				return "";
			else
				return ewa.g(fileHash);
		}

		/// <summary>
		/// The comparison is exact. Any letter other than U, T, V or F, including one read from a
		/// received record, is reported as 0.
		/// </summary>
		public int GetFileFormat()
		{
			if (fileFormat.Equals("U"))
			{
				return 0;
			}
			else if (fileFormat.Equals("T"))
			{
				return 1;
			}
			else if (fileFormat.Equals("V"))
			{
				return 3;
			}
			else if (fileFormat.Equals("F"))
			{
				return 2;
			}
			else
				return 0;
		}

		public int GetMaxRecordSize()
		{
			return maxRecordSize;
		}

		public int GetRestartPosition()
		{
			return restartPosition;
		}

		public int GetSecurityLevel()
		{
			return securityLevel;
		}

		public int GetCipherSuite()
		{
			return cipherSuite;
		}

		/// <summary>
		/// Suites 1–2 map to sha1, 3–4 to sha256 and 5–6 to sha512. Any other suite, including the
		/// default 0, gives an empty name.
		/// </summary>
		public string GetHashAlgorithm()
		{
			if (cipherSuite == 1 || cipherSuite == 2)
				return "sha1";
			else if (cipherSuite == 3 || cipherSuite == 4)
				return "sha256";
			else if (cipherSuite == 5 || cipherSuite == 6)
				return "sha512";
			else
				return "";
		}

		public int GetCompression()
		{
			return compression;
		}

		public void SetFileName(string value)
		{
			fileName = value;
		}

		public void SetOriginator(string value)
		{
			originator = value;
		}

		public void SetDestination(string value)
		{
			destination = value;
		}

		public void SetDescription(string value)
		{
			description = value;
		}

		public void SetSignedEerpRequest(string value)
		{
			signedEerpRequest = value;
		}

		/// <summary>
		/// Values outside 0–3 leave the current letter unchanged.
		/// </summary>
		public void SetFileFormat(int value)
		{
			switch (value)
			{
				case 0:
					fileFormat = "U";
					break;
				case 1:
					fileFormat = "T";
					break;
				case 2:
					fileFormat = "F";
					break;
				case 3:
					fileFormat = "V";
					break;
			}
		}

		public void SetMaxRecordSize(int value)
		{
			maxRecordSize = value;
		}

		public void SetFileSize(int value)
		{
			fileSize = value;
		}

		public void SetOriginalFileSize(int value)
		{
			originalFileSize = value;
		}

		public void SetRestartPosition(int value)
		{
			restartPosition = value;
		}

		public void SetSecurityLevel(int value)
		{
			securityLevel = value;
		}

		public void SetCipherSuite(int value)
		{
			cipherSuite = value;
		}

		public void SetCompression(int value)
		{
			compression = value;
		}

		public void SetEnvelopingFormat(int value)
		{
			envelopingFormat = value;
		}

		/// <summary>
		/// Recomputes only when the format differs from the cached one or the cache is empty.
		/// Repeated calls with the same format return the stored string.
		/// </summary>
		public string FormatFileDate(string format)
		{
			if (!format.Equals(dateFormat))
			{
				formattedDate = "";
				dateFormat = format;
			}
			if (formattedDate.Length == 0)
				formattedDate = FormatDateTime(fileDate, fileTime, format);
			return formattedDate;
		}

		/// <summary>
		/// Keeps letters, digits and the listed punctuation and drops every other character, so
		/// "A/B:C.txt" becomes "ABC.txt". char.IsLetterOrDigit also accepts non-ASCII letters.
		/// </summary>
		public string GetSafeFileName()
		{
			string result = "";
			for (int index = 0; index < fileName.Length; index++)
			{
				char current = fileName[index];
				switch (current)
				{
					case '.':
					case '_':
					case '-':
					case '%':
					case '$':
					case '#':
					case '@':
					case ',':
					case ';':
					case ' ':
					case '!':
					case '^':
					case '&':
					case '(':
					case ')':
					case '+':
					case '=':
					case '`':
					case '~':
					case '[':
					case ']':
					case '{':
					case '}':
					case '\'':
						result += current;
						break;
					default:
						if (char.IsLetterOrDigit(current))
						{
							result += current;
						}
						break;
				}
			}
			return result;
		}

		/// <summary>
		/// Tokens are replaced case-insensitively in a fixed order. The plain %VirtualFileDate%
		/// token needs a '%' right after "Date", so the %VirtualFileDate:...% form survives the
		/// earlier pass and is handled last.
		/// </summary>
		public string ExpandMacros(string template)
		{
			string result = ReplaceIgnoreCase(template, "%VirtualFileName%", GetSafeFileName());
			result = ReplaceIgnoreCase(result, "%VirtualFileDate%", fileDate + fileTime);
			result = ReplaceIgnoreCase(result, "%Originator%", originator);
			result = ReplaceIgnoreCase(result, "%Destination%", destination);
			result = ReplaceIgnoreCase(result, "%UserData%", userData);
			if (ContainsIgnoreCase(result, "%CurrentTime%"))
			{
				string currentTime = "";
				// lastTime is shared by all instances under timeLock. The loop spins until
				// CurrentTimestamp returns something other than the last value handed out, so
				// back-to-back expansions get distinct values, at the cost of busy-waiting until
				// that value changes.
				lock (timeLock)
				{
					currentTime = CurrentTimestamp();
					while (currentTime.Equals(lastTime))
					{
						currentTime = CurrentTimestamp();
					}
					lastTime = currentTime;
				}
				result = ReplaceIgnoreCase(result, "%CurrentTime%", currentTime);
			}
			if (ContainsIgnoreCase(result, "%GUID%"))
			{
				// Dashes are removed and the letters upper-cased in the invariant culture.
				result = ReplaceIgnoreCase(result, "%GUID%", ewa.q().Replace("-", "").ToUpper(CultureInfo.InvariantCulture));
			}
			string datePrefix = "%VirtualFileDate:";
			// Only the first occurrence is expanded. The format is the text between the colon and
			// the next '%'. With no closing '%' the search returns -1, and with an empty format
			// end equals formatStart; either way the text is left as it is.
			if (ContainsIgnoreCase(result, datePrefix))
			{
				int start = result.ToLower(CultureInfo.InvariantCulture).IndexOf(datePrefix.ToLower(CultureInfo.InvariantCulture), StringComparison.Ordinal);
				int formatStart = start + datePrefix.Length;
				int end = result.IndexOf("%", formatStart, StringComparison.Ordinal);
				if (end > formatStart && !(start < 0))
				{
					string format = ewa.Bl(result, formatStart, end);
					string formatted = FormatDateTime(fileDate, fileTime, format);
					result = ewa.Bl(result, 0, start) + formatted + ewa.UM(result, end + 1);
				}
			}
			return result;
		}

		/// <summary>
		/// Static, so one lock and one last timestamp serve every instance.
		/// </summary>
		private static object timeLock = new object();

		private static string lastTime = "";

		private static string CurrentTimestamp()
		{
			edz now = new edz();
			return now.P("");
		}

		private static bool ContainsIgnoreCase(string text, string part)
		{
			if (text == null || part == null)
				return false;
			else
				return text.ToLower(CultureInfo.InvariantCulture).Contains(part.ToLower(CultureInfo.InvariantCulture));
		}

		/// <summary>
		/// Matches are found in lower-cased copies, while unmatched stretches are taken from the
		/// original text, so their casing is kept. next marks where unmatched text resumes and
		/// moves to found + search.Length after each match. Null or empty arguments, or no match,
		/// return text unchanged.
		/// </summary>
		private static string ReplaceIgnoreCase(string text, string search, string replacement)
		{
			if (text == null || text.Length == 0 || search == null || search.Length == 0 || replacement == null)
				return text;
			string lowerText = text.ToLower(CultureInfo.InvariantCulture);
			string lowerSearch = search.ToLower(CultureInfo.InvariantCulture);
			int found = lowerText.IndexOf(lowerSearch, StringComparison.Ordinal);
			if (found < 0)
				return text;
			StringBuilder builder = new StringBuilder();
			int next = 0;
			while (!(found < 0))
			{
				if (found > next)
					builder.Append(ewa.Bl(text, next, found));
				builder.Append(replacement);
				next = found + search.Length;
				found = lowerText.IndexOf(lowerSearch, next, StringComparison.Ordinal);
			}
			// The tail after the last match is added only when characters remain after it.
			if (next > 0 && next < text.Length)
				builder.Append(ewa.UM(text, next));
			return builder.ToString();
		}

		/// <summary>
		/// From version 2, the text rendered by P("") is split after 8 characters into date and
		/// time. Earlier versions render yyMMddHHmmss and split after 6, giving 6 characters each.
		/// </summary>
		public void SetFileDateTime(edz timestamp, int version)
		{
			if (!(version < 2))
			{
				string formatted = null;
				formatted = timestamp.P("");
				fileDate = ewa.Bl(formatted, 0, 8);
				fileTime = ewa.UM(formatted, 8);
			}
			else
			{
				string formatted = timestamp.P("yyMMddHHmmss");
				fileDate = ewa.Bl(formatted, 0, 6);
				fileTime = ewa.UM(formatted, 6);
			}
		}

		/// <summary>
		/// Applies the same split to text already in the version's layout, without validating it.
		/// </summary>
		public void SetFileDateTime(string timestamp, int version)
		{
			if (!(version < 2))
			{
				fileDate = ewa.Bl(timestamp, 0, 8);
				fileTime = ewa.UM(timestamp, 8);
			}
			else
			{
				fileDate = ewa.Bl(timestamp, 0, 6);
				fileTime = ewa.UM(timestamp, 6);
			}
		}

		public void BeginHash()
		{
			try
			{
				// The algorithm follows the cipher suite, so SetCipherSuite must come first. Any
				// exception is rethrown as ewr code 10220.
				hasher = new eiC(GetHashAlgorithm());
				hasher.k();
			}
			catch (Exception ex)
			{
				throw new ewr(10220, "Unknown crypto error: " + ewr.n(ex));
			}
		}

		public void UpdateHash(byte[] data)
		{
			hasher.H(data);
		}

		public void FinishHash()
		{
			// A null digest is stored as an empty array, so GetFileHash and GetFileHashString
			// always have a non-null array to work with.
			fileHash = hasher.g();
			if (fileHash == null)
				fileHash = new byte[0];
		}

		/// <summary>
		/// True exactly when GetSpecialFileCode returns something other than -1.
		/// </summary>
		public bool IsSpecialFile()
		{
			return !(Bti.j(fileName) == -1);
		}

		public int GetSpecialFileCode()
		{
			return Bti.j(fileName);
		}

		public static string FormatDateTime(string date, string time, string format)
		{
			try
			{
				// A 12-character date plus time, the pre-version-2 layout, is widened to 18
				// characters by adding "20" in front and "0000" at the end. Other lengths are
				// passed on as they are, and any failure becomes ewr code 680.
				string timestamp = date + time;
				if (timestamp.Length == 12)
					timestamp = "20" + timestamp + "0000";
				edz parsed = new edz(edz.B(timestamp, false));
				return parsed.P(format);
			}
			catch (Exception)
			{
				throw new ewr(680, "Invalid date timestamp.");
			}
		}

		public static string NormalizeTimestamp(string timestamp, int version)
		{
			// Null or empty input gives "". Otherwise the parsed value is rendered in the
			// version's layout, as SetFileDateTime does.
			if (timestamp == null || timestamp.Length == 0)
				return "";
			else
			{
				edz parsed = new edz(edz.B(timestamp, false));
				if (!(version < 2))
				{
					string formatted = null;
					formatted = parsed.P("");
					return formatted;
				}
				else
				{
					return parsed.P("yyMMddHHmmss");
				}
			}
		}

		public void Parse(byte[] data, int offset, int version)
		{
			Reset();
			// Fields start at offset + 1, after the command letter. Before version 2, nine
			// reserved characters put the date at 1 + 26 + 9 = 36 and the time at 42. From version
			// 2, three reserved characters put the date at 30 and a 10-character time at 38. Both
			// layouts reach 48, where user data starts.
			fileName = ewa.BV(data, offset + 1, 26).Trim();
			if (version < 2)
			{
				fileDate = ewa.BV(data, offset + 36, 6);
				fileTime = ewa.BV(data, offset + 42, 6);
			}
			else
			{
				fileDate = ewa.BV(data, offset + 30, 8);
				fileTime = ewa.BV(data, offset + 38, 10);
			}
			userData = ewa.BV(data, offset + 48, 8).Trim();
			destination = ewa.BV(data, offset + 56, 25).Trim();
			originator = ewa.BV(data, offset + 81, 25).Trim();
			fileFormat = ewa.BV(data, offset + 106, 1);
			// int.Parse throws FormatException on non-numeric text, and that exception is not
			// wrapped in ewr here.
			maxRecordSize = int.Parse(ewa.BV(data, offset + 107, 5));
			if (version == 3)
			{
				// Version 3 layout: file size at 112–124, original size at 125–137, restart at
				// 138–154, two-digit security level and cipher suite, one-digit compression and
				// enveloping format, the flag at 161, a three-digit description length at 162, and
				// description bytes from 165.
				fileSize = int.Parse(ewa.BV(data, offset + 112, 13));
				originalFileSize = int.Parse(ewa.BV(data, offset + 125, 13));
				restartPosition = int.Parse(ewa.BV(data, offset + 138, 17));
				securityLevel = int.Parse(ewa.BV(data, offset + 155, 2));
				cipherSuite = int.Parse(ewa.BV(data, offset + 157, 2));
				compression = int.Parse(ewa.BV(data, offset + 159, 1));
				envelopingFormat = int.Parse(ewa.BV(data, offset + 160, 1));
				signedEerpRequest = ewa.BV(data, offset + 161, 1);
				int descriptionLength = int.Parse(ewa.BV(data, offset + 162, 3));
				// Only the description is bounds-checked here, because its length comes from the
				// packet itself.
				RequireBytes(data, offset + 165, descriptionLength);
				description = descriptionLength > 0 ? ewa.Bj(data, offset + 165, descriptionLength) : "";
			}
			else
			{
				// Versions 0 to 2 carry a 7-digit size at 112 and a 9-digit restart position at
				// 119.
				fileSize = int.Parse(ewa.BV(data, offset + 112, 7));
				restartPosition = int.Parse(ewa.BV(data, offset + 119, 9));
			}
		}

		private static void RequireBytes(byte[] data, int offset, int count)
		{
			// Written as offset > data.Length - count so that a large count cannot overflow a sum.
			// A negative offset or count also throws ewr code 0.
			if (offset < 0 || count < 0 || offset > data.Length - count)
			{
				throw new ewr(0, "Packet too short.");
			}
		}

		public void Write(Bte packet, int version)
		{
			// Must mirror Parse field for field: the letter H, then each padded field at the same
			// width. Version 2 takes the under-3 branch for sizes, matching Parse.
			packet.WriteString("H");
			packet.WriteAlpha(fileName, 26, "Virtual Filename");
			if (!(version < 2))
			{
				packet.WriteAlpha("", 3, "Reserved");
				packet.WriteAlpha(fileDate, 8, "Viatual File Date");
				packet.WriteAlpha(fileTime, 10, "Viatual File Time");
			}
			else
			{
				packet.WriteAlpha("", 9, "Reserved");
				packet.WriteAlpha(fileDate, 6, "Viatual File Date");
				packet.WriteAlpha(fileTime, 6, "Viatual File Time");
			}
			packet.WriteAlpha(userData, 8, "User Data");
			packet.WriteAlpha(destination, 25, "Destination");
			packet.WriteAlpha(originator, 25, "Originator");
			packet.WriteAlpha(fileFormat, 1, "File Format");
			packet.WriteNumeric(maxRecordSize, 5, "Maximum Record Size");
			if (version < 3)
			{
				packet.WriteNumeric(fileSize, 7, "File Size, 1K blocks");
				packet.WriteNumeric(restartPosition, 9, "Restart Position");
			}
			else
			{
				packet.WriteNumeric(fileSize, 13, "File Size, 1K blocks");
				packet.WriteNumeric(originalFileSize, 13, "Original File Size, 1K blocks");
				packet.WriteNumeric(restartPosition, 17, "Restart Position");
				packet.WriteNumeric(securityLevel, 2, "Security Level");
				packet.WriteNumeric(cipherSuite, 2, "Cipher Suite Selection");
				packet.WriteNumeric(compression, 1, "File compression algorithm");
				packet.WriteNumeric(envelopingFormat, 1, "File enveloping format.");
				packet.WriteAlpha(signedEerpRequest, 1, "Signed EERP request.");
				byte[] descriptionBytes = ewa.Bh(description);
				// The length counts the bytes from ewa.Bh, which is what Parse reads back. A
				// description needing more than 999 bytes makes WriteNumeric throw 202.
				packet.WriteNumeric(descriptionBytes.Length, 3, "Virtual File Description Length");
				packet.WriteBytes(descriptionBytes);
			}
		}
	}

	
	#endregion
	
	#region StartSession
	
	internal sealed partial class BtM
	{
		private string code;

		private string password;

		private string userData;

		private string restart;

		private string compression;

		private string specialLogic;

		private string sendReceive;

		private string secureAuthentication;

		/// <summary>
		/// Level as carried in the record (1, 2, 4 or 5), separate from the 0–3 version used
		/// elsewhere. GetVersion and SetVersion translate between them.
		/// </summary>
		private int level;

		private int bufferSize;

		private int credit;

		private byte[] terminator;
		public BtM()
		{
			Reset();
		}

		public void Reset()
		{
			code = "";
			password = "";
			userData = "";
			restart = "Y";
			compression = "N";
			specialLogic = "N";
			sendReceive = "B";
			secureAuthentication = "N";
			level = 1;
			bufferSize = 2048;
			credit = 99;
			terminator = ewY.Y;
		}

		public string GetCode()
		{
			return code;
		}

		public string GetPassword()
		{
			return password;
		}

		public string GetRestart()
		{
			return restart;
		}

		/// <summary>
		/// B maps to 0, S to 1 and R to 2. Any other letter is treated like B.
		/// </summary>
		public int GetSendReceive()
		{
			if (ewa.UT(sendReceive, "B"))
				return 0;
			else if (ewa.UT(sendReceive, "S"))
				return 1;
			else if (ewa.UT(sendReceive, "R"))
				return 2;
			else
				return 0;
		}

		public int GetBufferSize()
		{
			return bufferSize;
		}

		public int GetCredit()
		{
			return credit;
		}

		/// <summary>
		/// Level 1 gives version 0, 2 gives 1, 4 gives 2 and 5 gives 3. Any other level is reported
		/// as 3.
		/// </summary>
		public int GetVersion()
		{
			switch (level)
			{
				case 1:
					return 0;
				case 2:
					return 1;
				case 4:
					return 2;
				case 5:
					return 3;
				default:
					return 3;
			}
		}

		public bool GetSecureAuthentication()
		{
			return IsYes(secureAuthentication);
		}

		public void SetCode(string value)
		{
			code = value;
		}

		public void SetPassword(string value)
		{
			password = value;
		}

		public void SetRestart(string value)
		{
			restart = value;
		}

		/// <summary>
		/// 0 selects B, 1 selects S and 2 selects R. Anything else falls back to B.
		/// </summary>
		public void SetSendReceive(int value)
		{
			if (value == 0)
				sendReceive = "B";
			else if (value == 2)
				sendReceive = "R";
			else if (value == 1)
				sendReceive = "S";
			else
				sendReceive = "B";
		}

		public void SetBufferSize(int value)
		{
			bufferSize = value;
		}

		public void SetCredit(int value)
		{
			credit = value;
		}

		/// <summary>
		/// Inverse of GetVersion. Out-of-range values select level 5.
		/// </summary>
		public void SetVersion(int value)
		{
			switch (value)
			{
				case 0:
					level = 1;
					break;
				case 1:
					level = 2;
					break;
				case 2:
					level = 4;
					break;
				case 3:
					level = 5;
					break;
				default:
					level = 5;
					break;
			}
		}

		public void SetSecureAuthentication(bool value)
		{
			secureAuthentication = ToFlag(value);
		}

		private bool IsYes(string flag)
		{
			return ewa.UT(flag, "Y");
		}

		private string ToFlag(bool value)
		{
			return value ? "Y" : "N";
		}

		/// <summary>
		/// The flag counts only at level 5 or above, and Write sends Y only in that case.
		/// </summary>
		public bool UsesSecureAuthentication()
		{
			return level >= 5 && IsYes(secureAuthentication);
		}

		public void Parse(byte[] data, int offset)
		{
			Reset();
			// Offsets: level at 1, code at 2, password at 27, 5-digit buffer size at 35,
			// single-letter send/receive, compression, restart and special-logic flags at 40–43,
			// and a 3-digit credit at 44. The authentication flag at 47 is read only from level 5;
			// user data is at 52 and one terminator byte at 60.
			level = int.Parse(ewa.BV(data, offset + 1, 1));
			code = ewa.BV(data, offset + 2, 25).Trim();
			password = ewa.BV(data, offset + 27, 8).Trim();
			bufferSize = int.Parse(ewa.BV(data, offset + 35, 5));
			sendReceive = ewa.BV(data, offset + 40, 1).Trim();
			compression = ewa.BV(data, offset + 41, 1).Trim();
			restart = ewa.BV(data, offset + 42, 1).Trim();
			specialLogic = ewa.BV(data, offset + 43, 1).Trim();
			credit = int.Parse(ewa.BV(data, offset + 44, 3));
			if (!(level < 5))
			{
				secureAuthentication = ewa.BV(data, offset + 47, 1).Trim();
			}
			userData = ewa.BV(data, offset + 52, 8).Trim();
			terminator = ewa.B(data, offset + 60, 1);
		}

		/// <summary>
		/// Layout check: 1 + 1 + 25 + 8 + 5 + four single letters + 3 = 47. Five more characters
		/// follow, either five reserved spaces or the flag plus four, so user data starts at 52 in
		/// both cases.
		/// </summary>
		public void Write(Bte packet)
		{
			packet.WriteString("X");
			// The level is written as its decimal text with no width check, which is one character
			// for levels 1 to 9.
			packet.WriteString("" + level);
			packet.WriteAlpha(code, 25, "Remote SSID code");
			packet.WriteAlpha(password, 8, "Remote Password");
			packet.WriteNumeric(bufferSize, 5, "Data Exchange Buffer Size");
			packet.WriteAlpha(sendReceive, 1, "Send/Receive Capabilities");
			// These three are written without a width, so each must be exactly one character to
			// keep the later offsets aligned.
			packet.WriteString(compression);
			packet.WriteString(restart);
			packet.WriteString(specialLogic);
			packet.WriteNumeric(credit, 3, "Credit");
			if (level < 5)
			{
				packet.WriteAlpha("", 5, "Reserved");
			}
			else
			{
				packet.WriteString(UsesSecureAuthentication() ? "Y" : "N");
				packet.WriteAlpha("", 4, "Reserved");
			}
			packet.WriteAlpha(userData, 8, "User Data");
			packet.WriteBytes(terminator);
		}

		public bool CanReceive()
		{
			return ewa.UT(sendReceive, "B") || ewa.UT(sendReceive, "R");
		}
	}

	
	#endregion
	
	#region EndSession
	
	internal sealed partial class Btw
	{
		private int reasonCode;

		private string reasonText;
		public Btw()
		{
			Reset();
		}

		public void Reset()
		{
			reasonCode = 0;
			reasonText = "";
		}

		public void SetReasonCode(int value)
		{
			reasonCode = value;
		}

		public void SetReasonText(string value)
		{
			reasonText = value;
		}

		/// <summary>
		/// All versions start with F and the code. Version 3 adds a 3-digit byte length, the reason
		/// text, and the ewY.Y bytes. Versions 1 and 2 add only ewY.Y, and version 0 adds nothing.
		/// </summary>
		public void Write(Bte packet, int version)
		{
			// A zero reason code is sent as "00"; other codes come from Bti.k.
			string codeText = reasonCode == 0 ? "00" : Bti.k(reasonCode);
			if (version == 3)
			{
				// Reason text is produced only for a nonzero code, so code 0 sends a zero length
				// and no text.
				string text = reasonCode == 0 ? "" : Bti.S(reasonCode, reasonText);
				byte[] textBytes = ewa.Bh(text);
				packet.WriteString("F");
				packet.WriteString(codeText);
				packet.WriteNumeric(textBytes.Length, 3, "ESID reson");
				packet.WriteBytes(textBytes);
				packet.WriteBytes(ewY.Y);
			}
			else if (version == 0)
			{
				packet.WriteString("F");
				packet.WriteString(codeText);
			}
			else
			{
				packet.WriteString("F");
				packet.WriteString(codeText);
				packet.WriteBytes(ewY.Y);
			}
		}
	}

	
	#endregion
	
	#region EndToEndResponse
	
	internal sealed partial class Btd
	{
		private string fileName;

		private string fileDate;

		private string fileTime;

		private string userData;

		private string destination;

		private string originator;

		private byte[] fileHash;

		private byte[] signature;

		private string creator;

		private string reasonText;

		private int reasonCode;

		/// <summary>
		/// Decides whether creator goes into the signed bytes when the reason code is nonzero.
		/// Reset sets it to true.
		/// </summary>
		private bool signCreator;
		public Btd()
		{
			Reset();
		}

		private void Reset()
		{
			fileName = "";
			fileDate = "";
			fileTime = "";
			userData = "";
			destination = "";
			originator = "";
			fileHash = new byte[0];
			signature = new byte[0];
			creator = "";
			reasonText = "";
			reasonCode = 0;
			signCreator = true;
		}

		public string GetFileName()
		{
			return fileName;
		}

		/// <summary>
		/// No cache here, so each call parses the date again through BtB.FormatDateTime.
		/// </summary>
		public string FormatFileDate(string format)
		{
			return BtB.FormatDateTime(fileDate, fileTime, format);
		}

		public string GetDestination()
		{
			return destination;
		}

		public string GetOriginator()
		{
			return originator;
		}

		public byte[] GetFileHash()
		{
			return fileHash;
		}

		public string GetFileHashString()
		{
			if (fileHash.Length == 0)
				return "";
			else
				return ewa.g(fileHash);
		}

		public byte[] GetSignature()
		{
			return signature;
		}

		public string GetSignatureString()
		{
			if (signature.Length == 0)
				return "";
			else
				return ewa.g(signature);
		}

		public string GetCreator()
		{
			return creator;
		}

		public string GetReasonText()
		{
			return reasonText;
		}

		public int GetReasonCode()
		{
			return reasonCode;
		}

		public bool GetSignCreator()
		{
			return signCreator;
		}

		public void SetFileName(string value)
		{
			fileName = value;
		}

		/// <summary>
		/// The input is first re-rendered by NormalizeTimestamp, then split after 8 characters from
		/// version 2 and after 6 before that.
		/// </summary>
		public void SetFileDateTime(string timestamp, int version)
		{
			string normalized = BtB.NormalizeTimestamp(timestamp, version);
			if (!(version < 2))
			{
				fileDate = ewa.Bl(normalized, 0, 8);
				fileTime = ewa.UM(normalized, 8);
			}
			else
			{
				fileDate = ewa.Bl(normalized, 0, 6);
				fileTime = ewa.UM(normalized, 6);
			}
		}

		public void SetDestination(string value)
		{
			destination = value;
		}

		public void SetOriginator(string value)
		{
			originator = value;
		}

		public void SetFileHash(string value)
		{
			if (value == null || value.Length == 0)
				fileHash = new byte[0];
			fileHash = ewa.t(value);
		}

		public void SetSignature(string value)
		{
			if (value == null || value.Length == 0)
				signature = new byte[0];
			signature = ewa.t(value);
		}

		public void SetCreator(string value)
		{
			creator = value;
		}

		/// <summary>
		/// An existing text is kept. Null or empty counts as unset.
		/// </summary>
		public void SetReasonTextIfEmpty(string value)
		{
			if (reasonText == null || reasonText.Length == 0)
			{
				reasonText = value;
			}
		}

		public void SetReasonText(string value)
		{
			reasonText = value;
		}

		/// <summary>
		/// Zero counts as unset, so a code already chosen is not replaced.
		/// </summary>
		public void SetReasonCodeIfUnset(int value)
		{
			if (reasonCode == 0)
			{
				reasonCode = value;
			}
		}

		public void SetReasonCode(int value)
		{
			reasonCode = value;
		}

		public void SetSignCreator(bool value)
		{
			signCreator = value;
		}

		/// <summary>
		/// These are the bytes that get signed: fixed-width name, date, time, destination and
		/// originator with no command letter or reserved fields, creator only for a nonzero reason
		/// code with signCreator set, then the raw hash bytes.
		/// </summary>
		public byte[] GetSignedData(int version)
		{
			Bte data = new Bte(false);
			data.WriteAlpha(fileName, 26, "Virtual File Name");
			if (!(version < 2))
			{
				data.WriteAlpha(fileDate, 8, "Virtual File Date");
				data.WriteAlpha(fileTime, 10, "Virtual File Time");
			}
			else
			{
				data.WriteAlpha(fileDate, 6, "Virtual File Date");
				data.WriteAlpha(fileTime, 6, "Virtual File Time");
			}
			data.WriteAlpha(destination, 25, "Destination");
			data.WriteAlpha(originator, 25, "Originator");
			if (reasonCode != 0)
			{
				if (signCreator)
					data.WriteAlpha(creator, 25, "Creator");
			}
			data.WriteBytes(fileHash);
			return data.ToArray();
		}

		public void ParseEerp(byte[] data, int offset, int version)
		{
			Reset();
			// Same offsets as the file-start Parse up to originator, which ends at 106.
			fileName = ewa.BV(data, offset + 1, 26).Trim();
			if (version < 2)
			{
				fileDate = ewa.BV(data, offset + 36, 6);
				fileTime = ewa.BV(data, offset + 42, 6);
			}
			else
			{
				fileDate = ewa.BV(data, offset + 30, 8);
				fileTime = ewa.BV(data, offset + 38, 10);
			}
			userData = ewa.BV(data, offset + 48, 8).Trim();
			destination = ewa.BV(data, offset + 56, 25).Trim();
			originator = ewa.BV(data, offset + 81, 25).Trim();
			// Version 3 needs at least the two-byte hash length at 106–107.
			if (version == 3)
				RequireBytes(data, offset + 106, 2);
			// When the second length byte is zero, hash and signature stay empty. Bytes 0x00 0x20,
			// for example, announce a 32-byte hash.
			if (version == 3 && data[offset + 107] != 0)
			{
				int hashLength = Bte.CombineBytes(data[offset + 106], data[offset + 107]);
				// hashLength + 2 also covers the two-byte signature length that follows the hash.
				RequireBytes(data, offset + 108, hashLength + 2);
				fileHash = ewa.B(data, offset + 108, hashLength);
				int signatureOffset = offset + 108 + hashLength;
				int signatureLength = Bte.CombineBytes(data[signatureOffset], data[signatureOffset + 1]);
				RequireBytes(data, signatureOffset + 2, signatureLength);
				signature = ewa.B(data, signatureOffset + 2, signatureLength);
			}
		}

		private static void RequireBytes(byte[] data, int offset, int count)
		{
			if (offset < 0 || count < 0 || offset > data.Length - count)
			{
				throw new ewr(0, "Packet too short.");
			}
		}

		public void ParseNerp(byte[] data, int offset, int version)
		{
			Reset();
			// Offsets follow WriteNerp's version-2 layout: 1 + 26 + 6 reserved = 33 for the date,
			// 41 for the time, then destination at 51, originator at 76, creator at 101, a 2-digit
			// reason at 126, a 3-digit text length at 128 and the text from 131.
			fileName = ewa.BV(data, offset + 1, 26).Trim();
			fileDate = ewa.BV(data, offset + 33, 8);
			fileTime = ewa.BV(data, offset + 41, 10);
			destination = ewa.BV(data, offset + 51, 25).Trim();
			originator = ewa.BV(data, offset + 76, 25).Trim();
			creator = ewa.BV(data, offset + 101, 25).Trim();
			reasonCode = int.Parse(ewa.BV(data, offset + 126, 2));
			int textLength = int.Parse(ewa.BV(data, offset + 128, 3));
			RequireBytes(data, offset + 131, textLength);
			reasonText = ewa.BV(data, offset + 131, textLength);
			if (version == 3)
				RequireBytes(data, offset + 131 + textLength, 2);
			// The version 3 trailer starts right after the text and is read the same way as in
			// ParseEerp.
			if (version == 3 && data[offset + 131 + textLength + 1] != 0)
			{
				int current = offset + 131 + textLength;
				int hashLength = Bte.CombineBytes(data[current], data[current + 1]);
				RequireBytes(data, current + 2, hashLength + 2);
				fileHash = ewa.B(data, current + 2, hashLength);
				current = current + 2 + hashLength;
				int signatureLength = Bte.CombineBytes(data[current], data[current + 1]);
				RequireBytes(data, current + 2, signatureLength);
				signature = ewa.B(data, current + 2, signatureLength);
			}
		}

		public void CopyFrom(BtB start)
		{
			fileName = start.GetFileName();
			fileDate = start.GetFileDate();
			fileTime = start.GetFileTime();
			userData = start.GetUserData();
			// Destination and originator are swapped, so this record goes from the file's receiver
			// back to its sender.
			destination = start.GetOriginator();
			originator = start.GetDestination();
			fileHash = start.GetFileHash();
		}

		/// <summary>
		/// Writes E and the fixed fields. Version 3 then adds a hash and a signature, each with a
		/// two-byte big-endian length: stored values when useStoredSignature is set, a fresh
		/// signature when a certificate is given, or empty blocks otherwise.
		/// </summary>
		public void WriteEerp(Bte packet, int version, etP certificate, object owner, bool useStoredSignature)
		{
			packet.WriteString("E");
			packet.WriteAlpha(fileName, 26, "Virtual File Name");
			if (!(version < 2))
			{
				packet.WriteAlpha("", 3, "Reserved");
				packet.WriteAlpha(fileDate, 8, "Virtual File Date");
				packet.WriteAlpha(fileTime, 10, "Virtual File Time");
			}
			else
			{
				packet.WriteAlpha("", 9, "Reserved");
				packet.WriteAlpha(fileDate, 6, "Virtual File Date");
				packet.WriteAlpha(fileTime, 6, "Virtual File Time");
			}
			// User data is always written blank, whatever userData holds.
			packet.WriteAlpha("", 8, "User Data");
			packet.WriteAlpha(destination, 25, "Destination");
			packet.WriteAlpha(originator, 25, "Originator");
			if (version == 3)
			{
				if (useStoredSignature)
				{
					byte[] hash = fileHash;
					byte[] storedSignature = signature;
					// A 32-byte hash gets the prefix 0x00, 0x20. The high byte is taken from bits
					// 8–15.
					packet.WriteByte(hash.Length >> 8 & 255);
					packet.WriteByte(hash.Length & 255);
					packet.WriteBytes(hash);
					packet.WriteByte(storedSignature.Length >> 8 & 255);
					packet.WriteByte(storedSignature.Length & 255);
					packet.WriteBytes(storedSignature);
				}
				else if (certificate != null)
				{
					byte[] hash = fileHash;
					// A new SyncSmimeEngine gets the two Include settings set to false and the
					// certificate, and GetSignedData's bytes go to tM. Its yP result becomes the
					// signature, which is stored so a later call with useStoredSignature can
					// resend it.
					SyncSmimeEngine signer = new SyncSmimeEngine(null, owner);
					signer.tx(false);
					signer.TO("IncludeHeaders=false");
					signer.TO("IncludeInternalHeaders=false");
					signer.H(certificate);
					signer.tM(GetSignedData(version));
					signer.B(false);
					signer.j();
					byte[] newSignature = signer.yP();
					packet.WriteByte(hash.Length >> 8 & 255);
					packet.WriteByte(hash.Length & 255);
					packet.WriteBytes(hash);
					packet.WriteByte(newSignature.Length >> 8 & 255);
					packet.WriteByte(newSignature.Length & 255);
					packet.WriteBytes(newSignature);
					signature = newSignature;
				}
				else
				{
					// Four zero bytes form two empty length prefixes, one for the hash and one for
					// the signature. The stored values are cleared to match.
					packet.WriteBytes(new byte[4]);
					fileHash = new byte[0];
					signature = new byte[0];
				}
			}
			else
			{
				// Before version 3, nothing follows the originator, and hash and signature are
				// cleared.
				fileHash = new byte[0];
				signature = new byte[0];
			}
		}

		public void WriteNerp(Bte packet, int version, etP certificate, object owner, bool useStoredSignature)
		{
			// An empty creator defaults to originator before writing, and this also changes what
			// GetSignedData signs.
			if (creator.Length == 0)
				creator = originator;
			if (reasonText == null)
				reasonText = "";
			byte[] textBytes = ewa.Bh(reasonText);
			packet.WriteString("N");
			packet.WriteAlpha(fileName, 26, "Virtual File Name");
			if (!(version < 2))
			{
				packet.WriteAlpha("", 6, "Reserved");
				packet.WriteAlpha(fileDate, 8, "Virtual File Date");
				packet.WriteAlpha(fileTime, 10, "Virtual File Time");
			}
			else
			{
				packet.WriteAlpha("", 9, "Reserved");
				packet.WriteAlpha(fileDate, 6, "Virtual File Date");
				packet.WriteAlpha(fileTime, 6, "Virtual File Time");
			}
			packet.WriteAlpha(destination, 25, "Destination");
			packet.WriteAlpha(originator, 25, "Originator");
			packet.WriteAlpha(creator, 25, "Creator");
			packet.WriteNumeric(reasonCode, 2, "Reason code");
			// The length counts bytes from ewa.Bh, so text needing more than 999 bytes throws ewr
			// code 202.
			packet.WriteNumeric(textBytes.Length, 3, "Reason text length");
			packet.WriteBytes(textBytes);
			// The version 3 trailer is built exactly as in WriteEerp, including storing a freshly
			// made signature.
			if (version == 3)
			{
				if (useStoredSignature)
				{
					byte[] hash = fileHash;
					byte[] storedSignature = signature;
					packet.WriteByte(hash.Length >> 8 & 255);
					packet.WriteByte(hash.Length & 255);
					packet.WriteBytes(hash);
					packet.WriteByte(storedSignature.Length >> 8 & 255);
					packet.WriteByte(storedSignature.Length & 255);
					packet.WriteBytes(storedSignature);
				}
				else if (certificate != null)
				{
					byte[] hash = fileHash;
					SyncSmimeEngine signer = new SyncSmimeEngine(null, owner);
					signer.tx(false);
					signer.TO("IncludeHeaders=false");
					signer.TO("IncludeInternalHeaders=false");
					signer.H(certificate);
					signer.tM(GetSignedData(version));
					signer.B(false);
					signer.j();
					byte[] newSignature = signer.yP();
					packet.WriteByte(hash.Length >> 8 & 255);
					packet.WriteByte(hash.Length & 255);
					packet.WriteBytes(hash);
					packet.WriteByte(newSignature.Length >> 8 & 255);
					packet.WriteByte(newSignature.Length & 255);
					packet.WriteBytes(newSignature);
					signature = newSignature;
				}
				else
				{
					packet.WriteBytes(new byte[4]);
					fileHash = new byte[0];
					signature = new byte[0];
				}
			}
			else
			{
				fileHash = new byte[0];
				signature = new byte[0];
			}
		}
	}

	
	#endregion
	
	#region SmimeEventAdapter
	
	internal sealed partial class Btg : eaf
	{
		/// <summary>
		/// Only one owner is set, depending on which constructor ran. FireError forwards to
		/// whichever is non-null, adding the prefix "SMIME: ".
		/// </summary>
		private SyncOftpClientEngine primaryOwner = null;

		private BtJ secondaryOwner = null;
		public Btg(SyncOftpClientEngine owner)
		{
			primaryOwner = owner;
			secondaryOwner = null;
		}

		public Btg(BtJ owner)
		{
			primaryOwner = null;
			secondaryOwner = owner;
		}

		public void FireError(int code, string message)
		{
			if (primaryOwner != null)
				primaryOwner.FireError(code, "SMIME: " + message);
			if (secondaryOwner != null)
				secondaryOwner.FireError(code, "SMIME: " + message);
		}

		/// <summary>
		/// WQ and WK have empty bodies, so calls to them have no effect.
		/// </summary>
		public void WQ(string first, string second, string third, string fourth)
		{
		}

		public void WK(string first, string second, string third, byte[] data)
		{
		}
	}

	
	#endregion
	
	#region CertificateSet
	
	/// <summary>
	/// Collects a name and a list of certificates. Reset starts a fresh list rather than emptying
	/// the old one.
	/// </summary>
	internal sealed class CertificateSet
	{
		private string name;

		private Bha certificates;
		public CertificateSet()
		{
			Reset();
		}

		public void Reset()
		{
			name = "";
			certificates = new Bha();
		}

		public void SetName(string value)
		{
			name = value;
		}

		public void AddCertificate(etP certificate)
		{
			certificates.Add(certificate);
		}
	}

	
	#endregion
	
	#region CertificateGroup
	
	/// <summary>
	/// Holds name, type and value text plus a list of certificate sets. Reset gives a fresh empty
	/// list and blank strings.
	/// </summary>
	internal sealed class CertificateGroup
	{
		private string name;

		private string type;

		private string value;

		private Bha sets;
		public CertificateGroup()
		{
			Reset();
		}

		public void Reset()
		{
			name = "";
			type = "";
			value = "";
			sets = new Bha();
		}

		public void SetName(string newName)
		{
			name = newName;
		}

		public void SetType(string newType)
		{
			type = newType;
		}

		public void SetValue(string newValue)
		{
			value = newValue;
		}

		public void AddSet(CertificateSet set)
		{
			sets.Add(set);
		}
	}

	
	#endregion
	
	#endregion
}
