// Copied from src/nsoftware/IPWorksEDI/As3receiver.cs: the async public namespace uses As3receiverSSLStatusEventArgs but lacked it.
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Threading;
using alviVia;
namespace nsoftware.@async.IPWorksEDI {

	/// <summary>
    ///   Represents an input event class for As3receiver SSLStatus event.
	/// </summary>
	public class As3receiverSSLStatusEventArgs : EventArgs
	{
		/// <summary>
		///	<para>Message describes the status of the SSL negotiation.</para>
		/// </summary>
		public string Message { get { return _Message; } }
		internal string _Message;

		/// <summary>
		///	<para>The character set used to decode text data.</para>
		/// </summary>
		public string Charset;
	}
}
