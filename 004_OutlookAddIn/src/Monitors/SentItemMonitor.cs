/*
 * Watches the Sent Items folder for mail carrying the package GUID property and hands each match
 * to the sent-item processor. Outlook objects are read on the add-in's synchronization context,
 * while the processor runs asynchronously through a delegate. The base class timer sweeps the
 * whole folder every 30 seconds, and ItemAdd checks each newly added item.
 */
using OutlookAddIn.Entity;
using OutlookAddIn.Log;
using OutlookAddIn.Processors;
using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Threading;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace OutlookAddIn.Monitors
{
    public sealed class SentItemMonitor : AbstractMonitor, ISentItemMonitor, IFolderMonitor, IDisposable
    {
        #region Private Fields
        private const int SENT_ITEMS_TIMER_INTERVAL = 30000;    // 30 seconds

        private readonly Outlook.MAPIFolder _sentItemsFolder;
        private readonly IPackageStore _packageStore;
        private readonly IEntityFactory _entityFactory;
        private readonly ModifySentItemDelegate _modifySentItem;
        #endregion

        #region Constructor
        public SentItemMonitor(Outlook.MAPIFolder pSentItemsFolder, IPackageStore pPackageStore, IEntityFactory pEntityFactory, IWaitableTimer pWaitableTimer, ISentItemProcessor pSentItemProcessor) : base(pSentItemsFolder, pWaitableTimer, SENT_ITEMS_TIMER_INTERVAL)
        {
            _packageStore = pPackageStore;
            _sentItemsFolder = pSentItemsFolder;
            _entityFactory = pEntityFactory;
            _modifySentItem = pSentItemProcessor.ModifySentItem;
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Wraps the processor's ModifySentItem so that BeginInvoke can run it on a thread-pool
        /// thread without blocking the caller.
        /// </summary>
        private delegate void ModifySentItemDelegate(Outlook.MailItem pMailItem);
        #endregion

        protected override void TimerElapsed()
        {
            SendOrPostCallback callback = (a) =>
            {
                //Check the sent items folder
                ArrayList packageFolderListCopy = _packageStore.GetPackageFolderListCopy();
                Outlook.Items itemsWithProperty = null;
                // The folder is searched only while the package store lists at least one package
                // folder; otherwise nothing is processed on this tick.
                if (packageFolderListCopy.Count > 0)
                {
                    itemsWithProperty = Properties.GetItemsWithProperty(_sentItemsFolder, Properties.PackageGuidTag);
                }

                if (itemsWithProperty != null)
                {
                    // Outlook collections are 1-based, so the loop runs from 1 through Count
                    // inclusive. An item that is not a MailItem becomes null and is still passed
                    // on.
                    for (var i = 1; i <= itemsWithProperty.Count; i++)
                    {
                        var mailItem = itemsWithProperty[i] as Outlook.MailItem;

                        _modifySentItem.BeginInvoke(mailItem, null, null);
                    }

                    // Releases the filtered collection after every item in it has been handed off.
                    Marshal.ReleaseComObject(itemsWithProperty);
                }
            };

            // Send blocks until the callback has finished running on the synchronization context.
            ThisAddIn.SyncContext.Send(callback, null);
        }

        protected override void ItemAdd(object pItem)
        {
            bool processEmail = false;

            Outlook.MailItem mailItem = null;
            SendOrPostCallback callback = (a) => 
            {
                if (pItem is Outlook.MailItem)
                {
                    mailItem = pItem as Outlook.MailItem;

                    var email = _entityFactory.CreateEmail(mailItem);
                    if (email.Properties.HasProperty(Properties.PackageGuidTag))
                    {
                        processEmail = true;
                    }
                }
            };

            // Send completes before the check below, so processEmail and mailItem are already set
            // when they are read.
            ThisAddIn.SyncContext.Send(callback, null);

            if (processEmail)
            {
                // For an item that is not mail, processEmail stays false and the item is ignored.
                _modifySentItem.BeginInvoke(mailItem, null, null);
            }
        }
    }
}
