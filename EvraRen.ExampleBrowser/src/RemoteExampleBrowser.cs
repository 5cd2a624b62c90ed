/*
 * Serves the remote example tree built through a WebDownloader, and queues downloads of single
 * examples into a local folder. The constructor subscribes to the downloader's events before
 * building the root tree; Dispose unsubscribes them before disposing the downloader.
 * DownloadExampleFromCategory queues the project file, its data folder and optionally the image
 * archive, records the queue size, then starts the asynchronous download. Each per-file finished
 * event turns that size and the remaining count into progress numbers. Notes RTF text is fetched
 * on demand and cached per remote path, including empty results.
 */
using System;
using System.IO;
using System.Net;
using EvraRen.Domain.DataTypes;
using EvraRen.Utilities;

namespace EvraRen.ExampleBrowser
{
    public class RemoteExampleBrowser : IDisposable
    {
        internal const string ProjectFileVersionFormat = "_v{0}";
        private readonly AppFilePaths _appFilePaths;

        private readonly WebDownloader _downloader;

        private readonly Uri _rootUri;
        private readonly RtfFileCache _rtfFileCache;
        /// <summary>
        /// Queue length captured just before a download run starts; the per-file finished handler
        /// subtracts the remaining count from it.
        /// </summary>
        private int _totalFilesToDownload;

        public RemoteExampleBrowser(Uri uri, AppFilePaths appFilePaths, int majorVersion)
        {
            _rootUri = uri;
            _rtfFileCache = new RtfFileCache();
            _downloader = new WebDownloader(uri, majorVersion);
            _appFilePaths = appFilePaths;

            _downloader.DownloadProgressChanged += Downloader_DownloadProgressChanged;
            _downloader.DownloadFileStarting += Downloader_DownloadFileStarting;
            _downloader.DownloadFileFinished += Downloader_DownloadFileFinished;
            _downloader.DownloadAllFilesInQueueFinished += Downloader_DownloadAllFilesInQueueFinished;
            RootExampleCategory = _downloader.GetCategoryFolderStructure("");
        }

        public ExampleCategory RootExampleCategory { get; private set; }

        public void Dispose()
        {
            _downloader.DownloadFileFinished -= Downloader_DownloadFileFinished;
            _downloader.DownloadFileStarting -= Downloader_DownloadFileStarting;
            _downloader.DownloadAllFilesInQueueFinished -= Downloader_DownloadAllFilesInQueueFinished;
            _downloader.DownloadProgressChanged -= Downloader_DownloadProgressChanged;
            _downloader.Dispose();
        }

        public bool CheckIfExampleExists(string relativePath, string exampleFileName)
        {
            return RootExampleCategory.CheckIfExamplePathExists(relativePath, exampleFileName);
        }

        public void DownloadExampleFromCategory(ExampleCategory category, string projectFileName,
            string localExamplePath, bool downloadImageData)
        {
            string localFilePath = Path.Combine(localExamplePath, projectFileName);
            var projectFilePaths = new ProjectFilePaths(localFilePath);
            FileManager.CreateFolderIfNotExists(projectFilePaths.ProjectDirPath);

            // Relative paths resolve against the base URI, so a base without a trailing slash
            // loses its last segment.
            var categoryUri = new Uri(_rootUri, category.RelativePath);
            var projectFileUrl = new Uri(categoryUri, projectFileName);
            var projectFolderUrl = new Uri(categoryUri,
                projectFilePaths.ProjectDataDirName + "/");
            
            // Creation time from the remote tree travels with each queued file; it is
            // DateTime.MinValue if the example is not listed.
            var creationTime = GetExampleCreationTime(category.Name, category.RelativePath, projectFileName);

            _downloader.AddFileToQueue(projectFileUrl.AbsoluteUri, projectFilePaths.ProjectFilePath, creationTime);
            _downloader.AddFolderToQueue(projectFolderUrl.AbsoluteUri, projectFilePaths.ProjectDataDirPath);
            
            if (downloadImageData)
            {
                // The archive is saved under its own name directly in localExamplePath, the same
                // name IsImageArchiveDownloaded looks for.
                var imageArchiveFolder = Path.Combine(localExamplePath, _appFilePaths.ExampleImagesArchiveName);
                var imageArchiveUrl = new Uri(categoryUri, _appFilePaths.ExampleImagesArchiveName);
                _downloader.AddFileToQueue(imageArchiveUrl.AbsoluteUri, imageArchiveFolder, creationTime);
            }
            // Read after all queuing and before dequeuing starts, so the first finished event
            // reports 1 of N.
            _totalFilesToDownload = _downloader.RemainingFilesToDownload;
            _downloader.DequeueAndDownloadFileAsync();
        }

