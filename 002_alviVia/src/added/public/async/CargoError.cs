using System;
using System.ComponentModel;
using alviVia;

namespace nsoftware.async.IPWorksEDI {
	/// <summary>
	/// An error found while parsing a Cargo-IMP message (items of CargoErrorList, Cargo.cs): where it
	/// was found and what it is. Wraps the engine's error (alviVia.JJt).
	/// </summary>
	[TypeConverterAttribute(typeof(System.ComponentModel.ExpandableObjectConverter))]
	public class CargoError : ICloneable {
		private JJt obj = null;

		/// <summary>The line of the message (0 for the first).</summary>
		public int Line {
			get { return obj.Y(); }
		}

		/// <summary>The offset in the line.</summary>
		public int Offset {
			get { return obj.M(); }
		}

		/// <summary>The position in the message.</summary>
		public int Position {
			get { return obj.L(); }
		}

		/// <summary>The text of the error.</summary>
		public string ErrorMessage {
			get { return obj.j(); }
		}

		internal JJt Unwrap() {
			return obj;
		}

		internal CargoError(JJt obj) {
			this.obj = obj;
		}

		public object Clone() {
			return new CargoError(new JJt(obj.Y(), obj.M(), obj.L(), obj.j()));
		}
	}
}
