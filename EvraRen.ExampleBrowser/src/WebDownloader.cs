namespace EvraRen.ExampleBrowser
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.IO;
    using System.Net;
    using System.Reflection;
    using System.Text;

    using log4net;

    using EvraRen.Utilities;

    #endregion Using Directives

    /// <summary>
    /// It provides a method for downloading files.
    /// It invokes callback method when download process has been finished.
    /// </summary>
    internal class WebDownloader : IDisposable
    {
        #region Events

        public event EventHandler<DownloadProgressChangedEventArgs> DownloadProgressChanged;

        public event EventHandler<DownloadFileStartingEventArgs> DownloadFileStarting;

        public event EventHandler DownloadFileFinished;

        /// <summary>
        /// User defined callback which is invoked after all files in queue have been
        /// downloaded or the download canceled.
        /// </summary>
        public event EventHandler<QueueDownloadedEventArgs> DownloadAllFilesInQueueFinished;

        #endregion Events

        #region Fields

        private static readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private readonly int _majorVersion;
        private readonly Uri _rootUri;
        private readonly Queue<QueueItem> _downloadQueue = new Queue<QueueItem>();
        private readonly WebClient _webClient = new WebClient();

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Creates an instance of WebDownloader.
        /// </summary>
        /// <param name="rootUri">Server root path</param>
        /// <param name="majorVersion">master version of MySim e.g. 5, 6</param>
        public WebDownloader(Uri rootUri, int majorVersion)
        {
            this._rootUri = rootUri;
            this._majorVersion = majorVersion;

            // Init WebClient
            this._webClient.DownloadFileCompleted += this.WebClient_DownloadFileCompleted;
            this._webClient.DownloadProgressChanged += this.WebClient_DownloadProgressChanged;
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Count of files which wait for downloading.
        /// 0 if there is nothing to download.
        /// </summary>
        public int RemainingFilesToDownload
        {
            get { return this._downloadQueue.Count; }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Implementation of IDisposable interface
        /// </summary>
        public void Dispose()
        {
            // Remove WebClient callback methods
            if (this._webClient != null)
            {
                // The handlers are detached before disposal so a late completion cannot call back
                // into this instance.
                this._webClient.DownloadFileCompleted -= this.WebClient_DownloadFileCompleted;
                this._webClient.DownloadProgressChanged -= this.WebClient_DownloadProgressChanged;
                this._webClient.Dispose();
            }
        }

        /// <summary>
        /// Sends a request to the web-server to get the folder listing of a given category
        /// and builds the category with its project files or its subcategories.
        /// </summary>
        /// <param name="exampleRelativePath">e.g \PublicExamples\1 Basic</param>
        /// <returns></returns>
        public ExampleCategory GetCategoryFolderStructure(string exampleRelativePath)
        {
            var category = new ExampleCategory(exampleRelativePath, this._majorVersion);

            // Download the categories and then assign the tree upon the root.
            var fileContent = WebHelper.GetResponse(new Uri(this._rootUri, exampleRelativePath));

            // Creates folder content and finds out what files and subfolders it consists
            var examplesFolder = new ExamplesFolder(WebHelper.GetFolderContent(fileContent));
            // Only files matching the major version count toward hasFiles. A folder whose files
            // are all filtered out is searched through its subfolders instead.
            examplesFolder.FilterProjectFiles(this._majorVersion);
            var hasFiles = examplesFolder.Files.Count > 0;

            // If this category has it's own files then search no more otherwise search in the subfolders
            if (hasFiles)
            {
                category.SetProjectFileNames(examplesFolder.Files, examplesFolder.FilesCTime);
            }
            else
            {
                var subcategories = this.GetSubcategories(category.RelativePath, examplesFolder.Subfolders);
                // Subcategories is left untouched when no subfolder holds a project file.
                if (subcategories.Length > 0)
                {
                    category.Subcategories = subcategories;
                }
            }

            return category;
        }

        /// <summary>
        /// Retrieves the sub-categories with any .project inside of them
        /// </summary>
        /// <param name="parentFolderRelPath">the path of folder in which the folders are localted</param>
        /// <returns></returns>
        private ExampleCategory[] GetSubcategories(string parentFolderRelPath,
                                                   IReadOnlyList<string> folders)
        {
            var categories = new List<ExampleCategory>();
            foreach (var item in folders)
            {
                // This assumes parentFolderRelPath already ends with "/". The added "/" keeps that
                // true for the next level of recursion.
                var subFolderRelPath = parentFolderRelPath + item + @"/";

                // Each subfolder is requested and built recursively, so the tree depth equals the
                // remote folder depth.
                var category = this.GetCategoryFolderStructure(subFolderRelPath);
                category.Name = item;

                // Only categories with any project file are added
                if (category.HasAnyProjectFile)
                {
                    categories.Add(category);
                }
            }
            return categories.ToArray();
        }

        /// <summary>
        /// Adds a file to the download queue with its creation/modification time.
        /// The file is downloaded by <see cref="DequeueAndDownloadFileAsync"/> method.
        /// </summary>
        /// <param name="fileUrl">Remote/source path of file</param>
        /// <param name="localFile">Destination path of file</param>
        /// <param name="creationTime">The new file.CreationTime value - also sets the file.Last****Time values</param>
        internal void AddFileToQueue(string fileUrl, string localFile, DateTime creationTime)
        {
            // Add file to queue
            var queueItem = new QueueItem
            {
                FileUrl = fileUrl,
                LocalFilePath = localFile,
                CreationTime = creationTime
            };
            // Queuing does not start a download; call DequeueAndDownloadFileAsync for that. The
            // same file may be queued twice.
            this._downloadQueue.Enqueue(queueItem);
        }

        /// <summary>
        /// Adds a remote folder to the download queue to be downloaded by <see cref="DequeueAndDownloadFileAsync"/> method.
        /// Searches in subfolders recursively and puts all files in queue.
        /// Also keeps creation time of queue and keeps it to set it back after the file download.
        /// </summary>
        /// <param name="folderUrl">Remote/source path of file</param>
        /// <param name="localFolder">Destination path of file</param>
        internal void AddFolderToQueue(string folderUrl, string localFolder)
        {
            var fileContent = WebHelper.GetResponse(new Uri(folderUrl));
            var examplesFolder = new ExamplesFolder(WebHelper.GetFolderContent(fileContent));

            // Create subfolder of category if it doesn't exist
            FileManager.CreateFolderIfNotExists(localFolder);

            // Add all files in folder recursively
            for (var i = 0; i < examplesFolder.Files.Count; i++)
            {
                // Files and FilesCTime are parallel lists, so index i pairs each file name with
                // its timestamp.
                var file = examplesFolder.Files[i];
                var creationTime = examplesFolder.FilesCTime[i];
                var localFile = CombineWithinFolder(localFolder, file);
                if (localFile == null)
                {
                    _log.Warn(@"[WebDownloader] Skipped file outside of target folder: " + file);
                    continue;
                }
                this.AddFileToQueue(folderUrl + file, localFile, creationTime);
            }

            // Recursion is depth-first. This folder's files are queued before those of its
            // subfolders, and every subfolder costs one more listing request.
            foreach (var subdir in examplesFolder.Subfolders)
            {
                var localSubfolder = CombineWithinFolder(localFolder, subdir);
                if (localSubfolder == null)
                {
                    _log.Warn(@"[WebDownloader] Skipped folder outside of target folder: " + subdir);
                    continue;
                }
                // The trailing "/" keeps the folder URL usable as a prefix for the file names
                // appended at the next level.
                this.AddFolderToQueue(folderUrl + subdir + "/", localSubfolder);
            }
        }

        /// <summary>
        /// Combines a folder with an entry name and returns the combined path
        /// if it lies inside the folder, otherwise null.
        /// </summary>
        private static string CombineWithinFolder(string folder, string name)
        {
            // A rooted or drive-qualified name makes Path.Combine discard the folder, so the
            // result would point elsewhere; the full-path check below rejects it.
            var combined = Path.Combine(folder ?? string.Empty, name);
            var basePath = Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder)
                               .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar)
                           + Path.DirectorySeparatorChar;
            var fullPath = Path.GetFullPath(combined);
            // The relative combined path is returned, not fullPath, so callers keep the form they
            // passed in. Names such as "..\x" resolve outside the base and give null.
            return fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase) ? combined : null;
        }

        /// <summary>
        /// Dequeues a file from <see cref="_downloadQueue"/> and
        /// downloads it and saved it to local disk.
        /// </summary>
        internal void DequeueAndDownloadFileAsync()
        {
            // An empty queue is a no-op, and no finished event is raised.
            if (this._downloadQueue.Count == 0)
            {
                return;
            }

            var nextFile = this._downloadQueue.Dequeue();
            var url = new Uri(nextFile.FileUrl);

            // Invoke DownloadFileStarting event
            var fileName = Path.GetFileName(nextFile.LocalFilePath);
            // Subscribers are told about the file before the transfer begins.
            this.DownloadFileStarting.SafeInvoke(this, new DownloadFileStartingEventArgs(fileName));

            // The queue item goes along as user state so the completion handler can set its
            // timestamps.
            this._webClient.DownloadFileAsync(url, nextFile.LocalFilePath, nextFile);
        }

        /// <summary>
        /// Downloads a text file from a remote server and returns its content.
        /// </summary>
        /// <param name="fileUri">URI of remote file</param>
        /// <returns>Content of the file</returns>
        internal string DownloadTextFile(Uri fileUri)
        {
            // This is a synchronous call on the same WebClient that runs the queued downloads.
            var fileData = this._webClient.DownloadData(fileUri);

            // ASCII decoding turns every byte above 127 into '?'.
            return Encoding.ASCII.GetString(fileData);
        }

        /// <summary>
        /// It cancels the Async downloading process and clears the download queue
        /// </summary>
        internal void CancelDownloading()
        {
            this._downloadQueue.Clear();
            // The queue is cleared first, so the completion handler for the cancelled file finds
            // nothing left to dequeue.
            this._webClient.CancelAsync();
        }

        private void WebClient_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            this.DownloadProgressChanged.SafeInvoke(this, e);
        }

        private void WebClient_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            // This fires for every finished file, including a cancelled or failed one, before the
            // queue is advanced.
            this.DownloadFileFinished.SafeInvoke(this);

            // If cancelling download is false and the download did not fail
            if (!e.Cancelled && e.Error == null)
            {
                // This is the QueueItem passed as user state in DequeueAndDownloadFileAsync. The
                // server timestamp is applied only after a download that was neither cancelled nor failed.
                var queueItem = e.UserState as QueueItem;
                if (queueItem != null)
                {
                    this.TouchFile(queueItem.LocalFilePath, queueItem.CreationTime);
                }

                // Download next file
                if (this._downloadQueue.Count > 0)
                {
                    this.DequeueAndDownloadFileAsync();
                    return;
                }

            }

            // if exception timeout occurs e.g. 407
            if (e.Error != null)
            {
                _log.Error(@"[WebDownloader] Download file failed!", e.Error);
                this._downloadQueue.Clear();
            }

            // Notify user all files in queue have been downloaded or error has been thrown.
            this.DownloadAllFilesInQueueFinished.SafeInvoke(this, new QueueDownloadedEventArgs(e.Cancelled));
        }

        private void TouchFile(string localFilePath, DateTime newDateTime)
        {
            // A file missing after the download is skipped quietly.
            if (File.Exists(localFilePath))
            {
                var localFile = new FileInfo(localFilePath);
                try
                {
                    // There might be exceptions when changing file date and time stamp with WebServer and Batch file
                    localFile.CreationTime = localFile.LastWriteTime = localFile.LastAccessTime = newDateTime;
                }
                catch (Exception ex)
                {
                    // The error is logged, not thrown, because this runs inside the completion
                    // handler and an exception here would stop the queue chain.
                    _log.Warn(@"Touch file failed! " + ex.Message);
                }
            }
        }

        #endregion Methods
    }
}
