/*
 * Two sealed Jiw subclasses that differ only in passing 0 or 3 as the third base-constructor
 * argument.
 */
namespace alviVia {
  internal sealed class Jxf : Jiw {
    public Jxf(object z, object ab) : base(z, ab, 0) {}
  }

  internal sealed class JxY : Jiw {
    public JxY(object z, object ab) : base(z, ab, 3) {}
  }
}
