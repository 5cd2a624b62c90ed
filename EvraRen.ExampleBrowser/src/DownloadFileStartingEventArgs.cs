/*
 * Event data carrying the name of the file whose download is about to begin.
 */
using System;

namespace EvraRen.ExampleBrowser
{
    public class DownloadFileStartingEventArgs : EventArgs
    {
        public DownloadFileStartingEventArgs(string fileName)
        {
            FileName = fileName;
        }

        public string FileName { get; private set; }
    }
}
