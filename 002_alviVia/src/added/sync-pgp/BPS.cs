namespace alviVia
{
    /// <summary>
    /// The reading side of the sync OpenPGP packet streams (twin of the async JiK): one byte (xh,
    /// -1 at the end) or up to count bytes into a buffer (Ic, the count read, -1 at the end). The
    /// stream packets (BJL) and the armour (BPt) read through it from the packet before them.
    /// </summary>
    internal interface BPS
    {
        int xh();
        int Ic(byte[] buffer, int count);
    }

    /// <summary>
    /// The writing side of the sync OpenPGP packet streams (twin of the async Jih): count bytes of a
    /// buffer (Ib), a flush (xZ), and the end of the data (rr; true passes the end on).
    /// </summary>
    internal interface BPC
    {
        void Ib(byte[] buffer, int count);
        void xZ();
        void rr(bool final);
    }

    /// <summary>Progress of the OpenPGP armour (BPt): the bytes handled so far.</summary>
    internal interface BPK
    {
        void rp(long count);
    }

    /// <summary>
    /// What the sync OpenPGP keyring (BJd) and key (BPx) report to the engine that loads them (twin
    /// of the async JiS): errors, log lines and warnings, each key part stored, and a key selected
    /// by partner id.
    /// </summary>
    internal interface BPu
    {
        void FireError(int code, string description);
        void g(string message);
        void q(string warning);
        void R(BPx key, bool isPublic, bool isSecret);
        void n(string partnerId);
    }

    internal sealed partial class BPx
    {
        private BPu xpk;
    }
}
