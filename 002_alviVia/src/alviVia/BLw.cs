/*
 * Static helpers for the parser classes: null-safe and case-insensitive string comparison, mapping
 * between type names and numeric codes, normalizing hash names, splitting, padding and identifier
 * cleanup. It also holds ewr builders for fixed error codes and two routines that write to a file
 * through BSC and close the streams in finally blocks.
 */
using System;
using System.Security.Cryptography;
using System.IO;
using System.Collections;
using System.Text;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using nsoftware.IPWorksEDI;

namespace alviVia {
	internal sealed class BLw {
		private static CultureInfo invariantCulture = CultureInfo.InvariantCulture;

		public static bool n(string value) {
			return (value == null || value.Length <= 0);
		}

		/// <summary>
		/// Null-safe, ordinal and case-sensitive: two nulls are equal, while a null and a non-null
		/// are not.
		/// </summary>
		public static bool k(string first, string second) {
			if (first == null) {
				return (second == null);
			}
			return first.Equals(second);
		}

		public static bool P(string first, string second) {
			return BLw.M(first, second, null);
		}

		public static bool a(string first, string second) {
			return BLw.M(first, second, BLw.invariantCulture);
		}

		/// <summary>
		/// A null matches only another null, and a length mismatch is false before any comparison
		/// runs. With no culture ewa.UT decides; otherwise the culture ignores case, so a("ABC",
		/// "abc") is true.
		/// </summary>
		public static bool M(string first, string second, CultureInfo culture) {
			if (first == null || second == null) return first == second;
			if (first.Length != second.Length) return false;
			if (culture == null) {
				return ewa.UT(first, second);
			} else {
				return culture.CompareInfo.Compare(first, second, CompareOptions.IgnoreCase) == 0;
			}
		}

		public static string S(string value) {
			if (value != null) {
				return value.ToLower(BLw.invariantCulture);
			} else return null;
		}

		/// <summary>
		/// Convert.ToInt32 gives 0 for null and throws FormatException for non-numeric text.
		/// </summary>
		public static int g(string value) {
			return Convert.ToInt32(value);
		}

		public static string M(int value) {
			return value.ToString();
		}

		/// <summary>
		/// Upper-cases first, so "dt" gives 5. Exact names are checked before the "N" prefix, so
		/// "N0" and "N2" both give 4. An unknown name gives 0, and null throws at ToUpper.
		/// </summary>
		public static int t(string typeName) {
			typeName = typeName.ToUpper(CultureInfo.InvariantCulture);
			if (typeName.Equals("DT")) {
				return 5;
			} else if (typeName.Equals("TM")) {
				return 6;
			} else if (typeName.Equals("R")) {
				return 7;
			} else if (typeName.Equals("ID")) {
				return 1;
			} else if (typeName.Equals("AN")) {
				return 3;
			} else if (typeName.Equals("A")) {
				return 2;
			} else if (typeName.Equals("B")) {
				return 8;
			} else if (typeName.StartsWith("N", StringComparison.Ordinal)) {
				return 4;
			}
			return 0;
		}

		/// <summary>
		/// Reverses t for codes 1 to 8, except that 4 always gives plain "N". Code 9, which t never
		/// returns, gives "Composite", and an unknown code gives the empty string.
		/// </summary>
		public static string V(int type) {
			switch (type) {
				case 2:
					return "A";
				case 3:
					return "AN";
				case 1:
					return "ID";
				case 4:
					return "N";
				case 7:
					return "R";
				case 5:
					return "DT";
				case 6:
					return "TM";
				case 8:
					return "B";
				case 0:
					return "None";
				case 9:
					return "Composite";
				default:
					return "";
			}
		}

