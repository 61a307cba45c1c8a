namespace alviVia
{
    /// <summary>Marks the public sync HL7 validator component (no members are called through it).</summary>
    internal interface Bit
    {
    }
}
