/*
 * Adapts a non-generic enumerator into an IEnumerator of EDIElement by passing each non-null
 * element through the JaK delegate given at construction; null elements come back as null.
 * MoveNext and Reset forward unchanged, and Dispose discards the inner enumerator, so any later
 * call throws NullReferenceException.
 */
namespace nsoftware.IPWorksEDI {
	using alviVia;
	#pragma warning disable 1591
	public class EDIElementEnumerator : System.Collections.Generic.IEnumerator<EDIElement> {
		alviVia.JaK Wrap;
		private System.Collections.IEnumerator m_Enumerator = null;
		internal EDIElementEnumerator(System.Collections.IEnumerator enumerator, alviVia.JaK wrap) 
		{
			m_Enumerator = enumerator;
			Wrap = wrap;
		}

		protected object WrapHelper(object o) 
		{
			return (o == null) ? null : Wrap(o);
		}

		public EDIElement Current {
			get { 
				return (EDIElement)WrapHelper(m_Enumerator.Current); 
			}
		}
                
		object System.Collections.IEnumerator.Current {
			get { 
				return WrapHelper(m_Enumerator.Current); 
			}
		}

		public bool MoveNext()
		{
			return m_Enumerator.MoveNext();
		}

		public void Reset()
		{
			m_Enumerator.Reset();
		}

		public void Dispose() {
			m_Enumerator = null;
		}
	}
	#pragma warning restore 1591
}
