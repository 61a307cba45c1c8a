namespace alviVia
{
    /// <summary>
    /// Charset conversions for the public string views of byte properties: bytes to text and
    /// back in a component's charset (UTF-8 when none is named).
    /// </summary>
    internal static class BSx
    {
        /// <summary>The text that data stands for in charset ("" for no data).</summary>
        public static string V(byte[] data, string charset)
        {
            return data == null ? "" : ewa.Uv(data, charset);
        }

        /// <summary>text as bytes in charset (an empty array for null).</summary>
        public static byte[] L(string text, string charset)
        {
            return text == null ? new byte[0] : ewa.UF(text, charset);
        }
    }
}
