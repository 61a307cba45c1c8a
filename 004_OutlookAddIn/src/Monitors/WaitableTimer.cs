using System;
using System.Threading;

namespace OutlookAddIn.Monitors
{
    /// <summary>
    /// Calls back every interval milliseconds on a pool thread, the first time one interval after Start.
    /// </summary>
    public sealed class WaitableTimer : IWaitableTimer
    {
        private Timer _timer;

        public void Start(int pInterval, Action pElapsed)
        {
            _timer = new Timer(a => pElapsed(), null, pInterval, pInterval);
        }

        /// <summary>
        /// Does not wait for a callback that is running.
        /// </summary>
        public void Dispose()
        {
            _timer?.Dispose();
        }
    }
}
