using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace alviVia {
	/// <summary>
	/// Static helpers of the async engine (twin of the sync family's ewz): table access, waits and
	/// signals on a lock object, file moves, array copies and socket peer details.
	/// </summary>
	internal static partial class Jq {
		// ----- tables -----

		/// <summary>Stores value under key (replacing any value there).</summary>
		public static void l(IDictionary table, object key, object value) {
			table[key] = value;
		}

		/// <summary>The value under key, or null.</summary>
		public static object O(IDictionary table, object key) {
			return table[key];
		}

		/// <summary>The value under key, or the default.</summary>
		public static V f<K, V>(IDictionary<K, V> table, K key) {
			V value;
			return table.TryGetValue(key, out value) ? value : default(V);
		}

		/// <summary>The table's keys, to walk with MoveNext/Current.</summary>
		public static IEnumerator J(IDictionary table) {
			return new ArrayList(table.Keys).GetEnumerator();
		}

		/// <summary>Number of entries.</summary>
		public static int h(IDictionary table) {
			return table.Count;
		}

		// ----- waits -----

		/// <summary>Waits on lockObject for at most milliseconds, or until r(lockObject) signals it.</summary>
		public static Task I(object lockObject, int milliseconds) {
			lock (lockObject) {
				Monitor.Wait(lockObject, milliseconds);
			}
			return Task.FromResult(0);
		}

		/// <summary>Wakes every thread waiting in I on lockObject.</summary>
		public static void r(object lockObject) {
			if (lockObject == null) return;
			lock (lockObject) {
				Monitor.PulseAll(lockObject);
			}
		}

		/// <summary>The calling thread.</summary>
		public static Thread Y() {
			return Thread.CurrentThread;
		}

		// ----- files and arrays -----

		/// <summary>Moves the file source to target; false when it could not.</summary>
		public static bool h(Jox source, Jox target) {
			return source.D(target);
		}

		/// <summary>Moves the file at source to target; false when it could not.</summary>
		public static bool r(string source, string target) {
			return new Jox(source).D(new Jox(target));
		}

		/// <summary>Copies count bytes from source at sourceOffset to target at targetOffset.</summary>
		public static void W(byte[] source, int sourceOffset, byte[] target, int targetOffset, int count) {
			Buffer.BlockCopy(source, sourceOffset, target, targetOffset, count);
		}

		/// <summary>A text reader over the stream in the named charset (the engine's single-byte encoding when none is named).</summary>
		public static TextReader d(JaJ stream, string charset) {
			Encoding encoding = string.IsNullOrEmpty(charset) ? JqY.F() : Encoding.GetEncoding(charset);
			return new StreamReader((Stream)stream, encoding);
		}

		// ----- network -----

		/// <summary>The peer's IP address as text.</summary>
		public static string cc(Socket socket) {
			return ((IPEndPoint)socket.RemoteEndPoint).Address.ToString();
		}

		/// <summary>The peer's port.</summary>
		public static int cb(Socket socket) {
			return ((IPEndPoint)socket.RemoteEndPoint).Port;
		}

		/// <summary>This machine's host name.</summary>
		public static string R() {
			return Dns.GetHostName();
		}
	}
}
