namespace alviVia
{
    /// <summary>
    /// Base of the sync clients that move one message or file over their connection (SMTP, POP,
    /// OFTP): the stream the outgoing message is read from (I; C names a file for it), the stream
    /// an incoming one is written to (f), the SASL authentication mechanism (R / Or: 0 user and
    /// password, 1 CRAM-MD5, 2 NTLM, 3 APOP, 4 PLAIN, 5 DIGEST-MD5, 6 Kerberos, 7 XOAUTH2) and the
    /// engine that owns it (TZ).
    /// </summary>
    internal partial class exM : exd
    {
        /// <summary>The stream the outgoing message is read from (null: the engine's own text).</summary>
        protected internal BSi I;
        /// <summary>The stream an incoming message is written to (null: the engine keeps it).</summary>
        protected internal BSi f;
        /// <summary>The engine that owns this client and gets its events.</summary>
        protected internal object owner;
        private int authMechanism;

        public exM(object ownerEngine, object context) : base(ownerEngine, context)
        {
            owner = ownerEngine;
        }

        /// <summary>Sets the engine that owns this client.</summary>
        public virtual void TZ(object ownerEngine)
        {
            owner = ownerEngine;
        }

        /// <summary>The file C named for the outgoing message, until it is opened (Tq).</summary>
        protected internal string inputFile;

        /// <summary>Reads the outgoing message from a file (opened when the message is sent, see Tq).</summary>
        public void C(string path)
        {
            if (!System.IO.File.Exists(path)) throw new ewr(303, "Could not find file '" + path + "'.");
            I = null;
            inputFile = path;
        }

        /// <summary>The stream the outgoing message is read from: I, else the file C named, opened now (null: the engine's own text).</summary>
        protected internal BSi Tq()
        {
            if (I == null && inputFile != null) I = new BSS(inputFile);
            inputFile = null;
            return I;
        }

        /// <summary>The authentication mechanism (see the class notes).</summary>
        public int R()
        {
            return authMechanism;
        }

        public void Or(int mechanism)
        {
            if (mechanism < 0 || mechanism > 7) throw new ewr(202, "Invalid value for AuthMechanism.");
            authMechanism = mechanism;
        }

        /// <summary>Starts an action: an error an earlier one recorded no longer counts.</summary>
        public void Oh()
        {
            vdv = null;
        }

        /// <summary>Ends an action: an error recorded meanwhile is thrown (and cleared).</summary>
        public void Op()
        {
            i();
        }

        /// <summary>Closes the connection (without a protocol goodbye).</summary>
        public void vZ()
        {
            OW(false);
        }
    }
}
