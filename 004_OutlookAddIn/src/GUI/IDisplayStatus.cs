namespace OutlookAddIn.GUI
{
    /// <summary>
    /// The text of the add-in's status line.
    /// </summary>
    public interface IDisplayStatus
    {
        string GetDisplayStatus();
    }
}
