namespace alviVia
{
    /// <summary>Marks the public sync Cargo-IMP translator component (no members are called through it).</summary>
    internal interface BLY
    {
    }
}
