namespace alviVia
{
    /// <summary>Line-ending and empty-array constants of the sync engine.</summary>
    internal static class ewo
    {
        /// <summary>No bytes.</summary>
        public static readonly byte[] j = new byte[0];
        /// <summary>A line break, CR LF, as text.</summary>
        public static readonly string y = "\r\n";
        /// <summary>A line break, CR LF.</summary>
        public static readonly byte[] ved = { 13, 10 };
        /// <summary>The end of a header block, CR LF CR LF.</summary>
        public static readonly byte[] k = { 13, 10, 13, 10 };
        /// <summary>A bare line feed as text (the end of an SCP control line).</summary>
        public static readonly string E = "\n";
        /// <summary>A bare line feed.</summary>
        public static readonly byte[] L = { 10 };
    }
}
