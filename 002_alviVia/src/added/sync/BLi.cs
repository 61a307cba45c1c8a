namespace alviVia
{
    /// <summary>
    /// The events of the AS2 profile manager engine (BwP) under the name it and its component (As2profilemgr) use:
    /// the partner-event contract Jdg (error, partner, property, partner directory).
    /// </summary>
    internal interface BLi : Jdg
    {
    }
}
