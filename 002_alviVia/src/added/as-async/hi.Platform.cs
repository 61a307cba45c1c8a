using System;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Text;
using System.Threading.Tasks;

namespace alviVia
{
    /// <summary>
    /// What the request path of the async HTTP client (hi) stands on besides its socket code: DoDataHandlingAsync
    /// (src/alviVia/hi.PlatformHttp.cs, its descriptive names joined to hi's) sends each request, and with the
    /// UsePlatformHTTPClient setting on, DoPlatformHttpMethod sends it through the platform's HttpWebRequest
    /// instead of hi's own connection: the same request head (gd), body (the post data, upload stream or
    /// attachment file), timeout, redirect and cookie settings, and the reply (status line, header block, body)
    /// kept where the socket path keeps it.
    /// </summary>
    internal partial class hi
    {
        /// <summary>Send requests through the platform's HTTP client (the UsePlatformHTTPClient setting).</summary>
        private bool usePlatformHttpClient;
        /// <summary>The timeout (seconds) times this is the platform client's timeout in milliseconds.</summary>
        private int timeoutMultiplier = 1000;
        /// <summary>The NTLM domain of the user (the engines set none).</summary>
        private string domain = "";
        /// <summary>Whether the platform client sends the credentials with the first request (no: it answers a challenge).</summary>
        private bool preAuthenticate;
        /// <summary>Whether a request without a body still reports a start and end of transfer (no).</summary>
        private bool sendNotifications;
        /// <summary>Whether the upload stream is closed once sent (no: it is the caller's, as on the socket path).</summary>
        private bool closeUploadStream;
        /// <summary>Where a copy of the body sent goes (none).</summary>
        private Stream dynamicHeaders;
        /// <summary>The most reply body bytes kept in memory (0: no limit).</summary>
        private long maxTransferBytes;
        /// <summary>The HTTP version asked for, and the status code of the last reply.</summary>
        private string requestedVersion = "1.1";
        private int replyStatus;
        private string redirectLocation;
        /// <summary>The body sent with the last request, the bytes sent and received of the current one.</summary>
        private byte[] uploadBody = new byte[0];
        private long bytesSent, bytesRead, totalBytes;
        /// <summary>Where the reply body goes: 1 memory, 2 the local file, 0 nowhere after a write failed.</summary>
        private int taStatus;
        private FileStream localFileStream;
        private Jqo lastError;
        /// <summary>The header block and body of the reply, as the platform client reads them.</summary>
        private readonly Bytes replyHeaderData = new Bytes();
        private readonly Bytes responseBody = new Bytes();

        /// <summary>Bytes gathered in order.</summary>
        private sealed class Bytes
        {
            private MemoryStream data = new MemoryStream();
            public void Reset() { data = new MemoryStream(); }
            public void Write(byte[] bytes) { data.Write(bytes, 0, bytes.Length); }
            public void Write(byte[] bytes, int offset, int count) { data.Write(bytes, offset, count); }
            public byte[] ToArray() { return data.ToArray(); }
        }

        /// <summary>Whether an asynchronous step of the platform client has completed (EndAsync sets it).</summary>
        private sealed class HttpResult
        {
            public volatile bool finished;
        }

        private static void EndAsync(IAsyncResult result)
        {
            ((HttpResult)result.AsyncState).finished = true;
        }

        /// <summary>Reads or sets UsePlatformHTTPClient; null for another setting.</summary>
        private string PlatformSetting(Jqu setting)
        {
            if (!setting.mQ("UsePlatformHTTPClient")) return null;
            if (setting.mx()) return usePlatformHttpClient.ToString();
            usePlatformHttpClient = setting.mh();
            return "";
        }

        // ---- the request ----

        /// <summary>The HTTP version the request is made with.</summary>
        private void SetProtocolVersion(string version)
        {
            requestedVersion = version;
        }

        private void Log(string message, string logType)
        {
            K(3, message, logType);
        }

        private void LogSetting(string message, string logType)
        {
            K(3, message, logType);
        }

        /// <summary>Whether TLS is the engine's own (it is on the socket path; the platform client uses the platform's).</summary>
        private bool UseInternalSecurityAPI()
        {
            return !usePlatformHttpClient;
        }

        private bool HasRedirectLocation()
        {
            return redirectLocation != null;
        }

        private void SetRedirectLocation(string value)
        {
            redirectLocation = value;
        }

        /// <summary>The TLS protocols asked for, as SecurityProtocolType bits (0: the engines set none, so the platform's own choice stands).</summary>
        private int GetSSLProtocol()
        {
            return 0;
        }

        /// <summary>The firewall settings (defaults when none were given).</summary>
        private hP Firewall()
        {
            return tE() ?? new hP();
        }

        /// <summary>The cookies of the list that match the request, for the platform client to send.</summary>
        private void GetCookies(HttpWebRequest request)
        {
            CookieContainer container = new CookieContainer();
            foreach (nsoftware.async.IPWorksEDI.HTTPCookie cookie in duc)
                if (cookie.Matches(request.RequestUri.Host, request.RequestUri.AbsolutePath))
                    container.Add(request.RequestUri, new Cookie(cookie.name, cookie.value));
            request.CookieContainer = container;
        }

        /// <summary>The body the method sends from memory (the post data; none for GET and HEAD).</summary>
        private Task<byte[]> GetUploadBodyAsync(string method)
        {
            bool sends = method != "GET" && method != "HEAD";
            return Task.FromResult(sends ? dtz : new byte[0]);
        }

