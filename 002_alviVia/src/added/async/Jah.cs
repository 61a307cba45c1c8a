using System.Collections;

namespace alviVia {
	/// <summary>Enumerator that hands out each item of an inner enumerator passed through a JaK conversion (e.g. engine item to public item).</summary>
	internal sealed class Jah : IEnumerator {
		private readonly IEnumerator inner;
		private readonly JaK convert;

		public Jah(IEnumerator inner, JaK convert) {
			this.inner = inner;
			this.convert = convert;
		}

		public object Current {
			get { return convert(inner.Current); }
		}

		public bool MoveNext() {
			return inner.MoveNext();
		}

		public void Reset() {
			inner.Reset();
		}
	}
}
