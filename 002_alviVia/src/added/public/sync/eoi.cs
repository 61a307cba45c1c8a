namespace alviVia
{
    /// <summary>
    /// The common owner role of the sync server engines, which the public MLLP server component
    /// takes (beside Bii) and the file and acknowledgement server event contracts extend. No
    /// caller uses members through it, so it declares none (like eNw).
    /// </summary>
    internal interface eoi
    {
    }
}
