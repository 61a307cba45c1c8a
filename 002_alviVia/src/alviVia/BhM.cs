using System;
using System.IO;
using System.Collections.Specialized;
using System.Collections.Generic;

namespace alviVia
{
	///<summary>
	///Defines the HTTP request information used by the client/server communication.
	///</summary>
	internal class BhM
	{
		/// <summary>
		/// The current HTTP request.
		/// </summary>
		private BhK request = null;

		/// <summary>
		/// A NameValueCollection of all request headers.
		/// </summary>
		private NameValueCollection headers = null;

		/// <summary>
		/// Set only when synchronous IO is disallowed; the body is then read through Bhw, which
		/// blocks on the async calls.
		/// </summary>
		private Bhw asyncStream = null;

		/// <summary>
		/// Protected constructor.
		/// </summary>
		protected BhM()
		{
		}

		/// <summary>
		/// Constructs a new instance.
		/// <param name="request">The request that represents the current HTTP request.</param>
		/// <param name="allowSynchronousIO">Whether the request body may be read synchronously.</param>
		/// </summary>
		public BhM(BhK request, bool allowSynchronousIO)
		{
			this.request = request;
			if (!allowSynchronousIO)
			{
				asyncStream = new Bhw(request.S());
			}
		}

		/// <summary>
		/// The stream that contains the entity body data included in the HTTP request.
		/// </summary>
		public virtual Stream pK()
		{
			return asyncStream == null ? request.S() : asyncStream;
		}

		/// <summary>
		/// The host name of the current request.
		/// </summary>
		public virtual string pI()
		{
			return request.a().j();
		}

		/// <summary>
		/// The current working directory, used as the application path.
		/// </summary>
		public virtual string py()
		{
			return System.Environment.CurrentDirectory;
		}

		/// <summary>
		/// The collection of HTTP request headers.
		/// </summary>
		public virtual NameValueCollection pe()
		{
			// The collection is rebuilt from the request headers on every call, so a reference
			// returned earlier reflects the latest contents.
			if( headers == null )
				headers = new NameValueCollection();
			else
				headers.Clear();
			foreach (KeyValuePair<string, string> header in request.M())
			{
				headers.Add(header.Key.ToString(), header.Value.ToString());
			}
			return headers;
		}

		/// <summary>
		/// Adds a header to the request header collection.
		/// </summary>
		/// <param name="key">The header name.</param>
		/// <param name="value">The header value. </param>
		public virtual void L(string key, string value)
		{
			// This changes the wrapper's own dictionary, which pe copies from, and not the live
			// request headers.
			request.M().Add(key, value);
		}
            
		/// <summary>
		/// Flushes the request body stream.
		/// </summary>
		public virtual void n()
		{
			request.S().Flush();
		}

		/// <summary>
		/// Returns the request body stream.
		/// </summary>
		public virtual Stream pl()
		{
			return pK();
		}

		/// <summary>
		/// Returns the request body stream.
		/// </summary>
		/// <param name="isPost">Is post </param>
		public virtual Stream w(bool isPost)
		{
			return pK();
		}
		
	}
}
