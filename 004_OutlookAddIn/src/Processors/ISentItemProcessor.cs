/*
 * Modifies one sent mail item; SentItemProcessor accepts null and ignores it.
 */
using Outlook = Microsoft.Office.Interop.Outlook;

namespace OutlookAddIn.Processors
{
    public interface ISentItemProcessor
    {
        void ModifySentItem(Outlook.MailItem pMailItem);
    }
}
