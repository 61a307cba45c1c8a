using System.IO;

namespace alviVia
{
    /// <summary>The sync engine's buffered input stream: a BSi reading another stream (a System.IO.Stream converts to a BSi) through a BufferedStream.</summary>
    internal sealed class BSB : BSi
    {
        public BSB(BSi source) : base(new BufferedStream((Stream)source))
        {
        }
    }
}
