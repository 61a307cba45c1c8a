using System;
using System.Collections;
using System.Globalization;
using System.Threading.Tasks;

namespace alviVia {
	/// <summary>
	/// SFTP helpers of the async engine (AsyncSftpSession): w(type) makes a request (length, type and room for
	/// the request id, which the sender fills in; INIT has none), a(...) the OPEN request of a
	/// transfer, Y files a reply in the list of replies (ordered by request id), paths are joined
	/// under the remote separator (w(windows, dir, name), S the root), t formats a time, and j, H, o
	/// convert line endings in ASCII mode.
	/// </summary>
	internal static class JCB {
		/// <summary>A new request of the given type (INIT carries no request id).</summary>
		public static Kf w(byte type) {
			Kf packet = new Kf();
			packet.UA(0);
			packet.UC(type);
			if (type != 1) packet.UA(0);
			return packet;
		}

		/// <summary>The root of a remote path ("/"; with Windows-style paths the separator given).</summary>
		public static string S(bool windows, string separator) {
			return windows ? "\\" : separator;
		}

		/// <summary>A name joined to a remote folder (a name from the root stays as it is).</summary>
		public static string w(bool windows, string directory, string name) {
			string separator = windows ? "\\" : "/";
			if (name == null || name.Length == 0) return directory ?? "";
			if (name.StartsWith(separator, StringComparison.Ordinal) || directory == null || directory.Length == 0) return name;
			return directory.EndsWith(separator, StringComparison.Ordinal) ? directory + name : directory + separator + name;
		}

		/// <summary>
		/// The OPEN request of a transfer: the file (joined to the remote path) opened for reading
		/// (download, action 3), writing (upload, 4: created, truncated unless it goes on from an
		/// offset), appending (5) or creating it without truncating (14). Version 5 and later use the
		/// access and disposition fields; text mode asks for text there.
		/// </summary>
		public static Kf a(string directory, string remoteFile, int action, long offset, int version, int transferMode, bool overwrite, bool windows, string separator, string charset) {
			string path = remoteFile.StartsWith(S(windows, separator), StringComparison.Ordinal) ? remoteFile : w(windows, directory, remoteFile);
			Kf packet = w((byte)3);
			packet.D(path, charset);
			bool writing = action == 4 || action == 5 || action == 14;
			if (version >= 5) {
				const int readData = 1, writeData = 2, appendData = 4, readAttributes = 0x80, writeAttributes = 0x100;
				int access = writing ? writeData | writeAttributes | (action == 5 ? appendData : 0) : readData | readAttributes;
				// Dispositions: 0 create new, 1 create or truncate, 2 open existing, 3 open or create.
				int disposition = !writing ? 2 : action == 4 && offset == 0 ? 1 : 3;
				int flags = disposition | (action == 5 ? 8 : 0) | (transferMode == 1 ? 0x10 : 0);
				packet.UA(access);
				packet.UA(flags);
				packet.UA(0);
				if (version >= 4) packet.UC(1);
			} else {
				const int read = 1, write = 2, append = 4, create = 8, truncate = 0x10, text = 0x40;
				int flags = !writing ? read : write | create | (action == 5 ? append : 0) | (action == 4 && offset == 0 ? truncate : 0);
				if (transferMode == 1 && version >= 4) flags |= text;
				packet.UA(flags);
				packet.UA(0);
				if (version >= 4) packet.UC(1);
			}
			return packet;
		}

		/// <summary>Files a reply (type, request id ...) in the list, in request id order.</summary>
		public static void Y(Kf reply, Joi replies) {
			if (reply.C(0) == 2 || reply.B() < 5) {
				replies.Add(reply);
				return;
			}
			int id = reply.w(1);
			int at = replies.Count;
			while (at > 0) {
				Kf before = (Kf)replies[at - 1];
				if (before.C(0) == 2 || before.B() < 5 || before.w(1) <= id) break;
				at--;
			}
			replies.Insert(at, reply);
		}

		/// <summary>A time (milliseconds since 1970) as text: in the given format (or the default one), local or UTC.</summary>
		public static string t(long millis, string format, string defaultFormat, bool utc) {
			DateTime time = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(millis);
			if (!utc) time = time.ToLocalTime();
			return time.ToString(format == null || format.Length == 0 ? defaultFormat : format, CultureInfo.InvariantCulture);
		}

		/// <summary>As t, in local time.</summary>
		public static string t(long millis, string format, string defaultFormat) {
			return t(millis, format, defaultFormat, false);
		}

		/// <summary>Whether the local and remote line endings differ (so ASCII mode converts).</summary>
		public static bool j(byte[] local, byte[] remote) {
			return !JqY.Qr(local, remote);
		}

		/// <summary>Writes downloaded data with the remote line endings replaced by the local ones.</summary>
		public static async Task H(JaJ output, byte[] data, byte[] remote, byte[] local) {
			output.Wr(Replace(data, data.Length, remote, local));
			await Task.FromResult(0);
		}

		/// <summary>count bytes of data to upload with the local line endings replaced by the remote ones.</summary>
		public static byte[] o(byte[] data, byte[] local, byte[] remote, int count) {
			return Replace(data, count, local, remote);
		}

		private static byte[] Replace(byte[] data, int count, byte[] from, byte[] to) {
			Jqz result = new Jqz(count + 16);
			int i = 0;
			while (i < count) {
				if (from.Length > 0 && i + from.Length <= count && Same(data, i, from)) {
					result.R(to);
					i += from.Length;
				} else {
					result.o(data[i]);
					i++;
				}
			}
			return result.H();
		}

		private static bool Same(byte[] data, int at, byte[] value) {
			for (int k = 0; k < value.Length; k++) {
				if (data[at + k] != value[k]) return false;
			}
			return true;
		}
	}
}
