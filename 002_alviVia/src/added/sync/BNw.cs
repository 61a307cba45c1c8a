namespace alviVia
{
    /// <summary>Marks the public sync X12, TRADACOMS and VDA writer component (no members are called through it).</summary>
    internal interface BNw
    {
    }
}
