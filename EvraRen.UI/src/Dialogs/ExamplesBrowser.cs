/*
 * Shows example projects from an ExampleBrowserAggregator as a category tree in a modal dialog,
 * and lets the user download, revert, delete and open them. The local folder and remote URL are
 * read from and written to ExamplesSettings, with defaults used when a setting is empty. The
 * constructor and the Refresh button build the aggregator on _initializeBgrWorker while a
 * SimpleProgressDialog blocks the UI; the completion handler then closes that dialog and rebuilds
 * the tree. Downloads are driven by aggregator events that update the ProgressDialog held in
 * _progressDialog, and an images archive found afterwards is unpacked on _extractFileBgrWorker in
 * the same blocking way. The chosen example is kept in _selectedExample, and its index under its
 * parent category picks the project file.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Net;
using System.Reflection;
using System.Windows.Forms;
using log4net;
using EvraRen.Domain.DataTypes;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.ExampleBrowser;
using EvraRen.LicenseManager;
using EvraRen.UI.Base.Properties;
using EvraRen.UI.Base.Services;
using EvraRen.UI.Controls;
using EvraRen.UI.Properties;
using EvraRen.Utilities;

namespace EvraRen.UI.Dialogs
{
    public class ExamplesBrowser : Form
    {
        #region Private fields

        private static readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Holds the persisted local folder and URL; the LocalExamplesFolder and RemoteSource
        /// properties write into it, so edits survive after the dialog closes.
        /// </summary>
        private readonly ExamplesSettings _examplesSettings;
        private readonly AppFilePaths _filePaths;

        /// <summary>
        /// Replaced by a new instance on every run of InitializeExampleBrowser, so handlers
        /// subscribed to an earlier instance do not carry over.
        /// </summary>
        private ExampleBrowserAggregator _exampleBrowser;
        /// <summary>
        /// Either null or an example node, meaning a node whose Tag is null. Its Index is the
        /// position of its project file in the parent category's ProjectFileNamesExt.
        /// </summary>
        private TreeNode _selectedExample;
        /// <summary>
        /// Set once closing has begun, just before _boldFont is disposed, so that
        /// ExampleList_DrawNode stops drawing with the node font from then on.
        /// </summary>
        private bool _isFormClosing;
        private readonly Font _boldFont;
        /// <summary>
        /// Major version of this assembly, passed to every new ExampleBrowserAggregator.
        /// </summary>
        private readonly int _versionMajor;
        /// <summary>
        /// Only valid inside the using block of DownloadSelectedExample; the download event
        /// handlers write into it while it is shown.
        /// </summary>
        private ProgressDialog _progressDialog;
        /// <summary>
        /// Non-null only while InitializeBrowserWithProgress or ExtractImagesArchive is waiting.
        /// Worker-side code and completion handlers reach it through this field.
        /// </summary>
        private SimpleProgressDialog _simpleProgressDialog;

        #endregion

        #region Public properties
        /// <summary>
        /// Reads the category from the parent node's Tag, because example nodes carry no Tag of
        /// their own.
        /// </summary>
        public ExampleCategory SelectedCategory
        {
            get 
            {
                if (_selectedExample != null && _selectedExample.Parent != null)
                {
                    return _selectedExample.Parent.Tag as ExampleCategory;
                }

                return null;
            }
        }

        /// <summary>
        /// Full path of the selected project file: local folder, then category relative path, then
        /// the file name at the node's index.
        /// </summary>
        public string SelectedExampleLocalPath
        {
            get
            {
                if (_selectedExample != null)
                {
                    string rPath = SelectedCategory.RelativePath;
                    string projectFile = SelectedCategory.ProjectFileNamesExt[_selectedExample.Index];

                    return Path.Combine(LocalExamplesFolder, rPath, projectFile);
                }

                return null;
            }
        }

        #endregion

        #region Settings

        /// <summary>
        /// An empty or null setting falls back to the application default folder. The setter stores
        /// the raw value, so assigning an empty string brings back the default on the next read.
        /// </summary>
        private string LocalExamplesFolder
        {
            get
            {
                if (!string.IsNullOrEmpty(_examplesSettings.ExamplesLocalPath))
                {
                    return _examplesSettings.ExamplesLocalPath;
                }

                return _filePaths.ExamplesDefaultFolder;
            }
            set
            {
                _examplesSettings.ExamplesLocalPath = value;
            } 
        }

        /// <summary>
        /// An empty or null URL setting falls back to the URL from the current license mapper. For
        /// example, clearing the remote text box and pressing Refresh stores an empty string, and
        /// the next read returns the mapper URL.
        /// </summary>
        private string RemoteSource
        {
            get
            {
                // The mapper default is read even when a custom URL is set and then returned.
                var defaultRemoteSource = RegistrationManager.Instance.CurrentMapper.ExamplesUrl;
                if (!string.IsNullOrEmpty(_examplesSettings.Url))
                {
                    return _examplesSettings.Url;
                }

                return defaultRemoteSource;
            }
            set
            {
                _examplesSettings.Url = value;
            }
        }
        #endregion

        #region Constructor


        public ExamplesBrowser(ExamplesSettings examplesSettings, ILicenseMapper licenseMapper, AppFilePaths filePaths)
        {
            InitializeComponent();

            // Runs before the design-mode check, so the split panel's minimum width is also set in
            // the designer.
            InitializePanelWidth();

            // In the designer, none of the settings, file paths or workers are available, so
            // initialization stops here.
            if (FormExtensions.IsInDesignMode())
            {
                return;
            }

            Icon = licenseMapper.MainWindowIcon;

            _examplesSettings = examplesSettings;
            _filePaths = filePaths;
            _boldFont = new Font(_exampleList.Font, FontStyle.Bold);
            _versionMajor = Assembly.GetExecutingAssembly().GetName().Version.Major;

            // Handlers must be attached before InitializeBrowserWithProgress starts
            // _initializeBgrWorker. Otherwise its DoWork and RunWorkerCompleted handlers would not
            // run.
            RegisterUIEvents();

            // Fills the text boxes from the settings before the browser is built, so Refresh later
            // reads the same values back.
            InitializeSources();

            // Blocks until the aggregator is built and the tree is filled.
            InitializeBrowserWithProgress();
        }

        #endregion Constructor

        #region Dispose

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }

                // Also disposed in ExamplesDownloader_FormClosing when the form closes normally.
                _boldFont.Dispose();

                _exampleBrowser.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion Dispose

        #region Init BGR Workers
        /// <summary>
        /// Runs on a worker thread. Any warnings it raises are marshalled to the progress dialog
        /// through ShowInitWarning.
        /// </summary>
        private void InitializeBgrWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            InitializeExampleBrowser();
        }

        /// <summary>
        /// Setting DialogResult on the modal SimpleProgressDialog closes it, which releases the
        /// ShowDialog call in InitializeBrowserWithProgress. The selection is cleared before the
        /// tree is rebuilt, because the old nodes are discarded.
        /// </summary>
        private void BgrWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (_simpleProgressDialog != null)
            {
                _simpleProgressDialog.InvokeIfRequired(() => _simpleProgressDialog.DialogResult = DialogResult.OK, true);
            }
            UpdateSelectedNode(null);
            UpdateExampleList();
        }

        /// <summary>
        /// Closes the extraction progress dialog the same way, then refreshes the icons, colours
        /// and suffixes, because the extracted files change what counts as downloaded.
        /// </summary>
        private void ExtractFileBgrWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (_simpleProgressDialog != null)
            {
                _simpleProgressDialog.InvokeIfRequired(() => _simpleProgressDialog.DialogResult = DialogResult.OK, true);
            }
            UpdateNodeAppearance(_exampleList.Nodes); 
        }

        /// <summary>
        /// Runs on a worker thread and unpacks the category's images archive into the category
        /// folder. Each step reports its own IOException as a warning and moves on, so the archive
        /// is still deleted when extraction failed. Nothing happens when no category is selected.
        /// </summary>
        private void ExtractFileBgrWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            ExampleCategory category = SelectedCategory;
            if (category != null)
            {
                string imagesArchiveFilePath = Path.Combine(LocalExamplesFolder, category.RelativePath, _filePaths.ExampleImagesArchiveName);
                string destinationPath = Path.Combine(LocalExamplesFolder, category.RelativePath);
                try
                {
                    FileManager.ExtractFileToDirectory(imagesArchiveFilePath, destinationPath);
                }
                catch (IOException ex)
                {
                    MessageReporter.ShowWarnMessage(ex.Message, UIBaseResources.warningStr);
                }
                
                try
                {
                    FileManager.DeleteFile(imagesArchiveFilePath);
                }
                catch(IOException ex)
                {
                    MessageReporter.ShowWarnMessage(ex.Message, UIBaseResources.warningStr);
                }
            }
        }
        #endregion

        #region Event handlers

        /// <summary>
        /// Shows the name of the file currently being fetched under the per-file progress bar.
        /// </summary>
        private void RemoteBrowser_DownloadFileStarting(object sender, DownloadFileStartingEventArgs e)
        {
            _progressDialog.ProgressBarLbl.Text = UiStrings.ExampleDownloadFile + " " + e.FileName;
        }

        private void RemoteBrowser_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            // ProgressPercentage is the per-file value and goes directly to the upper bar.
            _progressDialog.ProgressBar.Value = e.ProgressPercentage;
        }

        /// <summary>
        /// Updates the overall bar from files finished out of files queued. For example, 3 of 8
        /// gives (3.0 / 8) * 100 = 37.5, which is truncated to 37.
        /// </summary>
        private void RemoteBrowser_DownloadFileFinished(object sender, DownloadFileFinishedEventArgs e)
        {
            string totalProgress = UiStrings.Downloaded + string.Format(" {0}/{1} ", e.DownloadedFileCount, e.TotalToDownloadFile) + UiStrings.DownloadedFiles;
            _progressDialog.ProgressBarTotalLbl.Text = totalProgress;
            _progressDialog.ProgressBarTotal.Value = (int)(((double)e.DownloadedFileCount / e.TotalToDownloadFile) * 100);
        }

        /// <summary>
        /// Setting OK and closing ends ShowDialog in DownloadSelectedExample. On cancellation, the
        /// partly downloaded example is deleted so that it does not appear as downloaded. In both
        /// cases the local listing is then rescanned and the node, description and button text are
        /// redrawn.
        /// </summary>
        private void RemoteBrowser_DownloadAllFilesFinished(object sender, QueueDownloadedEventArgs e)
        {
            _progressDialog.DialogResult = DialogResult.OK;
            _progressDialog.Close();

            if (e.Cancelled)
            {
                string categoryRelPath = SelectedCategory.RelativePath;
                string projectFile = SelectedCategory.ProjectFileNamesExt[_selectedExample.Index];

                _exampleBrowser.DeleteLocalExample(categoryRelPath, projectFile);
            }

            _exampleBrowser.RefreshLocalBrowser();
            UpdateNodeAppearance(_exampleList.Nodes);
            UpdateExampleDescription();
            UpdateDownloadButtonText();
        }

        private void ExamplesDownloader_FormClosing(object sender, FormClosingEventArgs e)
        {
            // OpenSelectedExample sets DialogResult to OK only once the example is there; a close
            // that leaves it None is cancelled.
            if (DialogResult == DialogResult.None)
            {
                e.Cancel = true;
                return;
            }

            // Must be set before the font is disposed below; ExampleList_DrawNode checks it before
            // using a node's bold font.
            _isFormClosing = true;

            // Done only for a close that goes ahead: OK after opening an example, or Cancel from
            // the Cancel button or Escape.
            ReleaseRemoteBrowser();
            _boldFont.Dispose();
        }

        private void ExampleList_AfterSelect(object sender, TreeViewEventArgs e)
        {
            UpdateSelectedNode(e.Node);
        }

        /// <summary>
        /// If the tree no longer marks the remembered example as selected, the name, description
        /// and button text are reset to the empty state.
        /// </summary>
        private void ExampleList_MouseUp(object sender, MouseEventArgs e)
        {
            if (_selectedExample != null && !_selectedExample.IsSelected)
            {
                UpdateSelectedNode(null);
            }
        }

        /// <summary>
        /// One handler serves both Download and Revert Project, because the button text only
        /// reflects whether the example is already local; either way the example is fetched again.
        /// </summary>
        private void DownloadBtn_Click(object sender, EventArgs e)
        {
            if (_selectedExample == null)
            {
                MessageReporter.ShowWarnMessage(UiStrings.ExampleNotSelect, UiStrings.ExampleDownloadError); 
                return;
            }

            Cursor.Current = Cursors.WaitCursor;

            DownloadSelectedExample();

            Cursor.Current = Cursors.Default;
        }

        /// <summary>
        /// Saves both text boxes to the settings before rebuilding, because
        /// InitializeExampleBrowser reads the folder and URL through the properties. The remote
        /// browser is released before a new aggregator replaces it.
        /// </summary>
        private void RefreshBtn_Click(object sender, EventArgs e)
        {
            LocalExamplesFolder = _localSource.Text;
            RemoteSource = _remoteSource.Text;
            ReleaseRemoteBrowser();
            InitializeBrowserWithProgress();
        }

        /// <summary>
        /// The context menu is shared by both source text boxes; SourceControl says which box
        /// opened it, and only that one is reset.
        /// </summary>
        private void ResetSourceToDefault_Click(object sender, EventArgs e)
        {
            if (_sourcesContextMenu.SourceControl == _localSource)
            {
                LocalExamplesFolder = _filePaths.ExamplesDefaultFolder;
                _localSource.Text = LocalExamplesFolder;
            }
            else if (_sourcesContextMenu.SourceControl == _remoteSource)
            {
                RemoteSource = RegistrationManager.Instance.CurrentMapper.ExamplesUrl;
                _remoteSource.Text = RemoteSource;
            }
        }

        /// <summary>
        /// The local text box is read-only, so this folder dialog is the only way to change it. The
        /// dialog starts at the current folder only if that folder exists.
        /// </summary>
        private void ChooseLocalSource_Click(object sender, EventArgs e)
        {
            if (Directory.Exists(_localSource.Text))
            {
                _localSourceFolderBrowser.SelectedPath = _localSource.Text;
            }

            if (_localSourceFolderBrowser.ShowDialog() == DialogResult.OK)
            {
                _localSource.Text = _localSourceFolderBrowser.SelectedPath;
            }
        }

        private void OpenSelectedBtn_Click(object sender, EventArgs e)
        {
            OpenSelectedExample();
        }

        /// <summary>
        /// Only an example that is already downloaded can be deleted, and only after the user
        /// confirms.
        /// </summary>
        private void DeleteSelected_Click(object sender, EventArgs e)
        {
            if (_selectedExample == null)
            {
                MessageReporter.ShowWarnMessage(UiStrings.ExampleNotSelect, UIBaseResources.warningStr);
                return;
            }

            string categoryRelPath = SelectedCategory.RelativePath;
            string projectFileNameExt = SelectedCategory.ProjectFileNamesExt[_selectedExample.Index];

            if (_exampleBrowser.IsExampleDownloaded(categoryRelPath, projectFileNameExt))
            {
                if (MessageBox.Show(UiStrings.DeleteExampleQuestion, UiStrings.DeleteQuestion, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    DeleteExampleAndUpdeteList(categoryRelPath, projectFileNameExt);
                }
            }
            else
            {
                MessageReporter.ShowWarnMessage(UiStrings.ExampleCanNotBeDeleted, UIBaseResources.warningStr);
            }
        }

        private void ExampleList_NodeMouseDoubleClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            // Routing the double-click through the Open button closes the dialog the same way a
            // button press does.
            _openSelectedBtn.PerformClick();
        }

        #endregion Event handlers

        #region Private methods

        #region UI methods

        /// <summary>
        /// The remote box shows the effective URL and the local box the effective folder, defaults
        /// included.
        /// </summary>
        private void InitializeSources()
        {
            _remoteSource.Text = RemoteSource;
            _localSource.Text = LocalExamplesFolder;
        }

        private void InitializePanelWidth()
        {
            // Keeps the left panel at least as wide as the table layouts it contains, so the
            // buttons and group box are not clipped when the splitter moves.
            Size childSize = splitContainer1.Panel1.GetChildTableLayoutsSize();
            splitContainer1.Panel1MinSize = childSize.Width;
        }

        private void RegisterUIEvents()
        {
            _exampleList.AfterSelect += ExampleList_AfterSelect;
            _exampleList.MouseUp += ExampleList_MouseUp;
            _downloadBtn.Click += DownloadBtn_Click;
            _refreshBtn.Click += RefreshBtn_Click;
            _openSelectedBtn.Click += OpenSelectedBtn_Click;
            _deleteSelected.Click += DeleteSelected_Click;
            _exampleList.NodeMouseDoubleClick += ExampleList_NodeMouseDoubleClick;
            _extractFileBgrWorker.DoWork += ExtractFileBgrWorker_DoWork;
            _extractFileBgrWorker.RunWorkerCompleted += ExtractFileBgrWorker_RunWorkerCompleted;
            _initializeBgrWorker.DoWork += InitializeBgrWorker_DoWork;
            _initializeBgrWorker.RunWorkerCompleted += BgrWorker_RunWorkerCompleted;
            _exampleList.DrawNode += ExampleList_DrawNode;
            _chooseLocalSource.Click += ChooseLocalSource_Click;
            _resetSourceToDefault.Click += ResetSourceToDefault_Click;
            FormClosing += ExamplesDownloader_FormClosing;
        }

        /// <summary>
        /// Mirrors the category tree recursively, starting under the root category, which gets no
        /// node of its own. A category whose Subcategories is null counts as a leaf and gets one
        /// blank child per project file, in list order, so a node's Index matches its file. A
        /// category with subcategories gets only category nodes, even if it also lists project
        /// files.
        /// </summary>
        private void AddNewNode(TreeNodeCollection treeNode, ExampleCategory category)
        {
            if (category.Subcategories == null) //leaf
            {
                for (int exampleIndex = 0; exampleIndex < category.ProjectFileNamesExt.Count; exampleIndex++)
                {
                    // Left without text or Tag; UpdateNodeAppearance fills in the text, and the
                    // null Tag is what marks the node as an example.
                    var newExample = new TreeNode();
                    treeNode.Add(newExample);
                }

                return;
            }

            foreach (var subcategory in category.Subcategories)
            {
                var newCategory = new TreeNode(subcategory.Name) { Tag = subcategory };
                treeNode.Add(newCategory);
                AddNewNode(newCategory.Nodes, subcategory);
            }
        }

        /// <summary>
        /// Walks the tree recursively. An example node gets its text rebuilt from scratch on every
        /// pass, so the out-of-date and modified suffixes do not pile up over repeated refreshes.
        /// </summary>
        private void UpdateNodeAppearance(TreeNodeCollection treeNodes)
        {
            foreach (TreeNode node in treeNodes)
            {
                var category = node.Tag as ExampleCategory;
                if (category == null) //example
                {
                    category = (ExampleCategory)node.Parent.Tag;
                    string projFileNameExt = category.ProjectFileNamesExt[node.Index];
                    
                    node.Text = category.GetExampleName(node.Index);

                    // Looked up by category name, relative path and file, while the downloaded and
                    // opened checks below use only the path and file.
                    bool isUpToDate = _exampleBrowser.IsExampleUpToDate(category.Name, category.RelativePath, projFileNameExt);

                    if (!isUpToDate)
                    {
                        node.Text += " (" + UiStrings.OutOfDate + ")";
                    }
                    
                    bool isDownloaded = _exampleBrowser.IsExampleDownloaded(category.RelativePath, projFileNameExt);
                    bool alreadyOpened = _exampleBrowser.ExampleAlreadyOpened(category.RelativePath, projFileNameExt);
                    SetTreeNodeAppearance(node, isUpToDate, isDownloaded, alreadyOpened);
                }
                else //category
                {
                    // Index 2 is past the two icons loaded in InitializeComponent, so
                    // ExampleList_DrawNode moves category text left by one icon width into the
                    // empty icon slot.
                    node.ImageIndex = 2;
                    node.SelectedImageIndex = 2;

                    UpdateNodeAppearance(node.Nodes);
                }
            }
        }

        /// <summary>
        /// Icon 1 and the bold font mark a downloaded example, and red text marks one that is out
        /// of date. A null NodeFont returns the node to the tree's own font.
        /// </summary>
        private void SetTreeNodeAppearance(TreeNode node, bool isUpToDate, bool isDownloaded, bool alreadyOpened)
        {
            node.ImageIndex = isDownloaded ? 1 : 0;
            node.SelectedImageIndex = isDownloaded ? 1 : 0;
            node.ForeColor = isUpToDate ? Color.Black : Color.Red;
            node.NodeFont = isDownloaded ? _boldFont : null;

            if (alreadyOpened)
            {
                node.Text += " (" + UiStrings.Modified + ")";
            }
        }

        /// <summary>
        /// Clears the tree and rebuilds it. When RootExampleCategory is null, for example after
        /// local preparation failed, the tree stays empty.
        /// </summary>
        private void UpdateExampleList()
        {
            _exampleList.Nodes.Clear();

            if (_exampleBrowser.RootExampleCategory != null)
            {
                AddNewNode(_exampleList.Nodes, _exampleBrowser.RootExampleCategory);
                UpdateNodeAppearance(_exampleList.Nodes);
            }
            
            _exampleList.ExpandAll();

            if (_exampleList.Nodes.Count > 0)
            {
                _exampleList.Nodes[0].EnsureVisible();
            }
        }

        /// <summary>
        /// Accepts only example nodes; passing null or a category node clears the selection. The
        /// name box, description and download button text are refreshed afterwards in every case.
        /// </summary>
        private void UpdateSelectedNode(TreeNode selectedNode)
        {
            Cursor.Current = Cursors.WaitCursor;

            var selectedText = string.Empty;
            _selectedExample = null;
            
            if (selectedNode != null && selectedNode.Tag == null)
            {
                selectedText = selectedNode.Text;
                _selectedExample = selectedNode;
            }

            _selectedExampleName.Text = selectedText;
            UpdateExampleDescription();
            UpdateDownloadButtonText();

            Cursor.Current = Cursors.Default;
        }

        /// <summary>
        /// RichTextBox throws ArgumentException when given text that is not valid RTF; in that case
        /// the box is simply emptied. No selection, or no description, also gives an empty box.
        /// </summary>
        private void UpdateExampleDescription()
        {
            string rtfDescriptionText = null;
            if (_selectedExample != null)
            {
                string categoryRelPath = SelectedCategory.RelativePath;
                string projectFile = SelectedCategory.ProjectFileNamesExt[_selectedExample.Index];

                rtfDescriptionText = _exampleBrowser.GetRtfDescription(categoryRelPath, projectFile);
            }
            try
            {
                _descriptionRTF.Rtf = rtfDescriptionText ?? string.Empty;
            }
            catch (ArgumentException)
            {
                _descriptionRTF.Rtf = string.Empty;
            }
        }

        /// <summary>
        /// The label shows Revert Project only when the selected example already exists locally;
        /// otherwise, including when nothing is selected, it shows Download.
        /// </summary>
        private void UpdateDownloadButtonText()
        {
            if (_selectedExample != null)
            {
                string categoryRelPath = SelectedCategory.RelativePath;
                string projectFile = SelectedCategory.ProjectFileNamesExt[_selectedExample.Index];

                if (_exampleBrowser.IsExampleDownloaded(categoryRelPath, projectFile))
                {
                    _downloadBtn.Text = UiStrings.RevertProject;
                    return;
                }
            }

            _downloadBtn.Text = UiStrings.Download;
        }
        #endregion UI methods

        #region Async methods
        /// <summary>
        /// Returns true only when the download completed without cancellation or exception;
        /// OpenSelectedExample relies on this. It checks, in order, that the remote browser is
        /// ready, that an example is selected, and that the remote side has the example.
        /// </summary>
        private bool DownloadSelectedExample()
        {
            if (!CheckRemoteBrowserReadyState())
            {
                return false;
            }

            if (_selectedExample == null)
            {
                MessageReporter.ShowWarnMessage(UiStrings.ExampleNotSelect, UIBaseResources.warningStr);
                return false;
            }

            int selectedExampleIndex = _selectedExample.Index;
            string categoryRelPath = SelectedCategory.RelativePath;
            string projectFile = SelectedCategory.ProjectFileNamesExt[selectedExampleIndex];
            string exampleName = SelectedCategory.GetExampleName(selectedExampleIndex);

            string destinationFolderPath = Path.Combine(LocalExamplesFolder, categoryRelPath);

            if (!_exampleBrowser.CheckIfExampleExists(categoryRelPath, projectFile))
            {
                MessageReporter.ShowWarnMessage(UiStrings.ExampleNotAvailable, UIBaseResources.warningStr);
                return false;
            }

            try
            {
                // The download is started before ShowDialog, and ShowDialog then blocks until
                // RemoteBrowser_DownloadAllFilesFinished closes the dialog with OK or the user
                // cancels. The using block disposes the dialog, so the field must not be used
                // after the block ends.
                using (_progressDialog = new ProgressDialog())
                {
                    _progressDialog.MainLabel.Text = UiStrings.Downloading + " " + "\"" + exampleName + "\"" + " " + UiStrings.Example + "...";
                    _progressDialog.ProgressBarLbl.Text = UiStrings.ExampleDownloadInit + "...";
                    _progressDialog.ProgressBarTotalLbl.Text = UiStrings.Downloaded + " " + 0 + " " + UiStrings.DownloadedFiles;

                    _exampleBrowser.DownloadExampleFromCategory(SelectedCategory, projectFile, destinationFolderPath);

                    // Cancel means the user closed the progress dialog, so the aggregator is told
                    // to stop. Its finished event then arrives with Cancelled set and removes the
                    // partial files.
                    if (_progressDialog.ShowDialog() == DialogResult.Cancel)
                    {
                        _exampleBrowser.CancelDownloading();
                        return false;
                    }
                }
                // Checked per category after each successful download, so an archive brought in by
                // this download is unpacked right away.
                if (_exampleBrowser.IsImagesArchiveDownloaded(categoryRelPath))
                {
                    ExtractImagesArchive();
                }
            }
            catch (Exception ex)
            {
                MessageReporter.ShowWarnMessage(UiStrings.ExampleDownloadError + ": " + ex.Message, UiStrings.ExampleDownloadError); 
                _log.Error("Download example error.", ex);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Follows the same blocking pattern as InitializeBrowserWithProgress. If the worker is
        /// already busy, nothing is started and no dialog is shown.
        /// </summary>
        private void ExtractImagesArchive()
        {
            if (!_extractFileBgrWorker.IsBusy)
            {
                _simpleProgressDialog = new SimpleProgressDialog { Title = UiStrings.ExtractingImages };
                _extractFileBgrWorker.RunWorkerAsync();
                // If the completion handler has already set OK, showing the dialog would leave it
                // open with nothing left to close it, so ShowDialog is skipped.
                if (_simpleProgressDialog.DialogResult != DialogResult.OK)
                {
                    _simpleProgressDialog.ShowDialog();
                }
                _simpleProgressDialog.Dispose();
                _simpleProgressDialog = null;
            }
        }
        #endregion Async methods

        /// <summary>
        /// A selected example that is not yet local is downloaded first, after the user agrees; if
        /// the user declines or the download fails, the form stays open.
        /// </summary>
        private void OpenSelectedExample()
        {
            bool openedSuccessful = false;

            if (_selectedExample == null)
            {
                MessageReporter.ShowWarnMessage(UiStrings.ExampleNotSelect, UIBaseResources.warningStr);
            }
            else
            {
                string categoryRelPath = SelectedCategory.RelativePath;
                string projectFile = SelectedCategory.ProjectFileNamesExt[_selectedExample.Index];

                if (!_exampleBrowser.IsExampleDownloaded(categoryRelPath, projectFile))
                {
                    if (MessageBox.Show(UiStrings.ExampleIsNotDownloaded, UiStrings.ExampleIsNotDownloadedWrn, MessageBoxButtons.YesNo) == DialogResult.Yes)
                    {
                        if (DownloadSelectedExample())
                        {
                            openedSuccessful = true;
                        }
                    }
                }
                else
                {
                    openedSuccessful = true;
                }
            }


            // OK closes the form; None keeps it open (ExamplesDownloader_FormClosing cancels any
            // close while DialogResult is None). The Open button has no DialogResult of its own:
            // Mono raises FormClosing as soon as a button sets it, before this click handler ran.
            DialogResult = openedSuccessful ? DialogResult.OK : DialogResult.None;
        }

        #endregion Private methods

        #region Small helper methods

        /// <summary>
        /// Wraps the aggregator's check so that every caller gets the same connection warning when
        /// it fails.
        /// </summary>
        private bool CheckRemoteBrowserReadyState()
        {
            var res = _exampleBrowser.CheckRemoteBrowserReadyState();

            if (!res)
            {
                MessageReporter.ShowWarnMessage(UiStrings.ExamplesFailedToConnect, UIBaseResources.warningStr);
            }

            return res;
        }

        private void ReleaseRemoteBrowser()
        {
            _exampleBrowser.ReleaseRemoteBrowser();
        }

        /// <summary>
        /// The local listing and tree are rebuilt even when deletion throws, so the display
        /// reflects whatever is left on disk.
        /// </summary>
        private void DeleteExampleAndUpdeteList(string categoryRelPath, string projectFileNameExt)
        {
            try
            {
                _exampleBrowser.DeleteLocalExample(categoryRelPath, projectFileNameExt);
            }
            catch(Exception ex)
            {
                MessageReporter.ShowWarnMessage(UiStrings.ExampleDeleteError + " " + ex.Message, UIBaseResources.warningStr);
            }
            _exampleBrowser.RefreshLocalBrowser();

            UpdateSelectedNode(null);
            UpdateExampleList();
        }
        #endregion Small helper methods

        #region BGR init

        /// <summary>
        /// Starts the worker and shows the progress dialog modally until
        /// BgrWorker_RunWorkerCompleted sets OK. The IsBusy check stops a second Refresh from
        /// starting a run over the one still in progress.
        /// </summary>
        private void InitializeBrowserWithProgress()
        {
            if (!_initializeBgrWorker.IsBusy)
            {
                _simpleProgressDialog = new SimpleProgressDialog
                {
                    Title = UiStrings.ExampleBrowserInitalizing
                };
                _initializeBgrWorker.RunWorkerAsync();

                // Skips showing the dialog if completion has already set OK, because the dialog
                // would otherwise stay open with nothing to close it.
                if (_simpleProgressDialog.DialogResult != DialogResult.OK)
                {
                    _simpleProgressDialog.ShowDialog();
                }

                _simpleProgressDialog.Dispose();
                _simpleProgressDialog = null;
            }
        }

        /// <summary>
        /// Runs on the worker thread. A local folder that cannot be created skips Initialize and
        /// the event subscriptions, leaving a bare aggregator. An invalid URL still reaches
        /// Initialize, as a null Uri.
        /// </summary>
        private void InitializeExampleBrowser()
        {
            _exampleBrowser = new ExampleBrowserAggregator(_versionMajor, _filePaths);

            var localValidationResult = PrepareDirectoryStructure();
            var remoteUri = GetRemoteUri();

            if (localValidationResult)
            {
                try
                {
                    _exampleBrowser.Initialize(remoteUri, LocalExamplesFolder);
                }
                catch (ExampleLocalBrowserException ex)
                {
                    ShowInitWarning(UiStrings.ExampleLocalBrowserInitError + "\n\n"  + ex.Message);
                    _log.Warn("Initialize LocalExampleBrowser failed! " + ex);
                }
                catch (ExampleRemoteBrowserException ex)
                {
                    ShowInitWarning(UiStrings.ExamplesFailedToConnect + "\n\n" + ex.Message);
                    _log.Warn("Initialize RemoteExampleBrowser failed! " + ex);
                    ReleaseRemoteBrowser();
                }

                if (_exampleBrowser != null)
                {
                    // Subscribed after Initialize, so the download handlers are attached even when
                    // either side failed to initialize.
                    _exampleBrowser.DownloadFileStarting += RemoteBrowser_DownloadFileStarting;
                    _exampleBrowser.DownloadAllFilesFinished += RemoteBrowser_DownloadAllFilesFinished;
                    _exampleBrowser.DownloadFileFinished += RemoteBrowser_DownloadFileFinished;
                    _exampleBrowser.DownloadProgressChanged += RemoteBrowser_DownloadProgressChanged;
                }
            }
        }

        /// <summary>
        /// Returns false only when creating the folder throws IOException; the warning names the
        /// folder path.
        /// </summary>
        private bool PrepareDirectoryStructure()
        {
            bool result = false;
            var localFolder = LocalExamplesFolder;

            try
            {
                FileManager.CreateFolderIfNotExists(localFolder);
                result = true;
            }
            catch (IOException ex)
            {
                ShowInitWarning("Failed to create local folder: " + localFolder +"\n\n"+ ex.Message);
            }

            return result;
        }

        /// <summary>
        /// A malformed URL gives a warning and returns null instead of throwing.
        /// </summary>
        private Uri GetRemoteUri()
        {
            try
            {
                return new Uri(RemoteSource);
            }
            catch (UriFormatException ex)
            {
                ShowInitWarning(UiStrings.NotValidRemoteSource + "\n\n" + ex.Message);    
                
                return null;
            }
        }

        /// <summary>
        /// Called from the worker thread, so it marshals to the progress dialog's thread. It hides
        /// the dialog first so that the modal message box owned by it is not covered.
        /// </summary>
        private void ShowInitWarning(string message)
        {
            _simpleProgressDialog.InvokeIfRequired(() =>
            {
                _simpleProgressDialog.Visible = false;
                MessageBox.Show(_simpleProgressDialog, message,
                       UIBaseResources.warningStr,
                       MessageBoxButtons.OK,
                       MessageBoxIcon.Warning);
            }, false);
        }
        #endregion BGR init

        /// <summary>
        /// The tree uses OwnerDrawText, so only the text area is drawn here, using the node's own
        /// colour and font.
        /// </summary>
        private void ExampleList_DrawNode(object sender, DrawTreeNodeEventArgs e)
        {
            var bounds = e.Bounds;
            var font = e.Node.TreeView.Font;
            int iconWidth;
            var fColor = e.Node.ForeColor;

            // Nodes whose ImageIndex points past the loaded icons, which are the category nodes,
            // have their bounds moved left by one icon width. Their text therefore starts where an
            // icon would be.
            if (e.Node.ImageIndex < e.Node.TreeView.ImageList.Images.Count)
            {
                iconWidth = e.Node.TreeView.ImageList.ImageSize.Width;
            }
            else
            {
                iconWidth = e.Node.TreeView.ImageList.ImageSize.Width;
                bounds = new Rectangle(e.Bounds.X - iconWidth, e.Bounds.Y, e.Bounds.Width, e.Bounds.Height);
            }

            // The default bounds are measured with the tree's regular font, so bold text is
            // measured again and widened by 7%; for example, 100 px becomes 107. This is skipped
            // once closing has begun, because the bold font is then disposed.
            if (e.Node.NodeFont != null && !_isFormClosing)
            {
                font = e.Node.NodeFont;
                var newWidth = e.Graphics.MeasureString(e.Node.Text, font).ToSize();
                bounds.Width = (int)(newWidth.Width * 1.07);
            }

            // Clears the union of the old and new bounds, so no leftover pixels remain from either
            // rectangle.
            e.Graphics.FillRectangle(SystemBrushes.Window, Rectangle.Union(e.Bounds, bounds));

            if (e.Node.IsSelected)
            {
                e.Graphics.FillRectangle(SystemBrushes.Highlight, bounds);
                fColor = SystemColors.HighlightText;
            }

            TextRenderer.DrawText(e.Graphics, e.Node.Text, font, bounds, fColor);
        }

        #region Windows Form Designer generated code

        private IContainer components;
        private SplitContainer splitContainer1;
        private TableLayoutPanel tableLayoutPanel2;
        private TableLayoutPanel tableLayoutPanel1;
        private Label label1;
        private TextBox _remoteSource;
        private Button _openSelectedBtn;
        private GroupBox groupBox1;
        private Button _refreshBtn;
        private TableLayoutPanel tableLayoutPanel3;
        private Label label2;
        private TextBox _selectedExampleName;
        private RichTextBox _descriptionRTF;
        private Label label3;
        private Button _cancel;
        private Button _downloadBtn;
        /// <summary>
        /// Unpacks a downloaded images archive; handlers are attached in RegisterUIEvents.
        /// </summary>
        private BackgroundWorker _extractFileBgrWorker;
        /// <summary>
        /// Builds the aggregator in the background; handlers are attached in RegisterUIEvents.
        /// </summary>
        private BackgroundWorker _initializeBgrWorker;
        private ImageList _iconList;
        /// <summary>
        /// Example nodes carry no Tag and category nodes carry their ExampleCategory as Tag. This
        /// is how the handlers tell the two kinds apart.
        /// </summary>
        private TreeView _exampleList;
        private Button _deleteSelected;
        private Label label4;
        private TextBox _localSource;
        private Button _chooseLocalSource;
        private FolderBrowserDialog _localSourceFolderBrowser;
        private ContextMenuStrip _sourcesContextMenu;
        private ToolStripMenuItem _resetSourceToDefault;

        /// <summary>
        /// Enter triggers the Open button through AcceptButton. The Cancel button carries
        /// DialogResult.Cancel, so Escape and Cancel pass the closing check in
        /// ExamplesDownloader_FormClosing.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            var resources = new ComponentResourceManager(typeof(ExamplesBrowser));
            splitContainer1 = new SplitContainer();
            tableLayoutPanel2 = new TableLayoutPanel();
            groupBox1 = new GroupBox();
            tableLayoutPanel3 = new TableLayoutPanel();
            label2 = new Label();
            _selectedExampleName = new TextBox();
            _descriptionRTF = new RichTextBox();
            label3 = new Label();
            _downloadBtn = new Button();
            _openSelectedBtn = new Button();
            _deleteSelected = new Button();
            tableLayoutPanel1 = new TableLayoutPanel();
            label1 = new Label();
            _remoteSource = new TextBox();
            _sourcesContextMenu = new ContextMenuStrip(components);
            _resetSourceToDefault = new ToolStripMenuItem();
            _exampleList = new TreeView();
            _iconList = new ImageList(components);
            _cancel = new Button();
            _refreshBtn = new Button();
            label4 = new Label();
            _localSource = new TextBox();
            _chooseLocalSource = new Button();
            _extractFileBgrWorker = new BackgroundWorker();
            _initializeBgrWorker = new BackgroundWorker();
            _localSourceFolderBrowser = new FolderBrowserDialog();
            ((ISupportInitialize)splitContainer1).BeginInit();
            splitContainer1.Panel1.SuspendLayout();
            splitContainer1.Panel2.SuspendLayout();
            splitContainer1.SuspendLayout();
            tableLayoutPanel2.SuspendLayout();
            groupBox1.SuspendLayout();
            tableLayoutPanel3.SuspendLayout();
            tableLayoutPanel1.SuspendLayout();
            _sourcesContextMenu.SuspendLayout();
            SuspendLayout();
            // 
            // splitContainer1
            // 
            resources.ApplyResources(splitContainer1, "splitContainer1");
            splitContainer1.Name = "splitContainer1";
            splitContainer1.Panel1.Controls.Add(tableLayoutPanel2);
            splitContainer1.Panel2.Controls.Add(tableLayoutPanel1);
            // 
            // tableLayoutPanel2
            // 
            resources.ApplyResources(tableLayoutPanel2, "tableLayoutPanel2");
            tableLayoutPanel2.Controls.Add(groupBox1, 0, 0);
            tableLayoutPanel2.Controls.Add(_downloadBtn, 0, 2);
            tableLayoutPanel2.Controls.Add(_openSelectedBtn, 0, 1);
            tableLayoutPanel2.Controls.Add(_deleteSelected, 2, 2);
            tableLayoutPanel2.Name = "tableLayoutPanel2";
            // 
            // groupBox1
            // 
            tableLayoutPanel2.SetColumnSpan(groupBox1, 3);
            groupBox1.Controls.Add(tableLayoutPanel3);
            resources.ApplyResources(groupBox1, "groupBox1");
            groupBox1.Name = "groupBox1";
            groupBox1.TabStop = false;
            // 
            // tableLayoutPanel3
            // 
            resources.ApplyResources(tableLayoutPanel3, "tableLayoutPanel3");
            tableLayoutPanel3.Controls.Add(label2, 0, 0);
            tableLayoutPanel3.Controls.Add(_selectedExampleName, 1, 0);
            tableLayoutPanel3.Controls.Add(_descriptionRTF, 0, 2);
            tableLayoutPanel3.Controls.Add(label3, 0, 1);
            tableLayoutPanel3.Name = "tableLayoutPanel3";
            // 
            // label2
            // 
            resources.ApplyResources(label2, "label2");
            label2.Name = "label2";
            // 
            // _selectedExampleName
            // 
            resources.ApplyResources(_selectedExampleName, "_selectedExampleName");
            _selectedExampleName.Name = "_selectedExampleName";
            _selectedExampleName.ReadOnly = true;
            // 
            // _descriptionRTF
            // 
            _descriptionRTF.BorderStyle = BorderStyle.None;
            tableLayoutPanel3.SetColumnSpan(_descriptionRTF, 2);
            resources.ApplyResources(_descriptionRTF, "_descriptionRTF");
            _descriptionRTF.Name = "_descriptionRTF";
            _descriptionRTF.ReadOnly = true;
            // 
            // label3
            // 
            resources.ApplyResources(label3, "label3");
            label3.Name = "label3";
            // 
            // _downloadBtn
            // 
            resources.ApplyResources(_downloadBtn, "_downloadBtn");
            _downloadBtn.Name = "_downloadBtn";
            _downloadBtn.UseVisualStyleBackColor = true;
            // 
            // _openSelectedBtn
            // 
            resources.ApplyResources(_openSelectedBtn, "_openSelectedBtn");
            tableLayoutPanel2.SetColumnSpan(_openSelectedBtn, 3);
            _openSelectedBtn.Name = "_openSelectedBtn";
            _openSelectedBtn.UseVisualStyleBackColor = true;
            // 
            // _deleteSelected
            // 
            resources.ApplyResources(_deleteSelected, "_deleteSelected");
            _deleteSelected.Name = "_deleteSelected";
            _deleteSelected.UseVisualStyleBackColor = true;
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(tableLayoutPanel1, "tableLayoutPanel1");
            tableLayoutPanel1.Controls.Add(label1, 0, 0);
            tableLayoutPanel1.Controls.Add(_remoteSource, 1, 0);
            tableLayoutPanel1.Controls.Add(_exampleList, 0, 2);
            tableLayoutPanel1.Controls.Add(_cancel, 3, 3);
            tableLayoutPanel1.Controls.Add(_refreshBtn, 3, 0);
            tableLayoutPanel1.Controls.Add(label4, 0, 1);
            tableLayoutPanel1.Controls.Add(_localSource, 1, 1);
            tableLayoutPanel1.Controls.Add(_chooseLocalSource, 2, 1);
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // label1
            // 
            resources.ApplyResources(label1, "label1");
            label1.Name = "label1";
            // 
            // _remoteSource
            // 
            resources.ApplyResources(_remoteSource, "_remoteSource");
            tableLayoutPanel1.SetColumnSpan(_remoteSource, 2);
            _remoteSource.ContextMenuStrip = _sourcesContextMenu;
            _remoteSource.Name = "_remoteSource";
            // 
            // _sourcesContextMenu
            // 
            _sourcesContextMenu.Items.AddRange(new ToolStripItem[] { _resetSourceToDefault });
            _sourcesContextMenu.Name = "_sourcesContextMenu";
            _sourcesContextMenu.ShowImageMargin = false;
            resources.ApplyResources(_sourcesContextMenu, "_sourcesContextMenu");
            // 
            // _resetSourceToDefault
            // 
            _resetSourceToDefault.Name = "_resetSourceToDefault";
            resources.ApplyResources(_resetSourceToDefault, "_resetSourceToDefault");
            // 
            // _exampleList
            // 
            tableLayoutPanel1.SetColumnSpan(_exampleList, 4);
            resources.ApplyResources(_exampleList, "_exampleList");
            _exampleList.DrawMode = TreeViewDrawMode.OwnerDrawText;
            _exampleList.ImageList = _iconList;
            _exampleList.Name = "_exampleList";
            // 
            // _iconList
            // 
            _iconList.Images.Add((System.Drawing.Icon)(resources.GetObject("exampleDwnldNo.ico")));
            _iconList.Images.Add((System.Drawing.Icon)(resources.GetObject("exampleDwnldYes.ico")));
            _iconList.TransparentColor = Color.Transparent;
            _iconList.Images.SetKeyName(0, "exampleDwnldNo.ico");
            _iconList.Images.SetKeyName(1, "exampleDwnldYes.ico");
            // 
            // _cancel
            // 
            resources.ApplyResources(_cancel, "_cancel");
            _cancel.DialogResult = DialogResult.Cancel;
            _cancel.Name = "_cancel";
            _cancel.UseVisualStyleBackColor = true;
            // 
            // _refreshBtn
            // 
            resources.ApplyResources(_refreshBtn, "_refreshBtn");
            _refreshBtn.Name = "_refreshBtn";
            tableLayoutPanel1.SetRowSpan(_refreshBtn, 2);
            _refreshBtn.UseVisualStyleBackColor = true;
            // 
            // label4
            // 
            resources.ApplyResources(label4, "label4");
            label4.Name = "label4";
            // 
            // _localSource
            // 
            resources.ApplyResources(_localSource, "_localSource");
            _localSource.ContextMenuStrip = _sourcesContextMenu;
            _localSource.Name = "_localSource";
            _localSource.ReadOnly = true;
            // 
            // _chooseLocalSource
            // 
            resources.ApplyResources(_chooseLocalSource, "_chooseLocalSource");
            _chooseLocalSource.Name = "_chooseLocalSource";
            _chooseLocalSource.UseVisualStyleBackColor = true;
            // 
            // ExamplesBrowser
            // 
            AcceptButton = _openSelectedBtn;
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = _cancel;
            Controls.Add(splitContainer1);
            MinimizeBox = false;
            Name = "ExamplesBrowser";
            splitContainer1.Panel1.ResumeLayout(false);
            splitContainer1.Panel1.PerformLayout();
            splitContainer1.Panel2.ResumeLayout(false);
            ((ISupportInitialize)splitContainer1).EndInit();
            splitContainer1.ResumeLayout(false);
            tableLayoutPanel2.ResumeLayout(false);
            tableLayoutPanel2.PerformLayout();
            groupBox1.ResumeLayout(false);
            tableLayoutPanel3.ResumeLayout(false);
            tableLayoutPanel3.PerformLayout();
            tableLayoutPanel1.ResumeLayout(false);
            tableLayoutPanel1.PerformLayout();
            _sourcesContextMenu.ResumeLayout(false);
            ResumeLayout(false);
        }

        #endregion
    }
}
