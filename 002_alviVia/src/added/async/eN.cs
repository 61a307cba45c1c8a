using System;
using System.Collections;
using System.Collections.Specialized;
using System.IO;

namespace alviVia
{
	/// <summary>
	/// The request of an eS context: a classic System.Web.HttpRequest or an ASP.NET Core
	/// HttpRequest, reached through reflection.
	/// </summary>
	internal class eN
	{
		private readonly object request;
		private readonly bool classic;
		private readonly bool allowSynchronousIO;
		private NameValueCollection headers = null;

		public eN(object request, bool classic, bool allowSynchronousIO)
		{
			this.request = request;
			this.classic = classic;
			this.allowSynchronousIO = allowSynchronousIO;
		}

		private object Get(string property)
		{
			return this.request == null ? null : this.request.GetType().GetProperty(property).GetValue(this.request, null);
		}

		/// <summary>
		/// The request headers: the live collection of a classic request; for a Core request a
		/// collection rebuilt from its headers on every call.
		/// </summary>
		public virtual NameValueCollection cb()
		{
			if (this.request == null) return null;
			if (this.classic) return (NameValueCollection)Get("Headers");
			if (this.headers == null) this.headers = new NameValueCollection();
			else this.headers.Clear();
			IEnumerable list = Get("Headers") as IEnumerable;
			if (list != null)
			{
				foreach (object header in list)
				{
					Type t = header.GetType();
					this.headers.Add((string)t.GetProperty("Key").GetValue(header, null), t.GetProperty("Value").GetValue(header, null).ToString());
				}
			}
			return this.headers;
		}

		/// <summary>The client's address (classic UserHostAddress; Core: the Host of the request).</summary>
		public virtual string cs()
		{
			if (this.request == null) return "";
			if (this.classic) return (string)Get("UserHostAddress");
			object host = Get("Host");
			return host == null ? "" : (string)host.GetType().GetProperty("Host").GetValue(host, null);
		}

		/// <summary>The stream of the request body.</summary>
		public virtual Stream Z()
		{
			if (this.request == null) return null;
			Stream body = (Stream)Get(this.classic ? "InputStream" : "Body");
			return this.allowSynchronousIO || body == null ? body : new eh.SyncOverAsync(body);
		}

		/// <summary>The stream of the request body (the flag, whether the request is a POST, changes nothing).</summary>
		public virtual Stream E(bool isPost)
		{
			return Z();
		}

		/// <summary>The physical path of the application (Core: the current directory).</summary>
		public virtual string cc()
		{
			if (!this.classic) return Environment.CurrentDirectory;
			return this.request == null ? "" : (string)Get("PhysicalApplicationPath");
		}
	}
}
