using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace alviVia
{
    /// <summary>
    /// Static runtime helpers of the sync engine: dictionary access, waiting and signalling on a
    /// lock object, moving files, array copy, sockets' peers and text readers over engine streams.
    /// </summary>
    internal static class ewz
    {
        // ---- dictionaries ----

        /// <summary>Stores value under key (replacing any value there).</summary>
        public static void Y(IDictionary map, object key, object value)
        {
            map[key] = value;
        }

        /// <summary>The value under key, or null.</summary>
        public static object g(IDictionary map, object key)
        {
            return map[key];
        }

        /// <summary>The number of entries.</summary>
        public static int R(IDictionary map)
        {
            return map.Count;
        }

        /// <summary>An enumerator over the keys.</summary>
        public static IEnumerator j(IDictionary map)
        {
            return map.Keys.GetEnumerator();
        }

        // ---- threads ----

        /// <summary>Waits on lockObject until signalled (w) or millis have passed.</summary>
        public static void F(object lockObject, int millis)
        {
            lock (lockObject)
            {
                Monitor.Wait(lockObject, millis);
            }
        }

        /// <summary>Wakes every thread waiting on lockObject.</summary>
        public static void w(object lockObject)
        {
            lock (lockObject)
            {
                Monitor.PulseAll(lockObject);
            }
        }

        /// <summary>The thread that runs the caller.</summary>
        public static Thread M()
        {
            return Thread.CurrentThread;
        }

        // ---- files ----

        /// <summary>Moves (renames) source to target; true on success.</summary>
        public static bool i(Bhq source, Bhq target)
        {
            return a(source.hI(), target.hI());
        }

        /// <summary>Moves (renames) the file at source to target; true on success.</summary>
        public static bool a(string source, string target)
        {
            try
            {
                if (Directory.Exists(source)) Directory.Move(source, target);
                else File.Move(source, target);
                return true;
            }
            catch (IOException)
            {
                return false;
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }
        }

        // ---- arrays and streams ----

        /// <summary>Copies length bytes of source from sourceIndex into target at targetIndex.</summary>
        public static void X(byte[] source, int sourceIndex, byte[] target, int targetIndex, int length)
        {
            Buffer.BlockCopy(source, sourceIndex, target, targetIndex, length);
        }

        /// <summary>A reader of the stream's text in the named charset (UTF-8 when none is named).</summary>
        public static TextReader k(BSi stream, string charset)
        {
            Encoding encoding = string.IsNullOrEmpty(charset) ? new UTF8Encoding(false) : Encoding.GetEncoding(charset);
            return new StreamReader((Stream)stream, encoding);
        }

        // ---- sockets ----

        /// <summary>The address of the socket's peer.</summary>
        public static string C(Socket socket)
        {
            IPEndPoint peer = socket.RemoteEndPoint as IPEndPoint;
            return peer == null ? "" : peer.Address.ToString();
        }

        /// <summary>The port of the socket's peer.</summary>
        public static int a(Socket socket)
        {
            IPEndPoint peer = socket.RemoteEndPoint as IPEndPoint;
            return peer == null ? 0 : peer.Port;
        }
    }
}
