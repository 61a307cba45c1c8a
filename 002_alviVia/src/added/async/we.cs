using System.IO;

namespace alviVia {
	/// <summary>
	/// The output of the async Cargo writer and translator (base of JJo; twin of the sync eLx): what
	/// is written goes to the stream set with n, else to the file set with E (created at the first
	/// write; an existing file only when overwrite, S, is on: error 304), else to memory (M, i).
	/// </summary>
	internal class we : JaJ {
		private JaJ stream = null;
		private MemoryStream memory = new MemoryStream();
		private string fileName = "";
		private bool overwrite = false;
		private FileStream file = null;

		/// <summary>Sets the output stream.</summary>
		public void n(JaJ output) {
			stream = output;
		}

		/// <summary>The bytes written to memory.</summary>
		public byte[] M() {
			return memory.ToArray();
		}

		/// <summary>Sets what memory holds (null or empty: nothing).</summary>
		public void i(byte[] data) {
			memory = new MemoryStream();
			if (data != null) memory.Write(data, 0, data.Length);
		}

		/// <summary>The output file.</summary>
		public string w() {
			return fileName;
		}

		/// <summary>Sets the output file.</summary>
		public void E(string path) {
			fileName = path ?? "";
		}

		/// <summary>An existing output file may be replaced.</summary>
		public bool B() {
			return overwrite;
		}

		public void S(bool value) {
			overwrite = value;
		}

		/// <summary>Back to the start: no stream, no file, nothing in memory.</summary>
		public virtual void Qm() {
			stream = null;
			memory = new MemoryStream();
			fileName = "";
			overwrite = false;
			if (file != null) file.Dispose();
			file = null;
		}

		public override void O(byte[] buffer, int offset, int count) {
			if (stream != null) {
				stream.O(buffer, offset, count);
			} else if (fileName.Length > 0) {
				if (file == null) {
					if (!overwrite && File.Exists(fileName)) throw new Jqo(304, "OutputFile already exists and Overwrite is False.");
					file = new FileStream(fileName, FileMode.Create, FileAccess.Write);
				}
				file.Write(buffer, offset, count);
			} else {
				memory.Write(buffer, offset, count);
			}
		}

		public override void QT() {
			if (stream != null) stream.QT();
			else if (file != null) file.Flush();
		}

		/// <summary>Closes the output stream and the output file.</summary>
		public override void QN() {
			if (stream != null) stream.QN();
			if (file != null) {
				file.Dispose();
				file = null;
			}
		}
	}
}
