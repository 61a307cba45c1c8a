/*
 * Adapts a classic ASP.NET request, held only as an untyped object, to the BhM request members by
 * reading its properties and calling its methods through reflection. Each override returns an
 * empty string or null when no request was supplied, so callers must be ready for null headers and
 * null streams.
 */
using System;
using System.IO;
using System.Collections.Specialized;
using System.Reflection;

namespace alviVia {
	///<summary>
	///Wraps a classic ASP.NET HttpRequest through reflection.
	///</summary>
	internal class BhL : BhM
	{
		private Object request = null;
		public BhL(Object request)
		{
			this.request = request;
		}
		public override string pI()
		{
			if (this.request != null)
			{
				PropertyInfo methodInfoUserHostAddress = this.request.GetType().GetProperty("UserHostAddress");
				return (string)methodInfoUserHostAddress.GetValue(this.request, null);
			}
			return "";
		}
		public override NameValueCollection pe()
		{
			if (this.request != null)
			{
				return (NameValueCollection)this.request.GetType().GetProperty("Headers").GetValue(this.request, null);
			}
			return null;
		}

		public override Stream pK()
		{
			if (this.request != null)
			{
				return (Stream)this.request.GetType().GetProperty("InputStream").GetValue(this.request, null);
			}
			return null;
		}
		public override string py()
		{
			if (this.request != null)
			{
				PropertyInfo methodInfoPhysicalApplicationPath = this.request.GetType().GetProperty("PhysicalApplicationPath");
				return (string)methodInfoPhysicalApplicationPath.GetValue(this.request, null);
			}
			return "";
		}
		public override Stream pl()
		{
			if (this.request != null)
			{
				// The empty type array makes GetMethod match only the parameterless overload of
				// GetBufferlessInputStream, and the result is cast straight to Stream.
				return (Stream)this.request.GetType().GetMethod("GetBufferlessInputStream", new Type[] { }).Invoke(this.request, null);
			}
			return null;
		}
	}
}
