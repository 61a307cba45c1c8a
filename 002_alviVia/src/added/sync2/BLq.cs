namespace alviVia
{
    /// <summary>Marks the public sync Cargo-IMP validator component (no members are called through it).</summary>
    internal interface BLq
    {
    }
}
