using System;
using System.IO;

namespace alviVia {
	/// <summary>
	/// A file or directory path of the async engine, with the questions and operations the engine
	/// asks of it (exists, delete, rename, list, times ...). System.IO does the work. Times are
	/// milliseconds since 1970-01-01 UTC.
	/// </summary>
	internal sealed class Jox {
		private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		private readonly string path;

		public Jox(string path) {
			this.path = path ?? "";
		}

		public Jox(string directory, string name) {
			this.path = string.IsNullOrEmpty(directory) ? name : Path.Combine(directory, name);
		}

		// ----- names -----

		/// <summary>The path as given.</summary>
		public string fX() {
			return path;
		}

		/// <summary>The absolute path.</summary>
		public string fv() {
			return Path.GetFullPath(path);
		}

		/// <summary>The last part of the path (file or directory name).</summary>
		public string C() {
			return Path.GetFileName(path.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar));
		}

		/// <summary>The parent directory's path, or null at the root.</summary>
		public string w() {
			return Path.GetDirectoryName(fv());
		}

		/// <summary>The same file or directory by its absolute path (JuK lists a folder's entries through it).</summary>
		public Jox fO() {
			return new Jox(fv());
		}

		/// <summary>The path is absolute.</summary>
		public bool fQ() {
			return Path.IsPathRooted(path);
		}

		/// <summary>The directory separator as text.</summary>
		public static string ff() {
			return Path.DirectorySeparatorChar.ToString();
		}

		/// <summary>The directory separator.</summary>
		public static char fp() {
			return Path.DirectorySeparatorChar;
		}

		// ----- questions -----

		/// <summary>A file or directory exists at the path.</summary>
		public bool j() {
			return File.Exists(path) || Directory.Exists(path);
		}

		/// <summary>A directory exists at the path.</summary>
		public bool fh() {
			return Directory.Exists(path);
		}

		/// <summary>A file exists at the path.</summary>
		public bool fe() {
			return File.Exists(path);
		}

		/// <summary>A file that can be read exists at the path.</summary>
		public bool fr() {
			if (!File.Exists(path)) return false;
			try {
				using (new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)) {
				}
				return true;
			} catch (IOException) {
				return false;
			} catch (UnauthorizedAccessException) {
				return false;
			}
		}

		/// <summary>The file's length in bytes (0 when there is no file).</summary>
		public long S() {
			return File.Exists(path) ? new FileInfo(path).Length : 0L;
		}

		/// <summary>The names of the entries of the directory (null when it is not one).</summary>
		public string[] fK() {
			if (!Directory.Exists(path)) return null;
			string[] entries = Directory.GetFileSystemEntries(path);
			for (int i = 0; i < entries.Length; i++) entries[i] = Path.GetFileName(entries[i]);
			return entries;
		}

		/// <summary>The names of the entries of the directory that filter takes (null when it is not one).</summary>
		public string[] S(Jot filter) {
			string[] names = fK();
			if (names == null || filter == null) return names;
			return Array.FindAll(names, name => filter.cT(this, name));
		}

		/// <summary>The entries of the directory (null when it is not one).</summary>
		public Jox[] fb() {
			if (!Directory.Exists(path)) return null;
			string[] entries = Directory.GetFileSystemEntries(path);
			Jox[] files = new Jox[entries.Length];
			for (int i = 0; i < entries.Length; i++) files[i] = new Jox(entries[i]);
			return files;
		}

		// ----- times and attributes -----

		private static long Millis(DateTime utc) {
			return (long)(utc - Epoch).TotalMilliseconds;
		}

		private static DateTime FromMillis(long millis) {
			return Epoch.AddMilliseconds(millis);
		}

		/// <summary>Last write time (0 when nothing exists at the path).</summary>
		public long t() {
			return j() ? Millis(File.GetLastWriteTimeUtc(path)) : 0L;
		}

		/// <summary>Last access time (0 when nothing exists at the path).</summary>
		public long u() {
			return j() ? Millis(File.GetLastAccessTimeUtc(path)) : 0L;
		}

		/// <summary>Creation time (0 when nothing exists at the path).</summary>
		public long g() {
			return j() ? Millis(File.GetCreationTimeUtc(path)) : 0L;
		}

		/// <summary>Sets the last write time; false when nothing exists at the path.</summary>
		public bool B(long millis) {
			if (!j()) return false;
			if (fh()) Directory.SetLastWriteTimeUtc(path, FromMillis(millis));
			else File.SetLastWriteTimeUtc(path, FromMillis(millis));
			return true;
		}

		/// <summary>Sets the last access time.</summary>
		public void V(long millis) {
			File.SetLastAccessTimeUtc(path, FromMillis(millis));
		}

		/// <summary>Sets the creation time.</summary>
		public void F(long millis) {
			File.SetCreationTimeUtc(path, FromMillis(millis));
		}

		/// <summary>The file's attributes.</summary>
		public FileAttributes X() {
			return File.GetAttributes(path);
		}

		/// <summary>Sets the file's attributes.</summary>
		public void i(FileAttributes attributes) {
			File.SetAttributes(path, attributes);
		}

		// ----- changes -----

		/// <summary>Deletes the file, or the directory when it is empty; false when nothing was deleted.</summary>
		public bool M() {
			try {
				if (File.Exists(path)) {
					File.Delete(path);
					return true;
				}
				if (Directory.Exists(path)) {
					Directory.Delete(path, false);
					return true;
				}
			} catch (IOException) {
			} catch (UnauthorizedAccessException) {
			}
			return false;
		}

		/// <summary>Creates the directory and any missing parents; false when it could not.</summary>
		public bool fd() {
			try {
				if (Directory.Exists(path)) return false;
				Directory.CreateDirectory(path);
				return true;
			} catch (IOException) {
				return false;
			} catch (UnauthorizedAccessException) {
				return false;
			}
		}

		/// <summary>Renames (moves) the file or directory to target; false when it could not.</summary>
		public bool D(Jox target) {
			try {
				if (File.Exists(path)) File.Move(path, target.path);
				else if (Directory.Exists(path)) Directory.Move(path, target.path);
				else return false;
				return true;
			} catch (IOException) {
				return false;
			} catch (UnauthorizedAccessException) {
				return false;
			}
		}

		// ----- temporary files -----

		/// <summary>Creates an empty file named prefix + a unique part + suffix in directory.</summary>
		public static Jox n(string prefix, string suffix, Jox directory) {
			string dir = directory == null ? Path.GetTempPath() : directory.path;
			while (true) {
				string name = Path.Combine(dir, prefix + Guid.NewGuid().ToString("N").Substring(0, 12) + suffix);
				try {
					using (new FileStream(name, FileMode.CreateNew, FileAccess.Write)) {
					}
					return new Jox(name);
				} catch (IOException) when (File.Exists(name)) {
				}
			}
		}

		/// <summary>Creates an empty file named prefix + a unique part + suffix in the temporary directory.</summary>
		public static Jox Y(string prefix, string suffix) {
			return n(prefix, suffix, null);
		}

		/// <summary>Creates an empty, uniquely named file in directory.</summary>
		public static Jox H(string directory) {
			return n("ipw", ".tmp", new Jox(directory));
		}
	}
}
