namespace OutlookAddIn.Service
{
    /// <summary>
    /// Connection settings of the requests to the server.
    /// </summary>
    public interface IServicePointConfig
    {
    }
}
