using Outlook = Microsoft.Office.Interop.Outlook;

namespace OutlookAddIn.Entity
{
    /// <summary>
    /// A mail item as the add-in sees it.
    /// </summary>
    public sealed class Email
    {
        public Email(Outlook.MailItem pMailItem)
        {
            Properties = new EmailProperties(pMailItem);
        }

        public EmailProperties Properties { get; }
    }

    /// <summary>
    /// The user properties of a mail item, by name.
    /// </summary>
    public sealed class EmailProperties
    {
        private readonly Outlook.MailItem _mailItem;

        public EmailProperties(Outlook.MailItem pMailItem)
        {
            _mailItem = pMailItem;
        }

        public bool HasProperty(string pName)
        {
            return _mailItem.UserProperties.Find(pName) != null;
        }
    }
}