        /// <summary>The request's header fields as the socket path would send them (gd), with or without the request line.</summary>
        private async Task<string> GetSentHeadersAsync(string method, bool withRequestLine)
        {
            string head = await gd(method).ConfigureAwait(false);
            if (withRequestLine) return head;
            int lineEnd = head.IndexOf("\r\n", StringComparison.Ordinal);
            return lineEnd < 0 ? "" : head.Substring(lineEnd + 2);
        }

        /// <summary>The stream an upload reads from (null when none is set).</summary>
        private Stream uploadStream
        {
            get { return ((Sz)this).v != null ? ((Sz)this).v.a : null; }
        }

        /// <summary>The post data gzip-compressed, when request compression is on (dum).</summary>
        private Task<Stream> GetDeflateStreamAsync()
        {
            MemoryStream packed = new MemoryStream();
            using (GZipStream gzip = new GZipStream(packed, CompressionMode.Compress, true))
                gzip.Write(dtz, 0, dtz.Length);
            packed.Position = 0;
            return Task.FromResult<Stream>(packed);
        }

        /// <summary>Aborts the request when the operation was interrupted (Interrupt), and throws the interruption.</summary>
        private void CheckInterrupt(HttpWebRequest request)
        {
            try
            {
                D();
            }
            catch (Jqo)
            {
                request.Abort();
                throw;
            }
        }

        private Task FireConnectedAsync(Jqo error)
        {
            return error == null ? A(0, "OK") : A(Math.Max(error.n(), 1), error.Message);
        }

        private Task FireDisconnectedAsync(Jqo error)
        {
            return error == null ? W(0, "OK") : W(Math.Max(error.n(), 1), error.Message);
        }

        /// <summary>Reports data sent (direction 0) or received (1) so far.</summary>
        private void NotifyTransfer(int direction, long count, byte[] data)
        {
            FireTransfer(direction, count, eph[direction].n(count), data);
        }

        private void FireTransfer(int direction, long count, byte[] buffer, int offset, int length)
        {
            NotifyTransfer(direction, count, JqY.S(buffer, offset, length));
        }

        // ---- the reply ----

        /// <summary>Keeps the status of the reply, for the request to report one of 400 and up as an error.</summary>
        private void SetErrorInformation(string version, int statusCode, string description)
        {
            replyStatus = statusCode;
        }

        /// <summary>The HTTP version of the reply (the platform client speaks 1.1).</summary>
        private string GetReplyVersion()
        {
            return "1.1";
        }

        /// <summary>A header field of the reply: reported, a cookie kept, the body's length noted for the transfer events.</summary>
        private void prepareTransferInfo(string name, string value)
        {
            FireHeader(name, value);
            if (JqY.KQ(name, "Set-Cookie")) Cookie(value);
            long length;
            if (JqY.KQ(name, "Content-Length") && long.TryParse(value, out length)) eph[1].x = length;
        }

        private void ResetTransferCounters()
        {
            bytesRead = totalBytes = 0;
        }

        /// <summary>Whether the reply body goes to a local file rather than memory.</summary>
        private bool HasDownloadStream()
        {
            return localFile.Length > 0;
        }

        /// <summary>The local file of the transfer (Sz.i, "" for none).</summary>
        private string localFile
        {
            get { return ((Sz)this).i ?? ""; }
        }

        private string GetLocalFilePath()
        {
            return localFile;
        }

        private void OpenLocalFile(string path)
        {
            try
            {
                localFileStream = new FileStream(path, FileMode.Create, FileAccess.Write);
            }
            catch (IOException e)
            {
                throw new Jqo(e, 151, "Cannot open the local file: " + Jqo.B(e));
            }
        }

        private Task WriteAsync(byte[] buffer, int offset, int count, byte[] unused)
        {
            try
            {
                if (localFileStream != null) localFileStream.Write(buffer, offset, count);
            }
            catch (IOException e)
            {
                throw new Jqo(e, 151, "Cannot write the local file: " + Jqo.B(e));
            }
            return Task.FromResult(0);
        }

        private void SetLastError(Jqo error)
        {
            lastError = error;
        }

        /// <summary>A download that could not be written stops: the partial file is closed and removed.</summary>
        private void AbortDownload(Jqo error)
        {
            if (localFileStream == null) return;
            string path = localFileStream.Name;
            localFileStream.Close();
            localFileStream = null;
            try { File.Delete(path); } catch (IOException) { }
        }

        private void CloseLocalFile()
        {
            if (localFileStream == null) return;
            localFileStream.Close();
            localFileStream = null;
        }

        // ---- the request methods by HTTP version ----

        /// <summary>HTTP/1.0 and 1.1: through the platform client, or over the engine's own connection.</summary>
        private async Task DoHttpMethodProtocol10(string method, bool writing)
        {
            replyStatus = 0;
            lastError = null;
            if (usePlatformHttpClient)
            {
                replyHeaderData.Reset();
                responseBody.Reset();
                await DoPlatformHttpMethod(method, writing).ConfigureAwait(false);
                replyHeaders = Encoding.GetEncoding(28591).GetString(replyHeaderData.ToArray());
                dul = new Joi();
                Ya.S(dul, replyHeaders);
                replyBody = new MemoryStream();
                byte[] body = responseBody.ToArray();
                replyBody.Write(body, 0, body.Length);
                if (lastError != null) throw lastError;
                return;
            }
            await Send(method, writing).ConfigureAwait(false);
            replyStatus = await Receive(method == "HEAD").ConfigureAwait(false);
        }

        private Task DoHttpMethodV20(string method, bool writing)
        {
            throw new Jqo(202, "HTTP/2 is not supported.");
        }

        private Task DoHttpMethodV30(string method, bool writing)
        {
            throw new Jqo(202, "HTTP/3 is not supported.");
        }
    }
}
