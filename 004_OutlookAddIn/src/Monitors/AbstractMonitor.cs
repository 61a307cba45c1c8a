using OutlookAddIn.Log;
using System;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace OutlookAddIn.Monitors
{
    /// <summary>
    /// Watches one folder: polls it on the waitable timer at the given interval and reacts to its ItemAdd
    /// event. Exceptions from either are logged, as one escaping the timer thread would end the host.
    /// </summary>
    public abstract class AbstractMonitor : IDisposable
    {
        #region Private Fields
        // Held so that the folder's event stays connected.
        private readonly Outlook.Items _items;
        private readonly IWaitableTimer _waitableTimer;
        private readonly int _interval;
        #endregion

        protected AbstractMonitor(Outlook.MAPIFolder pFolder, IWaitableTimer pWaitableTimer, int pInterval)
        {
            _items = pFolder.Items;
            _waitableTimer = pWaitableTimer;
            _interval = pInterval;
        }

        public void Start()
        {
            _items.ItemAdd += Items_ItemAdd;
            _waitableTimer.Start(_interval, Timer_Elapsed);
        }

        /// <summary>
        /// Stops both without waiting for a scan in progress.
        /// </summary>
        public void Dispose()
        {
            _items.ItemAdd -= Items_ItemAdd;
            _waitableTimer.Dispose();
        }

        protected abstract void TimerElapsed();

        protected abstract void ItemAdd(object pItem);

        #region Private Methods
        private void Timer_Elapsed()
        {
            try
            {
                TimerElapsed();
            }
            catch (Exception e)
            {
                Logger.Log.Error("Folder timer event handler", e);
            }
        }

        private void Items_ItemAdd(object pItem)
        {
            try
            {
                ItemAdd(pItem);
            }
            catch (Exception e)
            {
                Logger.Log.Error("Folder item add event handler", e);
            }
        }
        #endregion
    }
}
