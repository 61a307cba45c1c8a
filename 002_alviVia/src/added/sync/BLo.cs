namespace alviVia
{
    /// <summary>The owner of the sync Cargo-IMP writer engine (Bwr): the public writer component, told of errors and of each piece written.</summary>
    internal interface BLo
    {
        void FireError(int errorCode, string description);
        void FireOutput(byte[] outputData);
    }
}
