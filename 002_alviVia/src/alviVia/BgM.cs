/*
 * Maps node type codes to Bda subclasses; each code equals the Jl value of the node it creates.
 * Unknown codes throw ewr 1099. j, Il and IN are shorthands that pass null or "" for the argument
 * they do not take.
 */
namespace alviVia {
  class BgM : ede {

    /// <summary>
    /// Creates an EDINode of the appropriate type.
    /// </summary>
    public Bda j(int t) {
      return B(t, null, "");
    }

    public Bda Il(int t, string s) {
      return B(t, null, s);
    }

    public Bda IN(int t, Bgd tr) {
      return B(t, tr, "");
    }

    public Bda B(int t, Bgd d, string s) {
      if (t == 0)
        return new Bdv();
      else if (t == 1)
        return new Bge(d);
      else if (t == 6)
        return new Bdr();
      else if (t == 3)
        return new Bdz(d);
      else if (t == 4)
        return new BgP(d);
      else if (t == 5)
        return new BgJ(d);
      else if (t == 2)
        return new BgB(s);
      else
        throw new ewr(1099, "Invalid EDINode type.");
    }
  }
}
