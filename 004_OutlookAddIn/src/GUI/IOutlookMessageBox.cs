namespace OutlookAddIn.GUI
{
    /// <summary>
    /// Shows messages over the host's window.
    /// </summary>
    public interface IOutlookMessageBox
    {
    }
}
