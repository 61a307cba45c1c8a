// Copied from src/nsoftware/IPWorksEDI/As3receiver.cs: the async public namespace uses As3receiverPITrailEventArgs but lacked it.
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Threading;
using alviVia;
namespace nsoftware.@async.IPWorksEDI {

	/// <summary>
    ///   Represents an input event class for As3receiver PITrail event.
	/// </summary>
	public class As3receiverPITrailEventArgs : EventArgs
	{
		/// <summary>
		///	<para>Shows whether the message was sent by the client or by the server.</para>
		/// </summary>
		public int Direction { get { return _Direction; } }
		internal int _Direction;

		/// <summary>
		///	<para>The full command or reply text.</para>
		/// </summary>
		public string Message { get { return _Message; } }
		internal string _Message;

		/// <summary>
		///	<para>The character set used to decode text data.</para>
		/// </summary>
		public string Charset;
	}
}
