/*
 * Expands ranges written as "min:max" into every value between the two ends. Each position counts
 * like an odometer digit within its own character class.
 */
namespace alviVia {
  using System;

  internal sealed class Jxi : Jqr {
    public static bool lA(string str) {
      // A colon at index 0 does not count as a range.
      return (str.IndexOf(':') > 0);
    }

    /// <summary>
    /// Bumps buf[i] by one unless it has already reached ch0, and reports whether it moved.
    /// </summary>
    public static bool S(char[] buf, int i, char ch0) {
      if (buf[i] >= ch0) {
        return false;
      }
      buf[i] = (char)(buf[i] + 1);
      return true;
    }

    public static char lW(char ch) {
      if (ch >= 'A' && ch <= 'Z') {
        return 'Z';
      }
      if (ch >= 'a' && ch <= 'z') {
        return 'z';
      }
      if (ch >= '0' && ch <= '9') {
        return '9';
      }
      return ch;
    }

    public static char lQ(char ch) {
      if (ch >= 'A' && ch <= 'Z') {
        return 'A';
      }
      if (ch >= 'a' && ch <= 'z') {
        return 'a';
      }
      if (ch >= '0' && ch <= '9') {
        return '0';
      }
      return ch;
    }

    /// <summary>
    /// Parse a range of values like AAA:DDD and add the
    /// values generated from it to vect.
    /// </summary>
    public static void Y(string tempRange, Joi vect) {
      int iColon = tempRange.IndexOf(':');
      string min = JqY.UO(tempRange, 0, iColon);
      string max = JqY.KW(tempRange, iColon + 1);

      if (min.Length != max.Length) {
        return;
      }

      char[] bufMin = min.ToCharArray();
      char[] bufMax = max.ToCharArray();
      char[] bufType = new char[bufMin.Length];

      int i;
      for (i = 0; i < bufType.Length; i++) {
        bufType[i] = bufMin[i];
      }

      vect.Add(min);

      // Works from the last position to the first. A position runs to the top of its class, or to
      // the max character when the position before it already equals max or when it is the first
      // position. Example: "A1:B2" gives A1 to A9, then B0, B1 and B2.
      for (i = bufType.Length - 1; i >= 0; i--) {
        char _c0 = lW(bufType[i]);
        if ((i > 0 && bufType[i - 1] == bufMax[i - 1]) || i == 0) {
          _c0 = bufMax[i];
        }
        while (S(bufType, i, _c0)) {
          int j;
          for (j = i + 1; j < bufType.Length; j++) {
            // Positions to the right restart at the bottom of their class before each value is
            // added.
            bufType[j] = lQ(bufType[j]);
          }
          vect.Add(new String(bufType));

          for (j = bufType.Length - 1; j > i; j--) {
            char _c1 = lW(bufType[j]);
            if ((j > 0 && bufType[j - 1] == bufMax[j - 1]) || j == 0) {
              _c1 = bufMax[j];
            }
            while (S(bufType, j, _c1)) {
              vect.Add(new String(bufType));
            }
            for (int k = j; k < bufType.Length; k++) {
              bufType[k] = lQ(bufType[k]);
            }
          }
        }
      }
    }
  }
}
