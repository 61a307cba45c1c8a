namespace alviVia
{
    /// <summary>
    /// The place of a content that is streamed (signed or compressed data written while its content is read): it
    /// is written as the start and end of a constructed OCTET STRING of indefinite length, and the encoding is
    /// split between the two (NS.I), so the content's octet strings go in between.
    /// </summary>
    internal sealed class vz : NJ
    {
        internal override bool Streams()
        {
            return true;
        }

        internal override void Write(Ber w)
        {
            w.Raw(new byte[] { 0x24, 0x80 });
            w.Split();
            w.Raw(new byte[] { 0, 0 });
        }
    }
}
