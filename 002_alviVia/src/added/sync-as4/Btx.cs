namespace alviVia
{
    /// <summary>A trust service provider of a trust list (BtL): its name, trade name, address and services (Btt).</summary>
    internal sealed class Btx
    {
        private string name = "", tradeName = "", address = "";
        private readonly Bha services = new Bha();

        public void t(string value) { name = value; }
        public void w(string value) { tradeName = value; }
        public void H(string value) { address = value; }
        public void o(Btt service) { services.Add(service); }
    }
}
