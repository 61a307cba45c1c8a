namespace alviVia
{
    /// <summary>Marks the public sync VDA translator component (no members are called through it).</summary>
    internal interface Bir
    {
    }
}
