using System;

namespace alviVia {
	/// <summary>
	/// Root base of the async engine's data classes (twin of the sync family's ede). It holds no
	/// fields of its own: subclasses add theirs and chain IG (copy from another object) and Clone.
	/// </summary>
	internal class Jqr : ICloneable {
		/// <summary>Shallow copy; subclasses that hold lists override it to copy them too.</summary>
		public virtual object Clone() {
			return MemberwiseClone();
		}

		/// <summary>
		/// Copies the state held at this level from another object. The root holds no fields of its
		/// own, so each subclass copies its fields after calling this one.
		/// </summary>
		public void IG(Jqr other) {
			if (other == null) throw new ArgumentNullException("other");
		}

		/// <summary>The charset of the object's text; null where the subclass keeps none.</summary>
		public virtual string Kp() {
			return null;
		}
	}
}
