using System.Collections;

namespace alviVia
{
	/// <summary>
	/// Holds the parsed transaction-set items together with the segment dictionary they refer to.
	/// </summary>
	internal sealed class TransactionSchema : Jqr
	{
        /// <summary>
        /// Specifies the document type.
		/// </summary>
		private string documentType = "";
		/// <summary>
        /// Specifies the release number.
		/// </summary>
		private string release = "";
		/// <summary>
        /// the list of Document items.
		/// </summary>
		private Joi items = new Joi();

		/// <summary>
        /// Specifies the document type.
		/// </summary>
		public string GetDocumentType()
		{
			return documentType;
		}

		/// <summary>
        /// Specifies the document type.
		/// </summary>
		public void SetDocumentType(string value)
		{
			documentType = value;
		}

		/// <summary>
        /// Specifies the release number.
		/// </summary>
		public string GetRelease()
		{
			return release;
		}

		/// <summary>
        /// Specifies the release number.
		/// </summary>
		public void SetRelease(string value)
		{
			release = value;
		}

        /// <summary>
        /// Retrieves the Document item at the specified index.
		/// </summary>
		public Jtt GetItem(int index)
		{
			// Unlike the element accessors, there is no range check here.
			return (Jtt)items[index];
		}

		/// <summary>
        /// The number of Document items present.
		/// </summary>
		public int GetItemCount()
		{
			return items.Count;
		}

		public void SetItems(Joi value)
		{
			items = value;
		}

		private Hashtable dictionary;

		/// <summary>
		/// When caching is on, the same table may be shared by several schemas loaded from one
		/// dictionary path.
		/// </summary>
		public void SetDictionary(Hashtable value)
		{
			dictionary = value;
		}

		/// <summary>
		/// Returns null when the segment id is not in the dictionary; the dictionary must be set
		/// before this is called.
		/// </summary>
		public Jtg GetSegment(string segmentId)
		{
			return (Jtg)Jq.O(dictionary, segmentId);
		}

	}
}
