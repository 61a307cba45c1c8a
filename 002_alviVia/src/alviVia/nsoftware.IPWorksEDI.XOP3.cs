/*
 * Static helpers used around the encryption filters. They cover random bytes, a FIPS-mode guard,
 * hash names by number, hex checks and conversion, encoding and decoding through uB, and reading a
 * JaJ stream into a JoP buffer, either synchronously or asynchronously.
 */
using System;
using System.IO;
using System.Threading.Tasks;

namespace alviVia
{
	internal sealed class JLr
	{
		public JLr()
		{
		}

		public static void n(JoP output, int count)
		{
			output.w(xe.JP(count));
		}

		/// <summary>
		/// Throws 501 naming the feature whenever JY.biq is set.
		/// </summary>
		public static void R(string feature)
		{
			if (JY.biq)
			{
				throw new Jqo(501, feature + " is not supported in FIPS mode.");
			}
		}

		public static bool i(string value)
		{
			return new Jox(value).j();
		}

		/// <summary>
		/// Maps 0 to 8 to hash names; any other value gives an empty string.
		/// </summary>
		public static string S(int algorithm)
		{
			switch (algorithm)
			{
			case 0:
				return "SHA1";
			case 1:
				return "SHA224";
			case 2:
				return "SHA256";
			case 3:
				return "SHA384";
			case 4:
				return "SHA512";
			case 5:
				return "RIPEMD160";
			case 6:
				return "MD2";
			case 7:
				return "MD5";
			case 8:
				return "MD5SHA1";
			default:
				return "";
			}
		}

		public static void E(byte[] data, int length, JoP output)
		{
			output.M(JqY.UQ(JqY.o(8, data, 0, length, true)));
		}

		public static bool B(char ch)
		{
			return (ch >= 'a' && ch <= 'z') || (ch >= 'A' && ch <= 'Z') || (ch >= '0' && ch <= '9');
		}

		/// <summary>
		/// Odd-length input returns silently and leaves output untouched.
		/// </summary>
		public static void i(string hex, JoP output)
		{
			if (hex.Length % 2 != 0)
			{
				return;
			}
			output.w(JqY.Ql(8, JqY.Ux(hex)));
		}

		/// <summary>
		/// True only for even length with every character a hex digit, so an empty string returns
		/// true.
		/// </summary>
		public static bool E(string hex)
		{
			if (hex.Length % 2 != 0)
			{
				return false;
			}
			int length = hex.Length;
			for (int i = 0; i < length; i++)
			{
				char ch = hex[i];
				if (!((ch >= 'a' && ch <= 'f') || (ch >= 'A' && ch <= 'F') || (ch >= '0' && ch <= '9')))
				{
					return false;
				}
			}
			return true;
		}

		public static void F(byte[] data, int offset, int length, JoP output)
		{
			output.w(JqY.i(8, data, offset, length));
		}

		/// <summary>
		/// Maps formats 1, 2 and 3 to codes 1, 8 and 14 and everything else to -1. Format 0 is
		/// handled by callers as a plain copy.
		/// </summary>
		private static int GetFormatCode(int format)
		{
			if (format == 1)
			{
				return 1;
			}
			if (format == 2)
			{
				return 8;
			}
			if (format != 3)
			{
				return -1;
			}
			return 14;
		}

		/// <summary>
		/// n and M differ in how they feed uB and in the value passed to rJ: 1 here, 2 in M.
		/// </summary>
		public static byte[] n(int format, byte[] data, int offset, int length)
		{
			if (format == 0)
			{
				return JqY.S(data, offset, length);
			}
			int code = JLr.GetFormatCode(format);
			if (code == -1)
			{
				throw new Jqo(500, "Unsupported encoding format.");
			}
			uB encoder = new uB(null, new object());
			encoder.n(data, offset, length);
			encoder.L(code);
			encoder.rJ(1);
			return encoder.w();
		}

		public static byte[] M(int format, byte[] data, int offset, int length)
		{
			if (format == 0)
			{
				return JqY.S(data, offset, length);
			}
			int code = JLr.GetFormatCode(format);
			if (code == -1)
			{
				throw new Jqo(500, "Unsupported encoding format.");
			}
			uB decoder = new uB(null, new object());
			decoder.rH(true);
			decoder.F(data, offset, length);
			decoder.L(code);
			decoder.rJ(2);
			return decoder.Y();
		}

		public static long V(string value)
		{
			Jox parsed = new Jox(value);
			return parsed.S();
		}

		/// <summary>
		/// Reads in 262144-byte (256 KiB) chunks until Wd returns 0 or less, and rewraps an
		/// IOException as code 104. S below does the same asynchronously.
		/// </summary>
		public static void E(JaJ stream, JoP output)
		{
			int read = 0;
			byte[] buffer = new byte[262144];
			try
			{
				while ((read = stream.Wd(buffer)) > 0)
				{
					output.B(buffer, read);
				}
			}
			catch (IOException ex)
			{
				throw new Jqo(104, "An I/O exception has occurred: " + Jqo.B(ex));
			}
		}

		public static async Task S(JaJ stream, JoP output)
		{
			int read = 0;
			byte[] buffer = new byte[262144];
			try
			{
				while (true)
				{
					read = await stream.WG(buffer);
					if (read <= 0)
					{
						break;
					}
					output.B(buffer, read);
				}
			}
			catch (IOException ex)
			{
				throw new Jqo(104, "An I/O exception has occurred: " + Jqo.B(ex));
			}
		}
	}
}
