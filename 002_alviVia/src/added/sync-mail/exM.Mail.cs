namespace alviVia
{
    /// <summary>What the mail clients (POP eLL, IMAP exJ) keep on exM: the local file a message goes to (H / Oc) and the server's last reply (D).</summary>
    internal partial class exM
    {
        /// <summary>The local file a retrieved message is written to ("" for none).</summary>
        protected internal string localFile = "";
        /// <summary>The last reply line of the server.</summary>
        protected internal string lastReply = "";

        /// <summary>The local file a retrieved message is written to (LocalFile).</summary>
        public new string H() { return localFile; }

        public void Oc(string value) { localFile = value ?? ""; }

        /// <summary>The last reply of the server (LastReply).</summary>
        public new string D() { return lastReply; }
    }
}
