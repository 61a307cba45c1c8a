using System;


namespace alviVia {
  /// <summary>
  /// Log message handler. It logs the
  /// message to the appropriate file
  /// </summary>
  class Bdq : eaC {
    public static string a() {
      return edz.o("");
    }
    public static string o() {
      return edz.o("");
    }
      public static string P(string s) {
          if (s == null || s.Trim().Length == 0)
          {
              return o();
          }
          return edz.o(s);
      }

    private string logName = "";
    private string logDir = "";
    private string temp = "";
    private bool debug = false;
    private string qualifier = "%Timestamp%";
    private bool purgeOld = false;
    private Bdo _callback = null;
    private bool _suppressExceptions = false;

    public Bdq(Bdo c) {
      _callback = c;
    }

      /// <summary>
      /// Clear the file name so no logging would take place
      /// </summary>
      public void w() {
      logName = "";
    }

    /// <summary>
    /// Check if log file is created
    /// </summary>
    /// <returns> True if log file is created</returns>
    public bool n() {
      return !logName.Equals("");
    }

    /// <summary>
    /// Determine if log files should be written to disk.
    /// </summary>
    public bool S() {
      return temp.Length == 0;
    }

    /// <summary>
    /// Determines if exceptions should be reported.
    /// </summary>
    public bool B() {
      return _suppressExceptions;
    }

    /// <summary>
    /// Sets whether exceptions get reported or not.
    /// </summary>
    public void u(bool s) {
      _suppressExceptions = s;
    }

    /// <summary>
    /// Gets the created file name
    /// </summary>
    /// <returns> Created log file name</returns>
    public string Y() {
      return logName;
    }

    /// <summary>
    /// Gets the log directory.
    /// </summary>
    public string R() {
      if (n()) {
        return logDir;
      }
      return temp;
    }

    /// <summary>
    /// Sets the log directory.
    /// </summary>
    public void n(string q) {
      logDir = q;
    }

    /// <summary>
    /// Gets the log directory pattern.
    /// </summary>
    public string k() {
      return temp;
    }

    /// <summary>
    /// Sets the log directory pattern.
    /// </summary>
    public void o(string s) {
      temp = s;
    }

    /// <summary>
    /// Gets the log file name pattern.
    /// </summary>
    public string u() {
      return qualifier;
    }

    /// <summary>
    /// Sets the log file name pattern.
    /// </summary>
    public void X(string q) {
      qualifier = q;
    }

    /// <summary>
    /// Returns true if logger should delete existing log files.
    /// </summary>
    public bool E() {
      return purgeOld;
    }

    /// <summary>
    /// Set if the logger should delete existing log files.
    /// </summary>
    public void g(bool b) {
      purgeOld = b;
    }

    public void n(string suffix, string text) {
      if (text == null || text.Length == 0)
        return;
      byte[] b = ewa.BU(text);
      writeLog(suffix, b, 0, b.Length);
      callbackData(suffix, b, 0, b.Length, true);
    }

    public void i(string s, byte[] x) {
      n(s, x, 0, x.Length);
    }

    public void n(string suffix, byte[] b, int offset, int length) {
      if (b == null || offset >= b.Length || length <= 0) {
        return;
      }
      length = Math.Min(b.Length - offset, length);
      if (length <= 0) {
        return;
      }
      writeLog(suffix, b, offset, length);
      callbackData(suffix, b, offset, length, false);
    }

    /// <summary>
    /// Creates the log directory and a unique log file name.
    /// </summary>
    public void L() {
      logDir = expandName(_callback, temp);
      String dir = logDir;
      try {
        dir = new Bhq(dir).hI();

        if (!dir.EndsWith("" + Bhq.hU(), StringComparison.Ordinal)) {
          dir = dir + Bhq.hU();
        }

        Bhq dirobj = new Bhq(dir);
        dirobj.hT();
      }
      catch (Exception exdir) {
        if (_suppressExceptions) {
          return;
        }
        String s = "Cannot create log directory \"" + dir + "\": " + ewr.n(exdir);
        throw new ewr(701, s);
      }

      String fname = qualifier;
      if (fname == null || fname.Length <= 0) {
        fname = "%Timestamp%";
      }
      fname = dir + expandName(_callback, fname);

      lock (lockobj) {
        Bhq logobj = new Bhq(fname + ".log");
        try {
          if (logobj.pp() || !logobj.hK()) {
            //Need to generate a new unique log file (timestamps not granular enough).
            int x = 2;
            bool success = false;
            while (x <= 2000) {
              logobj = new Bhq(fname + "-" + x + ".log");
              if (!logobj.pp() && logobj.hK()) {
                success = true;
                break;
              }
              x++;
            }

            if (!success) {
              if (_suppressExceptions) {
                return;
              }
              String s = "Cannot create log file in directory \"" + dir + "\": access denied or too many duplicate logs detected.";
              throw new ewr(701, s);
            }
            fname = fname + "-" + x;
          }
        }
        catch (Exception exfile) {
          if (_suppressExceptions) {
            return;
          }
          String s = "Cannot create log file in directory \"" + dir + "\": " + ewr.n(exfile);
          throw new ewr(701, s);
        }
      }

      logName = fname;

      if (purgeOld) {
        try {
          Bhq fileobj = new Bhq(logName + ".log");
          fileobj.ph();
        }
        catch (Exception) {
        }
      }
    }

