using System.IO;

namespace alviVia
{
    /// <summary>
    /// The sync engine's file output stream: a BSi over a file opened for writing, as the
    /// DataStream twin FileOutputDataStream (FileStream.cs) opens it (created or emptied, or
    /// appended to; not shared).
    /// </summary>
    internal sealed class BSC : BSi
    {
        public BSC(string path) : this(path, false)
        {
        }

        public BSC(Bhq file) : this(file.hI(), false)
        {
        }

        public BSC(Bhq file, bool append) : this(file.he(), append)
        {
        }

        public BSC(string path, bool append)
            : base(Bhq.B(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, FileShare.None))
        {
        }
    }
}
