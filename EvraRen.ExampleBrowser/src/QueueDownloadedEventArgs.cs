/*
 * Signals that the download queue has finished, and whether it ended by cancellation.
 */
using System;

namespace EvraRen.ExampleBrowser
{
    public class QueueDownloadedEventArgs : EventArgs
    {
        public QueueDownloadedEventArgs(bool cancelled)
        {
            Cancelled = cancelled;
        }

        public bool Cancelled { get; private set; }
    }
}
