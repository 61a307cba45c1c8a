namespace alviVia
{
    /// <summary>Marks the public sync TRADACOMS translator component (no members are called through it).</summary>
    internal interface Biq
    {
    }
}
