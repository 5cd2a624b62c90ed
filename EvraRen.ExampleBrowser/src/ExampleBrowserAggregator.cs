/*
 * Combines a disk-based example tree with an optional remote one, and sends each request to
 * whichever browser can answer it. Initialize must run first: it builds the local browser, then
 * the remote browser if a URI is given, and RootExampleCategory takes the remote tree over the
 * local one. Download state, deletion and opened checks go to the local browser. Existence checks,
 * downloads and cancellation go to the remote browser. RTF descriptions are read from disk when
 * the example is downloaded, and otherwise fetched remotely. Download events from the remote
 * browser are raised again through this object's own events.
 */
using System;
using System.IO;
using System.Net;
using EvraRen.Domain.DataTypes;
using EvraRen.Utilities;

namespace EvraRen.ExampleBrowser
{
    public class ExampleBrowserAggregator : IDisposable
    {
        #region Fields

        private readonly AppFilePaths _appFilePaths;
        /// <summary>
        /// Major version handed to both browsers; the local browser keeps only project files ending
        /// in _v&lt;major&gt;.
        /// </summary>
        private readonly int _versionMajor;
        /// <summary>
        /// Null when construction threw, when no remote URI was given, or after release; methods
        /// below test for null before using them.
        /// </summary>
        private LocalExampleBrowser _localBrowser;
        private RemoteExampleBrowser _remoteBrowser;

        #endregion Fields

        #region Construction and Destruction

        public ExampleBrowserAggregator(int versionMajor, AppFilePaths appFilePaths)
        {
            _versionMajor = versionMajor;
            _appFilePaths = appFilePaths;
        }

        #endregion Construction and Destruction

        //Properties
        public ExampleCategory RootExampleCategory { get; private set; }

        #region Methods

        /// <summary>
        /// LocalExampleBrowser does not implement IDisposable, so it is only dropped; disposing the
        /// remote browser also unhooks its downloader events.
        /// </summary>
        public void Dispose()
        {
            ReleaseRemoteBrowser();
            _localBrowser = null;
        }
        /// <summary>
        /// If the local browser throws, the remote browser is never attempted. The finally block
        /// still sets RootExampleCategory, so a remote failure leaves the local tree visible while
        /// the wrapped exception propagates.
        /// </summary>
        public void Initialize(Uri remoteUri, string localExampleFolder)
        {
            try
            {
                InitializeLocalBrowser(localExampleFolder);
                if (remoteUri != null)
                    InitializeRemoteBrowser(remoteUri);
            }
            finally
            {
                UpdateRootExampleCategory();
            }

        }

        /// <summary>
        /// The constructor builds the remote category tree, so a failure surfaces here and is
        /// rethrown as ExampleRemoteBrowserException with the field left null.
        /// </summary>
        private void InitializeRemoteBrowser(Uri remoteUri)
        {
            try
            {
                _remoteBrowser = new RemoteExampleBrowser(remoteUri, _appFilePaths, _versionMajor);
                _remoteBrowser.DownloadFileStarting += RemoteBrowser_DownloadFileStarting;
                _remoteBrowser.DownloadAllFilesFinished += RemoteBrowser_DownloadAllFilesFinished;
                _remoteBrowser.DownloadFileFinished += RemoteBrowser_DownloadFileFinished;
                _remoteBrowser.DownloadProgressChanged += RemoteBrowser_DownloadProgressChanged;
            }
            catch (Exception e)
            {
                _remoteBrowser = null;
                throw new ExampleRemoteBrowserException(e.Message, e);
            }
        }

        /// <summary>
        /// LocalExampleBrowser scans the folder inside its constructor, so directory errors surface
        /// here and are rethrown as ExampleLocalBrowserException.
        /// </summary>
        private void InitializeLocalBrowser(string localExampleFolder)
        {
            try
            {
                _localBrowser = new LocalExampleBrowser(localExampleFolder, _appFilePaths, _versionMajor);
            }
            catch (Exception e)
            {
                _localBrowser = null;
                throw new ExampleLocalBrowserException(e.Message, e);
            }
        }

        /// <summary>
        /// The remote tree wins when both browsers exist; with neither, the previous value is kept
        /// (null before any success).
        /// </summary>
        private void UpdateRootExampleCategory()
        {
            if (_remoteBrowser != null)
                RootExampleCategory = _remoteBrowser.RootExampleCategory;
            else if (_localBrowser != null)
                RootExampleCategory = _localBrowser.RootExampleCategory;
        }

        /// <summary>
        /// Ready means only that the remote browser was built and not yet released.
        /// </summary>
        public bool CheckRemoteBrowserReadyState()
        {
            return _remoteBrowser != null;
        }

        /// <summary>
        /// Downloaded examples read their notes from disk; otherwise the remote copy is used, and
        /// with no remote browser the result is an empty string.
        /// </summary>
        public string GetRtfDescription(string relPath, string projectFileNameWithExt)
        {
            var description = string.Empty;
            if (IsExampleDownloaded(relPath, projectFileNameWithExt))
                description = _localBrowser.GetRtfDescription(relPath, projectFileNameWithExt);
            else if (_remoteBrowser != null)
                description = _remoteBrowser.GetRtfDescription(relPath, projectFileNameWithExt);
            return description;
        }

