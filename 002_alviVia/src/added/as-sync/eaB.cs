namespace alviVia
{
    /// <summary>Reads the recipients of an encrypted message and reports each to the owner (eaf.WQ: issuer, serial number, subject key identifier, key encryption algorithm by name, or by OID with E(true)).</summary>
    internal sealed class eaB : eiY
    {
        private readonly eaf owner;
        private bool useOids;

        public eaB(eaf owner)
        {
            this.owner = owner;
        }

        public void E(bool value)
        {
            useOids = value;
        }

        public void We(byte[] data, int offset, int length)
        {
        }

        public void n(string headers, BSi input)
        {
            edB all = new edB();
            byte[] chunk = new byte[65536];
            int count;
            while ((count = input.TJ(chunk)) > 0) all.Af(chunk, 0, count);
            byte[] data = all.V();
            if (headers.ToLowerInvariant().Contains("content-transfer-encoding: base64") || eor.H(data, 0, data.Length)) data = new eoz().a(data, 0, data.Length);
            ehB parser = new ehB(this);
            parser.w(data);
            eKz envelope = parser.wbp.A as eKz;
            if (envelope == null) throw new ewr(10193, "Data is not encrypted data!");
            for (int i = 0; i < envelope.t.a(); i++)
            {
                eKo recipient = (eKo)envelope.t.w(i);
                string algorithm = recipient.s.s.a;
                if (owner != null)
                    owner.WQ(egw.B(recipient.k.Y.s), ewa.Bt(recipient.k.k.v), ewa.Bt(recipient.j.v), useOids ? algorithm : eKP.w(algorithm));
            }
        }
    }
}
