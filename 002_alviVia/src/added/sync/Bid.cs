namespace alviVia
{
    /// <summary>Marks the public sync HL7 reader component (no members are called through it).</summary>
    internal interface Bid
    {
    }
}
