namespace OutlookAddIn.Monitors
{
    /// <summary>
    /// A monitor of one mail folder.
    /// </summary>
    public interface IFolderMonitor
    {
    }

    /// <summary>
    /// The monitor of the sent items folder.
    /// </summary>
    public interface ISentItemMonitor
    {
    }
}
