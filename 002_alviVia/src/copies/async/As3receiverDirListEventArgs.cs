// Copied from src/nsoftware/IPWorksEDI/As3receiver.cs: the async public namespace uses As3receiverDirListEventArgs but lacked it.
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Threading;
using alviVia;
namespace nsoftware.@async.IPWorksEDI {

	/// <summary>
    ///   Represents an input event class for As3receiver DirList event.
	/// </summary>
	public class As3receiverDirListEventArgs : EventArgs
	{
		/// <summary>
		///	<para>The directory entry in "LIST" form.</para>
		/// </summary>
		public string DirEntry { get { return _DirEntry; } }
		internal string _DirEntry;

		/// <summary>
		///	<para>The name of the file.</para>
		/// </summary>
		public string FileName { get { return _FileName; } }
		internal string _FileName;

		/// <summary>
		///	<para>True if the entry is a directory.</para>
		/// </summary>
		public bool IsDir { get { return _IsDir; } }
		internal bool _IsDir;

		/// <summary>
		///	<para>The size of the file in bytes.</para>
		/// </summary>
		public long FileSize { get { return _FileSize; } }
		internal long _FileSize;

		/// <summary>
		///	<para>The time/date stamp of the file.</para>
		/// </summary>
		public string FileTime { get { return _FileTime; } }
		internal string _FileTime;

		/// <summary>
		///	<para>The character set used to decode text data.</para>
		/// </summary>
		public string Charset;
	}
}
