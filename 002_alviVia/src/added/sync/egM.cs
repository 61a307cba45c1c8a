namespace alviVia
{
    /// <summary>An X.509 certificate extension: its OID, DER value and critical flag.</summary>
    internal class egM : ede
    {
        private readonly string oid;
        private readonly byte[] value;
        private readonly bool critical;

        public egM(string oid, byte[] value, bool critical)
        {
            this.oid = oid ?? "";
            this.value = value ?? new byte[0];
            this.critical = critical;
        }

        /// <summary>The extension's OID.</summary>
        public string n()
        {
            return oid;
        }

        /// <summary>The extension's value (DER).</summary>
        public byte[] i()
        {
            return value;
        }

        /// <summary>Whether the extension is critical.</summary>
        public bool E()
        {
            return critical;
        }

        /// <summary>A copy with its own value array.</summary>
        public override object Clone()
        {
            return new egM(oid, (byte[])value.Clone(), critical);
        }
    }
}
