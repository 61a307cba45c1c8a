/*
 * Adapts a Jdr receiver to the Jda interface by passing each parse event (starts and ends of
 * interchanges, groups, transactions and loops, plus segments, errors and schema requests)
 * straight through with unchanged arguments. FireWarning is the one member that is not forwarded.
 * The receiver is the only state kept.
 */
namespace alviVia {
	internal sealed class JBd : Jda {
		/// <summary>
		/// Set once by the constructor with no null check, so a null target makes every forwarding
		/// call fail.
		/// </summary>
		private Jdr receiver;

		public JBd(Jdr target) {
			receiver = target;
		}

		public void FireError(int code, string description) {
			receiver.FireError(code, description);
		}

		public void FireWarning(int code, string message, int segmentNumber, string segmentTag, string technicalCode, string segmentCode, string elementCode, int elementPosition) {
			// Warnings are not passed on: reaching this raises Jqo instead.
			throw new Jqo("Impossible.");
		}

		public void FireResolveSchema(string transactionCode, string standardVersion) {
			receiver.FireResolveSchema(transactionCode, standardVersion);
		}

		public void FireStartInterchange(string tag, string controlNumber, string fullSegment) {
			receiver.FireStartInterchange(tag, controlNumber, fullSegment);
		}

		public void FireStartFunctionalGroup(string tag, string controlNumber, string fullSegment) {
			receiver.FireStartFunctionalGroup(tag, controlNumber, fullSegment);
		}

		public void FireStartTransaction(string tag, string controlNumber, string code, string fullSegment) {
			receiver.FireStartTransaction(tag, controlNumber, code, fullSegment);
		}

		public void FireStartLoop(string name) {
			receiver.FireStartLoop(name);
		}

		public void FireEndLoop() {
			receiver.FireEndLoop();
		}

		public void FireEndTransaction(string tag, string controlNumber, int count, string fullSegment) {
			receiver.FireEndTransaction(tag, controlNumber, count, fullSegment);
		}

		public void FireEndFunctionalGroup(string tag, string controlNumber, int count, string fullSegment) {
			receiver.FireEndFunctionalGroup(tag, controlNumber, count, fullSegment);
		}

		public void FireEndInterchange(string tag, string controlNumber, string fullSegment) {
			receiver.FireEndInterchange(tag, controlNumber, fullSegment);
		}

		public void FireSegment(string tag, string name, string loopName, string fullSegment) {
			receiver.FireSegment(tag, name, loopName, fullSegment);
		}
	}
}
