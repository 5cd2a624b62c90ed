/*
 * Declares the main window contract the presenter drives: it reports disk space, switches project,
 * test rig, camera sync, digital box, filtering and extensometer calibration groups on or off,
 * toggles calibration mode, and collapses or restores minor groups. Closing comes through
 * ICloseableWindowView and disposal through IDisposable.
 */
using EvraRen.Presenter.Base;
using EvraRen.Utilities;
using System;

namespace EvraRen.Presenter.Windows.Views
{
    /// <summary>
    /// Interface for the main application window.
    /// </summary>
    public interface IApplicationMainWindowView : ICommonApplicationMainView, ICloseableWindowView, IDisposable
    {
        void SetDiskSpaceInfo(DiskSpaceInfo spaceInfo);

        void SetProjectGroupsAvailable(bool available, bool notesRolledUp);

        void SetTestRigGroupAvailable(bool available);

        void SetCameraSyncPanelEnabled(bool enabled);

        void SetDigitalBoxPanelEnabled(bool enabled);

        void SetFilteringGroupsEnabled(bool enabled);

        void SetExtensometerCalibrationGroupEnabled(bool enabled);

        void ShowExtensometerCalibrationPanel();

        void RestoreCollapsedMinorGroups();

        void CollapseAllMinorGroups();
        void SetUiToCalibrationMode(bool calibrationModeOn);
        void UpdateUIState();
    }
}