        public string GetRtfDescription(string relativePath, string projectFileNameWithExt)
        {
            var rtfText = string.Empty;
            var projectFolderName = Path.GetFileNameWithoutExtension(projectFileNameWithExt);
            var projectDataDirName = ProjectFilePaths.GetProjectDataDirName(projectFolderName);
            var categoryUri = new Uri(_rootUri, relativePath);
            Uri remoteRtfFilePath = new Uri(categoryUri, projectDataDirName + "/notes.rtf");
            // A WebException leaves the text empty and that empty text is cached, so a missing
            // notes file is requested only once per path; other exceptions propagate and nothing
            // is cached.
            if (!_rtfFileCache.Contains(remoteRtfFilePath.AbsolutePath))
            {
                try
                {
                    rtfText = _downloader.DownloadTextFile(remoteRtfFilePath);
                }
                catch (WebException)
                {
                    // in case file is not avaliable
                }
                _rtfFileCache.AddToCache(remoteRtfFilePath.AbsolutePath, rtfText);
            }
            else
            {
                rtfText = _rtfFileCache.Get(remoteRtfFilePath.AbsolutePath);
            }
            return rtfText;
        }

        public void CancelDownloading()
        {
            _downloader.CancelDownloading();
        }

        #region EventHandlers

        private void Downloader_DownloadAllFilesInQueueFinished(object sender, QueueDownloadedEventArgs e)
        {
            // Handlers in this region raise their events with this object as sender, hiding the
            // downloader.
            DownloadAllFilesFinished.SafeInvoke(this, e);
        }

        private void Downloader_DownloadFileStarting(object sender, DownloadFileStartingEventArgs e)
        {
            DownloadFileStarting.SafeInvoke(this, e);
        }

        private void Downloader_DownloadFileFinished(object sender, EventArgs e)
        {
            // For example, a total of 5 with 2 remaining reports 3 downloaded.
            var fileDownloaded = _totalFilesToDownload - _downloader.RemainingFilesToDownload;
            var eventArgs = new DownloadFileFinishedEventArgs(_totalFilesToDownload, fileDownloaded);
            DownloadFileFinished.SafeInvoke(this, eventArgs);
        }

        private void Downloader_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            DownloadProgressChanged.SafeInvoke(this, e);
        }
        #endregion EventHandlers

        #region Events
        public event EventHandler<DownloadProgressChangedEventArgs> DownloadProgressChanged;
        public event EventHandler<DownloadFileStartingEventArgs> DownloadFileStarting;

        public event EventHandler<DownloadFileFinishedEventArgs> DownloadFileFinished;

        public event EventHandler<QueueDownloadedEventArgs> DownloadAllFilesFinished;
        #endregion Events

        public DateTime GetExampleCreationTime(string categoryName, string categoryRelPath, string projectfileName)
        {
            // Same lookup as the local browser, but against the remote tree.
            var category = RootExampleCategory.FindCategory(categoryName, categoryRelPath);
            if (category != null)
                return category.GetExampleCTime(projectfileName);
            return DateTime.MinValue;
        }
    }
}
