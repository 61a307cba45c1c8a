// Copied from src/nsoftware/IPWorksEDI/As3receiver.cs: the async public namespace uses As3receiverErrorEventArgs but lacked it.
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Threading;
using alviVia;
namespace nsoftware.@async.IPWorksEDI {

	/// <summary>
    ///   Represents an input event class for As3receiver Error event.
	/// </summary>
	public class As3receiverErrorEventArgs : EventArgs
	{
		/// <summary>
		///	<para>Returns the code associated with this error.</para>
		/// </summary>
		public int ErrorCode { get { return _ErrorCode; } }
		internal int _ErrorCode;

		/// <summary>
		///	<para>Returns the description of the error.</para>
		/// </summary>
		public string Description { get { return _Description; } }
		internal string _Description;

		/// <summary>
		///	<para>The character set used to decode text data.</para>
		/// </summary>
		public string Charset;
	}
}
