/*
 * Shows each project file as a top-level tree node and marks the active one: checked, expanded,
 * and given child nodes for its frame and batch counts. The presenter fills the tree through
 * AddProjectNames and SetActiveProject, while clicks, label edits and button presses are passed
 * back to the presenter through Link.RunEventHandler, and tree changes run through
 * Link.RunBlocking. ActiveProjectIndex is the shared state: setting it also caches the active node
 * and its child collection, and -1 means no project is active. Reinitialize must run before any
 * path that reads Presenter.Value, because the lazy presenter is assigned only there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using EvraRen.LicenseManager;
using EvraRen.Presenter.Base;
using EvraRen.Presenter.Panels;
using EvraRen.Presenter.Panels.Views;
using EvraRen.UI.Controls;
using System.IO;
using EvraRen.UI.Dialogs;
using EvraRen.UI.Properties;

namespace EvraRen.UI.Panels
{
    public partial class ProjectManagementPanel : UserControl, IProjectManagementPanelView
    {
        /// <summary>
        /// -1 means no active project; callers check for it before touching _activeProjectNode or
        /// _batchNodes.
        /// </summary>
        private int _activeProjectIndex = -1;
        /// <summary>
        /// Same collection as _projectsListBox.Nodes; each top-level node keeps the full project
        /// file path in Tag and the file name without extension in Text.
        /// </summary>
        private readonly TreeNodeCollection _projectNodes;
        private readonly ProjectTreeView _projectsListBox;
        private TreeNode _activeProjectNode;
        /// <summary>
        /// Child nodes of the active project, used only for the frame and batch description lines,
        /// and replaced each time ActiveProjectIndex is set.
        /// </summary>
        private TreeNodeCollection _batchNodes;
        private readonly string DeleteQuestionFormat = UiStrings.deleteQuestionStr + " {0}?";
        private readonly string StorageInfoBatchesFormat = UiStrings.batchesStr + ": {0}";
        private readonly string StorageInfoFramesFormat = UiStrings.framesStr + ": {0}";
        /// <summary>
        /// Null until Reinitialize assigns it.
        /// </summary>
        private Lazy<ProjectManagementPanelPresenter> Presenter;

        public ProjectManagementPanel()
        {
            InitializeComponent();

            // In the designer only the designer controls are built, so the tree view, its events
            // and the license lookup are skipped and the readonly fields stay null.
            if (this.IsInDesignMode())
                return;

            _projectsListBox = new ProjectTreeView { Dock = DockStyle.Fill };
            _projectNodes = _projectsListBox.Nodes;

            // The tree takes row 0, above the button row that InitializeComponent placed at row 1.
            _treeViewPanel.Controls.Add(_projectsListBox, 0, 0);

            SetGuiBasedOnLicense(RegistrationManager.Instance.CurrentMapper);
            RegisterUIEvents();
        }

        private int ActiveProjectIndex
        {
            get { return _activeProjectIndex; }
            set
            {
                // A negative value resets the index to -1 and returns before the cache is updated,
                // so _activeProjectNode can still refer to the previous node.
                var invalidValue = value < 0 || value > _projectNodes.Count;
                _activeProjectIndex = invalidValue ? -1 : value;
                if (invalidValue)
                    return;

                _activeProjectNode = _projectNodes[_activeProjectIndex];
                _batchNodes = _projectNodes[_activeProjectIndex].Nodes;
            }
        }

        #region IMvpView Implementation

        public WindowId Id { get; set; }

        public IUserInterfaceLink Link { get; set; }

        public bool VetoWindowClose { get; set; }

        bool IView.Enabled
        {
            get { return Enabled; }
            set { Enabled = value; }
        }

        #endregion

        #region IMvpViewBases

        public void Reinitialize(IPresenterFactory factory)
        {
            Presenter = factory.CreatePresenter<ProjectManagementPanelPresenter>();
        }

        public void ReleaseResources()
        { }

        #endregion

        private void RegisterUIEvents()
        {
            _projectsListBox.NodeMouseClick += Projects_NodeClick;
            _projectsListBox.AfterLabelEdit += Projects_AfterLabelEdit;
            _copyProjectBtn.Click += CopyProjectBtn_Click;
            _renameProjectBtn.Click += RenameProjectBtn_Click;
            _deleteProjectBtn.Click += DeleteProjectBtn_Click;
        }

        private void SetGuiBasedOnLicense(ILicenseMapper mapper)
        {
            // The whole copy/rename/delete button row is hidden unless the license enables this
            // feature.
            _projectLayout.Visible = mapper.GetFeatureBool(LicensedBoolFeature.MainForm_ProjectMgmtFunctions);
        }

        #region Send To Model

        private bool RenameActiveProject()
        {
            var success = true;

            // The presenter renames using the node text, which Projects_AfterLabelEdit has already
            // set to the new name.
            Link.RunEventHandler(() =>
            {
                success = Presenter.Value.RenameActiveProject(_activeProjectNode.Text);
            });

            if (success)
                UpdateProjectFilePath();

            return success;
        }

        private void UpdateProjectFilePath()
        {
            // Keeps everything up to the last backslash plus the old extension, e.g. Tag
            // "C:\Proj\old.prj" with Text "new" becomes "C:\Proj\new.prj"; with no backslash,
            // slashIndex is -1 and only name plus extension remains.
            var oldPath = (string)_activeProjectNode.Tag;
            var extension = Path.GetExtension(oldPath);
            var slashIndex = oldPath.LastIndexOf("\\", StringComparison.Ordinal);
            _activeProjectNode.Tag = $@"{oldPath.Substring(0, slashIndex + 1)}{_activeProjectNode.Text}{extension}";
        }

        private void ChangeActiveProject()
        {
            if (ActiveProjectIndex != -1)
            {
                Link.RunEventHandler(() =>
                {
                    var projectPath = (string)_activeProjectNode.Tag;
                    Presenter.Value.ChangeActiveProject(projectPath, true);
                });
            }
        }
        private void EnableProjectLabelEdit()
        {
            // Label editing is turned on only for this rename; Projects_AfterLabelEdit turns it
            // off, and node clicks are ignored while it is on.
            _projectsListBox.LabelEdit = true;
            _activeProjectNode.BeginEdit();
        }

        #endregion

        #region IProjectManagementView Implementation 

        private void CheckActiveProjectNode()
        {
            if (ActiveProjectIndex == -1)
                return;

            Link.RunBlocking(() =>
            {
                // State image 0 is the checked mark and 1 the unchecked one, matching what
                // AddProjectNames gives new nodes.
                _activeProjectNode.StateImageIndex = 0;
                _activeProjectNode.EnsureVisible();
                _activeProjectNode.ExpandAll();
            });
        }

        private void UncheckActiveProjectNode()
        {
            if (_activeProjectNode != null)
            {
                _activeProjectNode.StateImageIndex = 1;
                _activeProjectNode.Collapse();
            }
        }

        private void AddProjectDescription(FrameStorageDataInfo? info)
        {
            if (ActiveProjectIndex == -1)
                return;

            // Cleared even when info is null, so a project without storage info shows no child
            // lines.
            _batchNodes.Clear();
            if (info.HasValue)
            {
                _batchNodes.Add(string.Format(StorageInfoFramesFormat, info.Value.FrameCount));
                _batchNodes.Add(string.Format(StorageInfoBatchesFormat, info.Value.BatchCount));
            }

            _projectsListBox.SizeToFit();
        }

        private void SetActiveProjectIndex(int index)
        {
            // The old node must be unchecked before the index changes, since
            // UncheckActiveProjectNode works on the cached node; the new node is checked only
            // after its description lines are added.
            Link.RunBlocking(() =>
            {
                UncheckActiveProjectNode();
                ActiveProjectIndex = index;
                AddProjectDescription(Presenter.Value.GetProjectDataInfo());
                CheckActiveProjectNode();
            });
        }

        /// <summary>
        /// Updates the GUI of the main window that component is a part.
        /// </summary>
        public void EnableButtons(bool enabled)
        {
            _copyProjectBtn.Enabled = enabled;
            _renameProjectBtn.Enabled = enabled;
            _deleteProjectBtn.Enabled = enabled;
        }

        /// <summary>
        /// Updates the GUI of the main window that component is a part.
        /// </summary>
        public void ClearProjectList()
        {
            Link.RunBlocking(() =>
            {
                _projectNodes.Clear();
                ActiveProjectIndex = -1;
            });
        }

        /// <summary>
        /// Updates the GUI of the main window that component is a part.
        /// </summary>
        public void AddProjectNames(IReadOnlyList<string> projectFilePaths)
        {
            // Skips the rebuild when the same paths arrive in the same order, so the active node
            // and its check mark survive; any difference rebuilds the list and resets the index to
            // -1.
            if(projectFilePaths.SequenceEqual(_projectNodes.Cast<TreeNode>().Select(item=> (string)item.Tag)))
                return;

            Link.RunBlocking(() =>
            {
                ClearProjectList();
                foreach (var path in projectFilePaths)
                {
                    var projectNodeName = Path.GetFileNameWithoutExtension(path);
                    // set image index to unchecked
                    var projectNode = new TreeNode(projectNodeName) {Tag = path, StateImageIndex = 1};
                    _projectNodes.Add(projectNode);
                }
            });
        }

        /// <summary>
        /// Updates the GUI of the main window that component is a part.
        /// </summary>
        public void SetActiveProject(string name)
        {
            // Matches on display text, the file name without extension; if two paths share a name,
            // the first node wins.
            var node = _projectNodes.Cast<TreeNode>().FirstOrDefault(item => item.Text == name);
            if (node != null)
            {
                var index = _projectNodes.IndexOf(node);
                SetActiveProjectIndex(index);
            }
        }

        #endregion

        #region Control Events

        private void CopyProjectBtn_Click(object sender, EventArgs e)
        {
            // Copying acts on the presenter's current project; the only guard is a non-empty list.
            if (_projectNodes.Count == 0)
                return;

            Presenter.Value.CopyProject();
        }

        private void RenameProjectBtn_Click(object sender, EventArgs e)
        {
            if (ActiveProjectIndex != -1)
                EnableProjectLabelEdit();
        }

        private void DeleteProjectBtn_Click(object sender, EventArgs e)
        {
            if (ActiveProjectIndex == -1)
                return;

            var answer = MessageBox.Show(
                string.Format(DeleteQuestionFormat, _activeProjectNode.Text),
                UiStrings.deleteProjectStr,
                MessageBoxButtons.YesNo);

            if (answer == DialogResult.No)
                return;

            Link.RunEventHandler(() =>
            {
                // The node is removed while ActiveProjectIndex still holds the old index, which
                // now points at the following node or equals Count.
                _projectNodes.RemoveAt(ActiveProjectIndex);

                Presenter.Value.DeleteCurrentProject();
                
                // Picks a neighbour as the new active project, e.g. with 3 projects deleting index
                // 2 leaves Count 2 so index 1 is chosen, while deleting index 0 chooses the former
                // second project; with none left the presenter closes the current project.
                if (_projectNodes.Count != 0)
                {
                    var newIndex = ActiveProjectIndex == _projectNodes.Count
                        ? ActiveProjectIndex - 1
                        : ActiveProjectIndex;

                    var path = (string)_projectNodes[newIndex].Tag;
                    Presenter.Value.ChangeActiveProject(path, false);
                }
                else
                    Presenter.Value.CloseCurrentProject();
            });
        }

        private void Projects_NodeClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            // Only top-level project nodes react; description child nodes, the already active
            // project and clicks during a rename are ignored.
            if (e.Node.Level == 0 &&
                e.Node.Index != ActiveProjectIndex &&
                !_projectsListBox.LabelEdit)
            {
                // The tree is updated first so ChangeActiveProject can read the path from the
                // newly cached node.
                SetActiveProjectIndex(e.Node.Index);
                ChangeActiveProject();
            }
        }

        private void Projects_AfterLabelEdit(object sender, NodeLabelEditEventArgs e)
        {
            _projectsListBox.LabelEdit = false;
            // A null label, as when the text was not changed, is treated as keeping the current
            // name.
            var text = e.Label ?? _activeProjectNode.Text;
            if (text == _activeProjectNode.Text)
                return;

            // The name is checked against the project directory before any rename is tried.
            if (CopyProjectDialog.IsProjectPathValidAndNotify(text, Presenter.Value.FilePaths.ProjectDirPath))
            {
                var oldTex = _activeProjectNode.Text;
                _activeProjectNode.Text = text;
                // The node text is set first because RenameActiveProject reads the new name from
                // it, and restored if the rename fails.
                if (!RenameActiveProject())
                    _activeProjectNode.Text = oldTex;
            }
            // The edit is always cancelled so the tree never applies e.Label itself; node text
            // changes only through the code above.
            e.CancelEdit = true;
        }

        #endregion
    }
}
