using System;
using System.IO;

namespace alviVia
{
    /// <summary>
    /// The sync engine's file object: a path with the file-system queries and actions the engine
    /// uses (exists, delete, create, list, size, times, temporary files), handed on to System.IO.
    /// </summary>
    internal sealed class Bhq
    {
        private readonly string path;

        public Bhq(string path)
        {
            this.path = path ?? "";
        }

        public Bhq(string directory, string name)
        {
            this.path = string.IsNullOrEmpty(directory) ? name : Path.Combine(directory, name);
        }

        /// <summary>The name separator as text.</summary>
        public static string hQ()
        {
            return Path.DirectorySeparatorChar.ToString();
        }

        /// <summary>The name separator.</summary>
        public static char hU()
        {
            return Path.DirectorySeparatorChar;
        }

        /// <summary>Opens the file at path as a stream.</summary>
        public static Stream B(string path, FileMode mode, FileAccess access, FileShare share)
        {
            return new FileStream(path, mode, access, share);
        }

        /// <summary>Creates a new empty file with a unique name from prefix and suffix in the temporary directory.</summary>
        public static Bhq o(string prefix, string suffix)
        {
            return j(prefix, suffix, new Bhq(Path.GetTempPath()));
        }

        /// <summary>Creates a new empty file with a unique name from prefix and suffix in directory.</summary>
        public static Bhq j(string prefix, string suffix, Bhq directory)
        {
            string dir = directory == null ? Path.GetTempPath() : directory.path;
            if (suffix == null) suffix = ".tmp";
            while (true)
            {
                string candidate = Path.Combine(dir, prefix + Guid.NewGuid().ToString("N").Substring(0, 12) + suffix);
                try
                {
                    using (new FileStream(candidate, FileMode.CreateNew, FileAccess.Write)) { }
                    return new Bhq(candidate);
                }
                catch (IOException) when (File.Exists(candidate))
                {
                }
            }
        }

        /// <summary>Creates a new empty temporary file in directory.</summary>
        public static Bhq w(string directory)
        {
            return j("tmp", ".tmp", new Bhq(directory));
        }

        /// <summary>The path as given.</summary>
        public string hI()
        {
            return path;
        }

        /// <summary>The full (absolute, normalised) path.</summary>
        public string he()
        {
            return Path.GetFullPath(path);
        }

        /// <summary>The file with its full path.</summary>
        public Bhq hy()
        {
            return new Bhq(he());
        }

        /// <summary>The last name of the path.</summary>
        public string pJ()
        {
            return Path.GetFileName(path.TrimEnd('/', '\\'));
        }

        /// <summary>The directory part of the path (null when there is none).</summary>
        public string px()
        {
            string parent = Path.GetDirectoryName(path.TrimEnd('/', '\\'));
            return string.IsNullOrEmpty(parent) ? null : parent;
        }

        /// <summary>Whether the path is absolute.</summary>
        public bool hm()
        {
            return Path.IsPathRooted(path);
        }

        /// <summary>Whether a file or directory exists at the path.</summary>
        public bool pp()
        {
            return File.Exists(path) || Directory.Exists(path);
        }

        /// <summary>Whether the path is an existing file.</summary>
        public bool hN()
        {
            return File.Exists(path);
        }

        /// <summary>Whether the path is an existing directory.</summary>
        public bool hl()
        {
            return Directory.Exists(path);
        }

        /// <summary>The size of the file in bytes (0 when it does not exist).</summary>
        public long pZ()
        {
            return File.Exists(path) ? new FileInfo(path).Length : 0;
        }

        /// <summary>The last write time in milliseconds since 1970 (0 when it does not exist).</summary>
        public long hs()
        {
            if (!pp()) return 0;
            return (long)(File.GetLastWriteTimeUtc(path) - Epoch).TotalMilliseconds;
        }

        /// <summary>Sets the last write time, in milliseconds since 1970.</summary>
        public void X(long millis)
        {
            DateTime time = Epoch.AddMilliseconds(millis);
            if (Directory.Exists(path)) Directory.SetLastWriteTimeUtc(path, time);
            else File.SetLastWriteTimeUtc(path, time);
        }

        private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>Creates the file if it does not exist; true when it was created.</summary>
        public bool hK()
        {
            try
            {
                using (new FileStream(path, FileMode.CreateNew, FileAccess.Write)) { }
                return true;
            }
            catch (IOException)
            {
                return false;
            }
        }

        /// <summary>Creates the directory and its missing parents; true when it exists afterwards.</summary>
        public bool hT()
        {
            try
            {
                Directory.CreateDirectory(path);
                return true;
            }
            catch (IOException)
            {
                return false;
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }
        }

        /// <summary>Deletes the file or empty directory; true when it is gone.</summary>
        public bool ph()
        {
            try
            {
                if (Directory.Exists(path)) Directory.Delete(path);
                else if (File.Exists(path)) File.Delete(path);
                else return false;
                return true;
            }
            catch (IOException)
            {
                return false;
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }
        }

        /// <summary>The names in the directory (null when it is not one).</summary>
        public string[] hO()
        {
            if (!Directory.Exists(path)) return null;
            string[] entries = Directory.GetFileSystemEntries(path);
            for (int i = 0; i < entries.Length; i++) entries[i] = Path.GetFileName(entries[i]);
            return entries;
        }

        /// <summary>The files and directories in the directory (null when it is not one).</summary>
        public Bhq[] hv()
        {
            if (!Directory.Exists(path)) return null;
            string[] entries = Directory.GetFileSystemEntries(path);
            Bhq[] files = new Bhq[entries.Length];
            for (int i = 0; i < entries.Length; i++) files[i] = new Bhq(entries[i]);
            return files;
        }

        public override string ToString()
        {
            return path;
        }
    }
}
