using System;
using System.Collections;

namespace nsoftware.IPWorksEDI {
	/// <summary>
	/// The MLLP server's connected clients as the component hands them out: it holds the engine's
	/// live table of connections by id (alviVia.Bgv items), which it shares rather than copies.
	/// </summary>
	public class MLLPConnectionMap {
		private IDictionary m_Map = null;

		internal MLLPConnectionMap(IDictionary map) {
			m_Map = map;
		}
	}
}
