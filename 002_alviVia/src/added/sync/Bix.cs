namespace alviVia
{
    /// <summary>Marks the public sync HL7 writer component (no members are called through it).</summary>
    internal interface Bix
    {
    }
}
