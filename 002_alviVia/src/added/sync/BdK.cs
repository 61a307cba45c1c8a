namespace alviVia
{
    /// <summary>
    /// The EDI payload of the sync AS1/AS2/AS3 engines (the public EDIData wraps it): the data,
    /// held in memory (L / w), in a file (H / P) or read from a stream (R); its EDI type, the
    /// Content-Type it is sent with (M / g); the file name it is sent or received under (D / j);
    /// its name and MIME headers as received (M(string), V); its charset (Od / C(string)); and the
    /// stream received data is written to instead of memory (C()).
    /// </summary>
    internal class BdK : ede
    {
        private byte[] data;
        private string inputFile = "";
        private BSi inputStream;
        private BSi outputStream;
        private string ediType = "";
        private string fileName = "";
        private string name = "";
        private string headers = "";
        private string charset;

        public BdK()
        {
        }

        /// <summary>A payload read from a file, with its EDI type and the file name it is sent under.</summary>
        public BdK(string inputFile, string ediType, string fileName)
        {
            this.inputFile = inputFile ?? "";
            this.ediType = ediType ?? "";
            this.fileName = fileName ?? "";
        }

        /// <summary>A payload held in memory, with its EDI type and the file name it is sent under.</summary>
        public BdK(byte[] data, string ediType, string fileName)
        {
            this.data = data;
            this.ediType = ediType ?? "";
            this.fileName = fileName ?? "";
        }

        /// <summary>The data held in memory (null when the payload is in a file or stream).</summary>
        public byte[] L() { return data; }

        /// <summary>Sets the data held in memory.</summary>
        public void w(byte[] value) { data = value; }

        /// <summary>The file that holds the data ("" when none).</summary>
        public string H() { return inputFile; }

        /// <summary>Sets the file that holds the data.</summary>
        public void P(string path) { inputFile = path ?? ""; }

        /// <summary>The stream the data is read from (null when none).</summary>
        public BSi R() { return inputStream; }

        /// <summary>Sets the stream the data is read from (the component's upload stream).</summary>
        public void R(BSi stream) { inputStream = stream; }

        /// <summary>The stream received data is written to (null: it is kept in memory or a file).</summary>
        public BSi C() { return outputStream; }

        /// <summary>The EDI type: the Content-Type the data is sent with.</summary>
        public string M() { return ediType; }

        /// <summary>Sets the EDI type.</summary>
        public void g(string value) { ediType = value ?? ""; }

        /// <summary>The file name the data is sent or was received under.</summary>
        public string D() { return fileName; }

        /// <summary>Sets the file name the data is sent or was received under.</summary>
        public void j(string value) { fileName = value ?? ""; }

        /// <summary>Sets the payload's name (the path it was stored under when received).</summary>
        public void M(string value) { name = value ?? ""; }

        /// <summary>Sets the MIME headers the payload came with.</summary>
        public void V(string value) { headers = value ?? ""; }

        /// <summary>Sets the charset of the data.</summary>
        public void C(string value) { charset = value; }

        /// <summary>The charset of the data (null when none is known).</summary>
        public override string Od() { return charset; }
    }
}
