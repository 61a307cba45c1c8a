// Copied from src/nsoftware/IPWorksEDI/As3receiver.cs: the async public namespace uses As3receiverConnectionStatusEventArgs but lacked it.
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Threading;
using alviVia;
namespace nsoftware.@async.IPWorksEDI {
	/// <summary>
    ///   Represents an input event class for AS3Receiver ConnectionStatus event.
	/// </summary>
	public class As3receiverConnectionStatusEventArgs : EventArgs
	{
		/// <summary>
		///	<para>Returns the connection event message.</para>
		/// </summary>
		public string ConnectionEvent { get { return _ConnectionEvent; } }
		internal string _ConnectionEvent;

		/// <summary>
		///	<para>Returns the status code from the connection event.</para>
		/// </summary>
		public int StatusCode { get { return _StatusCode; } }
		internal int _StatusCode;

		/// <summary>
		///	<para>Returns the description of the status code.</para>
		/// </summary>
		public string Description { get { return _Description; } }
		internal string _Description;

		/// <summary>
		///	<para>The character set used to decode text data.</para>
		/// </summary>
		public string Charset;
	}
}
