using System;
using System.Reflection;


namespace alviVia
{
	///<summary>
	///Defines all the http context information used by the client/server communication.
	///</summary>
	internal class Bhg
	{
		/// <summary>
		/// Holds the raw context object.
		/// </summary>
		private BhN contextHolder = null;

		private BhM request = null;

		private Bhd response = null;

		private BhB application = null;

		/// <summary>
		/// Protected constructor.
		/// </summary>
		protected Bhg()
		{
		}

		/// <summary>
		/// Constructs a new instance from an ASP.NET Core HttpContext.
		/// </summary>
		public Bhg(object context)
		{
			// A null context passes this check, but reading its Features below then fails with a
			// null reference.
			if (context != null)
			{
				Type type = Bhx.k("Microsoft.AspNetCore.Http.HttpContext");
				if (type == null || !type.IsAssignableFrom(context.GetType()))
				{
					throw new ewr("Only accept Microsoft.AspNetCore.Http.HttpContext");
				}
			}
			contextHolder = new BhN(context);

			// Defaults to false, meaning async-only; the value changes only if the host exposes
			// IHttpBodyControlFeature.
			bool readAsyncSupport = false;

			// get the AllowSynchronousIO
			var features = context.GetType().GetProperty("Features").GetValue(context, null);

			if (features != null)
			{
				try
				{
					Type IFeatureCollectionType = features.GetType().GetInterface("IFeatureCollection");
					// The collection's generic Get<T> is called through reflection to fetch
					// IHttpBodyControlFeature by type.
					MethodInfo getMethodGeneric = IFeatureCollectionType.GetMethod("Get");
					Type iHttpBodyControlFeatureType=Bhx.k("Microsoft.AspNetCore.Http.Features.IHttpBodyControlFeature");
					MethodInfo getMethod = getMethodGeneric.MakeGenericMethod(new Type[] { iHttpBodyControlFeatureType });


					var iHttpBodyControlFeature = getMethod.Invoke(features, null);
					if (iHttpBodyControlFeature != null)
					{
						var allowSynchronousIOProperty = iHttpBodyControlFeatureType.GetProperty("AllowSynchronousIO");
						readAsyncSupport = (bool)allowSynchronousIOProperty.GetValue(iHttpBodyControlFeature, null);
					}
				}
				catch
				{
				}
				
				var requestObject = context.GetType().GetProperty("Request").GetValue(context, null);
				BhK httpContext = new BhK(requestObject);

				this.request = new BhM(httpContext, readAsyncSupport);
				var responseObject = context.GetType().GetProperty("Response").GetValue(context, null);

				response = new Bhd(new BhS(responseObject), readAsyncSupport);

			}
            // Built after the request wrapper so completing the request flushes the same body
            // stream.
            application = new BhB(this.request);
		}

		/// <summary>
		/// Returns the current HttpContext.
		/// </summary>
		/// <returns>Returns the current HttpContext.</returns>
        public static Bhg S()
		{
			// Returns null when classic ASP.NET is not loaded or has no current request.
			return Bhx.w();
		}

		/// <summary>
		/// Gets the request object for the current HTTP request.
		/// </summary>
		public virtual BhM pU()
		{
			return this.request;
		}

		/// <summary>
		/// Gets the response object for the current HTTP response.
		/// </summary>
		public virtual Bhd pd()/*Response*/ 
		{
			return response; 
		}

        /// <summary>
		/// Gets the application object for the current HTTP application.
		/// </summary>
        public virtual BhB pG/*ApplicationInstance*/()
        {
         	return application;
        }
	}
}
