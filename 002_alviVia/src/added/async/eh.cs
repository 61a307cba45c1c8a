using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;

namespace alviVia
{
	/// <summary>
	/// The response of an eS context: a classic System.Web.HttpResponse or an ASP.NET Core
	/// HttpResponse, reached through reflection.
	/// </summary>
	internal class eh
	{
		private readonly object response;
		private readonly bool classic;
		private readonly bool allowSynchronousIO;

		public eh(object response, bool classic, bool allowSynchronousIO)
		{
			this.response = response;
			this.classic = classic;
			this.allowSynchronousIO = allowSynchronousIO;
		}

		private PropertyInfo Property(string name)
		{
			return this.response.GetType().GetProperty(name);
		}

		private object Call(string name, Type[] types, params object[] args)
		{
			return this.response.GetType().GetMethod(name, types).Invoke(this.response, args);
		}

		/// <summary>Sets the status code.</summary>
		public virtual void cI(int statusCode)
		{
			if (this.response != null) Property("StatusCode").SetValue(this.response, statusCode, null);
		}

		/// <summary>The status code.</summary>
		public virtual int cI()
		{
			return this.response == null ? 0 : (int)Property("StatusCode").GetValue(this.response, null);
		}

		/// <summary>The stream of the response body.</summary>
		public virtual Stream cQ()
		{
			if (this.response == null) return null;
			Stream body = (Stream)Property(this.classic ? "OutputStream" : "Body").GetValue(this.response, null);
			return this.allowSynchronousIO || body == null ? body : new SyncOverAsync(body);
		}

		/// <summary>Sets a response header.</summary>
		public virtual void K(string name, string value)
		{
			if (this.response == null) return;
			if (this.classic)
			{
				Call("AddHeader", new[] { typeof(string), typeof(string) }, name, value);
				return;
			}
			// IHeaderDictionary: the indexer takes a StringValues, built from the string.
			object headers = Property("Headers").GetValue(this.response, null);
			PropertyInfo item = null;
			foreach (Type i in new[] { headers.GetType() }.Concat(headers.GetType().GetInterfaces()))
			{
				item = i.GetProperty("Item", new[] { typeof(string) });
				if (item != null && item.CanWrite) break;
			}
			item.SetValue(headers, Activator.CreateInstance(item.PropertyType, value), new object[] { name });
		}

		/// <summary>Writes bytes to the response body.</summary>
		public virtual void cy(byte[] data)
		{
			if (this.response == null) return;
			if (this.classic) Call("BinaryWrite", new[] { typeof(byte[]) }, data);
			else cQ().Write(data, 0, data.Length);
		}

		/// <summary>Writes text (UTF-8 for a Core response) to the response body.</summary>
		public virtual void ce(string text)
		{
			if (this.response == null) return;
			if (this.classic) Call("Write", new[] { typeof(string) }, text);
			else cy(Encoding.UTF8.GetBytes(text));
		}

		/// <summary>Sends what is buffered to the client.</summary>
		public virtual void cK()
		{
			if (this.response == null) return;
			if (this.classic) Call("Flush", Type.EmptyTypes);
			else cQ().Flush();
		}

		/// <summary>Ends the response (classic HttpResponse.End); a Core response has no End.</summary>
		public virtual void cy()
		{
			if (!this.classic) throw new Exception("End() is not supported for CoreCLR.");
			if (this.response != null) Call("End", Type.EmptyTypes);
		}

		/// <summary>
		/// A body stream of a host that refuses synchronous IO: each call runs the stream's async
		/// counterpart and waits for it.
		/// </summary>
		internal sealed class SyncOverAsync : Stream
		{
			private readonly Stream inner;

			public SyncOverAsync(Stream inner)
			{
				this.inner = inner;
			}

			public override bool CanRead { get { return inner.CanRead; } }
			public override bool CanSeek { get { return inner.CanSeek; } }
			public override bool CanWrite { get { return inner.CanWrite; } }
			public override long Length { get { return inner.Length; } }
			public override long Position { get { return inner.Position; } set { inner.Position = value; } }
			public override void Flush() { inner.FlushAsync().GetAwaiter().GetResult(); }
			public override int Read(byte[] buffer, int offset, int count) { return inner.ReadAsync(buffer, offset, count).GetAwaiter().GetResult(); }
			public override void Write(byte[] buffer, int offset, int count) { inner.WriteAsync(buffer, offset, count).GetAwaiter().GetResult(); }
			public override long Seek(long offset, SeekOrigin origin) { return inner.Seek(offset, origin); }
			public override void SetLength(long value) { inner.SetLength(value); }
		}
	}
}
