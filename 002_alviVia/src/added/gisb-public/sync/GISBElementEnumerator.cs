/*
 * Presents an untyped enumerator over engine items as a typed GISBElement sequence, converting
 * each item through the Wrap delegate whenever Current is read.
 */
namespace nsoftware.IPWorksEDI {
	/// <summary>
	/// Typed enumerator over a GISBElementList: wraps each engine item (alviVia.BgK) as a GISBElement on access.
	/// </summary>
	public class GISBElementEnumerator : System.Collections.Generic.IEnumerator<GISBElement> {
		private alviVia.JaK Wrap;
		private System.Collections.IEnumerator m_Enumerator = null;

		internal GISBElementEnumerator(System.Collections.IEnumerator enumerator, alviVia.JaK wrap) {
			m_Enumerator = enumerator;
			Wrap = wrap;
		}

		/// <summary>
		/// A null item passes through as null without calling Wrap.
		/// </summary>
		private object WrapHelper(object o) {
			return (o == null) ? null : Wrap(o);
		}

		public GISBElement Current {
			get { return (GISBElement)WrapHelper(m_Enumerator.Current); }
		}

		object System.Collections.IEnumerator.Current {
			get { return WrapHelper(m_Enumerator.Current); }
		}

		public bool MoveNext() {
			return m_Enumerator.MoveNext();
		}

		public void Reset() {
			m_Enumerator.Reset();
		}

		/// <summary>
		/// Dispose only drops the inner enumerator, so this enumerator cannot be used afterwards.
		/// </summary>
		public void Dispose() {
			m_Enumerator = null;
		}
	}
}
