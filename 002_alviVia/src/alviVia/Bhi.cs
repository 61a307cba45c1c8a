using System;
using System.Reflection;
using System.IO;


namespace alviVia
{
	///<summary>
	///Wraps a classic ASP.NET HttpResponse through reflection.
	///</summary>
	internal class Bhi : Bhd
	{
		private Object response = null;

		/// <summary>
		/// Constructs a new instance.
		/// <param name="response">The HttpResponse that represents the current HTTP response.</param>
		/// </summary>
		public Bhi(Object response)
		{
			this.response = response;
		}

		/// <summary>
		/// Gets or sets the HTTP response status code.
		/// </summary>
		public override int pN()
		{
			// Each member looks up its property or method on every call; with no response object
			// they do nothing or return defaults such as status 0 or a null stream.
			if (this.response != null)
			{
				PropertyInfo methodInfoStatusCode = this.response.GetType().GetProperty("StatusCode");
				return (int)methodInfoStatusCode.GetValue(this.response, null);
			}
			return 0;
		}
		public override void fd(int statusCode)
		{
			if (this.response != null)
			{
				PropertyInfo methodInfoStatusCode = this.response.GetType().GetProperty("StatusCode");
				methodInfoStatusCode.SetValue(this.response, statusCode, null);
			}
		}

		/// <summary>
		/// The output stream associated with the response object.
		/// </summary>
		public override Stream pm()
		{
			if (this.response != null)
			{
				PropertyInfo methodInfoOutputStream = this.response.GetType().GetProperty("OutputStream");
				return (Stream)methodInfoOutputStream.GetValue(this.response, null);
			}
			return null;
		}

		/// <summary>
		/// Set a HTTP response header field to a value.
		/// </summary>
		/// <param name="key">The response header name.</param>
		/// <param name="value">The response header value. </param>
		public override void IT(string key, string value)
		{
			if (this.response != null)
			{
				MethodInfo methodInfoAddHeader = this.response.GetType().GetMethod("AddHeader", new Type[] { typeof(string), typeof(string) });
				methodInfoAddHeader.Invoke(this.response, new Object[] { key, value });
			}
		}

		public override void fG(byte[] value)
		{
			if (this.response != null)
			{
				// BinaryWrite hands the bytes to classic ASP.NET output, so the base class's
				// sync/async branching does not apply.
				MethodInfo methodInfoBinaryWrite = this.response.GetType().GetMethod("BinaryWrite", new Type[] { typeof(byte[]) });
				methodInfoBinaryWrite.Invoke(this.response, new Object[] { value });
			}
		}

		/// <summary>
		/// Sends output to the client.
		/// </summary>
		public override void pT()
		{
			if (this.response != null)
			{
				MethodInfo methodInfoFlush = this.response.GetType().GetMethod("Flush");
				methodInfoFlush.Invoke(this.response, null);
			}
		}
		public override void pv()
		{
			if (this.response != null)
			{
				// Classic HttpResponse.End stops the request.
				MethodInfo methodInfoFlush = this.response.GetType().GetMethod("End");
				methodInfoFlush.Invoke(this.response, null);
			}
		}

		/// <summary>
		/// Writes to the output stream.
		/// </summary>
		public override void fr(string value)
		{
			if (this.response != null)
			{
				MethodInfo methodInfoFlush = this.response.GetType().GetMethod("Write", new Type[] { typeof(string) });
				methodInfoFlush.Invoke(this.response, new Object[] { value });
			}
		}

		/// <summary>
		/// Closes the client connection at the first opportunity.
		/// </summary>
		public override void pO()
		{
			if (this.response != null)
			{
				MethodInfo methodInfoClose = this.response.GetType().GetMethod("Close");
				methodInfoClose.Invoke(this.response, null);
			}
		}
	}
}
