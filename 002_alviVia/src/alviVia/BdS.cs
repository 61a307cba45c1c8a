namespace alviVia {
  class BdS : ede {
    public virtual bool xN(string v) {
      return false;
    }

    public BdS() { }
  }
}
