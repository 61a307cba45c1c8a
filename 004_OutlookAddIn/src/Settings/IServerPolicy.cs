namespace OutlookAddIn.Settings
{
    /// <summary>
    /// The policy the server sets for the user.
    /// </summary>
    public interface IServerPolicy
    {
    }
}
