/*
 * Wraps each mail item passed in as a new Email and keeps no state of its own.
 */
using Outlook = Microsoft.Office.Interop.Outlook;

namespace OutlookAddIn.Entity
{
    public sealed class EntityFactory : IEntityFactory
    {
        public Email CreateEmail(Outlook.MailItem pMailItem)
        {
            return new Email(pMailItem);
        }
    }
}
