/*
 * Sink that ignores the error details and only counts reports; S returns the count.
 */
namespace alviVia {
internal sealed class BNY: BNJ {
	private int j;

        public BNY() {
	    j = 0;
        }

        public void I(int a, string b, int c, string d, string f, string g, string k, int l, int m, int n) {
            j++;
        }

	public int S() {
		return j;
	}
}
}
