namespace OutlookAddIn.Service
{
    /// <summary>
    /// The add-in's requests to its server.
    /// </summary>
    public interface IHttpService
    {
    }
}
