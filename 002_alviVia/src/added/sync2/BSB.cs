using System.IO;

namespace alviVia
{
    /// <summary>The sync engine's buffered input stream: a BSi reading another stream through a BufferedStream.</summary>
    internal sealed class BSB : BSi
    {
        public BSB(BSi source) : this((Stream)source)
        {
        }

        public BSB(Stream source) : base(new BufferedStream(source))
        {
        }
    }
}
