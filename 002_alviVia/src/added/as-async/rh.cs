namespace alviVia
{
    /// <summary>One certificate of signed data (CertificateChoices): a certificate (t), or one of another form (I, whose certificate is I.k.gos), which is not read here.</summary>
    internal sealed class rh : NJ
    {
        public rt t;
        public Other I;

        internal sealed class Other
        {
            public Holder k;
        }

        internal sealed class Holder
        {
            public rt gos;
        }

        internal override void Write(Ber w)
        {
            if (t != null) t.Write(w);
        }
    }
}
