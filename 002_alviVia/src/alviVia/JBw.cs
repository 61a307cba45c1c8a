/*
 * Collects validation errors raised by the JBJ base, forwards each one to a Jdr receiver, and
 * exposes the collected list through n. The base constructor gets a JBd wrapper around the same
 * object, so the base's other events reach that receiver too. S empties the list before awaiting
 * Bm, so each run starts with no stored errors. The MaxValidationErrors setting caps how many
 * errors are kept, and it defaults to 200.
 */
namespace alviVia {
	internal class JBw : JBJ, Jdr {
		private int maxValidationErrors;
		private Jdr receiver;
		private Joi validationErrors = new Joi();

		public JBw(object ab, object ac) : base(new JBd((Jdr)ab), ac) {
			if (ab != null && ab is Jdr) {
				receiver = (Jdr)ab;
			}
			q(true);
			maxValidationErrors = 200;

		}

		public Joi n() {
			return validationErrors;
		}

		public async System.Threading.Tasks.Task S() {
			validationErrors.Clear();
			await Bm();
		}

		protected internal override async System.Threading.Tasks.Task<string> U(Jqu setting) {
			if (setting.mQ("MaxValidationErrors")) {
				// When mx() is true, the current cap is returned as text. Otherwise the cap is
				// replaced with mZ().
				if (setting.mx()) {
					return maxValidationErrors.ToString() ?? "";
				}
				maxValidationErrors = setting.mZ();
				return "";
			}
			return await base.U(setting);
		}
		public override void b(int code, string message, int segmentNumber, string segmentTag, string technicalCode, string segmentCode, string elementCode, int elementPosition, int componentPosition, int repetitionIndex) {
			FireValidationError(code, message, segmentNumber, segmentTag, technicalCode, segmentCode, elementCode, elementPosition, componentPosition, repetitionIndex);
		}
		public void FireValidationError(int code, string message, int segmentNumber, string segmentTag, string technicalCode, string segmentCode, string elementCode, int elementPosition, int componentPosition, int repetitionIndex) {
			// With a null receiver, errors are neither stored nor forwarded.
			if (receiver != null) {
				// The cap limits only storage: with the default of 200, the 201st error is not
				// added but is still forwarded below.
				if (validationErrors.Count < maxValidationErrors) {
					validationErrors.Add(new Jwg(code, message, segmentNumber, segmentTag, technicalCode, segmentCode, elementCode, elementPosition, componentPosition, repetitionIndex));
				}
				receiver.FireValidationError(
					code,
					message,
					segmentNumber,
					segmentTag,
					technicalCode,
					segmentCode,
					elementCode,
					elementPosition,
					componentPosition,
					repetitionIndex
				);
			}
		}
	}
}
