/*
 * Stores values under case-insensitive keys. Each key can hold several values, kept in the order
 * they were added, and a separate list records the keys in the order each was first seen. E
 * lowercases the key with the invariant culture and appends the value; F and n look values up. P
 * exposes the ordered key list, and ToString writes one "key: value" line per stored value.
 */
namespace alviVia {
    using System;
    using System.Collections;
    using System.Globalization;
    internal sealed class BtC {
        private Bha keys = new Bha();
        private Hashtable valuesByKey = new Hashtable();

    public void k() {
            this.valuesByKey.Clear();
            this.keys.j(0);
        }
        /// <summary>
        /// A repeated key adds to its existing list rather than replacing it. For example,
        /// E("A","1") then E("a","2") gives one key "a" that holds "1" and "2".
        /// </summary>
        public void E(string key,
                                 string value) {
            key = key.ToLower(CultureInfo.InvariantCulture);
            Bha values = this.F(key);
            if (values == null) {
                values = new Bha();
                this.valuesByKey[key] = values;
                this.keys.Add(key);
            }
            values.Add(value);
        }
        public Bha P() {
            return this.keys;
        }
        public Bha F(string key) {
            key = key.ToLower(CultureInfo.InvariantCulture);
            return (Bha)this.valuesByKey[key];
        }
        public string n(string key) {
            Bha values = this.F(key);
            if (values == null || values.Count == 0) {
                return null;
            }
            return (string)values[0];
        }
        public override string ToString() {
            BSL builder = new BSL();
            IEnumerator keyEnumerator = ewz.j(this.valuesByKey);
            while (keyEnumerator.MoveNext()) {
                string key = (string)keyEnumerator.Current;
                Bha values = this.F(key);
                for (int index = 0; index < values.Count; index++) {
                    builder.fx(key +
                                              ": " +
                                              (string)values[index] + "\r\n"
                                              );
                }
            }
            return builder.n();
        }
    }
}
