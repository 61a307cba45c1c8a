using System.IO;

namespace alviVia
{
    /// <summary>The sync engine's file input stream: a BSi over a FileStream opened for reading.</summary>
    internal sealed class BSS : BSi
    {
        public BSS(string path)
            : base(new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
        {
        }

        public BSS(Bhq file) : this(file.hI())
        {
        }
    }
}
