namespace alviVia
{
    /// <summary>Marks the public sync X12 validator component (no members are called through it).</summary>
    internal interface BNM
    {
    }
}
