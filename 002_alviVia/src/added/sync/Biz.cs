namespace alviVia
{
    /// <summary>Marks the public sync VDA validator component (no members are called through it).</summary>
    internal interface Biz
    {
    }
}
