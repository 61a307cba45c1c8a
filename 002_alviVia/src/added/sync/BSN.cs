using System.IO;

namespace alviVia
{
    /// <summary>The sync engine's output stream into memory: a BSi writing a MemoryStream whose bytes B() gives.</summary>
    internal sealed class BSN : BSi
    {
        public BSN() : base(new MemoryStream())
        {
        }

        /// <summary>The bytes written so far.</summary>
        public byte[] B()
        {
            return ((MemoryStream)k).ToArray();
        }
    }
}
