/*
 * Adds one header to an ASP.NET Core response reached through the BhS wrapper, working entirely
 * through reflection on the raw response object.
 */
using System;
using System.Reflection;

namespace alviVia {
	///<summary>
	///Adds headers to an ASP.NET Core response through reflection.
	///</summary>
	internal class Bhh {
		private BhS response = null;
		public Bhh(BhS response)
		{
			this.response = response;
		}
		public void n(string name, string value)
		{
			if (this.response != null)
			{
				Object valueResponse = this.response.n();
				if (valueResponse != null)
				{
					PropertyInfo methodInfoHeaders = valueResponse.GetType().GetProperty("Headers");
					Object valueHeaders =
						methodInfoHeaders.GetValue(valueResponse, null);
					// The header collection is called through its IDictionary`2 Add. The value is
					// first wrapped in a StringValues created from the single string, and Add
					// throws if the name is already present.
					Type type = valueHeaders.GetType().GetInterface("IDictionary`2");
					MethodInfo methodHeaderAdd = type.GetMethod("Add");
					Type type2 = Bhx.k("Microsoft.Extensions.Primitives.StringValues");
					Object strValues = Activator.CreateInstance(type2, new Object[] { value });
					methodHeaderAdd.Invoke(valueHeaders, new Object[] { name, strValues});
				}
			}
		}
	}
}
