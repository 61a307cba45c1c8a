/*
 * Holds a parsed schema: its release and document type, the ordered top-level BNN transaction-set
 * sequences, and the segment table keyed by segment name. BNt.ParseSchema sets all of these
 * through the setters.
 */
using ver220016Libaef;
using ver220016Libibe;
using ver220016Libces;

namespace alviVia
{
	internal sealed class BNg : ede
	{
		private string release = "";
		private string documentType = "";
		private Bha transactionSets = new Bha();
		private System.Collections.Hashtable segments;

		public BNg()
		{
		}

		public string X()
		{
			return documentType;
		}

		public void u(string s)
		{
			documentType = s;
		}

		public string P()
		{
			return release;
		}

		public void Y(string s)
		{
			release = s;
		}

		public BNN D(int i)
		{
			return (BNN)transactionSets[i];
		}

		public int j()
		{
			return transactionSets.Count;
		}

		public void o(Bha s)
		{
			transactionSets = s;
		}

		public void a(System.Collections.Hashtable s)
		{
			segments = s;
		}

		public BNi M(string segName)
		{
			return (BNi)ewz.g(segments, segName);
		}
	}
}
