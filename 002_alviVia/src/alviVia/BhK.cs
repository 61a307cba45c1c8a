using System;
using System.IO;
using System.Collections.Generic;
using System.Reflection;
using System.Collections;

namespace alviVia
{
	/// <summary>
	/// Wraps an ASP.NET Core HttpRequest through reflection.
	/// </summary>
	internal class BhK
	{
		/// <summary>
		/// Provides information about the URL of the current request.
		/// </summary>
		public sealed class Vit
		{
			private String  host = "";
			public Vit(String host)
			{ 
				this.host = host;
			}
			/// <summary>
			/// Returns the host name component of the URL.
			/// </summary>
			public string j()
			{
				return this.host;
			}
			}

		Vit url;
		private object request = null;
		private Dictionary<string, string> headers = new Dictionary<string, string>();
		private Stream body = null;

		public BhK(Object request)
		{
			this.request = request;
			if (this.request != null)
			{
				// Headers are copied once at construction, so later changes to the live request
				// are not seen here.
				IEnumerable valueHeader = this.request.GetType().GetProperty("Headers").GetValue(this.request, null) as IEnumerable;

				if(valueHeader!=null)
				{
					headers.Clear();
					foreach(Object header in valueHeader)
						{
						string key = header.GetType().GetProperty("Key").GetValue(header, null) as string;
						// StringValues.ToString joins repeated header values with commas, so one
						// key maps to one string.
						string value = header.GetType().GetProperty("Value").GetValue(header, null).ToString();
						// Dictionary.Add throws on a repeated key.
						headers.Add(key, value);
						}
				}
				var httpContext = this.request.GetType().GetProperty("Host").GetValue(this.request, null);
				url = new Vit(httpContext.GetType().GetProperty("Host").GetValue(httpContext, null) as string);
				// Body is captured once; Bhw wraps this same stream when synchronous IO is
				// disallowed.
				body = this.request.GetType().GetProperty("Body").GetValue(this.request, null) as Stream;
			}
		}

		/// <summary>
		/// A dictionary of request headers.
		/// </summary>
		public IDictionary<string, string> M()
		{
			return headers;
		}

		/// <summary>
		/// Information about the URL of the current request.
		/// </summary>
		public Vit a()
		{
			return this.url;
		}

		/// <summary>
		/// A System.IO.Stream containing the body of the request.
		/// </summary>
		internal Stream S()
		{
        	return body;
		}
	}
}
