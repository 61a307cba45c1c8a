/*
 * Presents a Stream whose synchronous Read, Write and Flush block on the inner stream's ReadAsync,
 * WriteAsync and FlushAsync, which are looked up by reflection once, in the constructor. BhM and
 * Bhd wrap the ASP.NET Core body streams in it when synchronous IO is not allowed. Seek,
 * SetLength, Length and Position pass straight through to the inner stream.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Reflection;

namespace alviVia {
	/// <summary>
	/// This class is used to wrap ASP.Net Core Steam object
	/// </summary>
	internal sealed class Bhw : Stream
    {
		private Stream inner;
		private MethodInfo writeAsyncMethod = null;
		private MethodInfo readAsyncMethod = null;
		private MethodInfo flushAsyncMethod = null;
		public Bhw(Stream stream)
		{
			inner = stream;
			// Each lookup asks for the byte[], int, int overload. If one is not found its field
			// stays null, and Y, R or M throws ewr on first use rather than here.
			writeAsyncMethod = stream.GetType().GetMethod("WriteAsync", new Type[] { typeof(byte[]), typeof(int), typeof(int) });
			readAsyncMethod = stream.GetType().GetMethod("ReadAsync", new Type[] { typeof(byte[]), typeof(int), typeof(int) });
			flushAsyncMethod = stream.GetType().GetMethod("FlushAsync", new Type[] { });
		}
		public override bool CanRead
		{
			get
			{
				return inner.CanRead;
			}
		}

		public override bool CanSeek
		{
			get
			{
				return inner.CanSeek;
			}
		}

		public override bool CanWrite
		{
			get
			{
				return inner.CanWrite;
			}
		}

		public override long Length
		{
			get
			{
				return inner.Length;
			}
		}

		public override long Position
		{
			get
			{
				return inner.Position;
			}

			set
			{
				inner.Position = value;
			}
		}

		public override void Flush()
		{
			M().Wait();
		}

		public override long Seek(long offset, SeekOrigin origin)
		{
			return inner.Seek(offset, origin);
		}

		public override void SetLength(long value)
		{
			inner.SetLength(value);
		}

		public override void Write(byte[] buffer, int offset, int count)
		{
			Y(buffer, offset, count).Wait();
		}

		public override int Read(byte[] buffer, int offset, int count)
		{
			// Wait blocks the calling thread until the read finishes, and a failure surfaces as an
			// AggregateException.
			Task<int> t = R(buffer, offset, count);
			t.Wait();
			return t.Result;
		}
		public override int ReadByte()
		{
	            byte[] b = new byte[1];
				// If zero bytes were read the stream has ended, so -1 is returned as the Stream
				// contract requires; otherwise the single byte is returned as 0 to 255.
				return Read(b, 0, 1) == 0 ? -1 : b[0];
		}
		public Task Y(byte[] buffer, int offset, int count)
		{
			if (writeAsyncMethod != null)
			{
				return writeAsyncMethod.Invoke(inner, new object[] { buffer, offset, count }) as Task;
			}
			throw new ewr("Not avaliable");
		}

		public Task<int> R(byte[] buffer, int offset, int count)
		{
			if (readAsyncMethod != null)
			{
				return readAsyncMethod.Invoke(inner, new object[] { buffer, offset, count }) as Task<int>;
			}
			throw new ewr("Not avaliable");
		}

		public Task M()
		{
			if (flushAsyncMethod != null)
			{
				return flushAsyncMethod.Invoke(inner, new object[] { }) as Task;
			}
			throw new ewr("Not avaliable");
		}

    }
}
