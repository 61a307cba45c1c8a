using System;
using System.Collections;

namespace nsoftware.async.IPWorksEDI {
	/// <summary>
	/// The OFTP server's connected clients as the component hands them out: it holds the engine's
	/// live table of sessions by connection id (alviVia.AsyncOftpSession items), which it shares rather than copies.
	/// </summary>
	public class OFTPConnectionMap {
		private IDictionary m_Map = null;

		internal OFTPConnectionMap(IDictionary map) {
			m_Map = map;
		}
	}
}