		/// <summary>
		/// Lower-cases the name, then maps each accepted spelling or dotted identifier to one
		/// canonical name: "SHA256" and "Sha-256" both give "sha-256". Null and empty give the
		/// empty string, and anything else throws 1099.
		/// </summary>
		public static string C(string algorithm) {
			string result = null;
			if (algorithm == null) {
				algorithm = "";
			}
			algorithm = S(algorithm);
			if (algorithm.Equals("")) {
				result = "";
			} else if ((algorithm.Equals("sha1")) || (algorithm.Equals("sha-1")) || (algorithm.Equals("1.3.14.3.2.26"))) {
				result = "sha1";
			} else if ((algorithm.Equals("md5")) || (algorithm.Equals("1.2.840.113549.2.5"))) {
				result = "md5";
			} else if ((algorithm.Equals("sha-256")) || (algorithm.Equals("sha256")) || (algorithm.Equals("2.16.840.1.101.3.4.2.1"))) {
				result = "sha-256";
			} else if ((algorithm.Equals("sha-384")) || (algorithm.Equals("sha384")) || (algorithm.Equals("2.16.840.1.101.3.4.2.2"))) {
				result = "sha-384";
			} else if ((algorithm.Equals("sha-512")) || (algorithm.Equals("sha512")) || (algorithm.Equals("2.16.840.1.101.3.4.2.3"))) {
				result = "sha-512";
			} else if ((algorithm.Equals("sha-224")) || (algorithm.Equals("sha224")) || (algorithm.Equals("2.16.840.1.101.3.4.2.4"))) {
				result = "sha-224";
			} else {
				throw new ewr(1099, "Unsupported hash algorithm.");
			}
			return result;
		}

		/// <summary>
		/// Cuts at each separator and adds a last part only if text follows the final separator. So
		/// "a,,b," gives "a", "" and "b", while ",a" gives "" and "a".
		/// </summary>
		public static string[] D(string text, char separator) {
			string[] empty = new string[0];
			int length = text.Length;
			if (length <= 0) {
				return empty;
			}
			ArrayList parts = new ArrayList();
			int start = 0;
			for (int i = 0; i < length; i++) {
				char ch = text[i];
				if ((ch) == (separator)) {
					parts.Add(ewa.Bl(text, start, i));
					start = i + 1;
				}
			}
			if (start < length) {
				parts.Add(ewa.Bl(text, start, length));
			}
			return (string[])parts.ToArray(typeof (string));
		}

		/// <summary>
		/// Pads only a one-character number: ("X", 7) gives "X07", ("X", 123) gives "X123", and -5
		/// stays "X-5".
		/// </summary>
		public static string V(string prefix, int number) {
			string digits = BLw.M(number);
			if (digits.Length == 1) digits = "0" + digits;
			return prefix + digits;
		}

		public static bool L(char ch) {
			return (ch >= '0' && ch <= '9');
		}

		public static bool H(string text) {
			for (int i = 0; i < text.Length; i++) {
				if (!BLw.L(text[i])) return false;
			}
			return true;
		}

		public static bool Y(char ch) {
			return Char.IsWhiteSpace(ch);
		}

		/// <summary>
		/// Keeps a per-name count in counters through ewz. Without alwaysNumber the first call
		/// returns the bare name and stores 2, so later calls give name_2, name_3 and so on. With
		/// alwaysNumber the calls give name1, name2, and both modes share one count.
		/// </summary>
		public static string w(Hashtable counters, string name, bool alwaysNumber) {
			int count = 0;
			string result = name;
			object entry = ewz.g(counters, name);
			if (entry != null) {
				count = (int)entry;
			}
			if (alwaysNumber) {
				count++;
				result = name + count.ToString(); 
			} else {
				if (count != 0) {
					result = name + "_" + count.ToString();
				} else {
					count = 1;
				}
				count++;
			}
			entry = count;
			ewz.Y(counters, name, entry);
			return result;
		}

		public static string B(int number, char padding, int width) {
			return BLw.D(number.ToString() ?? "", padding, width);
		}

		/// <summary>
		/// Left-pads up to width and never truncates: B(7, '0', 3) gives "007", and "-5" padded to
		/// 3 gives "0-5".
		/// </summary>
		public static string D(string text, char padding, int width) {			
			int length = text.Length;
			if (length >= width) return text;
			string prefix = "";
			for (int i = 0; i < width - length; i++) {
				prefix += padding.ToString();
			}
			return prefix += text;
		}

		public static string S(string prefix, int number) {
			return prefix + BLw.B(number, '0', 2);
		}

		public static string z(string name) {
			return BLw.j(name, '_');
		}

		/// <summary>
		/// Keeps a first letter or underscore; otherwise it puts prefixChar in front but still
		/// keeps that first character. Later characters other than letters, digits, '-', '_' and
		/// '.' become '_', so z("1 a") gives "_1_a".
		/// </summary>
		public static string j(string name, char prefixChar) {
			if (BLw.n(name)) return "";
			StringBuilder builder = new StringBuilder();
			char ch = name[0];
			if (ch != '_' && !BLw.nS(ch)) {
				builder.Append(prefixChar);
			}
			builder.Append(ch);
			int length = name.Length;
			for (int i = 1; i < length; i++) {
				ch = name[i];
				if (BLw.nS(ch) || BLw.np(ch) || ch == '-' || ch == '_' || ch == '.') {
					builder.Append(ch);
				} else {
					builder.Append('_');
				}
			}
			return builder.ToString();
		}

