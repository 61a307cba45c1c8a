using System;
using System.Collections.Concurrent;
using System.Reflection;

namespace alviVia
{
	/// <summary>
	/// The HTTP context a receiving engine reads its request from and writes its reply to: either
	/// the current classic ASP.NET context (j()) or an ASP.NET Core HttpContext handed in by the
	/// caller. Both are reached through reflection, so neither web stack is loaded by this library.
	/// </summary>
	internal class eS
	{
		private static readonly ConcurrentDictionary<string, Type> typeCache = new ConcurrentDictionary<string, Type>();

		private eN request = null;
		private eh response = null;
		private Control control = null;

		protected eS()
		{
		}

		/// <summary>
		/// Wraps an ASP.NET Core HttpContext. Synchronous IO is used only where the host's
		/// IHttpBodyControlFeature allows it; otherwise the streams are driven through their async calls.
		/// </summary>
		public eS(object context)
		{
			if (context != null)
			{
				Type type = FindType("Microsoft.AspNetCore.Http.HttpContext");
				if (type == null || !type.IsAssignableFrom(context.GetType()))
					throw new Jqo("Only accept Microsoft.AspNetCore.Http.HttpContext");
			}
			bool allowSynchronousIO = false;
			object features = context.GetType().GetProperty("Features").GetValue(context, null);
			if (features != null)
			{
				try
				{
					Type featureType = FindType("Microsoft.AspNetCore.Http.Features.IHttpBodyControlFeature");
					MethodInfo get = features.GetType().GetInterface("IFeatureCollection").GetMethod("Get").MakeGenericMethod(featureType);
					object bodyControl = get.Invoke(features, null);
					if (bodyControl != null)
						allowSynchronousIO = (bool)featureType.GetProperty("AllowSynchronousIO").GetValue(bodyControl, null);
				}
				catch
				{
				}
				this.request = new eN(context.GetType().GetProperty("Request").GetValue(context, null), false, allowSynchronousIO);
				this.response = new eh(context.GetType().GetProperty("Response").GetValue(context, null), false, allowSynchronousIO);
			}
			eN body = this.request;
			// Completing a Core request only flushes the request body stream.
			this.control = new Control(() => { if (body != null) body.Z().Flush(); });
		}

		/// <summary>
		/// The current classic ASP.NET context (System.Web.HttpContext.Current), or null when
		/// System.Web is not loaded or there is no current request.
		/// </summary>
		public static eS j()
		{
			Type type = FindType("System.Web.HttpContext");
			if (type == null) return null;
			object current = type.GetProperty("Current").GetValue(null, null);
			if (current == null) return null;
			eS result = new eS();
			Type t = current.GetType();
			object application = t.GetProperty("ApplicationInstance").GetValue(current, null);
			result.request = new eN(t.GetProperty("Request").GetValue(current, null), true, true);
			result.response = new eh(t.GetProperty("Response").GetValue(current, null), true, true);
			result.control = new Control(() =>
			{
				if (application == null) return;
				MethodInfo complete = application.GetType().GetMethod("CompleteRequest");
				if (complete != null) complete.Invoke(application, null);
			});
			return result;
		}

		/// <summary>The request of this context.</summary>
		public virtual eN ce()
		{
			return this.request;
		}

		/// <summary>The response of this context.</summary>
		public virtual eh cl()
		{
			return this.response;
		}

		/// <summary>The application side of this context, which completes the request.</summary>
		public virtual Control cN()
		{
			return this.control;
		}

		/// <summary>
		/// A type by full name from the assemblies already loaded; only found types are cached, so
		/// one that loads later is still found.
		/// </summary>
		internal static Type FindType(string name)
		{
			Type cached;
			if (typeCache.TryGetValue(name, out cached)) return cached;
			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type t = assembly.GetType(name);
				if (t != null)
				{
					typeCache[name] = t;
					return t;
				}
			}
			return null;
		}

		/// <summary>Ends the processing of a request (classic: HttpApplication.CompleteRequest).</summary>
		internal sealed class Control
		{
			private readonly Action complete;

			public Control(Action complete)
			{
				this.complete = complete;
			}

			public void h()
			{
				this.complete();
			}
		}
	}
}
