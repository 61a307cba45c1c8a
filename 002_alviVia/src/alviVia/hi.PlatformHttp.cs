/*
 * Sends one HTTP request through the framework's HttpWebRequest and reads its reply, and picks
 * which protocol routine handles a request according to the configured version string.
 * DoPlatformHttpMethod first sets up the request: TLS flags, URI, credentials, headers copied from
 * generated header text, and proxy. When writing, it then uploads an optional byte prefix followed
 * by a source stream. Next it waits for the response, records the status line and reply headers,
 * and streams the body either into responseBody or to a download target. Each Begin call is
 * polled: CheckInterrupt runs and bT is awaited until the shared HttpResult's finished flag
 * becomes true, and that flag must be cleared between the upload and response phases.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
namespace alviVia{
  internal partial class hi : Sz {

    private async Task DoPlatformHttpMethod(String httpmethod, bool writing) {
      int iRemoteTimeout;
      iRemoteTimeout = this.k() * this.timeoutMultiplier;

      // Only protocol bits that are both present in requestedProtocol and defined by the runtime's
      // SecurityProtocolType are copied. For example, a request of 3072|768 on a runtime that
      // defines both yields 3840.
      int sslProtocol = 0;
      int requestedProtocol = GetSSLProtocol();
      
      if(((requestedProtocol & (int)SecurityProtocolType.Ssl3) == (int)SecurityProtocolType.Ssl3)) {
        sslProtocol |= (int)SecurityProtocolType.Ssl3;
      }
      if((requestedProtocol & (int)SecurityProtocolType.Tls) == (int)SecurityProtocolType.Tls) {
        sslProtocol |= (int)SecurityProtocolType.Tls;
      }
      // The IsDefined guard means a runtime whose enum lacks this member skips the bit rather than
      // assigning an undefined flag.
      if(Enum.IsDefined(typeof(SecurityProtocolType),768))     // TLS 1.1
	    {
        if((requestedProtocol & 768) == 768) {
          sslProtocol |= 768;
	      }
	    }
      if(Enum.IsDefined(typeof(SecurityProtocolType),3072))    // TLS 1.2
	    {
        if((requestedProtocol & 3072) == 3072) {
          sslProtocol |= 3072;
	      }
      }
      
      // When no bit matched, the process-wide ServicePointManager setting is left as it was. Any
      // assignment here also affects every later request in the process.
      if(sslProtocol != 0) {
        System.Net.ServicePointManager.SecurityProtocol = (SecurityProtocolType)sslProtocol;
      }

      String uri = this.D + "://" + this.H + ":" + this.dtw.ToString() + this.dsp;
      HttpWebRequest request = (HttpWebRequest)WebRequest.Create(new Uri(uri));
      request.Method = httpmethod;
      
      // autoCreds ends up true only when no user is set and authScheme is not 2, 4 or 5. That lets
      // a generated Authorization header pass through the header loop below.
      bool autoCreds = false;

      if((this.authScheme == 2)) {
        request.Headers["Authorization"] = y;
      }
      
      if(((this.user == null || this.user.Length == 0)) && ((this.authScheme == 4) || (this.authScheme == 5))) {
          request.Credentials = CredentialCache.DefaultCredentials;
      } else if((this.user != null) && (this.user.Length > 0)) {
          request.Credentials = new NetworkCredential(this.user, this.password, this.domain);
      } else if((this.authScheme == 2)) {
        // do nothing, since we're handling it by sending authorization header manually
      } else {
        autoCreds = true;
      }
      
      request.AllowAutoRedirect = this.followRedirects != 0;
      request.SendChunked = this.dsk;
      request.KeepAlive = this.dsh;
      request.PreAuthenticate = this.preAuthenticate;
      if(this.dsj)
        request.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
      request.Timeout = (iRemoteTimeout == 0 ? -1 : iRemoteTimeout);
      request.ReadWriteTimeout = (iRemoteTimeout == 0 ? -1 : iRemoteTimeout);
      
      GetCookies(request);

      if(this.z != null && this.z.Length > 0){
        request.ContentType = this.z;
      }

      // Allow Streaming
      request.AllowWriteStreamBuffering = false;
      uploadBody = await GetUploadBodyAsync(httpmethod);

      Joi sentHeaders = new Joi();
      String sentHeaderText = await GetSentHeadersAsync(httpmethod, false);
      Ya.S(sentHeaders, sentHeaderText);
      bool tunneling = false;
      foreach(Object header1 in sentHeaders){
        hw hd = (hw)header1;
        String hdName = hd.n();
        switch(hdName) {
          case "Authorization":
            if(!autoCreds) {
              continue;
            }
            break;
          case "Connection":
          case "Host":
          case "Proxy-Authorization":
          case "Transfer-Encoding":
            continue;
          case "Accept":
            request.Accept = hd.i();
            continue;
          case "Content-Type":
            request.ContentType = hd.i();
            continue;
          case "Content-Length":
            request.ContentLength = long.Parse(hd.i());
            continue;
          case "If-Modified-Since":
            request.IfModifiedSince = DateTime.Parse(hd.i());
            continue;
          case "Referer":
            request.Referer = hd.i();
            continue;
          case "User-Agent":
            request.UserAgent = hd.i();
            continue;
          case "Date":
            request.Date = DateTime.Parse(hd.i());
            continue;
        }
        request.Headers[hd.n()] = hd.i();
      }

      // When Firewall().E() is true the default proxy is used. Otherwise Firewall().k() values 1,
      // 4 and 5 build a proxy from w() and n(), with explicit credentials only when X() is
      // non-empty. Values other than 0 throw code 118. tunneling records that a proxy was chosen.
      if(this.Firewall().E()) {
        request.Proxy = WebProxy.GetDefaultProxy();
        tunneling = true;
      } else {
        switch(this.Firewall().k()){
          case 0: break;
          case 1:
          case 4:
          case 5:
            request.Proxy = new WebProxy(this.Firewall().w(), this.Firewall().n());
            tunneling = true;
            if((this.Firewall().X() != null) && (this.Firewall().X().Length > 0)) request.Proxy.Credentials = new NetworkCredential(this.Firewall().X(), this.Firewall().L());
            else request.Proxy.Credentials = CredentialCache.DefaultCredentials;
            break;
          default:
            throw new Jqo(118, "Only HTTP/NTLM/NEGOTIATE firewall tunnels are support with platform client.");
        }
      }

      // The dug proxy settings apply only when the firewall branch picked no proxy. An empty q()
      // leaves the request's own default proxy in place.
      if(!tunneling){
        if(this.dug.E()) request.Proxy = WebProxy.GetDefaultProxy();
        else if(!string.IsNullOrEmpty(this.dug.q())) {
          request.Proxy = new WebProxy(this.dug.q(), this.dug.n());
          if(!string.IsNullOrEmpty(this.dug.X())) request.Proxy.Credentials = new NetworkCredential(this.dug.X(), this.dug.Y()); else request.Proxy.Credentials = CredentialCache.DefaultCredentials;
        }
      }
      
      // EndAsync receives hr as the async state. Each wait loop exits only once hr.finished is
      // true, calling CheckInterrupt on every pass.
      IAsyncResult iar = null;
      AsyncCallback cb = new AsyncCallback(EndAsync);
      HttpResult hr = new HttpResult();
      if(writing) {
        Stream o = null;
        try{
          iar = request.BeginGetRequestStream(cb, hr);
          while (!hr.finished) {
            CheckInterrupt(request);
            await bT();
          }
          
          // On success the connected event fires here for uploads. A WebException is reported to
          // FireConnectedAsync and rethrown as code 151.
          o = request.EndGetRequestStream(iar);
          await FireConnectedAsync(null);
        } catch(WebException e) {
          Jqo ex = new Jqo(e, 151, "Cannot get HTTP request stream: " + Jqo.B(e));
          await FireConnectedAsync(ex);
          throw ex;
        }
        // Disposing o ends the request body before BeginGetResponse is called.
        using(o){
          Stream src = null;
          bool closeSrc = false;
          String caption = "";
          // When dum.D() is true the deflate stream replaces the upload source. In that case the
          // dtz prefix is not sent, bytesSent and eph[0].x are not reset, and no start event
          // fires.
          if(this.dum.D()) {
            src = await GetDeflateStreamAsync();
            closeSrc = true;
            caption = "DeflateStream";
          } else {
            src = this.uploadStream;
            closeSrc = this.closeUploadStream;
            caption = "UploadStream";
            // A file named by epc is opened only when no uploadStream is set.
            if(src == null && this.epc != null && epc.Length > 0){ 
              try{
                src = new FileStream(epc, FileMode.Open, FileAccess.Read);
                caption = "AttachedFile";
                closeSrc = true;
              } catch(IOException ie) {
                throw new Jqo(ie, 151, "Cannot open AttachedFile: " + Jqo.B(ie));
              }
            }
            // eph[0].x holds the expected byte total. For example, a 100-byte dtz and a 5000-byte
            // source give 5100.
            this.bytesSent = 0;
            this.eph[0].x = 0;
            if(dtz != null) this.eph[0].x += dtz.Length;
            if(src != null) this.eph[0].x += src.Length;
            if((this.eph[0].x > 0) || this.sendNotifications) {
              FireStartTransfer(0);
            }

            // dtz is written in slices of at most 4096 bytes. 10000 bytes go out as 4096, 4096 and
            // 1808, after which xfer is 0 and the loop stops. Each slice is mirrored to
            // dynamicHeaders and reported.
            if(dtz != null){
              try {
                int left = dtz.Length;
                int i = 0;
                int xfer = Math.Min(left, 4096);
                while(xfer > 0) {
                  CheckInterrupt(request);
                  o.Write(dtz, i, xfer);
                  if(dynamicHeaders != null){
                    dynamicHeaders.Write(dtz, i, xfer);
                  }
                  this.bytesSent += xfer;
                  NotifyTransfer(0, this.bytesSent, dtz);
                  left -= xfer;
                  i += xfer;
                  xfer = Math.Min(left, 4096);
                }
              } catch(IOException e) {
                throw new Jqo(e, 151, "Cannot upload data: " + Jqo.B(e));
              }
            }
          }

          // src is copied in reads of up to 4096 bytes until Read returns 0. The finally block
          // closes it only when it was opened here or closeUploadStream is set.
          if(src != null) {
            try {
              try {
                int n = 0;
                byte[] buffer = new byte[4096];
                while ((n = src.Read(buffer, 0, buffer.Length)) > 0) {
                  CheckInterrupt(request);
                  o.Write(buffer, 0, n);
                  if(dynamicHeaders != null){
                    dynamicHeaders.Write(buffer, 0, n);
                  }
                  this.bytesSent += n;
                  FireTransfer(0, this.bytesSent, buffer, 0, n);
                }
              } catch(IOException e) {
                throw new Jqo(e, 151, "Cannot upload " + caption + ": " + Jqo.B(e));
              }
            } finally {
              if(closeSrc) src.Close();
            }
          }
          if(this.eph[0].x > 0 || sendNotifications)
            FireEndTransfer(0);
        }
      } else {
        // With no body, the start/end pair fires only when notifications are forced.
        if(sendNotifications) {
          FireStartTransfer(0);
          FireEndTransfer(0);
        }
      }
      
      int statusCode = 0;
      String statusDesc = "";
      // hr is reused, so after an upload the flag would still be true. Without this reset the wait
      // loop would exit at once.
      hr.finished = false;

      HttpWebResponse response = null;
      Jqo ex5 = null;
      try {
        iar = request.BeginGetResponse(cb, hr);
        while (!hr.finished) {
          CheckInterrupt(request);
          await bT();
        }
        response = (HttpWebResponse)request.EndGetResponse(iar);
      } catch(WebException e) {
        if(e.Response != null) {
          response = (HttpWebResponse)e.Response;
        } else {
          ex5 = new Jqo(e, 151, "Cannot retrieve HTTP response: " + Jqo.B(e));
        }
      } catch(Jqo ie){
        ex5 = ie;
      } catch(Exception ex) {
        ex5 = new Jqo(ex, 151, "Cannot retrieve HTTP response: " + Jqo.B(ex));
      }
      // Non-upload requests report connection here, passing any error, before it is thrown.
      if(!writing) {
        await FireConnectedAsync(ex5);
      }

      if(ex5 != null) throw ex5;
      using(response) {
        statusCode = (int)response.StatusCode;
        statusDesc = response.StatusDescription;
        SetErrorInformation(GetReplyVersion(), statusCode, statusDesc);
        this.statusLine = "HTTP/" + GetReplyVersion() + " " + statusCode.ToString() + " " + statusDesc;
        // Each reply header value becomes its own "Name: value\r\n" line, so a header with two
        // values produces two lines.
        sentHeaders.Clear();
        this.replyHeaderData.Reset();

        foreach(String headerName in response.Headers.Keys) {
          String[] headerValues = response.Headers.GetValues(headerName);
          foreach(String headerValue in headerValues) {
            String header = headerName + ": " + headerValue + "\r\n";
            replyHeaderData.Write(bit.k(header));
            prepareTransferInfo(headerName, headerValue);
          }
        }

        try {
          try {
            using(Stream respStream = response.GetResponseStream()) {
              ResetTransferCounters();
              responseBody.Reset();
              // taStatus 2 sends the body to the download target, opening localFile when one is
              // named. taStatus 1 keeps it in responseBody.
              if(HasDownloadStream()) {
                taStatus = 2;
                if(this.localFile != null && this.localFile.Length > 0) {
                  OpenLocalFile(GetLocalFilePath());
                }
              } else {
                taStatus = 1;
              }
              int n = 0;
              byte[] buffer = new byte[4096];
              FireStartTransfer(1);
              while ((n = respStream.Read(buffer, 0, buffer.Length)) > 0) {
                CheckInterrupt(request);
                this.bytesRead += n; 
                this.totalBytes += n;
                if(taStatus == 1) {
                  if(maxTransferBytes > 0) {
                    // bytesRead already includes this chunk. With maxTransferBytes 10000, a
                    // previous total of 8192 and n of 4096, n becomes min(4096, 1808) = 1808. Once
                    // the limit is passed n is not positive, so nothing is stored, but the loop
                    // keeps reading to the end of the stream.
                    n = Math.Min(n, (int)(maxTransferBytes - (bytesRead - n)));
                  }
                  if(n > 0) {
                    responseBody.Write(buffer, 0, n);
                  }
                  NotifyTransfer(1, bytesRead, JqY.S(buffer, 0, n));
                }
                else if (taStatus == 2) {
                  try {
                    await WriteAsync(buffer, 0, n, JY.bil);
                    NotifyTransfer(1, bytesRead, JY.bil);
                  }
                  catch(Jqo ie) {
                    // After a write failure, taStatus 0 means later chunks are still counted but
                    // neither stored nor written.
                    taStatus = 0;
                    SetLastError(ie);
                    AbortDownload(ie);
                  }
                }
              }
              FireEndTransfer(1);
            }
            await FireDisconnectedAsync(null);
          } catch(Exception ex7) {
            // Any failure while reading becomes code 163 and is reported to the disconnected
            // event. The finally block closes the local file on both paths.
            Jqo ex9 = new Jqo(ex7, 163, "HTTP protocol error. Cannot read reply: " + Jqo.B(ex7));
            await FireDisconnectedAsync(ex9);
            throw ex9;
          }
        } finally {
          CloseLocalFile();
        }
      }
    }

    /// <summary>
    /// The version string T selects the routine: "2.0" and "3.0" have their own methods, and any
    /// other value goes to DoHttpMethodProtocol10. The redirect location is reset to empty only
    /// when none is already recorded, and the logged internal-security flag is always true for
    /// "3.0".
    /// </summary>
    internal async Task DoDataHandlingAsync(String httpmethod, bool writing) {
      SetProtocolVersion(this.T);
      Log("HTTP Method: " + httpmethod, "Info");
      Log("HTTP Version: " + this.T, "Info");
      this.requestedVersion = this.T;
      if(!HasRedirectLocation()) SetRedirectLocation("");
      LogSetting("UsePlatformHTTPClient: " + this.usePlatformHttpClient.ToString(), "Info");
      LogSetting("UseInternalSecurityAPI: " + (this.T.Equals("3.0") || UseInternalSecurityAPI()).ToString(), "Info");
      if(this.T.Equals("2.0")) {
        await DoHttpMethodV20(httpmethod, writing);
      } else if (this.T.Equals("3.0")) {
        await DoHttpMethodV30(httpmethod, writing);
      } else {
        await DoHttpMethodProtocol10(httpmethod, writing);
      }
    }

  }
}
