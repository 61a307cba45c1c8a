namespace alviVia
{
    /// <summary>
    /// The engine of the public sync Cargo-IMP validator (Cargovalidator): the Cargo-IMP reader
    /// (BwK) run over the input, whose errors are the validation errors. Errors that are not about
    /// the message (a version line that cannot be read) go to the owner's Error event.
    /// </summary>
    internal sealed class Bwa : BwK
    {
        private BLq owner = null;

        public Bwa(object source, object config) : base(source, config)
        {
            if (source is BLq)
                owner = (BLq)source;
        }

        /// <summary>Validates the input: parses it against its schema and checks every value.</summary>
        public void t()
        {
            a();
        }

        /// <summary>The errors of the last validation (BwN).</summary>
        public Bha w()
        {
            return g();
        }

        public override void FireError(int code, string description)
        {
            if (owner != null)
                owner.FireError(code, description);
        }
    }
}
