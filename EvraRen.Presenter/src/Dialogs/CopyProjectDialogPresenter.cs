/*
 * Prepares the copy-project dialog and turns the user's choice into an ICopyProjectInfo that
 * describes what the copy should contain. When a project opens, the view gets the current project
 * file path, and any option the open project cannot support is disabled. Each Copy method only
 * builds an info object from the project's frame indices, frame count or batch ids; nothing is
 * copied here. Apart from ProjectDirPath, every member reads ProjectStorageOrNull without a null
 * check, so they all need an open project.
 */
using System;
using System.IO;
using System.Linq;
using EvraRen.Domain.DataTypes;
using EvraRen.Domain.DataTypes.ProjectInfo;
using EvraRen.Domain.Repository.Frames;
using EvraRen.Domain.Repository.Scenes;
using EvraRen.Presenter.Base;
using EvraRen.Presenter.Dialogs.Views;
using EvraRen.Utilities;

namespace EvraRen.Presenter.Dialogs
{
    public class CopyProjectDialogPresenter : MasterViewProjectLifetimeAwarePresenter<ICopyProjectDialogView>
    {
        protected CopyProjectDialogPresenter(ApplicationUiServices appServices, ICopyProjectDialogView view) 
            : base(appServices, view)
        {
            
        }

        /// <summary>
        /// True when the project storage has a camera set; without one, OnProjectOpened disables
        /// the reuse-none option.
        /// </summary>
        private bool HasProjectAnyLiveCamera
        {
            get {
                return ProjectStorageOrNull.CameraSet!=null;
            }
        }

        /// <summary>
        /// True when the project has no scene storages at all, which disables the calibration
        /// option.
        /// </summary>
        private bool HasProjectOnlyNullCamera
        {
            get {
                return ProjectStorageOrNull.SceneStorages.Count == 0;
            }
        }

        private bool HasProjectAnyFrames
        {
            get
            {
                return !ProjectStorageOrNull.IsEmpty;
            }
        }

        /// <summary>
        /// Returns null while no project is open, unlike the private properties, which dereference
        /// ProjectStorageOrNull directly.
        /// </summary>
        public string ProjectDirPath
        {
            get
            {
                if (!IsProjectOpen) {
                    return null;
                }
                return ProjectStorageOrNull.FilePaths.ProjectDirPath;
            }
        }

        protected override void OnProjectOpened()
        {
            ProjectFilePaths projectPaths = ProjectStorageOrNull.FilePaths;
            _masterView.SetFileNameAndDir(projectPaths.ProjectFilePath);
            
            if (!HasProjectAnyLiveCamera) {
                _masterView.DisableReuseNone();
            }
            if (HasProjectOnlyNullCamera) {
                _masterView.DisableCalibration();
            }
            if (!HasProjectAnyFrames) {
                _masterView.DisableReuseFrames();
            }
            // The notes file is checked on disk only once, when the project opens. If it is
            // missing then, the copy-notes option stays disabled.
            if (!File.Exists(ProjectStorageOrNull.FilePaths.NotesRtfFilePath)) {
                _masterView.DisableCopyNotes();
            }
        }

        protected override void OnProjectClosing()
        {
            
        }

        public ICopyProjectInfo CopyProjectAsEmpty(string projectFilePath, bool calibrationProject, bool copyNotes)
        {
            return new EmptyProjectInfo(projectFilePath, calibrationProject, copyNotes);
        }

        public ICopyProjectInfo CopyProjectFromSelected(string projectFilePath, bool copyImages, bool copyNotes)
        {
            var index1 = ProjectStorageOrNull.ReferenceFrameIndexOrNegative;
            var index2 = ProjectStorageOrNull.EndFrameIndexOrNegative;
            // The reference frame may lie after the end frame, so the two indices pass through
            // SwapIfGreater before the range object is built.
            CommonUtilities.SwapIfGreater(ref index1, ref index2);
            return new ProjectInfoFromSelectedRange(projectFilePath, index1, index2, copyImages, copyNotes);
        }

        public ICopyProjectInfo CopyProjectFromEveryNth(string projectFilePath, int nValue, bool copyImages, bool copyNotes)
        {
            // This is the frame count, not the last index: 100 frames give 100, and the receiving
            // type decides how the bound is used.
            var maxIndex = ProjectStorageOrNull.FrameStorage.Count;
            return new ProjectInfoFromEveryNthFrame(projectFilePath, nValue, maxIndex, copyImages, copyNotes);
        }

        public ICopyProjectInfo CopyProjectFromFirstNOfEachBatch(string projectFilePath, int nValue, bool copyImages, bool copyNotes)
        {
            // Entry i of the array is the batch id of frame i, for example [0, 0, 1, 1, 1] for
            // five frames in two batches. It takes one GetMeasuredData call per frame.
            var batchIds = Enumerable.Range(0, ProjectStorageOrNull.FrameStorage.Count).Select(id => 
                ProjectStorageOrNull.FrameStorage.GetMeasuredData(id).BatchId).ToArray();
            return new ProjectInfoFromFirstNOfBatch(projectFilePath, nValue, batchIds, copyImages, copyNotes);
        }
    }
}
