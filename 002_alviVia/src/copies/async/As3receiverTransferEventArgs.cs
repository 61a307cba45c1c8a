// Copied from src/nsoftware/IPWorksEDI/As3receiver.cs: the async public namespace uses As3receiverTransferEventArgs but lacked it.
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Threading;
using alviVia;
namespace nsoftware.@async.IPWorksEDI {

	/// <summary>
    ///   Represents an input event class for As3receiver Transfer event.
	/// </summary>
	public class As3receiverTransferEventArgs : EventArgs
	{
		/// <summary>
		///	<para>The direction of the transfer.</para>
		/// </summary>
		public int Direction { get { return _Direction; } }
		internal int _Direction;

		/// <summary>
		///	<para>Returns the count of bytes transferred so far.</para>
		/// </summary>
		public long BytesTransferred { get { return _BytesTransferred; } }
		internal long _BytesTransferred;

		/// <summary>
		///	<para>Returns the percentage so far of the file transfer completed.</para>
		/// </summary>
		public int PercentDone { get { return _PercentDone; } }
		internal int _PercentDone;

		/// <summary>
		///	<para>Returning the contents of each block of data transferred.</para>
		/// </summary>
		public string Text { get { return _TextB == null ? null : alviVia.Joz.Y(_TextB, Charset); } }
		/// <summary>
		///	<para>Returning the contents of each block of data transferred.</para>
		/// </summary>
		public byte[] TextB { get { return _TextB; } }
		internal byte[] _TextB;

		/// <summary>
		///	<para>The character set used to decode text data.</para>
		/// </summary>
		public string Charset;
	}
}
