using System;
using System.ComponentModel;

namespace nsoftware.IPWorksEDI {
	/// <summary>
	/// One quality of service constraint of a RosettaNet message (a QualityOfServiceElement of the
	/// service header): its classification code and value. A wrapper over the engine's object
	/// (alviVia.BtS), which it shares with the engine rather than copies.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class QOSSpecification : ICloneable {
		private alviVia.BtS obj = null;

		public QOSSpecification() {
			obj = new alviVia.BtS();
		}

		public QOSSpecification(string code, string value) {
			obj = new alviVia.BtS(code, value);
		}

		internal QOSSpecification(alviVia.BtS obj) {
			this.obj = obj;
		}

		internal alviVia.BtS Unwrap() {
			return obj;
		}

		/// <summary>The QualityOfServiceClassificationCode of the constraint.</summary>
		[DefaultValue("")]
		public string Code {
			get { return obj.B(); }
			set { obj.E(value); }
		}

		/// <summary>The value of the constraint.</summary>
		[DefaultValue("")]
		public string Value {
			get { return obj.o(); }
			set { obj.P(value); }
		}

		/// <summary>A copy over a new engine object with the same code and value.</summary>
		public object Clone() {
			return new QOSSpecification(Code, Value);
		}
	}
}
