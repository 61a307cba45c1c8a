namespace alviVia
{
    /// <summary>Marks the public sync X12 translator component (no members are called through it).</summary>
    internal interface BNB
    {
    }
}
