/*
 * Placeholder JiP implementation whose setters ignore their arguments and whose getters return
 * fixed values: "3DES" from ll, false from lN and empty strings from lm and lT.
 */
using System.Xml.Xsl;
using alviVia;

namespace alviVia {
	internal class JLS : JLx, JiP {

		public JLS(object a, object b) : base(a, b) {

		}

		public virtual void bh(string value, int options, string password) {}

		public virtual void lT(string value) {}

		public virtual string ll() {
			return "3DES";
		}

		public virtual void lO(bool value) {}

		public virtual bool lN() {
			return false;
		}

		public virtual void lv(string value) {}

		public virtual string lm() {
			return "";
		}

		public virtual void lU(string value) {}

		public virtual string lT() {
			return "";
		}
	}
}
