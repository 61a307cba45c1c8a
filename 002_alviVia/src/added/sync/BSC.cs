using System.IO;

namespace alviVia
{
    /// <summary>The sync engine's file output stream: a BSi over a FileStream that creates (or appends to) a file.</summary>
    internal sealed class BSC : BSi
    {
        public BSC(string path) : this(path, false)
        {
        }

        public BSC(Bhq file) : this(file.hI(), false)
        {
        }

        public BSC(Bhq file, bool append) : this(file.hI(), append)
        {
        }

        /// <summary>Opens path for writing: appended to when append, else created or emptied.</summary>
        public BSC(string path, bool append)
            : base(new FileStream(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, FileShare.Read))
        {
        }
    }
}
