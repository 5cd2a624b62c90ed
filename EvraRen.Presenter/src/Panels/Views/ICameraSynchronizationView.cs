/*
 * Panel view for camera synchronization. It carries the sync checkbox state and parameters, and is
 * filled with camera infos and sync modes.
 */
using EvraRen.Presenter.Base;
using EvraRen.Domain.Cameras;



namespace EvraRen.Presenter.Panels.Views
{
  /// <summary>
  /// View of 'CameraSynchronization' panel.
  /// </summary>
  public interface ICameraSynchronizationView : IPanelView
  {
    bool CameraSyncChecked { get; set; }
    CameraSyncParameters CameraSyncParameters { get; set; }

    /// <summary>
    /// Sync modes arrive as a single CameraSyncMode value alongside the array of camera infos.
    /// </summary>
    void PopulateCameraIdsAndSyncFeatures(DeviceCameraInfo[] infos, CameraSyncMode syncModes);
    void HighSpeedEnabled(bool enabled);
  }
}
