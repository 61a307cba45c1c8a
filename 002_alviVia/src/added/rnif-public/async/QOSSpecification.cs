using System;
using System.ComponentModel;

namespace nsoftware.async.IPWorksEDI {
	/// <summary>
	/// One quality of service constraint of a RosettaNet message (a QualityOfServiceElement of the
	/// service header): its classification code and value. A wrapper over the engine's object
	/// (alviVia.JMi), which it shares with the engine rather than copies.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class QOSSpecification : ICloneable {
		private alviVia.JMi obj = null;

		public QOSSpecification() {
			obj = new alviVia.JMi();
		}

		public QOSSpecification(string code, string value) {
			obj = new alviVia.JMi(code, value);
		}

		internal QOSSpecification(alviVia.JMi obj) {
			this.obj = obj;
		}

		internal alviVia.JMi Unwrap() {
			return obj;
		}

		/// <summary>The QualityOfServiceClassificationCode of the constraint.</summary>
		[DefaultValue("")]
		public string Code {
			get { return obj.g(); }
			set { obj.n(value); }
		}

		/// <summary>The value of the constraint.</summary>
		[DefaultValue("")]
		public string Value {
			get { return obj.L(); }
			set { obj.i(value); }
		}

		/// <summary>A copy over a new engine object with the same code and value.</summary>
		public object Clone() {
			return new QOSSpecification(Code, Value);
		}
	}
}
