using System;
using System.IO;
using System.Threading.Tasks;

namespace alviVia {
	/// <summary>
	/// Content buffer of a MIME part or message body. It holds its bytes in memory and moves them
	/// to a temporary file in its temp folder once they pass 1 MB; it may also start out as an
	/// existing file, which it reads but never changes (the first write starts its own storage).
	/// R gives a stream that appends, V a stream that reads from the start; closing either leaves
	/// the buffer open. B releases the storage.
	/// </summary>
	internal sealed class JMv {
		private const int MemoryLimit = 1 << 20;
		private string tempFolder;
		private readonly string namePrefix;
		private string sourceFile;
		private Stream store;

		/// <summary>An empty buffer whose temporary file, if any, goes to folder and starts with prefix.</summary>
		public JMv(string folder, string prefix) {
			tempFolder = folder ?? "";
			namePrefix = prefix ?? "";
		}

		/// <summary>A buffer holding the content of an existing file.</summary>
		public JMv(string file) {
			sourceFile = file;
			tempFolder = "";
			namePrefix = "";
		}

		/// <summary>Sets the folder of the temporary file.</summary>
		public void a(string folder) {
			tempFolder = folder ?? "";
		}

		/// <summary>Whether the buffer holds no bytes.</summary>
		public bool D() {
			return i() == 0;
		}

		/// <summary>Number of bytes held.</summary>
		public long i() {
			if (store != null) {
				return store.Length;
			}
			if (sourceFile != null && File.Exists(sourceFile)) {
				return new FileInfo(sourceFile).Length;
			}
			return 0;
		}

		/// <summary>Ends a write: what is written is flushed, and V reads it from the start.</summary>
		public void M() {
			if (store != null) {
				store.Flush();
			}
		}

		/// <summary>A stream reading the content from the start.</summary>
		public JaJ V() {
			if (store != null) {
				return new JaJ(new View(store, 0));
			}
			if (sourceFile != null) {
				return new JaJ(new FileStream(sourceFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite));
			}
			return new JaJ(new MemoryStream(new byte[0], false));
		}

		/// <summary>A stream appending to the content.</summary>
		public JaJ R() {
			Storage();
			return new JaJ(new View(store, -1, this));
		}

		/// <summary>Empties the buffer.</summary>
		public void w() {
			Storage();
			store.SetLength(0);
		}

		/// <summary>Releases the storage; the buffer is empty afterwards.</summary>
		public void B() {
			if (store != null) {
				store.Dispose();
				store = null;
			}
			sourceFile = null;
		}

		/// <summary>Appends bytes.</summary>
		public void S(byte[] data) {
			Append(data, 0, data.Length);
		}

		/// <summary>Appends bytes.</summary>
		public Task g(byte[] data) {
			return B(data, 0, data.Length);
		}

		/// <summary>Appends count bytes of data from offset.</summary>
		public async Task B(byte[] data, int offset, int count) {
			Room(count);
			store.Seek(0, SeekOrigin.End);
			await store.WriteAsync(data, offset, count);
		}

		/// <summary>Copies the whole content into target.</summary>
		public async Task n(Jqz target) {
			JaJ source = V();
			try {
				byte[] chunk = new byte[4096];
				int count;
				while ((count = await source.WG(chunk)) > 0) {
					target.k(chunk, 0, count);
				}
			} finally {
				source.QN();
			}
		}

		private void Append(byte[] data, int offset, int count) {
			Room(count);
			store.Seek(0, SeekOrigin.End);
			store.Write(data, offset, count);
		}

		/// <summary>Makes sure the buffer has its own storage; content read from a file is copied into it.</summary>
		private void Storage() {
			if (store != null) {
				return;
			}
			store = new MemoryStream();
			if (sourceFile != null) {
				if (File.Exists(sourceFile)) {
					using (FileStream file = new FileStream(sourceFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)) {
						Room(file.Length);
						file.CopyTo(store);
					}
				}
				sourceFile = null;
			}
		}

		/// <summary>Moves the content to a temporary file when count more bytes would pass the memory limit.</summary>
		private void Room(long count) {
			Storage();
			if (!(store is MemoryStream) || store.Length + count <= MemoryLimit) {
				return;
			}
			string folder = tempFolder.Length > 0 ? tempFolder : Path.GetTempPath();
			string path = Path.Combine(folder, namePrefix + Guid.NewGuid().ToString("N") + ".tmp");
			FileStream file = new FileStream(path, FileMode.CreateNew, FileAccess.ReadWrite, FileShare.Read, 4096, FileOptions.DeleteOnClose);
			store.Position = 0;
			store.CopyTo(file);
			store.Dispose();
			store = file;
		}

		/// <summary>A view of the storage with its own position; closing it leaves the storage open.</summary>
		private sealed class View : Stream {
			private readonly JMv owner;
			private Stream inner;
			private long position;

			/// <summary>position -1 starts at the end.</summary>
			internal View(Stream inner, long position, JMv owner = null) {
				this.inner = inner;
				this.owner = owner;
				this.position = position < 0 ? inner.Length : position;
			}

			private Stream Inner() {
				// A writer follows the buffer when it moved its bytes to a file.
				if (owner != null && owner.store != null) {
					inner = owner.store;
				}
				return inner;
			}

			public override bool CanRead { get { return owner == null; } }
			public override bool CanSeek { get { return true; } }
			public override bool CanWrite { get { return owner != null; } }
			public override long Length { get { return Inner().Length; } }
			public override long Position { get { return position; } set { position = value; } }

			public override int Read(byte[] buffer, int offset, int count) {
				Stream s = Inner();
				s.Position = position;
				int read = s.Read(buffer, offset, count);
				position += read;
				return read;
			}

			public override void Write(byte[] buffer, int offset, int count) {
				owner.Room(count);
				Stream s = Inner();
				if (position > s.Length) {
					position = s.Length;
				}
				s.Position = position;
				s.Write(buffer, offset, count);
				position += count;
			}

			public override long Seek(long offset, SeekOrigin origin) {
				position = origin == SeekOrigin.Begin ? offset : origin == SeekOrigin.Current ? position + offset : Inner().Length + offset;
				return position;
			}

			public override void SetLength(long value) {
				Inner().SetLength(value);
			}

			public override void Flush() {
				Inner().Flush();
			}
		}
	}
}
