namespace alviVia {
	/// <summary>The header lines (hw) of a message the async IMAP client (Sa) fetched (MessageHeaders).</summary>
	internal sealed class BO : Joi {
	}
}
