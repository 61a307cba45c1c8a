namespace alviVia
{
    /// <summary>A position in EDI input: line (W) and column (E), both counted from 0.</summary>
    internal sealed class BLB
    {
        /// <summary>The line.</summary>
        public int W;
        /// <summary>The column within the line.</summary>
        public int E;
    }
}
