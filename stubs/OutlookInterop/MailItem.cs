// Stand-in for the host's interop assembly Microsoft.Office.Interop.Outlook: a mail item kept in memory.
namespace Microsoft.Office.Interop.Outlook
{
    public class MailItem
    {
        public MailItem()
        {
            UserProperties = new UserProperties(this);
            Saved = true;
        }

        public string Subject { get; set; }
        public UserProperties UserProperties { get; }

        /// <summary>False while the item has changes that Save has not kept.</summary>
        public bool Saved { get; internal set; }

        public void Save()
        {
            Saved = true;
        }
    }
}
