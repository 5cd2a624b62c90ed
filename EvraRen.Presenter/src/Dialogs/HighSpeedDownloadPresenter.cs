/*
 * Downloads recorded frames from the connected high-speed cameras. On project open it checks that
 * a camera set with at least one high-speed camera exists. It then takes the camera group, builds
 * a downloader on it and subscribes to its progress. On project closing it unsubscribes and
 * disposes the downloader before the cameras. The view calls PrepareForDownload for a size
 * estimate, StartDownload with one frame range per camera, and AbortDownload. Progress events
 * update the view, and a 100 percent event marks the download finished. These calls rely on the
 * fields set at project open.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Reflection;

using log4net;

using EvraRen.Presenter.Base;
using EvraRen.Domain.Cameras;
using EvraRen.Domain.Cameras.Devices.HighSpeed;
using EvraRen.Domain.Workflow;
using EvraRen.Presenter.Dialogs.Views;
using EvraRen.Utilities;

namespace EvraRen.Presenter.Dialogs
{
  /// <summary>
  /// Presenter of 'Download high-speed sequence' modal dialog.
  /// </summary>
  public class HighSpeedDownloadPresenter : MasterViewProjectLifetimeAwarePresenter<IHighSpeedDownloadView>
  {
    /// <summary>
    /// One logger shared by all instances, named after the declaring type.
    /// </summary>
    private static readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

    /// <summary>
    /// Owned by this presenter and disposed on project closing.
    /// </summary>
    private IHighSpeedCameraGroup _cameras;
    private HighSpeedDownloader _downloader;

    protected HighSpeedDownloadPresenter(ApplicationUiServices appServices, IHighSpeedDownloadView view)
      : base(appServices, view) { }

    protected override void OnProjectOpened()
    {
      // Both checks throw before any field is assigned, so a failed open leaves _cameras and
      // _downloader unset.
      if (ProjectStorageOrNull.CameraSet == null) {
        throw new InvalidOperationException("No camera is connected.");
      }
      if (ProjectStorageOrNull.CameraSet.HighSpeedCameraCount == 0) {
        throw new InvalidOperationException("At least one high-speed camera must be connected.");
      }
      _cameras = ProjectStorageOrNull.CameraSet.GetHighSpeedCameras();
      _downloader = new HighSpeedDownloader(ProjectStorageOrNull, _cameras);
      _downloader.IdentifiedProgressChanged += Downloader_IdentifiedProgressChanged;
    }

    protected override void OnProjectClosing()
    {
      // Unsubscribing first means no progress event can reach the view from a downloader that is
      // being disposed.
      _downloader.IdentifiedProgressChanged -= Downloader_IdentifiedProgressChanged;
      _downloader.Dispose();
      // The cameras are disposed last because the downloader was built on them.
      _cameras.Dispose();
    }

    private void Downloader_IdentifiedProgressChanged(object sender, IdentifiedProgressEventArgs e)
    {
      _masterView.UpdateProgress(e.PercentageCompleted, e.RemainingTimeSeconds);
      // Completion is recognised only when the reported percentage equals exactly 100.
      if (e.PercentageCompleted == 100) {
        FinalizeDownloading();
      }
    }

    private void FinalizeDownloading()
    {
      _masterView.NotifyDownloadFinished();
      _log.Info("Downloading images from high-speed camera finished.");
    }

    private void UpdateInfo(int numberOfFramesToDownload)
    {
      double oneMBytes = _cameras.GetEstimatedDataFlowInfo().FrameSizeMBytes;
      // Estimated total is one frame size times the frame count; for example, 2.5 MB per frame and
      // 400 frames give 1000 MB.
      double totalMbToDownload = oneMBytes * numberOfFramesToDownload;
      _masterView.ShowInfo(_cameras.CameraCount, numberOfFramesToDownload, totalMbToDownload);
    }

    public void PrepareForDownload(int frameCount)
    {
      UpdateInfo(frameCount);
    }

    public void StartDownload(IReadOnlyList<RangeI> frameRangesToDownload)
    {
      if (frameRangesToDownload == null) {
        throw new ArgumentNullException();
      }
      // Each camera needs its own range, so two cameras require exactly two ranges. An empty list
      // fails here because project open guarantees at least one camera, so the [0] access below is
      // never reached with zero items.
      if (frameRangesToDownload.Count != _cameras.CameraCount) {
        throw new ArgumentException("Number of ranges does not correspond with number of cameras.");
      }
      // Only RangeSize is compared, against the first range. For example, sizes 100 and 100 pass,
      // while 100 and 120 are rejected.
      if (frameRangesToDownload.Any(item => item.RangeSize != frameRangesToDownload[0].RangeSize)) {
        throw new ArgumentException("All range sizes must be the same.");
      }
      _downloader.StartDownload(frameRangesToDownload);
      _log.Info("Downloading images from high-speed camera started.");
    }

    public void AbortDownload()
    {
      _downloader.AbortDownload();
      _log.Info("Downloading images from high-speed camera aborted.");
    }
  }
}
