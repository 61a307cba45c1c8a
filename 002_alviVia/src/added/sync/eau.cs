namespace alviVia
{
    /// <summary>Marks the owner a sync MIME message (exY) is made for (the AS2 engines); no members are called through it.</summary>
    internal interface eau
    {
    }
}
