namespace alviVia
{
    /// <summary>
    /// An attachment of the sync AS2 engines: a MIME part (exv) made from a file to send, or by a
    /// received message while it parses. R is the stream it is sent from, L sets the stream its
    /// received data is written to, and M gives the whole Content-Type with its parameters.
    /// </summary>
    internal sealed class Bdx : exv
    {
        public Bdx(bool inMemory, exY owner) : base(inMemory, owner)
        {
        }

        /// <summary>An attachment read from a file, typed by the file's extension.</summary>
        public Bdx(string path)
        {
            gk(path);
            i(gJ(path)[0]);
        }

        /// <summary>The stream the attachment is sent from (null when none).</summary>
        public BSi R()
        {
            return hh();
        }

        /// <summary>Sets the stream the received data is written to.</summary>
        public void L(BSi stream)
        {
            gd(stream);
        }

        /// <summary>The Content-Type with its parameters.</summary>
        public new string M()
        {
            return HeaderContentType();
        }
    }
}
