/*
 * A JaJ reader whose underlying stream is a JiY over the given source.
 */
using System.IO;
namespace alviVia
{
    // -- Stream Classes --
    internal sealed class Jif : JaJ
    {
        public Jif(JiN source)
            : base(new JiY(source))
        {
        }
    }
} // alviVia