		/// <summary>
		/// A null provider means the current culture, and any exception, including one from a null
		/// value, yields false.
		/// </summary>
		public static bool i(string value, string format) {
			try {
				DateTime.ParseExact(value, format, null);
				return true;
			} catch (Exception) {
				return false;
			}
		}

		public static ewr ne(string tag) {
			return new ewr(1004, "The segment with tag " + tag + " is not defined in the specified schema.");
		}

		public static ewr nn(string message) {
			return new ewr(1010, message);
		}

		public static ewr n(string tag, int position) {
			return new ewr(1011, "Segment " + tag + " does not have an element at position " + position.ToString());
		}

		public static ewr M(string tag, int position) {
			return new ewr(1020, "Element at position " + position.ToString() + " in segment " + tag + " is a composite structure.");
		}

		public static ewr L(string tag, int position) {
			return new ewr(1020, "Element at position " + position.ToString() + " in segment " + tag + " is not a composite structure.");
		}

		public static ewr t(string element, int position) {
			return new ewr(1011, "Element " + element + " does not have a component at position " + position.ToString());
		}

		public static ewr w(string tag, string field) {
			return new ewr(1011, "Segment " + tag + " does not have a value for field " + field);
		}

		public static ewr nU(string message) {
			return new ewr(1044, message);
		}

		public static bool nA(string path) {
			return new Bhq(path).pp();
		}

		public static bool nS(char ch) {
			return Char.IsLetter(ch);
		}

		public static bool np(char ch) {
			return Char.IsDigit(ch);
		}

		/// <summary>
		/// Never returns: it always throws, with 1000 for IOException and 1099 otherwise, keeping
		/// the cause.
		/// </summary>
		public static ewr ng(Exception error) {
			if (error is IOException) {
				throw new ewr(error, 1000, error.Message);
			} else {
				throw new ewr(error, 1099, error.Message);
			}
		}

		/// <summary>
		/// Writes header if asked, then copies input in 4096-byte reads until Af returns 0, or
		/// writes data when input is null. Any failure becomes ewr 1000. Both streams are closed in
		/// finally, and IOException from closing is ignored.
		/// </summary>
		public static void P(byte[] header, bool writeHeader, BSi input, byte[] data, string path) {
			BSC output = null;
			try {
				Bhq file = new Bhq(path);
				output = new BSC(file);
				if (writeHeader) {
					output.vK(header);
				}
				if (input != null) {
					byte[] buffer = new byte[4096];
					int read = 0;
					while ((read = input.Af(buffer, 0, buffer.Length)) > 0) {
						output.WQ(buffer, 0, read);
					}
				} else {
					output.vK(data);
				}
			} catch (Exception ex) {
				throw new ewr(1000, ewr.n(ex));
			} finally {
				try {
					if (input != null) {
						input.vQ();
					}
				} catch (IOException) {
				}
				try {
					if (output != null) {
						output.vQ();
					}
				} catch (IOException) {
				}
			}
		}

		/// <summary>
		/// Headers and ewo.ved are written only when ewa.lP(headers) is false. Then come a
		/// Content-Length line with the body's byte count, ewo.k and any body bytes; a 12-byte body
		/// gives "Content-Length: 12".
		/// </summary>
		public static void k(string headers, byte[] body, string path) {
			BSi output = null;
			try {
				output = new BSC(path);
				if (!ewa.lP(headers)) {
					output.vK(ewa.BU(headers));
					output.vK(ewo.ved);
				}
				output.vK(ewa.BU("Content-Length: " + body.Length.ToString()));
				output.vK(ewo.k);
				if (body.Length != 0) {
					output.vK(body);
				}
			} catch (FileNotFoundException notFound) {
				throw new ewr(notFound);
			} catch (IOException ioError) {
				throw new ewr(ioError);
			} finally {
				if (output != null) {
					try {
						output.vQ();
					} catch (IOException) {
					}
				}
			}
		}

		/// <summary>
		/// A larger length pads the builder with '\0' characters; a smaller one truncates it.
		/// </summary>
		public static void X(StringBuilder builder, int length) {
			builder.Length = length;
		}
	}
}
