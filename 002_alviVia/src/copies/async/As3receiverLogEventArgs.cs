// Copied from src/nsoftware/IPWorksEDI/As3receiver.cs: the async public namespace uses As3receiverLogEventArgs but lacked it.
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Threading;
using alviVia;
namespace nsoftware.@async.IPWorksEDI {

	/// <summary>
    ///   Represents an input event class for As3receiver Log event.
	/// </summary>
	public class As3receiverLogEventArgs : EventArgs
	{
		/// <summary>
		///	<para>The type of information represented by LogMessage.</para>
		/// </summary>
		public string LogType { get { return _LogType; } }
		internal string _LogType;

		/// <summary>
		///	<para>Containing the information being logged.</para>
		/// </summary>
		public string LogMessage { get { return _LogMessageB == null ? null : alviVia.Joz.Y(_LogMessageB, Charset); } }
		/// <summary>
		///	<para>Containing the information being logged.</para>
		/// </summary>
		public byte[] LogMessageB { get { return _LogMessageB; } }
		internal byte[] _LogMessageB;

		/// <summary>
		///	<para>The character set used to decode text data.</para>
		/// </summary>
		public string Charset;
	}
}
