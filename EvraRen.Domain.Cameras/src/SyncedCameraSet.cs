#region using block

using System;
using System.Collections.Generic;
using System.Linq;

using EvraRen.Utilities;

#endregion

namespace EvraRen.Domain.Cameras
{
  /// <summary>
  /// Represents set of cameras in syncronized mode.
  /// A internal set of cameras (members Cameras) which are synchronized must be defined
  /// any time during the scope of set instance lifetime.
  /// </summary>
  public sealed class SyncedCameraSet
  {
    private readonly IHardwareSynchronizable[] _synchronizedCameras;
    private bool _isSyncActive;
    private CameraSyncParameters _currentSyncParameters;

    internal SyncedCameraSet(IEnumerable<IPhysicalCamera> openedCameras)
    {
      // Only cameras implementing IHardwareSynchronizable are kept; other opened cameras are left
      // out of the set without notice.
      _synchronizedCameras = openedCameras.OfType<IHardwareSynchronizable>().ToArray();
      _currentSyncParameters = new CameraSyncParameters();
      // Sync is forced off for every camera, so a new set always starts free-running, and
      // SyncStateChanged fires once.
      TurnSyncOff();
    }

    /// <summary>
    /// Raised when synchronizaton state is changed.
    /// </summary>
    public event EventHandler SyncStateChanged;

    /// <summary>
    /// Gets a value indicating whether sync set is in sync mode.
    /// </summary>
    /// <value>
    /// true if this object is sync active, false if not.
    /// </value>
    public bool IsSyncActive
    {
      get {
        return _isSyncActive;
      }
      private set {
        _isSyncActive = value;
        // The event fires on every assignment, even when the value has not changed.
        SyncStateChanged.SafeInvoke(this);
      }
    }

    /// <summary>
    /// Gets CameraSyncPars instance which holds the parameters of current synchronization mode. If this.IsSyncActive is flase
    /// the return value may be ignored.
    /// </summary>
    /// <value>
    /// The current synchronise parameters.
    /// </value>
    public CameraSyncParameters CurrentSyncParameters
    {
      get {
        return _currentSyncParameters;
      }
    }

    /// <summary>
    /// Gets all synchronization modes available for the current set.
    /// </summary>
    /// <value>
    /// All available synchronise modes.
    /// </value>
    public CameraSyncMode AvailableSyncModes
    {
      get {
        // A mode counts as available only if every camera supports it. For example, flags
        // FWBusSync|MasterSlave and MasterSlave combine to MasterSlave.
        return _synchronizedCameras.Select(cam => cam.SupportedSyncModes).EnumsBitAnd();
      }
    }

    public IEnumerable<IHardwareSynchronizable> Cameras
    {
      get {
        return _synchronizedCameras;
      }
    }

    /// <summary>
    /// Sets the sync mode
    /// </summary>
    /// <param name="enableSync">Set sync mode on/off.</param>
    /// <param name="pars">The sync parameters.</param>
    /// <param name="masterPars">Params for master camera. Not null if sync mode is MasterSlave and pars.MasterCameraId is not null.</param>
    /// <param name="slavePars">Params for slave cameras. Not null if sync mode is MasterSlave or ExternalTrigger.</param>
    public void SetCameraSynchronization(bool enableSync, CameraSyncParameters pars, MasterCameraTriggerParameters masterPars, SlaveCameraTriggerParameters slavePars)
    {
      // Running cameras are always stopped first and are not restarted here. The caller must call
      // StartAllSynchronized afterwards.
      StopAllSynchronized();

      if (!enableSync) {
        TurnSyncOff();
        return;
      }

      TurnSyncOn(pars, masterPars, slavePars);
    }

    private void TurnSyncOn(CameraSyncParameters pars, MasterCameraTriggerParameters masterPars, SlaveCameraTriggerParameters slavePars)
    {
      // With no cameras the check is skipped, so any mode is accepted and marked active.
      if (_synchronizedCameras.Length != 0 && !AvailableSyncModes.HasFlag(pars.Mode)) {
        throw new InvalidOperationException("Cannot set sync mode unsupported by a camera in the set.");
      }

      var first = true;

      foreach (var cam in _synchronizedCameras) {
        switch (pars.Mode) {
        case CameraSyncMode.FWBusSync:
          // Only the first camera in array order receives true.
          cam.SetFwBusSyncOn(first);
          break;

        case CameraSyncMode.MasterSlave:
          // The cast requires every camera to be an IPropertyCamera. If no id equals
          // MasterCameraId, every camera becomes a slave.
          if (((IPropertyCamera)cam).DeviceCameraInfo.CameraId == pars.MasterCameraId) {
            cam.SetMasterSyncOn(masterPars, slavePars);
          } else {
            cam.SetSlaveSyncOn(slavePars);
          }
          break;

        case CameraSyncMode.ExternalTrigger:
          cam.SetExternalSyncOn(slavePars);
          break;
        }

        first = false;
      }

      // Parameters and the active flag change only after every camera has been configured. An
      // exception leaves the previous values.
      _currentSyncParameters = pars;
      IsSyncActive = true;
    }

    private void TurnSyncOff()
    {
      _synchronizedCameras.ForEach(cam => cam.SetSyncOff());
      IsSyncActive = false;
    }

    /// <summary>
    /// Gets current FPS of the slowest syncronized cameraof over the opened camera in the set. 
    /// FPS camera features support is expected.
    /// </summary>
    /// <returns>The lowest FPS currently set.</returns>
    public double GetCurrentFpsOfSlowestSyncCamera()
    {
      if (_synchronizedCameras.Length == 0 ||
          _synchronizedCameras.Any(cam => !((IPropertyCamera)cam).SupportedFeaturesWhenOpen.HasFlag(CameraSupportedFeature.FPS))) {
        // A result of 0.0 means there are no cameras, or at least one camera lacks FPS support.
        return 0.0;
      }

      return _synchronizedCameras.Min(cam => (double)((IPropertyCamera)cam).FPS.Value);
    }

    internal void StartAllSynchronized()
    {
      // Cameras start in reverse array order, so the first camera starts last.
      foreach (IPhysicalCamera cam in _synchronizedCameras.Reverse()) {
        if (cam.IsOpen && !cam.IsRunning) {
          cam.RequestStart();
        }
      }
    }

    internal void StopAllSynchronized()
    {
      foreach (IPhysicalCamera cam in _synchronizedCameras) {
        if (cam.IsOpen && cam.IsRunning) {
          cam.RequestStop();
        }
      }
    }
  }
}
