using OutlookAddIn.Entity;
using OutlookAddIn.Log;
using System;
using System.Threading;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace OutlookAddIn.Processors
{
    /// <summary>
    /// Finishes a sent item of a package: takes the package tag off the item and saves it, so it is not
    /// handed on again.
    /// </summary>
    public sealed class SentItemProcessor : ISentItemProcessor
    {
        /// <summary>
        /// Runs on a pool thread; the item is touched on the add-in's Outlook thread. Null (an item that was
        /// not mail) and an item already done are left as they are.
        /// </summary>
        public void ModifySentItem(Outlook.MailItem pMailItem)
        {
            if (pMailItem == null)
            {
                return;
            }

            SendOrPostCallback callback = (a) =>
            {
                Logger.Log.DebugFormat("Sent item \"{0}\" handed to the processor", pMailItem.Subject);
                var packageGuid = pMailItem.UserProperties.Find(Properties.PackageGuidTag);
                if (packageGuid != null)
                {
                    packageGuid.Delete();
                    pMailItem.Save();
                    Logger.Log.InfoFormat("Sent item \"{0}\" of package {1} modified", pMailItem.Subject, packageGuid.Value);
                }
            };

            try
            {
                ThisAddIn.SyncContext.Send(callback, null);
            }
            catch (Exception e)
            {
                Logger.Log.Error("Modifying sent item", e);
            }
        }
    }
}
