using System.IO;

namespace alviVia
{
    /// <summary>The sync engine's buffered output stream: a BSi writing another stream through a BufferedStream (Uv flushes it).</summary>
    internal sealed class BSM : BSi
    {
        public BSM(BSi target) : base(new BufferedStream((Stream)target))
        {
        }
    }
}
