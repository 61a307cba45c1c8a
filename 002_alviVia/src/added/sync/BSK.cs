using System.IO;

namespace alviVia
{
    /// <summary>The sync engine's input stream over bytes in memory: a BSi reading a read-only MemoryStream.</summary>
    internal sealed class BSK : BSi
    {
        public BSK(byte[] data) : this(data, 0, data == null ? 0 : data.Length)
        {
        }

        /// <summary>Reads length bytes of data from offset.</summary>
        public BSK(byte[] data, int offset, int length)
            : base(new MemoryStream(data ?? new byte[0], offset, length, false))
        {
        }
    }
}
