// Copied from src/nsoftware/IPWorksEDI/As3receiver.cs: the async public namespace uses As3receiverEndTransferEventArgs but lacked it.
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Threading;
using alviVia;
namespace nsoftware.@async.IPWorksEDI {

	/// <summary>
    ///   Represents an input event class for As3receiver EndTransfer event.
	/// </summary>
	public class As3receiverEndTransferEventArgs : EventArgs
	{
		/// <summary>
		///	<para>The direction of the transfer.</para>
		/// </summary>
		public int Direction { get { return _Direction; } }
		internal int _Direction;

		/// <summary>
		///	<para>The character set used to decode text data.</para>
		/// </summary>
		public string Charset;
	}
}
