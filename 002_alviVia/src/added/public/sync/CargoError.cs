using System;
using System.ComponentModel;

namespace nsoftware.IPWorksEDI {
	/// <summary>
	/// An error found while reading a Cargo-IMP message (items of CargoErrorList, from the validator
	/// and the translator): where it was found and what it is. Wraps the engine's error (alviVia.BwN)
	/// and shares it with the engine rather than copies it.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class CargoError : ICloneable {
		private alviVia.BwN obj = null;

		internal CargoError(alviVia.BwN obj) {
			this.obj = obj;
		}

		internal alviVia.BwN Unwrap() {
			return obj;
		}

		/// <summary>The line of the message (0 for the first).</summary>
		public int Line {
			get { return obj.I; }
		}

		/// <summary>The offset in the line.</summary>
		public int Offset {
			get { return obj.U; }
		}

		/// <summary>The position in the message.</summary>
		public int Position {
			get { return obj.b; }
		}

		/// <summary>The text of the error.</summary>
		public string ErrorMessage {
			get { return obj.yfr; }
		}

		/// <summary>
		/// A copy over a copy of the engine's error.
		/// </summary>
		public object Clone() {
			return new CargoError(new alviVia.BwN(obj.I, obj.U, obj.b, obj.yfr));
		}
	}
}
