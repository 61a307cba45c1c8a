/*
 * Reads the whole input before parsing, because the recipient list can only be read from the
 * complete structure; S and i differ only in whether the reads are awaited. The bytes are decoded
 * when needed, parsed with rP, and each recipient found is passed to the owner.
 */
using System.Threading.Tasks;

namespace alviVia
{
    /// <summary>Reads the recipients of an encrypted message and reports each to the owner (JSf.cb: issuer, serial number, subject key identifier, key encryption algorithm by name, or by OID with B(true)); the twin of the sync eaB.</summary>
    internal sealed class JSB : oN
    {
        private readonly JSf owner;
        private bool useOids;

        public JSB(JSf owner)
        {
            this.owner = owner;
        }

        public void B(bool value)
        {
            useOids = value;
        }

        /// <summary>
        /// Returns a completed task without using the bytes; recipients are read only through S and
        /// i.
        /// </summary>
        public Task cK(byte[] data, int offset, int count)
        {
            return Task.FromResult(0);
        }

        public void S(string headers, JaJ input)
        {
            Jqz all = new Jqz();
            byte[] chunk = new byte[65536];
            int count;
            while ((count = input.Wd(chunk)) > 0) all.k(chunk, 0, count);
            Report(headers, all.H());
        }

        public async Task i(string headers, JaJ input)
        {
            Jqz all = new Jqz();
            byte[] chunk = new byte[65536];
            int count;
            while ((count = await input.WG(chunk)) > 0) all.k(chunk, 0, count);
            Report(headers, all.H());
        }

        private void Report(string headers, byte[] data)
        {
            if (headers.ToLowerInvariant().Contains("content-transfer-encoding: base64") || Jhr.a(data, 0, data.Length)) data = new Jhz().E(data, 0, data.Length);
            rP parser = new rP(this);
            parser.F(data);
            va envelope = parser.gon.v as va;
            // When the parsed content is not a va, error 10193 is thrown before any recipient is
            // reported.
            if (envelope == null) throw new Jqo(10193, "Data is not encrypted data!");
            for (int i = 0; i < envelope.n.n(); i++)
            {
                vf recipient = (vf)envelope.n.Y(i);
                string algorithm = recipient.X.I.t;
                // With no owner the recipients are still read and cast, so malformed data can
                // still throw here.
                if (owner != null)
                    owner.cb(Na.V(recipient.P.v.P), JqY.Uh(recipient.P.W.s), JqY.Uh(recipient.x.s), useOids ? algorithm : av.S(algorithm));
            }
        }
    }
}
