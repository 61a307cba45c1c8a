using System.ComponentModel;

namespace alviVia {
	/// <summary>
	/// Runtime licence context the synchronous components install while they validate under a web host
	/// (twin of the async family's e). It holds no saved key, so a provider finds none and the
	/// component's RTKCheck refuses.
	/// </summary>
	internal class Jat : LicenseContext {
	}
}
