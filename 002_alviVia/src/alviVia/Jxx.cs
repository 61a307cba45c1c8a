/*
 * Parses a function type code and its values. The type character maps to a number from 1 to 7, or
 * 0 if unknown. A leading 'D' marks a dialog form: the second character then gives the type, and
 * the values are read as a comma-separated list. Otherwise the values are cut into two-character
 * pieces, so "R" with "0102" gives type 3 and the values "01" and "02".
 */
namespace alviVia {
  using System;

  internal sealed class Jxx : Jqr {
    private int functionType;
    private Joi values = new Joi();

    public Jxx() {
      this.functionType = 0;
    }

    public int E() {
      return this.functionType;
    }

    public void M(int iFunctType) {
      this.functionType = iFunctType;
    }

    public string w(int iIndex) {
      return (string)this.values[iIndex];
    }

    public int P() {
      return this.values.Count;
    }

    public void n(string strFunctType, string strFunctVals) {
      bool bDialog = false;
      char _chFunctType = strFunctType[0];

      if (_chFunctType == 'D') {
        _chFunctType = strFunctType[1];
        bDialog = true;
      }
      // Letters map whatever their case, and several share a number with a digit: 'E' and '1' both
      // give 1, and 'R' and '3' both give 3.
      this.M(this.MapFunctionType(_chFunctType));
      this.values.Clear();
      if (!bDialog) {
        for (int i = strFunctVals.Length, j = 0; j < i; j += 2) {
          this.values.Add(JqY.UO(strFunctVals, j, j + 2));
        }
      }
      else {
        // for dialog, trim off the leading character
        strFunctVals = JqY.UO(strFunctVals, 1, strFunctVals.Length);

        string[] list = JqY.Qp(strFunctVals, ",");
        for (int k = 0; k < list.Length; k++) {
          this.values.Add(list[k].Trim());
        }
      }
    }

    private int MapFunctionType(char chType) {
      switch (chType) {
        case 'r':
        case 'R':
          return 3;
        case 'c':
        case 'C':
          return 5;
        case 'e':
        case 'E':
          return 1;
        case 'l':
        case 'L':
          return 6;
        case 'p':
        case 'P':
          return 2;
        case '1':
          return 1;
        case '2':
          return 2;
        case '3':
          return 3;
        case '4':
          return 4;
        case '5':
          return 5;
        case '6':
          return 6;
        case '7':
          return 7;
      }
      return 0;
    }
  }
}
