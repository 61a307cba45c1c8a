namespace alviVia
{
    /// <summary>The issuer and serial number that name a certificate in CMS: the issuer's name Y (DER in Y.s) and the serial number k (bytes in k.v).</summary>
    internal sealed class eKi
    {
        public edL.Name Y = new edL.Name(null);
        public edL k = new edL();
    }
}
