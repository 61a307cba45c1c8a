namespace alviVia
{
    /// <summary>
    /// A metadata-only cloneable class for SCP regular file list.
    /// </summary>
    internal sealed class evv : ede
    {
        /// <summary>
        /// Path and the file name of the file on the server.
        /// </summary>
        public string d = "";
        /// <summary>
        /// The related <c>evu</c> object.
        /// </summary>
        public evu j = null;

        /// <summary>
        /// Not set by the constructor and not carried over by Clone.
        /// </summary>
        public int xkn = 0;

        /// <summary>
        /// Creates a new SCP regular file instance from the path and the related <c>evu</c> object.
        /// </summary>
        public evv(string path, evu owner)
        {
            d = path;
            j = owner;
        }

        /// <summary>
        /// Returns a copy of this class instance.
        /// </summary>
        public override object Clone()
        {
            // The owner reference is shared, not copied; xkn is not copied.
            evv copy = new evv(d, j);
            return copy;
        }
    }
}
