/*
 * Drives the project management panel: it lists the .mpr files beside the open project, shows the
 * active one, and offers copy, rename, delete, close and switch through ProjectManager,
 * FileManager and MessageReporter. UI enabling follows the project lifetime and the workflow. It
 * is disabled on window open and while a project closes, and enabled once a project opens. It is
 * switched off and back on around live tests, recomputation, the player and video saving. While a
 * project is open the panel listens to the storage's DataCleared event to refresh the active
 * project name, and it detaches that handler in OnProjectClosing.
 */
using System;
using System.IO;
using System.Linq;
using EvraRen.Domain.DataTypes;
using EvraRen.Domain.Workflow;
using EvraRen.Presenter.Base;
using EvraRen.Presenter.Base.Services;
using static EvraRen.Presenter.Base.Services.UiTestManager;
using EvraRen.Presenter.Dialogs.Views;
using EvraRen.Presenter.Panels.Views;
using EvraRen.Presenter.Properties;
using EvraRen.Utilities;

namespace EvraRen.Presenter.Panels
{
    public class ProjectManagementPanelPresenter : MasterViewProjectLifetimeAwarePresenter<IProjectManagementPanelView>
    {
        private readonly IViewFactory _viewFactory;

        protected ProjectManagementPanelPresenter(ApplicationUiServices appServices,
            IProjectManagementPanelView view)
            : base(appServices, view)
        {
            _viewFactory = appServices.ViewFactory;
        }

        /// <summary>
        /// Null whenever no project is open, so callers must check before reading any path.
        /// </summary>
        public ProjectFilePaths FilePaths
        {
            get { return IsProjectOpen ? ProjectStorageOrNull.FilePaths : null; }
        }

        private void ProjectStorage_DataCleared(object sender, EventArgs e)
        {
            UpdateActiveProject();
        }

        public void CopyProject()
        {
            // The dialog window is owned by the master view and disposed when the using block
            // ends; the copy runs only when the modal returns OK, using the dialog's ModalData.
            using (var dialog = _viewFactory.CreateWindow<ICopyProjectDialogView>(_masterView.Id))
            {
                if (dialog.ShowModal() == EnhancedDialogResult.OK)
                {
                    ProjectManager.CopyProject(dialog.ModalData);
                }
            }
        }

        protected override void OnWindowOpen()
        {
            base.OnWindowOpen();

            // The UI stays disabled until OnProjectOpened enables it.
            _masterView.EnableUi(false);
        }

        protected override void OnProjectOpened()
        {
            // The project list is rebuilt from disk before the active name is set and the UI is
            // enabled.
            UpdateProjectList();
            UpdateActiveProject();
            // Enable Ui in anayway, so the user can change project even if the current project is invalid.
            _masterView.EnableUi(true);

            // Paired with the removal in OnProjectClosing, so the handler is attached only while
            // ProjectStorageOrNull refers to an open project.
            ProjectStorageOrNull.DataCleared += ProjectStorage_DataCleared;
        }

        protected override void OnProjectClosing()
        {
            // Detached first, before the UI is disabled and the list is cleared.
            ProjectStorageOrNull.DataCleared -= ProjectStorage_DataCleared;

            _masterView.EnableUi(false);
            _masterView.ClearProjectList();
        }

        /// <summary>
        /// States not listed in the switch leave the UI unchanged.
        /// </summary>
        protected override void OnTestStateChanged(object sender, TestStateEventArgs e)
        {
            base.OnTestStateChanged(sender, e);

            // Enable project management only if no test is running.
            switch (e.TestState)
            {
                case DomainTestState.TestStarting:
                case DomainTestState.RecomputeStarting:
                    // Disable Ui, whenever live test is likely to be started.
                    _masterView.EnableUi(false);
                    // UpdateActiveProject throws InvalidOperationException when no project is
                    // open, so these cases also require an open project.
                    UpdateActiveProject();
                    break;

                case DomainTestState.TestStopped:
                case DomainTestState.RecomputeStopped:
                    // Enable Ui, whenever live test is canceled or done.
                    _masterView.EnableUi(true);
                    UpdateActiveProject();
                    break;
            }
        }

        protected override void OnApplicationStateChanging(WorkflowState state)
        {
            base.OnApplicationStateChanging(state);

            switch (state)
            {
                case WorkflowState.PlayerStarting:
                case WorkflowState.SaveVideoStarting:
                    // Disable Ui, whenever recomputation or live test is likely to be started.
                    _masterView.EnableUi(false);
                    break;

                case WorkflowState.PlayerStopped:
                case WorkflowState.SaveVideoStopped:
                    // Enable Ui, whenever live test or recomputation is canceled or done.
                    _masterView.EnableUi(true);
                    break;

                // DataImported both enables the UI and refreshes the active project name.
                case WorkflowState.DataImported:
                    // Enable Ui, whenever viewer state is shown.
                    _masterView.EnableUi(true);
                    UpdateActiveProject();
                    break;
            }
        }

