/*
 * One queued download: source URL, local target path and creation time.
 */
using System;

namespace EvraRen.ExampleBrowser
{
    internal class QueueItem
    {
        public DateTime CreationTime;
        public string FileUrl;
        public string LocalFilePath;
    }
}
