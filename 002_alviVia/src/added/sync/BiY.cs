namespace alviVia
{
    /// <summary>Marks the public sync EDIFACT and TRADACOMS reader component (no members are called through it).</summary>
    internal interface BiY
    {
    }
}
