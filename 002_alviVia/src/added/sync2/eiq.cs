namespace alviVia
{
    /// <summary>Marks the sync AS3 (EDI over FTP) sending and receiving engines (no members are called through it).</summary>
    internal interface eiq
    {
    }
}
