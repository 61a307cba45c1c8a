/*
 * Holds a string value with an index and an occurrence count. n sets the occurrence and resets the
 * index to zero.
 */
namespace alviVia {
  internal class Jxt : Jqr {
    private int index;
    private int occurrence;
    private string value = "";

    public Jxt() {
      this.index = 0;
      this.occurrence = 0;
    }

    public void n(int iOcc) {
      this.index = 0;
      this.occurrence = iOcc;
    }

    public string j() {
      return this.value;
    }

    public void S(string val) {
      this.value = val;
    }

    public int w() {
      return this.index;
    }

    public void g(int val) {
      this.index = val;
    }

  }
}
