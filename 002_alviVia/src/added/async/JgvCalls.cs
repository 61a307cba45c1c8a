namespace alviVia {
	/// <summary>
	/// The relation rules (JtN) report into Jgv with the error code as long and the texts as
	/// object; this hands such a report on to Jgv.c.
	/// </summary>
	internal static class JgvCalls {
		public static void c(this Jgv errors, long errorCode, object message, int segmentNumber, object segmentTag, object technicalErrorCode, object segmentErrorCode, object elementErrorCode, int elementPosition, int componentPosition, int repetition) {
			errors.c((int)errorCode, (string)message, segmentNumber, (string)segmentTag, (string)technicalErrorCode, (string)segmentErrorCode, (string)elementErrorCode, elementPosition, componentPosition, repetition);
		}
	}
}
