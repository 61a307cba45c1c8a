namespace alviVia
{
    /// <summary>CMS signed data as far as the engines read it: its signers e (ehu items).</summary>
    internal sealed class ehr
    {
        public edL.Set e = new edL.Set();
    }
}
