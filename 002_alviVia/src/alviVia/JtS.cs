namespace alviVia
{
	/// <summary>
	/// Defines a listener for an EDI reader object that counts the reported errors.
	/// </summary>
	internal sealed class JtS:Jgv {
		/// <summary>
		/// Every reported condition is counted, whatever its code, so warnings and errors weigh the
		/// same.
		/// </summary>
		private int errorCount;
		/// <summary>
		/// Constructor.
		/// </summary>
		public JtS() {
			errorCount=0;
		}
		/// <summary>
		/// Reports an error or warning condition.
		/// </summary>
		/// <param name="code">The type of reporting error being reported.</param>
		/// <param name="message">The message text.</param>
		/// <param name="setIndex">The ordinal position of the transaction set in the parsed EDI </param>
		/// <param name="segmentName">The name of the offending segment.</param>
		/// <param name="elementName">The name of the of impacted element.</param>
		/// <param name="errorCode">The error code.</param>
		/// <param name="x12Code">The ASCX 12 error code.</param>
		/// <param name="itemPosition">The item position within the impact element, if the offending element was repeated.</param>
		/// <param name="segmentOffset">The offset in the array of contained unknown segments or contained element lists that the error is associated with, or -1.</param>
		/// <param name="loopOffset">The child offset within the loop, or -1.</param>
		public void c(int code,string message, int setIndex, string segmentName,string elementName,string errorCode, string x12Code,int itemPosition,int segmentOffset,int loopOffset) {
			// Only the count is kept; the message and codes are discarded, which makes this
			// listener suitable for trial matching.
			errorCount++;
		}
		/// <summary>
		/// Gets the number of errors that have been detected and reported so far.
		/// </summary>
		/// <returns>The numer of errors</returns>
		public int B() {
			return errorCount;
		}
	}
}
