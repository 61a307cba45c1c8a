namespace alviVia
{
    /// <summary>Marks the public sync Cargo-IMP writer component (no members are called through it).</summary>
    internal interface BLo
    {
    }
}
