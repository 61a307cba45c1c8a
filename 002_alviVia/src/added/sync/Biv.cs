namespace alviVia
{
    /// <summary>Marks the public sync VDA reader component (no members are called through it).</summary>
    internal interface Biv
    {
    }
}
