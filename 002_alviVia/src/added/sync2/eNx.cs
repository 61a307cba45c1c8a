namespace alviVia
{
    /// <summary>Marks the sync engines that write XML (the XML EDI format, the AS2 profile manager, the HTML mailer); no members are called through it.</summary>
    internal interface eNx
    {
    }
}
