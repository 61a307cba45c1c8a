using System;

namespace alviVia {
	/// <summary>
	/// OFTP helpers under the engine's short names. OftpUtil holds the same helpers under
	/// descriptive names, so each member hands on to it: reason codes and texts of the session,
	/// file and end-to-end answers, command names, certificate exchange file names, temporary files
	/// and record sizes. Only the date helpers lT and AF are this class's own.
	/// </summary>
	internal static class JMg {
		/// <summary>Text of a negative end response (NERP) reason code.</summary>
		public static string q(int reason) {
			return OftpUtil.GetNegativeResponseReasonText(reason);
		}

		/// <summary>Text of a start file negative answer (SFNA) reason code.</summary>
		public static string k(int reason) {
			return OftpUtil.GetAnswerReasonText(reason);
		}

		/// <summary>Text of an end file negative answer (EFNA) reason code, which adds the signature, decryption and decompression failures.</summary>
		public static string g(int reason) {
			return OftpUtil.GetExtendedAnswerReasonText(reason);
		}

		/// <summary>Two-digit answer reason code.</summary>
		public static string a(int reason) {
			return OftpUtil.FormatAnswerReasonCode(reason);
		}

		/// <summary>Text of an answer reason code given as text.</summary>
		public static string S(string reason) {
			return OftpUtil.GetAnswerReasonText(reason);
		}

		/// <summary>Two-digit end session (ESID) reason code.</summary>
		public static string M(int reason) {
			return OftpUtil.FormatEndSessionReasonCode(reason);
		}

		/// <summary>The end session reason text given, or else the standard text of the code.</summary>
		public static string k(int reason, string text) {
			return OftpUtil.GetEndSessionReasonText(reason, text);
		}

		/// <summary>Name of an OFTP command, by its command byte.</summary>
		public static string aM(int command) {
			return OftpUtil.GetCommandName(command);
		}

		/// <summary>Certificate exchange type of a virtual file name, or -1 when it is not one.</summary>
		public static int E(string virtualFileName) {
			return OftpUtil.ParseCertificateCommand(virtualFileName);
		}

		/// <summary>Virtual file name of a certificate exchange type.</summary>
		public static string B(int exchangeType) {
			return OftpUtil.FormatCertificateCommand(exchangeType);
		}

		/// <summary>Creates a temporary file in folder (named after name when one is given) and returns its path.</summary>
		public static string k(string folder, string name, object owner) {
			return OftpUtil.CreateTempFile(folder, name, owner);
		}

		/// <summary>Record size to read and announce for a record format.</summary>
		public static int P(int recordFormat, bool compressedOrSecured, int maxRecordSize) {
			return OftpUtil.ResolveRecordSize(recordFormat, compressedOrSecured, maxRecordSize);
		}

		/// <summary>Deletes a file, ignoring failures.</summary>
		public static void aa(string path) {
			OftpUtil.DeleteFile(path);
		}

		/// <summary>Day of the year of a date.</summary>
		public static int lT(DateTime date) {
			return date.DayOfYear;
		}

		/// <summary>Day of the year of a date.</summary>
		public static int lT(NC date) {
			return lT(date.P());
		}

		/// <summary>Whether a local time is also UTC (the local zone has no offset then).</summary>
		public static bool AF(DateTime time) {
			return time.Kind == DateTimeKind.Utc || TimeZoneInfo.Local.GetUtcOffset(time) == TimeSpan.Zero;
		}
	}
}
