using System.Collections;

namespace alviVia {
	/// <summary>
	/// Enumerator of the async public lists (CargoErrorList, CargoValueList, ...): hands out each item
	/// of an inner enumerator passed through a Jr conversion (engine item to public item).
	/// </summary>
	internal sealed class Jz : IEnumerator {
		private readonly IEnumerator inner;
		private readonly Jr convert;

		public Jz(IEnumerator inner, Jr convert) {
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
