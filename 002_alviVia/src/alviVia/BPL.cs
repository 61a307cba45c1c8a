/*
 * Plain holder: an integer zeroed by the constructor, plus two freshly created component objects.
 */
namespace alviVia {
internal sealed class BPL : ede {
	public int a;
	public Bha k = new Bha();
	public edM xpo = new edM();
	public BPL() {
		a = 0;
	}
};
}
