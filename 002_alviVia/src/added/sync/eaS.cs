namespace alviVia
{
    /// <summary>
    /// Where a sync S/MIME decoder stage (eoo decrypting, eoq decompressing) hands its output on:
    /// the next stage (eor). Each takes a block of data and whether it is the last one.
    /// </summary>
    internal interface eaS
    {
        void AZ(byte[] data, int offset, int length, bool finish);

        void Ws(byte[] data, int offset, int length, bool finish);

        void Wb(byte[] data, int offset, int length, bool finish);
    }
}