    /// <summary>
    /// Generate a unique temp filename
    /// </summary>
    /// <returns></returns>
    public string a(string suffix) {
      if (logName.Equals("")) {
        lock (tmplocker) {
          string n = a();
          string fn = "";
          if (n.Equals(curTempName)) {
            tmpIncr++;
            fn = n + tmpIncr;
          }
          else {
            curTempName = n;
            tmpIncr = 0;
            fn = n;
          }
          return System.IO.Path.Combine(System.IO.Path.GetTempPath(), fn + suffix);
        }
      }
      else {
        return logName + suffix;
      }
    }

    private string expandName(Bdo prts, string fname) {
      if (fname == null || fname.Length <= 1)
        return fname;

      BSL buff = new BSL();
      BSL bEscBuff = new BSL();

      //convert the special character
      bool inEscape = false;
      char[] cs = fname.ToCharArray();
      foreach (char c in cs) {
        if (inEscape) {
          if (c == '%') {
            inEscape = false;
            String s = bEscBuff.n();
            bEscBuff.j(0);
            if (ewa.UT(s, "Timestamp")) {
              buff.fx(a());
            }
            else if (ewa.UT(s, "Date")) {
              buff.fx(edz.o("yyyy-MM-dd"));
            }
            else if (s.ToLower(System.Globalization.CultureInfo.InvariantCulture).StartsWith("date:", StringComparison.Ordinal)) {
              string fm = ewa.UM(s,5);
              buff.fx(edz.o(fm));
            }
            else if (!prts.II(buff, s)) {
              buff.fx("%" + s);
              inEscape = true;
            }
          }
          else {
            bEscBuff.fx(c);
          }
        }
        else if (c == '%') {
          inEscape = true;
        }
        else {
          buff.fx(c);
        }
      }

      if (inEscape) //last char
        buff.fx('%');

      if (bEscBuff.X() > 0) {
        buff.fx(bEscBuff.n());
      }
      return buff.n();
    }

    private string toDataType(String s) {
      if (s[0] == '.')
        return ewa.UM(s,1).ToUpper(System.Globalization.CultureInfo.InvariantCulture);
      return s.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Physically write the file to the system.
    /// </summary>
    /// <param name="name">file name suffix</param>
    /// <param name="b"></param>
    /// <param name="offset"></param>
    /// <param name="length"></param>
    private void writeLog(string name, byte[] b, int offset, int length) {
      if (logName.Length == 0) {
        return;
      }

      BSC f = null;
      try {
        f = new BSC(logName + name, true);
        f.WQ(b, offset, length);
      }
      catch (Exception exc) {
        if (_suppressExceptions) {
          return;
        }
        string s = "Unable to write log file " + logName + ": " + ewr.n(exc);
        throw new ewr(701, s);
      }
      finally {
        if (f != null) {
          try {
            f.vQ();
          }
          catch (Exception) {
          }
        }
      }
    }

    private void callbackData(string name, byte[] b, int offset, int length, bool bTrim) {
      if (this._callback != null) {

        if (bTrim) {
          //Trim off newlines
          while (length >= 2) {
            if (b[offset] == ewY.U[0] && b[offset + 1] == ewY.U[1]) {
              //CRLF at the beginning
              offset += 2;
              length -= 2;
            }
            else if (b[offset + length - 2] == ewY.U[0] && b[offset + length - 1] == ewY.U[1]) {
              //CRLF at the ending
              length -= 2;
            }
            else {
              //No more CRLF
              break;
            }
          }

          if (length <= 0)
            return;
        }


        if (offset == 0 && length == b.Length) {
          this._callback.Iy(this.toDataType(name), b);
        }
        else {
          byte[] bCur = new byte[length];
          Bhu.k(b, offset, bCur, 0, length);
          this._callback.Iy(this.toDataType(name), bCur);
        }

      }
    }

    /*
     * Write the file out to disk.
     */
    public void WA(string name, byte[] b, int offset, int length) {
      n(".dat" + name, b, offset, length);
    }

    public void WW(string name, byte[] b, int offset, int length) {
      n(name, b, offset, length);
    }

    /// <summary>
    /// Returns the flag to determine whether debugging should be on or off.
    /// </summary>
    public bool rO() {
      return debug;
    }

    /// <summary>
    /// Sets the flag to determine whether debugging should be on or off.
    /// </summary>
    public void V(bool f) {
      debug = f;
    }

    /// <summary>
    /// Returns the debugging level.
    /// </summary>
    public int rv() {
      return 0;
    }

    public void Wf(int pri, string lvl, string a) {
      return;
    }

    private static object lockobj = new object();
    private static object tmplocker = new object();
    private static string curTempName = "";
    private static int tmpIncr = 0;
  }
}
