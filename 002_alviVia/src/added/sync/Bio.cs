namespace alviVia
{
    /// <summary>Marks the public sync TRADACOMS validator component (no members are called through it).</summary>
    internal interface Bio
    {
    }
}
