namespace alviVia
{
    /// <summary>The owner of the sync Cargo-IMP translator engine (Bwo): the public translator component, told of errors.</summary>
    internal interface BLY
    {
        void FireError(int errorCode, string description);
    }
}
