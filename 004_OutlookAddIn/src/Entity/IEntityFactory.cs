using Outlook = Microsoft.Office.Interop.Outlook;

namespace OutlookAddIn.Entity
{
    /// <summary>
    /// Wraps the host's items in the add-in's entities.
    /// </summary>
    public interface IEntityFactory
    {
        Email CreateEmail(Outlook.MailItem pMailItem);
    }
}