        /// <summary>
        /// Rename project file and directory containing project data.
        /// </summary>
        public bool RenameActiveProject(string newName)
        {
            if (!IsProjectOpen)
                throw new InvalidOperationException("Project is not open!");

            // The old data directory name is captured before the rename, because
            // FrameStorage.RenameRelativePaths is handed that old name after the files have moved.
            string oldDirName = ProjectStorageOrNull.FilePaths.ProjectDataDirName;
            try
            {
                ProjectStorageOrNull.FilePaths.RenameProjectIncludingData(newName);
                ProjectStorageOrNull.FrameStorage.RenameRelativePaths(oldDirName);
                MessageReporter.ReportInfoSilent(PresenterStrings.renameProjectSuccessInfo);
                return true;
            }
            catch (IOException ex)
            {
                MessageReporter.ReportWarning(PresenterStrings.renameProjectError + " (" + oldDirName + " to "
                    + newName + ")" + Environment.NewLine + ex.Message);
                return false;
            }
        }

        public void DeleteCurrentProject()
        {
            if (!IsProjectOpen)
                throw new InvalidOperationException("Project is not open!");

            // Runs as a blocking operation labelled with deletingProjectInfo. The data folder is
            // removed first, and only if it exists; the project file is deleted after it.
            MessageReporter.RunBlockingWithReporting(() =>
            {
                try
                {
                    var paths = ProjectStorageOrNull.FilePaths;
                    string dataDir = paths.ProjectDataDirPath;
                    string file = paths.ProjectFilePath;

                    FileManager.DeleteFolderIfExists(dataDir);
                    FileManager.DeleteFile(file);

                    MessageReporter.ReportInfoSilent(PresenterStrings.deleteProjectInfo);
                }
                catch (IOException ex)
                {
                    MessageReporter.ReportWarning(PresenterStrings.deleteProjectError + " " + ex.Message);
                }
            }, PresenterStrings.deletingProjectInfo);
        }

        /// <summary>
        /// Changes active project to the new project on the specified path.
        /// Starting computed index and end computed index are left on the same position.
        /// </summary>
        /// <param name="filePath">New project file path (.mpr).</param>
        /// <param name="saveCurrent">If true, old project will be saved.</param>
        public void ChangeActiveProject(string filePath, bool saveCurrent)
        {
            // The UI is disabled before loading and is enabled again by OnProjectOpened once the
            // new project opens.
            _masterView.EnableUi(false);

            if (saveCurrent)
                ProjectManager.SaveCurrentTestIfOpen();

            ProjectManager.LoadExistingProject(filePath, false);
        }

        public void CloseCurrentProject()
        {
            if (!IsProjectOpen)
                throw new InvalidOperationException("Project is not open!");

            ProjectManager.AbsoluteCloseProjectIfAny();
        }

        /// <summary>
        /// Returns null with no open project. Batch count is derived from the last frame: if its
        /// BatchId is 4, BatchCount is 5. With zero frames, BatchCount is 0 and no frame is read.
        /// </summary>
        public FrameStorageDataInfo? GetProjectDataInfo()
        {
            if (!IsProjectOpen)
                return null;

            var info = new FrameStorageDataInfo
            {
                FrameCount = ProjectStorageOrNull.FrameStorage.Count
            };
            if (info.FrameCount == 0)
            {
                info.BatchCount = 0;
            }
            else
            {
                var lastFrame = ProjectStorageOrNull.FrameStorage.GetMeasuredData(info.FrameCount - 1);
                info.BatchCount = lastFrame.BatchId + 1;
            }

            return info;
        }

        private void UpdateActiveProject()
        {
            if (!IsProjectOpen)
                throw new InvalidOperationException("UpdateActiveProject() cannot be called on closed project.");

            // Shows the project file name only, not its full path.
            _masterView.SetActiveProject(ProjectStorageOrNull.FilePaths.ProjectFileName);
        }

        private void UpdateProjectList()
        {
            if (!IsProjectOpen)
                throw new InvalidOperationException("UpdateProjectList() cannot be called on closed project.");

            var paths = ProjectStorageOrNull.FilePaths;
            // Lists files with the mpr extension, given without a dot, in the project directory.
            var prs = FileManager.GetFilesInDirectoryByExtension(paths.ProjectDirPath, "mpr").ToList();
            // If the open project's own file is missing from that listing, it is appended and the
            // list re-sorted, so the active project always appears. Otherwise the order is left as
            // FileManager returned it.
            if (!prs.Contains(paths.ProjectFilePath))
            {
                prs.Add(paths.ProjectFilePath);
                prs.Sort();
            }

            _masterView.AddProjectNames(prs);
        }
    }
}
