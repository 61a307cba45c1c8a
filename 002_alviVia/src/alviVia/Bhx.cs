using System;

using System.Reflection;
using System.Collections.Concurrent;

namespace alviVia
{
	/// <summary>
	/// The HTTP context of a classic ASP.NET application, accessed through reflection.
	/// </summary>
	internal class Bhx : Bhg
	{
		/// <summary>
		/// Searches every loaded assembly for the full type name and caches only successful finds,
		/// so a type that loads later can still be found.
		/// </summary>
		public static Type k(string typeName)
		{
			Type cached = null;

			if (typeCache.TryGetValue(typeName, out cached))
				return cached;

			foreach( Assembly element in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type t = element.GetType(typeName);
				if( t != null)
				{
					typeCache[typeName] = t; 
					return t;
				}
			}
			
			return null;
		}

		/// <summary>
		/// Returns the type of System.Web.HttpContext class.
		/// </summary>
		/// <returns>Returns the type of System.Web.HttpContext class.</returns>
		private static Type GetHttpContextType()
		{
			// A null result is not cached, so the lookup repeats until System.Web.HttpContext is
			// available.
			if (httpContextType != null)
			{
				return httpContextType;
			}

			lock (typeLock)
			{
				if (httpContextType != null)
				{
					return httpContextType;
				}

				httpContextType = k("System.Web.HttpContext");
			}
			return httpContextType;
		}

		static object typeLock = new object();
		static Type httpContextType = null;
		private static ConcurrentDictionary<string, Type> typeCache = new ConcurrentDictionary<string, Type>();


       

		/// <summary>
		/// Returns the current HttpContext.
		/// </summary>
		/// <returns>Returns the current HttpContext.</returns>
        public static Bhx w()
        {
			Bhx globalContext = null;

			Type type = GetHttpContextType();

			if (type != null)
			{
				var current = type.GetProperty("Current").GetValue(null, null);

				if (current != null)
				{
					globalContext = new Bhx(current);

					// Request, response and application are read from HttpContext.Current once and
					// wrapped; each later access goes through these wrappers.
					var applicationInstance = current.GetType().GetProperty("ApplicationInstance").GetValue(current, null);
					globalContext.application = new Bht(applicationInstance);

					var request = current.GetType().GetProperty("Request").GetValue(current, null);
					globalContext.request = new BhL(request);

					var response = current.GetType().GetProperty("Response").GetValue(current, null);
					Bhi responseObjectInternal = new Bhi(response);
					globalContext.response = responseObjectInternal;
				}
			}
            return globalContext;
        }

		private Bht application = null;
		private BhL request = null;
		private Bhi response = null;

		//
		// Private request context state maintained across the entire request processing life cycle.
		//
		private object context = null;

		public Bhx(object context)
		{
			this.context = context;
		}



		public override BhM pU()
		{
			return request;
		}

		/// <summary>
		/// Gets the response object for the current HTTP response.
		/// </summary>
		public override Bhd pd()/*Response*/
		{
			return response;
		}

        /// <summary>
		/// Gets the application object for the current HTTP application.
		/// </summary>
        public override BhB pG/*ApplicationInstance*/()
        {
            return application;
        }
	}
}
