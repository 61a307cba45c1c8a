using System.IO;

namespace alviVia
{
    /// <summary>
    /// The sync engine's file input stream: a BSi over a file opened for reading, as the DataStream
    /// twin FileInputDataStream (FileStream.cs) opens it (others may keep reading and writing it).
    /// </summary>
    internal sealed class BSS : BSi
    {
        public BSS(string path)
            : base(Bhq.B(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
        {
        }

        public BSS(Bhq file) : this(file.he())
        {
        }
    }
}
