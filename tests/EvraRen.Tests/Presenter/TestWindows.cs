using System.Windows.Forms;
using EvraRen.Domain.DataTypes.ProjectInfo;
using EvraRen.Presenter.Base;
using EvraRen.Presenter.Dialogs;
using EvraRen.Presenter.Dialogs.Views;
using EvraRen.Presenter.Windows;
using EvraRen.Presenter.Windows.Views;
using EvraRen.Utilities;

namespace EvraRen.Tests.Presenter
{
    /// <summary>The main window: what the presenter shows is kept where a test reads it.</summary>
    internal sealed class MainTestWindow : TestWindow<MainPresenter>, IApplicationMainWindowView
    {
        public bool ProjectGroupsAvailable { get; private set; }

        public void SetDiskSpaceInfo(DiskSpaceInfo spaceInfo) { }
        public void SetProjectGroupsAvailable(bool available, bool notesRolledUp) { ProjectGroupsAvailable = available; }
        public void SetTestRigGroupAvailable(bool available) { }
        public void SetCameraSyncPanelEnabled(bool enabled) { }
        public void SetDigitalBoxPanelEnabled(bool enabled) { }
        public void SetFilteringGroupsEnabled(bool enabled) { }
        public void SetExtensometerCalibrationGroupEnabled(bool enabled) { }
        public void ShowExtensometerCalibrationPanel() { }
        public void RestoreCollapsedMinorGroups() { }
        public void CollapseAllMinorGroups() { }
        public void SetUiToCalibrationMode(bool calibrationModeOn) { }
        public void UpdateUIState() { }
        public bool CanClose() { return true; }
    }

    /// <summary>The Copy Project dialog; the options the presenter turned off are kept.</summary>
    internal sealed class CopyProjectTestDialog : TestDialog<CopyProjectDialogPresenter>, ICopyProjectDialogView
    {
        public ICopyProjectInfo ModalData { get; set; }
        public bool ForceCopyImages { get; set; }
        public string FileNameAndDir { get; private set; }
        public bool ReuseNoneDisabled { get; private set; }
        public bool CalibrationDisabled { get; private set; }
        public bool ReuseFramesDisabled { get; private set; }
        public bool CopyNotesDisabled { get; private set; }

        public void SetFileNameAndDir(string fullFilePath) { FileNameAndDir = fullFilePath; }
        public void DisableReuseNone() { ReuseNoneDisabled = true; }
        public void DisableCalibration() { CalibrationDisabled = true; }
        public void DisableReuseFrames() { ReuseFramesDisabled = true; }
        public void DisableCopyNotes() { CopyNotesDisabled = true; }
    }
}
