namespace alviVia
{
	/// <summary>One entry of a directory listing (FTP or SFTP).</summary>
	internal sealed class Kv
	{
		private readonly string dirEntry;
		private readonly string fileName;
		private readonly bool isDir;
		private readonly bool isSymlink;
		private readonly long fileSize;
		private readonly string fileTime;

		public Kv(string dirEntry, string fileName, bool isDir, bool isSymlink, long fileSize, string fileTime)
		{
			this.dirEntry = dirEntry;
			this.fileName = fileName;
			this.isDir = isDir;
			this.isSymlink = isSymlink;
			this.fileSize = fileSize;
			this.fileTime = fileTime;
		}

		/// <summary>An empty entry.</summary>
		public Kv() : this("", "", false, false, 0, "")
		{
		}

		/// <summary>A copy of the entry.</summary>
		public object Clone() { return MemberwiseClone(); }

		/// <summary>The raw listing line.</summary>
		public string B() { return this.dirEntry; }

		/// <summary>The file name.</summary>
		public string o() { return this.fileName; }

		/// <summary>Whether the entry is a directory.</summary>
		public bool V() { return this.isDir; }

		/// <summary>The file size.</summary>
		public long F() { return this.fileSize; }

		/// <summary>The modification time as listed.</summary>
		public string P() { return this.fileTime; }

		/// <summary>Whether the entry is a symbolic link.</summary>
		public bool j() { return this.isSymlink; }
	}
}
