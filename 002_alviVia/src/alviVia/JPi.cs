/*
 * Helpers that make qv name/value attributes, with empty middle arguments, and oJ elements with a
 * tag, attributes, an empty child list and text.
 */
namespace alviVia
{
	using ibe220O;
	sealed class JPi
	{
		public static qv X(string name, string value) {
			return new qv(name, "", "", value);
		}

		public static qv P(string name, int i) {
			return new qv(name, "", "", i.ToString() ?? "");
		}

		public static oJ n(string tag, Joi attrs, string text) {
			oJ elem = new oJ(null, "", tag, "", tag, attrs, new Joi(), 0, 0);
			elem.giu = text;
			return elem;
		}
	}
}
