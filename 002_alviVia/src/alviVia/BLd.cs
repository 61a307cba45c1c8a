/*
 * Extends the BKu parser with two limits. Once fT sets a segment definition, that definition's M()
 * caps D(). An element limit taken from the owning BLe makes IN call Im when D() reaches it, and
 * Im clears the cap. When D() first reaches 2 with no n(), fU passes k() to the owner's fl and
 * attaches the owner.
 */
using System.Security.Cryptography;
using nsoftware.IPWorksEDI;

namespace alviVia {
	internal sealed class BLd : BKu {
		private int elementLimit;
		private int fixedLength;
		private BLe format;

		public BLd(BLe owner) {
			format = owner;
			elementLimit = format.pA();
			fixedLength = -1;
		}

		public override void fT(BKC segment) {
			base.fT(segment);
			if (segment != null) {
				fixedLength = segment.M();
			}
		}

		public override void pW() {
			if (this.i() == 1 && D() > 0) {
				fU('\n');
			}
			base.pW();
		}

		protected internal override bool fO(char ch) {
			if (fixedLength > 0) {
				return D() == fixedLength;
			}
			return base.fO(ch);
		}

		protected internal override bool fv(char ch) {
			return false;
		}

		protected internal override void IN(BLB reader, char delimiter) {
			base.IN(reader, delimiter);
			if (D() == elementLimit) {
				Im(reader, false);
			}
		}

		protected internal override void Im(BLB reader, bool last) {
			fixedLength = -1;
			base.Im(reader, last);
		}

		protected internal override void fU(char ch) {
			base.fU(ch);
			if (format != null && this.n() == null && D() == 2) {
				format.fl(k());
				this.i(format);
			}
		}
	}
}
