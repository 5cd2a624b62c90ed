/*
 * Event data for one finished download: how many files were queued in total, and how many have
 * completed so far.
 */
using System;

namespace EvraRen.ExampleBrowser
{
    public class DownloadFileFinishedEventArgs : EventArgs
    {
        public DownloadFileFinishedEventArgs(int totalFileToDownload, int downloadedFileCount)
        {
            TotalToDownloadFile = totalFileToDownload;
            DownloadedFileCount = downloadedFileCount;
        }

        public int TotalToDownloadFile { get; private set; }
        public int DownloadedFileCount { get; private set; }
    }
}
