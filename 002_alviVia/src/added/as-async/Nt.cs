using System;
using Org.BouncyCastle.Asn1;

namespace alviVia
{
    /// <summary>A time of the async CMS structures (UTCTime; E() sets it to now), such as the signing time.</summary>
    internal sealed class Nt : NJ
    {
        private DateTime time = DateTime.UtcNow;

        public void E()
        {
            time = DateTime.UtcNow;
        }

        internal override void Write(Ber w)
        {
            w.Raw(new DerUtcTime(time, 2049).GetDerEncoded());
        }
    }
}
