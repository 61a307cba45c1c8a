/*
 * Plain mutable record: a true flag, a zero counter, a null JaJ, four empty strings and a false
 * flag.
 */
namespace alviVia {
    #pragma warning disable 1591

    internal sealed class JCf {
      public bool v = true;

      public long mpp = 0;

      public JaJ W = null;

      public string d = "";

      public string w = "";

      public string g = "";

      public string O = "";

      public bool c = false;

      public JCf() {}
    }
}
