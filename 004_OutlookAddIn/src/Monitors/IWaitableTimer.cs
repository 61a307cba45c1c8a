using System;

namespace OutlookAddIn.Monitors
{
    /// <summary>
    /// Calls back periodically on a thread of its own until disposed.
    /// </summary>
    public interface IWaitableTimer : IDisposable
    {
        void Start(int pInterval, Action pElapsed);
    }
}
