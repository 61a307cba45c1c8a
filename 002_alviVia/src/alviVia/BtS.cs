/*
 * Holds one mutable name/value pair: both strings start empty, can be set at construction, are
 * read with B and o, and are replaced with E and P.
 */
namespace alviVia {
    internal sealed class BtS : ede {
        private string name = "";
        private string value = "";

        public BtS() {}

        public BtS(string name,
                            string value) {
            this.name = name;
            this.value = value;
        }

        public string B() {
            return this.name;
        }
        public string o() {
            return this.value;
        }
        public void E(string name) {
            this.name = name;
        }
        public void P(string value) {
            this.value = value;
        }
    }
}
