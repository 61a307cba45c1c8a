namespace alviVia
{
    /// <summary>Marks the sync mail-receiving engines and the POP component; no members are called through it.</summary>
    internal interface eNM
    {
    }
}
