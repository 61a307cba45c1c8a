namespace OutlookAddIn.GUI
{
    /// <summary>
    /// Has the host redraw the add-in's ribbon.
    /// </summary>
    public interface IRibbonInvalidator
    {
    }
}
