namespace alviVia
{
    /// <summary>An engine that keeps a log (see Bdq): takes a log entry, and writes a named part of its state into a log.</summary>
    internal interface Bdo
    {
        void Iy(string logType, byte[] data);

        bool II(BSL output, string name);
    }
}
