using System.ComponentModel;

namespace alviVia {
	/// <summary>
	/// Runtime licence context the asynchronous components install while they validate under a web host
	/// (twin of the sync family's Jat). It holds no saved key, so a provider finds none and the
	/// component's RTKCheck refuses.
	/// </summary>
	internal class e : LicenseContext {
	}
}
