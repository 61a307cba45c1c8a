namespace alviVia {
  /// <summary>
  /// Hands itself to a new Bdx along with the flag false each time UT is called.
  /// </summary>
  internal sealed class Bwe : exY {
    public Bwe(object value) : base(null, value) {}
    protected internal override exv UT() { return new Bdx(false, this); }

  }

  internal sealed class BwB {
    string headerText = "";
    byte[] body = new byte[0];

    Bhg context = Bhg.S();

    private System.Collections.Specialized.NameValueCollection headers = null;

    /// <summary>
    /// Reading happens inside the constructor, so S and C return the already captured header text
    /// and body.
    /// </summary>
    public BwB(Bhg httpContext) {
      context = httpContext;

      this.w();
    }

    public string S() {
      return headerText;
    }

    public byte[] C() {
      return body;
    }

    private void BuildHeaderText() {
      headerText = "";
      // Each header becomes one "key: value" line ending in CRLF; an empty collection leaves
      // headerText as "".
      string[] keys = headers.AllKeys;
      foreach (string key in keys)
      {
        headerText = headerText + key + ": " + headers.Get(key) + "\r\n";
      }
    }

    public void w() {
      Bhg current = context;
      if (current == null)
      {
        // A null context is reported as error 704 before any reading starts.
        throw new ewr(704, "There is not a current HTTP Context.");
      }

      try
      {
        BhM request = current.pU();

        headers = request.pe();

        System.IO.Stream input = request.pK();
        edB buffer = new edB();
        int read;
        byte[] chunk = new byte[4096];
        // Copies the request stream in 4096-byte chunks until Read returns 0.
        while ((read = input.Read(chunk, 0, chunk.Length)) > 0)
        {
          buffer.Ap(chunk, 0, read);
        }

        body = buffer.V();

        BuildHeaderText();
      }
      catch (System.Exception ex)
      {
        // Errors already of type ewr pass through; any other exception becomes error 703.
        if (ex is ewr)
        {
          throw (ewr)ex;
        }
        else 
        {
          throw new ewr(703, "System error: " + ewr.n(ex));
        }
      }

      // Only reached on success, after headerText has been built from the headers.
      headers = null;
    }
  }

  internal sealed class BwM {
    private bool IsWhitespace(byte value) {
      return (value == 10 || value == 13 || value == 32 || value == 9);
    }

    public string R = "";
    public byte[] W = null;

    public BwM(byte[] data) {
      // Leading CR, LF, space and tab bytes are skipped before the header text begins.
      int start = 0;
      while (start < data.Length && IsWhitespace(data[start]))
      {
        start++;
      }

      bool found = false;
      int end = start;
      // Stopping at end + 3 keeps all four compared indexes inside the array.
      while (!found && end + 3 < data.Length)
      {
        if (data[end] == 13 && data[end + 2] == 13 && data[end + 1] == 10 && data[end + 3] == 10)
        {
          found = true;
        }

        if (!found)
        {
          end++;
        }
      }

      if (!found)
      {
        // Without a CRLFCRLF separator, everything after the whitespace is header text and the
        // body is empty.
        end = data.Length;
        R = ewa.Bo(data, start, end);
        W = new byte[0];
        return;
      }

      R = ewa.Bo(data, start, end);
      // The body starts after the four separator bytes: for 20 bytes with the separator at 10, it
      // holds bytes 14 to 19.
      W = new byte[data.Length - end - 4];
      Bhu.k(data, end + 4, W, 0, W.Length);
    }
  }
}
