namespace alviVia
{
    /// <summary>Marks the public sync EDIFACT validator component (no members are called through it).</summary>
    internal interface BLr
    {
    }
}
