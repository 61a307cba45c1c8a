using System;
using System.IO;
using System.Threading.Tasks;
using System.Reflection;

namespace alviVia
{
	///<summary>
	///Defines the HTTP response information used by the client/server communication.
	///</summary>
    internal class Bhd
    {
		/// <summary>
		/// Represents the current HTTP response.
		/// </summary>
		private BhS response = null;

		/// <summary>
		/// When false, writes and flushes go through WriteAsync and FlushAsync by reflection and
		/// are waited on, because the host refuses synchronous IO.
		/// </summary>
		private bool allowSynchronousIO = true;

		private Bhw asyncStream = null;

		/// <summary>
		/// Protected constructor.
		/// </summary>
		protected Bhd()
		{
		}

		/// <summary>
		/// Constructs a new instance.
		/// <param name="response">The response object that represents the current HTTP response.</param>
		/// <param name="allowSynchronousIO">Whether the response body may be written synchronously.</param>
		/// </summary>
		public Bhd(BhS response, bool allowSynchronousIO)
		{
			this.response = response;
			this.allowSynchronousIO = allowSynchronousIO;

			if (!allowSynchronousIO) asyncStream = new Bhw(response.g());
		}

		/// <summary>
		/// Gets or sets the HTTP response status code.
		/// </summary>
		public virtual void fd (int statusCode)
		{
			response.P(statusCode);
		}
		public virtual int pN ()
		{
			return response.q();
		}

		/// <summary>
		/// The output stream associated with the response object.
		/// </summary>
		public virtual Stream pm()
		{
			return asyncStream == null ? response.g() : asyncStream; 
		}

		/// <summary>
		/// Set a HTTP response header field to a value.
		/// </summary>
		/// <param name="key">The response header name.</param>
		/// <param name="value">The response header value. </param>
		public virtual void IT (string key, string value)
		{
			response.S().n(key, value);
		}

		/// <summary>
		/// Sends binary output to the client.
		/// </summary>
		/// <param name="value">The binary content to send.</param>
		public virtual void fG (byte[] value)
		{
			if( allowSynchronousIO )
			{
				response.g().Write(value, 0, value.Length);
			}
			else
			{
				// The method is looked up again on every call, and Wait blocks the calling thread
				// until the write completes.
				MethodInfo methodWrite = response.g().GetType().GetMethod("WriteAsync",
					new Type[] { typeof(byte[]), typeof(int), typeof(int) });
				Task asyncWriteTask = (Task)methodWrite.Invoke(
					response.g(), new object[] { value, 0, value.Length });
				asyncWriteTask.Wait();
			}
		}
            
		/// <summary>
		/// Sends output to the client.
		/// </summary>
		public virtual void pT()
		{
			if( allowSynchronousIO )
			{
				response.g().Flush();
			}
			else
			{
				MethodInfo methodWrite = response.g().GetType().GetMethod("FlushAsync",
					new Type[] {  });
				Task asyncWriteTask = (Task)methodWrite.Invoke(
					response.g(), new object[] {   });
				asyncWriteTask.Wait();
			}
		}

		/// <summary>
		/// Closes the client connection at the first opportunity.
		/// </summary>
		public virtual void pO()
		{
			response.g().Close();
		}

		/// <summary>
		/// Writes to the output stream.
		/// </summary>
		public virtual void fr(string value)
		{
			byte[] bytes = System.Text.Encoding.UTF8.GetBytes(value);
			fG(bytes);
		}

		public virtual void pv()
		{
			// The ASP.NET Core response has no End; only the classic wrapper Bhi overrides this.
			throw new Exception("End() is not supported for CoreCLR.");
		}
		
	}
}