        public bool CheckIfExampleExists(string categoryRelPath, string projectFileNameExt)
        {
            if (_remoteBrowser != null)
                return _remoteBrowser.CheckIfExampleExists(categoryRelPath, projectFileNameExt);

            return false;
        }

        /// <summary>
        /// Image data is requested when the local copy differs from the remote one or the image
        /// data folder is missing. For example, an up-to-date example without that folder gives
        /// downloadImageData true. The project file and its data folder are queued either way.
        /// </summary>
        public void DownloadExampleFromCategory(ExampleCategory category, string projectFileName, string localExamplePath)
        {
            if (_remoteBrowser != null)
            {
                var isUpToDate = IsExampleUpToDate(category.Name, category.RelativePath, projectFileName);
                var imageDataExists = ImageDataFolderExists(localExamplePath);
                var downloadImageData = !isUpToDate || !imageDataExists;
                _remoteBrowser.DownloadExampleFromCategory(category, projectFileName, localExamplePath, downloadImageData);
            }
        }

        private bool ImageDataFolderExists(string localExamplePath)
        {
            string imageData = Path.Combine(localExamplePath, _appFilePaths.ExampleImageDataFolderName);
            return Directory.Exists(imageData);
        }

        public void CancelDownloading()
        {
            if (_remoteBrowser != null)
                _remoteBrowser.CancelDownloading();
        }

        /// <summary>
        /// After the rescan the root is recomputed, but a live remote browser still takes
        /// precedence over the new local tree.
        /// </summary>
        public void RefreshLocalBrowser()
        {
            if (_localBrowser != null) 
            {
                _localBrowser.Refresh();
                UpdateRootExampleCategory();
            }
        }

        /// <summary>
        /// A second call does nothing because the field is nulled. RootExampleCategory keeps
        /// pointing at the released remote tree until UpdateRootExampleCategory runs again.
        /// </summary>
        public void ReleaseRemoteBrowser()
        {
            if (_remoteBrowser != null)
            {
                _remoteBrowser.Dispose();
                _remoteBrowser = null;
            }
        }

        public bool IsExampleDownloaded(string categoryRelPath, string projectFileName)
        {
            if (_localBrowser != null)
                return _localBrowser.IsExampleDownloaded(categoryRelPath, projectFileName);

            return false;
        }

        public bool ExampleAlreadyOpened(string categoryRelPath, string projectFileName)
        {
            if (_localBrowser != null)
                return _localBrowser.ExampleAlreadyOpened(categoryRelPath, projectFileName);

            return false;
        }

        /// <summary>
        /// Returns false only when both sides report a creation time and the two differ; a missing
        /// remote browser or an example unknown on either side (DateTime.MinValue) counts as up to
        /// date. For example, local 10:00 against remote 10:05 gives false.
        /// </summary>
        public bool IsExampleUpToDate(string categoryName, string categoryRelPath, string projectfileName)
        {
            if (_remoteBrowser == null)
                return true;

            var localCtime = _localBrowser.GetExampleCreationTime(categoryName, categoryRelPath, projectfileName);
            var remoteCtime = _remoteBrowser.GetExampleCreationTime(categoryName, categoryRelPath, projectfileName);
            if (localCtime == DateTime.MinValue)
                return true;
            if (remoteCtime == DateTime.MinValue)
                return true;

            return (DateTime.Compare(localCtime, remoteCtime) == 0);
        }

        /// <summary>
        /// Removes the project file, its data folder and any folders left empty;
        /// RootExampleCategory is not rescanned here, so call RefreshLocalBrowser afterwards.
        /// </summary>
        public void DeleteLocalExample(string categoryRelPath, string projectFileName)
        {
            if (_localBrowser != null)
                _localBrowser.DeleteExample(categoryRelPath, projectFileName);
        }

        public bool IsImagesArchiveDownloaded(string categoryRelPath)
        {
            if (_localBrowser != null)
                return _localBrowser.IsImageArchiveDownloaded(categoryRelPath);

            return false;
        }

        #endregion Methods

        #region Events

        public event EventHandler<DownloadProgressChangedEventArgs> DownloadProgressChanged;
        public event EventHandler<DownloadFileStartingEventArgs> DownloadFileStarting;

        public event EventHandler<DownloadFileFinishedEventArgs> DownloadFileFinished;

        public event EventHandler<QueueDownloadedEventArgs> DownloadAllFilesFinished;

        #endregion Events

        #region EventHandler

        /// <summary>
        /// Each handler passes the original sender through, so subscribers see the
        /// RemoteExampleBrowser as sender rather than this aggregator.
        /// </summary>
        private void RemoteBrowser_DownloadAllFilesFinished(object sender, QueueDownloadedEventArgs e)
        {
            DownloadAllFilesFinished.SafeInvoke(sender, e);
        }

        private void RemoteBrowser_DownloadFileStarting(object sender, DownloadFileStartingEventArgs e)
        {
            DownloadFileStarting.SafeInvoke(sender, e);
        }

        private void RemoteBrowser_DownloadFileFinished(object sender, DownloadFileFinishedEventArgs e)
        {
            DownloadFileFinished.SafeInvoke(sender, e);
        }

        private void RemoteBrowser_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            DownloadProgressChanged.SafeInvoke(sender, e);
        }

        #endregion EventHandler
    }
}
