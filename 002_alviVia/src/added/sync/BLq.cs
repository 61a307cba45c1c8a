namespace alviVia
{
    /// <summary>The owner of the sync Cargo-IMP validator engine (Bwa): the public validator component, told of errors.</summary>
    internal interface BLq
    {
        void FireError(int errorCode, string description);
    }
}
