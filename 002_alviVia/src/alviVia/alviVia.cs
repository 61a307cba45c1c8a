/*
 * Holds three helpers. Nu builds a string from a JY value in P and normalizes an id in J by taking
 * a part of domain between angle brackets and appending it as an "@" suffix when the id has no
 * "@". NY buffers a JaJ stream in a 64 KB array that sync and async reads share through count and
 * position, so the two kinds of read can be mixed and each continues where the other stopped. Nq
 * holds a name, a byte array and a flag that can be copied shallowly.
 */
using System;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;
namespace alviVia {
    internal sealed class Nu {
        public static string n(JY source) {
            return P(source, 6);
        }

        public static string P(JY source, int size) {
            // The seed adds the hash code of a newly created object, so two calls with the same
            // source and the same Jod.S() value usually still give different seeds.
            long seed = (Jod.S() + source.GetHashCode() + new System.Object().GetHashCode());
            return JqY.Uj(JqY.QT(8, JqY.QT(size, JqY.UF(source.GetHashCode().ToString() + seed.ToString()))));
        }

        public static string J(string id, string domain) {
            // Runs only when "<" is not the first character, so a domain that starts with "<" is
            // left as it is here.
            if (domain.IndexOf("<", System.StringComparison.Ordinal) > 0) {
                int start = (domain.IndexOf("<", System.StringComparison.Ordinal) + 1);
                if (start > 0) {
                    int end = domain.IndexOf(">", start, System.StringComparison.Ordinal);
                    // When there is no ">" after the "<", or it comes right after it, KW is called
                    // with start alone.
                    if (end > start) {
                        domain = JqY.UO(domain, start, end);
                    } else {
                        domain = JqY.KW(domain, start);
                    }
                }
            }

            // Only ids without an "@" are changed, and ids that have one are returned unchanged.
            if ((id.IndexOf("@", System.StringComparison.Ordinal) < 0)) {
                int atIndex = domain.IndexOf("@", System.StringComparison.Ordinal);
                if (atIndex > 0) {
                    domain = JqY.KW(domain, atIndex);
                } else {
                    domain = ("@" + domain);
                }

                if ((id.IndexOf(domain, System.StringComparison.Ordinal) < 0)) {
                    id = (id + domain);
                }

            }

            return id;
        }
    }
}
namespace alviVia {
    /// <summary>
    /// count is the number of valid bytes in buffer and position is the next unread one, and a
    /// refill happens only once position reaches count.
    /// </summary>
    internal sealed class NY : JaJ {
        private JaJ inner = null;

        private int count = 0;

        private int position = 0;

        private byte[] buffer = new byte[65536];

        public NY(JaJ stream) {
            inner = stream;
        }

        /// <summary>
        /// Refills only when the buffer is used up, and consumes nothing, so a following Ql or T
        /// reads the same bytes.
        /// </summary>
        public async System.Threading.Tasks.Task<bool> M() {
            if ((position >= count)) {
                count = await inner.WG(buffer);
                position = 0;
            }

            return (position < count);
        }

        public override int Qe() {
            return inner.Qe();
        }

        public override int Ql() {
            if ((position >= count)) {
                count = inner.Wd(buffer);
                position = 0;
            }

            // Gives a byte from 0 to 255, or the refill result (zero or negative) when the inner
            // stream has no more data.
            return ((count > 0) ? buffer[position++] : count);
        }

        public override int Wd(byte[] data) {
            return T(data, 0, data.Length);
        }

        public override async System.Threading.Tasks.Task<int> WG(byte[] data) {
            return await (this.k(data, 0, data.Length));
        }

        /// <summary>
        /// Loops until length bytes are copied. If the inner stream ends early, the partial total
        /// is returned, and -1 is returned only when nothing was copied. For example, asking for
        /// 100 bytes with 30 buffered and then an empty refill returns 30.
        /// </summary>
        public override int T(byte[] data, int offset, int length) {
            int total = 0;
            while ((total < length)) {
                if ((position >= count)) {
                    count = inner.Wd(buffer);
                    position = 0;
                }

                if ((count <= 0)) {
                    return ((total == 0) ? -1 : total);
                }

                int chunk = System.Math.Min((count - position), (length - total));
                System.Array.Copy(buffer, position, data, offset, chunk);
                position += chunk;
                offset += chunk;
                total += chunk;
            }

            return total;
        }

        /// <summary>
        /// Works the same as T, but awaits WG for each refill.
        /// </summary>
        public override async System.Threading.Tasks.Task<int> l(byte[] data, int offset, int length, System.Threading.CancellationToken token) {
            int total = 0;
            for (; (total < length); ) {
                if ((position >= count)) {
                    count = await inner.WG(buffer);
                    position = 0;
                }

                if ((count <= 0)) {
                    return ((total == 0) ? -1 : total);
                }

                int chunk = System.Math.Min((count - position), (length - total));
                System.Array.Copy(buffer, position, data, offset, chunk);
                position += chunk;
                offset += chunk;
                total += chunk;
            }

            return total;
        }

        public override void QN() {
            inner.QN();
        }
    }
}
namespace alviVia {
    internal class Nq : Jqr {
        private string name = "";

        private byte[] data = new byte[0];

        private bool flag = false;

        public Nq() : base() {
        }

        public Nq(string name, byte[] data, bool flag) : base() {
            this.name = name;
            this.data = data;
            this.flag = flag;
        }

        public string E() {
            return name;
        }

        public byte[] X() {
            return data;
        }

        public bool w() {
            return flag;
        }

        public void n(byte[] data) {
            // Stores what JqY.w returns instead of the passed array.
            this.data = JqY.w(data);
        }

        public void S(bool flag) {
            this.flag = flag;
        }

        public void g(string name) {
            this.name = name;
        }

        public override object Clone() {
            // MemberwiseClone copies fields only, so the clone shares the same data array until n
            // gives it a new one.
            return (Nq)MemberwiseClone();
        }
    }
}
